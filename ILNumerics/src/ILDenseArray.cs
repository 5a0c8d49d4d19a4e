/*
 * Implements dense n-dimensional arrays stored column-major in an ILStore, which several handles
 * may share. ILSize.Norm brings every size to a canonical form. Subscripts are ILBaseArray objects
 * (end markers, full ranges, ranges, strings, or dense arrays themselves), and each turns into
 * zero-based positions through Idx(len). The indexer runs EffDims, then Resolve, then Offsets to
 * find storage positions. Get copies from those positions, Set writes to them (growing the array
 * first if needed), and a null value deletes. Arithmetic and comparison operators pass per-element
 * functions from Num<E>.O into Num.Bin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace ILNumerics
{
    public sealed class ILSize
    {
        internal readonly int[] d;

        // One dimension n means n x 1; trailing singleton dimensions beyond the second are dropped.
        public ILSize(params int[] dims) { d = Norm(dims); }

        /// <summary>
        /// Every branch returns a fresh array, so the caller's array is never kept.
        /// </summary>
        internal static int[] Norm(int[] dims)
        {
            if (dims.Length == 0) return new[] { 0, 0 };
            if (dims.Length == 1) return new[] { dims[0], 1 };
            // Only singleton dimensions after the second are dropped; for example, {3, 4, 1, 1}
            // becomes {3, 4} and {3, 1, 1} becomes {3, 1}.
            int n = dims.Length;
            while (n > 2 && dims[n - 1] == 1) n--;
            foreach (int x in dims)
                if (x < 0) throw new ArgumentException("negative dimension length");
            var r = new int[n];
            Array.Copy(dims, r, n);
            return r;
        }

        /// <summary>
        /// Dimensions past the stored count report length 1.
        /// </summary>
        public int this[int dim] => dim < d.Length ? d[dim] : 1;
        /// <summary>
        /// The product is taken in a long; any zero dimension makes it 0.
        /// </summary>
        public long NumberOfElements { get { long n = 1; foreach (int x in d) n *= x; return n; } }
        /// <summary>
        /// Zero-length dimensions count as non-singleton.
        /// </summary>
        public int NonSingletonDimensions { get { int c = 0; foreach (int x in d) if (x != 1) c++; return c; } }
        public int NumberOfDimensions => d.Length;
        public override string ToString() => string.Join("x", d);
    }

    /// <summary>
    /// Base of everything usable as a subscript. The implicit conversions below let ints, doubles,
    /// complex values and strings be passed directly to the indexer.
    /// </summary>
    public abstract class ILBaseArray
    {
        // Positions this subscript selects in a dimension of length len.
        internal abstract int[] Idx(int len);
        internal virtual bool IsFull => false;
        internal virtual ILRetArray<double> AsDouble() => throw new ArgumentException("numeric array expected");
        internal virtual ILRetArray<complex> AsComplex() => throw new ArgumentException("numeric array expected");

        /// <summary>
        /// A numeric scalar becomes a 1x1 array, and its Idx rounds the value to a position.
        /// </summary>
        public static implicit operator ILBaseArray(int v) => new ILRetArray<int>(new[] { v }, 1, 1);
        public static implicit operator ILBaseArray(double v) => new ILRetArray<double>(new[] { v }, 1, 1);
        public static implicit operator ILBaseArray(complex v) => new ILRetArray<complex>(new[] { v }, 1, 1);
        public static implicit operator ILBaseArray(string s) => new StrIdx(s);

        /// <summary>
        /// Inclusive range from a to b. It is empty when b &lt; a, so Seq(0, -1) for a zero-length
        /// dimension selects nothing.
        /// </summary>
        internal static int[] Seq(int a, int b)
        {
            var r = new int[Math.Max(0, b - a + 1)];
            for (int k = 0; k < r.Length; k++) r[k] = a + k;
            return r;
        }
    }

    /// <summary>
    /// Marks a position relative to the last one: offset 0 gives len - 1, and end - 2 gives len -
    /// 3. A result below zero is rejected later by Resolve.
    /// </summary>
    public sealed class ILEnd : ILBaseArray
    {
        readonly int off;
        internal ILEnd(int off) { this.off = off; }
        /// <summary>
        /// Returns a new marker, so a shared end marker is never changed.
        /// </summary>
        public static ILEnd operator -(ILEnd e, int k) => new ILEnd(e.off - k);
        public static ILEnd operator +(ILEnd e, int k) => new ILEnd(e.off + k);
        internal override int[] Idx(int len) => new[] { len - 1 + off };
    }

    internal sealed class FullIdx : ILBaseArray
    {
        internal override int[] Idx(int len) => Seq(0, len - 1);
        internal override bool IsFull => true;
    }

    /// <summary>
    /// Both bounds resolve against the same length and must give exactly one position each; a lower
    /// bound above the upper gives an empty selection.
    /// </summary>
    internal sealed class RangeIdx : ILBaseArray
    {
        readonly ILBaseArray a, b;
        internal RangeIdx(ILBaseArray a, ILBaseArray b) { this.a = a; this.b = b; }
        internal override int[] Idx(int len) => Seq(One(a, len), One(b, len));
        static int One(ILBaseArray x, int len)
        {
            int[] i = x.Idx(len);
            if (i.Length != 1) throw new ArgumentException("range bounds must be scalar");
            return i[0];
        }
    }

    // ":" or "a:b" (0-based, inclusive) or "a".
    internal sealed class StrIdx : ILBaseArray
    {
        readonly string s;
        internal StrIdx(string s) { this.s = s.Trim(); }
        internal override bool IsFull => s == ":";
        /// <summary>
        /// With len 5, "2:end" gives {2, 3, 4} and "3" gives {3}.
        /// </summary>
        internal override int[] Idx(int len)
        {
            if (s == ":") return Seq(0, len - 1);
            string[] p = s.Split(':');
            int a = Bound(p[0], len);
            return p.Length == 1 ? new[] { a } : Seq(a, Bound(p[p.Length - 1], len));
        }
        static int Bound(string t, int len)
        {
            t = t.Trim();
            // Parsing uses the invariant culture, so the result does not depend on the machine's
            // locale; text that is not an integer makes int.Parse throw.
            return t == "end" ? len - 1 : int.Parse(t, System.Globalization.CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Holds the data and size that any number of handles share. Resize and Delete replace both
    /// fields together.
    /// </summary>
    internal sealed class ILStore<E>
    {
        internal E[] d;
        internal int[] dims;
        internal ILStore(E[] d, int[] dims)
        {
            // Rejects a size whose element product differs from the data length, so every store's
            // dims and d agree from the start.
            if (Num.Prod(dims) != d.Length) throw new ArgumentException("data length does not match the size");
            this.d = d; this.dims = dims;
        }
    }

    public abstract class ILDenseArray<E> : ILBaseArray, IEnumerable<E>
    {
        internal ILStore<E> st;

        internal ILDenseArray(ILStore<E> st) { this.st = st; }
        /// <summary>
        /// Sizes are normalized here, so stored dims always have at least two entries and no
        /// trailing singletons past the second.
        /// </summary>
        internal ILDenseArray(E[] d, params int[] dims) { st = new ILStore<E>(d, ILSize.Norm(dims)); }

        internal E[] Data => st.d;
        internal int[] Dims => st.dims;
        static Ops<E> O => Num<E>.O;

        public int Length => st.d.Length;
        public ILSize Size => new ILSize(st.dims);
        public ILSize S => Size;
        /// <summary>
        /// True for any normalized size of at most two dimensions, including empty and 1x1.
        /// </summary>
        public bool IsMatrix => st.dims.Length <= 2;
        public ILRetArray<E> C => new ILRetArray<E>((E[])st.d.Clone(), st.dims);
        /// <summary>
        /// Returns the live storage array, so writes to it change this array and every handle
        /// sharing its store.
        /// </summary>
        public E[] GetArrayForRead() => st.d;

        public ILRetArray<E> T
        {
            get
            {
                if (st.dims.Length > 2) throw new ArgumentException("transpose needs a matrix");
                // Element (i, j) moves from i + j * m to j + i * n. For a 2x3 array, (0, 1) at
                // index 2 lands at index 1 of the 3x2 result.
                int m = st.dims[0], n = st.dims[1];
                var r = new E[m * n];
                for (int j = 0; j < n; j++)
                    for (int i = 0; i < m; i++) r[j + i * n] = st.d[i + j * m];
                return new ILRetArray<E>(r, n, m);
            }
        }

        /// <summary>
        /// The data is cloned; the store constructor throws if the new size holds a different
        /// element count.
        /// </summary>
        public ILRetArray<E> Reshape(params int[] dims) => new ILRetArray<E>((E[])st.d.Clone(), dims);
        public ILRetArray<E> Reshape(ILSize size) => Reshape(size.d);

        public void ExportValues(ref E[] arr)
        {
            // A long enough array is reused; its elements past Length are left untouched.
            if (arr == null || arr.Length < Length) arr = new E[Length];
            Array.Copy(st.d, arr, Length);
        }

        public ILRetArray<E> Concat(ILInArray<E> b, int dim)
        {
            int[] da = st.dims, db = b.st.dims;
            // Both sizes are padded to the same number of dimensions, and all dimensions except
            // dim must match.
            int nd = Math.Max(Math.Max(da.Length, db.Length), dim + 1);
            int[] pa = Num.Pad(da, nd), pb = Num.Pad(db, nd), dr = (int[])pa.Clone();
            for (int i = 0; i < nd; i++)
                if (i != dim && pa[i] != pb[i]) throw new ArgumentException("sizes do not match for concatenation");
            dr[dim] = pa[dim] + pb[dim];
            // Data is copied in outer blocks, each holding ca elements of this array followed by
            // cb of b. Joining 2x3 and 1x3 along dim 0 gives inner 1, outer 3, ca 2 and cb 1, so
            // each column of the 3x3 result is two elements of this array then one of b.
            int inner = 1, outer = 1;
            for (int i = 0; i < dim; i++) inner *= pa[i];
            for (int i = dim + 1; i < nd; i++) outer *= pa[i];
            int ca = inner * pa[dim], cb = inner * pb[dim];
            var r = new E[Num.Prod(dr)];
            for (int o = 0; o < outer; o++)
            {
                Array.Copy(st.d, o * ca, r, o * (ca + cb), ca);
                Array.Copy(b.st.d, o * cb, r, o * (ca + cb) + ca, cb);
            }
            return new ILRetArray<E>(r, dr);
        }

        /// <summary>
        /// Enumerates a clone, so writes during a foreach do not affect the loop.
        /// </summary>
        public IEnumerator<E> GetEnumerator() => ((IEnumerable<E>)st.d.Clone()).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        // A 1x1 array prints header and value on one line: Form2.MaxwellGarnettAndFiles and Form2.LayerFields cut the first 28
        // characters (the header) off; larger arrays put their rows after the header line
        // (Form2.StackEditing drops the first line).
        public override string ToString()
        {
            // The header shows the element type name and size, for example "<double> [2x3]".
            string h = "<" + O.Name + "> [" + string.Join("x", st.dims) + "]";
            var sb = new StringBuilder();
            if (Length == 1) return sb.Append(h.PadRight(28)).Append(O.Fmt(st.d[0])).ToString();
            sb.Append(h.PadRight(27)).Append('\n');
            // The m == 0 guard avoids a division by zero. For more than two dimensions, n = Length
            // / m folds the higher dimensions into extra columns.
            int m = st.dims[0], n = m == 0 ? 0 : Length / m;
            for (int i = 0; i < m; i++)
            {
                if (i > 0) sb.Append('\n');
                for (int j = 0; j < n; j++)
                    sb.Append(j > 0 ? "  " : "").Append(O.Fmt(st.d[i + j * m]));
            }
            return sb.ToString();
        }

        internal override ILRetArray<double> AsDouble() =>
            new ILRetArray<double>(Array.ConvertAll(st.d, x => O.ToD(x)), st.dims);
        internal override ILRetArray<complex> AsComplex() =>
            new ILRetArray<complex>(Array.ConvertAll(st.d, x => O.ToC(x)), st.dims);

        // As a subscript: a logical array selects its true positions (a shorter mask counts as
        // false beyond its end), a numeric array its values (doubles from sort/min/max included).
        internal override int[] Idx(int len)
        {
            if (typeof(E) == typeof(bool))
            {
                var b = (bool[])(object)st.d;
                var r = new List<int>();
                for (int k = 0; k < b.Length; k++) if (b[k]) r.Add(k);
                return r.ToArray();
            }
            // Numeric values are rounded to positions through Num.Round.
            return Array.ConvertAll(st.d, x => Num.Round(O.ToD(x)));
        }

        #region indexing
        /// <summary>
        /// The getter returns a new array holding copies of the selected elements. The setter
        /// writes in place, and a null value deletes.
        /// </summary>
        public ILRetArray<E> this[params ILBaseArray[] idx]
        {
            get => Get(idx);
            set => Set(idx, value);
        }

        // Subscript k of n covers dimension k; the last one covers all remaining dimensions.
        int[] EffDims(int k)
        {
            int[] d = st.dims;
            var e = new int[k];
            for (int i = 0; i < k; i++) e[i] = i < d.Length ? d[i] : 1;
            for (int i = k; i < d.Length; i++) e[k - 1] *= d[i];
            return e;
        }

        /// <summary>
        /// Lower bounds are checked here. Upper bounds are left to the caller, because Get rejects
        /// them while Set grows the array.
        /// </summary>
        static int[][] Resolve(ILBaseArray[] s, int[] e)
        {
            if (s == null || s.Length == 0) throw new ArgumentException("no subscript given");
            var I = new int[s.Length][];
            for (int i = 0; i < s.Length; i++)
            {
                if ((object)s[i] == null) throw new ArgumentNullException("subscript " + i);
                I[i] = s[i].Idx(e[i]);
                foreach (int v in I[i])
                    if (v < 0) throw new IndexOutOfRangeException("negative index " + v);
            }
            return I;
        }

        // Linear storage offsets of the selection, column-major.
        static int[] Offsets(int[][] I, int[] e)
        {
            int k = I.Length, n = 1;
            foreach (var x in I) n *= x.Length;
            var off = new int[n];
            if (n == 0) return off;
            var str = new int[k];
            for (int i = 0, p = 1; i < k; i++) { str[i] = p; p *= e[i]; }
            var c = new int[k];
            for (int q = 0; q < n; q++)
            {
                int o = 0;
                for (int i = 0; i < k; i++) o += I[i][c[i]] * str[i];
                off[q] = o;
                for (int i = 0; i < k; i++)
                {
                    if (++c[i] < I[i].Length) break;
                    c[i] = 0;
                }
            }
            return off;
        }

        /// <summary>
        /// A 1x1 array does not count as a vector.
        /// </summary>
        bool IsVector => st.dims.Length == 2 && (st.dims[0] == 1 || st.dims[1] == 1) && Length > 1;

        // A single subscript: ":" gives a column; a vector keeps its orientation (so a row
        // indexed by a row stays a row, LinearInterpolation); otherwise a logical mask gives a
        // column, an index array keeps its shape and anything else gives a row.
        int[] LinearShape(ILBaseArray s, int n)
        {
            // For a 3x4 matrix, A[":"] gives a 12x1 column, while a 2x2 int index array gives a
            // 2x2 result.
            if (s.IsFull) return new[] { n, 1 };
            if (IsVector) return st.dims[0] == 1 ? new[] { 1, n } : new[] { n, 1 };
            if (s is ILDenseArray<bool>) return new[] { n, 1 };
            if (s is ILDenseArray<double> dd && dd.Length == n) return dd.st.dims;
            if (s is ILDenseArray<int> di && di.Length == n) return di.st.dims;
            return new[] { 1, n };
        }

        /// <summary>
        /// With several subscripts the result has one dimension per subscript, each as long as its
        /// position count; on a 3x4 array, A["0:1", ":"] gives 2x4.
        /// </summary>
        internal ILRetArray<E> Get(ILBaseArray[] s)
        {
            var e = EffDims(s.Length);
            var I = Resolve(s, e);
            for (int i = 0; i < I.Length; i++)
                foreach (int v in I[i])
                    if (v >= e[i]) throw new IndexOutOfRangeException("index " + v + " exceeds dimension length " + e[i]);
            int[] rd;
            if (s.Length == 1) rd = LinearShape(s[0], I[0].Length);
            else rd = Array.ConvertAll(I, x => x.Length);
            var off = Offsets(I, e);
            var r = new E[off.Length];
            E[] d = st.d;
            for (int q = 0; q < off.Length; q++) r[q] = d[off[q]];
            return new ILRetArray<E>(r, rd);
        }

        internal void Set(ILBaseArray[] s, ILDenseArray<E> v)
        {
            // A null value deletes the selection instead of writing to it.
            if ((object)v == null) { Delete(s); return; }
            int k = s.Length;
            var e = EffDims(k);
            var I = Resolve(s, e);
            var ne = (int[])e.Clone();
            bool grow = false;
            // ne collects the length each dimension needs to hold the largest index written.
            for (int i = 0; i < k; i++)
                foreach (int x in I[i])
                    if (x >= ne[i]) { ne[i] = x + 1; grow = true; }
            // Writing past the end grows the array with zeros; writes in range never reallocate
            // (Parallel.For writes disjoint rows of one array, Form3).
            if (grow)
            {
                int[] d = st.dims;
                if (k == 1)
                {
                    // A column grows downward, while a row, a 1x1 or an empty array grows along
                    // its columns; for a 1x3 row, A[5] = x gives 1x6. With fewer subscripts than
                    // dimensions, the last subscript spans several folded dimensions, so growth
                    // there is rejected.
                    if (d.Length == 2 && d[1] == 1 && d[0] > 1) Resize(new[] { ne[0], 1 });
                    else if (d.Length == 2 && d[0] <= 1) Resize(new[] { 1, ne[0] });
                    else throw new IndexOutOfRangeException("a matrix cannot grow through a linear index");
                }
                else if (k < d.Length) throw new IndexOutOfRangeException("index exceeds dimension length");
                else Resize(ne);
                // The effective dimensions are recomputed so the offsets use the new strides.
                e = EffDims(k);
            }
            var off = Offsets(I, e);
            // When the value shares this store, its data is cloned first so no source element is
            // overwritten before it is read.
            E[] src = v.st == st ? (E[])v.st.d.Clone() : v.st.d, dst = st.d;
            // A one-element value is written to every selected position; otherwise the counts must
            // match.
            if (src.Length == 1)
                for (int q = 0; q < off.Length; q++) dst[off[q]] = src[0];
            else if (src.Length == off.Length)
                for (int q = 0; q < off.Length; q++) dst[off[q]] = src[q];
            else throw new ArgumentException("assignment of " + src.Length + " elements to " + off.Length + " positions");
        }

        /// <summary>
        /// Old elements keep their subscripts in the larger array, and new slots hold default(E).
        /// Going from 2x2 to 3x2, old index 2 at (0, 1) moves to offset 3.
        /// </summary>
        void Resize(int[] nd)
        {
            nd = ILSize.Norm(nd);
            int[] od = Num.Pad(st.dims, nd.Length);
            var r = new E[Num.Prod(nd)];
            var I = new int[nd.Length][];
            for (int i = 0; i < nd.Length; i++) I[i] = Seq(0, od[i] - 1);
            var off = Offsets(I, nd);
            // Offsets lists the old subscript ranges in column-major order, so its q-th entry is
            // where old linear element q belongs.
            for (int q = 0; q < off.Length; q++) r[off[q]] = st.d[q];
            st.d = r;
            st.dims = nd;
        }

        // A[idx] = null: a single subscript removes elements (a column stays a column, anything
        // else becomes a row); with several, all but one must cover their whole dimension.
        void Delete(ILBaseArray[] s)
        {
            // Full subscripts are skipped. The last one becomes the deletion dimension if no
            // earlier subscript was partial, and a second partial subscript throws. For a 3x4
            // array, A[":", 1] = null removes column 1 and leaves 3x3.
            int k = s.Length;
            var e = EffDims(k);
            var I = Resolve(s, e);
            int dim = -1;
            for (int i = 0; i < k; i++)
            {
                var del = new bool[e[i]];
                // Positions past the end are ignored rather than rejected.
                foreach (int x in I[i]) if (x < e[i]) del[x] = true;
                if (Array.TrueForAll(del, b => b) && (dim >= 0 || i < k - 1)) continue;
                if (dim >= 0) throw new ArgumentException("deletion needs all subscripts but one to be full");
                dim = i;
                var keep = new List<int>();
                for (int x = 0; x < e[i]; x++) if (!del[x]) keep.Add(x);
                I[i] = keep.ToArray();
            }
            // All other subscripts are widened to their full range so the whole remaining slice is
            // copied.
            for (int i = 0; i < k; i++) if (i != dim) I[i] = Seq(0, e[i] - 1);
            var off = Offsets(I, e);
            var r = new E[off.Length];
            for (int q = 0; q < off.Length; q++) r[q] = st.d[off[q]];
            int[] nd;
            // When the last of fewer subscripts was trimmed, the folded dimensions collapse into
            // it; otherwise only the deletion dimension shrinks.
            if (k == 1) nd = st.dims.Length == 2 && st.dims[1] == 1 && st.dims[0] > 1 ? new[] { r.Length, 1 } : new[] { 1, r.Length };
            else if (k < st.dims.Length && dim == k - 1) nd = Array.ConvertAll(I, x => x.Length);
            else { nd = Num.Pad(st.dims, Math.Max(k, st.dims.Length)); nd[dim] = I[dim].Length; }
            st.d = r;
            st.dims = ILSize.Norm(nd);
        }
        #endregion

        #region operators
        /// <summary>
        /// Num.Bin applies f to element pairs and reports the result size through dr.
        /// </summary>
        internal static ILRetArray<E> Bin(ILDenseArray<E> a, ILDenseArray<E> b, Func<E, E, E> f)
        {
            var r = Num.Bin(a.st.d, a.st.dims, b.st.d, b.st.dims, f, out int[] dr);
            return new ILRetArray<E>(r, dr);
        }

        static ILRetArray<E> Sc(E v) => new ILRetArray<E>(new[] { v }, 1, 1);

        /// <summary>
        /// O.Cmp gives a signed comparison result, and f turns it into the truth value for each
        /// operator.
        /// </summary>
        internal static ILLogical Rel(ILDenseArray<E> a, ILDenseArray<E> b, Func<int, bool> f) =>
            new ILLogical(Num.Bin(a.st.d, a.st.dims, b.st.d, b.st.dims, (x, y) => f(O.Cmp(x, y)), out int[] dr), dr);

        // == and != compare both parts of complex values. With a null operand they give a
        // scalar (Form3, Form2.ModeSearch compare possibly-null arrays).
        static ILLogical Eq(ILDenseArray<E> a, ILDenseArray<E> b, bool eq)
        {
            if ((object)a == null || (object)b == null)
                return new ILLogical(new[] { ((object)a == null && (object)b == null) == eq }, new[] { 1, 1 });
            return new ILLogical(Num.Bin(a.st.d, a.st.dims, b.st.d, b.st.dims, (x, y) => O.Eq(x, y) == eq, out int[] dr), dr);
        }

        /// <summary>
        /// The operators with an E operand wrap it as a 1x1 array through Sc. The * operator takes
        /// the same Bin path as +, with O.Mul as the element function.
        /// </summary>
        public static ILRetArray<E> operator +(ILDenseArray<E> a, ILDenseArray<E> b) => Bin(a, b, O.Add);
        public static ILRetArray<E> operator +(ILDenseArray<E> a, E b) => Bin(a, Sc(b), O.Add);
        public static ILRetArray<E> operator +(E a, ILDenseArray<E> b) => Bin(Sc(a), b, O.Add);
        public static ILRetArray<E> operator -(ILDenseArray<E> a, ILDenseArray<E> b) => Bin(a, b, O.Sub);
        public static ILRetArray<E> operator -(ILDenseArray<E> a, E b) => Bin(a, Sc(b), O.Sub);
        public static ILRetArray<E> operator -(E a, ILDenseArray<E> b) => Bin(Sc(a), b, O.Sub);
        public static ILRetArray<E> operator *(ILDenseArray<E> a, ILDenseArray<E> b) => Bin(a, b, O.Mul);
        public static ILRetArray<E> operator *(ILDenseArray<E> a, E b) => Bin(a, Sc(b), O.Mul);
        public static ILRetArray<E> operator *(E a, ILDenseArray<E> b) => Bin(Sc(a), b, O.Mul);
        public static ILRetArray<E> operator /(ILDenseArray<E> a, ILDenseArray<E> b) => Bin(a, b, O.Div);
        public static ILRetArray<E> operator /(ILDenseArray<E> a, E b) => Bin(a, Sc(b), O.Div);
        public static ILRetArray<E> operator /(E a, ILDenseArray<E> b) => Bin(Sc(a), b, O.Div);
        /// <summary>
        /// Negation keeps the dims.
        /// </summary>
        public static ILRetArray<E> operator -(ILDenseArray<E> a) => new ILRetArray<E>(Array.ConvertAll(a.st.d, x => O.Neg(x)), a.st.dims);

        public static ILLogical operator <(ILDenseArray<E> a, ILDenseArray<E> b) => Rel(a, b, c => c < 0);
        public static ILLogical operator <(ILDenseArray<E> a, E b) => Rel(a, Sc(b), c => c < 0);
        public static ILLogical operator <(E a, ILDenseArray<E> b) => Rel(Sc(a), b, c => c < 0);
        public static ILLogical operator >(ILDenseArray<E> a, ILDenseArray<E> b) => Rel(a, b, c => c > 0);
        public static ILLogical operator >(ILDenseArray<E> a, E b) => Rel(a, Sc(b), c => c > 0);
        public static ILLogical operator >(E a, ILDenseArray<E> b) => Rel(Sc(a), b, c => c > 0);
        public static ILLogical operator <=(ILDenseArray<E> a, ILDenseArray<E> b) => Rel(a, b, c => c <= 0);
        public static ILLogical operator <=(ILDenseArray<E> a, E b) => Rel(a, Sc(b), c => c <= 0);
        public static ILLogical operator <=(E a, ILDenseArray<E> b) => Rel(Sc(a), b, c => c <= 0);
        public static ILLogical operator >=(ILDenseArray<E> a, ILDenseArray<E> b) => Rel(a, b, c => c >= 0);
        public static ILLogical operator >=(ILDenseArray<E> a, E b) => Rel(a, Sc(b), c => c >= 0);
        public static ILLogical operator >=(E a, ILDenseArray<E> b) => Rel(Sc(a), b, c => c >= 0);
        public static ILLogical operator ==(ILDenseArray<E> a, ILDenseArray<E> b) => Eq(a, b, true);
        public static ILLogical operator ==(ILDenseArray<E> a, E b) => Eq(a, Sc(b), true);
        public static ILLogical operator ==(E a, ILDenseArray<E> b) => Eq(Sc(a), b, true);
        public static ILLogical operator !=(ILDenseArray<E> a, ILDenseArray<E> b) => Eq(a, b, false);
        public static ILLogical operator !=(ILDenseArray<E> a, E b) => Eq(a, Sc(b), false);
        public static ILLogical operator !=(E a, ILDenseArray<E> b) => Eq(Sc(a), b, false);

        /// <summary>
        /// Equals tests reference identity, because == is element-wise and returns an ILLogical.
        /// </summary>
        public override bool Equals(object obj) => ReferenceEquals(this, obj);
        public override int GetHashCode() => base.GetHashCode();

        static double Scalar(ILDenseArray<E> a)
        {
            // Only a one-element array converts; its element goes through O.ToD.
            if (a.Length != 1) throw new InvalidCastException("only a scalar array converts to a number");
            return O.ToD(a.st.d[0]);
        }
        public static explicit operator double(ILDenseArray<E> a) => Scalar(a);
        /// <summary>
        /// The int conversion goes through Num.Round instead of a cast.
        /// </summary>
        public static explicit operator int(ILDenseArray<E> a) => Num.Round(Scalar(a));
        #endregion
    }
}
