/*
 * Checks ILMath's reductions, sorting, shape builders, complex functions and MAT-file writing
 * against values worked out by hand. Each test builds small arrays from counter calls or literals,
 * then flattens results with V, which is imported from ILNumericsCoreTests and reads values in
 * column-major order as doubles. Dims separates a row from a column of the same length. Where a
 * call reports positions, the test passes in an ILArray<double> that the call overwrites with
 * 0-based indices. The MAT-file test writes to a temporary file and then walks its bytes field by
 * field.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using ILNumerics;
using Xunit;
using static ILNumerics.ILMath;
using static _1DPC4all.Tests.ILNumericsCoreTests;

namespace _1DPC4all.Tests
{
    public class ILMathTests
    {
        /// <summary>
        /// Only the first two dimension lengths are compared, which is enough to tell a 1x3 row
        /// from a 3x1 column.
        /// </summary>
        static int[] Dims<T>(ILDenseArray<T> a) => new[] { a.Size[0], a.Size[1] };

        /// <summary>
        /// The real and imaginary parts are compared separately, each rounded to 10 decimal places.
        /// </summary>
        static void Near(complex expected, complex actual)
        {
            Assert.Equal(expected.real, actual.real, 10);
            Assert.Equal(expected.imag, actual.imag, 10);
        }

        [Fact]
        public void Reductions_AlongFirstNonSingletonDim_WithIndexOutput()
        {
            // counter(start, step, rows, cols) fills down the columns, so the values 0..5 in a 3x2
            // shape give this matrix.
            ILArray<double> M = counter<double>(0, 1, 3, 2);      // [0 3; 1 4; 2 5]
            // With no dimension given, sum works along the first non-singleton dimension, the rows
            // here. That gives the column sums 0+1+2=3 and 3+4+5=12 as a 1x2 row.
            Assert.Equal(new[] { 3.0, 12 }, V(sum(M)));
            Assert.Equal(new[] { 1, 2 }, Dims(sum(M)));
            // Dimension 1 sums across each row: 0+3, 1+4 and 2+5.
            Assert.Equal(new[] { 3.0, 5, 7 }, V(sum(M, 1)));
            // For the row [1 2 3], dimension -1 reduces along its only non-singleton dimension,
            // the columns, and gives 6 rather than the row itself.
            Assert.Equal(new[] { 6.0 }, V(sum(counter<double>(1, 1, 1, 3), -1)));
            // M > 0 is false only for the 0 entry, so the int32 counts per column are 2 and 3.
            ILArray<int> si = sum(toint32(M > 0));
            Assert.Equal(new[] { 2.0, 3 }, V(si));
            // (2i)·(2i) = 4i² = -4.
            Assert.Equal(new complex(-4, 0), (complex)prod(new[] { complex.i * 2, complex.i * 2 }).GetArrayForRead()[0]);
            // The column sums 3 and 12 divided by 3 rows give 1 and 4.
            Assert.Equal(new[] { 1.0, 4 }, V(mean(M)));

            ILArray<double> I = 0.0;
            Assert.Equal(new[] { 2.0, 5 }, V(max(M, I)));
            Assert.Equal(new[] { 2.0, 2 }, V(I));                  // 0-based positions as doubles
            // max(M) is the row [2 5]. The outer call reduces along that row because its first
            // dimension is singleton, so 5 is found at position 1.
            max(max(M), I);
            Assert.Equal(new[] { 1.0 }, V(I));
            // counter(3, 0, 1, 4) is the row [3 3 3 3], which the edits make [3 NaN 1 3]. min
            // skips the NaN and finds 1 at position 2.
            ILArray<double> withNaN = counter<double>(3, 0, 1, 4);
            withNaN[1] = double.NaN; withNaN[2] = 1;
            Assert.Equal(new[] { 1.0 }, V(min(withNaN, I, -1)));
            Assert.Equal(new[] { 2.0 }, V(I));
            // A null index argument asks for no positions. The column [2; 1] reduces to 1, and the
            // second min of that 1x1 result is still 1.
            Assert.Equal(new[] { 1f }, min(min((ILArray<float>)new[] { 2f, 1f }, null, -1), null, -1).GetArrayForRead());
            // When both arguments are int arrays, the second is data and not an index output:
            // max(1,3)=3 and max(5,2)=5.
            Assert.Equal(new[] { 3.0, 5 }, V(max((ILArray<int>)new[] { 1, 5 }, (ILArray<int>)new[] { 3, 2 })));   // int: element-wise
        }

        [Fact]
        public void Sort_DescendingFlag_IndexOutput_Strided()
        {
            ILArray<double> I = 0.0;
            // The arguments are data, index output, dimension and a descending flag. 0.5, 0.3 and
            // 0.2 came from positions 1, 2 and 0.
            var s = sort(new[] { 0.2, 0.5, 0.3 }, I, 0, true);
            Assert.Equal(new[] { 0.5, 0.3, 0.2 }, V(s));
            Assert.Equal(new[] { 1.0, 2, 0 }, V(I));

            // Negative infinity sorts first. The indices trace each value back: -∞ from 2, -1 from
            // 1, -0.5 from 4, 2 from 3 and 3 from 0.
            s = sort(new[] { 3, -1, double.NegativeInfinity, 2, -0.5 }, I, 0, false);
            Assert.Equal(new[] { double.NegativeInfinity, -1, -0.5, 2, 3 }, V(s));
            Assert.Equal(new[] { 2.0, 1, 4, 3, 0 }, V(I));

            // Stored column-major as 3, 9, 1, 8, 2, 7.
            ILArray<double> m = new double[,] { { 3, 1, 2 }, { 9, 8, 7 } };
            // Row 0 (3,1,2) becomes 3,2,1 from columns 0,2,1, and row 1 (9,8,7) keeps its order
            // 0,1,2. Reading back column-major interleaves the two rows.
            s = sort(m, I, 1, true);                              // along rows: stride 2
            Assert.Equal(new[] { 3.0, 9, 2, 8, 1, 7 }, V(s));
            Assert.Equal(new[] { 0.0, 0, 2, 1, 1, 2 }, V(I));
            // An empty input gives an empty result and no exception.
            Assert.Equal(0, sort(zeros(0, 0), I, 0, true).Length);
        }

        [Fact]
        public void Shapes_MeshgridRepmatLinspaceFindDiff()
        {
            ILArray<double> Y = 0.0;
            // X is returned, and the Y grid is written into the out argument.
            var X = meshgrid(new[] { 1.0, 2, 3 }, new[] { 10.0, 20 }, Y);
            Assert.Equal(new[] { 2, 3 }, Dims(X));                 // rows follow Y, columns follow X
            // Each column of X repeats one x value for both y rows.
            Assert.Equal(new[] { 1.0, 1, 2, 2, 3, 3 }, V(X));
            Assert.Equal(new[] { 10.0, 20, 10, 20, 10, 20 }, V(Y));

            // new[] { 1.0, 2 } is a 2x1 column, so three copies side by side give 2x3.
            Assert.Equal(new[] { 2, 3 }, Dims(repmat(new[] { 1.0, 2 }, 1, 3)));
            Assert.Equal(new[] { 1.0, 2, 1, 2, 1, 2 }, V(repmat(new[] { 1.0, 2 }, 1, 3)));
            // The 1x2 complex row stacked twice vertically gives 2x2.
            Assert.Equal(new[] { 2, 2 }, Dims(repmat(counter<complex>(0.0, 1.0, 1, 2), new[] { 2, 1 })));
            Assert.Equal(new[] { 5.0, 5, 5, 5 }, V(repmat(5.0, 2, 2)));

            // The row is 1x30 and ends exactly at 29 with step 1. Truncating the count to 29
            // points would change both the size and the step.
            var l = linspace(0, 29, 30 / 633.0 * 633);             // 29.999999999999996 points mean 30
            Assert.Equal(new[] { 1, 30 }, Dims(l));
            Assert.Equal(29.0, (double)l[end]);
            // A count of 0.6 rounds to a single point, which takes the end value 7 even though the
            // start is complex.
            Assert.Equal(new[] { 7.0 }, V(linspace(tocomplex(2.0), 7.0, 0.6)));
            // toint32 rounds to nearest: 2.5 goes to 3, and -1.6 goes to -2.
            Assert.Equal(new[] { 3.0, -2 }, V(toint32((ILArray<double>)new[] { 2.5, -1.6 })));
            // find returns the 0-based positions of nonzero entries: 4 at 1 and -1 at 3.
            Assert.Equal(new[] { 1.0, 3 }, V(find(new[] { 0, 4, 0, -1 })));
            // The first difference of 0, 1, 4, 9 is 1, 3, 5, and the second difference is 2, 2.
            Assert.Equal(new[] { 2.0, 2 }, V(diff(new[] { 0.0, 1, 4, 9 }, 2)));
            // * is element-wise here: the row 0..3 times itself gives the squares 0, 1, 4, 9,
            // whose first difference is 1, 3, 5.
            Assert.Equal(new[] { 1.0, 3, 5 }, V(diff(counter<double>(0, 1, 1, 4) * counter<double>(0, 1, 1, 4))));
        }

        [Fact]
        public void ComplexFunctions_PrincipalBranches()
        {
            // This is acosh(2), about 1.317.
            double acosh2 = Math.Log(2 + Math.Sqrt(3));
            // A real argument above 1 lies on asin's branch cut. +2 must give π/2 with a negative
            // imaginary part, and -2 the mirror image.
            Near(new complex(Math.PI / 2, -acosh2), (complex)asin(new complex(2, 0)).GetArrayForRead()[0]);
            Near(new complex(-Math.PI / 2, acosh2), asin(new complex(-2, 0)).GetArrayForRead()[0]);
            Near(new complex(Math.Asin(0.5), 0), asin(new complex(0.5, 0)).GetArrayForRead()[0]);
            // The sign of a zero imaginary part picks the side of the cut: +0 gives 2i, and -0.0
            // on the next line gives -2i.
            Near(new complex(0, 2), sqrt(new complex(-4, 0)).GetArrayForRead()[0]);
            Near(new complex(0, -2), sqrt(new complex(-4, -0.0)).GetArrayForRead()[0]);
            Near(new complex(Math.Sqrt(0.5), Math.Sqrt(0.5)), sqrt(complex.i).GetArrayForRead()[0]);
            // atan(2i) lies on its branch cut; the expected value is π/2 + i·ln(3)/2.
            Near(new complex(Math.PI / 2, Math.Log(3) / 2), atan(new complex(0, 2)).GetArrayForRead()[0]);
            Near(new complex(Math.PI / 4, 0), atan(new complex(1, 0)).GetArrayForRead()[0]);
            var z = new complex(3, -4);
            // z⁻¹ = (3+4i)/25 must match the reciprocal computed directly.
            Near(1 / z, pow(z, tocomplex(-1.0)).GetArrayForRead()[0]);
            Near(z * z, pow(z, tocomplex(2.0)).GetArrayForRead()[0]);
            Near(new complex(-1, 0), exp(complex.i * Math.PI).GetArrayForRead()[0]);
            // |3-4i| = √(9+16) = 5.
            Assert.Equal(5.0, (double)abs(z));
        }

        [Fact]
        public void MatFile_WritesVersion5Layout()
        {
            // The finally block deletes the temporary file whether or not the assertions pass.
            string path = Path.GetTempFileName();
            try
            {
                using (var f = new ILMatFile())
                {
                    // This is a 1x3 row holding 1.5, 2 and 3.
                    f["rho"] = ILMath.array<double>(new[] { 1.5, 2, 3 }, 1, 3);
                    // A T[,] keeps [i, j], so the values are stored column-major as 1, 3, 2, 4.
                    f["mask"] = (ILArray<int>)new int[,] { { 1, 2 }, { 3, 4 } };
                    f.Write(path);
                }
                byte[] b = File.ReadAllBytes(path);
                // A 116-byte text header comes first. Bytes 124..127 hold the version 0x0100 and
                // the endian mark, both written little-endian, so they read 0, 1, 'I', 'M'.
                Assert.StartsWith("MATLAB 5.0 MAT-file", Encoding.ASCII.GetString(b, 0, 116));
                Assert.Equal(new byte[] { 0, 1, (byte)'I', (byte)'M' }, b.Skip(124).Take(4).ToArray());
                // The data elements start after the 128-byte header.
                var r = new BinaryReader(new MemoryStream(b, 128, b.Length - 128));

                // Type 14 is a matrix element. Its 80 payload bytes are 16 for the flags, 16 for
                // the dims, 16 for the padded name, and 8 + 24 for the data tag and three doubles.
                Assert.Equal(new[] { 14, 80 }, new[] { r.ReadInt32(), r.ReadInt32() });          // miMATRIX
                // A uint32 sub-element of 8 bytes whose class code 6 marks double data, with no
                // flag bits set.
                Assert.Equal(new[] { 6, 8, 6, 0 }, Enumerable.Range(0, 4).Select(_ => r.ReadInt32()));   // flags: double
                // An int32 sub-element of 8 bytes holding the dimensions 1 and 3.
                Assert.Equal(new[] { 5, 8, 1, 3 }, Enumerable.Range(0, 4).Select(_ => r.ReadInt32()));   // dims 1x3
                // An int8 name of length 3, padded to 8 bytes.
                Assert.Equal(new[] { 1, 3 }, new[] { r.ReadInt32(), r.ReadInt32() });           // name
                Assert.Equal("rho", Encoding.ASCII.GetString(r.ReadBytes(8)).TrimEnd('\0'));
                // Type 9 is double, and 24 bytes hold the three values.
                Assert.Equal(new[] { 9, 24 }, new[] { r.ReadInt32(), r.ReadInt32() });
                Assert.Equal(new[] { 1.5, 2, 3 }, Enumerable.Range(0, 3).Select(_ => r.ReadDouble()));

                // 72 = 16 + 16 + 16 + 8 + 16, since the four int32 values take 16 bytes.
                Assert.Equal(new[] { 14, 72 }, new[] { r.ReadInt32(), r.ReadInt32() });
                // Class code 12 marks int32 data.
                Assert.Equal(new[] { 6, 8, 12, 0 }, Enumerable.Range(0, 4).Select(_ => r.ReadInt32()));  // int32 class
                Assert.Equal(new[] { 5, 8, 2, 2 }, Enumerable.Range(0, 4).Select(_ => r.ReadInt32()));
                Assert.Equal(new[] { 1, 4 }, new[] { r.ReadInt32(), r.ReadInt32() });
                Assert.Equal("mask", Encoding.ASCII.GetString(r.ReadBytes(8)).TrimEnd('\0'));
                // An int32 data tag of 16 bytes, followed by the values in column-major order.
                Assert.Equal(new[] { 5, 16, 1, 3, 2, 4 }, Enumerable.Range(0, 6).Select(_ => r.ReadInt32()));   // column-major
                // The two matrices fill the file exactly, with no trailing bytes.
                Assert.Equal(r.BaseStream.Length, r.BaseStream.Position);
            }
            finally { File.Delete(path); }
        }
    }
}
