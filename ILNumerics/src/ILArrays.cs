/*
 * Provides the four array wrapper kinds, each a thin handle on an ILStore, plus ILLogical, a
 * do-nothing scope and an argument exception. Conversions from scalars and .NET arrays build new
 * 1x1, n x 1 or m x n stores. Conversions between kinds either wrap the same ILStore, so both
 * handles see later writes, or clone the data. Assigning to ILOutArray.a or ILLogical.a overwrites
 * the fields of the shared store in place, which is how a callee's result reaches every handle on
 * that store.
 */
using System;

namespace ILNumerics
{
    // The four array kinds are siblings over one storage object. Conversions that hand an array
    // on (local -> argument, result -> local, local -> out argument) share the storage, so
    // ILOutArray.a reaches the caller's array; a conversion that would let a callee write into
    // its caller's input (ILInArray -> ILArray / ILRetArray) copies.
    public sealed class ILArray<E> : ILDenseArray<E>
    {
        internal ILArray(ILStore<E> st) : base(st) { }
        internal ILArray(E[] d, params int[] dims) : base(d, dims) { }

        /// <summary>
        /// A scalar becomes a 1x1 array.
        /// </summary>
        public static implicit operator ILArray<E>(E v) => new ILArray<E>(new[] { v }, 1, 1);
        /// <summary>
        /// The .NET vector is cloned into an n x 1 column, so later edits to the source array do
        /// not reach this array; null stays null.
        /// </summary>
        public static implicit operator ILArray<E>(E[] v) => v == null ? null : new ILArray<E>((E[])v.Clone(), v.Length, 1);
        public static implicit operator ILArray<E>(E[,] v)
        {
            if (v == null) return null;
            // Copies into column-major order, with v[i, j] landing at i + j * m; for a 2x3 input,
            // v[1, 2] goes to index 5.
            int m = v.GetLength(0), n = v.GetLength(1);
            var d = new E[m * n];
            for (int i = 0; i < m; i++)
                for (int j = 0; j < n; j++) d[i + j * m] = v[i, j];
            return new ILArray<E>(d, m, n);
        }
        /// <summary>
        /// The (object) cast forces a reference test, because == on dense arrays is element-wise
        /// and returns an ILLogical. The new handle wraps the same store without copying.
        /// </summary>
        public static implicit operator ILArray<E>(ILRetArray<E> a) => (object)a == null ? null : new ILArray<E>(a.st);
        /// <summary>
        /// Clones the data so writes through the new local cannot reach the caller's input.
        /// ILSize.Norm gives the new store its own dims array.
        /// </summary>
        public static implicit operator ILArray<E>(ILInArray<E> a) => (object)a == null ? null : new ILArray<E>((E[])a.st.d.Clone(), a.st.dims);
        public static implicit operator ILArray<E>(ILOutArray<E> a) => (object)a == null ? null : new ILArray<E>(a.st);
    }

    public sealed class ILRetArray<E> : ILDenseArray<E>
    {
        internal ILRetArray(ILStore<E> st) : base(st) { }
        internal ILRetArray(E[] d, params int[] dims) : base(d, dims) { }

        public static implicit operator ILRetArray<E>(E v) => new ILRetArray<E>(new[] { v }, 1, 1);
        public static implicit operator ILRetArray<E>(ILArray<E> a) => (object)a == null ? null : new ILRetArray<E>(a.st);
        public static implicit operator ILRetArray<E>(ILInArray<E> a) => (object)a == null ? null : new ILRetArray<E>((E[])a.st.d.Clone(), a.st.dims);
        public static implicit operator ILRetArray<E>(ILOutArray<E> a) => (object)a == null ? null : new ILRetArray<E>(a.st);
    }

    public sealed class ILInArray<E> : ILDenseArray<E>
    {
        internal ILInArray(ILStore<E> st) : base(st) { }
        internal ILInArray(E[] d, params int[] dims) : base(d, dims) { }

        public static implicit operator ILInArray<E>(E v) => new ILInArray<E>(new[] { v }, 1, 1);
        public static implicit operator ILInArray<E>(E[] v) => v == null ? null : new ILInArray<E>((E[])v.Clone(), v.Length, 1);
        public static implicit operator ILInArray<E>(ILArray<E> a) => (object)a == null ? null : new ILInArray<E>(a.st);
        public static implicit operator ILInArray<E>(ILRetArray<E> a) => (object)a == null ? null : new ILInArray<E>(a.st);
        public static implicit operator ILInArray<E>(ILOutArray<E> a) => (object)a == null ? null : new ILInArray<E>(a.st);
    }

    public sealed class ILOutArray<E> : ILDenseArray<E>
    {
        /// <summary>
        /// There is no data constructor, so an out array only ever wraps an existing store.
        /// </summary>
        internal ILOutArray(ILStore<E> st) : base(st) { }

        // Replaces the content (and size) of the array the caller passed in.
        public ILRetArray<E> a
        {
            set
            {
                // The value's data is cloned, so later changes to value do not flow back. Only the
                // fields of the shared store change, so every handle on that store sees the new
                // content and size.
                st.d = (E[])value.st.d.Clone();
                st.dims = value.st.dims;
            }
        }

        public static implicit operator ILOutArray<E>(ILArray<E> a) => (object)a == null ? null : new ILOutArray<E>(a.st);
        public static implicit operator ILOutArray<E>(ILRetArray<E> a) => (object)a == null ? null : new ILOutArray<E>(a.st);
    }

    public sealed class ILLogical : ILDenseArray<bool>
    {
        internal ILLogical(bool[] d, params int[] dims) : base(d, dims) { }

        // Replaces the content of this object, which the caller passed in.
        public ILLogical a
        {
            set
            {
                // Overwrites this object's own store, keeping a clone of the value's data.
                st.d = (bool[])value.st.d.Clone();
                st.dims = value.st.dims;
            }
        }

        // True when non-empty and all true.
        public static implicit operator bool(ILLogical l) =>
            (object)l != null && l.Length > 0 && Array.TrueForAll(l.st.d, b => b);
        public static explicit operator ILLogical(bool b) => new ILLogical(new[] { b }, 1, 1);
        /// <summary>
        /// Reuses the result's data array rather than copying it.
        /// </summary>
        public static implicit operator ILLogical(ILRetArray<bool> a) =>
            (object)a == null ? null : new ILLogical(a.st.d, a.st.dims);
        /// <summary>
        /// Maps true to 1 and false to 0 and keeps the dims.
        /// </summary>
        public static explicit operator ILInArray<byte>(ILLogical l) =>
            (object)l == null ? null : new ILInArray<byte>(Array.ConvertAll(l.st.d, b => b ? (byte)1 : (byte)0), l.st.dims);

        public static ILLogical operator ==(ILLogical a, ILLogical b) => Cmp(a, b, true);
        public static ILLogical operator !=(ILLogical a, ILLogical b) => Cmp(a, b, false);

        static ILLogical Cmp(ILLogical a, ILLogical b, bool eq)
        {
            // With a null operand the result is a 1x1 logical: two nulls count as equal, one null
            // as unequal. For example, with a null, b non-null and eq true, the result is false.
            if ((object)a == null || (object)b == null)
                return new ILLogical(new[] { ((object)a == null && (object)b == null) == eq }, 1, 1);
            // Num.Bin combines the elements pairwise and reports the result size through dr.
            return new ILLogical(Num.Bin(a.st.d, a.st.dims, b.st.d, b.st.dims, (x, y) => (x == y) == eq, out int[] dr), dr);
        }

        /// <summary>
        /// Equals tests reference identity, because == is element-wise and returns an ILLogical
        /// instead of a bool.
        /// </summary>
        public override bool Equals(object obj) => ReferenceEquals(this, obj);
        public override int GetHashCode() => base.GetHashCode();
    }

    // Arrays escape scopes into fields and tuples, so a scope releases nothing.
    public sealed class ILScope : IDisposable
    {
        static readonly ILScope none = new ILScope();
        /// <summary>
        /// Ignores its arguments and returns one shared instance whose Dispose does nothing, so
        /// using blocks around it have no effect.
        /// </summary>
        public static IDisposable Enter(params ILBaseArray[] arrays) => none;
        public void Dispose() { }
    }
}

namespace ILNumerics.Exceptions
{
    /// <summary>
    /// Carries only a message on top of ArgumentException.
    /// </summary>
    public class ILArgumentException : ArgumentException
    {
        public ILArgumentException(string message) : base(message) { }
    }
}
