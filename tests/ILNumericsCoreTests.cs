/*
 * Pins down the ILArray behaviour the program relies on: column-major storage, every subscript
 * form for reading and writing, growth and deletion, broadcasting operators, comparisons against
 * null, out and in parameters, conversions and the ToString layout. Most cases start from the 3x2
 * matrix M and are checked through V and Shape against values traced by hand. V is also used by
 * ILMathTests through a static import.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ILNumerics;
using Xunit;
using static ILNumerics.ILMath;

namespace _1DPC4all.Tests
{
    public class ILNumericsCoreTests
    {
        internal static double[] V<T>(ILDenseArray<T> a) where T : struct =>
            a.GetArrayForRead().Take(a.Length).Select(x => Convert.ToDouble(x)).ToArray();

        static void Shape<T>(ILDenseArray<T> a, int rows, int cols)
        {
            Assert.Equal(rows, a.Size[0]);
            Assert.Equal(cols, a.Size[1]);
        }

        // 3x2 matrix 0..5, column-major: [0 3; 1 4; 2 5]
        static ILArray<double> M() => counter<double>(0, 1, 3, 2);

        [Fact]
        public void Indexing_Get_AllSubscriptForms()
        {
            ILArray<double> A = M();
            // Linear index 4 in column-major order is row 1, column 1, which holds 4.
            Assert.Equal(4.0, (double)A[4]);                       // linear, column-major
            // Row 2, column 1 holds 5.
            Assert.Equal(5.0, (double)A[2, 1]);
            // full selects every row, so column 1 comes back as the 3x1 column [3 4 5].
            Assert.Equal(new[] { 3.0, 4, 5 }, V(A[full, 1]));
            Shape(A[full, 1], 3, 1);
            // The string ":" selects every column, so row 1 comes back as the 1x2 row [1 4].
            Assert.Equal(new[] { 1.0, 4 }, V(A[1, ":"]));
            Shape(A[1, ":"], 1, 2);
            Assert.Equal(5.0, (double)A[end]);
            // r(1, end) is the inclusive row range 1..2.
            Assert.Equal(new[] { 1.0, 2 }, V(A[r(1, end), 0]));
            // Here end - 1 is 1, so the range covers rows 0..1.
            Assert.Equal(new[] { 0.0, 1 }, V(A[r(0, end - 1), 0]));
            // The string range "1:3" is inclusive and linear, giving elements 1, 2 and 3.
            Assert.Equal(new[] { 1.0, 2, 3 }, V(A["1:3"]));
            // ":" alone flattens the matrix into a 6x1 column.
            Shape(A[":"], 6, 1);

            ILArray<double> row = counter<double>(10, 10, 1, 5);   // 10..50 as a row
            ILArray<int> ii = new[] { 4, 0 };
            ILArray<double> di = new[] { 1.0, 2 };                 // indices as doubles
            // The int indices pick 50 and then 10, in the order given.
            Assert.Equal(new[] { 50.0, 10 }, V(row[ii]));
            Shape(row[ii], 1, 2);                                   // a row indexed by a column stays a row
            // Indices stored as doubles are accepted like ints: 1 and 2 pick 20 and 30.
            Assert.Equal(new[] { 20.0, 30 }, V(row[di]));
            Assert.Equal(new[] { 20.0, 30 }, V(row[r(di[0], di[1])]));
            // The logical mask keeps the elements over 30: 40 and 50.
            Assert.Equal(new[] { 40.0, 50 }, V(row[row > 30]));
            ILLogical shortMask = counter<double>(0, 1, 1, 3) > 0;  // 3 entries for 5 columns
            // Only the mask's true positions 1 and 2 are taken; columns past the end of the mask
            // are not selected.
            Assert.Equal(new[] { 20.0, 30 }, V(row[0, shortMask]));

            var slice = A[full, 0];                                 // reading gives a copy
            slice[0] = 99;
            Assert.Equal(0.0, (double)A[0]);
            // Index 6 is one past the last element, 5.
            Assert.Throws<IndexOutOfRangeException>(() => A[6]);
            // A computed index of -1 throws too.
            Assert.Throws<IndexOutOfRangeException>(() => A[zeros(1) - 1]);
        }

        [Fact]
        public void Indexing_Set_FillMatchGrowDeleteMask()
        {
            ILArray<double> A = zeros(4, 1);
            // The range "0:1" sets elements 0 and 1 to 7.
            A["0:1"] = 7;                                           // scalar fills
            A[r(2, end)] = counter<double>(1, 1, 1, 2);             // row into a column range: count matches
            Assert.Equal(new[] { 7.0, 7, 1, 2 }, V(A));
            // Three target elements but only two values gives an ArgumentException.
            Assert.Throws<ArgumentException>(() => A[r(0, 2)] = counter<double>(1, 1, 2, 1));

            ILArray<double> Z = zeros(2, 3, 2);                     // three subscripts
            // The slice Z[1, :, :] is 3x2 and receives the 3x2 counter values.
            Z[1, full, full] = counter<double>(1, 1, 3, 2);
            Assert.Equal(new[] { 1.0, 2, 3, 4, 5, 6 }, V(Z[1, full, full]));
            // Row 0 was never written, so its sum stays 0.
            Assert.Equal(0.0, (double)sum(Z[0, full, full], 1)[0]);

            // The mask A == 7 selects elements 0 and 1.
            A[A == 7] = 3;                                          // masked assignment
            Assert.Equal(new[] { 3.0, 3, 1, 2 }, V(A));

            ILArray<double> b = 5.0;
            b[0, 1] = b[0];                                         // grows 1x1 -> 1x2
            Shape(b, 1, 2);
            // Writing at column 3 of a 1x2 array grows it to 1x4 and leaves column 2 at 0.
            b[0, 3] = 1;                                            // gap is zero-filled
            Assert.Equal(new[] { 5.0, 5, 0, 1 }, V(b));
            // Index 5 on the 4x1 column grows it to 6x1, and the skipped element 4 becomes 0.
            A[5] = 9;                                               // a column grows as a column
            Shape(A, 6, 1);
            Assert.Equal(0.0, (double)A[4]);

            // Assigning null removes an element. [3 3 1 2 0 9] loses index 1 and then its last
            // element, leaving [3 1 2 0].
            A[1] = null;                                            // delete
            A[end] = null;
            Assert.Equal(new[] { 3.0, 1, 2, 0 }, V(A));
            ILArray<double> m = M();
            // Removing row 1 of [0 3; 1 4; 2 5] leaves [0 3; 2 5], stored column-major as 0, 2, 3,
            // 5.
            m[1, full] = null;
            Shape(m, 2, 2);
            Assert.Equal(new[] { 0.0, 2, 3, 5 }, V(m));

            // In-range writes from several threads go to the same storage (no reallocation).
            ILArray<double> t = zeros(50, 20);
            // The reference to the storage is kept so it can be compared after the parallel
            // writes.
            double[] before = t.GetArrayForRead();
            // Step 0 fills row k with the constant k across all 20 columns.
            Parallel.For(0, 50, k => { t[k, full] = counter<double>(k, 0, 1, 20); });
            Assert.Same(before, t.GetArrayForRead());
            // Row 49 holds 49 in each of its 20 columns, so its sum is 980.
            Assert.Equal(49.0 * 20, (double)sum(t[49, full], 1));
        }

        [Fact]
        public void Operators_BroadcastCompareAndNull()
        {
            ILArray<double> A = M();
            Assert.Equal(new[] { 1.0, 2, 3, 4, 5, 6 }, V(A + 1));
            // The 1x2 row scales each column: column 0 by 1 and column 1 by 2.
            Assert.Equal(new[] { 0.0, 1, 2, 6, 8, 10 }, V(A * (ILArray<double>)new double[,] { { 1, 2 } }));   // row against matrix
            // The 3x1 column is subtracted from each column: 0-1, 1-2, 2-3, 3-1, 4-2, 5-3.
            Assert.Equal(new[] { -1.0, -1, -1, 2, 2, 2 }, V(A - (ILArray<double>)new[] { 1.0, 2, 3 }));         // column against matrix
            ILArray<double> col = new[] { 1.0, 2 };
            // A 2x1 column plus a 1x3 row expands to 2x3, with each entry equal to 10·j + i.
            var table = col + counter<double>(10, 10, 1, 3);       // column against longer row
            Shape(table, 2, 3);
            Assert.Equal(new[] { 11.0, 12, 21, 22, 31, 32 }, V(table));
            // Vectors of equal length are paired element by element, giving a 2x1 result: 1+10 and
            // 2+20.
            var pairs = col + counter<double>(10, 10, 1, 2);       // same length: element by element
            Shape(pairs, 2, 1);
            Assert.Equal(new[] { 11.0, 22 }, V(pairs));
            // A 3x2 matrix and a 2x1 column share no matching dimension, so the operation throws.
            Assert.Throws<ArgumentException>(() => A + col);
            Assert.Equal(new[] { 1.0, 0.5 }, V(1.0 / col));
            Assert.Equal(new[] { -1.0, -2 }, V(-col));

            ILArray<complex> z = new[] { new complex(1, 5), new complex(3, -1) };
            // Only the real parts are compared, 1 < 3; the imaginary parts are ignored.
            Assert.True(z[0] < z[1]);                               // complex order: real parts
            Assert.False(z[0] == new complex(1, 0));                // equality: both parts
            Assert.True(2.5 >= col[1]);
            // 1.5 >= [1; 2] is [true; false]. Converted to bool it is true only when every element
            // is true, so it is false here.
            Assert.False(1.5 >= col);
            ILArray<double> none = null;
            // Comparing with null checks the reference and does not compare elements.
            Assert.True(none == null);
            Assert.False(A == null);
            Assert.True(A != null);
            // Comparing with a null array typed as ILArray<complex> gives false and does not
            // throw.
            Assert.False(z[0] == (ILArray<complex>)null);
            ILLogical l1 = col > 1, l2 = col > 0;
            // l1 is [F T] and l2 is [T T], so != gives [T F].
            Assert.Equal(new[] { 1.0, 0 }, V(l1 != l2));
        }

        /// <summary>
        /// Assigning through .a replaces the caller's array, both shape and content. The mask
        /// becomes [F T].
        /// </summary>
        static void Fill(ILOutArray<double> o, ILLogical mask)
        {
            o.a = counter<double>(1, 1, 3, 1);
            mask.a = counter<double>(0, 1, 1, 2) > 0;
        }

        /// <summary>
        /// Writing to a local ILArray taken from the in parameter leaves the caller's array
        /// unchanged, as checked after the call.
        /// </summary>
        static void WriteLocal(ILInArray<double> x4in)
        {
            ILArray<double> x = x4in;
            x[0] = -1;
        }

        [Fact]
        public void OutArraysAndConversions()
        {
            ILArray<double> o = 0.0;
            ILLogical mask = (ILLogical)true;
            // o starts as the scalar 0 and mask as the scalar true, and both are replaced.
            Fill(o, mask);
            Assert.Equal(new[] { 1.0, 2, 3 }, V(o));               // shape and content replaced
            Shape(o, 3, 1);
            Assert.Equal(new[] { 0.0, 1 }, V(mask));

            ILArray<double> caller = new[] { 5.0, 6 };
            WriteLocal(caller);
            Assert.Equal(5.0, (double)caller[0]);

            var res = counter<double>(1, 1, 2, 1);                 // results can be reused
            ILArray<double> u = res * 2, w = res + 1;
            // u is [2 4] and w is [2 3], both computed from the same res.
            Assert.Equal(new[] { 2.0, 4, 2, 3 }, V(u).Concat(V(w)).ToArray());

            Shape((ILArray<double>)new[] { 1.0, 2, 3 }, 3, 1);      // T[] is a column
            ILArray<int> m = new int[,] { { 1, 2, 3 }, { 4, 5, 6 } };  // T[,] keeps [i, j]
            Assert.Equal(6, (int)m[1, 2]);
            Assert.Equal(new[] { 1.0, 4, 2, 5, 3, 6 }, V(m));
            // 2.6 is rounded to 3 and not truncated.
            Assert.Equal(3, (int)(ILArray<double>)2.6);
            // [2; 1] > 1.5 is [T F], which reads as the bytes 1 and 0.
            Assert.Equal(new[] { 1.0, 0 }, V((ILInArray<byte>)(col2() > 1.5)));
            Assert.True((bool)(col2() > 0));
            Assert.False((bool)(col2() > 1.5));
            // .T turns [1 3; 2 4] into [1 2; 3 4], which is stored column-major as 1, 3, 2, 4.
            Assert.Equal(new[] { 1.0, 3, 2, 4 }, V(counter<double>(1, 1, 2, 2).T));
            // Concatenating along dimension 1 joins [1] and [2 3] into the row [1 2 3].
            Assert.Equal(new[] { 1.0, 2, 3 }, V(counter<double>(1, 1, 1, 1).Concat(counter<double>(2, 1, 1, 2), 1)));
            Shape(counter<double>(1, 1, 6, 1).Reshape(2, 3), 2, 3);
        }

        /// <summary>
        /// Each call builds a new [2; 1], so every comparison in the test gets its own array.
        /// </summary>
        static ILRetArray<double> col2() => (ILArray<double>)new[] { 2.0, 1 };

        [Fact]
        public void ToString_HeaderThenValues()
        {
            ILArray<complex> s = new complex(1.5, -2);
            // The first 28 characters are the header, so removing them leaves only the value.
            Assert.Equal("1.5-2i", s.ToString().Remove(0, 28));
            ILArray<double> c = new[] { 1.0, 2, 3 };
            // The regex drops the first line, the header, leaving one value per line.
            string body = Regex.Replace(c.ToString(), "^(.*\n){1}", "");
            Assert.Equal(new[] { "1", "2", "3" }, body.Split('\n'));
            // The first line break comes no earlier than position 27, so the header is at least 27
            // characters long.
            Assert.True(c.ToString().IndexOf('\n') >= 27);
        }
    }
}
