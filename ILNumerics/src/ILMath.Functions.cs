using System;
using System.Collections.Generic;
using ILNumerics.Algorithms;

namespace ILNumerics
{
    public static partial class ILMath
    {
        /// <summary>
        /// Applies f to each element and keeps A's size.
        /// </summary>
        static ILRetArray<R> Map<T, R>(ILDenseArray<T> a, Func<T, R> f) => new ILRetArray<R>(Array.ConvertAll(a.Data, x => f(x)), a.Dims);

        /// <summary>
        /// Broadcasts a and b by Num.Bin's rules and wraps the bool results with the broadcast
        /// size.
        /// </summary>
        static ILLogical Rel<T>(ILDenseArray<T> a, ILDenseArray<T> b, Func<T, T, bool> f) =>
            new ILLogical(Num.Bin(a.Data, a.Dims, b.Data, b.Dims, f, out int[] dr), dr);

        // dim -1 (or none) means the first non-singleton dimension.
        static int Dim(int[] d, int dim)
        {
            // For example, dims 1x5 give 1, and all-singleton dims such as 1x1 give 0.
            if (dim >= 0) return dim;
            for (int i = 0; i < d.Length; i++) if (d[i] != 1) return i;
            return 0;
        }

        // Splits the array around dimension dim: element (i, j, o) sits at i + inner * (j + len * o).
        static void Split(int[] d, int dim, out int inner, out int len, out int outer)
        {
            inner = 1; outer = 1;
            // A dim past the last stored dimension counts as a trailing singleton: len is 1 and
            // every element falls into inner. For example, dims 2x3x4 with dim 1 give inner 2, len
            // 3, outer 4.
            len = dim < d.Length ? d[dim] : 1;
            for (int i = 0; i < Math.Min(dim, d.Length); i++) inner *= d[i];
            for (int i = dim + 1; i < d.Length; i++) outer *= d[i];
        }

        static int[] With(int[] d, int dim, int len)
        {
            // Extends d with ones when dim lies past its end, so dims 2x3 with dim 3 and len 1
            // give 2x3x1x1.
            var r = new int[Math.Max(d.Length, dim + 1)];
            for (int i = 0; i < r.Length; i++) r[i] = i < d.Length ? d[i] : 1;
            r[dim] = len;
            return r;
        }

        // Reduces along dim; f receives the values of one fibre and its length.
        static ILRetArray<R> Reduce<T, R>(ILDenseArray<T> a, int dim, Func<T[], R> f)
        {
            int[] d = a.Dims;
            dim = Dim(d, dim);
            Split(d, dim, out int inner, out int len, out int outer);
            // There is one result per (i, o) pair, stored at i + inner * o. That is the
            // column-major order of the size with dim collapsed to 1.
            var r = new R[inner * outer];
            // buf is reused for every fibre, so f must take what it needs before returning and
            // must not keep the array.
            var buf = new T[len];
            for (int o = 0; o < outer; o++)
                for (int i = 0; i < inner; i++)
                {
                    for (int j = 0; j < len; j++) buf[j] = a.Data[i + inner * (j + len * o)];
                    // When len is 0, f receives an empty array; Sum then returns zero and mean
                    // divides 0 by 0.
                    r[i + inner * o] = f(buf);
                }
            return new ILRetArray<R>(r, With(d, dim, 1));
        }

        static T Sum<T>(T[] v)
        {
            // Starts from default(T), the zero of each numeric type, so an empty fibre sums to
            // zero.
            var o = Num<T>.O;
            T s = default(T);
            foreach (T x in v) s = o.Add(s, x);
            return s;
        }

        public static ILRetArray<double> sum(ILInArray<double> A, int dim = -1) => Reduce(A, dim, Sum);
        public static ILRetArray<complex> sum(ILInArray<complex> A, int dim = -1) => Reduce(A, dim, Sum);
        public static ILRetArray<int> sum(ILInArray<int> A, int dim = -1) => Reduce(A, dim, Sum);

        public static ILRetArray<complex> prod(ILInArray<complex> A, int dim = -1) =>
            Reduce(A, dim, v => { complex p = 1; foreach (var x in v) p = p * x; return p; });

        public static ILRetArray<double> mean(ILInArray<double> A, int dim = -1) => Reduce(A, dim, v => Sum(v) / v.Length);
        public static ILRetArray<complex> mean(ILInArray<complex> A, int dim = -1) => Reduce(A, dim, v => Sum(v) / v.Length);

        // Minimum (sign -1) or maximum (sign 1) along dim, NaN ignored; I receives the 0-based
        // positions along dim as doubles.
        static ILRetArray<T> Extreme<T>(ILDenseArray<T> A, ILOutArray<double> I, int dim, int sign, Func<T, bool> isNaN)
        {
            var o = Num<T>.O;
            var pos = new List<double>();
            var r = Reduce(A, dim, v =>
            {
                int b = -1;
                for (int j = 0; j < v.Length; j++)
                    if (!isNaN(v[j]) && (b < 0 || o.Cmp(v[j], v[b]) * sign > 0)) b = j;
                // A fibre holding only NaN leaves b at -1. Its position is reported as 0 and its
                // value is v[0], a NaN.
                pos.Add(Math.Max(b, 0));
                return b < 0 ? (v.Length > 0 ? v[0] : default(T)) : v[b];
            });
            if (!isnull(I)) I.a = new ILRetArray<double>(pos.ToArray(), r.Dims);
            return r;
        }

        public static ILRetArray<double> max(ILInArray<double> A, ILOutArray<double> I = null, int dim = -1) => Extreme(A, I, dim, 1, double.IsNaN);
        public static ILRetArray<float> max(ILInArray<float> A, ILOutArray<double> I = null, int dim = -1) => Extreme(A, I, dim, 1, float.IsNaN);
        public static ILRetArray<double> min(ILInArray<double> A, ILOutArray<double> I = null, int dim = -1) => Extreme(A, I, dim, -1, double.IsNaN);
        public static ILRetArray<float> min(ILInArray<float> A, ILOutArray<double> I = null, int dim = -1) => Extreme(A, I, dim, -1, float.IsNaN);
        // Element-wise for int (Form2.ModeButtons); the double overloads above are the index form.
        public static ILRetArray<int> max(ILInArray<int> A, ILInArray<int> B) =>
            new ILRetArray<int>(Num.Bin(A.Data, A.Dims, B.Data, B.Dims, Math.Max, out int[] dr), dr);

        // Order-preserving map of doubles onto unsigned keys, so ILQuickSort's ulong cores sort them.
        static ulong Key(double x)
        {
            // Non-negative doubles (sign bit clear) get the top bit set, which places them above
            // every negative. Negative ones are complemented, which reverses their order so a more
            // negative value gets a smaller key. For example, -1.0, -0.0, 0.0 and 1.0 map to
            // increasing keys, with -0.0 just below 0.0.
            long b = BitConverter.DoubleToInt64Bits(x);
            return b < 0 ? ~(ulong)b : (ulong)b | 0x8000000000000000UL;
        }

        /// <summary>
        /// Inverts Key. A set top bit marks a former non-negative value and is cleared; otherwise
        /// the complement is undone.
        /// </summary>
        static double Unkey(ulong k) =>
            BitConverter.Int64BitsToDouble((k & 0x8000000000000000UL) != 0 ? (long)(k & 0x7FFFFFFFFFFFFFFFUL) : (long)~k);

        // The 4th argument means descending (Form0MDIMain sorts fractions "in descending order").
        // I receives the original 0-based positions along dim, in A's shape.
        public static ILRetArray<double> sort(ILInArray<double> A, ILOutArray<double> I, int dim, bool descending)
        {
            int[] d = A.Dims;
            dim = Dim(d, dim);
            Split(d, dim, out int inner, out int len, out int outer);
            int n = A.Length;
            var keys = new ulong[n];
            var idx = new double[n];
            for (int k = 0; k < n; k++)
            {
                keys[k] = Key(A.Data[k]);
                // Gives the position along dim of linear index k. For dims 3x4 with dim 0, inner
                // is 1 and len is 3, so k = 5 sits at position 2.
                idx[k] = k / inner % len;
            }
            // Fibres of length 0 or 1 are already in order.
            if (n > 0 && len > 1)
                for (int o = 0; o < outer; o++)
                    for (int i = 0; i < inner; i++)
                    {
                        // lo is the fibre's first linear position and hi its last. Its elements
                        // lie inner apart, and that stride is passed as the last argument.
                        int lo = i + inner * len * o, hi = lo + inner * (len - 1);
                        if (descending) ILQuickSort.QuickSortDescIDXMT(keys, idx, lo, hi, inner);
                        else ILQuickSort.QuickSortAscIDXMT(keys, idx, lo, hi, inner);
                    }
            if (!isnull(I)) I.a = new ILRetArray<double>(idx, d);
            // Keys are turned back into doubles after sorting, so the values come out bit-for-bit
            // as given, only reordered.
            return new ILRetArray<double>(Array.ConvertAll(keys, Unkey), d);
        }

        // 0-based linear positions of the non-zero elements (a row for a row, else a column).
        public static ILRetArray<double> find(ILInArray<int> A)
        {
            var r = new List<double>();
            // Walks Data in linear (column-major) order, so positions come out ascending.
            for (int k = 0; k < A.Length; k++) if (A.Data[k] != 0) r.Add(k);
            // A 1xn input gives a 1 x count row; any other size, including an empty one, gives a
            // count x 1 column.
            return A.Dims.Length == 2 && A.Dims[0] == 1 ? new ILRetArray<double>(r.ToArray(), 1, r.Count) : new ILRetArray<double>(r.ToArray(), r.Count, 1);
        }

        // order-th difference along the first non-singleton dimension.
        public static ILRetArray<double> diff(ILInArray<double> A, int order = 1)
        {
            ILDenseArray<double> x = A;
            for (int q = 0; q < order; q++)
            {
                int[] d = x.Dims;
                // The dimension is picked again on each pass. For a 1x3 [1 4 9], the first pass
                // gives [3 5] and the second gives [2]; a third pass would work on a 1x1 along
                // dimension 0 and leave no elements.
                int dim = Dim(d, -1);
                Split(d, dim, out int inner, out int len, out int outer);
                // m is clamped so that an empty dimension stays empty instead of going negative.
                int m = Math.Max(len - 1, 0);
                var r = new double[inner * m * outer];
                for (int o = 0; o < outer; o++)
                    for (int j = 0; j < m; j++)
                        for (int i = 0; i < inner; i++)
                            r[i + inner * (j + m * o)] = x.Data[i + inner * (j + 1 + len * o)] - x.Data[i + inner * (j + len * o)];
                x = new ILRetArray<double>(r, With(d, dim, m));
            }
            return new ILRetArray<double>(x.st);
        }

        public static ILLogical and(ILLogical A, ILLogical B) => Rel(A, B, (x, y) => x && y);
        public static ILLogical ge(ILInArray<double> A, ILInArray<double> B) => Rel(A, B, (x, y) => x >= y);
        public static ILLogical neq(ILInArray<double> A, ILInArray<double> B) => Rel(A, B, (x, y) => x != y);
        public static ILLogical neq(ILInArray<complex> A, ILInArray<complex> B) => Rel(A, B, (x, y) => x != y);
        public static ILRetArray<double> multiplyElem(ILInArray<double> A, ILInArray<double> B) => A * B;

        public static ILRetArray<double> repmat(ILInArray<double> A, params int[] reps) => Repmat(A, reps);
        public static ILRetArray<complex> repmat(ILInArray<complex> A, params int[] reps) => Repmat(A, reps);

        static ILRetArray<T> Repmat<T>(ILDenseArray<T> A, int[] reps)
        {
            // Both sizes are padded with ones to the longer of A's rank and the reps count; reps
            // that are missing count as 1.
            int nd = Math.Max(A.Dims.Length, reps.Length);
            int[] sd = Num.Pad(A.Dims, nd), rd = new int[nd];
            for (int i = 0; i < nd; i++) rd[i] = sd[i] * (i < reps.Length ? reps[i] : 1);
            var I = new ILBaseArray[nd];
            for (int i = 0; i < nd; i++)
            {
                var ix = new int[rd[i]];
                // The index along dimension i cycles through the source positions. For a 2x3 A
                // with reps (2, 1), the row indices are 0, 1, 0, 1 and the column indices are 0,
                // 1, 2.
                for (int k = 0; k < ix.Length; k++) ix[k] = k % sd[i];
                I[i] = new ILRetArray<int>(ix, ix.Length, 1);
            }
            return new ILRetArray<T>(A.st).Get(I);
        }

        // Rows follow Y and columns follow X (Form1's d1/d2 map); the Y grid goes to outY.
        public static ILRetArray<double> meshgrid(ILInArray<double> X, ILInArray<double> Y, ILOutArray<double> outY)
        {
            int nx = X.Length, ny = Y.Length;
            var gx = new double[nx * ny];
            var gy = new double[nx * ny];
            // Both grids are ny x nx: every element of column j holds X[j], and every element of
            // row i holds Y[i].
            for (int j = 0; j < nx; j++)
                for (int i = 0; i < ny; i++)
                {
                    gx[i + j * ny] = X.Data[j];
                    gy[i + j * ny] = Y.Data[i];
                }
            if (!isnull(outY)) outY.a = new ILRetArray<double>(gy, ny, nx);
            return new ILRetArray<double>(gx, ny, nx);
        }

        public static ILRetArray<double> abs(ILInArray<complex> A) => Map(A, complex.Abs);
        public static ILRetArray<double> abs(ILInArray<double> A) => Map(A, Math.Abs);
        public static ILRetArray<float> abs(ILInArray<float> A) => Map(A, Math.Abs);
        public static ILRetArray<complex> sqrt(ILInArray<complex> A) => Map(A, complex.Sqrt);
        /// <summary>
        /// The double overloads call Math directly, so sqrt and log of negative values give NaN
        /// rather than complex results.
        /// </summary>
        public static ILRetArray<double> sqrt(ILInArray<double> A) => Map(A, Math.Sqrt);
        public static ILRetArray<complex> exp(ILInArray<complex> A) => Map(A, complex.Exp);
        public static ILRetArray<double> log(ILInArray<double> A) => Map(A, Math.Log);
        public static ILRetArray<double> log10(ILInArray<double> A) => Map(A, Math.Log10);
        public static ILRetArray<complex> sin(ILInArray<complex> A) => Map(A, complex.Sin);
        public static ILRetArray<double> sin(ILInArray<double> A) => Map(A, Math.Sin);
        public static ILRetArray<complex> cos(ILInArray<complex> A) => Map(A, complex.Cos);
        public static ILRetArray<complex> tan(ILInArray<complex> A) => Map(A, complex.Tan);
        public static ILRetArray<complex> asin(ILInArray<complex> A) => Map(A, complex.Asin);
        public static ILRetArray<complex> atan(ILInArray<complex> A) => Map(A, complex.Atan);
        public static ILRetArray<double> atan(ILInArray<double> A) => Map(A, Math.Atan);
        /// <summary>
        /// pow broadcasts A and B by the same rules as the comparison functions.
        /// </summary>
        public static ILRetArray<complex> pow(ILInArray<complex> A, ILInArray<complex> B) =>
            new ILRetArray<complex>(Num.Bin(A.Data, A.Dims, B.Data, B.Dims, complex.Pow, out int[] dr), dr);
        public static ILRetArray<double> pow(ILInArray<double> A, ILInArray<double> B) =>
            new ILRetArray<double>(Num.Bin(A.Data, A.Dims, B.Data, B.Dims, Math.Pow, out int[] dr), dr);
        /// <summary>
        /// real and imag read the struct fields, so a complex array maps to a double array of the
        /// same size.
        /// </summary>
        public static ILRetArray<double> real(ILInArray<complex> A) => Map(A, x => x.real);
        public static ILRetArray<double> imag(ILInArray<complex> A) => Map(A, x => x.imag);
        public static ILRetArray<complex> conj(ILInArray<complex> A) => Map(A, complex.Conj);
    }
}
