namespace ILNumerics
{
    public class ILMemoryPool
    {
        public static readonly ILMemoryPool Pool = new ILMemoryPool();

        // Arrays are not kept for reuse: New always allocates, so there is nothing to reset.
        public T[] New<T>(long length)
        {
            return new T[length];
        }

        public void Reset<T>(int minArrayLength, int maxSizeMB)
        {
        }
    }
}
