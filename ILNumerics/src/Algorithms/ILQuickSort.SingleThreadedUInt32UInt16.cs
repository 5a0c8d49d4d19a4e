/*
 * Sorts a strided slice of a UInt32 or UInt16 array in place, ascending or descending, and can
 * move a parallel double array in step with the values. Every method uses the same non-recursive
 * quicksort: a median-of-three pivot, a crossing-pointer partition, and insertion sort once a
 * range is short. Pending ranges wait on an explicit int stack as (hi, lo) pairs, and the
 * thread-static position counter marks the top of that stack. Each call resets the counter on
 * entry, so the call owns it until it returns. The ascending value-only overloads take their stack
 * from the memory pool; the others share the lazily created thread-static array.
 */
using System;
using ILNumerics;
using ILNumerics.Exceptions;

namespace ILNumerics.Algorithms
{
    /// <summary>
    /// concrete quicksort implementations
    /// </summary>
    internal partial class ILQuickSort
    {
        /// <summary>
        /// Stack of pending (hi, lo) bounds for the descending and index-carrying overloads. Each
        /// thread gets its own copy, created with 100 entries on the first push and kept for later
        /// calls on that thread. It is read only after this call has pushed at least one pair,
        /// because a pop happens only while the position is not negative.
        /// </summary>
        [ThreadStatic]
        private static int[]? s_quickSortStackMT;

        /// <summary>
        /// Offset of the topmost used entry in whichever stack the running sort uses; -1 means
        /// empty. Every method sets it to -1 before sorting. A push pre-increments it and a pop
        /// post-decrements it, so it always points at the last written slot. Because it is
        /// thread-static, threads sorting at the same time each have their own counter.
        /// </summary>
        [ThreadStatic]
        private static volatile int s_quickSortStackPos;

        #region UInt32

        /// <summary>
        /// Sorts the elements at lo, lo + inc, ..., hi of vecP into ascending order in place. hi is
        /// expected to be lo plus a multiple of inc and to lie inside the array, because the
        /// pointer accesses below are not bounds checked. Instead of recursing, the loop keeps one
        /// current range in lo and hi. It partitions that range, pushes the larger part and goes on
        /// with the smaller one. When insertion sort finishes a range, a saved range is popped, and
        /// the method ends when a finished range finds the stack empty.
        /// </summary>
        public static unsafe void QuickSortAscST(UInt32[] vecP, int lo, int hi, int inc)  
        {
            System.Diagnostics.Debug.Assert(vecP != null);
            System.Diagnostics.Debug.Assert(lo <= hi);
            System.Diagnostics.Debug.Assert(lo >= 0);
            // The length test covers the whole array, not the slice between lo and hi.
            if (vecP.Length < 2)   return;
            int pi, i, j;
            // The stack holds two ints per pending range and is sized from the recursion-depth
            // setting. The smaller part is always processed next and each pushed part is at least
            // as large as it, so the number of pending ranges grows only with the logarithm of the
            // slice length.
            int[] stack = ILMemoryPool.Pool.New<int>(Settings.s_maxSafeQuicksortRecursionDepth * 2);
            // Marks the stack as empty. The insertion-sort branch ends the method when it finds
            // this value after finishing a range.
            s_quickSortStackPos = -1;
            UInt32 vecLow, vecMid, vecHi;
            // Pins the array so it can be indexed through a pointer. Every read and write below
            // uses pVec with element offsets between lo and hi.
            fixed (UInt32* pVec = vecP) {
                while (true) {
                    UInt32 vecI, vecPi;
                    // A range holds (hi - lo) / inc + 1 elements, so this test picks insertion
                    // sort when that count is at most s_minimumQuicksortLength. The current range
                    // comes here again after every partition step or pop has changed lo and hi.
                    if (hi - lo < Settings.s_minimumQuicksortLength * inc) {
                        // sort small packs 
                        for (i = lo + inc; i <= hi; i += inc) {
                            // Takes the next element as the value to insert. The elements before
                            // it, back to lo, are already in order.
                            vecPi = pVec[i];
                            // Walks left one stride at a time and shifts each larger element one
                            // stride right. Stopping on a value that is not larger keeps equal
                            // values in their original order within this range. Example with inc 1
                            // and values 3, 5, 4: inserting 4 shifts 5 right, stops at 3 and
                            // writes 4 at offset 1, giving 3, 4, 5.
                            for (j = i - inc; j >= lo; j -= inc) {
                                vecI = pVec[j];
                                if (vecI <= vecPi) break;
                                pVec[j + inc] = vecI;
                            }
                            // j is now one stride left of the gap, or lo - inc when the value is
                            // the smallest so far, so j + inc is where the value belongs.
                            pVec[j + inc] = vecPi;
                        }
                        // No pending range is left, so every part of the slice is sorted and the
                        // loop exits.
                        if (s_quickSortStackPos < 0) break;
                        // Ranges are pushed as hi first and lo second, so popping lo first and hi
                        // second restores the same pair.
                        lo = stack[s_quickSortStackPos--];
                        hi = stack[s_quickSortStackPos--];
                    } else {
                        // "median-of-3" quick sort
                        // calculate mid index
                        pi = lo + ((hi - lo) / inc / 2) * inc;
                        // load values at lo, pi and hi 
                        vecLow = pVec[lo];
                        // pi is the middle element rounded down to the stride grid. For lo 0, hi
                        // 10 and inc 2 the slice has six elements at 0, 2, ..., 10, and (10 / 2 /
                        // 2) * 2 = 4, so the third element is sampled.
                        vecMid = pVec[pi];
                        // All three samples are held in locals before any slot is written. The
                        // middle slot can therefore take the value from lo + inc, which frees lo +
                        // inc to receive the median.
                        vecHi = pVec[hi];
                        // move element at lo+inc to mid position:
                        pVec[pi] = pVec[lo + inc];
                        // arrange the three values in sorted order
                        if (vecLow > vecMid) {
                            // The branches write the smallest sample to lo, the median to lo + inc
                            // and the largest to hi, and they skip slots that already hold the
                            // right value. Example with lo 0, hi 8, inc 1 and samples 7, 2, 5:
                            // vecLow exceeds both other samples and vecHi exceeds vecMid, so 2
                            // goes to 0, 5 to 1 and 7 to 8.
                            if (vecLow > vecHi) {
                                // This branch covers vecMid < vecHi < vecLow.
                                if (vecHi > vecMid) {
                                    // push high value
                                    pVec[hi] = vecLow;        // lo
                                    pVec[lo] = vecMid;        // lo +-
                                    pVec[lo + inc] = vecHi;   // mid
                                } else {
                                    // push high value
                                    pVec[hi] = vecLow;        // lo
                                    // This branch covers vecHi <= vecMid < vecLow.
                                    pVec[lo] = vecHi;         // lo +-
                                    pVec[lo + inc] = vecMid;  // mid
                                }
                            } else {
                                // swap adjacent 
                                pVec[lo] = vecMid;         // lo
                                // vecMid < vecLow <= vecHi: hi already holds the largest sample,
                                // so only lo and lo + inc change.
                                pVec[lo + inc] = vecLow;   // mid
                            }
                        } else {
                            // Here vecLow <= vecMid. If vecMid also exceeds vecHi, it is the
                            // largest sample and goes to hi.
                            if (vecMid > vecHi) {
                                pVec[hi] = vecMid;
                                // Picks the median from vecLow and vecHi. lo keeps vecLow unless
                                // vecHi is smaller or equal, in which case the two swap roles.
                                if (vecHi > vecLow) {
                                    pVec[lo + inc] = vecHi;
                                } else {
                                    pVec[lo + inc] = vecLow;
                                    pVec[lo] = vecHi;
                                }
                            } else {
                                // vecLow <= vecMid <= vecHi is already in order at lo and hi, so
                                // only the median has to fill lo + inc.
                                pVec[lo + inc] = vecMid;
                            }
                        }
                        // pi = > left === < right
                        i = lo + inc;
                        // After the network, pVec[lo] <= pivot <= pVec[hi]. These two slots act as
                        // sentinels: the upward scan stops at hi at the latest and the downward
                        // scan at lo at the latest, so neither scan needs a bounds test. The first
                        // offset tested upward is lo + 2 * inc and the first tested downward is hi
                        // - inc.
                        j = hi;
                        // mid (begin at lo+inc)
                        vecPi = pVec[lo + inc];

                        // Crossing-pointer partition: i stops on a value not below the pivot and j
                        // stops on a value not above it, and the pair is swapped while the
                        // pointers have not crossed. Because both scans stop on values equal to
                        // the pivot, runs of duplicates are split across both parts instead of all
                        // falling on one side.
                        while (true) {
                            // skip all values that don't need moving
                            i += inc;
                            if (pVec[i] < vecPi) continue;
                            // find value that belongs at pi+
                            do {
                                // The do loop moves j before its first test, so a value just
                                // swapped into j is not tested again.
                                j -= inc;
                            } while (pVec[j] > vecPi);
                            // pointer ran over
                            if (j < i) break;
                            // swap
                            vecI = pVec[i];
                            // The swap moves the small value left of i and the large value right
                            // of j. Afterwards everything left of i is <= pivot and everything
                            // right of j is >= pivot.
                            pVec[i] = pVec[j];
                            pVec[j] = vecI;
                        }
                        // The final j stopped on a value <= pivot, so moving that value into lo +
                        // inc, which held the pivot, keeps the left part valid. The pivot is then
                        // written to j, its final sorted position, which neither remaining part
                        // includes.
                        pVec[lo + inc] = pVec[j]; // lo in a[j] pos.
                        pVec[j] = vecPi;          // pivot value to j 
                        // place "larger" on larger side
                        if (hi - i + inc >= j - lo) {
                            if (stack == null) stack = new int[100];
                            // Pushes hi first and the new lo (i) second, matching the pop order in
                            // the insertion branch.
                            stack[++s_quickSortStackPos] = hi;
                            stack[++s_quickSortStackPos] = i;
                            hi = j - inc;
                        } else {
                            if (stack == null) stack = new int[100];
                            // Here the left part lo..j - inc is larger, so it waits on the stack
                            // while i..hi is processed.
                            stack[++s_quickSortStackPos] = j - inc;
                            stack[++s_quickSortStackPos] = lo;
                            lo = i;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same algorithm as the ascending value-only sort with every comparison reversed,
        /// so the largest value ends at lo. Pending ranges go to the thread-static
        /// s_quickSortStackMT instead of a pooled array. That array is created with 100 entries on
        /// the first push and reused by later calls on the same thread.
        /// </summary>
        public static unsafe void QuickSortDescST(UInt32[] vecP, int lo, int hi, int inc)
        {
            System.Diagnostics.Debug.Assert(vecP != null);
            System.Diagnostics.Debug.Assert(lo <= hi);
            System.Diagnostics.Debug.Assert(lo >= 0);
            if (vecP.Length < 2) return;
            // Resets the shared position so that entries left on this thread's stack by an earlier
            // call are ignored.
            s_quickSortStackPos = -1;
            int pi, i, j;
            UInt32 vecLow, vecMid, vecHi;
            fixed (UInt32* pVec = vecP) {
                while (true) {
                    UInt32 vecI, vecPi;
                    // Uses the same short-range cut-off as the ascending sort: at most
                    // s_minimumQuicksortLength elements go to insertion sort.
                    if (hi - lo < Settings.s_minimumQuicksortLength * inc) {
                        // sort small packs 
                        for (i = lo + inc; i <= hi; i += inc) {
                            vecPi = pVec[i];
                            for (j = i - inc; j >= lo; j -= inc) {
                                vecI = pVec[j];
                                // Shifts smaller values right and stops on one that is greater or
                                // equal, building a descending run in which equal values keep
                                // their order.
                                if (vecI >= vecPi) break;
                                pVec[j + inc] = vecI;
                            }
                            pVec[j + inc] = vecPi;
                        }
                        // The sort ends once a finished range finds no pending range.
                        // s_quickSortStackMT is read below only after this call has pushed at
                        // least one pair.
                        if (s_quickSortStackPos < 0) {
                            break;
                        }
                        // Pops lo first and hi second, the reverse of the push order.
                        lo = s_quickSortStackMT[s_quickSortStackPos--];
                        hi = s_quickSortStackMT[s_quickSortStackPos--];
                    } else {
                        // "median-of-3" quick sort
                        // calculate mid index
                        pi = lo + ((hi - lo) / inc / 2) * inc;
                        // load values at lo, pi and hi
                        vecLow = pVec[lo];
                        // pi is the middle element on the stride grid, computed exactly as in the
                        // ascending sort.
                        vecMid = pVec[pi];
                        vecHi = pVec[hi];
                        // move element at lo+inc to mid position:
                        pVec[pi] = pVec[lo + inc];
                        // arrange the three values in sorted order 
                        if (vecLow < vecMid) {
                            // The network writes the largest sample to lo, the median to lo + inc
                            // and the smallest to hi. Here vecLow < vecMid < vecHi, so all three
                            // slots change.
                            if (vecMid < vecHi) {
                                // push high value
                                pVec[hi] = vecLow;        // lo
                                pVec[lo] = vecHi;         // lo +-
                                pVec[lo + inc] = vecMid;  // mid
                            } else if (vecLow < vecHi) {
                                // vecLow < vecHi <= vecMid: vecMid is the largest sample and vecHi
                                // is the median.
                                pVec[lo] = vecMid;        // lo
                                pVec[lo + inc] = vecHi;   // mid 
                                pVec[hi] = vecLow;        // lo +-
                            } else {
                                // swap adjacent 
                                pVec[lo] = vecMid;         // lo
                                // vecHi <= vecLow < vecMid: hi already holds the smallest sample,
                                // so only lo and lo + inc change.
                                pVec[lo + inc] = vecLow;   // mid
                            }
                        } else {
                            // In this branch vecMid <= vecLow. If vecHi is above vecMid, then
                            // vecMid is the smallest sample and goes to hi.
                            if (vecMid < vecHi) {
                                if (vecLow < vecHi) {
                                    // vecMid <= vecLow < vecHi: vecHi moves to lo and vecLow
                                    // becomes the median.
                                    pVec[lo] = vecHi;        // lo
                                    pVec[hi] = vecMid;       // lo +-
                                    pVec[lo + inc] = vecLow; // mid
                                } else {
                                    // vecMid < vecHi <= vecLow: lo keeps vecLow, vecHi is the
                                    // median and vecMid goes to hi.
                                    pVec[hi] = vecMid;        // lo
                                    pVec[lo + inc] = vecHi;   // mid
                                }
                            } else {
                                // vecHi <= vecMid <= vecLow is already ordered, so only the median
                                // fills lo + inc.
                                pVec[lo + inc] = vecMid;
                            }
                        }
                        // pi = > left === < right
                        i = lo + inc;
                        // Now pVec[lo] >= pivot >= pVec[hi], so these two slots bound the scans
                        // below as sentinels, in mirror image of the ascending sort.
                        j = hi;
                        // mid (begin at lo+inc)
                        vecPi = pVec[lo + inc];

                        // i skips values above the pivot and j skips values below it. The values
                        // they stop on are swapped until the pointers cross, and both scans stop
                        // on values equal to the pivot.
                        while (true) {
                            // skip all values that don't need moving
                            i += inc;
                            if (pVec[i] > vecPi) continue;
                            // find value that belongs at pi+
                            do {
                                j -= inc;
                            } while (pVec[j] < vecPi);
                            // pointer ran over
                            if (j < i) break;
                            // swap
                            vecI = pVec[i];
                            pVec[i] = pVec[j];
                            pVec[j] = vecI;
                        }
                        // pVec[j] is >= pivot, so it can sit at lo + inc in the left,
                        // larger-valued part. The pivot then takes j, its final position.
                        pVec[lo + inc] = pVec[j]; // lo in a[j] pos.
                        pVec[j] = vecPi;          // pivot value to j 
                        // place "larger" on larger side
                        if (hi - i + inc >= j - lo) {
                            // The array is created once per thread, and later calls on the same
                            // thread reuse it.
                            if (s_quickSortStackMT == null) s_quickSortStackMT = new int[100];
                            s_quickSortStackMT[++s_quickSortStackPos] = hi;
                            s_quickSortStackMT[++s_quickSortStackPos] = i;
                            hi = j - inc;
                        } else {
                            if (s_quickSortStackMT == null) s_quickSortStackMT = new int[100];
                            s_quickSortStackMT[++s_quickSortStackPos] = j - inc;
                            s_quickSortStackMT[++s_quickSortStackPos] = lo;
                            lo = i;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ascending sort of the strided slice that repeats every move made in vecP on idxP at the
        /// same offsets, so each double stays paired with the value it started beside. Only vecP
        /// values are compared; the doubles are moved but never compared. idxP has to cover every
        /// offset up to hi, because both arrays are accessed through unchecked pointers. Pending
        /// ranges go on s_quickSortStackMT.
        /// </summary>
        public static unsafe void QuickSortAscIDXST(UInt32[] vecP, double[] idxP, int lo, int hi, int inc)
        {
            System.Diagnostics.Debug.Assert(vecP != null);
            System.Diagnostics.Debug.Assert(lo <= hi);
            System.Diagnostics.Debug.Assert(lo >= 0);
            if (vecP.Length < 2) return;
            s_quickSortStackPos = -1;
            int pi, i, j;
            UInt32 vecLow, vecMid, vecHi;
            // Each idx local mirrors the vec local with the matching name. idxIdx holds the double
            // of the element being inserted or of the pivot.
            double idxLow, idxMid, idxHi, idxIdx;
            // Both arrays are pinned for the whole sort, so that one offset addresses a value and
            // its partner double.
            fixed (double* pIdx = idxP) {
                fixed (UInt32* pVec = vecP) {
                    while (true) {
                        UInt32 vecI, vecPi;
                        if (hi - lo < Settings.s_minimumQuicksortLength * inc) {
                            // sort small packs 
                            for (i = lo + inc; i <= hi; i += inc) {
                                vecPi = pVec[i];
                                // The double travels with the value being inserted and is written
                                // back at the same final offset.
                                idxIdx = pIdx[i];
                                for (j = i - inc; j >= lo; j -= inc) {
                                    vecI = pVec[j];
                                    if (vecI <= vecPi) break;
                                    pVec[j + inc] = vecI;
                                    // Every value shifted one stride right takes its partner
                                    // double along.
                                    pIdx[j + inc] = pIdx[j];
                                }
                                pVec[j + inc] = vecPi;
                                pIdx[j + inc] = idxIdx;
                            }
                            if (s_quickSortStackPos < 0) {
                                break;
                            }
                            lo = s_quickSortStackMT[s_quickSortStackPos--];
                            hi = s_quickSortStackMT[s_quickSortStackPos--];
                        } else {
                            // "median-of-3" quick sort
                            // calculate mid index
                            pi = lo + ((hi - lo) / inc / 2) * inc;
                            // load values at lo, pi and hi (from both vectors)
                            vecLow = pVec[lo];
                            vecMid = pVec[pi];
                            vecHi = pVec[hi];
                            // The three partner doubles are saved before any slot is overwritten,
                            // just like the sample values.
                            idxLow = pIdx[lo];
                            idxMid = pIdx[pi];
                            idxHi = pIdx[hi];
                            // move element at lo+inc to mid position:
                            pVec[pi] = pVec[lo + inc];
                            // The double at lo + inc moves to pi together with its value.
                            pIdx[pi] = pIdx[lo + inc];
                            // arrange the three values in sorted order 
                            if (vecLow > vecMid) {
                                // Each branch below writes the same slot assignments to pIdx as to
                                // pVec, so every double stays with its value through the
                                // median-of-three step.
                                if (vecLow > vecHi) {
                                    if (vecHi > vecMid) {
                                        // push high values
                                        pVec[hi] = vecLow;        // lo
                                        pVec[lo] = vecMid;        // lo +-
                                        pVec[lo + inc] = vecHi;   // mid
                                        pIdx[hi] = idxLow;        // dto. for indices
                                        pIdx[lo] = idxMid;
                                        pIdx[lo + inc] = idxHi;
                                    } else {
                                        // push high value
                                        pVec[hi] = vecLow;        // lo
                                        pVec[lo] = vecHi;         // lo +-
                                        pVec[lo + inc] = vecMid;  // mid
                                        pIdx[hi] = idxLow;
                                        pIdx[lo] = idxHi;
                                        pIdx[lo + inc] = idxMid;
                                    }
                                } else {
                                    // swap adjacent 
                                    pVec[lo] = vecMid;         // lo
                                    pVec[lo + inc] = vecLow;   // mid
                                    pIdx[lo] = idxMid;
                                    pIdx[lo + inc] = idxLow;
                                }
                            } else {
                                // vecLow <= vecMid and vecMid > vecHi: vecMid and its double go to
                                // hi.
                                if (vecMid > vecHi) {
                                    pVec[hi] = vecMid;
                                    pIdx[hi] = idxMid;
                                    if (vecHi > vecLow) {
                                        pVec[lo + inc] = vecHi;
                                        pIdx[lo + inc] = idxHi;
                                    } else {
                                        pVec[lo + inc] = vecLow;
                                        pVec[lo] = vecHi;
                                        pIdx[lo + inc] = idxLow;
                                        pIdx[lo] = idxHi;
                                    }
                                } else {
                                    // The samples are already in order, so the median and its
                                    // double fill lo + inc.
                                    pVec[lo + inc] = vecMid;
                                    pIdx[lo + inc] = idxMid;
                                }
                            }
                            // pi = > left === < right
                            i = lo + inc;
                            j = hi;
                            // mid (begin at lo+inc)
                            vecPi = pVec[lo + inc];
                            // Keeps the pivot's double so it can be written next to the pivot at
                            // its final slot.
                            idxIdx = pIdx[lo + inc];

                            while (true) {
                                // skip all values that don't need moving
                                i += inc;
                                if (pVec[i] < vecPi) continue;
                                // find value that belongs at pi+
                                do {
                                    j -= inc;
                                } while (pVec[j] > vecPi);
                                // pointer ran over
                                if (j < i) break;
                                // swap
                                vecI = pVec[i];
                                // idxLow is reused as the temporary for swapping doubles, because
                                // the sample it held is no longer needed.
                                idxLow = pIdx[i];
                                pVec[i] = pVec[j];
                                pVec[j] = vecI;
                                pIdx[i] = pIdx[j];
                                pIdx[j] = idxLow;
                            }
                            pVec[lo + inc] = pVec[j]; // lo in a[j] pos.
                            pVec[j] = vecPi;          // pivot value to j 
                            // The double from j moves to lo + inc with its value, and the pivot's
                            // double follows the pivot to j.
                            pIdx[lo + inc] = pIdx[j]; // lo in a[j] pos.
                            pIdx[j] = idxIdx;          // pivot value to j 
                            // place "larger" on larger side
                            if (hi - i + inc >= j - lo) {
                                if (s_quickSortStackMT == null) s_quickSortStackMT = new int[100];
                                s_quickSortStackMT[++s_quickSortStackPos] = hi;
                                s_quickSortStackMT[++s_quickSortStackPos] = i;
                                hi = j - inc;
                            } else {
                                if (s_quickSortStackMT == null) s_quickSortStackMT = new int[100];
                                s_quickSortStackMT[++s_quickSortStackPos] = j - inc;
                                s_quickSortStackMT[++s_quickSortStackPos] = lo;
                                lo = i;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Descending counterpart of the index-carrying sort: comparisons are reversed so the
        /// largest value ends at lo, and idxP receives every move made in vecP at the same offsets.
        /// Pending ranges use the thread-static s_quickSortStackMT.
        /// </summary>
        public static unsafe void QuickSortDescIDXST(UInt32[] vecP, double[] idxP, int lo, int hi, int inc)
        {
            System.Diagnostics.Debug.Assert(vecP != null);
            System.Diagnostics.Debug.Assert(lo <= hi);
            System.Diagnostics.Debug.Assert(lo >= 0);
            if (vecP.Length < 2) return;
            s_quickSortStackPos = -1;
            int pi, i, j;
            UInt32 vecLow, vecMid, vecHi;
            double idxLow, idxMid, idxHi, idxIdx;
            fixed (double* pIdx = idxP) {
                fixed (UInt32* pVec = vecP) {
                    while (true) {
                        UInt32 vecI, vecPi;
                        if (hi - lo < Settings.s_minimumQuicksortLength * inc) {
                            // sort small packs 
                            for (i = lo + inc; i <= hi; i += inc) {
                                vecPi = pVec[i];
                                idxIdx = pIdx[i];
                                for (j = i - inc; j >= lo; j -= inc) {
                                    vecI = pVec[j];
                                    // Stops on a value greater or equal, so the run grows in
                                    // descending order. The double shifts with each moved value.
                                    if (vecI >= vecPi) break;
                                    pVec[j + inc] = vecI;
                                    pIdx[j + inc] = pIdx[j];
                                }
                                pVec[j + inc] = vecPi;
                                pIdx[j + inc] = idxIdx;
                            }
                            if (s_quickSortStackPos < 0) {
                                break;
                            }
                            // Pops lo then hi of the next pending range from the thread-static
                            // stack.
                            lo = s_quickSortStackMT[s_quickSortStackPos--];
                            hi = s_quickSortStackMT[s_quickSortStackPos--];
                        } else {
                            // "median-of-3" quick sort
                            // calculate mid index
                            pi = lo + ((hi - lo) / inc / 2) * inc;
                            // load values at lo, pi and hi
                            vecLow = pVec[lo];
                            vecMid = pVec[pi];
                            vecHi = pVec[hi];
                            idxLow = pIdx[lo];
                            idxMid = pIdx[pi];
                            idxHi = pIdx[hi];
                            // move element at lo+inc to mid position:
                            pVec[pi] = pVec[lo + inc];
                            pIdx[pi] = pIdx[lo + inc];
                            // arrange the three values in sorted order 
                            if (vecLow < vecMid) {
                                // Writes the largest sample to lo, the median to lo + inc and the
                                // smallest to hi, with each double following its value. Here
                                // vecLow < vecMid < vecHi.
                                if (vecMid < vecHi) {
                                    // push high value
                                    pVec[hi] = vecLow;        // lo
                                    pVec[lo] = vecHi;         // lo +-
                                    pVec[lo + inc] = vecMid;  // mid
                                    pIdx[hi] = idxLow;
                                    pIdx[lo] = idxHi;
                                    pIdx[lo + inc] = idxMid;
                                } else if (vecLow < vecHi) {
                                    // vecLow < vecHi <= vecMid: vecMid and its double go to lo,
                                    // vecLow and its double go to hi.
                                    pVec[lo] = vecMid;        // lo
                                    pVec[lo + inc] = vecHi;   // mid 
                                    pVec[hi] = vecLow;        // lo +-
                                    pIdx[lo] = idxMid;
                                    pIdx[lo + inc] = idxHi;
                                    pIdx[hi] = idxLow;
                                } else {
                                    // swap adjacent 
                                    pVec[lo] = vecMid;         // lo
                                    pVec[lo + inc] = vecLow;   // mid
                                    pIdx[lo] = idxMid;
                                    pIdx[lo + inc] = idxLow;
                                }
                            } else {
                                // vecMid <= vecLow here. If vecHi is above vecMid, then vecMid is
                                // the smallest sample and goes to hi with its double.
                                if (vecMid < vecHi) {
                                    if (vecLow < vecHi) {
                                        pVec[lo] = vecHi;        // lo
                                        pVec[hi] = vecMid;       // lo +-
                                        pVec[lo + inc] = vecLow; // mid
                                        pIdx[lo] = idxHi;
                                        pIdx[hi] = idxMid;
                                        pIdx[lo + inc] = idxLow;
                                    } else {
                                        pVec[hi] = vecMid;        // lo
                                        pVec[lo + inc] = vecHi;   // mid
                                        pIdx[hi] = idxMid;
                                        pIdx[lo + inc] = idxHi;
                                    }
                                } else {
                                    pVec[lo + inc] = vecMid;
                                    pIdx[lo + inc] = idxMid;
                                }
                            }
                            // pi = > left === < right
                            i = lo + inc;
                            j = hi;
                            // mid (begin at lo+inc)
                            vecPi = pVec[lo + inc];
                            // Saves the pivot's double for the final placement at j.
                            idxIdx = pIdx[lo + inc];

                            while (true) {
                                // skip all values that don't need moving
                                i += inc;
                                // Values above the pivot already belong on the left in descending
                                // order and are skipped.
                                if (pVec[i] > vecPi) continue;
                                // find value that belongs at pi+
                                do {
                                    j -= inc;
                                } while (pVec[j] < vecPi);
                                // pointer ran over
                                if (j < i) break;
                                // swap
                                vecI = pVec[i];
                                // Swaps the doubles at i and j in the same step as the values,
                                // using idxLow as the temporary.
                                idxLow = pIdx[i];
                                pVec[i] = pVec[j];
                                pVec[j] = vecI;
                                pIdx[i] = pIdx[j];
                                pIdx[j] = idxLow;
                            }
                            pVec[lo + inc] = pVec[j]; // lo in a[j] pos.
                            pVec[j] = vecPi;          // pivot value to j 
                            // Completes the pivot placement for the doubles, mirroring the two
                            // value writes.
                            pIdx[lo + inc] = pIdx[j]; // lo in a[j] pos.
                            pIdx[j] = idxIdx;          // pivot value to j 
                            // place "larger" on larger side
                            if (hi - i + inc >= j - lo) {
                                if (s_quickSortStackMT == null) s_quickSortStackMT = new int[100];
                                s_quickSortStackMT[++s_quickSortStackPos] = hi;
                                s_quickSortStackMT[++s_quickSortStackPos] = i;
                                hi = j - inc;
                            } else {
                                if (s_quickSortStackMT == null) s_quickSortStackMT = new int[100];
                                s_quickSortStackMT[++s_quickSortStackPos] = j - inc;
                                s_quickSortStackMT[++s_quickSortStackPos] = lo;
                                lo = i;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region UInt16
        /// <summary>
        /// UInt16 version of the pooled-stack ascending sort. It matches the UInt32 overload step
        /// for step; only the element type differs, and unsigned 16-bit comparisons give plain
        /// numeric order.
        /// </summary>
        public static unsafe void QuickSortAscST(UInt16[] vecP, int lo, int hi, int inc)
        {
            System.Diagnostics.Debug.Assert(vecP != null);
            System.Diagnostics.Debug.Assert(lo <= hi);
            System.Diagnostics.Debug.Assert(lo >= 0);
            if (vecP.Length < 2) return;
            int pi, i, j;
            // Two ints per pending range, sized from the recursion-depth setting, since the
            // smaller part is always handled first.
            int[] stack = ILMemoryPool.Pool.New<int>(Settings.s_maxSafeQuicksortRecursionDepth * 2);
            s_quickSortStackPos = -1;
            UInt16 vecLow, vecMid, vecHi;
            fixed (UInt16* pVec = vecP) {
                while (true) {
                    UInt16 vecI, vecPi;
                    // At most s_minimumQuicksortLength elements, computed as (hi - lo) / inc + 1,
                    // are sorted by insertion.
                    if (hi - lo < Settings.s_minimumQuicksortLength * inc) {
                        // sort small packs 
                        for (i = lo + inc; i <= hi; i += inc) {
                            vecPi = pVec[i];
                            for (j = i - inc; j >= lo; j -= inc) {
                                vecI = pVec[j];
                                // Stops on a value that is not larger, which keeps equal values in
                                // order while shifting larger ones one stride right.
                                if (vecI <= vecPi) break;
                                pVec[j + inc] = vecI;
                            }
                            pVec[j + inc] = vecPi;
                        }
                        if (s_quickSortStackPos < 0) {
                            break;
                        }
                        // Restores lo and hi from a pair that was pushed as hi then lo.
                        lo = stack[s_quickSortStackPos--];
                        hi = stack[s_quickSortStackPos--];
                    } else {
                        // "median-of-3" quick sort
                        // calculate mid index
                        pi = lo + ((hi - lo) / inc / 2) * inc;
                        // load values at lo, pi and hi 
                        vecLow = pVec[lo];
                        // Samples the middle element on the stride grid, after which lo + inc is
                        // freed by moving its value to pi.
                        vecMid = pVec[pi];
                        vecHi = pVec[hi];
                        // move element at lo+inc to mid position:
                        pVec[pi] = pVec[lo + inc];
                        // arrange the three values in sorted order
                        if (vecLow > vecMid) {
                            if (vecLow > vecHi) {
                                // vecMid < vecHi < vecLow puts vecMid at lo, vecHi at lo + inc and
                                // vecLow at hi. Otherwise vecHi <= vecMid and the roles of vecHi
                                // and vecMid swap.
                                if (vecHi > vecMid) {
                                    // push high value
                                    pVec[hi] = vecLow;        // lo
                                    pVec[lo] = vecMid;        // lo +-
                                    pVec[lo + inc] = vecHi;   // mid
                                } else {
                                    // push high value
                                    pVec[hi] = vecLow;        // lo
                                    pVec[lo] = vecHi;         // lo +-
                                    pVec[lo + inc] = vecMid;  // mid
                                }
                            } else {
                                // swap adjacent 
                                pVec[lo] = vecMid;         // lo
                                pVec[lo + inc] = vecLow;   // mid
                            }
                        } else {
                            // vecLow <= vecMid here. If vecMid exceeds vecHi, it is the largest
                            // sample and goes to hi.
                            if (vecMid > vecHi) {
                                pVec[hi] = vecMid;
                                if (vecHi > vecLow) {
                                    pVec[lo + inc] = vecHi;
                                } else {
                                    pVec[lo + inc] = vecLow;
                                    pVec[lo] = vecHi;
                                }
                            } else {
                                pVec[lo + inc] = vecMid;
                            }
                        }
                        // pi = > left === < right
                        i = lo + inc;
                        j = hi;
                        // mid (begin at lo+inc)
                        vecPi = pVec[lo + inc];

                        while (true) {
                            // skip all values that don't need moving
                            i += inc;
                            // Values below the pivot stay on the left; the sentinel at hi
                            // guarantees that this scan stops.
                            if (pVec[i] < vecPi) continue;
                            // find value that belongs at pi+
                            do {
                                j -= inc;
                            } while (pVec[j] > vecPi);
                            // pointer ran over
                            if (j < i) break;
                            // swap
                            vecI = pVec[i];
                            pVec[i] = pVec[j];
                            pVec[j] = vecI;
                        }
                        // The value at j is <= pivot and refills lo + inc, and the pivot settles
                        // at j.
                        pVec[lo + inc] = pVec[j]; // lo in a[j] pos.
                        pVec[j] = vecPi;          // pivot value to j 
                        // place "larger" on larger side
                        if (hi - i + inc >= j - lo) {
                            if (stack == null) stack = new int[100];
                            stack[++s_quickSortStackPos] = hi;
                            stack[++s_quickSortStackPos] = i;
                            hi = j - inc;
                        } else {
                            if (stack == null) stack = new int[100];
                            stack[++s_quickSortStackPos] = j - inc;
                            stack[++s_quickSortStackPos] = lo;
                            lo = i;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// UInt16 version of the descending sort. Comparisons are reversed and pending ranges use
        /// the thread-static s_quickSortStackMT.
        /// </summary>
        public static unsafe void QuickSortDescST(UInt16[] vecP, int lo, int hi, int inc)
        {
            System.Diagnostics.Debug.Assert(vecP != null);
            System.Diagnostics.Debug.Assert(lo <= hi);
            System.Diagnostics.Debug.Assert(lo >= 0);
            if (vecP.Length < 2) return;
            s_quickSortStackPos = -1;
            int pi, i, j;
            UInt16 vecLow, vecMid, vecHi;
            fixed (UInt16* pVec = vecP) {
                while (true) {
                    UInt16 vecI, vecPi;
                    if (hi - lo < Settings.s_minimumQuicksortLength * inc) {
                        // sort small packs 
                        for (i = lo + inc; i <= hi; i += inc) {
                            vecPi = pVec[i];
                            for (j = i - inc; j >= lo; j -= inc) {
                                vecI = pVec[j];
                                // Stops on a greater or equal value so the run stays descending.
                                if (vecI >= vecPi) break;
                                pVec[j + inc] = vecI;
                            }
                            pVec[j + inc] = vecPi;
                        }
                        if (s_quickSortStackPos < 0) {
                            break;
                        }
                        // Pops the next pending range, lo first and hi second.
                        lo = s_quickSortStackMT[s_quickSortStackPos--];
                        hi = s_quickSortStackMT[s_quickSortStackPos--];
                    } else {
                        // "median-of-3" quick sort
                        // calculate mid index
                        pi = lo + ((hi - lo) / inc / 2) * inc;
                        // load values at lo, pi and hi
                        vecLow = pVec[lo];
                        vecMid = pVec[pi];
                        vecHi = pVec[hi];
                        // move element at lo+inc to mid position:
                        pVec[pi] = pVec[lo + inc];
                        // arrange the three values in sorted order 
                        if (vecLow < vecMid) {
                            // The largest sample goes to lo and the smallest to hi. Here vecLow <
                            // vecMid < vecHi.
                            if (vecMid < vecHi) {
                                // push high value
                                pVec[hi] = vecLow;        // lo
                                pVec[lo] = vecHi;         // lo +-
                                pVec[lo + inc] = vecMid;  // mid
                            } else if (vecLow < vecHi) {
                                pVec[lo] = vecMid;        // lo
                                pVec[lo + inc] = vecHi;   // mid 
                                pVec[hi] = vecLow;        // lo +-
                            } else {
                                // swap adjacent 
                                pVec[lo] = vecMid;         // lo
                                pVec[lo + inc] = vecLow;   // mid
                            }
                        } else {
                            // vecMid <= vecLow here. If vecHi is above vecMid, vecMid is the
                            // smallest sample and goes to hi.
                            if (vecMid < vecHi) {
                                if (vecLow < vecHi) {
                                    pVec[lo] = vecHi;        // lo
                                    pVec[hi] = vecMid;       // lo +-
                                    pVec[lo + inc] = vecLow; // mid
                                } else {
                                    pVec[hi] = vecMid;        // lo
                                    pVec[lo + inc] = vecHi;   // mid
                                }
                            } else {
                                pVec[lo + inc] = vecMid;
                            }
                        }
                        // pi = > left === < right
                        i = lo + inc;
                        j = hi;
                        // mid (begin at lo+inc)
                        vecPi = pVec[lo + inc];

                        while (true) {
                            // skip all values that don't need moving
                            i += inc;
                            // Values above the pivot are already on the correct side for
                            // descending order.
                            if (pVec[i] > vecPi) continue;
                            // find value that belongs at pi+
                            do {
                                j -= inc;
                            } while (pVec[j] < vecPi);
                            // pointer ran over
                            if (j < i) break;
                            // swap
                            vecI = pVec[i];
                            pVec[i] = pVec[j];
                            pVec[j] = vecI;
                        }
                        // The value at j is >= pivot, so it fits at lo + inc, and the pivot takes
                        // j.
                        pVec[lo + inc] = pVec[j]; // lo in a[j] pos.
                        pVec[j] = vecPi;          // pivot value to j 
                        // place "larger" on larger side
                        if (hi - i + inc >= j - lo) {
                            if (s_quickSortStackMT == null) s_quickSortStackMT = new int[100];
                            s_quickSortStackMT[++s_quickSortStackPos] = hi;
                            s_quickSortStackMT[++s_quickSortStackPos] = i;
                            hi = j - inc;
                        } else {
                            if (s_quickSortStackMT == null) s_quickSortStackMT = new int[100];
                            s_quickSortStackMT[++s_quickSortStackPos] = j - inc;
                            s_quickSortStackMT[++s_quickSortStackPos] = lo;
                            lo = i;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// UInt16 version of the index-carrying ascending sort. Every write to vecP is repeated on
        /// idxP at the same offset, and only the UInt16 values are compared.
        /// </summary>
        public static unsafe void QuickSortAscIDXST(UInt16[] vecP, double[] idxP, int lo, int hi, int inc)
        {
            System.Diagnostics.Debug.Assert(vecP != null);
            System.Diagnostics.Debug.Assert(lo <= hi);
            System.Diagnostics.Debug.Assert(lo >= 0);
            if (vecP.Length < 2) return;
            s_quickSortStackPos = -1;
            int pi, i, j;
            UInt16 vecLow, vecMid, vecHi;
            double idxLow, idxMid, idxHi, idxIdx;
            fixed (double* pIdx = idxP) {
                fixed (UInt16* pVec = vecP) {
                    while (true) {
                        UInt16 vecI, vecPi;
                        if (hi - lo < Settings.s_minimumQuicksortLength * inc) {
                            // sort small packs 
                            for (i = lo + inc; i <= hi; i += inc) {
                                vecPi = pVec[i];
                                // The inserted value's double is carried in idxIdx and written at
                                // the same final offset.
                                idxIdx = pIdx[i];
                                for (j = i - inc; j >= lo; j -= inc) {
                                    vecI = pVec[j];
                                    if (vecI <= vecPi) break;
                                    pVec[j + inc] = vecI;
                                    // Each shifted value takes its double along.
                                    pIdx[j + inc] = pIdx[j];
                                }
                                pVec[j + inc] = vecPi;
                                pIdx[j + inc] = idxIdx;
                            }
                            if (s_quickSortStackPos < 0) {
                                break;
                            }
                            lo = s_quickSortStackMT[s_quickSortStackPos--];
                            hi = s_quickSortStackMT[s_quickSortStackPos--];
                        } else {
                            // "median-of-3" quick sort
                            // calculate mid index
                            pi = lo + ((hi - lo) / inc / 2) * inc;
                            // load values at lo, pi and hi (from both vectors)
                            vecLow = pVec[lo];
                            vecMid = pVec[pi];
                            vecHi = pVec[hi];
                            // The doubles at lo, pi and hi are saved before any write, matching
                            // the value samples.
                            idxLow = pIdx[lo];
                            idxMid = pIdx[pi];
                            idxHi = pIdx[hi];
                            // move element at lo+inc to mid position:
                            pVec[pi] = pVec[lo + inc];
                            // Moves the lo + inc double to pi together with its value.
                            pIdx[pi] = pIdx[lo + inc];
                            // arrange the three values in sorted order 
                            if (vecLow > vecMid) {
                                if (vecLow > vecHi) {
                                    if (vecHi > vecMid) {
                                        // push high values
                                        pVec[hi] = vecLow;        // lo
                                        pVec[lo] = vecMid;        // lo +-
                                        pVec[lo + inc] = vecHi;   // mid
                                        pIdx[hi] = idxLow;        // dto. for indices
                                        pIdx[lo] = idxMid;
                                        pIdx[lo + inc] = idxHi;
                                    } else {
                                        // push high value
                                        pVec[hi] = vecLow;        // lo
                                        pVec[lo] = vecHi;         // lo +-
                                        pVec[lo + inc] = vecMid;  // mid
                                        pIdx[hi] = idxLow;
                                        pIdx[lo] = idxHi;
                                        pIdx[lo + inc] = idxMid;
                                    }
                                } else {
                                    // swap adjacent 
                                    pVec[lo] = vecMid;         // lo
                                    pVec[lo + inc] = vecLow;   // mid
                                    pIdx[lo] = idxMid;
                                    pIdx[lo + inc] = idxLow;
                                }
                            } else {
                                // vecMid exceeds vecHi and is at least vecLow, so vecMid and its
                                // double go to hi.
                                if (vecMid > vecHi) {
                                    pVec[hi] = vecMid;
                                    pIdx[hi] = idxMid;
                                    if (vecHi > vecLow) {
                                        pVec[lo + inc] = vecHi;
                                        pIdx[lo + inc] = idxHi;
                                    } else {
                                        pVec[lo + inc] = vecLow;
                                        pVec[lo] = vecHi;
                                        pIdx[lo + inc] = idxLow;
                                        pIdx[lo] = idxHi;
                                    }
                                } else {
                                    pVec[lo + inc] = vecMid;
                                    pIdx[lo + inc] = idxMid;
                                }
                            }
                            // pi = > left === < right
                            i = lo + inc;
                            j = hi;
                            // mid (begin at lo+inc)
                            vecPi = pVec[lo + inc];
                            // The pivot's double is held for the final write at j.
                            idxIdx = pIdx[lo + inc];

                            while (true) {
                                // skip all values that don't need moving
                                i += inc;
                                if (pVec[i] < vecPi) continue;
                                // find value that belongs at pi+
                                do {
                                    j -= inc;
                                } while (pVec[j] > vecPi);
                                // pointer ran over
                                if (j < i) break;
                                // swap
                                vecI = pVec[i];
                                // idxLow serves as the temporary while the doubles at i and j are
                                // swapped.
                                idxLow = pIdx[i];
                                pVec[i] = pVec[j];
                                pVec[j] = vecI;
                                pIdx[i] = pIdx[j];
                                pIdx[j] = idxLow;
                            }
                            pVec[lo + inc] = pVec[j]; // lo in a[j] pos.
                            pVec[j] = vecPi;          // pivot value to j 
                            // Applies the pivot placement to the doubles: the double at j moves to
                            // lo + inc and the pivot's double goes to j.
                            pIdx[lo + inc] = pIdx[j]; // lo in a[j] pos.
                            pIdx[j] = idxIdx;          // pivot value to j 
                            // place "larger" on larger side
                            if (hi - i + inc >= j - lo) {
                                if (s_quickSortStackMT == null) s_quickSortStackMT = new int[100];
                                s_quickSortStackMT[++s_quickSortStackPos] = hi;
                                s_quickSortStackMT[++s_quickSortStackPos] = i;
                                hi = j - inc;
                            } else {
                                if (s_quickSortStackMT == null) s_quickSortStackMT = new int[100];
                                s_quickSortStackMT[++s_quickSortStackPos] = j - inc;
                                s_quickSortStackMT[++s_quickSortStackPos] = lo;
                                lo = i;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// UInt16 version of the index-carrying descending sort. Comparisons are reversed, doubles
        /// follow every move, and the thread-static stack holds pending ranges.
        /// </summary>
        public static unsafe void QuickSortDescIDXST(UInt16[] vecP, double[] idxP, int lo, int hi, int inc)
        {
            System.Diagnostics.Debug.Assert(vecP != null);
            System.Diagnostics.Debug.Assert(lo <= hi);
            System.Diagnostics.Debug.Assert(lo >= 0);
            if (vecP.Length < 2) return;
            s_quickSortStackPos = -1;
            int pi, i, j;
            UInt16 vecLow, vecMid, vecHi;
            double idxLow, idxMid, idxHi, idxIdx;
            fixed (double* pIdx = idxP) {
                fixed (UInt16* pVec = vecP) {
                    while (true) {
                        UInt16 vecI, vecPi;
                        if (hi - lo < Settings.s_minimumQuicksortLength * inc) {
                            // sort small packs 
                            for (i = lo + inc; i <= hi; i += inc) {
                                vecPi = pVec[i];
                                // The double of the value being inserted is held while
                                // larger-or-equal values are searched to its left.
                                idxIdx = pIdx[i];
                                for (j = i - inc; j >= lo; j -= inc) {
                                    vecI = pVec[j];
                                    if (vecI >= vecPi) break;
                                    pVec[j + inc] = vecI;
                                    // Each value shifted one stride right takes its double along.
                                    pIdx[j + inc] = pIdx[j];
                                }
                                pVec[j + inc] = vecPi;
                                pIdx[j + inc] = idxIdx;
                            }
                            if (s_quickSortStackPos < 0) {
                                break;
                            }
                            // Pops lo first and hi second from the pair pushed as hi then lo.
                            lo = s_quickSortStackMT[s_quickSortStackPos--];
                            hi = s_quickSortStackMT[s_quickSortStackPos--];
                        } else {
                            // "median-of-3" quick sort
                            // calculate mid index
                            pi = lo + ((hi - lo) / inc / 2) * inc;
                            // load values at lo, pi and hi
                            vecLow = pVec[lo];
                            vecMid = pVec[pi];
                            vecHi = pVec[hi];
                            // The three sample doubles are captured before the median network
                            // writes any slot.
                            idxLow = pIdx[lo];
                            idxMid = pIdx[pi];
                            idxHi = pIdx[hi];
                            // move element at lo+inc to mid position:
                            pVec[pi] = pVec[lo + inc];
                            pIdx[pi] = pIdx[lo + inc];
                            // arrange the three values in sorted order 
                            if (vecLow < vecMid) {
                                // With vecLow < vecMid < vecHi, the network reverses all three
                                // slots: vecHi goes to lo, vecMid to lo + inc and vecLow to hi,
                                // each with its double.
                                if (vecMid < vecHi) {
                                    // push high value
                                    pVec[hi] = vecLow;        // lo
                                    pVec[lo] = vecHi;         // lo +-
                                    pVec[lo + inc] = vecMid;  // mid
                                    pIdx[hi] = idxLow;
                                    pIdx[lo] = idxHi;
                                    pIdx[lo + inc] = idxMid;
                                } else if (vecLow < vecHi) {
                                    pVec[lo] = vecMid;        // lo
                                    pVec[lo + inc] = vecHi;   // mid 
                                    pVec[hi] = vecLow;        // lo +-
                                    pIdx[lo] = idxMid;
                                    pIdx[lo + inc] = idxHi;
                                    pIdx[hi] = idxLow;
                                } else {
                                    // swap adjacent 
                                    pVec[lo] = vecMid;         // lo
                                    pVec[lo + inc] = vecLow;   // mid
                                    pIdx[lo] = idxMid;
                                    pIdx[lo + inc] = idxLow;
                                }
                            } else {
                                // vecMid <= vecLow here. If vecHi is above vecMid, vecMid and its
                                // double go to hi as the smallest sample.
                                if (vecMid < vecHi) {
                                    if (vecLow < vecHi) {
                                        pVec[lo] = vecHi;        // lo
                                        pVec[hi] = vecMid;       // lo +-
                                        pVec[lo + inc] = vecLow; // mid
                                        pIdx[lo] = idxHi;
                                        pIdx[hi] = idxMid;
                                        pIdx[lo + inc] = idxLow;
                                    } else {
                                        pVec[hi] = vecMid;        // lo
                                        pVec[lo + inc] = vecHi;   // mid
                                        pIdx[hi] = idxMid;
                                        pIdx[lo + inc] = idxHi;
                                    }
                                } else {
                                    pVec[lo + inc] = vecMid;
                                    pIdx[lo + inc] = idxMid;
                                }
                            }
                            // pi = > left === < right
                            i = lo + inc;
                            j = hi;
                            // mid (begin at lo+inc)
                            vecPi = pVec[lo + inc];
                            // Saves the pivot's double for the final write at j.
                            idxIdx = pIdx[lo + inc];

                            while (true) {
                                // skip all values that don't need moving
                                i += inc;
                                // Values above the pivot are skipped; the sentinel at hi, which is
                                // <= pivot, stops this scan.
                                if (pVec[i] > vecPi) continue;
                                // find value that belongs at pi+
                                do {
                                    j -= inc;
                                } while (pVec[j] < vecPi);
                                // pointer ran over
                                if (j < i) break;
                                // swap
                                vecI = pVec[i];
                                idxLow = pIdx[i];
                                pVec[i] = pVec[j];
                                pVec[j] = vecI;
                                pIdx[i] = pIdx[j];
                                pIdx[j] = idxLow;
                            }
                            pVec[lo + inc] = pVec[j]; // lo in a[j] pos.
                            pVec[j] = vecPi;          // pivot value to j 
                            // The double from j moves to lo + inc with its value, and the pivot's
                            // double goes to j.
                            pIdx[lo + inc] = pIdx[j]; // lo in a[j] pos.
                            pIdx[j] = idxIdx;          // pivot value to j 
                            // place "larger" on larger side
                            if (hi - i + inc >= j - lo) {
                                if (s_quickSortStackMT == null) s_quickSortStackMT = new int[100];
                                s_quickSortStackMT[++s_quickSortStackPos] = hi;
                                s_quickSortStackMT[++s_quickSortStackPos] = i;
                                hi = j - inc;
                            } else {
                                if (s_quickSortStackMT == null) s_quickSortStackMT = new int[100];
                                s_quickSortStackMT[++s_quickSortStackPos] = j - inc;
                                s_quickSortStackMT[++s_quickSortStackPos] = lo;
                                lo = i;
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
