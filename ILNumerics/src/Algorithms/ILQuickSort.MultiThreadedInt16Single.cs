/*
 * Sorts strided ranges of short and float vectors in place with a multithreaded quicksort, and in
 * the index variants moves a parallel double index vector along with each data move. The public
 * entry methods pin the arrays, set up the shared counter s_threadCount and run an iterative
 * worker on the calling thread. They then wait until the counter drops to zero, so no pool thread
 * still holds the raw pointers when the fixed blocks end. Each worker finishes short ranges by
 * insertion sort. Longer ranges get a median-of-three pivot and a partition, after which one side
 * is either queued to the thread pool or pushed onto s_quickSortStackMT while the loop continues
 * on the other side. The float entries first call NaN checks that may narrow hi or end the call.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace ILNumerics.Algorithms
{
    /// <summary>
    /// Manages sorting of vectors using a quicksort algorithm
    /// </summary>
    /// <remarks>
    /// Functions to sort in ascending or descending order are available as well as functions to create
    /// corresponding indexes (double arrays). 
    /// 
    /// Sort operations are inplace.
    /// </remarks>
    internal partial class ILQuickSort
    {
        #region Index Sorting

        /// <summary>
        /// Sorts a vector of (short) data in descending order. Appends an index vector with the 
        /// indexes of all elements as they appear in sorted vector.
        /// </summary>
        /// <param name="vecP">The vector with the data witch needs to be sorted</param>
        /// <param name="idxP">The vector with the indexes, same size as 'vec'</param>
        /// <param name="lo">leftmost bound within 'vec': sorting starts here (default: 0)</param>
        /// <param name="hi">rightmost bound within 'vec': sorting ends here (default: vec.Length -1)</param>
        /// <param name="inc">Should be 1 for regular vectors and N for column-major stored vectors with N rows. (default: 1)</param>
        public static void QuickSortDescIDXMT(short[] vecP, double[] idxP, int lo, int hi, int inc)
        {
            // These asserts only run in debug builds, so in release builds callers must themselves
            // keep 0 <= lo <= hi < both array lengths.
            Debug.Assert(vecP != null && vecP.Length > hi);
            Debug.Assert(idxP != null && idxP.Length > hi);
            Debug.Assert(lo <= hi);
            Debug.Assert(lo >= 0);
            // Checks the whole array length, not the range: an array of zero or one element
            // returns untouched, while a one-element range inside a longer array still goes
            // through the worker.
            if (vecP.Length < 2)
                return;
            // preallocate stack space for recursions
            ILMemoryPool.Pool.New<int>(Settings.s_maxSafeQuicksortRecursionDepth * 2);
            unsafe
            {
                // The workers and pool threads receive raw pointers into these pinned arrays, so
                // the method must not leave the fixed blocks while any worker still runs.
                fixed (double* pidx = idxP)
                {
                    fixed (short* pv = vecP)
                    {
                        // The count includes the calling thread itself, which is why it is
                        // decremented again before the fixed block ends.
                        Interlocked.Increment(ref s_threadCount);
                        // short values have no NaN, so this entry goes straight to the worker
                        // without a NaN check step.
                        QuickSortDescIDX_ITMT_noNaN(pv, pidx, lo, hi, inc);
                        Interlocked.Decrement(ref s_threadCount);
                        // Each queued item raises the counter before it is queued and lowers it
                        // after its worker returns, so zero means that every split-off part has
                        // been sorted and the pinned pointers are no longer in use; SpinWait waits
                        // here without a timeout.
                        SpinWait.SpinUntil(() => s_threadCount <= 0);
                    }
                }
            }
        }

        /// <summary>
        /// Sorts vec[lo], vec[lo+inc], ..., up to hi ascending in place without recursion. Pending
        /// ranges are kept as (hi, lo) pairs on s_quickSortStackMT, and large ranges may be split
        /// off to pool threads that run this same method on their own part.
        /// </summary>
        unsafe static void QuickSortAsc_ITMT_noNaN(short* vec, int lo, int hi, int inc)
        {
            // 100 ints hold 50 deferred (hi, lo) pairs; the same number also caps s_threadCount
            // before further work is queued.
            int localSortStackSize = 100;
            // The position is reset at the start of each call. s_quickSortStackMT is ThreadStatic,
            // so each thread has its own stack.
            s_quickSortStackPos = -1;
            while (true)
            {
                // A range spanning fewer than s_minimumQuicksortLength strides is finished by
                // insertion sort instead of being partitioned.
                if (hi - lo < Settings.s_minimumQuicksortLength * inc)
                {
                    // if there are no swaps to be made, no recursion stack popped
                    //  or pushed: the while loop terminates
                    for (int i = lo + inc; i <= hi; i += inc)
                    {
                        // Each value t is shifted left past larger neighbours; the stop at tVecB
                        // <= t keeps equal values in their input order. Example with inc 1 and
                        // 3,1,2: 1 moves to the front giving 1,3,2, then 3 shifts right and 2
                        // lands between, giving 1,2,3.
                        var t = vec[i];
                        int j = i - inc;
                        // When the loop runs off the left end, j is lo - inc, and (vec + j)[inc]
                        // then writes to vec[lo].
                        for (; j >= lo; j -= inc)
                        {
                            var tVecB = vec[j];
                            if (tVecB <= t)
                                break;
                            (vec + j)[inc] = tVecB;
                        }
                        (vec + j)[inc] = t;
                    }
                    if (s_quickSortStackPos < 0) // stack empty? sorting finished
                        break;

                    // pop stack for next round of sorting
                    lo = s_quickSortStackMT[s_quickSortStackPos--];
                    // Pairs are pushed as hi then lo, so lo comes off the stack first and hi
                    // second.
                    hi = s_quickSortStackMT[s_quickSortStackPos--];
                    continue;
                }

                // The midpoint is rounded down to a whole number of strides so it lands on an
                // element of the range; e.g. lo 0, hi 20, inc 4 gives 20/4 = 5, 5/2 = 2, 2*4 = 8.
                var mid = lo + (hi - lo) / inc / 2 * inc;
                short vLo = vec[lo];
                var vMi = vec[mid];
                var vHi = vec[hi];
                // The value at lo + inc is moved into the mid slot because lo + inc is about to
                // receive the median, which becomes the pivot; vLo, vMi and vHi already hold the
                // three samples.
                vec[mid] = (vec + lo)[inc];

                // Puts the smallest sample at lo, the median at lo + inc and the largest at hi.
                // Example: vLo 5, vMi 9, vHi 1 takes the vMi > vHi branch and writes 9 to hi, 5 to
                // lo + inc and 1 to lo.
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
                else if (vMi > vHi)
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

                // After the median step, vec[lo] <= pivot <= vec[hi], so the scans below stop at
                // hi and at lo + inc at the latest and need no bounds checks; both pointers step
                // before reading, so scanning starts at lo + 2*inc and hi - inc.
                short* pi = vec + lo + inc;
                var pj = vec + hi;
                var pivot = *pi;
                // A value equal to the pivot stops both scans and gets swapped, so runs of equal
                // values are split near the middle instead of all going to one side.
                do
                {
                    while (*(pi += inc) < pivot);
                    while (*(pj -= inc) > pivot);

                    // Once the pointers cross, pj marks the last slot of the left part, where the
                    // pivot is then placed.
                    if (pj < pi) break;

                    var ti = *pi;
                    *pi = *pj;
                    *pj = ti;
                } while (true);
                (vec + lo)[inc] = *pj;
                *pj = pivot;

                // The pivot now sits at jj, its final place: lo..jj-inc holds values <= pivot and
                // ii..hi values >= pivot. A slot strictly between jj and ii can only hold a value
                // equal to the pivot and needs no further sorting.
                var ii = (int)(pi - vec);
                var jj = (int)(pj - vec);

                // Compares both sides in strides times inc: hi - ii + inc for the right side, jj -
                // lo for the left. Example: lo 0, hi 99, inc 1, jj 30, ii 31 gives 69 against 30,
                // so the right side is the larger one.
                if (hi - ii + inc >= jj - lo)
                {
                    // The larger side goes to a pool thread only when fewer than
                    // localSortStackSize workers are counted and that side holds more than
                    // s_minParallelElement2Count elements. Otherwise it is pushed onto this thread's
                    // stack.
                    if (s_threadCount < localSortStackSize && (
                        jj - lo) / inc > Settings.s_minParallelElement2Count)
                    {
                        // The condition above counts the smaller left side, (jj - lo)/inc, so the
                        // larger side is queued only when even the smaller one exceeds
                        // s_minParallelElement2Count; the counter is raised before queuing so the
                        // entry's wait cannot see zero while this item is pending.
                        Interlocked.Increment(ref s_threadCount);
                        // The bounds travel as the boxed work item state, while vec and inc are
                        // captured by the lambda.
                        ILQuickSortQueueItemData tt;
                        tt.lo = ii;
                        tt.hi = hi;
                        ThreadPool.QueueUserWorkItem(((object o) =>
                        {
                            ILQuickSortQueueItemData data = (ILQuickSortQueueItemData)o;
                            // The pool thread runs this same method on ii..hi; that call resets
                            // s_quickSortStackPos and may queue further items of its own.
                            QuickSortAsc_ITMT_noNaN(vec, data.lo, data.hi, inc);
                            Interlocked.Decrement(ref s_threadCount);
                        }), tt);
                    }
                    else
                    {
                        // Allocated on first use with room for 50 pairs.
                        if (s_quickSortStackMT == null)
                            s_quickSortStackMT = new int[localSortStackSize];
                        // sort upper half later
                        s_quickSortStackMT[++s_quickSortStackPos] = hi;
                        // Deferring the larger side while looping on the smaller one keeps the
                        // number of pending pairs near log2 of the range length.
                        s_quickSortStackMT[++s_quickSortStackPos] = ii;
                    }
                    // The loop goes on with the left side; the pivot at jj is excluded from both
                    // sides.
                    hi = jj - inc;
                }
                else
                {
                    // Mirror case, where the left side is larger: the right side's count, (hi - ii
                    // + inc)/inc, decides whether lo..jj-inc is queued.
                    if (s_threadCount < localSortStackSize && (
                        hi - ii + inc) / inc > Settings.s_minParallelElement2Count)
                    {
                        Interlocked.Increment(ref s_threadCount);
                        ILQuickSortQueueItemData pp;
                        pp.lo = lo;
                        pp.hi = jj - inc;
                        ThreadPool.QueueUserWorkItem(((object o) =>
                        {
                            ILQuickSortQueueItemData data = (ILQuickSortQueueItemData)o;
                            QuickSortAsc_ITMT_noNaN(vec, data.lo, data.hi, inc);
                            Interlocked.Decrement(ref s_threadCount);
                        }), pp);
                    }
                    else
                    {
                        if (s_quickSortStackMT == null)
                            s_quickSortStackMT = new int[localSortStackSize];
                        // sort lower half later
                        s_quickSortStackMT[++s_quickSortStackPos] = jj - inc;
                        // Pushed as jj - inc then lo, matching the pop order at the top of the
                        // loop.
                        s_quickSortStackMT[++s_quickSortStackPos] = lo;
                    }
                    // The loop goes on with the smaller right side, which starts one or two
                    // strides past the pivot.
                    lo = ii;
                }
            }
        }

        /// <summary>
        /// Same algorithm as the ascending short worker with every comparison reversed, so larger
        /// values end up first; the median step places the largest sample at lo and the smallest at
        /// hi.
        /// </summary>
        unsafe static void QuickSortDesc_ITMT_noNaN(short* vec, int lo, int hi, int inc)
        {
            int localSortStackSize = 100;
            // Reset on every entry, including the calls made on pool threads.
            s_quickSortStackPos = -1;
            while (true)
            {
                if (hi - lo < Settings.s_minimumQuicksortLength * inc)
                {
                    // if there are no swaps to be made, no recursion stack popped
                    //  or pushed: the while loop terminates
                    for (int i = lo + inc; i <= hi; i += inc)
                    {
                        // Descending insertion step: shifting stops at tVecB >= t, so equal values
                        // keep their input order here as well.
                        var t = vec[i];
                        int j = i - inc;
                        for (; j >= lo; j -= inc)
                        {
                            var tVecB = vec[j];
                            if (tVecB >= t)
                                break;
                            (vec + j)[inc] = tVecB;
                        }
                        (vec + j)[inc] = t;
                    }
                    if (s_quickSortStackPos < 0) // stack empty? sorting finished
                        break;

                    // pop stack for next round of sorting
                    lo = s_quickSortStackMT[s_quickSortStackPos--];
                    hi = s_quickSortStackMT[s_quickSortStackPos--];
                    continue;
                }

                // Same stride-aligned midpoint as in the ascending worker.
                var mid = lo + (hi - lo) / inc / 2 * inc;
                short vLo = vec[lo];
                var vMi = vec[mid];
                var vHi = vec[hi];
                vec[mid] = (vec + lo)[inc];

                // Example: vLo 5, vMi 9, vHi 1 takes the vLo < vMi branch and then its else
                // branch, giving 9 at lo and 5 at lo + inc, with 1 left at hi.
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
                else if (vMi < vHi)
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

                // vec[lo] >= pivot >= vec[hi] now bounds both scans, in reverse of the ascending
                // case.
                short* pi = vec + lo + inc;
                var pj = vec + hi;
                var pivot = *pi;
                do
                {
                    while (*(pi += inc) > pivot);
                    while (*(pj -= inc) < pivot);

                    // Until the pointers cross, each swap moves a smaller value right and a larger
                    // value left.
                    if (pj < pi) break;

                    var ti = *pi;
                    *pi = *pj;
                    *pj = ti;
                } while (true);
                (vec + lo)[inc] = *pj;
                *pj = pivot;

                // Pointer differences are turned back into element offsets from vec, in the same
                // units as lo, hi and inc.
                var ii = (int)(pi - vec);
                var jj = (int)(pj - vec);

                // Side sizes are compared exactly as in the ascending worker.
                if (hi - ii + inc >= jj - lo)
                {
                    if (s_threadCount < localSortStackSize && (
                        jj - lo) / inc > Settings.s_minParallelElement2Count)
                    {
                        // The counter is raised before queuing so the entry's wait cannot end
                        // while this item is still pending.
                        Interlocked.Increment(ref s_threadCount);
                        ILQuickSortQueueItemData tt;
                        tt.lo = ii;
                        tt.hi = hi;
                        ThreadPool.QueueUserWorkItem(((object o) =>
                        {
                            ILQuickSortQueueItemData data = (ILQuickSortQueueItemData)o;
                            // The pool thread keeps to the descending method for its part and all
                            // further splits.
                            QuickSortDesc_ITMT_noNaN(vec, data.lo, data.hi, inc);
                            Interlocked.Decrement(ref s_threadCount);
                        }), tt);
                    }
                    else
                    {
                        if (s_quickSortStackMT == null)
                            s_quickSortStackMT = new int[localSortStackSize];
                        // sort upper half later
                        s_quickSortStackMT[++s_quickSortStackPos] = hi;
                        s_quickSortStackMT[++s_quickSortStackPos] = ii;
                    }
                    // The loop goes on with the smaller left side, ending one stride before the
                    // pivot.
                    hi = jj - inc;
                }
                else
                {
                    // Here the left side is larger and is the one that may be queued or deferred.
                    if (s_threadCount < localSortStackSize && (
                        hi - ii + inc) / inc > Settings.s_minParallelElement2Count)
                    {
                        Interlocked.Increment(ref s_threadCount);
                        ILQuickSortQueueItemData pp;
                        pp.lo = lo;
                        pp.hi = jj - inc;
                        ThreadPool.QueueUserWorkItem(((object o) =>
                        {
                            ILQuickSortQueueItemData data = (ILQuickSortQueueItemData)o;
                            QuickSortDesc_ITMT_noNaN(vec, data.lo, data.hi, inc);
                            Interlocked.Decrement(ref s_threadCount);
                        }), pp);
                    }
                    else
                    {
                        if (s_quickSortStackMT == null)
                            s_quickSortStackMT = new int[localSortStackSize];
                        // sort lower half later
                        s_quickSortStackMT[++s_quickSortStackPos] = jj - inc;
                        s_quickSortStackMT[++s_quickSortStackPos] = lo;
                    }
                    // The loop goes on with the right side, starting at ii.
                    lo = ii;
                }
            }
        }

        #region Idx

        /// <summary>
        /// Ascending index sort of short values: it follows the plain ascending worker step by
        /// step, but each move of vec[k] is matched by the same move of vecIdx[k], so vecIdx ends
        /// up permuted exactly like the data. Scans use indexes i and j instead of pointers.
        /// </summary>
        unsafe static void QuickSortAscIDX_ITMT_noNaN(short* vec, double* vecIdx, int lo, int hi, int inc)
        {
            int localSortStackSize = 100;
            s_quickSortStackPos = -1;
            while (true)
            {
                if (hi - lo < Settings.s_minimumQuicksortLength * inc)
                {
                    // if there are no swaps to be made, no recursion stack popped
                    //  or pushed: the while loop terminates
                    for (int ii = lo + inc; ii <= hi; ii += inc)
                    {
                        // The value and its index are carried together; since shifting stops at
                        // tVecB <= ti, equal values and their indexes keep their input order.
                        var ti = vec[ii];
                        double di = vecIdx[ii];
                        int jj = ii - inc;
                        for (; jj >= lo; jj -= inc)
                        {
                            var tVecB = vec[jj];
                            if (tVecB <= ti)
                                break;
                            (vec + jj)[inc] = tVecB;
                            (vecIdx + jj)[inc] = vecIdx[jj];
                        }
                        (vec + jj)[inc] = ti;
                        (vecIdx + jj)[inc] = di;
                    }
                    if (s_quickSortStackPos < 0) // stack empty? sorting finished
                        break;

                    // pop stack for next round of sorting
                    lo = s_quickSortStackMT[s_quickSortStackPos--];
                    hi = s_quickSortStackMT[s_quickSortStackPos--];
                    continue;
                }

                var mid = lo + (hi - lo) / inc / 2 * inc;
                // The three samples and their indexes are saved before the mid slot is
                // overwritten.
                var t1 = vec[lo];
                var t2 = vec[mid];
                var t3 = vec[hi];
                var d1 = vecIdx[lo];
                var d2 = vecIdx[mid];
                var d3 = vecIdx[hi];
                // lo + inc moves to mid in both arrays so that nothing is lost when the median and
                // its index are written to lo + inc.
                vec[mid] = (vec + lo)[inc];
                vecIdx[mid] = (vecIdx + lo)[inc];

                // Same branch structure as the plain ascending worker, with each data write paired
                // with the matching index write: smallest at lo, median at lo + inc, largest at
                // hi.
                if (t1 > t2)
                {
                    if (t1 > t3)
                    {
                        if (t3 > t2)
                        {
                            vec[hi] = t1;
                            vec[lo] = t2;
                            (vec + lo)[inc] = t3;
                            vecIdx[hi] = d1;
                            vecIdx[lo] = d2;
                            (vecIdx + lo)[inc] = d3;
                        }
                        else
                        {
                            vec[hi] = t1;
                            vec[lo] = t3;
                            (vec + lo)[inc] = t2;
                            vecIdx[hi] = d1;
                            vecIdx[lo] = d3;
                            (vecIdx + lo)[inc] = d2;
                        }
                    }
                    else
                    {
                        vec[lo] = t2;
                        (vec + lo)[inc] = t1;
                        vecIdx[lo] = d2;
                        (vecIdx + lo)[inc] = d1;
                    }
                }
                else if (t2 > t3)
                {
                    vec[hi] = t2;
                    vecIdx[hi] = d2;
                    if (t3 > t1)
                    {
                        (vec + lo)[inc] = t3;
                        (vecIdx + lo)[inc] = d3;
                    }
                    else
                    {
                        (vec + lo)[inc] = t1;
                        vec[lo] = t3;
                        (vecIdx + lo)[inc] = d1;
                        vecIdx[lo] = d3;
                    }
                }
                else
                {
                    (vec + lo)[inc] = t2;
                    (vecIdx + lo)[inc] = d2;
                }

                // t and d hold the pivot and its index while the scans run; lo + inc stays their
                // parking slot until the final placement.
                int i = lo + inc;
                int j = hi;
                short t = (vec + lo)[inc];
                var d = (vecIdx + lo)[inc];
                do
                {
                    while (vec[i += inc] < t) ;
                    while (vec[j -= inc] > t) ;

                    // Once j < i the pass ends; otherwise the values and the indexes at i and j
                    // are swapped together.
                    if (j < i) break;

                    var tt = vec[i];
                    var dd = vecIdx[i];
                    vec[i] = vec[j];
                    vec[j] = tt;
                    vecIdx[i] = vecIdx[j];
                    vecIdx[j] = dd;
                } while (true);
                (vec + lo)[inc] = vec[j];
                // The pivot and its index land together at j, their final place.
                vec[j] = t;
                (vecIdx + lo)[inc] = vecIdx[j];
                vecIdx[j] = d;

                // Example with lo 10, hi 50, inc 2, j 20, i 22: the right side measures 50 - 22 +
                // 2 = 30 (15 elements) and the left 20 - 10 = 10 (5 elements), so the right side
                // is queued or deferred and the loop goes on with 10..18.
                if (hi - i + inc >= j - lo)
                {
                    if (s_threadCount < localSortStackSize && (
                        j - lo) / inc > Settings.s_minParallelElement2Count)
                    {
                        Interlocked.Increment(ref s_threadCount);
                        ILQuickSortQueueItemData tt;
                        tt.lo = i;
                        tt.hi = hi;
                        ThreadPool.QueueUserWorkItem(((object o) =>
                        {
                            ILQuickSortQueueItemData data = (ILQuickSortQueueItemData)o;
                            // Pool workers get both pointers; vecIdx is captured along with vec
                            // and inc.
                            QuickSortAscIDX_ITMT_noNaN(vec, vecIdx, data.lo, data.hi, inc);
                            Interlocked.Decrement(ref s_threadCount);
                        }), tt);
                    }
                    else
                    {
                        if (s_quickSortStackMT == null)
                            s_quickSortStackMT = new int[localSortStackSize];
                        // sort upper half later
                        s_quickSortStackMT[++s_quickSortStackPos] = hi;
                        s_quickSortStackMT[++s_quickSortStackPos] = i;
                    }
                    // The loop goes on with the left side, lo..j-inc.
                    hi = j - inc;
                }
                else
                {
                    // Mirror case: the right side's element count decides whether the larger left
                    // side goes to the pool.
                    if (s_threadCount < localSortStackSize && (
                        hi - i + inc) / inc > Settings.s_minParallelElement2Count)
                    {
                        Interlocked.Increment(ref s_threadCount);
                        ILQuickSortQueueItemData pp;
                        pp.lo = lo;
                        pp.hi = j - inc;
                        ThreadPool.QueueUserWorkItem(((object o) =>
                        {
                            ILQuickSortQueueItemData data = (ILQuickSortQueueItemData)o;
                            QuickSortAscIDX_ITMT_noNaN(vec, vecIdx, data.lo, data.hi, inc);
                            Interlocked.Decrement(ref s_threadCount);
                        }), pp);
                    }
                    else
                    {
                        if (s_quickSortStackMT == null)
                            s_quickSortStackMT = new int[localSortStackSize];
                        // sort lower half later
                        s_quickSortStackMT[++s_quickSortStackPos] = j - inc;
                        s_quickSortStackMT[++s_quickSortStackPos] = lo;
                    }
                    // The loop goes on with the right side from i.
                    lo = i;
                }
            }
        }

        /// <summary>
        /// Descending counterpart of the index sort above, and the worker the short
        /// QuickSortDescIDXMT entry runs on the calling thread. The median step places the largest
        /// sample at lo and the smallest at hi, and both scans use reversed comparisons.
        /// </summary>
        unsafe static void QuickSortDescIDX_ITMT_noNaN(short* vec, double* vecIdx, int lo, int hi, int inc)
        {
            int localSortStackSize = 100;
            s_quickSortStackPos = -1;
            while (true)
            {
                if (hi - lo < Settings.s_minimumQuicksortLength * inc)
                {
                    // if there are no swaps to be made, no recursion stack popped
                    //  or pushed: the while loop terminates
                    for (int ii = lo + inc; ii <= hi; ii += inc)
                    {
                        var ti = vec[ii];
                        double di = vecIdx[ii];
                        int jj = ii - inc;
                        for (; jj >= lo; jj -= inc)
                        {
                            var tVecB = vec[jj];
                            // Stops at tVecB >= ti, so equal values and their indexes keep their
                            // input order.
                            if (tVecB >= ti)
                                break;
                            (vec + jj)[inc] = tVecB;
                            (vecIdx + jj)[inc] = vecIdx[jj];
                        }
                        (vec + jj)[inc] = ti;
                        (vecIdx + jj)[inc] = di;
                    }
                    if (s_quickSortStackPos < 0) // stack empty? sorting finished
                        break;

                    // pop stack for next round of sorting
                    lo = s_quickSortStackMT[s_quickSortStackPos--];
                    hi = s_quickSortStackMT[s_quickSortStackPos--];
                    continue;
                }

                var mid = lo + (hi - lo) / inc / 2 * inc;
                var t1 = vec[lo];
                var t2 = vec[mid];
                var t3 = vec[hi];
                var d1 = vecIdx[lo];
                var d2 = vecIdx[mid];
                var d3 = vecIdx[hi];
                vec[mid] = (vec + lo)[inc];
                vecIdx[mid] = (vecIdx + lo)[inc];

                // Example with equal samples t1 2, t2 2, t3 7: t1 < t2 fails and t2 < t3 holds, so
                // 7 (with d3) goes to lo, t1 (with d1) to lo + inc and t2 (with d2) to hi.
                if (t1 < t2)
                {
                    if (t1 < t3)
                    {
                        if (t3 < t2)
                        {
                            vec[hi] = t1;
                            vec[lo] = t2;
                            (vec + lo)[inc] = t3;
                            vecIdx[hi] = d1;
                            vecIdx[lo] = d2;
                            (vecIdx + lo)[inc] = d3;
                        }
                        else
                        {
                            vec[hi] = t1;
                            vec[lo] = t3;
                            (vec + lo)[inc] = t2;
                            vecIdx[hi] = d1;
                            vecIdx[lo] = d3;
                            (vecIdx + lo)[inc] = d2;
                        }
                    }
                    else
                    {
                        vec[lo] = t2;
                        (vec + lo)[inc] = t1;
                        vecIdx[lo] = d2;
                        (vecIdx + lo)[inc] = d1;
                    }
                }
                else if (t2 < t3)
                {
                    vec[hi] = t2;
                    vecIdx[hi] = d2;
                    if (t3 < t1)
                    {
                        (vec + lo)[inc] = t3;
                        (vecIdx + lo)[inc] = d3;
                    }
                    else
                    {
                        (vec + lo)[inc] = t1;
                        vec[lo] = t3;
                        (vecIdx + lo)[inc] = d1;
                        vecIdx[lo] = d3;
                    }
                }
                else
                {
                    (vec + lo)[inc] = t2;
                    (vecIdx + lo)[inc] = d2;
                }

                int i = lo + inc;
                int j = hi;
                // Pivot value and its index are held apart from the arrays during the scan.
                short t = (vec + lo)[inc];
                var d = (vecIdx + lo)[inc];
                do
                {
                    while (vec[i += inc] > t) ;
                    while (vec[j -= inc] < t) ;

                    // Crossed indexes end the pass; otherwise values and indexes at i and j are
                    // swapped as pairs.
                    if (j < i) break;

                    var tt = vec[i];
                    var dd = vecIdx[i];
                    vec[i] = vec[j];
                    vec[j] = tt;
                    vecIdx[i] = vecIdx[j];
                    vecIdx[j] = dd;
                } while (true);
                (vec + lo)[inc] = vec[j];
                // The pivot goes to j and its index follows, so data and index stay aligned.
                vec[j] = t;
                (vecIdx + lo)[inc] = vecIdx[j];
                vecIdx[j] = d;

                // The right side has (hi - i)/inc + 1 elements and the left side (j - lo)/inc,
                // both scaled by inc in this comparison.
                if (hi - i + inc >= j - lo)
                {
                    if (s_threadCount < localSortStackSize && (
                        j - lo) / inc > Settings.s_minParallelElement2Count)
                    {
                        // Counter raised before the item is queued, as in every worker, so the
                        // entry's wait cannot finish early.
                        Interlocked.Increment(ref s_threadCount);
                        ILQuickSortQueueItemData tt;
                        tt.lo = i;
                        tt.hi = hi;
                        ThreadPool.QueueUserWorkItem(((object o) =>
                        {
                            ILQuickSortQueueItemData data = (ILQuickSortQueueItemData)o;
                            // The pool thread recurses into the descending index method only.
                            QuickSortDescIDX_ITMT_noNaN(vec, vecIdx, data.lo, data.hi, inc);
                            Interlocked.Decrement(ref s_threadCount);
                        }), tt);
                    }
                    else
                    {
                        if (s_quickSortStackMT == null)
                            s_quickSortStackMT = new int[localSortStackSize];
                        // sort upper half later
                        s_quickSortStackMT[++s_quickSortStackPos] = hi;
                        s_quickSortStackMT[++s_quickSortStackPos] = i;
                    }
                    // The loop goes on with lo..j-inc.
                    hi = j - inc;
                }
                else
                {
                    // Left side larger: the right side's count decides whether it goes to the
                    // pool.
                    if (s_threadCount < localSortStackSize && (
                        hi - i + inc) / inc > Settings.s_minParallelElement2Count)
                    {
                        Interlocked.Increment(ref s_threadCount);
                        ILQuickSortQueueItemData pp;
                        pp.lo = lo;
                        pp.hi = j - inc;
                        ThreadPool.QueueUserWorkItem(((object o) =>
                        {
                            ILQuickSortQueueItemData data = (ILQuickSortQueueItemData)o;
                            QuickSortDescIDX_ITMT_noNaN(vec, vecIdx, data.lo, data.hi, inc);
                            Interlocked.Decrement(ref s_threadCount);
                        }), pp);
                    }
                    else
                    {
                        if (s_quickSortStackMT == null)
                            s_quickSortStackMT = new int[localSortStackSize];
                        // sort lower half later
                        s_quickSortStackMT[++s_quickSortStackPos] = j - inc;
                        s_quickSortStackMT[++s_quickSortStackPos] = lo;
                    }
                    // The loop goes on with the right side from i.
                    lo = i;
                }
            }
        }
        #endregion

        /// <summary>
        /// Sorts a vector of (float) data in ascending order with multithreading support.
        /// (Also) creates a vector of indexes as they appear in the sorted vector.
        /// </summary>
        /// <param name="vecP">The vector with the data which needs to be sorted</param>
        /// <param name="idxP">The vector with the indexes, same size as 'vec'.</param>
        /// <param name="lo">leftmost bound within 'vec': sorting starts here (default: 0)</param>
        /// <param name="hi">rightmost bound within 'vec': sorting ends here (default: vec.Length -1)</param>
        /// <param name="inc">Should be 1 for regular vectors and N for column-major stored vectors with N rows. (default: 1)</param>
        public static void QuickSortAscIDXMT(float[] vecP, double[] idxP, int lo, int hi, int inc)
        {
            Debug.Assert(vecP != null && vecP.Length > hi);
            Debug.Assert(idxP != null && idxP.Length > hi);
            Debug.Assert(lo <= hi);
            Debug.Assert(lo >= 0);
            if (vecP.Length < 2)
                return;
            // preallocate stack space for recursions
            ILMemoryPool.Pool.New<int>(Settings.s_maxSafeQuicksortRecursionDepth * 2);
            unsafe
            {
                // Both arrays stay pinned until every worker has returned, as in the short entry.
                fixed (double* pidx = idxP)
                {
                    fixed (float* pv = vecP)
                    {

                        // hi is passed by ref, so the NaN check may shrink the range before
                        // sorting; a true result returns at once without running the worker.
                        if (checkNaNIDXAsc(lo, ref hi, inc, pidx, pv))
                            return;
                        // The count is set rather than incremented, so this call assumes no other
                        // multithreaded sort is in progress. The decrement inside the fixed block
                        // then brings it back to zero.
                        s_threadCount = 1;
                        // Sorts only the range that the NaN check left.
                        QuickSortAscIDX_ITMT_noNaN(pv, pidx, lo, hi, inc);
                        Interlocked.Decrement(ref s_threadCount);
                        // Keeps the arrays pinned until all queued parts have finished.
                        SpinWait.SpinUntil(() => s_threadCount <= 0);
                    }
                }
            }
        }

        /// <summary>
        /// Sorts a vector of (float) data in descending order with multithreading support.
        /// (Also) creates a vector of indexes as they appear in the sorted vector.
        /// </summary>
        /// <param name="vecP">The vector with the data witch needs to be sorted</param>
        /// <param name="idxP">The vector with the indexes, same size as 'vec'</param>
        /// <param name="lo">leftmost bound within 'vec': sorting starts here (default: 0)</param>
        /// <param name="hi">rightmost bound within 'vec': sorting ends here (default: vec.Length -1)</param>
        /// <param name="inc">Should be 1 for regular vectors and N for column-major stored vectors with N rows. (default: 1)</param>
        public static void QuickSortDescIDXMT(float[] vecP, double[] idxP, int lo, int hi, int inc)
        {
            Debug.Assert(vecP != null && vecP.Length > hi);
            Debug.Assert(idxP != null && idxP.Length > hi);
            Debug.Assert(lo <= hi);
            Debug.Assert(lo >= 0);
            if (vecP.Length < 2)
                return;
            // preallocate stack space for recursions
            ILMemoryPool.Pool.New<int>(Settings.s_maxSafeQuicksortRecursionDepth * 2);
            unsafe
            {
                fixed (double* pidx = idxP)
                {
                    fixed (float* pv = vecP)
                    {
                        // As in the ascending float entry, the check may narrow hi or end the
                        // call.
                        if (checkNaNIDXDesc(lo, ref hi, inc, pidx, pv))
                            return;
                        // Unlike the ascending float entry, this one increments the counter
                        // instead of setting it to 1.
                        Interlocked.Increment(ref s_threadCount);
                        QuickSortDescIDX_ITMT_noNaN(pv, pidx, lo, hi, inc);
                        Interlocked.Decrement(ref s_threadCount);
                        // The wait keeps the pinned pointers valid for all pool workers.
                        SpinWait.SpinUntil(() => s_threadCount <= 0);
                    }
                }
            }
        }


        /// <summary>
        /// Sorts a vector of (float) data in ascending order.
        /// </summary>
        /// <param name="vecP">The vector with the data witch needs to be sorted</param>
        /// <param name="lo">leftmost bound within 'vec': sorting starts here</param>
        /// <param name="hi">rightmost bound within 'vec': sorting ends here</param>
        public static void QuickSortAscMT(float[] vecP, int lo, int hi, int inc)
        {
            // This entry has no index vector and no memory-pool call; only the data array is
            // pinned.
            Debug.Assert(vecP != null && vecP.Length > hi);
            Debug.Assert(lo <= hi);
            Debug.Assert(lo >= 0);
            if (vecP.Length < 2)
                return;
            unsafe
            {
                fixed (float* pv = vecP)
                {

                    // The check may lower hi by ref before sorting; a true result ends the call.
                    if (checkNaNAsc(lo, ref hi, inc, pv))
                        return;
                    // Set to 1 for the calling thread, the same scheme as QuickSortAscIDXMT.
                    s_threadCount = 1;
                    QuickSortAsc_ITMT_noNaN(pv, lo, hi, inc);
                    Interlocked.Decrement(ref s_threadCount);
                    // Returns only after every queued part has lowered the counter.
                    SpinWait.SpinUntil(() => s_threadCount <= 0);
                }
            }
        }


        /// <summary>
        /// Sorts a vector of (float) data in descending order with multithreading support.
        /// </summary>
        /// <param name="vecP">The vector with the data which needs to be sorted</param>
        /// <param name="lo">leftmost bound within 'vec': sorting starts here</param>
        /// <param name="hi">rightmost bound within 'vec': sorting ends here</param>
        public static void QuickSortDescMT(float[] vecP, int lo, int hi, int inc)
        {
            Debug.Assert(vecP != null && vecP.Length > hi);
            Debug.Assert(lo <= hi);
            Debug.Assert(lo >= 0);
            if (vecP.Length < 2)
                return;
            unsafe
            {
                fixed (float* pv = vecP)
                {

                    // Same NaN handling as the ascending entry, with the descending check.
                    if (checkNaNDesc(lo, ref hi, inc, pv))
                        return;
                    s_threadCount = 1;
                    // Runs the descending float worker, which is not shown with the other float
                    // workers here.
                    QuickSortDesc_ITMT_noNaN(pv, lo, hi, inc);
                    Interlocked.Decrement(ref s_threadCount);
                    // The fixed block must outlive every pool worker that holds pv.
                    SpinWait.SpinUntil(() => s_threadCount <= 0);
                }
            }
        }

        /// <summary>
        /// Float version of the ascending worker, the same step by step as the short one;
        /// QuickSortAscMT calls it after checkNaNAsc with the range that check left.
        /// </summary>
        unsafe static void QuickSortAsc_ITMT_noNaN(float* vec, int lo, int hi, int inc)
        {
            // 50 deferred pairs; the same value also caps s_threadCount for queuing.
            int localSortStackSize = 100;
            s_quickSortStackPos = -1;
            while (true)
            {
                // Ranges shorter than the threshold in strides are finished by insertion sort.
                if (hi - lo < Settings.s_minimumQuicksortLength * inc)
                {
                    // if there are no swaps to be made, no recursion stack popped
                    //  or pushed: the while loop terminates
                    for (int i = lo + inc; i <= hi; i += inc)
                    {
                        // Equal floats stop the shift at tVecB <= t and keep their input order.
                        var t = vec[i];
                        int j = i - inc;
                        for (; j >= lo; j -= inc)
                        {
                            var tVecB = vec[j];
                            if (tVecB <= t)
                                break;
                            (vec + j)[inc] = tVecB;
                        }
                        (vec + j)[inc] = t;
                    }
                    // An empty stack after an insertion pass means this thread's share is done.
                    if (s_quickSortStackPos < 0) // stack empty? sorting finished
                        break;

                    // pop stack for next round of sorting
                    lo = s_quickSortStackMT[s_quickSortStackPos--];
                    hi = s_quickSortStackMT[s_quickSortStackPos--];
                    continue;
                }

                // Stride-aligned midpoint, e.g. lo 3, hi 13, inc 2 gives 10/2 = 5, 5/2 = 2, 2*2 =
                // 4, so mid is 7.
                var mid = lo + (hi - lo) / inc / 2 * inc;
                float vLo = vec[lo];
                var vMi = vec[mid];
                var vHi = vec[hi];
                // Frees lo + inc for the median by moving its value to the mid slot.
                vec[mid] = (vec + lo)[inc];

                // Example: vLo -0.5, vMi 2.5, vHi 1.0 takes the vMi > vHi branch, writing 2.5 to
                // hi and 1.0 to lo + inc, with -0.5 left at lo.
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
                else if (vMi > vHi)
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

                // The samples at lo and hi bound both scans, so neither pointer leaves the range.
                float* pi = vec + lo + inc;
                var pj = vec + hi;
                var pivot = *pi;
                do
                {
                    while (*(pi += inc) < pivot);
                    while (*(pj -= inc) > pivot);

                    // Crossed pointers end the pass; pj is where the pivot goes.
                    if (pj < pi) break;

                    var ti = *pi;
                    *pi = *pj;
                    *pj = ti;
                } while (true);
                (vec + lo)[inc] = *pj;
                *pj = pivot;

                // Offsets from vec, in the same units as lo and hi.
                var ii = (int)(pi - vec);
                var jj = (int)(pj - vec);

                // Larger side by stride count: right hi - ii + inc, left jj - lo.
                if (hi - ii + inc >= jj - lo)
                {
                    if (s_threadCount < localSortStackSize && (
                        jj - lo) / inc > Settings.s_minParallelElement2Count)
                    {
                        // Raised before queuing so the entry's wait cannot see zero while this
                        // part is pending.
                        Interlocked.Increment(ref s_threadCount);
                        ILQuickSortQueueItemData tt;
                        tt.lo = ii;
                        tt.hi = hi;
                        ThreadPool.QueueUserWorkItem(((object o) =>
                        {
                            ILQuickSortQueueItemData data = (ILQuickSortQueueItemData)o;
                            // The pool thread sorts ii..hi with this same worker.
                            QuickSortAsc_ITMT_noNaN(vec, data.lo, data.hi, inc);
                            Interlocked.Decrement(ref s_threadCount);
                        }), tt);
                    }
                    else
                    {
                        // Lazily created with 100 slots.
                        if (s_quickSortStackMT == null)
                            s_quickSortStackMT = new int[localSortStackSize];
                        // sort upper half later
                        s_quickSortStackMT[++s_quickSortStackPos] = hi;
                        s_quickSortStackMT[++s_quickSortStackPos] = ii;
                    }
                    // The loop goes on with the smaller left side.
                    hi = jj - inc;
                }
                else
                {
                    // Left side larger: the right side's count decides whether lo..jj-inc is
                    // queued.
                    if (s_threadCount < localSortStackSize && (
                        hi - ii + inc) / inc > Settings.s_minParallelElement2Count)
                    {
                        Interlocked.Increment(ref s_threadCount);
                        ILQuickSortQueueItemData pp;
                        pp.lo = lo;
                        pp.hi = jj - inc;
                        ThreadPool.QueueUserWorkItem(((object o) =>
                        {
                            ILQuickSortQueueItemData data = (ILQuickSortQueueItemData)o;
                            QuickSortAsc_ITMT_noNaN(vec, data.lo, data.hi, inc);
                            // Lowered only after the worker call has returned, including any
                            // splits it made on its own thread.
                            Interlocked.Decrement(ref s_threadCount);
                        }), pp);
                    }
                    else
                    {
                        // Deferred when the pool limit or the size threshold is not met.
                        if (s_quickSortStackMT == null)
                            s_quickSortStackMT = new int[localSortStackSize];
                        // sort lower half later
                        s_quickSortStackMT[++s_quickSortStackPos] = jj - inc;
                        s_quickSortStackMT[++s_quickSortStackPos] = lo;
                    }
                    // The loop goes on with the smaller right side from ii.
                    lo = ii;
                }
            }
        }
        #endregion
    }
}
