/*
 * Sorts a strided slice of a long array in place, ascending or descending, optionally carrying a
 * double array whose entries are moved in lockstep so that each stays paired with its key. Each
 * public entry method pins the arrays and sets or raises s_threadCount. It runs a private worker
 * on the calling thread, then decrements the counter and spins until it reaches zero, so the pins
 * outlast every thread-pool worker. Each worker loops: short ranges get a strided insertion sort,
 * and longer ones get a median-of-three partition. After a partition the larger side goes to the
 * thread pool or onto s_quickSortStackMT, and the loop keeps the smaller side. A range is handed
 * to the pool only while the counter is below 100 and both sides exceed
 * Settings.s_minParallelElement2Count elements, and the ushort overloads repeat the indexed
 * algorithm for 16-bit keys.
 */
using ILNumerics;

using System.Threading;


namespace ILNumerics.Algorithms {
    partial class ILQuickSort {

        /// <summary>
        /// Asc-Quicksort with restriction to: a) non-NaNs, b) multi-threaded, c) double/long data
        /// </summary>
        /// <remarks>Implementation of the in-place sorting using the Hoare/Lomuto hybrid partitioning scheme, 
        ///  1. with foreach-swapping settings (no exchange of pointers), 
        ///  2. with median-median pivot selection, 
        ///  3. with recursion-stack for the right Partition 
        ///  </remarks>
        public static unsafe void QuickSortAscMT(long[] vecP, int lo, int hi, int inc) {

            // These checks run only in debug builds, so in release builds the caller alone must
            // ensure that hi is a valid index and that lo lies in 0..hi.
            System.Diagnostics.Debug.Assert(vecP != null && vecP.Length > hi);
            System.Diagnostics.Debug.Assert(lo <= hi);
            System.Diagnostics.Debug.Assert(lo >= 0);

            // The shortcut tests the whole array length, not the range lo..hi, so a one-element
            // range inside a longer array still reaches the worker.
            if (vecP.Length < 2)
                return;

            // The array stays pinned for the whole block, including the spin-wait, so the raw
            // pointer captured by pool workers stays valid until the last of them has finished.
            fixed (long* vec = vecP) {
                // The counter starts at 1 for the calling thread. Every handoff adds one before
                // queueing, and the queued work removes one after it returns.
                s_threadCount = 1;
                // Sorts on the calling thread and returns once this thread's own ranges are done,
                // while work it queued may still be running.
                QuickSortAsc_ITMT_noNaN(vec, lo, hi, inc);
                // Removes the calling thread's share, so the counter can reach zero only after
                // every queued worker has also decremented.
                System.Threading.Interlocked.Decrement(ref s_threadCount);
                // Blocks until all pool work has returned. Leaving earlier would unpin the array
                // while workers still write through the pointer, and would hand back a partly
                // sorted range.
                SpinWait.SpinUntil(() => { return s_threadCount <= 0; });
            }
        }
        /// <summary>
        /// Desc-Quicksort with restriction to: a) non-NaNs, b) multi-threaded, c) double/long data
        /// </summary>
        /// <remarks>Implementation of the in-place sorting using the Hoare/Lomuto hybrid partitioning scheme, 
        ///  1. with foreach-swapping settings (no exchange of pointers), 
        ///  2. with median-median pivot selection, 
        ///  3. with recursion-stack for the right Partition, 
        ///  4. multi-threaded,
        ///  </remarks>
        public static unsafe void QuickSortDescMT(long[] vecP, int lo, int hi, int inc) {

            // Same preconditions as the ascending entry, checked only in debug builds.
            System.Diagnostics.Debug.Assert(vecP != null && vecP.Length > hi);
            System.Diagnostics.Debug.Assert(lo <= hi);
            System.Diagnostics.Debug.Assert(lo >= 0);

            // As in the ascending entry, only the full array length is tested here.
            if (vecP.Length < 2)
                return;

            // Pinning again spans the spin-wait, so the pointer used by pool workers stays valid
            // for their whole run.
            fixed (long* vec = vecP) {
                // One count stands for the calling thread, and queued workers add and remove their
                // own.
                s_threadCount = 1;
                // Runs the descending pass on the calling thread, where the largest values end up
                // at the lowest offsets of the slice.
                QuickSortDesc_ITMT_noNaN(vec, lo, hi, inc);
                System.Threading.Interlocked.Decrement(ref s_threadCount);
                // Waits until every worker spawned during this sort has returned and decremented
                // the counter.
                SpinWait.SpinUntil(() => { return s_threadCount <= 0; });
            }
        }


        /// <summary>
        /// Asc-Quicksort with restriction to: a) non-NaNs, b) multi-threaded, c) double/long data
        /// </summary>
        /// <remarks>Implementation of the in-place sorting using the Hoare/Lomuto hybrid partitioning scheme, 
        ///  1. with foreach-swapping settings (no exchange of pointers), 
        ///  2. with median-median pivot selection, 
        ///  3. with recursion-stack for the right Partition, 
        ///  4. multi-threaded,
        ///  5. data-idx-swapping, simultaneously,
        ///  </remarks>
        public static unsafe void QuickSortAscIDXMT(long[] vecP, double[] idxP, int lo, int hi, int inc) {

            // Debug-only checks, as in the value-only entry methods.
            System.Diagnostics.Debug.Assert(vecP != null && vecP.Length > hi);
            // The index array must cover the same positions as the key array, because every key
            // move is mirrored at the same offset in idxP.
            System.Diagnostics.Debug.Assert(idxP != null && idxP.Length > hi);
            System.Diagnostics.Debug.Assert(lo <= hi);
            System.Diagnostics.Debug.Assert(lo >= 0);

            // Only the key array's length is checked for the early return.
            if (vecP.Length < 2)
                return;

            // allocate stack for the safe run.
            ILMemoryPool.Pool.New<int>(Settings.s_maxSafeQuicksortRecursionDepth * 2);

            // Both arrays are pinned together and addressed with the same offsets, so the element
            // at offset k of one always pairs with offset k of the other.
            fixed (double* vecIdx = idxP)
            fixed (long* vec = vecP) {
                // The calling thread counts as one, and handoffs add to this counter before
                // queueing.
                s_threadCount = 1;
                // The long* argument selects the long-key indexed worker, which moves each index
                // value together with its key.
                QuickSortAscIDX_ITMT_noNaN(vec, vecIdx, lo, hi, inc);
                // The calling thread's count is removed only after its own pass is complete.
                Interlocked.Decrement(ref s_threadCount);
                // Spinning until the counter is zero keeps both arrays pinned while pool workers
                // write through both pointers.
                SpinWait.SpinUntil(() => { return s_threadCount <= 0; });
            }
        }
        /// <summary>
        /// Desc-Quicksort with restriction to: a) non-NaNs, b) multi-threaded, c) double/long data
        /// </summary>
        /// <remarks>Implementation of the in-place sorting using the Hoare/Lomuto hybrid partitioning scheme, 
        ///  1. with foreach-swapping settings (no exchange of pointers), 
        ///  2. with median-median pivot selection, 
        ///  3. with recursion-stack for the right Partition, 
        ///  4. multi-threaded,
        ///  5. data-idx-swapping, simultaneously,
        ///  </remarks>
        public static unsafe void QuickSortDescIDXMT(long[] vecP, double[] idxP, int lo, int hi, int inc) {

            // Same preconditions as the ascending indexed entry, checked only in debug builds.
            System.Diagnostics.Debug.Assert(vecP != null && vecP.Length > hi);
            // The index array must reach at least to hi, as every key move is copied to the same
            // offset in idxP.
            System.Diagnostics.Debug.Assert(idxP != null && idxP.Length > hi);
            System.Diagnostics.Debug.Assert(lo <= hi);
            System.Diagnostics.Debug.Assert(lo >= 0);

            // The early return looks only at the key array's length.
            if (vecP.Length < 2)
                return;

            // allocate stack for the safe run.
            ILMemoryPool.Pool.New<int>(Settings.s_maxSafeQuicksortRecursionDepth * 2);

            // Both arrays are pinned with matching offsets for the whole sort, including the wait
            // below.
            fixed (double* vecIdx = idxP)
            fixed (long* vec = vecP) {
                // The counter is raised by one here rather than set to 1, and the spin below waits
                // until it falls to zero or below.
                Interlocked.Increment(ref s_threadCount);
                // Starts the descending indexed pass on the calling thread with long keys and
                // double index values.
                QuickSortDescIDX_ITMT_noNaN(vec, vecIdx, lo, hi, inc);
                Interlocked.Decrement(ref s_threadCount);
                // Returns only after every worker started by this sort has decremented the
                // counter.
                SpinWait.SpinUntil(() => { return s_threadCount <= 0; });
            }
        }

        // sortings
        private static unsafe void QuickSortAsc_ITMT_noNaN(long* vec, int lo, int hi, int inc) {

            // Empties the explicit range stack, where -1 means empty. Each deferred range takes
            // two slots, with hi stored below the lower bound.
            s_quickSortStackPos = -1;
            // The loop ends only in the insertion-sort branch when the stack is empty. The
            // partition branch just narrows lo or hi and goes around again.
            do {
                // The span hi - lo is measured in array positions, so the element threshold is
                // scaled by the stride. Example: with a minimum of 10 and inc = 3, spans below 30
                // positions are finished here.
                if (hi - lo < Settings.s_minimumQuicksortLength * inc) {      // Insertion Sort

                    // Strided insertion sort: each element from lo+inc on is inserted into the
                    // already sorted prefix lo..j-inc.
                    for (int j = lo + inc; j <= hi; j += inc) {
                        long v = vec[j];
                        int left = j - inc;
                        // Walks left while prefix values exceed v, shifting each one stride to the
                        // right to open a hole for v.
                        while (left >= lo) {
                            long vecVal = vec[left];

                            // Stops at a value equal to v, so equal keys keep their relative order
                            // within this range.
                            if (vecVal <= v)
                                break;

                            *(vec + left + inc) = vecVal;
                            left -= inc;
                        }
                        *(vec + left + inc) = v;
                    }

                    // When no deferred range is left, this thread's work is done; otherwise the
                    // next range is taken from the stack.
                    if (s_quickSortStackPos < 0) break;
                    // Pops the lower bound first and then hi, which is the reverse of the push
                    // order in the partition branch.
                    lo = s_quickSortStackMT[s_quickSortStackPos--];
                    hi = s_quickSortStackMT[s_quickSortStackPos--];
                }
                else {
                    // Picks a middle position on the stride grid by dividing the span into
                    // strides, halving that count and scaling it back. Example: lo = 0, hi = 27,
                    // inc = 3 gives 27/3 = 9 strides, 9/2 = 4, so mid = 12.
                    int mid = lo + ((hi - lo) / inc / 2 * inc);   // pointer to selected pivot -> swapped to end
                    // The three samples are read before any writes, because their slots are
                    // overwritten below.
                    long vlo = vec[lo];
                    long vmid = vec[mid];
                    long vhi = vec[hi];
                    *(vec + mid) = *(vec + lo + inc);
                    // The branches put the smallest sample at lo, the median at lo+inc and the
                    // largest at hi. Example: vlo = 9, vmid = 2, vhi = 5 takes the first inner
                    // branch and yields lo = 2, lo+inc = 5, hi = 9.
                    if (vlo > vmid) {       // ordering: v_left > v_right and v_right
                        if (vlo > vhi) {    //       smaller than the values of l and m
                            if (vhi > vmid) {
                                // the biggest value is swapped to be the very last
                                vec[hi] = vlo;
                                // the smallest value is swapped to be the very first (lowest address,front part) swap(vlo,vmid)
                                vec[lo] = vmid;
                                // region containing hi will be sorted so far (vlo < vrandom < vhi),
                                // mid is the new pivot - pointed to by (vec+lo+inc) later
                                *(vec + lo + inc) = vhi;
                            } else {
                                // In this case vhi <= vmid < vlo, so vhi is the smallest and vmid
                                // is the median.
                                vec[hi] = vlo;
                                // restore left pointers
                                vec[lo] = vhi; *(vec + lo + inc) = vmid;
                            }
                        }
                        else {
                            // In this case vmid < vlo <= vhi, so vhi already sits at hi and only
                            // the two lower slots change.
                            vec[lo] = vmid;                 // move former middle pointer to lo position
                            *(vec + lo + inc) = vlo;
                        }
                    } else if (vmid > vhi) {
                        // In this case vlo <= vmid and vmid > vhi, so vmid is the largest; the
                        // other two are then ordered between lo and lo+inc.
                        vec[hi] = vmid;
                        if (vhi > vlo)
                            *(vec + lo + inc) = vhi;
                        else {
                            *(vec + lo + inc) = vlo;
                            // vhi <= vlo here, so vhi moves to lo as the smallest and vlo becomes
                            // the median.
                            vec[lo] = vhi;
                        }
                    } else
                        *(vec + lo + inc) = vmid;

                    // Partitioning starts with i at the pivot and j at hi. The smallest sample at
                    // lo and the largest at hi act as sentinels, so neither scan needs a bounds
                    // test.
                    long* i = vec + lo + inc;
                    long* j = vec + hi;
                    // The pivot is the median of the three samples.
                    long v = *i;
                    long

                    vecVal;
                    // a) without NaNs
                    // b) ascending sort
                 
                    while (true) {
                        // Skips values below the pivot and stops at the first value >= v, at the
                        // latest at hi, which holds the largest sample.
                        while (*(i += inc) < v)
                            ;
                        // Skips values above the pivot and stops at a value <= v, at the latest at
                        // lo+inc, which holds the pivot itself.
                        do {
                            j -= inc;
                        } while (*j > v);
                        // Once the scans have crossed, every position before i holds values <= v
                        // and every position after j holds values >= v.
                        if (j < i) break;
                        // Swaps the misplaced pair. Equal keys stop both scans and are swapped as
                        // well, which keeps both sides balanced when many values repeat.
                        vecVal = *i;
                        *i = *j;
                        *j = vecVal;
                    }
                    *(vec + lo + inc) = *j;
                    *j = v;
                    // Pointer differences count long elements, so they convert directly to array
                    // offsets for the bounds below.
                    int ci = (int)(i - vec);
                    int cj = (int)(j - vec);
                    // The pivot now sits at cj. The left part is lo..cj-inc and the right part is
                    // ci..hi. The larger of the two is handed off (to a pool thread or the stack)
                    // and the loop carries on with the smaller. Example: with lo=0, ci=12, cj=10,
                    // hi=40 and inc=1, the right part holds 29 elements and the left holds 10, so
                    // the right part is handed off and the loop continues with hi=9.
                    if (hi - ci + inc >= cj - lo) {
                        // A pool thread takes the larger right part only while the counter is
                        // below 100 and the smaller left part, (cj - lo) / inc elements, also
                        // exceeds the threshold, so both threads get a sizeable share.
                        if (s_threadCount < 100 && (cj - lo) / inc > Settings.s_minParallelElement2Count) {
                            // The counter is raised before queueing, so the entry method's spin
                            // cannot see zero while this item is still waiting in the pool.
                            System.Threading.Interlocked.Increment(ref s_threadCount);
                            // The bounds travel in the state struct because lo and hi keep
                            // changing in this loop after queueing, and a delegate capturing them
                            // would see the later values.
                            ILQuickSortQueueItemData qsqid;
                            qsqid.lo = ci; qsqid.hi = hi;
                            // The delegate captures vec and inc, which do not change during the
                            // sort. The entry method keeps vec pinned until this item has
                            // decremented the counter.
                            ThreadPool.QueueUserWorkItem(delegate (object o) {
                                ILQuickSortQueueItemData c = (ILQuickSortQueueItemData)o;
                                ILQuickSort.QuickSortAsc_ITMT_noNaN(
                                        vec, c.lo, c.hi, inc);
                                // Decrements only after the nested sort returns, which includes
                                // every range it stacked itself.
                                System.Threading.Interlocked.Decrement(ref s_threadCount);
                            }, qsqid);
                        } else {
                            // The stack is created on first use with 100 slots, which is room for
                            // 50 deferred ranges.
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new int[100];
                            // Pushes hi before ci so that the pop sequence in the insertion branch
                            // yields the lower bound first.
                            s_quickSortStackMT[++s_quickSortStackPos] = hi;
                            s_quickSortStackMT[++s_quickSortStackPos] = ci;
                        }
                        // Continues with the smaller left part, which ends one stride before the
                        // pivot. Since the deferred part is always the larger one, each continued
                        // range is at most about half of the one before.
                        hi = cj - inc;
                    } else {
                        // Mirror case where the left part is larger and is handed off. The test
                        // then uses the right part's element count, (hi - ci + inc) / inc, as the
                        // smaller side.
                        if (s_threadCount < 100 && (hi - ci + inc) / inc > Settings.s_minParallelElement2Count) {
                            System.Threading.Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData qsqid;
                            // The left part ends at cj - inc, because the pivot at cj is already
                            // in its final place.
                            qsqid.lo = lo; qsqid.hi = cj - inc;
                            ThreadPool.QueueUserWorkItem(delegate (object o) {
                                ILQuickSortQueueItemData c = (ILQuickSortQueueItemData)o;
                                ILQuickSort.QuickSortAsc_ITMT_noNaN(
                                        vec, c.lo, c.hi, inc);
                                System.Threading.Interlocked.Decrement(ref s_threadCount);
                            }, qsqid);
                        } else {
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new int[100];
                            // cj - inc is pushed as hi first and lo second, matching the pop
                            // order.
                            s_quickSortStackMT[++s_quickSortStackPos] = cj - inc;
                            s_quickSortStackMT[++s_quickSortStackPos] = lo;
                        }
                        // Continues with the smaller right part, starting at ci.
                        lo = ci;
                    }
                }
            } while (true);
        }
        /// <summary>
        /// Descending counterpart of QuickSortAsc_ITMT_noNaN in which every key comparison is
        /// reversed, while the stack, the handoff rules and the counter updates are unchanged.
        /// </summary>
        private static unsafe void QuickSortDesc_ITMT_noNaN(long* vec, int lo, int hi, int inc) {

            // Empties the range stack, where -1 means no deferred range.
            s_quickSortStackPos = -1;
            do {
                // Uses the same stride-scaled threshold as the ascending routine.
                if (hi - lo < Settings.s_minimumQuicksortLength * inc) {      // Insertion Sort

                    for (int j = lo + inc; j <= hi; j += inc) {
                        long v = vec[j];
                        int left = j - inc;
                        while (left >= lo) {
                            long vecVal = vec[left];

                            // Stops at values greater than or equal to v, so larger values stay in
                            // front and equal keys keep their order.
                            if (vecVal >= v)
                                break;


                            *(vec + left + inc) = vecVal;
                            left -= inc;
                        }
                        *(vec + left + inc) = v;
                    }

                    // Ends this thread's work when nothing is deferred; otherwise it pops the
                    // lower bound and then hi.
                    if (s_quickSortStackPos < 0) break;
                    lo = s_quickSortStackMT[s_quickSortStackPos--];
                    hi = s_quickSortStackMT[s_quickSortStackPos--];

                } else {                        // quick sort
                    // Chooses the stride-aligned middle position as in the ascending routine.
                    int mid = lo + ((hi - lo) / inc / 2 * inc);   // pointer to selected pivot -> swapped to end
                    long vlo = vec[lo];
                    long vmid = vec[mid];
                    long vhi = vec[hi];

                    // Frees lo+inc for the median by moving its value into the mid slot.
                    vec[mid] = *(vec + lo + inc);
                    // The branches put the largest sample at lo, the median at lo+inc and the
                    // smallest at hi. Example: vlo = 2, vmid = 9, vhi = 5 yields lo = 9, lo+inc =
                    // 5, hi = 2.
                    if (vlo < vmid) {       // ordering: v_left < v_right and v_right
                        if (vlo < vhi) {    //       smaller than the values of l and m
                            if (vhi < vmid) {
                                vec[hi] = vlo;
                                vec[lo] = vmid;
                                // region containing hi will be sorted so far (vlo > vrandom > vhi),
                                // mid is the new pivot - pointed to by (vec+lo+inc) later
                                *(vec + lo + inc) = vhi;
                            } else {
                                // In this case vlo < vmid <= vhi, so vhi is the largest and vmid
                                // is the median.
                                vec[hi] = vlo;
                                // restore left pointers
                                vec[lo] = vhi; *(vec + lo + inc) = vmid;
                            }
                        }
                        else {
                            // In this case vhi <= vlo < vmid, so vhi already sits at hi as the
                            // smallest.
                            vec[lo] = vmid;                 // move former middle pointer to lo position
                            *(vec + lo + inc) = vlo;
                        }
                    } else if (vmid < vhi) {
                        // In this case vmid <= vlo and vmid < vhi, so vmid is the smallest and
                        // goes to hi.
                        vec[hi] = vmid;
                        if (vhi < vlo)
                            *(vec + lo + inc) = vhi;
                        else {
                            *(vec + lo + inc) = vlo;
                            // vlo <= vhi here, so vhi moves to lo as the largest and vlo becomes
                            // the median.
                            vec[lo] = vhi;
                        }
                    } else
                        *(vec + lo + inc) = vmid;

                    // The largest sample at lo and the smallest at hi bound the two scans, so
                    // neither needs a bounds test.
                    long* i = vec + lo + inc;
                    long* j = vec + hi;
                    long v = *i;
                    long vecVal;
                    // descending sort
                    while (true) {
                        // Skips values above the pivot and stops at a value <= v, at the latest at
                        // hi.
                        while (*(i += inc) > v)
                            ;
                        // Skips values below the pivot and stops at a value >= v, at the latest at
                        // the pivot slot lo+inc.
                        do {
                            j -= inc;
                        } while (*j < v);
                        // After the crossing, positions before i hold values >= v and positions
                        // after j hold values <= v.
                        if (j < i) break;
                        vecVal = *i;
                        *i = *j;
                        *j = vecVal;
                    }
                    *(vec + lo + inc) = *j;
                    *j = v;
                    // Offsets of the right part's start and of the pivot's final position.
                    int ci = (int)(i - vec);
                    int cj = (int)(j - vec);
                    // The larger side is handed off and the loop continues with the smaller side,
                    // as in the ascending routine.
                    if (hi - ci + inc >= cj - lo) {
                        // Hands off the larger right part only if the left part also exceeds the
                        // element threshold and fewer than 100 threads are counted.
                        if (s_threadCount < 100 && (cj - lo) / inc > Settings.s_minParallelElement2Count) {
                            System.Threading.Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData qsqid;
                            qsqid.lo = ci; qsqid.hi = hi;
                            ThreadPool.QueueUserWorkItem(delegate (object o) {
                                ILQuickSortQueueItemData c = (ILQuickSortQueueItemData)o;
                                ILQuickSort.QuickSortDesc_ITMT_noNaN(
                                        vec, c.lo, c.hi, inc);
                                System.Threading.Interlocked.Decrement(ref s_threadCount);
                            }, qsqid);
                        } else {
                            // The stack is created on first use with 100 slots.
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new int[100];
                            // Pushes hi first so that the lower bound is popped first.
                            s_quickSortStackMT[++s_quickSortStackPos] = hi;
                            s_quickSortStackMT[++s_quickSortStackPos] = ci;
                        }
                        // Continues with the smaller left part, which ends before the pivot.
                        hi = cj - inc;
                    } else {
                        // The left part is larger here, and the right part's element count decides
                        // whether a pool thread is used.
                        if (s_threadCount < 100 && (hi - ci + inc) / inc > Settings.s_minParallelElement2Count) {
                            System.Threading.Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData qsqid;
                            qsqid.lo = lo; qsqid.hi = cj - inc;
                            ThreadPool.QueueUserWorkItem(delegate (object o) {
                                ILQuickSortQueueItemData c = (ILQuickSortQueueItemData)o;
                                ILQuickSort.QuickSortDesc_ITMT_noNaN(
                                        vec, c.lo, c.hi, inc);
                                System.Threading.Interlocked.Decrement(ref s_threadCount);
                            }, qsqid);
                        } else {
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new int[100];
                            // Pushes hi (cj - inc) and then lo for later processing.
                            s_quickSortStackMT[++s_quickSortStackPos] = cj - inc;
                            s_quickSortStackMT[++s_quickSortStackPos] = lo;
                        }
                        // Continues with the smaller right part.
                        lo = ci;
                    }
                }
            } while (true);
        }
        /// <summary>
        /// Ascending sort of long keys in which every key move is repeated on vecIdx at the same
        /// offset, so each index value stays with its key. Control flow, stack and threading match
        /// QuickSortAsc_ITMT_noNaN.
        /// </summary>
        private static unsafe void QuickSortAscIDX_ITMT_noNaN(long* vec, double* vecIdx, int lo, int hi, int inc) {

            // Empties the range stack before the first range is processed.
            s_quickSortStackPos = -1;
            do {
                if (hi - lo < Settings.s_minimumQuicksortLength * inc) {      // Insertion Sort

                    for (int j = lo + inc; j <= hi; j += inc) {
                        long v = vec[j];
                        // The index value is saved with the key so that both can be written into
                        // the hole left by the shifting.
                        double vIdx = vecIdx[j];
                        int left = j - inc;
                        while (left >= lo) {
                            long vecVal = vec[left];
                            // Equal keys stop the shift, so entries with equal keys keep their
                            // index order within the range.
                            if (vecVal <= v) // a)  
                                break;

                            *(vec + left + inc) = vecVal;
                            *(vecIdx + left + inc) = vecIdx[left];
                            left -= inc;
                        }
                        *(vec + left + inc) = v;
                        *(vecIdx + left + inc) = vIdx;
                    }

                    // Pops the next deferred range, lower bound first, or ends when none is left.
                    if (s_quickSortStackPos < 0) break;
                    lo = s_quickSortStackMT[s_quickSortStackPos--];
                    hi = s_quickSortStackMT[s_quickSortStackPos--];
                }

                else {
                    // Stride-aligned middle position, as in the value-only routine.
                    int mid = lo + ((hi - lo) / inc / 2 * inc);   // pointer to selected pivot -> swapped to end
                    long vlo = vec[lo];
                    long vmid = vec[mid];
                    long vhi = vec[hi];
                    // The samples' index values are saved too, so that each can follow its key to
                    // lo, lo+inc or hi.
                    double vloIdx = vecIdx[lo];
                    double vmidIdx = vecIdx[mid];
                    double vhiIdx = vecIdx[hi];
                    *(vec + mid) = *(vec + lo + inc);
                    *(vecIdx + mid) = *(vecIdx + lo + inc);
                    // Same three-way ordering as the value-only routine, with each write paired
                    // with the matching index write.
                    if (vlo > vmid) {       // ordering: v_left > v_right and v_right
                        if (vlo > vhi) {    //       smaller than the values of l and m
                            if (vhi > vmid) {
                                // the biggest value is swapped to be the very last
                                vec[hi] = vlo;
                                vecIdx[hi] = vloIdx;
                                // the smallest value is swapped to be the very first (lowest address,front part) swap(vlo,vmid)
                                vec[lo] = vmid;
                                vecIdx[lo] = vmidIdx;
                                // region containing hi will be sorted so far (vlo < vrandom < vhi),
                                // mid is the new pivot - pointed to by (vec+lo+inc) later
                                vec[lo + inc] = vhi;
                                vecIdx[lo + inc] = vhiIdx;
                            } else {
                                // vhi <= vmid < vlo, so vhi and its index go to lo and vmid with
                                // its index becomes the pivot.
                                vec[hi] = vlo;
                                vecIdx[hi] = vloIdx;
                                // restore left pointers
                                vec[lo] = vhi;
                                vecIdx[lo] = vhiIdx;
                                vec[lo + inc] = vmid;
                                vecIdx[lo + inc] = vmidIdx;
                            }
                        }
                        else {
                            // vmid < vlo <= vhi, so hi and its index stay in place.
                            vec[lo] = vmid;                 // move former middle pointer to lo position
                            vecIdx[lo] = vmidIdx;
                            vec[lo + inc] = vlo;
                            vecIdx[lo + inc] = vloIdx;
                        }
                    }
                    else if (vmid > vhi) {
                        // vmid is the largest sample here and takes hi along with its index.
                        vec[hi] = vmid;
                        vecIdx[hi] = vmidIdx;
                        if (vhi > vlo) {
                            vec[lo + inc] = vhi;
                            vecIdx[lo + inc] = vhiIdx;
                        } else {
                            vec[lo + inc] = vlo;
                            vecIdx[lo + inc] = vloIdx;
                            vec[lo] = vhi;
                            vecIdx[lo] = vhiIdx;
                        }
                    }
                    else {
                        // The samples were already in order, so only the median and its index move
                        // to lo+inc.
                        vec[lo + inc] = vmid;
                        vecIdx[lo + inc] = vmidIdx;
                    }

                    // Partitioning uses the same sentinel layout as the value-only routine.
                    long* i = vec + lo + inc;
                    long* j = vec + hi;
                    long v = *i;
                    long vecVal;
                    // The pivot's index value is saved because lo+inc is overwritten before the
                    // pivot reaches its final position.
                    double vIdx = *(vecIdx + lo + inc);
                    double vecIdxVal;

                    // a) without NaNs
                    // b) without rules
                    // c) ascending sort
                    while (true) {
                        // Stops at the first value >= v, at the latest at hi.
                        while (*(i += inc) < v)
                            ;
                        // The empty body is intended: j moves inside the condition, before each
                        // comparison.
                        do {
                        } while (*(j -= inc) > v);
                        // Once the scans cross, the keys are split around the pivot.
                        if (j < i) break;
                        // Swaps the misplaced pair of keys.
                        vecVal = *i;
                        *i = *j;
                        *j = vecVal;
                        // Swaps the index values at the same offsets. i - vec counts elements, so
                        // the same count addresses the matching double entry.
                        vecIdxVal = *(vecIdx + ((int)(i - vec)));
                        *(vecIdx + ((int)(i - vec))) = *(vecIdx + ((int)(j - vec)));
                        *(vecIdx + ((int)(j - vec))) = vecIdxVal;
                    }

                    // Moves the element at j with its index into lo+inc, and then places the pivot
                    // and its saved index at j.
                    vec[lo + inc] = vec[((int)(j - vec))];
                    vecIdx[lo + inc] = vecIdx[((int)(j - vec))];
                    vec[(int)(j - vec)] = v;
                    vecIdx[(int)(j - vec)] = vIdx;


                    // Offsets for the right part's start and for the pivot's final position.
                    int ci = (int)(i - vec);
                    int cj = (int)(j - vec);
                    // The larger side is deferred and the loop continues with the smaller side, as
                    // in the value-only routine.
                    if (hi - ci + inc >= cj - lo) {
                        // A pool thread takes the larger right part only if the smaller left part
                        // also exceeds the threshold and fewer than 100 threads are counted.
                        if (s_threadCount < 100 && (cj - lo) / inc > Settings.s_minParallelElement2Count) {
                            // Counted before queueing so that the entry method keeps waiting for
                            // this item.
                            System.Threading.Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData qsqid;
                            qsqid.lo = ci; qsqid.hi = hi;
                            // The delegate captures both pinned pointers and the stride, while the
                            // bounds come from the state struct.
                            ThreadPool.QueueUserWorkItem(delegate (object o) {
                                ILQuickSortQueueItemData c = (ILQuickSortQueueItemData)o;
                                ILQuickSort.QuickSortAscIDX_ITMT_noNaN(
                                        vec, vecIdx, c.lo, c.hi, inc);
                                System.Threading.Interlocked.Decrement(ref s_threadCount);
                            }, qsqid);
                        } else {
                            // The stack is created on first use with 100 slots.
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new int[100];
                            // Pushes hi first so that the pop sequence yields the lower bound
                            // first.
                            s_quickSortStackMT[++s_quickSortStackPos] = hi;
                            s_quickSortStackMT[++s_quickSortStackPos] = ci;
                        }
                        // Continues with the smaller left part.
                        hi = cj - inc;
                    } else {
                        // Here the left part is larger, and the right part's element count decides
                        // whether a thread is used.
                        if (s_threadCount < 100 && (hi - ci + inc) / inc > Settings.s_minParallelElement2Count) {
                            System.Threading.Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData qsqid;
                            qsqid.lo = lo; qsqid.hi = cj - inc;
                            ThreadPool.QueueUserWorkItem(delegate (object o) {
                                ILQuickSortQueueItemData c = (ILQuickSortQueueItemData)o;
                                ILQuickSort.QuickSortAscIDX_ITMT_noNaN(
                                        vec, vecIdx, c.lo, c.hi, inc);
                                System.Threading.Interlocked.Decrement(ref s_threadCount);
                            }, qsqid);
                        } else {
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new int[100];
                            // The left part's hi is pushed first and lo second.
                            s_quickSortStackMT[++s_quickSortStackPos] = cj - inc;
                            s_quickSortStackMT[++s_quickSortStackPos] = lo;
                        }
                        // Continues with the smaller right part, starting at ci.
                        lo = ci;
                    }
                }
            } while (true);
        }
        /// <summary>
        /// Same indexed algorithm for 16-bit unsigned keys. Overload resolution on ushort* selects
        /// this version, including for the calls made by its own pool workers.
        /// </summary>
        private static unsafe void QuickSortAscIDX_ITMT_noNaN(ushort* vec, double* vecIdx, int lo, int hi, int inc) {

            // Empties the range stack, where -1 means no deferred range.
            s_quickSortStackPos = -1;
            do {
                // Ranges below the stride-scaled threshold are finished by insertion sort.
                if (hi - lo < Settings.s_minimumQuicksortLength * inc) {      // Insertion Sort

                    for (int j = lo + inc; j <= hi; j += inc) {
                        ushort v = vec[j];
                        // The index value is kept with the key while the sorted prefix shifts
                        // right.
                        double vIdx = vecIdx[j];
                        int left = j - inc;
                        while (left >= lo) {
                            ushort vecVal = vec[left];
                            // Stops at an equal key, so equal keys keep their index order.
                            if (vecVal <= v)
                                break;

                            *(vec + left + inc) = vecVal;
                            *(vecIdx + left + inc) = vecIdx[left];
                            left -= inc;
                        }
                        *(vec + left + inc) = v;
                        *(vecIdx + left + inc) = vIdx;
                    }

                    // Pops the lower bound and then hi, or ends this thread's work when the stack
                    // is empty.
                    if (s_quickSortStackPos < 0) break;
                    lo = s_quickSortStackMT[s_quickSortStackPos--];
                    hi = s_quickSortStackMT[s_quickSortStackPos--];
                }

                else {
                    // Middle position on the stride grid, as in the long-key routines.
                    int mid = lo + ((hi - lo) / inc / 2 * inc);
                    ushort vlo = vec[lo];
                    ushort vmid = vec[mid];
                    ushort vhi = vec[hi];
                    // The samples' index values are saved before the slots are overwritten.
                    double vloIdx = vecIdx[lo];
                    double vmidIdx = vecIdx[mid];
                    double vhiIdx = vecIdx[hi];
                    *(vec + mid) = *(vec + lo + inc);
                    *(vecIdx + mid) = *(vecIdx + lo + inc);
                    // Orders the three samples with their indices: the smallest goes to lo, the
                    // median to lo+inc and the largest to hi.
                    if (vlo > vmid) {
                        if (vlo > vhi) {
                            if (vhi > vmid) {
                                // the biggest value is swapped to be the very last
                                vec[hi] = vlo;
                                vecIdx[hi] = vloIdx;
                                // the smallest value is swapped to be the very first
                                vec[lo] = vmid;
                                vecIdx[lo] = vmidIdx;
                                // the median becomes the pivot at (vec+lo+inc)
                                vec[lo + inc] = vhi;
                                vecIdx[lo + inc] = vhiIdx;
                            } else {
                                // vhi <= vmid < vlo, so vhi goes to lo and vmid becomes the pivot.
                                vec[hi] = vlo;
                                vecIdx[hi] = vloIdx;
                                vec[lo] = vhi;
                                vecIdx[lo] = vhiIdx;
                                vec[lo + inc] = vmid;
                                vecIdx[lo + inc] = vmidIdx;
                            }
                        }
                        else {
                            // vmid < vlo <= vhi, so only lo and lo+inc change.
                            vec[lo] = vmid;                 // move former middle pointer to lo position
                            vecIdx[lo] = vmidIdx;
                            vec[lo + inc] = vlo;
                            vecIdx[lo + inc] = vloIdx;
                        }
                    }
                    else if (vmid > vhi) {
                        // vmid is the largest sample and moves to hi with its index.
                        vec[hi] = vmid;
                        vecIdx[hi] = vmidIdx;
                        if (vhi > vlo) {
                            vec[lo + inc] = vhi;
                            vecIdx[lo + inc] = vhiIdx;
                        } else {
                            // vhi <= vlo here, so vlo becomes the median and vhi the smallest.
                            vec[lo + inc] = vlo;
                            vecIdx[lo + inc] = vloIdx;
                            vec[lo] = vhi;
                            vecIdx[lo] = vhiIdx;
                        }
                    }
                    else {
                        // The samples are already ordered, so only the median moves to lo+inc.
                        vec[lo + inc] = vmid;
                        vecIdx[lo + inc] = vmidIdx;
                    }

                    // Sentinels at lo and hi bound both scans, as in the long-key routine.
                    ushort* i = vec + lo + inc;
                    ushort* j = vec + hi;
                    ushort v = *i;
                    ushort vecVal;
                    // Keeps the pivot's index until the pivot is placed at j.
                    double vIdx = *(vecIdx + lo + inc);
                    double vecIdxVal;

                    // ascending sort
                    while (true) {
                        // Stops at a value >= v, at the latest at hi.
                        while (*(i += inc) < v)
                            ;
                        // j is moved inside the condition, before each comparison.
                        do {
                        } while (*(j -= inc) > v);
                        // Once the scans cross, both sides are split around the pivot.
                        if (j < i) break;
                        vecVal = *i;
                        *i = *j;
                        *j = vecVal;
                        // Index values are swapped at the same element offsets as the keys.
                        vecIdxVal = *(vecIdx + ((int)(i - vec)));
                        *(vecIdx + ((int)(i - vec))) = *(vecIdx + ((int)(j - vec)));
                        *(vecIdx + ((int)(j - vec))) = vecIdxVal;
                    }

                    // Puts the element at j into lo+inc and the pivot with its index at j.
                    vec[lo + inc] = vec[((int)(j - vec))];
                    vecIdx[lo + inc] = vecIdx[((int)(j - vec))];
                    vec[(int)(j - vec)] = v;
                    vecIdx[(int)(j - vec)] = vIdx;

                    // ci starts the right part and cj marks the pivot's final position.
                    int ci = (int)(i - vec);
                    int cj = (int)(j - vec);
                    // The larger side is deferred and the loop continues with the smaller one.
                    if (hi - ci + inc >= cj - lo) {
                        // Uses a pool thread only if the smaller left part also exceeds the
                        // threshold and fewer than 100 threads are counted.
                        if (s_threadCount < 100 && (cj - lo) / inc > Settings.s_minParallelElement2Count) {
                            System.Threading.Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData qsqid;
                            qsqid.lo = ci; qsqid.hi = hi;
                            ThreadPool.QueueUserWorkItem(delegate (object o) {
                                ILQuickSortQueueItemData c = (ILQuickSortQueueItemData)o;
                                ILQuickSort.QuickSortAscIDX_ITMT_noNaN(
                                        vec, vecIdx, c.lo, c.hi, inc);
                                System.Threading.Interlocked.Decrement(ref s_threadCount);
                            }, qsqid);
                        } else {
                            // The stack is created on first use with 100 slots.
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new int[100];
                            // Pushes hi before ci to match the pop order.
                            s_quickSortStackMT[++s_quickSortStackPos] = hi;
                            s_quickSortStackMT[++s_quickSortStackPos] = ci;
                        }
                        // Continues with the smaller left part.
                        hi = cj - inc;
                    } else {
                        // The left part is larger here, and it is queued when the right part's
                        // element count exceeds the threshold.
                        if (s_threadCount < 100 && (hi - ci + inc) / inc > Settings.s_minParallelElement2Count) {
                            System.Threading.Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData qsqid;
                            qsqid.lo = lo; qsqid.hi = cj - inc;
                            ThreadPool.QueueUserWorkItem(delegate (object o) {
                                ILQuickSortQueueItemData c = (ILQuickSortQueueItemData)o;
                                ILQuickSort.QuickSortAscIDX_ITMT_noNaN(
                                        vec, vecIdx, c.lo, c.hi, inc);
                                System.Threading.Interlocked.Decrement(ref s_threadCount);
                            }, qsqid);
                        } else {
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new int[100];
                            // Pushes cj - inc as hi first, then lo.
                            s_quickSortStackMT[++s_quickSortStackPos] = cj - inc;
                            s_quickSortStackMT[++s_quickSortStackPos] = lo;
                        }
                        // Continues with the smaller right part.
                        lo = ci;
                    }
                }
            } while (true);
        }
        /// <summary>
        /// Descending indexed sort for ushort keys, combining the reversed comparisons of
        /// QuickSortDesc_ITMT_noNaN with the paired index moves of the indexed routines.
        /// </summary>
        private static unsafe void QuickSortDescIDX_ITMT_noNaN(ushort* vec, double* vecIdx, int lo, int hi, int inc) {

            // Empties the range stack, where -1 means no deferred range.
            s_quickSortStackPos = -1;
            do {
                // The threshold is scaled by the stride, as in the other routines.
                if (hi - lo < Settings.s_minimumQuicksortLength * inc) {      // Insertion Sort

                    for (int j = lo + inc; j <= hi; j += inc) {
                        ushort v = vec[j];
                        // The index value travels with the key through the shifting.
                        double vIdx = vecIdx[j];
                        int left = j - inc;

                        while (left >= lo) {
                            ushort vecVal = vec[left];

                            // Stops at a value greater than or equal to v, so larger keys stay in
                            // front and equal keys keep their index order.
                            if (vecVal >= v) // a)  
                                break;

                            *(vec + left + inc) = vecVal;
                            *(vecIdx + left + inc) = vecIdx[left];
                            left -= inc;
                        }
                        *(vec + left + inc) = v;
                        *(vecIdx + left + inc) = vIdx;
                    }

                    // Ends this thread's work when nothing is deferred; otherwise it pops the
                    // lower bound and then hi.
                    if (s_quickSortStackPos < 0) break;
                    lo = s_quickSortStackMT[s_quickSortStackPos--];
                    hi = s_quickSortStackMT[s_quickSortStackPos--];

                } else {                        // quick sort
                    int mid = lo + ((hi - lo) / inc / 2 * inc);   // pointer to selected pivot -> swapped to end
                    // pivot ist der mittlere Wert
                    ushort vlo = vec[lo];
                    // The three samples and their index values are read before any slot is
                    // overwritten.
                    ushort vmid = vec[mid];
                    ushort vhi = vec[hi];
                    double vloIdx = vecIdx[lo];
                    double vmidIdx = vecIdx[mid];
                    double vhiIdx = vecIdx[hi];
                    *(vec + mid) = *(vec + lo + inc);
                    *(vecIdx + mid) = *(vecIdx + lo + inc);
                    // Puts the largest sample at lo, the median at lo+inc and the smallest at hi,
                    // each with its index.
                    if (vlo < vmid) {       // ordering: v_left < v_right and v_right
                        if (vlo < vhi) {    //       smaller than the values of l and m
                            if (vhi < vmid) {
                                vec[hi] = vlo;
                                vecIdx[hi] = vloIdx;
                                vec[lo] = vmid;
                                vecIdx[lo] = vmidIdx;
                                // region containing hi will be sorted so far (vlo > vrandom > vhi),
                                // mid is the new pivot - pointed to by (vec+lo+inc) later
                                vec[lo + inc] = vhi;
                                vecIdx[lo + inc] = vhiIdx;
                            } else {
                                // vlo < vmid <= vhi, so vhi goes to lo and vmid becomes the pivot.
                                vec[hi] = vlo;
                                vecIdx[hi] = vloIdx;
                                // restore left pointers
                                vec[lo] = vhi;
                                vecIdx[lo] = vhiIdx;
                                vec[lo + inc] = vmid;
                                vecIdx[lo + inc] = vmidIdx;
                            }
                        }
                        else {
                            // vhi <= vlo < vmid, so vhi stays at hi as the smallest.
                            vec[lo] = vmid;                 // move former middle pointer to lo position
                            vecIdx[lo] = vmidIdx;
                            vec[lo + inc] = vlo;
                            vecIdx[lo + inc] = vloIdx;
                        }
                    }
                    else if (vmid < vhi) {
                        // vmid is the smallest sample here and moves to hi with its index.
                        vec[hi] = vmid;
                        vecIdx[hi] = vmidIdx;
                        if (vhi < vlo) {
                            vec[lo + inc] = vhi;
                            vecIdx[lo + inc] = vhiIdx;
                        } else {
                            // vlo <= vhi here, so vhi goes to lo and vlo becomes the median.
                            vec[lo + inc] = vlo;
                            vecIdx[lo + inc] = vloIdx;
                            vec[lo] = vhi;
                            vecIdx[lo] = vhiIdx;
                        }
                    }
                    else {
                        // The samples already fall in descending order, so only the median moves.
                        vec[lo + inc] = vmid;
                        vecIdx[lo + inc] = vmidIdx;
                    }

                    // The largest sample at lo and the smallest at hi bound the two scans.
                    ushort* i = vec + lo + inc;
                    ushort* j = vec + hi;
                    ushort v = *i;
                    ushort vecVal;
                    // Saves the pivot's index because lo+inc is overwritten before the pivot is
                    // placed.
                    double vIdx = *(vecIdx + lo + inc);
                    double vecIdxVal;

                    // descending
                    while (true) {
                        // Skips values above the pivot and stops at hi at the latest.
                        while (*(i += inc) > v)
                            ;
                        // j moves before each comparison and stops at a value >= v, at the latest
                        // at the pivot slot.
                        do {
                        } while (*(j -= inc) < v);
                        // After the crossing, larger keys lie before the split and smaller keys
                        // after it.
                        if (j < i) break;
                        vecVal = *i;
                        *i = *j;
                        *j = vecVal;
                        // Index values are swapped at the same offsets as the keys.
                        vecIdxVal = *(vecIdx + ((int)(i - vec)));
                        *(vecIdx + ((int)(i - vec))) = *(vecIdx + ((int)(j - vec)));
                        *(vecIdx + ((int)(j - vec))) = vecIdxVal;
                    }
                    // Moves the element at j into lo+inc, then sets the pivot and its saved index
                    // at j.
                    vec[lo + inc] = vec[((int)(j - vec))];
                    vecIdx[lo + inc] = vecIdx[((int)(j - vec))];
                    vec[(int)(j - vec)] = v;
                    vecIdx[(int)(j - vec)] = vIdx;

                    // ci starts the right part and cj marks the pivot's final position.
                    int ci = (int)(i - vec);
                    int cj = (int)(j - vec);
                    // The larger side goes to a pool thread or the stack, and the loop continues
                    // with the smaller side.
                    if (hi - ci + inc >= cj - lo) {
                        // Hands off the larger right part only if the left part also exceeds the
                        // threshold and fewer than 100 threads are counted.
                        if (s_threadCount < 100 && (cj - lo) / inc > Settings.s_minParallelElement2Count) {
                            System.Threading.Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData qsqid;
                            qsqid.lo = ci; qsqid.hi = hi;
                            ThreadPool.QueueUserWorkItem(delegate (object o) {
                                ILQuickSortQueueItemData c = (ILQuickSortQueueItemData)o;
                                ILQuickSort.QuickSortDescIDX_ITMT_noNaN(
                                        vec, vecIdx, c.lo, c.hi, inc);
                                System.Threading.Interlocked.Decrement(ref s_threadCount);
                            }, qsqid);
                        } else {
                            // The stack is created on first use with 100 slots.
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new int[100];
                            // Pushes hi before ci so that the lower bound is popped first.
                            s_quickSortStackMT[++s_quickSortStackPos] = hi;
                            s_quickSortStackMT[++s_quickSortStackPos] = ci;
                        }
                        // Continues with the smaller left part.
                        hi = cj - inc;
                    } else {
                        // The left part is larger here, and the right part's element count decides
                        // whether a thread is used.
                        if (s_threadCount < 100 && (hi - ci + inc) / inc > Settings.s_minParallelElement2Count) {
                            System.Threading.Interlocked.Increment(ref s_threadCount);
                            ILQuickSortQueueItemData qsqid;
                            qsqid.lo = lo; qsqid.hi = cj - inc;
                            ThreadPool.QueueUserWorkItem(delegate (object o) {
                                ILQuickSortQueueItemData c = (ILQuickSortQueueItemData)o;
                                ILQuickSort.QuickSortDescIDX_ITMT_noNaN(
                                        vec, vecIdx, c.lo, c.hi, inc);
                                System.Threading.Interlocked.Decrement(ref s_threadCount);
                            }, qsqid);
                        } else {
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new int[100];
                            // Pushes cj - inc as hi and then lo.
                            s_quickSortStackMT[++s_quickSortStackPos] = cj - inc;
                            s_quickSortStackMT[++s_quickSortStackPos] = lo;
                        }
                        // Continues with the smaller right part.
                        lo = ci;
                    }
                }
            } while (true);
        }
    }

}
