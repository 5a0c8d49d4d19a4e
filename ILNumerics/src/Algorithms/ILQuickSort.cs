using System;
using System.Diagnostics;
using System.Threading;

namespace ILNumerics.Algorithms
{
    /// <summary>
    /// This class implements various quicksort algorithms, all with index sorting support. 
    /// </summary>
    internal partial class ILQuickSort
    {
        /// <summary>
        /// Sorts the strided elements vec[lo], vec[lo+inc], ..., vec[hi] in ascending order. lo and
        /// hi are raw element offsets and must both lie on the same stride, since every step moves
        /// by exactly inc. Parts are either handed to thread-pool workers or pushed on the
        /// thread-static stack, and the loop keeps working on the remaining part.
        /// </summary>
        static unsafe void QuickSortAsc_ITMT_noNaN(ulong* vec, int lo, int hi, int inc)
        {
            // The stack position is thread static, so each worker starts with its own empty stack.
            // Any entries left from an earlier call on this thread are dropped.
            s_quickSortStackPos = -1;
            while (true)
            {
                // The size test is in raw offsets, scaled by inc, so the cutoff is the same number
                // of elements for any stride. For example, a minimum length of 10 with inc 2 sends
                // spans with hi - lo < 20 to insertion sort.
                if (hi - lo < Settings.s_minimumQuicksortLength * inc)
                {
                    for (int k = lo + inc; k <= hi; k += inc)
                    {
                        // Straight insertion sort over the strided span. Because the shift stops
                        // on j <= t, equal keys keep their relative order within this span.
                        ulong t = vec[k];
                        int i = k - inc;
                        while (i >= lo)
                        {
                            ulong j = vec[i];
                            if (j <= t)
                                break;
                            (vec + i)[inc] = j;
                            i -= inc;
                        }
                        (vec + i)[inc] = t;
                    }

                    // An empty stack means every part this thread deferred is done, so the thread
                    // leaves.
                    if (s_quickSortStackPos < 0)
                        break;

                    // Pairs are pushed as (hi, lo), so popping returns lo first and then hi.
                    lo = s_quickSortStackMT[s_quickSortStackPos--];
                    hi = s_quickSortStackMT[s_quickSortStackPos--];
                    continue;
                }
                else
                {
                    /* continue with multithreaded recursion / iteration */

                    // the median of first, middle and last element is used as pivot.

                    int mid = lo + (hi - lo) / inc / 2 * inc;
                    // Median of three. The smallest value goes to lo, the largest to hi, and the
                    // median to lo+inc, where it serves as the pivot. vec[lo] <= pivot <= vec[hi]
                    // then acts as a sentinel at both ends, so the scans below need no bounds
                    // checks.
                    ulong vLo = vec[lo];
                    ulong vMi = vec[mid];
                    ulong vHi = vec[hi];
                    // The three values are already held in locals. The slot at mid is refilled
                    // with the element from lo+inc, which is about to be overwritten by the
                    // median, so no element is lost.
                    vec[mid] = (vec + lo)[inc];
                    if (vLo > vMi)
                    {
                        if (vLo > vHi)
                        {
                            if (vHi > vMi)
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
                            if (vMi > vHi)
                    {
                        vec[hi] = vMi;
                        if (vHi > vLo)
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
                    // Partitioning starts at lo+2*inc, because lo is already <= pivot and lo+inc
                    // holds the pivot. The pre-increment and pre-decrement skip those slots and
                    // hi.
                    ulong* first = vec + lo + inc, last = vec + hi;
                    ulong pivot = *first;
                    // Both scans stop on keys equal to the pivot. This spreads runs of duplicates
                    // across both sides instead of piling them onto one.
                    while (true)
                    {
                        // find element on left side greater than or equal to the pivot
                        while (*(first += inc) < pivot) ;
                        // find element on right side less than or equal to the pivot
                        do
                        {
                            last -= inc;
                        } while (*last > pivot);
                        // if the left and right pointers cross each other, we're done
                        if (last < first) break;
                        // swap the elements at the pointers positions
                        ulong temp = *first;
                        *first = *last;
                        *last = temp;
                    }
                    // move pivot into the last element left of the partition (now pivot index)
                    // i.e. swap pivot and the element at the right pointer, which is 
                    // the last element less than or equal to pivot
                    (vec + lo)[inc] = *last;
                    *last = pivot;
                    // h is the final pivot position and l is where the left scan stopped. The left
                    // part is lo..h-inc and the right part is l..hi. Both are raw offsets on the
                    // same stride as lo.
                    int l = (int)(first - vec), h = (int)(last - vec);


                    // Compares the raw spans of the right part (hi - l + inc) and the left part (h
                    // - lo). Whichever side is handed off, the loop continues on the other one.
                    if (hi - l + inc >= h - lo)
                    {
                        // try to repeat-recursively handle (vector) d- larger part in a new thread (if available)
                        if (s_threadCount < 100  && (h - lo) / inc > Settings.s_minParallelElement2Count)
                        {
                            // The counter is raised before the work item is queued. That way the
                            // waiting caller cannot see it reach zero while this part is still
                            // pending.
                            Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData data;
                            data.lo = l;
                            data.hi = hi;
                            // The bounds travel as the state object, so each work item keeps its
                            // own lo and hi. vec and inc are captured, and they are the same for
                            // every part.
                            ThreadPool.QueueUserWorkItem(o =>
                            {
                                ILQuickSortQueueItemData item = (ILQuickSortQueueItemData)o;
                                QuickSortAsc_ITMT_noNaN(vec, item.lo, item.hi, inc);
                                // Decremented only after the worker's whole subtree has finished,
                                // including parts the worker queued itself.
                                Interlocked.Decrement(ref s_threadCount);
                            }, data);
                        }
                        else
                        {
                            // The stack field is thread static, so each pool thread has to create
                            // its own copy on first use.
                            if (s_quickSortStackMT == null)  // thread static: has to be created!
                                s_quickSortStackMT = new int[100];
                            // hi is pushed before l so that l is popped first, matching the pop
                            // order above.
                            s_quickSortStackMT[++s_quickSortStackPos] = hi; s_quickSortStackMT[++s_quickSortStackPos] = l;
                        }
                        hi = h - inc;
                    }
                    else
                    {
                        // try to repeat-recursively handle (vector) larger part in a new thread (if available)
                        if (s_threadCount < 100 && (hi - l + inc) / inc > Settings.s_minParallelElement2Count)
                        {
                            Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData data;
                            data.lo = lo;
                            data.hi = h - inc;
                            ThreadPool.QueueUserWorkItem(o =>
                            {
                                ILQuickSortQueueItemData item = (ILQuickSortQueueItemData)o;
                                QuickSortAsc_ITMT_noNaN(vec, item.lo, item.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            }, data);
                        }
                        else
                        {
                            if (s_quickSortStackMT == null)  // thread static: has to be created!
                                s_quickSortStackMT = new int[100];
                            s_quickSortStackMT[++s_quickSortStackPos] = h - inc; s_quickSortStackMT[++s_quickSortStackPos] = lo;
                        }
                        lo = l;
                    }

                }
            }
        }

        /// <summary>
        /// Descending version of the strided quicksort above. All comparisons are reversed, and the
        /// stack and thread handling is unchanged.
        /// </summary>
        static unsafe void QuickSortDesc_ITMT_noNaN(ulong* vec, int lo, int hi, int inc)
        {
            // Resets this thread's own deferred-part stack, as in the ascending version.
            s_quickSortStackPos = -1;
            while (true)
            {
                // The cutoff is scaled by inc, so it counts elements rather than raw offsets.
                if (hi - lo < Settings.s_minimumQuicksortLength * inc)
                {
                    for (int k = lo + inc; k <= hi; k += inc)
                    {
                        // Insertion sort in descending order. Breaking on j >= t keeps equal keys
                        // in their original relative order.
                        ulong t = vec[k];
                        int i = k - inc;
                        while (i >= lo)
                        {
                            ulong j = vec[i];
                            if (j >= t)
                                break;
                            (vec + i)[inc] = j;
                            i -= inc;
                        }
                        (vec + i)[inc] = t;
                    }

                    // The thread leaves once it has no deferred parts left.
                    if (s_quickSortStackPos < 0)
                        break;

                    // Pop order is lo then hi, mirroring the (hi, lo) push order.
                    lo = s_quickSortStackMT[s_quickSortStackPos--];
                    hi = s_quickSortStackMT[s_quickSortStackPos--];
                    continue;
                }
                else
                {
                    /* continue with multithreaded recursion / iteration */

                    // the median of first, middle and last element is used as pivot.

                    int mid = lo + (hi - lo) / inc / 2 * inc;
                    // Median of three in reversed order: the largest value goes to lo, the
                    // smallest to hi, and the median to lo+inc. Those ends bound both scans below.
                    ulong vLo = vec[lo];
                    ulong vMi = vec[mid];
                    ulong vHi = vec[hi];
                    // Saves the element at lo+inc into the mid slot before lo+inc receives the
                    // median.
                    vec[mid] = (vec + lo)[inc];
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
                    // Scanning starts past lo and the pivot slot. vec[hi] <= pivot guarantees that
                    // the left scan stops.
                    ulong* first = vec + lo + inc, last = vec + hi;
                    ulong pivot = *first;
                    while (true)
                    {
                        // find element on left side less than or equal to the pivot
                        while (*(first += inc) > pivot) ;
                        // find element on right side greater than or equal to the pivot
                        do
                        {
                            last -= inc;
                        } while (*last < pivot);
                        // if the left and right pointers cross each other, we're done
                        if (last < first) break;
                        // swap the elements at the pointers positions
                        ulong temp = *first;
                        *first = *last;
                        *last = temp;
                    }
                    // move pivot into the last element left of the partition (now pivot index)
                    // i.e. swap pivot and the element at the right pointer, which is 
                    // the last element greater than or equal to pivot
                    (vec + lo)[inc] = *last;
                    *last = pivot;
                    // The left part is lo..h-inc and the right part is l..hi, with h being the
                    // pivot's final position.
                    int l = (int)(first - vec), h = (int)(last - vec);


                    // The right side is handed off or pushed, and the loop continues on the left
                    // side. Otherwise the roles swap.
                    if (hi - l + inc >= h - lo)
                    {
                        // try to repeat-recursively handle (vector) larger part in a new thread (if available)
                        if (s_threadCount < 100 && (h - lo) / inc > Settings.s_minParallelElement2Count)
                        {
                            // Incremented before queueing so the caller's wait cannot finish
                            // early.
                            Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData data;
                            data.lo = l;
                            data.hi = hi;
                            ThreadPool.QueueUserWorkItem(o =>
                            {
                                ILQuickSortQueueItemData item = (ILQuickSortQueueItemData)o;
                                QuickSortDesc_ITMT_noNaN(vec, item.lo, item.hi, inc);
                                // Released only after this worker has fully drained its own part.
                                Interlocked.Decrement(ref s_threadCount);
                            }, data);
                        }
                        else
                        {
                            // Each thread creates its own stack on first use.
                            if (s_quickSortStackMT == null)  // thread static: has to be created!
                                s_quickSortStackMT = new int[100];
                            // Pushed as (hi, l) so that lo is popped first.
                            s_quickSortStackMT[++s_quickSortStackPos] = hi; s_quickSortStackMT[++s_quickSortStackPos] = l;
                        }
                        hi = h - inc;
                    }
                    else
                    {
                        // try to repeat-recursively handle (vector) larger part in a new thread (if available)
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
                            if (s_quickSortStackMT == null)  // thread static: has to be created!
                                s_quickSortStackMT = new int[100];
                            s_quickSortStackMT[++s_quickSortStackPos] = h - inc; s_quickSortStackMT[++s_quickSortStackPos] = lo;
                        }
                        lo = l;
                    }

                }
            }
        }

        /// <summary>
        /// Ascending strided quicksort that applies every move of a key to vecIdx at the same
        /// offset. This keeps vecIdx aligned with the keys and records their resulting order.
        /// </summary>
        unsafe static void QuickSortAscIDX_ITMT_noNaN(ulong* vec, double* vecIdx, int lo, int hi, int inc)
        {
            // Starts this thread's own deferred-part stack empty.
            s_quickSortStackPos = -1;
            while (true)
            {
                // Spans below the scaled cutoff are finished here with insertion sort.
                if (hi - lo < Settings.s_minimumQuicksortLength * inc)
                {
                    for (int k = lo + inc; k <= hi; k += inc)
                    {
                        ulong t = vec[k];
                        // The index value travels with its key, so both arrays shift together.
                        double tIdx = vecIdx[k];
                        int i = k - inc;
                        while (i >= lo)
                        {
                            ulong j = vec[i];
                            // Breaking on <= keeps equal keys, and therefore their indices, in
                            // their existing order within the span.
                            if (j <= t)
                                break;
                            (vec + i)[inc] = j;
                            (vecIdx + i)[inc] = vecIdx[i];
                            i -= inc;
                        }
                        (vec + i)[inc] = t;
                        (vecIdx + i)[inc] = tIdx;
                    }

                    // Leaves once no deferred parts remain on this thread's stack.
                    if (s_quickSortStackPos < 0)
                        break;

                    // Pops lo then hi, the reverse of the push order.
                    lo = s_quickSortStackMT[s_quickSortStackPos--];
                    hi = s_quickSortStackMT[s_quickSortStackPos--];
                    continue;
                }
                else
                {
                    /* continue with multithreaded recursion / iteration */

                    // the median of first, middle and last element is used as pivot.

                    int mid = lo + (hi - lo) / inc / 2 * inc;
                    // Median of three on keys. Each branch writes the same permutation to vecIdx
                    // as to vec, so indices stay attached.
                    ulong lov = vec[lo];
                    ulong miv = vec[mid];
                    ulong hiv = vec[hi];

                    double lvIdx = vecIdx[lo];
                    double mvIdx = vecIdx[mid];
                    double hvIdx = vecIdx[hi];
                    // Both the key and the index from lo+inc are moved into the mid slot before
                    // lo+inc receives the median.
                    vec[mid] = (vec + lo)[inc];
                    vecIdx[mid] = (vecIdx + lo)[inc];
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
                    // i starts at the pivot slot and j at hi. The pre-increment and pre-decrement
                    // mean the scans first test lo+2*inc and hi-inc, bounded by the sentinels at
                    // lo and hi.
                    int i = lo + inc, j = hi;
                    // Pivot key and pivot index are read back from lo+inc, where the median was
                    // just placed.
                    ulong pivot = (vec + lo)[inc];
                    double pivotIdx = (vecIdx + lo)[inc];
                    while (true)
                    {
                        // find element on left side greater than or equal to the pivot
                        while (vec[i += inc] < pivot) ;
                        // find element on right side less than or equal to the pivot
                        while (vec[j -= inc] > pivot) ;
                        // if the left and right indices cross each other, we're done
                        if (j < i) break;
                        // swap the elements at the pointers positions
                        ulong temp = vec[i];
                        // Swaps the index entries in step with the keys.
                        double tempIdx = vecIdx[i];
                        vec[i] = vec[j];
                        vec[j] = temp;
                        vecIdx[i] = vecIdx[j];
                        vecIdx[j] = tempIdx;
                    }
                    // move pivot into the last element left of the partition (now at pivot index j)
                    // i.e. swap pivot and the element in position j, which is 
                    // the last element less than or equal to pivot
                    (vec + lo)[inc] = vec[j];
                    // Puts the pivot at j, its final position, and moves j's former key and index
                    // to lo+inc.
                    vec[j] = pivot;
                    (vecIdx + lo)[inc] = vecIdx[j];
                    vecIdx[j] = pivotIdx;

                    // The left part is lo..j-inc and the right part is i..hi. Their raw spans are
                    // compared to choose which one to hand off.
                    if (hi - i + inc >= j - lo)
                    {
                        // try to repeat-recursively handle (vector) d- larger part in a new thread (if available)
                        if (s_threadCount < 100 && (j - lo) / inc > Settings.s_minParallelElement2Count)
                        {
                            // Raised before queueing, so the waiting caller sees this part as
                            // outstanding.
                            Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData data;
                            data.lo = i;
                            data.hi = hi;
                            ThreadPool.QueueUserWorkItem(o =>
                            {
                                ILQuickSortQueueItemData item = (ILQuickSortQueueItemData)o;
                                // The work item shares vec, vecIdx and inc. Only the bounds come
                                // from the state object.
                                QuickSortAscIDX_ITMT_noNaN(vec, vecIdx, item.lo, item.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            }, data);
                        }
                        else
                        {
                            // Each thread creates its own stack on first use.
                            if (s_quickSortStackMT == null)  // thread static: has to be created!
                                s_quickSortStackMT = new int[100];
                            // Pushed as (hi, i) so i is popped as the next lo.
                            s_quickSortStackMT[++s_quickSortStackPos] = hi; s_quickSortStackMT[++s_quickSortStackPos] = i;
                        }
                        // Continues on the left part, which ends just before the pivot.
                        hi = j - inc;
                    }
                    else
                    {
                        // try to repeat-recursively handle (vector) larger part in a new thread (if available)
                        if (s_threadCount < 100 && (hi - i + inc) / inc > Settings.s_minParallelElement2Count)
                        {
                            // Raised before queueing the left part.
                            Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData data;
                            data.lo = lo;
                            data.hi = j - inc;
                            ThreadPool.QueueUserWorkItem(o =>
                            {
                                ILQuickSortQueueItemData item = (ILQuickSortQueueItemData)o;
                                QuickSortAscIDX_ITMT_noNaN(vec, vecIdx, item.lo, item.hi, inc);
                                // Released after the worker's entire part is sorted.
                                Interlocked.Decrement(ref s_threadCount);
                            }, data);
                        }
                        else
                        {
                            if (s_quickSortStackMT == null)  // thread static: has to be created!
                                s_quickSortStackMT = new int[100];
                            // Pushed as (j - inc, lo) so lo is popped first.
                            s_quickSortStackMT[++s_quickSortStackPos] = j - inc; s_quickSortStackMT[++s_quickSortStackPos] = lo;
                        }
                        // Continues on the right part, which starts where the left scan stopped.
                        lo = i;
                    }
                }
            }
        }

        /// <summary>
        /// Descending counterpart of the index-carrying sort. Comparisons are reversed, and every
        /// key move is repeated on vecIdx.
        /// </summary>
        unsafe static void QuickSortDescIDX_ITMT_noNaN(ulong* vec, double* vecIdx, int lo, int hi, int inc)
        {
            // Starts this thread's own deferred-part stack empty.
            s_quickSortStackPos = -1;
            while (true)
            {
                // The scaled cutoff counts elements, not raw offsets.
                if (hi - lo < Settings.s_minimumQuicksortLength * inc)
                {
                    for (int k = lo + inc; k <= hi; k += inc)
                    {
                        ulong t = vec[k];
                        // The index is carried together with its key during insertion.
                        double tIdx = vecIdx[k];
                        int i = k - inc;
                        while (i >= lo)
                        {
                            ulong j = vec[i];
                            // Breaking on >= keeps equal keys and their indices in their existing
                            // order.
                            if (j >= t)
                                break;
                            (vec + i)[inc] = j;
                            (vecIdx + i)[inc] = vecIdx[i];
                            i -= inc;
                        }
                        (vec + i)[inc] = t;
                        (vecIdx + i)[inc] = tIdx;
                    }

                    // The thread leaves once its stack is empty.
                    if (s_quickSortStackPos < 0)
                        break;

                    // Pops lo then hi.
                    lo = s_quickSortStackMT[s_quickSortStackPos--];
                    hi = s_quickSortStackMT[s_quickSortStackPos--];
                    continue;
                }
                else
                {
                    /* continue with multithreaded recursion / iteration */

                    // the median of first, middle and last element is used as pivot.

                    int mid = lo + (hi - lo) / inc / 2 * inc;
                    // Median of three in reversed order: largest to lo, smallest to hi, median to
                    // lo+inc. Indices follow the same permutation.
                    ulong lov = vec[lo];
                    ulong miv = vec[mid];
                    ulong hiv = vec[hi];

                    double lvIdx = vecIdx[lo];
                    double mvIdx = vecIdx[mid];
                    double hvIdx = vecIdx[hi];
                    // The key and index displaced from lo+inc are saved into the mid slot first.
                    vec[mid] = (vec + lo)[inc];
                    vecIdx[mid] = (vecIdx + lo)[inc];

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
                    // The scans begin past the pivot slot and are bounded by the sentinels at lo
                    // and hi.
                    int i = lo + inc, j = hi;
                    ulong pivot = (vec + lo)[inc];
                    double pivotIdx = (vecIdx + lo)[inc];
                    while (true)
                    {
                        // find element on left side less than or equal to the pivot
                        while (vec[i += inc] > pivot) ;
                        // find element on right side greater than or equal to the pivot
                        while (vec[j -= inc] < pivot) ;
                        // if the left and right indices cross each other, we're done
                        if (j < i) break;
                        // swap the elements at the pointers positions
                        ulong temp = vec[i];
                        // Index entries are swapped alongside the keys.
                        double tempIdx = vecIdx[i];
                        vec[i] = vec[j];
                        vec[j] = temp;
                        vecIdx[i] = vecIdx[j];
                        vecIdx[j] = tempIdx;
                    }
                    // move pivot into the last element left of the partition (now at pivot index j)
                    // i.e. swap pivot and the element in position j, which is 
                    // the last element greater than or equal to pivot
                    (vec + lo)[inc] = vec[j];
                    // Places the pivot key and its index at j, the pivot's final position.
                    vec[j] = pivot;
                    (vecIdx + lo)[inc] = vecIdx[j];
                    vecIdx[j] = pivotIdx;

                    // Compares the raw spans of the right part (i..hi) and the left part
                    // (lo..j-inc).
                    if (hi - i + inc >= j - lo)
                    {
                        // try to repeat-recursively handle (vector) larger part in a new thread (if available)
                        if (s_threadCount < 100 && (j - lo) / inc > Settings.s_minParallelElement2Count)
                        {
                            // Raised before queueing so the caller keeps waiting.
                            Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData data;
                            data.lo = i;
                            data.hi = hi;
                            ThreadPool.QueueUserWorkItem(o =>
                            {
                                ILQuickSortQueueItemData item = (ILQuickSortQueueItemData)o;
                                QuickSortDescIDX_ITMT_noNaN(vec, vecIdx, item.lo, item.hi, inc);
                                // Released after this worker's part and all of its descendants are
                                // done.
                                Interlocked.Decrement(ref s_threadCount);
                            }, data);
                        }
                        else
                        {
                            // Each thread creates its own stack on first use.
                            if (s_quickSortStackMT == null)  // thread static: has to be created!
                                s_quickSortStackMT = new int[100];
                            // Pushed as (hi, i) so that i is popped first.
                            s_quickSortStackMT[++s_quickSortStackPos] = hi; s_quickSortStackMT[++s_quickSortStackPos] = i;
                        }
                        hi = j - inc;
                    }
                    else
                    {
                        // try to repeat-recursively handle (vector) larger part in a new thread (if available)
                        if (s_threadCount < 100 && (hi - i + inc) / inc > Settings.s_minParallelElement2Count)
                        {
                            // Raised before the left part is queued.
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
                            // Each thread creates its own stack on first use.
                            if (s_quickSortStackMT == null)  // thread static: has to be created!
                                s_quickSortStackMT = new int[100];
                            // Pushed as (j - inc, lo) so that lo is popped first.
                            s_quickSortStackMT[++s_quickSortStackPos] = j - inc; s_quickSortStackMT[++s_quickSortStackPos] = lo;
                        }
                        lo = i;
                    }
                }
            }
        }

        /// <summary>
        /// Implements a multithreaded QuickSort. Large parts are handed to thread pool workers, others are kept on a thread local stack.
        /// </summary>
        /// <param name="vecP">Vector of 32bit sort values. The vector is changed on completion, array sorted.</param>
        /// <param name="lo">Index of first element in the vector (start of sorting)</param>
        /// <param name="hi">Index of last element. The vector will be partly sorted, if this index is not at the 
        /// vector end</param>
        /// <param name="inc">Number of elements from one vector element to its complex type (re-) part (typically 1 or 2).</param>
        public unsafe static void QuickSortAscMT(uint[] vecP, int lo, int hi, int inc)
        {
            // hi is inclusive, so the array must hold at least hi + 1 elements.
            Debug.Assert(vecP != null && vecP.Length > hi);
            Debug.Assert(lo <= hi);
            Debug.Assert(lo >= 0);

            // Arrays with fewer than two elements are already sorted.
            if (vecP.Length < 2)
                return;

            fixed (uint* vec = vecP)
            {
                // The calling thread counts as one active sorter. Each worker adds one before it
                // is queued and removes one when it finishes.
                s_threadCount = 1;
                QuickSortAsc_ITMT_noNaN(vec, lo, hi, inc);
                // Removes the caller's own share. The count reaches zero only after every queued
                // worker has finished.
                Interlocked.Decrement(ref s_threadCount);
                // Blocks until all workers are done, so the array is fully sorted when the method
                // returns.
                SpinWait.SpinUntil(() => s_threadCount <= 0);
            }
        }


        /// <summary>
        /// Implements a multithreaded QuickSort. Large parts are handed to thread pool workers, others are kept on a thread local stack.
        /// </summary>
        /// <param name="vecP">Vector of 32bit sort values. The vector is changed on completion, array sorted.</param>
        /// <param name="lo">Index of first element in the vector (start of sorting)</param>
        /// <param name="hi">Index of last element. The vector will be partly sorted, if this index is not at the 
        /// vector end</param>
        /// <param name="inc">Number of elements from one vector element to its complex type (re-) part (typically 1 or 2).</param>
        public unsafe static void QuickSortDescMT(uint[] vecP, int lo, int hi, int inc)
        {
            // hi is inclusive, so the array must hold at least hi + 1 elements.
            Debug.Assert(vecP != null && vecP.Length > hi);
            Debug.Assert(lo <= hi);
            Debug.Assert(lo >= 0);

            // Nothing to sort for fewer than two elements.
            if (vecP.Length < 2)
                return;

            fixed (uint* vec = vecP)
            {
                // The caller counts as one active sorter until it decrements below.
                s_threadCount = 1;
                QuickSortDesc_ITMT_noNaN(vec, lo, hi, inc);
                // Removes the caller's share, then waits for all workers to finish.
                Interlocked.Decrement(ref s_threadCount);
                SpinWait.SpinUntil(() => s_threadCount <= 0);
            }
        }


        /// <summary>
        /// Implements a multithreaded QuickSort on a 32bit vector, and a double index vector.
        /// The index vector is rearranged alongside the sort values. 
        /// </summary>
        /// <param name="vecP">Vector of 32bit sort values. The vector is changed on completion, array sorted.</param>
        /// <param name="idxP">Corresponding index vector of doubles. This vector is modified to yield the sort sequence.</param>
        /// <param name="lo">Index of first element in the vector (start of sorting)</param>
        /// <param name="hi">Index of last element. The vector will be partly sorted, if this index is not at the 
        /// vector end</param>
        /// <param name="inc">Number of elements from one vector element to its complex type (re-) part (typically 1 or 2).</param>
        public unsafe static void QuickSortAscIDXMT(uint[] vecP, Double[] idxP, int lo, int hi, int inc)
        {
            // Both arrays are addressed with the same offsets, so each must reach past hi.
            Debug.Assert(vecP != null && vecP.Length > hi);
            Debug.Assert(idxP != null && idxP.Length > hi);
            Debug.Assert(lo <= hi);
            Debug.Assert(lo >= 0);

            // Arrays with fewer than two elements need no sorting.
            if (vecP.Length < 2)
                return;

            ILMemoryPool.Pool.New<int>(2 * Settings.s_maxSafeQuicksortRecursionDepth);
            fixed (double* idx = idxP)
            {
                fixed (uint* vec = vecP)
                {
                    // The caller counts as one active sorter.
                    s_threadCount = 1;
                    QuickSortAscIDX_ITMT_noNaN(vec, idx, lo, hi, inc);
                    // Waits for every queued worker to finish before returning.
                    Interlocked.Decrement(ref s_threadCount);
                    SpinWait.SpinUntil(() => s_threadCount <= 0);
                }
            }
        }

        /// <summary>
        /// Implements a multithreaded QuickSort on a 32bit vector, and a double index vector.
        /// The index vector is rearranged alongside the sort values. 
        /// </summary>
        /// <param name="vecP">Vector of 32bit sort values. The vector is changed on completion, array sorted.</param>
        /// <param name="idxP">Corresponding index vector of doubles. This vector is modified to yield the sort sequence.</param>
        /// <param name="lo">Index of first element in the vector (start of sorting)</param>
        /// <param name="hi">Index of last element. The vector will be partly sorted, if this index is not at the 
        /// vector end</param>
        /// <param name="inc">Number of elements from one vector element to its complex type (re-) part (typically 1 or 2).</param>
        public unsafe static void QuickSortDescIDXMT(uint[] vecP, Double[] idxP, int lo, int hi, int inc)
        {
            // Both arrays share offsets, so each must extend past hi.
            Debug.Assert(vecP != null && vecP.Length > hi);
            Debug.Assert(idxP != null && idxP.Length > hi);
            Debug.Assert(lo <= hi);
            Debug.Assert(lo >= 0);

            // Arrays with fewer than two elements need no sorting.
            if (vecP.Length < 2)
                return;

            ILMemoryPool.Pool.New<int>(2 * Settings.s_maxSafeQuicksortRecursionDepth);
            fixed (double* idx = idxP)
            {
                fixed (uint* vec = vecP)
                {
                    // Adds the caller as one active sorter.
                    Interlocked.Increment(ref s_threadCount);
                    QuickSortDescIDX_ITMT_noNaN(vec, idx, lo, hi, inc);
                    // Removes the caller's share and waits until no workers remain.
                    Interlocked.Decrement(ref s_threadCount);
                    SpinWait.SpinUntil(() => s_threadCount <= 0);
                }
            }
        }

        /// <summary>
        /// Ascending strided quicksort for 32-bit keys. The logic matches the 64-bit version:
        /// median-of-three sentinels, insertion sort below the cutoff, and parts either handed off
        /// or pushed on the thread-static stack.
        /// </summary>
        static unsafe void QuickSortAsc_ITMT_noNaN(uint* vec, int lo, int hi, int inc)
        {
            // Each thread starts with its own empty deferred-part stack.
            s_quickSortStackPos = -1;
            while (true)
            {
                // The cutoff is scaled by inc, so it counts elements.
                if (hi - lo < Settings.s_minimumQuicksortLength * inc)
                {
                    for (int k = lo + inc; k <= hi; k += inc)
                    {
                        // Stable insertion sort: breaking on <= leaves equal keys in order.
                        uint t = vec[k];
                        int i = k - inc;
                        while (i >= lo)
                        {
                            uint j = vec[i];
                            if (j <= t)
                                break;
                            (vec + i)[inc] = j;
                            i -= inc;
                        }
                        (vec + i)[inc] = t;
                    }

                    // The thread leaves once its stack is empty.
                    if (s_quickSortStackPos < 0)
                        break;

                    // Pops lo then hi, the reverse of the push order.
                    lo = s_quickSortStackMT[s_quickSortStackPos--];
                    hi = s_quickSortStackMT[s_quickSortStackPos--];
                    continue;
                }
                else
                {
                    /* continue with multithreaded recursion / iteration */

                    // the median of first, middle and last element is used as pivot.

                    int mid = lo + (hi - lo) / inc / 2 * inc;
                    // Median of three: smallest to lo, largest to hi, median to lo+inc as the
                    // pivot. The ends act as sentinels for the scans.
                    uint vLo = vec[lo];
                    uint vMi = vec[mid];
                    uint vHi = vec[hi];
                    // The element at lo+inc is moved into the mid slot before it is overwritten.
                    vec[mid] = (vec + lo)[inc];
                    if (vLo > vMi)
                    {
                        if (vLo > vHi)
                        {
                            if (vHi > vMi)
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
                            if (vMi > vHi)
                    {
                        vec[hi] = vMi;
                        if (vHi > vLo)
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
                    // Scanning starts past lo and the pivot slot, and is bounded by the sentinels.
                    uint* first = vec + lo + inc, last = vec + hi;
                    uint pivot = *first;
                    while (true)
                    {
                        // find element on left side greater than or equal to the pivot
                        while (*(first += inc) < pivot) ;
                        // find element on right side less than or equal to the pivot
                        do
                        {
                            last -= inc;
                        } while (*last > pivot);
                        // if the left and right pointers cross each other, we're done
                        if (last < first) break;
                        // swap the elements at the pointers positions
                        uint temp = *first;
                        *first = *last;
                        *last = temp;
                    }
                    // move pivot into the last element left of the partition (now pivot index)
                    (vec + lo)[inc] = *last;
                    *last = pivot;
                    // h is the pivot's final position. The left part is lo..h-inc and the right
                    // part is l..hi.
                    int l = (int)(first - vec), h = (int)(last - vec);


                    // The right side is handed off or pushed when its raw span is larger, and the
                    // loop keeps the left side. Otherwise the roles swap.
                    if (hi - l + inc >= h - lo)
                    {
                        // try to repeat-recursively handle (vector) larger part in a new thread (if available)
                        if (s_threadCount < 100 && (h - lo) / inc > Settings.s_minParallelElement2Count)
                        {
                            // Raised before queueing so the waiting caller cannot see zero early.
                            Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData data;
                            data.lo = l;
                            data.hi = hi;
                            ThreadPool.QueueUserWorkItem(o =>
                            {
                                ILQuickSortQueueItemData item = (ILQuickSortQueueItemData)o;
                                QuickSortAsc_ITMT_noNaN(vec, item.lo, item.hi, inc);
                                // Released after the worker's whole part is sorted.
                                Interlocked.Decrement(ref s_threadCount);
                            }, data);
                        }
                        else
                        {
                            // Each thread creates its own stack on first use.
                            if (s_quickSortStackMT == null)  // thread static: has to be created!
                                s_quickSortStackMT = new int[100];
                            // Pushed as (hi, l) so l is popped first.
                            s_quickSortStackMT[++s_quickSortStackPos] = hi; s_quickSortStackMT[++s_quickSortStackPos] = l;
                        }
                        hi = h - inc;
                    }
                    else
                    {
                        // try to repeat-recursively handle (vector) larger part in a new thread (if available)
                        if (s_threadCount < 100 && (hi - l + inc) / inc > Settings.s_minParallelElement2Count)
                        {
                            // Raised before the left part is queued.
                            Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData data;
                            data.lo = lo;
                            data.hi = h - inc;
                            ThreadPool.QueueUserWorkItem(o =>
                            {
                                ILQuickSortQueueItemData item = (ILQuickSortQueueItemData)o;
                                QuickSortAsc_ITMT_noNaN(vec, item.lo, item.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            }, data);
                        }
                        else
                        {
                            // Each thread creates its own stack on first use.
                            if (s_quickSortStackMT == null)  // thread static: has to be created!
                                s_quickSortStackMT = new int[100];
                            // Pushed as (h - inc, lo) so lo is popped first.
                            s_quickSortStackMT[++s_quickSortStackPos] = h - inc; s_quickSortStackMT[++s_quickSortStackPos] = lo;
                        }
                        lo = l;
                    }

                }
            }
        }
    }
}
