/*
 * Sorts strided ranges (elements lo, lo+inc, …, hi) in place with a quicksort that can hand large
 * parts to thread-pool workers, optionally moving a double index array along with the keys. The
 * public ulong wrappers pin the arrays, set s_threadCount to 1, run a core, then spin until every
 * worker has finished, so the pointers the workers use stay pinned. Each core places a median of
 * three at lo, lo + inc and hi, partitions, then queues or stacks one part while looping on the
 * other; short parts end in insertion sort.
 */
using System;
using System.Threading;

namespace ILNumerics.Algorithms
{
    internal partial class ILQuickSort
    {
        // Number of sorters running: the calling thread and every queued pool worker. Shared by
        // all threads, so it is a plain static field used through Interlocked.
        private static int s_threadCount;

        /// <summary>
        /// State object passed to ThreadPool.QueueUserWorkItem: the inclusive bounds of the part a
        /// worker sorts, in the same raw index units (lo plus multiples of inc) that the cores use.
        /// </summary>
        private struct ILQuickSortQueueItemData
        {
            public int lo;
            public int hi;
        }

        #region NaN handling for floats
        // The sort cores assume NaN-free data. These helpers move every NaN of the strided range
        // lo..hi behind it (to its end, lowering hi by inc for each NaN), in both sort directions,
        // and return true when at most one element is left to sort. The IDX versions move the
        // index entries along with the values.
        static unsafe bool checkNaNAsc(int lo, ref int hi, int inc, float* vec)
        {
            // The non-IDX versions pass a null index pointer, so only values move.
            return checkNaNIDXAsc(lo, ref hi, inc, null, vec);
        }

        static unsafe bool checkNaNDesc(int lo, ref int hi, int inc, float* vec)
        {
            // Moving NaNs to the end does not depend on the sort direction, so every variant
            // shares the one routine.
            return checkNaNIDXAsc(lo, ref hi, inc, null, vec);
        }

        static unsafe bool checkNaNIDXDesc(int lo, ref int hi, int inc, double* idx, float* vec)
        {
            return checkNaNIDXAsc(lo, ref hi, inc, idx, vec);
        }

        static unsafe bool checkNaNIDXAsc(int lo, ref int hi, int inc, double* idx, float* vec)
        {
            // k advances only past non-NaN values; after a swap it stays put, because the value
            // pulled in from hi has not been checked yet. Example with inc = 1, lo = 0, hi = 3 and
            // [1, NaN, 3, NaN]: k = 1 pulls in the NaN from 3 (hi = 2), then pulls in 3 (hi = 1),
            // then moves past it; the result is [1, 3, NaN, NaN] with hi = 1, and false is
            // returned.
            for (int k = lo; k <= hi; )
            {
                if (!float.IsNaN(vec[k]))
                {
                    k += inc;
                    continue;
                }
                // When k equals hi the element is swapped with itself and hi drops below k, which
                // ends the loop.
                vec[k] = vec[hi];
                vec[hi] = float.NaN;
                if (idx != null)
                {
                    double t = idx[k];
                    idx[k] = idx[hi];
                    idx[hi] = t;
                }
                hi -= inc;
            }
            // hi ends below lo when every element was NaN, which also returns true.
            return hi <= lo;
        }
        #endregion

        #region ulong
        /// <summary>
        /// Multithreaded sort of the ulong keys vecP[lo], vecP[lo+inc], ..., vecP[hi].
        /// </summary>
        public unsafe static void QuickSortAscMT(ulong[] vecP, int lo, int hi, int inc)
        {
            // Debug.Assert is compiled out of release builds, so there the bounds are not checked
            // here.
            System.Diagnostics.Debug.Assert(vecP != null && vecP.Length > hi);
            System.Diagnostics.Debug.Assert(lo <= hi);
            // An array of fewer than two elements has nothing to sort, so pinning and the thread
            // bookkeeping are skipped.
            if (vecP.Length < 2)
                return;
            fixed (ulong* vec = vecP)
            {
                // The count starts at one for the calling thread; every queued worker adds one
                // before it is queued and removes one when its part is done.
                s_threadCount = 1;
                QuickSortAsc_ITMT_noNaN(vec, lo, hi, inc);
                // The calling thread leaves the count only after its own core returns, so zero is
                // reached only once all workers have finished too.
                Interlocked.Decrement(ref s_threadCount);
                // Waiting inside the fixed block keeps vecP pinned while workers still write
                // through the pointer taken here; leaving earlier would let the garbage collector
                // move the array under them.
                SpinWait.SpinUntil(() => s_threadCount <= 0);
            }
        }

        /// <summary>
        /// Multithreaded sort of the ulong keys vecP[lo], vecP[lo+inc], ..., vecP[hi].
        /// </summary>
        public unsafe static void QuickSortDescMT(ulong[] vecP, int lo, int hi, int inc)
        {
            // Same steps as QuickSortAscMT, with the descending core.
            System.Diagnostics.Debug.Assert(vecP != null && vecP.Length > hi);
            System.Diagnostics.Debug.Assert(lo <= hi);
            if (vecP.Length < 2)
                return;
            fixed (ulong* vec = vecP)
            {
                s_threadCount = 1;
                QuickSortDesc_ITMT_noNaN(vec, lo, hi, inc);
                Interlocked.Decrement(ref s_threadCount);
                SpinWait.SpinUntil(() => s_threadCount <= 0);
            }
        }

        /// <summary>
        /// Multithreaded sort of the ulong keys vecP[lo], vecP[lo+inc], ..., vecP[hi], moving idxP along.
        /// </summary>
        public unsafe static void QuickSortAscIDXMT(ulong[] vecP, double[] idxP, int lo, int hi, int inc)
        {
            System.Diagnostics.Debug.Assert(vecP != null && vecP.Length > hi);
            System.Diagnostics.Debug.Assert(lo <= hi);
            if (vecP.Length < 2)
                return;
            // Both arrays stay pinned until the count reaches zero, because the IDX core writes an
            // idx entry for every key it moves.
            fixed (double* idx = idxP)
            fixed (ulong* vec = vecP)
            {
                s_threadCount = 1;
                QuickSortAscIDX_ITMT_noNaN(vec, idx, lo, hi, inc);
                Interlocked.Decrement(ref s_threadCount);
                SpinWait.SpinUntil(() => s_threadCount <= 0);
            }
        }

        /// <summary>
        /// Multithreaded sort of the ulong keys vecP[lo], vecP[lo+inc], ..., vecP[hi], moving idxP along.
        /// </summary>
        public unsafe static void QuickSortDescIDXMT(ulong[] vecP, double[] idxP, int lo, int hi, int inc)
        {
            System.Diagnostics.Debug.Assert(vecP != null && vecP.Length > hi);
            System.Diagnostics.Debug.Assert(lo <= hi);
            if (vecP.Length < 2)
                return;
            fixed (double* idx = idxP)
            fixed (ulong* vec = vecP)
            {
                s_threadCount = 1;
                QuickSortDescIDX_ITMT_noNaN(vec, idx, lo, hi, inc);
                Interlocked.Decrement(ref s_threadCount);
                SpinWait.SpinUntil(() => s_threadCount <= 0);
            }
        }
        #endregion

        #region multithreaded cores for long and float
        // Written like their ulong siblings in ILQuickSort.cs, for the element types whose wrappers call them.
        unsafe static void QuickSortDescIDX_ITMT_noNaN(long* vec, double* vecIdx, int lo, int hi, int inc)
        {
            // s_quickSortStackPos is the top of the explicit stack of deferred (lo, hi) pairs; -1
            // means no pairs are waiting.
            s_quickSortStackPos = -1;
            while (true)
            {
                // hi - lo equals (count - 1) * inc, so parts of at most s_minimumQuicksortLength
                // elements go to insertion sort. Example: with a minimum of 10 and inc = 2, the
                // part lo = 0, hi = 18 has 10 elements, and 18 < 20 sends it to insertion sort.
                if (hi - lo < Settings.s_minimumQuicksortLength * inc)
                {
                    // Descending insertion sort: entries smaller than t shift one stride right,
                    // and stopping at j >= t leaves equal keys in their order.
                    for (int k = lo + inc; k <= hi; k += inc)
                    {
                        long t = vec[k];
                        double tIdx = vecIdx[k];
                        int i = k - inc;
                        while (i >= lo)
                        {
                            long j = vec[i];
                            if (j >= t)
                                break;
                            (vec + i)[inc] = j;
                            (vecIdx + i)[inc] = vecIdx[i];
                            i -= inc;
                        }
                        (vec + i)[inc] = t;
                        (vecIdx + i)[inc] = tIdx;
                    }

                    // An empty stack means the part this thread kept is sorted; parts handed to
                    // workers are sorted by them.
                    if (s_quickSortStackPos < 0)
                        break;

                    // Pairs are pushed hi first, so lo comes off first.
                    lo = s_quickSortStackMT[s_quickSortStackPos--];
                    hi = s_quickSortStackMT[s_quickSortStackPos--];
                    continue;
                }
                else
                {
                    /* continue with multithreaded recursion / iteration */

                    int mid = lo + (hi - lo) / inc / 2 * inc;
                    // The mid index above stays on the stride grid: with lo = 0, hi = 30, inc = 3
                    // it is 0 + 30 / 3 / 2 * 3 = 15.
                    long lov = vec[lo];
                    long miv = vec[mid];
                    long hiv = vec[hi];

                    double lvIdx = vecIdx[lo];
                    double mvIdx = vecIdx[mid];
                    double hvIdx = vecIdx[hi];
                    // The value at lo + inc is parked in mid's slot, whose own value is kept in
                    // miv, because lo + inc is about to receive the median.
                    vec[mid] = (vec + lo)[inc];
                    vecIdx[mid] = (vecIdx + lo)[inc];

                    // The three-way compare puts the largest of lov, miv and hiv at lo, the median
                    // at lo + inc (the pivot) and the smallest at hi. Example: lov = 2, miv = 9,
                    // hiv = 5 takes the innermost branch, giving vec[lo] = 9, vec[lo + inc] = 5
                    // and vec[hi] = 2.
                    if (lov < miv)
                    {
                        if (lov < hiv)
                        {
                            if (hiv < miv)
                            {
                                vec[hi] = lov;
                                vec[lo] = miv;
                                (vec + lo)[inc] = hiv;
                                // In every branch the index entries follow their keys, so each
                                // index stays paired with its value.
                                vecIdx[hi] = lvIdx;
                                vecIdx[lo] = mvIdx;
                                (vecIdx + lo)[inc] = hvIdx;
                            }
                            else
                            {
                                vec[hi] = lov;
                                vec[lo] = hiv;
                                (vec + lo)[inc] = miv;
                                vecIdx[hi] = lvIdx;
                                vecIdx[lo] = hvIdx;
                                (vecIdx + lo)[inc] = mvIdx;
                            }
                        }
                        else
                        {
                            vec[lo] = miv;
                            (vec + lo)[inc] = lov;
                            vecIdx[lo] = mvIdx;
                            (vecIdx + lo)[inc] = lvIdx;
                        }
                    }
                    else
                            if (miv < hiv)
                    {
                        vec[hi] = miv;
                        vecIdx[hi] = mvIdx;
                        if (hiv < lov)
                        {
                            (vec + lo)[inc] = hiv;
                            (vecIdx + lo)[inc] = hvIdx;
                        }
                        else
                        {
                            (vec + lo)[inc] = lov;
                            vec[lo] = hiv;
                            (vecIdx + lo)[inc] = lvIdx;
                            vecIdx[lo] = hvIdx;
                        }
                    }
                    else
                    {
                        (vec + lo)[inc] = miv;
                        (vecIdx + lo)[inc] = mvIdx;
                    }
                    // The i scan stops at hi at the latest, because vec[hi] <= pivot, and the j
                    // scan stops at lo + inc at the latest, where the pivot itself sits; this is
                    // why the scans need no bounds test.
                    int i = lo + inc, j = hi;
                    long pivot = (vec + lo)[inc];
                    double pivotIdx = (vecIdx + lo)[inc];
                    while (true)
                    {
                        while (vec[i += inc] > pivot) ;
                        while (vec[j -= inc] < pivot) ;
                        // Once the scans cross, the keys from lo to j are >= pivot and those from
                        // i to hi are <= pivot.
                        if (j < i) break;
                        long temp = vec[i];
                        double tempIdx = vecIdx[i];
                        vec[i] = vec[j];
                        vec[j] = temp;
                        vecIdx[i] = vecIdx[j];
                        vecIdx[j] = tempIdx;
                    }
                    (vec + lo)[inc] = vec[j];
                    // vec[j] is >= pivot, so it can go to lo + inc; the pivot lands at j, its
                    // final place, which belongs to neither part.
                    vec[j] = pivot;
                    (vecIdx + lo)[inc] = vecIdx[j];
                    vecIdx[j] = pivotIdx;

                    // hi - i + inc is the right part's element count times inc, and j - lo is the
                    // left part's. The larger part is deferred to a worker or the stack while the
                    // loop continues with the smaller one, so each push at least halves the
                    // current part and the stack stays far below its 100 ints.
                    if (hi - i + inc >= j - lo)
                    {
                        // The threshold test uses the smaller (left) part, so a worker is used
                        // only when both parts exceed s_minParallelElement2Count; s_threadCount <
                        // 100 caps how many sorters run at once.
                        if (s_threadCount < 100 && (j - lo) / inc > Settings.s_minParallelElement2Count)
                        {
                            // The count rises before queuing, so the wrapper's spin-wait cannot
                            // see zero while this part is still pending.
                            Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData data;
                            data.lo = i;
                            data.hi = hi;
                            // The lambda captures vec, vecIdx and inc; the wrapper's wait keeps
                            // those pointers pinned while the worker runs.
                            ThreadPool.QueueUserWorkItem(o =>
                            {
                                ILQuickSortQueueItemData item = (ILQuickSortQueueItemData)o;
                                QuickSortDescIDX_ITMT_noNaN(vec, vecIdx, item.lo, item.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            }, data);
                        }
                        else
                        {
                            // The stack array is created on first need; 100 ints hold 50 (lo, hi)
                            // pairs.
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new int[100];
                            // hi goes in first so that the pop at the top of the loop reads lo
                            // first and then hi.
                            s_quickSortStackMT[++s_quickSortStackPos] = hi; s_quickSortStackMT[++s_quickSortStackPos] = i;
                        }
                        // Continue with the left part; j itself holds the pivot and is excluded.
                        hi = j - inc;
                    }
                    else
                    {
                        // Mirror case: the left part is larger and is deferred, and the threshold
                        // is again tested against the smaller part, here the right one.
                        if (s_threadCount < 100 && (hi - i + inc) / inc > Settings.s_minParallelElement2Count)
                        {
                            Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData data;
                            data.lo = lo;
                            data.hi = j - inc;
                            ThreadPool.QueueUserWorkItem(o =>
                            {
                                ILQuickSortQueueItemData item = (ILQuickSortQueueItemData)o;
                                QuickSortDescIDX_ITMT_noNaN(vec, vecIdx, item.lo, item.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            }, data);
                        }
                        else
                        {
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new int[100];
                            s_quickSortStackMT[++s_quickSortStackPos] = j - inc; s_quickSortStackMT[++s_quickSortStackPos] = lo;
                        }
                        // Continue with the right part, which starts at i.
                        lo = i;
                    }
                }
            }
        }


        /// <summary>
        /// Descending float core without an index array: same median of three and deferral as the
        /// long core, with the partition scans done on the pointers first and last. Comparisons
        /// with NaN are always false, so the ordering it produces assumes the range holds no NaN.
        /// </summary>
        static unsafe void QuickSortDesc_ITMT_noNaN(float* vec, int lo, int hi, int inc)
        {
            s_quickSortStackPos = -1;
            while (true)
            {
                // Parts of at most s_minimumQuicksortLength elements are finished by the insertion
                // sort below.
                if (hi - lo < Settings.s_minimumQuicksortLength * inc)
                {
                    for (int k = lo + inc; k <= hi; k += inc)
                    {
                        float t = vec[k];
                        int i = k - inc;
                        while (i >= lo)
                        {
                            float j = vec[i];
                            if (j >= t)
                                break;
                            (vec + i)[inc] = j;
                            i -= inc;
                        }
                        (vec + i)[inc] = t;
                    }

                    if (s_quickSortStackPos < 0)
                        break;

                    // Pops the deferred part pushed hi first, so lo comes off first.
                    lo = s_quickSortStackMT[s_quickSortStackPos--];
                    hi = s_quickSortStackMT[s_quickSortStackPos--];
                    continue;
                }
                else
                {
                    /* continue with multithreaded recursion / iteration */

                    int mid = lo + (hi - lo) / inc / 2 * inc;
                    float vLo = vec[lo];
                    float vMi = vec[mid];
                    float vHi = vec[hi];
                    // The value at lo + inc is parked in mid's slot before the median overwrites
                    // it.
                    vec[mid] = (vec + lo)[inc];
                    // Largest of the three goes to lo, median to lo + inc and smallest to hi, as
                    // in the long core.
                    if (vLo < vMi)
                    {
                        if (vLo < vHi)
                        {
                            if (vHi < vMi)
                            {
                                vec[hi] = vLo;
                                vec[lo] = vMi;
                                (vec + lo)[inc] = vHi;
                            }
                            else
                            {
                                vec[hi] = vLo;
                                vec[lo] = vHi;
                                (vec + lo)[inc] = vMi;
                            }
                        }
                        else
                        {
                            vec[lo] = vMi;
                            (vec + lo)[inc] = vLo;
                        }
                    }
                    else
                            if (vMi < vHi)
                    {
                        vec[hi] = vMi;
                        if (vHi < vLo)
                        {
                            (vec + lo)[inc] = vHi;
                        }
                        else
                        {
                            (vec + lo)[inc] = vLo;
                            vec[lo] = vHi;
                        }
                    }
                    else
                    {
                        (vec + lo)[inc] = vMi;
                    }
                    // first starts at the pivot and last at hi; each scan steps before it tests,
                    // so neither the pivot nor vec[hi] is tested first.
                    float* first = vec + lo + inc, last = vec + hi;
                    float pivot = *first;
                    while (true)
                    {
                        while (*(first += inc) > pivot) ;
                        // The do-while is the pointer form of the pre-decrementing j scan; it
                        // stops at the pivot at the latest.
                        do
                        {
                            last -= inc;
                        } while (*last < pivot);
                        // last < first means the two scans have crossed.
                        if (last < first) break;
                        float temp = *first;
                        *first = *last;
                        *last = temp;
                    }
                    (vec + lo)[inc] = *last;
                    *last = pivot;
                    // Converting the pointers back to indices lets the split below match the
                    // index-based cores: l is where the right part starts and h is the pivot's
                    // final place.
                    int l = (int)(first - vec), h = (int)(last - vec);

                    // Same deferral rule as the long core, with l standing for i and h for j.
                    if (hi - l + inc >= h - lo)
                    {
                        if (s_threadCount < 100 && (h - lo) / inc > Settings.s_minParallelElement2Count)
                        {
                            Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData data;
                            data.lo = l;
                            data.hi = hi;
                            ThreadPool.QueueUserWorkItem(o =>
                            {
                                ILQuickSortQueueItemData item = (ILQuickSortQueueItemData)o;
                                QuickSortDesc_ITMT_noNaN(vec, item.lo, item.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            }, data);
                        }
                        else
                        {
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new int[100];
                            s_quickSortStackMT[++s_quickSortStackPos] = hi; s_quickSortStackMT[++s_quickSortStackPos] = l;
                        }
                        hi = h - inc;
                    }
                    else
                    {
                        if (s_threadCount < 100 && (hi - l + inc) / inc > Settings.s_minParallelElement2Count)
                        {
                            Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData data;
                            data.lo = lo;
                            data.hi = h - inc;
                            ThreadPool.QueueUserWorkItem(o =>
                            {
                                ILQuickSortQueueItemData item = (ILQuickSortQueueItemData)o;
                                QuickSortDesc_ITMT_noNaN(vec, item.lo, item.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            }, data);
                        }
                        else
                        {
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new int[100];
                            s_quickSortStackMT[++s_quickSortStackPos] = h - inc; s_quickSortStackMT[++s_quickSortStackPos] = lo;
                        }
                        // Continue with the right part, which starts at l.
                        lo = l;
                    }

                }
            }
        }

        /// <summary>
        /// Ascending mirror of the descending IDX cores: every comparison is reversed, so the
        /// smallest sample goes to lo, the median to lo + inc and the largest to hi, and the left
        /// part ends up holding keys &lt;= pivot.
        /// </summary>
        unsafe static void QuickSortAscIDX_ITMT_noNaN(float* vec, double* vecIdx, int lo, int hi, int inc)
        {
            s_quickSortStackPos = -1;
            while (true)
            {
                if (hi - lo < Settings.s_minimumQuicksortLength * inc)
                {
                    for (int k = lo + inc; k <= hi; k += inc)
                    {
                        float t = vec[k];
                        double tIdx = vecIdx[k];
                        int i = k - inc;
                        while (i >= lo)
                        {
                            float j = vec[i];
                            // Stopping at j <= t shifts only strictly larger keys, so equal keys
                            // keep their order.
                            if (j <= t)
                                break;
                            (vec + i)[inc] = j;
                            (vecIdx + i)[inc] = vecIdx[i];
                            i -= inc;
                        }
                        (vec + i)[inc] = t;
                        (vecIdx + i)[inc] = tIdx;
                    }

                    if (s_quickSortStackPos < 0)
                        break;

                    lo = s_quickSortStackMT[s_quickSortStackPos--];
                    hi = s_quickSortStackMT[s_quickSortStackPos--];
                    continue;
                }
                else
                {
                    /* continue with multithreaded recursion / iteration */

                    int mid = lo + (hi - lo) / inc / 2 * inc;
                    float lov = vec[lo];
                    float miv = vec[mid];
                    float hiv = vec[hi];

                    double lvIdx = vecIdx[lo];
                    double mvIdx = vecIdx[mid];
                    double hvIdx = vecIdx[hi];
                    vec[mid] = (vec + lo)[inc];
                    vecIdx[mid] = (vecIdx + lo)[inc];
                    // Example: lov = 7, miv = 1, hiv = 4 gives 7 > 1, 7 > 4 and 4 > 1, so vec[hi]
                    // = 7, vec[lo] = 1 and the pivot vec[lo + inc] = 4.
                    if (lov > miv)
                    {
                        if (lov > hiv)
                        {
                            if (hiv > miv)
                            {
                                vec[hi] = lov;
                                vec[lo] = miv;
                                (vec + lo)[inc] = hiv;
                                vecIdx[hi] = lvIdx;
                                vecIdx[lo] = mvIdx;
                                (vecIdx + lo)[inc] = hvIdx;
                            }
                            else
                            {
                                vec[hi] = lov;
                                vec[lo] = hiv;
                                (vec + lo)[inc] = miv;
                                vecIdx[hi] = lvIdx;
                                vecIdx[lo] = hvIdx;
                                (vecIdx + lo)[inc] = mvIdx;
                            }
                        }
                        else
                        {
                            vec[lo] = miv;
                            (vec + lo)[inc] = lov;
                            vecIdx[lo] = mvIdx;
                            (vecIdx + lo)[inc] = lvIdx;
                        }
                    }
                    else
                            if (miv > hiv)
                    {
                        vec[hi] = miv;
                        vecIdx[hi] = mvIdx;
                        if (hiv > lov)
                        {
                            (vec + lo)[inc] = hiv;
                            (vecIdx + lo)[inc] = hvIdx;
                        }
                        else
                        {
                            (vec + lo)[inc] = lov;
                            vec[lo] = hiv;
                            (vecIdx + lo)[inc] = lvIdx;
                            vecIdx[lo] = hvIdx;
                        }
                    }
                    else
                    {
                        (vec + lo)[inc] = miv;
                        (vecIdx + lo)[inc] = mvIdx;
                    }
                    // Here vec[hi] >= pivot stops the i scan and the pivot at lo + inc stops the j
                    // scan.
                    int i = lo + inc, j = hi;
                    float pivot = (vec + lo)[inc];
                    double pivotIdx = (vecIdx + lo)[inc];
                    while (true)
                    {
                        while (vec[i += inc] < pivot) ;
                        while (vec[j -= inc] > pivot) ;
                        if (j < i) break;
                        float temp = vec[i];
                        double tempIdx = vecIdx[i];
                        vec[i] = vec[j];
                        vec[j] = temp;
                        vecIdx[i] = vecIdx[j];
                        vecIdx[j] = tempIdx;
                    }
                    (vec + lo)[inc] = vec[j];
                    // The pivot lands at j, between keys <= pivot on the left and keys >= pivot on
                    // the right.
                    vec[j] = pivot;
                    (vecIdx + lo)[inc] = vecIdx[j];
                    vecIdx[j] = pivotIdx;

                    // Same deferral as the descending cores: the larger side goes to a worker or
                    // the stack, and the smaller side continues here.
                    if (hi - i + inc >= j - lo)
                    {
                        if (s_threadCount < 100 && (j - lo) / inc > Settings.s_minParallelElement2Count)
                        {
                            Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData data;
                            data.lo = i;
                            data.hi = hi;
                            ThreadPool.QueueUserWorkItem(o =>
                            {
                                ILQuickSortQueueItemData item = (ILQuickSortQueueItemData)o;
                                QuickSortAscIDX_ITMT_noNaN(vec, vecIdx, item.lo, item.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            }, data);
                        }
                        else
                        {
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new int[100];
                            s_quickSortStackMT[++s_quickSortStackPos] = hi; s_quickSortStackMT[++s_quickSortStackPos] = i;
                        }
                        hi = j - inc;
                    }
                    else
                    {
                        if (s_threadCount < 100 && (hi - i + inc) / inc > Settings.s_minParallelElement2Count)
                        {
                            Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData data;
                            data.lo = lo;
                            data.hi = j - inc;
                            ThreadPool.QueueUserWorkItem(o =>
                            {
                                ILQuickSortQueueItemData item = (ILQuickSortQueueItemData)o;
                                QuickSortAscIDX_ITMT_noNaN(vec, vecIdx, item.lo, item.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            }, data);
                        }
                        else
                        {
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new int[100];
                            s_quickSortStackMT[++s_quickSortStackPos] = j - inc; s_quickSortStackMT[++s_quickSortStackPos] = lo;
                        }
                        lo = i;
                    }
                }
            }
        }

        /// <summary>
        /// Float copy of the long descending IDX core, with the same median of three, partition and
        /// deferral, moving float keys and double index entries together.
        /// </summary>
        unsafe static void QuickSortDescIDX_ITMT_noNaN(float* vec, double* vecIdx, int lo, int hi, int inc)
        {
            s_quickSortStackPos = -1;
            while (true)
            {
                if (hi - lo < Settings.s_minimumQuicksortLength * inc)
                {
                    for (int k = lo + inc; k <= hi; k += inc)
                    {
                        float t = vec[k];
                        double tIdx = vecIdx[k];
                        int i = k - inc;
                        while (i >= lo)
                        {
                            float j = vec[i];
                            // Equal keys stop the shift, as in the other insertion sorts.
                            if (j >= t)
                                break;
                            (vec + i)[inc] = j;
                            (vecIdx + i)[inc] = vecIdx[i];
                            i -= inc;
                        }
                        (vec + i)[inc] = t;
                        (vecIdx + i)[inc] = tIdx;
                    }

                    if (s_quickSortStackPos < 0)
                        break;

                    lo = s_quickSortStackMT[s_quickSortStackPos--];
                    hi = s_quickSortStackMT[s_quickSortStackPos--];
                    continue;
                }
                else
                {
                    /* continue with multithreaded recursion / iteration */

                    int mid = lo + (hi - lo) / inc / 2 * inc;
                    float lov = vec[lo];
                    float miv = vec[mid];
                    float hiv = vec[hi];

                    double lvIdx = vecIdx[lo];
                    double mvIdx = vecIdx[mid];
                    double hvIdx = vecIdx[hi];
                    vec[mid] = (vec + lo)[inc];
                    vecIdx[mid] = (vecIdx + lo)[inc];

                    // Example: lov = 3, miv = 3, hiv = 8: lov < miv is false and miv < hiv is
                    // true, so vec[hi] = 3; hiv < lov is false, so vec[lo + inc] = 3 (the old lov)
                    // and vec[lo] = 8.
                    if (lov < miv)
                    {
                        if (lov < hiv)
                        {
                            if (hiv < miv)
                            {
                                vec[hi] = lov;
                                vec[lo] = miv;
                                (vec + lo)[inc] = hiv;
                                vecIdx[hi] = lvIdx;
                                vecIdx[lo] = mvIdx;
                                (vecIdx + lo)[inc] = hvIdx;
                            }
                            else
                            {
                                vec[hi] = lov;
                                vec[lo] = hiv;
                                (vec + lo)[inc] = miv;
                                vecIdx[hi] = lvIdx;
                                vecIdx[lo] = hvIdx;
                                (vecIdx + lo)[inc] = mvIdx;
                            }
                        }
                        else
                        {
                            vec[lo] = miv;
                            (vec + lo)[inc] = lov;
                            vecIdx[lo] = mvIdx;
                            (vecIdx + lo)[inc] = lvIdx;
                        }
                    }
                    else
                            if (miv < hiv)
                    {
                        vec[hi] = miv;
                        vecIdx[hi] = mvIdx;
                        if (hiv < lov)
                        {
                            (vec + lo)[inc] = hiv;
                            (vecIdx + lo)[inc] = hvIdx;
                        }
                        else
                        {
                            (vec + lo)[inc] = lov;
                            vec[lo] = hiv;
                            (vecIdx + lo)[inc] = lvIdx;
                            vecIdx[lo] = hvIdx;
                        }
                    }
                    else
                    {
                        (vec + lo)[inc] = miv;
                        (vecIdx + lo)[inc] = mvIdx;
                    }
                    // The scans are bounded as in the long core: vec[hi] <= pivot stops i and the
                    // pivot itself stops j.
                    int i = lo + inc, j = hi;
                    float pivot = (vec + lo)[inc];
                    double pivotIdx = (vecIdx + lo)[inc];
                    while (true)
                    {
                        while (vec[i += inc] > pivot) ;
                        while (vec[j -= inc] < pivot) ;
                        if (j < i) break;
                        float temp = vec[i];
                        double tempIdx = vecIdx[i];
                        vec[i] = vec[j];
                        vec[j] = temp;
                        vecIdx[i] = vecIdx[j];
                        vecIdx[j] = tempIdx;
                    }
                    (vec + lo)[inc] = vec[j];
                    vec[j] = pivot;
                    (vecIdx + lo)[inc] = vecIdx[j];
                    vecIdx[j] = pivotIdx;

                    // Example with inc = 1, lo = 0, hi = 99 and the pivot at j = 30 with i = 31:
                    // the right span 99 - 31 + 1 = 69 is at least the left span 30, so 31..99 is
                    // deferred and the loop keeps 0..29.
                    if (hi - i + inc >= j - lo)
                    {
                        if (s_threadCount < 100 && (j - lo) / inc > Settings.s_minParallelElement2Count)
                        {
                            Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData data;
                            data.lo = i;
                            data.hi = hi;
                            ThreadPool.QueueUserWorkItem(o =>
                            {
                                ILQuickSortQueueItemData item = (ILQuickSortQueueItemData)o;
                                QuickSortDescIDX_ITMT_noNaN(vec, vecIdx, item.lo, item.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            }, data);
                        }
                        else
                        {
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new int[100];
                            s_quickSortStackMT[++s_quickSortStackPos] = hi; s_quickSortStackMT[++s_quickSortStackPos] = i;
                        }
                        hi = j - inc;
                    }
                    else
                    {
                        if (s_threadCount < 100 && (hi - i + inc) / inc > Settings.s_minParallelElement2Count)
                        {
                            Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData data;
                            data.lo = lo;
                            data.hi = j - inc;
                            ThreadPool.QueueUserWorkItem(o =>
                            {
                                ILQuickSortQueueItemData item = (ILQuickSortQueueItemData)o;
                                QuickSortDescIDX_ITMT_noNaN(vec, vecIdx, item.lo, item.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            }, data);
                        }
                        else
                        {
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new int[100];
                            s_quickSortStackMT[++s_quickSortStackPos] = j - inc; s_quickSortStackMT[++s_quickSortStackPos] = lo;
                        }
                        lo = i;
                    }
                }
            }
        }

        #endregion
    }
}
