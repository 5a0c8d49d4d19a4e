/*
 * Supplies per-element-type arithmetic to the generic array code, along with the size arithmetic
 * behind broadcasting. Make builds one Ops bundle of delegates for each supported element type,
 * and Num<E>.O caches it, so generic code such as ILMath.Sum calls o.Add without knowing E. Num's
 * helpers count elements, pad sizes with trailing ones, derive broadcast sizes and run a binary
 * function over two arrays by those rules.
 */
using System;
using System.Globalization;

namespace ILNumerics
{
    // Element operations per element type (double, complex, int, float, byte, bool).
    internal sealed class Ops<E>
    {
        /// <summary>
        /// For byte these cast the int result back to byte; for bool they are logical operations.
        /// </summary>
        public Func<E, E, E> Add, Sub, Mul, Div;
        public Func<E, E> Neg;
        public Func<E, E, int> Cmp;
        public Func<E, E, bool> Eq;
        /// <summary>
        /// ToD and ToC convert an element to double or complex. FromD goes the other way and rounds
        /// for int and byte.
        /// </summary>
        public Func<E, double> ToD;
        public Func<E, complex> ToC;
        public Func<double, E> FromD;
        public Func<E, string> Fmt;
        public string Name;
    }

    internal static class Num<E>
    {
        /// <summary>
        /// Built once per E on first use. If E is unsupported, Make throws, which surfaces as a
        /// TypeInitializationException at that access.
        /// </summary>
        internal static readonly Ops<E> O = (Ops<E>)Num.Make(typeof(E));
    }

    internal static class Num
    {
        /// <summary>
        /// Formats with six significant digits in the current culture, so 3.14159265 prints as
        /// 3.14159.
        /// </summary>
        static string G(double d) => d.ToString("G6", CultureInfo.CurrentCulture);

        // Rounds half away from zero; used wherever a real number becomes an integer (see ILMath.toint32).
        internal static int Round(double d) => checked((int)Math.Round(d, MidpointRounding.AwayFromZero));

        internal static object Make(Type t)
        {
            if (t == typeof(double))
                return new Ops<double>
                {
                    Add = (a, b) => a + b, Sub = (a, b) => a - b, Mul = (a, b) => a * b, Div = (a, b) => a / b,
                    Neg = a => -a, Cmp = (a, b) => a.CompareTo(b), Eq = (a, b) => a == b,
                    ToD = a => a, ToC = a => a, FromD = a => a, Fmt = G, Name = "double"
                };
            // Eq compares both parts while Cmp looks only at real parts, so 1+2i and 1-5i order as
            // equal yet are not Eq.
            if (t == typeof(complex))
                return new Ops<complex>
                {
                    Add = (a, b) => a + b, Sub = (a, b) => a - b, Mul = (a, b) => a * b, Div = (a, b) => a / b,
                    Neg = a => -a,
                    // Ordering compares real parts: LinearInterpolation (Form0MDIMain) compares positions
                    // whose imaginary parts are zero, or all equal for the image layer.
                    Cmp = (a, b) => a.real.CompareTo(b.real), Eq = (a, b) => a == b,
                    ToD = a => a.real, ToC = a => a, FromD = a => a, Fmt = a => a.ToString(), Name = "complex"
                };
            // FromD uses Round, so 2.5 gives 3 and -2.5 gives -3. Values outside the int range,
            // and NaN, throw an OverflowException from the checked cast.
            if (t == typeof(int))
                return new Ops<int>
                {
                    Add = (a, b) => a + b, Sub = (a, b) => a - b, Mul = (a, b) => a * b, Div = (a, b) => a / b,
                    Neg = a => -a, Cmp = (a, b) => a.CompareTo(b), Eq = (a, b) => a == b,
                    ToD = a => a, ToC = a => a, FromD = Round, Fmt = a => a.ToString(CultureInfo.CurrentCulture), Name = "int32"
                };
            if (t == typeof(float))
                return new Ops<float>
                {
                    Add = (a, b) => a + b, Sub = (a, b) => a - b, Mul = (a, b) => a * b, Div = (a, b) => a / b,
                    Neg = a => -a, Cmp = (a, b) => a.CompareTo(b), Eq = (a, b) => a == b,
                    ToD = a => a, ToC = a => a, FromD = a => (float)a, Fmt = a => G(a), Name = "single"
                };
            // FromD rounds half away from zero before narrowing to byte.
            if (t == typeof(byte))
                return new Ops<byte>
                {
                    Add = (a, b) => (byte)(a + b), Sub = (a, b) => (byte)(a - b), Mul = (a, b) => (byte)(a * b),
                    Div = (a, b) => (byte)(a / b), Neg = a => a, Cmp = (a, b) => a.CompareTo(b), Eq = (a, b) => a == b,
                    ToD = a => a, ToC = a => a, FromD = a => (byte)Round(a), Fmt = a => a.ToString(), Name = "byte"
                };
            // Add is or, Sub is exclusive or and Mul is and. FromD maps any non-zero value to
            // true.
            if (t == typeof(bool))
                return new Ops<bool>
                {
                    Add = (a, b) => a | b, Sub = (a, b) => a ^ b, Mul = (a, b) => a & b, Div = (a, b) => a,
                    Neg = a => !a, Cmp = (a, b) => a.CompareTo(b), Eq = (a, b) => a == b,
                    ToD = a => a ? 1 : 0, ToC = a => a ? 1 : 0, FromD = a => a != 0, Fmt = a => a ? "1" : "0", Name = "logical"
                };
            throw new NotSupportedException("element type " + t.Name);
        }

        /// <summary>
        /// An empty size list gives 1, and a zero in any dimension gives 0.
        /// </summary>
        internal static int Prod(int[] d)
        {
            int n = 1;
            foreach (int x in d) n *= x;
            return n;
        }

        internal static int[] Pad(int[] d, int n)
        {
            var r = new int[n];
            // Missing trailing dimensions become 1, so 2x3 padded to 4 gives 2x3x1x1.
            for (int i = 0; i < n; i++) r[i] = i < d.Length ? d[i] : 1;
            return r;
        }

        // Result size of an element-wise operation: equal sizes, or size 1 against any size
        // (scalar, row against matrix, column against matrix, row against column of other length).
        internal static int[] BDims(int[] a, int[] b)
        {
            var r = new int[Math.Max(a.Length, b.Length)];
            for (int i = 0; i < r.Length; i++)
            {
                // Missing dimensions count as 1. For example, 3x1 with 1x4 gives 3x4, while 2x3
                // with 3x2 throws.
                int x = i < a.Length ? a[i] : 1, y = i < b.Length ? b[i] : 1;
                if (x == y || y == 1) r[i] = x;
                else if (x == 1) r[i] = y;
                else throw new ArgumentException("non-conformant sizes: " + string.Join("x", a) + " and " + string.Join("x", b));
            }
            return r;
        }

        static bool IsVec(int[] d) => d.Length == 2 && (d[0] == 1 || d[1] == 1);

        internal static R[] Bin<A, B, R>(A[] a, int[] da, B[] b, int[] db, Func<A, B, R> f, out int[] dr)
        {
            // A row and a column of the same length pair up element by element (result shaped
            // like the left one): d30_k3ofLayer (Form2.ImpedanceAndPeaks) combines its 2x1 layer impedances with
            // 1x2 input impedances of the same two neighbours.
            if (a.Length == b.Length && a.Length > 1 && IsVec(da) && IsVec(db)) db = da;
            dr = BDims(da, db);
            int n = Prod(dr);
            var r = new R[n];
            // Both counts equal n only when both sizes match the result size up to trailing ones,
            // so a flat walk pairs the right elements. The next two branches broadcast a scalar on
            // either side.
            if (a.Length == n && b.Length == n)
                for (int k = 0; k < n; k++) r[k] = f(a[k], b[k]);
            else if (a.Length == 1)
                for (int k = 0; k < n; k++) r[k] = f(a[0], b[k]);
            else if (b.Length == 1)
                for (int k = 0; k < n; k++) r[k] = f(a[k], b[0]);
            else
            {
                int nd = dr.Length, ia = 0, ib = 0;
                // sa and sb hold 0 for broadcast dimensions, so that operand's offset stays put
                // along them.
                int[] sa = Strides(da, nd), sb = Strides(db, nd), c = new int[nd];
                for (int k = 0; k < n; k++)
                {
                    r[k] = f(a[ia], b[ib]);
                    // Works like an odometer: step along dimension 0, and when its counter reaches
                    // dr[j], rewind both offsets by that full stretch and carry into the next
                    // dimension. For a 3x1 a and a 1x4 b, sa is [1, 0] and sb is [0, 1]: ia cycles
                    // 0, 1, 2 while ib stays put, then ib steps by 1.
                    for (int j = 0; j < nd; j++)
                    {
                        ia += sa[j]; ib += sb[j];
                        if (++c[j] < dr[j]) break;
                        ia -= sa[j] * dr[j]; ib -= sb[j] * dr[j]; c[j] = 0;
                    }
                }
            }
            return r;
        }

        // Column-major strides, 0 for singleton dimensions (broadcast).
        static int[] Strides(int[] d, int nd)
        {
            var s = new int[nd];
            for (int j = 0, p = 1; j < nd; j++)
            {
                int x = j < d.Length ? d[j] : 1;
                // For example, 3x1 gives [1, 0] and 2x3 gives [1, 2].
                s[j] = x == 1 ? 0 : p;
                p *= x;
            }
            return s;
        }
    }
}
