namespace ILNumerics
{
    internal static class Settings
    {
        // Segments shorter than this many elements are insertion sorted; it leaves at least
        // three cells for the median of three.
        internal static int s_minimumQuicksortLength = 10;
        // A part is handed to a pool thread only when it holds more elements than this.
        internal static int s_minParallelElement2Count = 1000;
        // Depth in (lo, hi) pairs of the sort stacks; the larger part is pushed, so at most about
        // log2(n) pairs are pending at once.
        internal static int s_maxSafeQuicksortRecursionDepth = 64;
    }
}
