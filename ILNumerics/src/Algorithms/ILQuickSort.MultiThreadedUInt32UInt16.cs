using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Diagnostics;

namespace ILNumerics.Algorithms {
    internal partial class ILQuickSort {

        #region parallel quick sort

        /// <summary>
        /// Descending quicksort for uint values over the strided range lo..hi. Larger values move
        /// toward lo, and small ranges fall back to insertion sort.
        /// </summary>
        private unsafe static void QuickSortDesc_ITMT_noNaN(uint* vec, int lo, int hi, int inc)
        {
            s_quickSortStackPos = -1;

            while (true)
            {
                // step 1: do we need to sort or partition the vector? if yes, do it. 
                if (hi - lo < Settings.s_minimumQuicksortLength * inc)
                { // use insertion sort for small vectors
                    int ndx, j;
                    uint itmtmp, i;
                    ndx = lo + inc;
                    while (ndx <= hi)
                    {
                        i = *(vec + ndx);
                        j = ndx - inc;
                        while (j >= lo)
                        {
                            itmtmp = *(vec + j);
                            // Stopping on >= leaves equal values in their original order.
                            if (itmtmp >= i) break;
                            *(vec + j + inc) = itmtmp;
                            j = j - inc;
                        }
                        *(vec + j + inc) = i;
                        ndx += inc;
                    }
                    // done here, get next range from stack
                    if (s_quickSortStackPos < 0)
                        break;
                    lo = s_quickSortStackMT[s_quickSortStackPos--];
                    hi = s_quickSortStackMT[s_quickSortStackPos--];

                    // done
                }
                else
                { // use quicksort for longer vectors
                    // step 1.2: analyze lo, middle, hi and sort them to [lo], [middle], [hi] elements
                    int mid = lo + ((((hi - lo) / inc) >> 1) * inc);
                    uint ln = *(vec + lo), md = *(vec + mid), hn = *(vec + hi);
                    *(vec + mid) = *(vec + lo + inc);        // use middle element to be partition element. Move it to first
                    // The median of three goes to [lo+inc] as the pivot, the largest to [lo] and
                    // the smallest to [hi]. These act as guards for the two unbounded scans below.
                    if (ln < md)
                    {
                        if (ln < hn)
                        {
                            if (hn < md)
                            {
                                *(vec + hi) = ln; *(vec + lo) = md; *(vec + lo + inc) = hn;
                            }
                            else
                            {
                                *(vec + hi) = ln; *(vec + lo) = hn; *(vec + lo + inc) = md;
                            }
                        }
                        else
                        {
                            *(vec + lo) = md; *(vec + lo + inc) = ln;
                        }
                    }
                    else
                    {
                        if (md < hn)
                        {
                            *(vec + hi) = md;
                            if (hn < ln)
                            {
                                *(vec + lo + inc) = hn;
                            }
                            else
                            {
                                *(vec + lo + inc) = ln; *(vec + lo) = hn;
                            }
                        }
                        else
                        {
                            *(vec + lo + inc) = md;
                        }
                    }
                    // step 1.3: set up partition. The above 'median estimation' took care for 
                    // the elements [lo] and [lo+inc] and [hi]. 
                    int i = lo + inc, j = hi;
                    uint itmtmp, pelem = *(vec + lo + inc);
                    while (true)
                    {
                        i += inc;
                        // In descending order, elements >= pivot belong on the left. The scan
                        // therefore stops at the first element that is <= pivot.
                        if (*(vec + i) <= pelem)
                        {
                            do
                            {
                                j -= inc;
                            } while (*(vec + j) < pelem);
                            if (j < i) break;
                            // implizit check: since the paritition element is at [lo+1]
                            // we can not be out of lower bounds! 
                            itmtmp = *(vec + i);
                            *(vec + i) = *(vec + j); *(vec + j) = itmtmp;
                        }
                    }
                    *(vec + lo + inc) = *(vec + j); *(vec + j) = pelem;

                    // step 2: recursion into lower and upper ranges. Use larger range as thread, if worthy
                    // and push the larger parts of the array onto the stack for later work
                    if (hi - i + inc >= j - lo)
                    { // upper range is bigger --> 
                        if (s_threadCount < 100 && ((j - lo) / inc) > Settings.s_minParallelElement2Count)
                        {       // lower range is bing enough to do parallel process
                            Interlocked.Increment(ref s_threadCount);
                            var range = new ILQuickSortQueueItemData { lo = i, hi = hi };
                            ThreadPool.QueueUserWorkItem(o =>
                            {
                                var r = (ILQuickSortQueueItemData)o;
                                QuickSortDesc_ITMT_noNaN(vec, r.lo, r.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            }, range);
                        }
                        else
                        {              // lower range is as thread too small or insufficient number of threads available 
                            if (s_quickSortStackMT == null)
                            {
                                s_quickSortStackMT = new int[100];
                            }
                            // The larger upper range i..hi is saved as a (hi, lo) pair, so that
                            // it pops as lo, then hi.
                            s_quickSortStackMT[++s_quickSortStackPos] = hi;
                            s_quickSortStackMT[++s_quickSortStackPos] = i;
                        }
                        hi = j - inc;
                    }
                    else
                    { // lower range is bigger -->
                        if (s_threadCount < 100 && ((hi - i + inc) / inc) > Settings.s_minParallelElement2Count)
                        {       // upper range is big enough to do parallel process
                            Interlocked.Increment(ref s_threadCount);
                            var range = new ILQuickSortQueueItemData { lo = lo, hi = j - inc };
                            ThreadPool.QueueUserWorkItem(o =>
                            {
                                var r = (ILQuickSortQueueItemData)o;
                                QuickSortDesc_ITMT_noNaN(vec, r.lo, r.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            }, range);
                        }
                        else
                        { // upper range is as thread too small or insufficient number of threads available
                            if (s_quickSortStackMT == null)
                            {
                                s_quickSortStackMT = new int[100];
                            }
                            s_quickSortStackMT[++s_quickSortStackPos] = j - inc;
                            s_quickSortStackMT[++s_quickSortStackPos] = lo;
                        }
                        lo = i;
                    }
                    // jump up to step 1 to use same algorithm to concur lower range in same thread 
                }
            }
        }

        /// <summary>
        /// Ascending uint quicksort that carries a double index array along. Every move of vec[k]
        /// is matched by the same move of vecIdx[k].
        /// </summary>
        private unsafe static void QuickSortAscIDX_ITMT_noNaN(uint* vec, double* vecIdx, int lo, int hi, int inc)
        {
            s_quickSortStackPos = -1;

            while (true)
            {
                // step 1: do we need to sort or partition the vector? if yes, do it. 
                if (hi - lo < Settings.s_minimumQuicksortLength * inc)
                { // use insertion sort for small vectors
                    int ndx, j;
                    uint itmtmp, i;
                    double itmtmpidx, iidx;
                    ndx = lo + inc;
                    while (ndx <= hi)
                    {
                        i = *(vec + ndx); iidx = *(vecIdx + ndx);
                        j = ndx - inc;
                        while (j >= lo)
                        {
                            itmtmp = *(vec + j);
                            // Equal values stop the shift, so their index entries keep their
                            // original relative order.
                            if (itmtmp <= i) break;
                            *(vec + j + inc) = itmtmp; *(vecIdx + j + inc) = *(vecIdx + j);
                            j = j - inc;
                        }
                        *(vec + j + inc) = i; *(vecIdx + j + inc) = iidx;
                        ndx += inc;
                    }
                    // done here, get next range from stack
                    if (s_quickSortStackPos < 0)
                        break;
                    lo = s_quickSortStackMT[s_quickSortStackPos--];
                    hi = s_quickSortStackMT[s_quickSortStackPos--];

                    // done
                }
                else
                { // use quicksort for longer vectors
                    // step 1.2: analyze lo, middle, hi and sort them to [lo], [middle], [hi] elements
                    int mid = lo + ((((hi - lo) / inc) >> 1) * inc);
                    uint ln = *(vec + lo), md = *(vec + mid), hn = *(vec + hi);
                    double lnidx = *(vecIdx + lo), mdidx = *(vecIdx + mid), hnidx = *(vecIdx + hi);
                    *(vec + mid) = *(vec + lo + inc); *(vecIdx + mid) = *(vecIdx + lo + inc);        // use middle element to be partition element. Move it to first
                    // Median of three with the index values moved alongside. The smallest goes to
                    // [lo], the median to [lo+inc], the largest to [hi].
                    if (ln > md)
                    {
                        if (ln > hn)
                        {
                            if (hn > md)
                            {
                                *(vec + hi) = ln; *(vec + lo) = md; *(vec + lo + inc) = hn;
                                *(vecIdx + hi) = lnidx; *(vecIdx + lo) = mdidx; *(vecIdx + lo + inc) = hnidx;
                            }
                            else
                            {
                                *(vec + hi) = ln; *(vec + lo) = hn; *(vec + lo + inc) = md;
                                *(vecIdx + hi) = lnidx; *(vecIdx + lo) = hnidx; *(vecIdx + lo + inc) = mdidx;
                            }
                        }
                        else
                        {
                            *(vec + lo) = md; *(vec + lo + inc) = ln;
                            *(vecIdx + lo) = mdidx; *(vecIdx + lo + inc) = lnidx;
                        }
                    }
                    else
                    {
                        if (md > hn)
                        {
                            *(vec + hi) = md; *(vecIdx + hi) = mdidx;
                            if (hn > ln)
                            {
                                *(vec + lo + inc) = hn; *(vecIdx + lo + inc) = hnidx;
                            }
                            else
                            {
                                *(vec + lo + inc) = ln; *(vec + lo) = hn;
                                *(vecIdx + lo + inc) = lnidx; *(vecIdx + lo) = hnidx;
                            }
                        }
                        else
                        {
                            *(vec + lo + inc) = md; *(vecIdx + lo + inc) = mdidx;
                        }
                    }
                    // step 1.3: set up partition. The above 'median estimation' took care for 
                    // the elements [lo] and [lo+inc] and [hi]. 
                    int i = lo + inc, j = hi;
                    uint itmtmp, pelem = *(vec + lo + inc);
                    // The pivot's index is held together with its value and is written to slot j
                    // along with it.
                    double pelemidx = *(vecIdx + lo + inc), itmtmpidx;
                    while (true)
                    {
                        i += inc;
                        if (*(vec + i) >= pelem)
                        {
                            do
                            {
                                j -= inc;
                            } while (*(vec + j) > pelem);
                            if (j < i) break;
                            // implizit check: since the paritition element is at [lo+1]
                            // we can not be out of lower bounds! 
                            itmtmp = *(vec + i);
                            itmtmpidx = *(vecIdx + i);
                            *(vec + i) = *(vec + j); *(vec + j) = itmtmp;
                            *(vecIdx + i) = *(vecIdx + j); *(vecIdx + j) = itmtmpidx;
                        }
                    }
                    *(vec + lo + inc) = *(vec + j); *(vec + j) = pelem;
                    *(vecIdx + lo + inc) = *(vecIdx + j); *(vecIdx + j) = pelemidx;

                    // step 2: recursion into lower and upper ranges. Use larger range as thread, if worthy
                    // and push the larger parts of the array onto the stack for later work
                    if (hi - i + inc >= j - lo)
                    { // upper range is bigger --> 
                        if (s_threadCount < 100 && ((j - lo) / inc) > Settings.s_minParallelElement2Count)
                        {       // lower range is bing enough to do parallel process
                            Interlocked.Increment(ref s_threadCount);
                            var range = new ILQuickSortQueueItemData { lo = i, hi = hi };
                            ThreadPool.QueueUserWorkItem(o =>
                            {
                                var r = (ILQuickSortQueueItemData)o;
                                QuickSortAscIDX_ITMT_noNaN(vec, vecIdx, r.lo, r.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            }, range);
                        }
                        else
                        {              // lower range is as thread too small or insufficient number of threads available 
                            if (s_quickSortStackMT == null)
                            {
                                s_quickSortStackMT = new int[100];
                            }
                            s_quickSortStackMT[++s_quickSortStackPos] = hi;
                            s_quickSortStackMT[++s_quickSortStackPos] = i;
                        }
                        hi = j - inc;
                    }
                    else
                    { // lower range is bigger -->
                        if (s_threadCount < 100 && ((hi - i + inc) / inc) > Settings.s_minParallelElement2Count)
                        {       // upper range is big enough to do parallel process
                            Interlocked.Increment(ref s_threadCount);
                            var range = new ILQuickSortQueueItemData { lo = lo, hi = j - inc };
                            ThreadPool.QueueUserWorkItem(o =>
                            {
                                var r = (ILQuickSortQueueItemData)o;
                                QuickSortAscIDX_ITMT_noNaN(vec, vecIdx, r.lo, r.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            }, range);
                        }
                        else
                        {
                            if (s_quickSortStackMT == null)
                            {
                                s_quickSortStackMT = new int[100];
                            }
                            s_quickSortStackMT[++s_quickSortStackPos] = j - inc;
                            s_quickSortStackMT[++s_quickSortStackPos] = lo;
                        }
                        lo = i;
                    }
                    // jump up to step 1 to use same algorithm to concur lower range in same thread 
                }
            }
        }

        /// <summary>
        /// Descending uint quicksort with a companion double index array moved in lockstep.
        /// </summary>
        private unsafe static void QuickSortDescIDX_ITMT_noNaN(uint* vec, double* vecIdx, int lo, int hi, int inc)
        {
            s_quickSortStackPos = -1;

            while (true)
            {

                // step 1: do we need to sort or partition the vector? if yes, do it. 
                if (hi - lo < Settings.s_minimumQuicksortLength * inc)
                { // use insertion sort for small vectors
                    int ndx, j;
                    uint itmtmp, i;
                    double itmtmpidx, iidx;
                    ndx = lo + inc;
                    while (ndx <= hi)
                    {
                        i = *(vec + ndx); iidx = *(vecIdx + ndx);
                        j = ndx - inc;
                        while (j >= lo)
                        {
                            itmtmp = *(vec + j);
                            // Stopping on >= keeps equal values, and their indices, in their
                            // original order.
                            if (itmtmp >= i) break;
                            *(vec + j + inc) = itmtmp; *(vecIdx + j + inc) = *(vecIdx + j);
                            j = j - inc;
                        }
                        *(vec + j + inc) = i; *(vecIdx + j + inc) = iidx;
                        ndx += inc;
                    }
                    // done here, get next range from stack
                    if (s_quickSortStackPos < 0)
                        break;
                    lo = s_quickSortStackMT[s_quickSortStackPos--];
                    hi = s_quickSortStackMT[s_quickSortStackPos--];

                    // done
                }
                else
                { // use quicksort for longer vectors
                    // step 1.2: analyze lo, middle, hi and sort them to [lo], [middle], [hi] elements
                    int mid = lo + ((((hi - lo) / inc) >> 1) * inc);
                    uint ln = *(vec + lo), md = *(vec + mid), hn = *(vec + hi);
                    double lnidx = *(vecIdx + lo), mdidx = *(vecIdx + mid), hnidx = *(vecIdx + hi);
                    *(vec + mid) = *(vec + lo + inc); *(vecIdx + mid) = *(vecIdx + lo + inc);        // use middle element to be partition element. Move it to first
                    // The largest value and its index go to [lo], the median to [lo+inc], and the
                    // smallest to [hi].
                    if (ln < md)
                    {
                        if (ln < hn)
                        {
                            if (hn < md)
                            {
                                *(vec + hi) = ln; *(vec + lo) = md; *(vec + lo + inc) = hn;
                                *(vecIdx + hi) = lnidx; *(vecIdx + lo) = mdidx; *(vecIdx + lo + inc) = hnidx;
                            }
                            else
                            {
                                *(vec + hi) = ln; *(vec + lo) = hn; *(vec + lo + inc) = md;
                                *(vecIdx + hi) = lnidx; *(vecIdx + lo) = hnidx; *(vecIdx + lo + inc) = mdidx;
                            }
                        }
                        else
                        {
                            *(vec + lo) = md; *(vec + lo + inc) = ln;
                            *(vecIdx + lo) = mdidx; *(vecIdx + lo + inc) = lnidx;
                        }
                    }
                    else
                    {
                        if (md < hn)
                        {
                            *(vec + hi) = md; *(vecIdx + hi) = mdidx;
                            if (hn < ln)
                            {
                                *(vec + lo + inc) = hn; *(vecIdx + lo + inc) = hnidx;
                            }
                            else
                            {
                                *(vec + lo + inc) = ln; *(vec + lo) = hn;
                                *(vecIdx + lo + inc) = lnidx; *(vecIdx + lo) = hnidx;
                            }
                        }
                        else
                        {
                            *(vec + lo + inc) = md; *(vecIdx + lo + inc) = mdidx;
                        }
                    }
                    // step 1.3: set up partition. The above 'median estimation' took care for 
                    // the elements [lo] and [lo+inc] and [hi]. 
                    int i = lo + inc, j = hi;
                    uint itmtmp, pelem = *(vec + lo + inc);
                    double pelemidx = *(vecIdx + lo + inc), itmtmpidx;
                    while (true)
                    {
                        i += inc;
                        if (*(vec + i) <= pelem)
                        {
                            do
                            {
                                j -= inc;
                            } while (*(vec + j) < pelem);
                            if (j < i) break;
                            // implizit check: since the paritition element is at [lo+1]
                            // we can not be out of lower bounds! 
                            itmtmp = *(vec + i);
                            itmtmpidx = *(vecIdx + i);
                            *(vec + i) = *(vec + j); *(vec + j) = itmtmp;
                            *(vecIdx + i) = *(vecIdx + j); *(vecIdx + j) = itmtmpidx;
                        }
                    }
                    *(vec + lo + inc) = *(vec + j); *(vec + j) = pelem;
                    *(vecIdx + lo + inc) = *(vecIdx + j); *(vecIdx + j) = pelemidx;

                    // step 2: recursion into lower and upper ranges. Use larger range as thread, if worthy
                    // and push the larger parts of the array onto the stack for later work
                    if (hi - i + inc >= j - lo)
                    { // upper range is bigger --> 
                        if (s_threadCount < 100 && ((j - lo) / inc) > Settings.s_minParallelElement2Count)
                        {       // lower range is bing enough to do parallel process
                            Interlocked.Increment(ref s_threadCount);
                            var range = new ILQuickSortQueueItemData { lo = i, hi = hi };
                            ThreadPool.QueueUserWorkItem(o =>
                            {
                                var r = (ILQuickSortQueueItemData)o;
                                QuickSortDescIDX_ITMT_noNaN(vec, vecIdx, r.lo, r.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            }, range);
                        }
                        else
                        {              // lower range is as thread too small or insufficient number of threads available 
                            if (s_quickSortStackMT == null)
                            {
                                s_quickSortStackMT = new int[100];
                            }
                            s_quickSortStackMT[++s_quickSortStackPos] = hi;
                            s_quickSortStackMT[++s_quickSortStackPos] = i;
                        }
                        hi = j - inc;
                    }
                    else
                    { // lower range is bigger -->
                        if (s_threadCount < 100 && ((hi - i + inc) / inc) > Settings.s_minParallelElement2Count)
                        {       // upper range is big enough to do parallel process
                            Interlocked.Increment(ref s_threadCount);
                            var range = new ILQuickSortQueueItemData { lo = lo, hi = j - inc };
                            ThreadPool.QueueUserWorkItem(o =>
                            {
                                var r = (ILQuickSortQueueItemData)o;
                                QuickSortDescIDX_ITMT_noNaN(vec, vecIdx, r.lo, r.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            }, range);
                        }
                        else
                        { // upper range is as thread too small or insufficient number of threads available
                            if (s_quickSortStackMT == null)
                            {
                                s_quickSortStackMT = new int[100];
                            }
                            s_quickSortStackMT[++s_quickSortStackPos] = j - inc;
                            s_quickSortStackMT[++s_quickSortStackPos] = lo;
                        }
                        lo = i;
                    }
                    // jump up to step 1 to use same algorithm to concur lower range in same thread 
                }
            }
        }

        #endregion

        /// <summary>
        /// Sorts the strided range lo..hi of vecP ascending in place, stepping by inc; hi must be a
        /// valid index and lo &lt;= hi. Sub-ranges may be sorted on thread-pool workers, and the
        /// method returns only after all of them are done.
        /// </summary>
        public unsafe static void QuickSortAscMT(ushort[] vecP, int lo, int hi, int inc)
        {
            Debug.Assert(vecP != null && vecP.Length > hi);
            Debug.Assert(lo <= hi);
            Debug.Assert(lo >= 0);

            // An array of fewer than two elements is already in order. This also keeps the
            // partition step from reading [lo+inc] past a one-element array.
            if (vecP.Length < 2) return;

            fixed (ushort* vec = vecP)
            {
                // The calling thread counts as one running sorter. Workers add one before they are
                // queued and take it off when they finish, so the count reaches zero only when
                // every range is sorted.
                s_threadCount = 1;
                QuickSortAsc_ITMT_noNaN(vec, lo, hi, inc);
                // This removes the caller's own share. The spin then waits for queued workers still
                // writing into the array before the sorted result is handed back.
                Interlocked.Decrement(ref s_threadCount);
                SpinWait.SpinUntil(() => { return s_threadCount <= 0; });
            }
        }

        public unsafe static void QuickSortDescMT(ushort[] vecP, int lo, int hi, int inc)
        {
            Debug.Assert(vecP != null && vecP.Length > hi);
            Debug.Assert(lo <= hi);
            Debug.Assert(lo >= 0);

            // An array of fewer than two elements is already in order.
            if (vecP.Length < 2) return;

            fixed (ushort* vec = vecP)
            {
                // The calling thread counts as one running sorter until the decrement at the end of the
                // fixed block.
                s_threadCount = 1;
                QuickSortDesc_ITMT_noNaN(vec, lo, hi, inc);
                // This waits for all queued workers, which still write through the pinned pointer,
                // before returning.
                Interlocked.Decrement(ref s_threadCount);
                SpinWait.SpinUntil(() => { return s_threadCount <= 0; });
            }
        }

        /// <summary>
        /// Ascending QuickSort for prepared ushort values with index vector
        /// </summary>
        public unsafe static void QuickSortAscIDXMT(ushort[] vecP, double[] idxP, int lo, int hi, int inc)
        {
            Debug.Assert(vecP != null && vecP.Length > hi);
            Debug.Assert(idxP != null && idxP.Length > hi);
            Debug.Assert(lo <= hi);
            Debug.Assert(lo >= 0);

            // An array of fewer than two elements is already in order, and the index array is left
            // untouched.
            if (vecP.Length < 2) return;

            // The rented buffer is not kept; the sort below uses the static stack
            // s_quickSortStackMT.
            ILMemoryPool.Pool.New<int>(Settings.s_maxSafeQuicksortRecursionDepth * 2); // reserve buffer for possible threading
            // Both arrays are pinned so the raw pointers stay valid while the sort writes through
            // them.
            fixed (double* vecIdx = idxP) { fixed (ushort* vec = vecP) {
                s_threadCount = 1;
                // The index array is reordered in lockstep with the values, so idxP[k] always
                // stays paired with the value now at vecP[k].
                QuickSortAscIDX_ITMT_noNaN(vec, vecIdx, lo, hi, inc);
                Interlocked.Decrement(ref s_threadCount);
                SpinWait.SpinUntil(() => { return s_threadCount <= 0; });
                } 
            } 
            
        }

        /// <summary>
        /// Descending QuickSort for prepared ushort values with index vector
        /// </summary>
        public unsafe static void QuickSortDescIDXMT(ushort[] vecP, double[] idxP, int lo, int hi, int inc)
        {
            Debug.Assert(vecP != null && vecP.Length > hi);
            Debug.Assert(idxP != null && idxP.Length > hi);
            Debug.Assert(lo <= hi);
            Debug.Assert(lo >= 0);

            if (vecP.Length < 2) return;

            ILMemoryPool.Pool.New<int>(Settings.s_maxSafeQuicksortRecursionDepth * 2); // reserve buffer for possible threading
            fixed (double* vecIdx = idxP)
            {
                fixed (ushort* vec = vecP)
                {
                    // Here the caller's share is added to whatever count is already set, instead
                    // of resetting the count to one as the other entry points do.
                    Interlocked.Increment(ref s_threadCount);
                    QuickSortDescIDX_ITMT_noNaN(vec, vecIdx, lo, hi, inc);
                    // This removes the caller's share, then waits until every worker started for this sort
                    // has finished.
                    Interlocked.Decrement(ref s_threadCount);
                    SpinWait.SpinUntil(() => { return s_threadCount <= 0; });
                }
            }
        }


#region non-recursive versions of quick sort: 

        /// <summary>
        /// Non-recursive ascending quicksort over vec[lo], vec[lo+inc], ..., vec[hi]. It keeps
        /// working on one sub-range in this loop and leaves the other to a worker or to the
        /// explicit stack, so call depth never grows with the input size.
        /// </summary>
        private unsafe static void QuickSortAsc_ITMT_noNaN(ushort* vec, int lo, int hi, int inc)
        {
            // An empty stack is marked by -1. Popping stops when the position drops below zero, so
            // the insertion-sort branch ends the method only after every pushed range has been
            // sorted.
            s_quickSortStackPos = -1;

            while (true)
            {
                // step 1: do we need to sort or partition the vector? if yes, do it. 
                if (hi - lo < Settings.s_minimumQuicksortLength * inc)
                { // use insertion sort for small vectors
                    int ndx, j;
                    ushort itmtmp, i;
                    ndx = lo + inc;
                    // This is a strided insertion sort. Each element is shifted left past larger
                    // neighbours only, so equal values keep their relative order.
                    while (ndx <= hi)
                    {
                        i = *(vec + ndx);
                        j = ndx - inc;
                        while (j >= lo)
                        {
                            itmtmp = *(vec + j);
                            // Stopping on <= means equal values are not moved past each other.
                            if (itmtmp <= i) break;
                            *(vec + j + inc) = itmtmp;
                            j = j - inc;
                        }
                        *(vec + j + inc) = i;
                        ndx += inc;
                    }
                                     // done here, get next range from stack
                    if (s_quickSortStackPos < 0)
                        break;
                    // A finished small range pulls the next pending range from the stack. lo is
                    // popped first because it was pushed last.
                    lo = s_quickSortStackMT[s_quickSortStackPos--];
                    hi = s_quickSortStackMT[s_quickSortStackPos--];

                                     // done
                }
                else
                { // use quicksort for longer vectors
                                     // step 1.2: analyze lo, middle, hi and sort them to [lo], [middle], [hi] elements
                    int mid = lo + ((((hi - lo) / inc) >> 1) * inc);
                    ushort ln = *(vec + lo), md = *(vec + mid), hn = *(vec + hi);
                    *(vec + mid) = *(vec + lo + inc);        // use middle element to be partition element. Move it to first
                    // This is a median-of-three step for ascending order. The smallest of ln, md
                    // and hn ends at [lo], the median at [lo+inc] as the pivot, and the largest at
                    // [hi]. [hi] >= pivot stops the upward scan without a bound check, and the
                    // pivot at [lo+inc] stops the downward scan.
                    if (ln > md)
                    {
                        if (ln > hn)
                        {
                            if (hn > md)
                            {
                                *(vec + hi) = ln; *(vec + lo) = md; *(vec + lo + inc) = hn;
                            }
                            else
                            {
                                *(vec + hi) = ln; *(vec + lo) = hn; *(vec + lo + inc) = md;
                            }
                        }
                        else
                        {
                            *(vec + lo) = md; *(vec + lo + inc) = ln;
                        }
                    }
                    else
                    {
                        if (md > hn)
                        {
                            *(vec + hi) = md;
                            if (hn > ln)
                            {
                                *(vec + lo + inc) = hn;
                            }
                            else
                            {
                                *(vec + lo + inc) = ln; *(vec + lo) = hn;
                            }
                        }
                        else
                        {
                            *(vec + lo + inc) = md;
                        }
                    }
                                     // step 1.3: set up partition. The above 'median estimation' took care for 
                                     // the elements [lo] and [lo+inc] and [hi]. 
                    int i = lo + inc, j = hi;
                    // The pivot stays parked at [lo+inc] during the scan and is swapped into its
                    // final slot j only after the loop.
                    ushort itmtmp, pelem = *(vec + lo + inc);
                    while (true)
                    {
                        // The i scan has no upper bound check. It relies on [hi] holding a value
                        // at least as large as the pivot.
                        i += inc;
                        if (*(vec + i) >= pelem)
                        {
                            do
                            {
                                // The j scan stops at [lo+inc] at the latest, because that slot
                                // holds the pivot itself and the loop continues only while values
                                // are greater.
                                j -= inc;
                            } while (*(vec + j) > pelem);
                            // When the scans cross, every element before j is <= pivot and every
                            // element from i on is >= pivot.
                            if (j < i) break;
                                // implizit check: since the paritition element is at [lo+1]
                                // we can not be out of lower bounds! 
                            itmtmp = *(vec + i);
                            *(vec + i) = *(vec + j); *(vec + j) = itmtmp;
                        }
                    }
                    *(vec + lo + inc) = *(vec + j); *(vec + j) = pelem;

                                     // step 2: recursion into lower and upper ranges. Use larger range as thread, if worthy
                                     // and push the larger parts of the array onto the stack for later work
                    if (hi - i + inc >= j - lo)
                    { // upper range is bigger --> 
                        // Workers are capped at 100 running counts. The size test divides by inc
                        // to count elements, not index steps.
                        if (s_threadCount < 100 && ((j - lo) / inc) > Settings.s_minParallelElement2Count)
                        {                // lower range is bing enough to do parallel process
                            // The count is raised before queueing, so a waiting caller can never
                            // see zero while this work item is still pending.
                            Interlocked.Increment(ref s_threadCount
);
                            // The worker receives the upper range i..hi, while this thread
                            // continues on lo..j-inc.
                            var range = new ILQuickSortQueueItemData { lo = i, hi = hi };
                            ThreadPool.QueueUserWorkItem(o =>
                            {
                                var r = (ILQuickSortQueueItemData)o;
                                QuickSortAsc_ITMT_noNaN(vec, r.lo, r.hi, inc);
                                Interlocked.Decrement(ref
s_threadCount);
                            }, range);

                        }
                        else
                        {                                 // lower range is as thread too small or insufficient number of threads available 
                            // The stack is allocated once with room for 50 ranges, two ints each.
                            if (s_quickSortStackMT == null)
                            {
                                s_quickSortStackMT = new int[100];
                            }
                            // hi is pushed before i so that the pops in the insertion-sort branch
                            // read lo first and then hi.
                            s_quickSortStackMT[++s_quickSortStackPos] = hi;
                            s_quickSortStackMT[++s_quickSortStackPos] = i;
                        }
                        // The lower range lo..j-inc becomes the next range to handle in this loop.
                        hi = j - inc;
                    }
                    else
                    { // lower range is bigger -->
                        // The worker, or the stack, gets the lower range lo..j-inc, and this
                        // thread continues on i..hi.
                        if (s_threadCount < 100 && ((hi - i + inc) / inc) > Settings.s_minParallelElement2Count)
                        {                // upper range is big enough to do parallel process
                            Interlocked.Increment(ref
s_threadCount);
                            var range = new ILQuickSortQueueItemData { lo = lo, hi = j - inc };
                            ThreadPool.QueueUserWorkItem(o =>
                            {
                                var r = (ILQuickSortQueueItemData)o;
                                QuickSortAsc_ITMT_noNaN(vec, r.lo, r.hi, inc);
                                Interlocked.Decrement(ref
s_threadCount);
                            }, range);
                        }
                        else
                        {  // upper range is as thread too small or insufficient number of threads available
                            if (s_quickSortStackMT == null)
                            {
                                s_quickSortStackMT = new int[100];
                            }
                            // The upper bound j-inc is pushed first so that lo comes off the stack
                            // first.
                            s_quickSortStackMT[++s_quickSortStackPos] = j - inc;
                            s_quickSortStackMT[++s_quickSortStackPos] = lo;
                        }
                        // The upper range i..hi becomes the next range to handle in this loop.
                        lo = i;
                    }
                                    // jump up to step 1 to use same algorithm to concur lower range in same thread 
                }
            }
        }

        /// <summary>
        /// Descending version of the ushort sort. It has the same structure, with every comparison
        /// reversed, so larger values end nearer lo.
        /// </summary>
        private unsafe static void QuickSortDesc_ITMT_noNaN(ushort* vec, int lo, int hi, int inc)
        {
            s_quickSortStackPos = -1;

            while (true)
            {
                // step 1: do we need to sort or partition the vector? if yes, do it. 
                if (hi - lo < Settings.s_minimumQuicksortLength * inc)
                { // use insertion sort for small vectors
                    int ndx, j;
                    ushort itmtmp, i;
                    ndx = lo + inc;
                    while (ndx <= hi)
                    {
                        i = *(vec + ndx);
                        j = ndx - inc;
                        while (j >= lo)
                        {
                            itmtmp = *(vec + j);
                            // Stopping on >= keeps equal values in their original order while
                            // larger ones move toward lo.
                            if (itmtmp >= i) break;
                            *(vec + j + inc) = itmtmp;
                            j = j - inc;
                        }
                        *(vec + j + inc) = i;
                        ndx += inc;
                    }
                    // done here, get next range from stack
                    if (s_quickSortStackPos < 0)
                        break;
                    lo = s_quickSortStackMT[s_quickSortStackPos--];
                    hi = s_quickSortStackMT[s_quickSortStackPos--];
                }
                else
                { // use quicksort for longer vectors
                    // step 1.2: estimate the median of [lo], middle and [hi], keeping the largest at [lo]
                    // and the smallest at [hi]
                    int mid = lo + ((((hi - lo) / inc) >> 1) * inc);
                    ushort ln = *(vec + lo), md = *(vec + mid), hn = *(vec + hi);
                    *(vec + mid) = *(vec + lo + inc);
                    // After these branches the largest of the three values is at [lo], the median
                    // at [lo+inc] and the smallest at [hi]. In this order [hi] <= pivot stops the
                    // upward scan.
                    if (ln < md)
                    {
                        if (ln < hn)
                        {
                            if (hn < md)
                            {
                                *(vec + hi) = ln; *(vec + lo) = md; *(vec + lo + inc) = hn;
                            }
                            else
                            {
                                *(vec + hi) = ln; *(vec + lo) = hn; *(vec + lo + inc) = md;
                            }
                        }
                        else
                        {
                            *(vec + lo) = md; *(vec + lo + inc) = ln;
                        }
                    }
                    else
                    {
                        if (md < hn)
                        {
                            *(vec + hi) = md;
                            if (hn < ln)
                            {
                                *(vec + lo + inc) = hn;
                            }
                            else
                            {
                                *(vec + lo + inc) = ln; *(vec + lo) = hn;
                            }
                        }
                        else
                        {
                            *(vec + lo + inc) = md;
                        }
                    }
                    // step 1.3: partition around the element at [lo+inc]
                    int i = lo + inc, j = hi;
                    ushort itmtmp, pelem = *(vec + lo + inc);
                    while (true)
                    {
                        // The i scan has no upper bound check. It stops at [hi] at the latest,
                        // which holds a value no larger than the pivot.
                        i += inc;
                        if (*(vec + i) <= pelem)
                        {
                            do
                            {
                                // The j scan stops at the latest at the pivot slot [lo+inc],
                                // because it continues only while values are smaller than the
                                // pivot.
                                j -= inc;
                            } while (*(vec + j) < pelem);
                            if (j < i) break;
                            itmtmp = *(vec + i);
                            *(vec + i) = *(vec + j); *(vec + j) = itmtmp;
                        }
                    }
                    *(vec + lo + inc) = *(vec + j); *(vec + j) = pelem;

                    // step 2: hand the larger range to a worker thread, if worthy, or push it onto the stack
                    if (hi - i + inc >= j - lo)
                    { // upper range is bigger --> 
                        if (s_threadCount < 100 && ((j - lo) / inc) > Settings.s_minParallelElement2Count)
                        {
                            Interlocked.Increment(ref s_threadCount);
                            var range = new ILQuickSortQueueItemData { lo = i, hi = hi };
                            ThreadPool.QueueUserWorkItem(o =>
                            {
                                var r = (ILQuickSortQueueItemData)o;
                                QuickSortDesc_ITMT_noNaN(vec, r.lo, r.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            }, range);
                        }
                        else
                        {
                            if (s_quickSortStackMT == null)
                            {
                                s_quickSortStackMT = new int[100];
                            }
                            s_quickSortStackMT[++s_quickSortStackPos] = hi;
                            s_quickSortStackMT[++s_quickSortStackPos] = i;
                        }
                        hi = j - inc;
                    }
                    else
                    { // lower range is bigger -->
                        if (s_threadCount < 100 && ((hi - i + inc) / inc) > Settings.s_minParallelElement2Count)
                        {
                            Interlocked.Increment(ref s_threadCount);
                            var range = new ILQuickSortQueueItemData { lo = lo, hi = j - inc };
                            ThreadPool.QueueUserWorkItem(o =>
                            {
                                var r = (ILQuickSortQueueItemData)o;
                                QuickSortDesc_ITMT_noNaN(vec, r.lo, r.hi, inc);
                                Interlocked.Decrement(ref s_threadCount);
                            }, range);
                        }
                        else
                        {
                            if (s_quickSortStackMT == null)
                            {
                                s_quickSortStackMT = new int[100];
                            }
                            s_quickSortStackMT[++s_quickSortStackPos] = j - inc;
                            s_quickSortStackMT[++s_quickSortStackPos] = lo;
                        }
                        lo = i;
                    }
                }
            }
        }

#endregion

    }
}
