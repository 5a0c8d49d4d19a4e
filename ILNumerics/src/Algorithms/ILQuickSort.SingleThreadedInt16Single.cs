using System.Runtime.CompilerServices;

namespace ILNumerics.Algorithms
{
    /// <summary>
    /// Internal class implementing different variants of Quicksort.
    /// <para>The variantes are based on different types given. Each type
    /// can be porcessed in ascending or descending order.</para>
    /// <para>Additionally, one might return an index vector containing the sort 
    /// order after processing. To quicksort an index vector along a given vector
    /// call the <b>QuickSortXXXIDX()</b> function with <b>idxP</b> set to the
    /// index vector to be processed and <b>vecP</b> set to the given vector which
    /// together with <b>idxP</b> shuld be sorted.
    /// </para>
    /// <para>In case of <b>vecP == null</b> a simple index vector sort is peformed which 
    /// is used internally, e.g. in <see cref="ILRetArray{T}.SortIDX(bool)"/>
    /// </para>
    /// </summary>
    /// <remarks>Quicksort is an divide-and-conquer algorithm: first, the data 
    /// is split into parts along a chosen pivot. The sequence of the
    /// actual elements is kept but every element smaller/bigger than the pivot
    /// is moved to the data before/behind the pivot. Next, each part is sorted
    /// istself the same maner and so forth. This leads to an increasingly 
    /// smaller rearangements till all parts are empty or contain only single
    /// elements. The result is the array sorted ascending.
    /// <para>
    /// The case that there is only <i>one</i> split per pivot is typically
    /// the worst case resulting in O(n²). The best case is given when a pivot
    /// is chosen leading to very regular splits. For a sufficient large array,
    /// this behaviour calm down due to average properties.
    /// </para>
    /// The optimal execution time for large arrays of randomly given array lengths 
    /// can be given to O(n * log n). Due to the need for sufficiently large arrays,
    /// we implementet a hybrid Quicksort algorithm using insertion sort when
    /// arrays become too small.
    /// <para>Typically, pivot selection is a crucial point - we use the median of
    /// the first, the middle and the last element of a segment as pivot.
    /// </para>
    /// </remarks>
    internal partial class ILQuickSort
    {
        #region shorts

        #region sorting

        #region ASC

        /// <summary>
        /// sort shorts ascending in-place (single threaded). Used for sorting along a vector
        /// </summary>
        /// <param name="vecP">a pointer to the data which should be sorted ascending</param>
        /// <param name="lo">start of segment to be sorted</param>
        /// <param name="hi">end of segment to be sorted</param>
        /// <param name="inc">The stepping to use for stepping along <b>vecP</b> data.
        /// Must be the step size to jump from one cell to the next of the sort vector.
        /// (e.g. along: rows = 1; along columns = numRows; along dimension 5 of an ILArray with 
        /// size { 2, 3, 10, 4, 5, 100, 4 } it would be the product of the first four 
        /// dimensions: 10 * 5 * 4 * 3 = 2400</param>
        public static unsafe void QuickSortAscST (short[] vecP, int lo, int hi, int inc)
        {
            // lo and hi are inclusive cell indices on the same stride grid: hi - lo must be a
            // multiple of inc, or the scans step past hi and lo.
            System.Diagnostics.Debug.Assert(vecP != null);
            System.Diagnostics.Debug.Assert(lo <= hi);
            System.Diagnostics.Debug.Assert(lo >= 0);
            // ascertain vector is longer 1 element
            if (vecP.Length < 2) return;
            // calc
            var pivInc = inc;
            // ---
            // prepare backup for stack overflow in recursions
            int i, j, pivIdx;
            // this needs to be size 2 * Settings.s_maxSafeQuicksortRecursionDepth
            // to handle all cases. If one would deepen the recursion initially or
            // in between by adding LR ptr pairs per recursion depth, the array
            // would require to be enlarged.
            int[] quickSortStack = ILMemoryPool.Pool.New<int>(
                Settings.s_maxSafeQuicksortRecursionDepth * 2);
            // initialize stack
            s_quickSortStackPos = -1;
            short c, piv, d, b;
            // The array is pinned so the raw pointer stays valid while all segments are processed.
            fixed (short* vecP_ = vecP)
            {
                while (true)
                {
                    short a;
                    // Segments with fewer than s_minimumQuicksortLength + 1 elements are insertion
                    // sorted. For example, with a minimum of 10 and pivInc 3, hi - lo < 30 means
                    // at most 10 cells (0, 3, ..., 27). Median-of-three also needs at least three
                    // cells, which this threshold must keep.
                    if (hi - lo < Settings.s_minimumQuicksortLength * pivInc)
                    {
                        // -- sorting small segments
                        // sort the part using straight insertion sort
                        for (j = lo + pivInc; j <= hi; j += pivInc)
                        {
                            b = vecP_[j];
                            for (i = j - pivInc; i >= lo; i -= pivInc)
                            {
                                a = vecP_[i];
                                // Because of the break on a <= b, equal values are never moved
                                // past each other within a small segment.
                                if (a <= b) break;
                                vecP_[i + pivInc] = a;
                            }
                            // When b is smaller than every earlier cell, i ends at lo - pivInc, so
                            // this writes b to lo.
                            vecP_[i + pivInc] = b;
                        }
                        // -- recursive call
                        if (s_quickSortStackPos < 0) break;
                        // This pops the next pending segment that was pushed by the partition
                        // branch. The loop ends only when the stack is empty (position -1) after a
                        // small segment is done.
                        lo = quickSortStack[s_quickSortStackPos--];
                        hi = quickSortStack[s_quickSortStackPos--];
                    }
                    else
                    {
                        // choose pivot from first, last, and middle element; 
                        // remark: mean of a segment might a viable pivot; do not eval mean here.
                        //         The mean of the segment is not necessarily a useful pivot if
                        //         one thinks of negative, positive and infinity numbers
                        pivIdx = lo + (((hi - lo) / pivInc) / 2) * pivInc;
                        // The median-of-three step leaves the smallest of the three sampled values
                        // at lo, the largest at hi and the median at lo + pivInc. The partition
                        // loop relies on this: hi stops the upward scan and lo + pivInc stops the
                        // downward scan, so neither inner while loop needs a bounds check. Any
                        // change that breaks this placement lets the scans run outside the
                        // segment.
                        c = vecP_[lo];
                        piv = vecP_[pivIdx];
                        d = vecP_[hi];
                        // The cell at lo + pivInc is copied into the pivot's old slot before any
                        // branch writes a median there. Its value then survives in the segment.
                        // Without this copy it would be overwritten and lost.
                        vecP_[pivIdx] = vecP_[lo + pivInc];
                        if (c > piv)
                        {
                            if (c > d)
                            {
                                if (d > piv)
                                {
                                    // c > d > piv
                                    vecP_[hi] = c;
                                    vecP_[lo] = piv;
                                    vecP_[lo + pivInc] = d;
                                }
                                else
                                {
                                    // c > d && d <= piv
                                    vecP_[hi] = c;
                                    vecP_[lo] = d;
                                    vecP_[lo + pivInc] = piv;
                                }
                            }
                            else
                            {
                                // d >= c > piv
                                vecP_[lo] = piv;
                                vecP_[lo + pivInc] = c;
                            }
                        }
                        else
                        {
                            // c <= piv
                            if (piv > d)
                            {
                                // d < piv <= c
                                vecP_[hi] = piv;
                                if (d > c)
                                {
                                    vecP_[lo + pivInc] = d;
                                }
                                else
                                {
                                    vecP_[lo + pivInc] = c;
                                    vecP_[lo] = d;
                                }
                            }
                            else
                            {
                                // d >= piv
                                // c <= piv; d >= piv => c <= piv <= d 
                                vecP_[lo + pivInc] = piv;
                            }
                        }
                        // sort the actual part
                        i = lo + pivInc; j = hi; b = vecP_[lo + pivInc];
                        // The scans start one step inside lo + pivInc and one step inside hi,
                        // because those two cells were already placed by the median step. The loop
                        // stops once j has crossed below i, so every cell left of i is <= b and
                        // every cell right of j is >= b.
                        while (true)
                        {
                            // This stops on values equal to the pivot as well. With many
                            // duplicates the split then stays near the middle instead of
                            // collapsing to one side.
                            i += pivInc; while (vecP_[i] < b) i += pivInc;
                            j -= pivInc; while (vecP_[j] > b) j -= pivInc;
                            if (j < i) break;
                            a = vecP_[i];
                            vecP_[i] = vecP_[j];
                            vecP_[j] = a;
                        }
                        // The pivot is moved from its parking slot at lo + pivInc to j, its final
                        // sorted position. It is not touched again: the two pushed ranges end at j
                        // - pivInc and start at i.
                        vecP_[lo + pivInc] = vecP_[j];
                        vecP_[j] = b;
                        // -- recursive call
                        // push the larger segment part onto stack
                        if (hi - i + pivInc >= j - lo)
                        {
                            if (quickSortStack == null)
                                quickSortStack = new int[100];
                            // Pairs are pushed as hi, then lo. The pop order in the insertion-sort
                            // branch reads lo first and then hi, so both sites must keep this
                            // order.
                            quickSortStack[++s_quickSortStackPos] = hi;
                            quickSortStack[++s_quickSortStackPos] = i;
                            hi = j - pivInc;
                        }
                        else
                        {
                            if (quickSortStack == null)
                                quickSortStack = new int[100];
                            quickSortStack[++s_quickSortStackPos] = j - pivInc;
                            quickSortStack[++s_quickSortStackPos] = lo;
                            lo = i;
                        }
                    }
                }
            }
            return;
        }

        #endregion

        #region DESC

        /// <summary>
        /// sort shorts descending in-place (single threaded). Used for sorting along a vector
        /// </summary>
        /// <param name="vecP">a pointer to the data which should be sorted descending</param>
        /// <param name="lo">start of segment to be sorted</param>
        /// <param name="hi">end of segment to be sorted</param>
        /// <param name="inc">The stepping to use for stepping along <b>vecP</b> data.
        /// Must be the step size to jump from one cell to the next of the sort vector.
        /// (e.g. along: rows = 1; along columns = numRows; along dimension 5 of an ILArray with 
        /// size { 2, 3, 10, 4, 5, 100, 4 } it would be the product of the first four 
        /// dimensions: 10 * 5 * 4 * 3 = 2400</param>
        public static unsafe void QuickSortDescST (short[] vecP, int lo, int hi, int inc)
        {
            System.Diagnostics.Debug.Assert(vecP != null);
            System.Diagnostics.Debug.Assert(lo <= hi);
            System.Diagnostics.Debug.Assert(lo >= 0);
            // ascertain vector is longer 1 element
            if (vecP.Length < 2) return;
            // The shared position must start at -1 (empty) on every call.
            s_quickSortStackPos = -1;
            int i, j, pivIdx;
            short c, piv, d, b;
            fixed (short* vecP_ = vecP)
            {
                while (true)
                {
                    short a;
                    // The same threshold as the ascending sort applies: at most
                    // s_minimumQuicksortLength cells go to insertion sort.
                    if (hi - lo < Settings.s_minimumQuicksortLength * inc)
                    {
                        // -- sorting small segments
                        // sort the part using straight insertion sort
                        for (j = lo + inc; j <= hi; j += inc)
                        {
                            b = vecP_[j];
                            for (i = j - inc; i >= lo; i -= inc)
                            {
                                a = vecP_[i];
                                // Breaking on a >= b keeps equal values in their relative order
                                // within small segments.
                                if (a >= b) break;
                                vecP_[i + inc] = a;
                            }
                            vecP_[i + inc] = b;
                        }
                        // -- recursive call
                        if (s_quickSortStackPos < 0) break;
                        // This pops lo and then hi, the reverse of the push order hi, lo.
                        lo = s_quickSortStackMT[s_quickSortStackPos--];
                        hi = s_quickSortStackMT[s_quickSortStackPos--];
                    }
                    else
                    {
                        // choose pivot from first, last, and middle element; 
                        // remark: mean of a segment might a viable pivot; do not eval mean here.
                        //         The mean of the segment is not necessarily a useful pivot if
                        //         one thinks of negative, positive and infinity numbers
                        pivIdx = lo + (((hi - lo) / inc) / 2) * inc;
                        // In descending order the median step leaves the largest sampled value at
                        // lo, the smallest at hi and the median at lo + inc. These again act as
                        // the stops for the partition scans.
                        c = vecP_[lo];
                        piv = vecP_[pivIdx];
                        d = vecP_[hi];
                        // As in the ascending sort, the value at lo + inc is first saved into the
                        // pivot's old slot so it is not lost when the median is written there.
                        vecP_[pivIdx] = vecP_[lo + inc];
                        if (c < piv)
                        {
                            if (piv < d)
                            {
                                vecP_[hi] = c;
                                vecP_[lo] = d;
                                vecP_[lo + inc] = piv;
                            }
                            else if (c < d)
                            {
                                vecP_[lo] = piv;
                                vecP_[lo + inc] = d;
                                vecP_[hi] = c;
                            }
                            else
                            {
                                vecP_[lo] = piv;
                                vecP_[lo + inc] = c;
                            }
                        }
                        else
                        {
                            if (piv < d)
                            {
                                if (c < d)
                                {
                                    vecP_[lo] = d;
                                    vecP_[hi] = piv;
                                    vecP_[lo + inc] = c;
                                }
                                else
                                {
                                    vecP_[hi] = piv;
                                    vecP_[lo + inc] = d;
                                }
                            }
                            else
                            {
                                vecP_[lo + inc] = piv;
                            }
                        }
                        // sort the actual part
                        i = lo + inc; j = hi; b = vecP_[lo + inc];
                        // The comparisons are mirrored: cells left of i end up >= b and cells
                        // right of j end up <= b. Equal values stop both scans.
                        while (true)
                        {
                            i += inc; while (vecP_[i] > b) i += inc;
                            j -= inc; while (vecP_[j] < b) j -= inc;
                            if (j < i) break;
                            a = vecP_[i];
                            vecP_[i] = vecP_[j];
                            vecP_[j] = a;
                        }
                        // The pivot moves from lo + inc to j, its final descending position.
                        vecP_[lo + inc] = vecP_[j];
                        vecP_[j] = b;
                        // -- recursive call
                        // push the larger segment part onto stack
                        if (hi - i + inc >= j - lo)
                        {
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new int[100];
                            s_quickSortStackMT[++s_quickSortStackPos] = hi;
                            s_quickSortStackMT[++s_quickSortStackPos] = i;
                            hi = j - inc;
                        }
                        else
                        {
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new int[100];
                            s_quickSortStackMT[++s_quickSortStackPos] = j - inc;
                            s_quickSortStackMT[++s_quickSortStackPos] = lo;
                            lo = i;
                        }
                    }
                }
            }
            return;
        }
        
        #endregion

        #endregion

        #region IDX sorting

        #region ASC

        /// <summary>
        /// Sort shorts in ascending order in-place (single threaded) while providing the values in <b>idxP</b>.
        /// 
        /// </summary>
        /// <param name="vecP">a pointer to the data which should be sorted</param>
        /// <param name="idxP">a pointer to a vector containing an additional sorting order (the index vector)
        /// which should be processed along <b>vecP</b><para>If null, only a double vector containing the
        /// sequence numbers of each element of <b>vecP</b> is returned. Else, both input vectors are 
        /// sorted accordingly. The sort is done along <b>vecP</b>, ascending.
        /// </para></param>
        /// <param name="lo">start of segment to be sorted</param>
        /// <param name="hi">end of segment to be sorted</param>
        /// <param name="inc">The stepping to use for stepping along <b>vecP</b> data.
        /// Must be the step size to jump from one cell to the next of the sort vector.
        /// (e.g. along: rows = 1; along columns = numRows; along dimension 5 of an ILArray with 
        /// size { 2, 3, 10, 4, 5, 100, 4 } it would be the product of the first four 
        /// dimensions: 10 * 5 * 4 * 3 = 2400</param>
        public static unsafe void QuickSortAscIDXST (short[] vecP, double[] idxP,  int lo, int hi, int inc)
        {
            System.Diagnostics.Debug.Assert(vecP != null);
            System.Diagnostics.Debug.Assert(lo <= hi);
            System.Diagnostics.Debug.Assert(lo >= 0);
            // ascertain vector is longer 1 element
            if (vecP.Length < 2) return;
            // The shared stack position is reset to empty.
            s_quickSortStackPos = -1;
            int i, j, pivIdx;
            short c, piv, d, b;
            double cidx, pividx, didx, bidx;
            // idxP is permuted by exactly the same moves as vecP, so position k of both arrays
            // always refers to the same original element. Every write to vecP_ must have a
            // matching write to idxP_.
            fixed (double* idxP_ = idxP)
            fixed (short* vecP_ = vecP)
            {
                while (true)
                {
                    short a;
                    // Small segments (at most s_minimumQuicksortLength cells) are insertion
                    // sorted, with their indices moved along.
                    if (hi - lo < Settings.s_minimumQuicksortLength * inc)
                    {
                        #region small segments (round off or leaf in divide and conquer)
                        // -- sorting small segments
                        // sort the part using straight insertion sort
                        for (j = lo + inc; j <= hi; j += inc)
                        {
                            b = vecP_[j];
                            bidx = idxP_[j];
                            for (i = j - inc; i >= lo; i -= inc)
                            {
                                a = vecP_[i];
                                // Breaking on a <= b keeps equal values, and their indices, in the
                                // same order within small segments.
                                if (a <= b) break;

                                vecP_[i + inc] = a;
                                idxP_[i + inc] = idxP_[i];
                            }
                            vecP_[i + inc] = b;
                            // The index follows its value to the same slot.
                            idxP_[i + inc] = bidx;
                        }
                        // -- recursive call
                        if (s_quickSortStackPos < 0) break;
                        // This pops in the order lo then hi, matching the push order.
                        lo = s_quickSortStackMT[s_quickSortStackPos--];
                        hi = s_quickSortStackMT[s_quickSortStackPos--];
                        #endregion
                    }
                    else
                    {
                        #region quicksort divide and conquer
                        // choose pivot from first, last, and middle element; 
                        // remark: mean of a segment might a viable pivot; do not eval mean here.
                        //         The mean of the segment is not necessarily a useful pivot if
                        //         one thinks of negative, positive and infinity numbers
                        pivIdx = lo + (((hi - lo) / inc) / 2) * inc;
                        // Each sampled value is saved together with its index, so the median step
                        // moves the pairs as units.
                        c = vecP_[lo]; cidx = idxP_[lo];
                        piv = vecP_[pivIdx]; pividx = idxP_[pivIdx];
                        d = vecP_[hi]; didx = idxP_[hi];
                        // The lo + inc pair is saved into the pivot's slot before the median pair
                        // is written to lo + inc.
                        vecP_[pivIdx] = vecP_[lo + inc]; idxP_[pivIdx] = idxP_[lo + inc];
                        if (c > piv)
                        {
                            if (c > d)
                            {
                                if (d > piv)
                                {
                                    // c > d > piv
                                    vecP_[hi] = c; idxP_[hi] = cidx;
                                    vecP_[lo] = piv; idxP_[lo] = pividx;
                                    vecP_[lo + inc] = d; idxP_[lo + inc] = didx;
                                }
                                else
                                {
                                    // c > d && d <= piv
                                    vecP_[hi] = c; idxP_[hi] = cidx;
                                    vecP_[lo] = d; idxP_[lo] = didx;
                                    vecP_[lo + inc] = piv; idxP_[lo + inc] = pividx;
                                }
                            }
                            else
                            {
                                // d >= c > piv
                                vecP_[lo] = piv; idxP_[lo] = pividx;
                                vecP_[lo + inc] = c; idxP_[lo + inc] = cidx;
                            }
                        }
                        else
                        {
                            // c <= piv
                            if (piv > d)
                            {
                                // d < piv <= c
                                vecP_[hi] = piv; idxP_[hi] = pividx;
                                if (d > c)
                                {
                                    vecP_[lo + inc] = d; idxP_[lo + inc] = didx;
                                }
                                else
                                {
                                    vecP_[lo + inc] = c; idxP_[lo + inc] = cidx;
                                    vecP_[lo] = d; idxP_[lo] = didx;
                                }
                            }
                            else
                            {
                                // d >= piv
                                // c <= piv; d >= piv => c <= piv <= d 
                                vecP_[lo + inc] = piv; idxP_[lo + inc] = pividx;
                            }
                        }
                        // sort the actual part
                        i = lo + inc; j = hi; b = vecP_[lo + inc]; bidx = idxP_[lo + inc];
                        while (true)
                        {
                            i += inc; while (vecP_[i] < b) i += inc;
                            j -= inc; while (vecP_[j] > b) j -= inc;
                            if (j < i) break;

                            a = vecP_[i]; vecP_[i] = vecP_[j]; vecP_[j] = a;
                            // pividx is reused as the swap temporary. This works only because the
                            // median step has already written it into idxP_.
                            pividx = idxP_[i]; idxP_[i] = idxP_[j]; idxP_[j] = pividx;
                        }
                        // The pivot value and its index land together at j.
                        vecP_[lo + inc] = vecP_[j]; vecP_[j] = b;
                        idxP_[lo + inc] = idxP_[j]; idxP_[j] = bidx;
                        // -- recursive call
                        // push the larger segment part onto stack
                        if (hi - i + inc >= j - lo)
                        {
                            if (s_quickSortStackMT == null) s_quickSortStackMT = new int[100];
                            s_quickSortStackMT[++s_quickSortStackPos] = hi;
                            s_quickSortStackMT[++s_quickSortStackPos] = i;
                            hi = j - inc;
                        }
                        else
                        {
                            if (s_quickSortStackMT == null) s_quickSortStackMT = new int[100];
                            s_quickSortStackMT[++s_quickSortStackPos] = j - inc;
                            s_quickSortStackMT[++s_quickSortStackPos] = lo;
                            lo = i;
                        }
                        #endregion
                    }
                }
            }
            return;
        }

        #endregion

        #region DESC

        /// <summary>
        /// Sort shorts in descending order in-place (single threaded) while providing the values in <b>idxP</b>.
        /// </summary>
        /// <param name="vecP">a pointer to the data which should be sorted</param>
        /// <param name="idxP">a pointer to a vector containing an additional sorting order (the index vector)
        /// which should be processed along <b>vecP</b><para>If null, only a double vector containing the
        /// sequence numbers of each element of <b>vecP</b> is returned. Else, both input vectors are 
        /// sorted accordingly. The sort is done along <b>vecP</b>, descending.
        /// </para></param>
        /// <param name="lo">start of segment to be sorted</param>
        /// <param name="hi">end of segment to be sorted</param>
        /// <param name="inc">The stepping to use for stepping along <b>vecP</b> data.
        /// Must be the step size to jump from one cell to the next of the sort vector.
        /// (e.g. along: rows = 1; along columns = numRows; along dimension 5 of an ILArray with 
        /// size { 2, 3, 10, 4, 5, 100, 4 } it would be the product of the first four 
        /// dimensions: 10 * 5 * 4 * 3 = 2400</param>
        public static unsafe void QuickSortDescIDXST (short[] vecP, double[] idxP,  int lo, int hi, int inc)
        {
            System.Diagnostics.Debug.Assert(vecP != null);
            System.Diagnostics.Debug.Assert(lo <= hi);
            System.Diagnostics.Debug.Assert(lo >= 0);
            // ascertain vector is longer 1 element
            if (vecP.Length < 2) return;
            // The stack position is reset so no pairs from an earlier call are read.
            s_quickSortStackPos = -1;
            int i, j, pivIdx;
            short c, piv, d, b;
            double cidx, pividx, didx, bidx;
            // In descending order with indices, every value move is mirrored in idxP_ so that
            // corresponding positions stay paired.
            fixed (double* idxP_ = idxP)
            fixed (short* vecP_ = vecP)
            {
                while (true)
                {
                    short a;
                    if (hi - lo < Settings.s_minimumQuicksortLength * inc)
                    {
                        #region small segments (round off or leaf in divide and conquer)
                        // -- sorting small segments
                        // sort the part using straight insertion sort
                        for (j = lo + inc; j <= hi; j += inc)
                        {
                            b = vecP_[j];
                            bidx = idxP_[j];
                            for (i = j - inc; i >= lo; i -= inc)
                            {
                                a = vecP_[i];
                                // Breaking on a >= b keeps equal values in order within small
                                // segments.
                                if (a >= b) break;

                                vecP_[i + inc] = a;
                                idxP_[i + inc] = idxP_[i];
                            }
                            vecP_[i + inc] = b;
                            idxP_[i + inc] = bidx;
                        }
                        // -- recursive call
                        if (s_quickSortStackPos < 0) break;
                        // This pops the next pending segment as lo, then hi.
                        lo = s_quickSortStackMT[s_quickSortStackPos--];
                        hi = s_quickSortStackMT[s_quickSortStackPos--];
                        #endregion
                    }
                    else
                    {
                        #region quicksort divide and conquer
                        // choose pivot from first, last, and middle element; 
                        // remark: mean of a segment might a viable pivot; do not eval mean here.
                        //         The mean of the segment is not necessarily a useful pivot if
                        //         one thinks of negative, positive and infinity numbers
                        pivIdx = lo + (((hi - lo) / inc) / 2) * inc;
                        // The three sampled pairs are held in locals before their slots are
                        // overwritten.
                        c = vecP_[lo];  cidx = idxP_[lo];
                        piv = vecP_[pivIdx];  pividx = idxP_[pivIdx];
                        d = vecP_[hi];  didx = idxP_[hi];
                        // The lo + inc pair is saved to the pivot's slot before the median is
                        // placed there.
                        vecP_[pivIdx] = vecP_[lo + inc];  idxP_[pivIdx] = idxP_[lo + inc];
                        // This leaves the largest pair at lo, the smallest at hi and the median at
                        // lo + inc, which serve as scan stops.
                        if (c < piv)
                        {
                            if (piv < d)
                            {
                                vecP_[hi] = c; idxP_[hi] = cidx;
                                vecP_[lo] = d; idxP_[lo] = didx;
                                vecP_[lo + inc] = piv; idxP_[lo + inc] = pividx;
                            }
                            else if (c < d)
                            {
                                vecP_[lo] = piv; idxP_[lo] = pividx;
                                vecP_[lo + inc] = d; idxP_[lo + inc] = didx;
                                vecP_[hi] = c; idxP_[hi] = cidx;
                            }
                            else
                            {
                                vecP_[lo] = piv; idxP_[lo] = pividx;
                                vecP_[lo + inc] = c; idxP_[lo + inc] = cidx;
                            }
                        }
                        else
                        {
                            if (piv < d)
                            {
                                if (c < d)
                                {
                                    vecP_[lo] = d; idxP_[lo] = didx;
                                    vecP_[hi] = piv; idxP_[hi] = pividx;
                                    vecP_[lo + inc] = c; idxP_[lo + inc] = cidx;
                                }
                                else
                                {
                                    vecP_[hi] = piv; idxP_[hi] = pividx;
                                    vecP_[lo + inc] = d; idxP_[lo + inc] = didx;
                                }
                            }
                            else
                            {
                                vecP_[lo + inc] = piv; idxP_[lo + inc] = pividx;
                            }
                        }
                        // sort the actual part
                        i = lo + inc; j = hi; b = vecP_[lo + inc]; bidx = idxP_[lo + inc];
                        while (true)
                        {
                            i += inc; while (vecP_[i] > b) i += inc;
                            j -= inc; while (vecP_[j] < b) j -= inc;
                            if (j < i) break;

                            a = vecP_[i]; vecP_[i] = vecP_[j]; vecP_[j] = a;
                            // pividx is free to use as a swap temporary here, since its value was
                            // already written during the median step.
                            pividx = idxP_[i]; idxP_[i] = idxP_[j]; idxP_[j] = pividx;
                        }
                        // The pivot pair is moved into its final slot j.
                        vecP_[lo + inc] = vecP_[j]; vecP_[j] = b;
                        idxP_[lo + inc] = idxP_[j]; idxP_[j] = bidx;
                        // -- recursive call
                        // push the larger segment part onto stack
                        if (hi - i + inc >= j - lo)
                        {
                            if (s_quickSortStackMT == null) s_quickSortStackMT = new int[100];
                            s_quickSortStackMT[++s_quickSortStackPos] = hi;
                            s_quickSortStackMT[++s_quickSortStackPos] = i;
                            hi = j - inc;
                        }
                        else
                        {
                            if (s_quickSortStackMT == null) s_quickSortStackMT = new int[100];
                            s_quickSortStackMT[++s_quickSortStackPos] = j - inc;
                            s_quickSortStackMT[++s_quickSortStackPos] = lo;
                            lo = i;
                        }
                        #endregion
                    }
                }
            }
            return;
        } 

        #endregion

        #endregion

        #endregion

        #region floats

        #region sorting

        #region ASC

        /// <summary>
        /// sort floats ascending in-place (single threaded). Used for sorting along a vector
        /// </summary>
        /// <param name="vecP">a pointer to the data which should be sorted ascending</param>
        /// <param name="lo">start of segment to be sorted</param>
        /// <param name="hi">end of segment to be sorted</param>
        /// <param name="inc">The stepping to use for stepping along <b>vecP</b> data.
        /// Must be the step size to jump from one cell to the next of the sort vector.
        /// (e.g. along: rows = 1; along columns = numRows; along dimension 5 of an ILArray with 
        /// size { 2, 3, 10, 4, 5, 100, 4 } it would be the product of the first four 
        /// dimensions: 10 * 5 * 4 * 3 = 2400</param>
        public static unsafe void QuickSortAscST (float[] vecP, int lo, int hi, int inc)
        {
            System.Diagnostics.Debug.Assert(vecP != null);
            System.Diagnostics.Debug.Assert(lo <= hi);
            System.Diagnostics.Debug.Assert(lo >= 0);
            // ascertain vector is longer 1 element
            if (vecP.Length < 2) return;
            // calc
            var pivInc = inc;
            // ---
            // prepare backup for stack overflow in recursions
            int i, j, pivIdx;
            // this needs to be size 2 * Settings.s_maxSafeQuicksortRecursionDepth
            // to handle all cases. If one would deepen the recursion initially or
            // in between by adding LR ptr pairs per recursion depth, the array
            // would require to be enlarged.
            int[] quickSortStack = ILMemoryPool.Pool.New<int>(
                Settings.s_maxSafeQuicksortRecursionDepth * 2);
            // initialize stack
            s_quickSortStackPos = -1;
            float c, piv, d, b;
            fixed (float* vecP_ = vecP)
            {
                // checkNaNAsc receives hi by reference and may lower it, so the quicksort below
                // works only on cells up to the new hi. If it returns true, the method ends with
                // no further sorting.
                if (checkNaNAsc(lo, ref hi, inc,vecP_))
                    return;
                while (true)
                {
                    float a;
                    // Segments of at most s_minimumQuicksortLength cells are insertion sorted.
                    if (hi - lo < Settings.s_minimumQuicksortLength * pivInc)
                    {
                        // -- sorting small segments
                        // sort the part using straight insertion sort
                        for (j = lo + pivInc; j <= hi; j += pivInc)
                        {
                            b = vecP_[j];
                            for (i = j - pivInc; i >= lo; i -= pivInc)
                            {
                                a = vecP_[i];
                                // Breaking on a <= b keeps equal values in order.
                                if (a <= b) break;
                                vecP_[i + pivInc] = a;
                            }
                            vecP_[i + pivInc] = b;
                        }
                        // -- recursive call
                        if (s_quickSortStackPos < 0) break;
                        // Pops are lo then hi, the reverse of the push order.
                        lo = quickSortStack[s_quickSortStackPos--];
                        hi = quickSortStack[s_quickSortStackPos--];
                    }
                    else
                    {
                        // choose pivot from first, last, and middle element; 
                        // remark: mean of a segment might a viable pivot; do not eval mean here.
                        //         The mean of the segment is not necessarily a useful pivot if
                        //         one thinks of negative, positive and infinity numbers
                        pivIdx = lo + (((hi - lo) / pivInc) / 2) * pivInc;
                        // The float median step places the smallest sample at lo, the largest at
                        // hi and the median at lo + pivInc, which are the partition stops. This
                        // ordering holds only for values that compare consistently, which is why
                        // the NaN handling runs first.
                        c = vecP_[lo];
                        piv = vecP_[pivIdx];
                        d = vecP_[hi];
                        // The value at lo + pivInc is saved into the pivot slot before the median
                        // overwrites it.
                        vecP_[pivIdx] = vecP_[lo + pivInc];
                        if (c > piv)
                        {
                            if (c > d)
                            {
                                if (d > piv)
                                {
                                    // c > d > piv
                                    vecP_[hi] = c;
                                    vecP_[lo] = piv;
                                    vecP_[lo + pivInc] = d;
                                }
                                else
                                {
                                    // c > d && d <= piv
                                    vecP_[hi] = c;
                                    vecP_[lo] = d;
                                    vecP_[lo + pivInc] = piv;
                                }
                            }
                            else
                            {
                                // d >= c > piv
                                vecP_[lo] = piv;
                                vecP_[lo + pivInc] = c;
                            }
                        }
                        else
                        {
                            // c <= piv
                            if (piv > d)
                            {
                                // d < piv <= c
                                vecP_[hi] = piv;
                                if (d > c)
                                {
                                    vecP_[lo + pivInc] = d;
                                }
                                else
                                {
                                    vecP_[lo + pivInc] = c;
                                    vecP_[lo] = d;
                                }
                            }
                            else
                            {
                                // d >= piv
                                // c <= piv; d >= piv => c <= piv <= d 
                                vecP_[lo + pivInc] = piv;
                            }
                        }
                        // sort the actual part
                        i = lo + pivInc; j = hi; b = vecP_[lo + pivInc];
                        // Cells left of i end up <= b and cells right of j end up >= b. Equal
                        // values stop both scans.
                        while (true)
                        {
                            // This stops on values equal to the pivot, so runs of equal floats
                            // split near the middle.
                            i += pivInc; while (vecP_[i] < b) i += pivInc;
                            j -= pivInc; while (vecP_[j] > b) j -= pivInc;
                            if (j < i) break;
                            a = vecP_[i];
                            vecP_[i] = vecP_[j];
                            vecP_[j] = a;
                        }
                        // The pivot goes to its final position j.
                        vecP_[lo + pivInc] = vecP_[j];
                        vecP_[j] = b;
                        // -- recursive call
                        // push the larger segment part onto stack
                        if (hi - i + pivInc >= j - lo)
                        {
                            if (quickSortStack == null)
                                quickSortStack = new int[100];
                            quickSortStack[++s_quickSortStackPos] = hi;
                            quickSortStack[++s_quickSortStackPos] = i;
                            hi = j - pivInc;
                        }
                        else
                        {
                            if (quickSortStack == null)
                                quickSortStack = new int[100];
                            quickSortStack[++s_quickSortStackPos] = j - pivInc;
                            quickSortStack[++s_quickSortStackPos] = lo;
                            lo = i;
                        }
                    }
                }
            }
            return;
        }
        #endregion

        #region DESC

        /// <summary>
        /// sort floats descending in-place (single threaded). Used for sorting along a vector
        /// </summary>
        /// <param name="vecP">a pointer to the data which should be sorted descending</param>
        /// <param name="lo">start of segment to be sorted</param>
        /// <param name="hi">end of segment to be sorted</param>
        /// <param name="inc">The stepping to use for stepping along <b>vecP</b> data.
        /// Must be the step size to jump from one cell to the next of the sort vector.
        /// (e.g. along: rows = 1; along columns = numRows; along dimension 5 of an ILArray with 
        /// size { 2, 3, 10, 4, 5, 100, 4 } it would be the product of the first four 
        /// dimensions: 10 * 5 * 4 * 3 = 2400</param>
        public static unsafe void QuickSortDescST (float[] vecP, int lo, int hi, int inc)
        {
            System.Diagnostics.Debug.Assert(vecP != null);
            System.Diagnostics.Debug.Assert(lo <= hi);
            System.Diagnostics.Debug.Assert(lo >= 0);
            // ascertain vector is longer 1 element
            if (vecP.Length < 2) return;
            // The shared position is reset to empty.
            s_quickSortStackPos = -1;
            int i, j, pivIdx;
            float c, piv, d, b;
            fixed (float* vecP_ = vecP)
            {
                // checkNaNDesc may lower hi by reference; only cells up to the new hi are sorted
                // below. A true result ends the method immediately.
                if (checkNaNDesc(lo, ref hi, inc, vecP_))
                    return;
                while (true)
                {
                    float a;
                    if (hi - lo < Settings.s_minimumQuicksortLength * inc)
                    {
                        // -- sorting small segments
                        // sort the part using straight insertion sort
                        for (j = lo + inc; j <= hi; j += inc)
                        {
                            b = vecP_[j];
                            for (i = j - inc; i >= lo; i -= inc)
                            {
                                a = vecP_[i];
                                // Breaking on a >= b keeps equal values in their relative order.
                                if (a >= b) break;
                                vecP_[i + inc] = a;
                            }
                            vecP_[i + inc] = b;
                        }
                        // -- recursive call
                        if (s_quickSortStackPos < 0) break;
                        // This pops lo, then hi.
                        lo = s_quickSortStackMT[s_quickSortStackPos--];
                        hi = s_quickSortStackMT[s_quickSortStackPos--];
                    }
                    else
                    {
                        // choose pivot from first, last, and middle element; 
                        // remark: mean of a segment might a viable pivot; do not eval mean here.
                        //         The mean of the segment is not necessarily a useful pivot if
                        //         one thinks of negative, positive and infinity numbers
                        pivIdx = lo + (((hi - lo) / inc) / 2) * inc;
                        // The largest sample goes to lo, the smallest to hi and the median to lo +
                        // inc, serving as partition stops.
                        c = vecP_[lo];
                        piv = vecP_[pivIdx];
                        d = vecP_[hi];
                        // The lo + inc value is saved into the pivot's slot first.
                        vecP_[pivIdx] = vecP_[lo + inc];
                        if (c < piv)
                        {
                            if (piv < d)
                            {
                                vecP_[hi] = c;
                                vecP_[lo] = d;
                                vecP_[lo + inc] = piv;
                            }
                            else if (c < d)
                            {
                                vecP_[lo] = piv;
                                vecP_[lo + inc] = d;
                                vecP_[hi] = c;
                            }
                            else
                            {
                                vecP_[lo] = piv;
                                vecP_[lo + inc] = c;
                            }
                        }
                        else
                        {
                            if (piv < d)
                            {
                                if (c < d)
                                {
                                    vecP_[lo] = d;
                                    vecP_[hi] = piv;
                                    vecP_[lo + inc] = c;
                                }
                                else
                                {
                                    vecP_[hi] = piv;
                                    vecP_[lo + inc] = d;
                                }
                            }
                            else
                            {
                                vecP_[lo + inc] = piv;
                            }
                        }
                        // sort the actual part
                        i = lo + inc; j = hi; b = vecP_[lo + inc];
                        // Cells left of i end up >= b and cells right of j end up <= b.
                        while (true)
                        {
                            i += inc; while (vecP_[i] > b) i += inc;
                            j -= inc; while (vecP_[j] < b) j -= inc;
                            if (j < i) break;
                            a = vecP_[i];
                            vecP_[i] = vecP_[j];
                            vecP_[j] = a;
                        }
                        // The pivot lands at j, its final descending position.
                        vecP_[lo + inc] = vecP_[j];
                        vecP_[j] = b;
                        // -- recursive call
                        // push the larger segment part onto stack
                        if (hi - i + inc >= j - lo)
                        {
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new int[100];
                            s_quickSortStackMT[++s_quickSortStackPos] = hi;
                            s_quickSortStackMT[++s_quickSortStackPos] = i;
                            hi = j - inc;
                        }
                        else
                        {
                            if (s_quickSortStackMT == null)
                                s_quickSortStackMT = new int[100];
                            s_quickSortStackMT[++s_quickSortStackPos] = j - inc;
                            s_quickSortStackMT[++s_quickSortStackPos] = lo;
                            lo = i;
                        }
                    }
                }
            }
            return;
        }
        
        #endregion

        #endregion

        #region IDX sorting

        #region ASC

        /// <summary>
        /// Sort floats in ascending order in-place (single threaded) while providing the values in <b>idxP</b>.
        /// 
        /// </summary>
        /// <param name="vecP">a pointer to the data which should be sorted</param>
        /// <param name="idxP">a pointer to a vector containing an additional sorting order (the index vector)
        /// which should be processed along <b>vecP</b><para>If null, only a double vector containing the
        /// sequence numbers of each element of <b>vecP</b> is returned. Else, both input vectors are 
        /// sorted accordingly. The sort is done along <b>vecP</b>, ascending.
        /// </para></param>
        /// <param name="lo">start of segment to be sorted</param>
        /// <param name="hi">end of segment to be sorted</param>
        /// <param name="inc">The stepping to use for stepping along <b>vecP</b> data.
        /// Must be the step size to jump from one cell to the next of the sort vector.
        /// (e.g. along: rows = 1; along columns = numRows; along dimension 5 of an ILArray with 
        /// size { 2, 3, 10, 4, 5, 100, 4 } it would be the product of the first four 
        /// dimensions: 10 * 5 * 4 * 3 = 2400</param>
        public static unsafe void QuickSortAscIDXST (float[] vecP, double[] idxP,  int lo, int hi, int inc)
        {
            System.Diagnostics.Debug.Assert(vecP != null);
            System.Diagnostics.Debug.Assert(lo <= hi);
            System.Diagnostics.Debug.Assert(lo >= 0);
            // ascertain vector is longer 1 element
            if (vecP.Length < 2) return;
            // The stack position is reset to empty.
            s_quickSortStackPos = -1;
            int i, j, pivIdx;
            float c, piv, d, b;
            double cidx, pividx, didx, bidx;
            fixed (double* idxP_ = idxP)
            fixed (float* vecP_ = vecP)
            {
                // checkNaNIDXAsc may lower hi and moves index entries along with values. Cells
                // past the new hi are excluded from the quicksort, and a true result ends the
                // method.
                if (checkNaNIDXAsc(lo, ref hi, inc, idxP_, vecP_))
                    return;
                while (true)
                {
                    float a;
                    if (hi - lo < Settings.s_minimumQuicksortLength * inc)
                    {
                        #region small segments (round off or leaf in divide and conquer)
                        // -- sorting small segments
                        // sort the part using straight insertion sort
                        for (j = lo + inc; j <= hi; j += inc)
                        {
                            b = vecP_[j];
                            bidx = idxP_[j];
                            for (i = j - inc; i >= lo; i -= inc)
                            {
                                a = vecP_[i];
                                // Breaking on a <= b keeps equal values and their indices in
                                // order.
                                if (a <= b) break;

                                vecP_[i + inc] = a;
                                idxP_[i + inc] = idxP_[i];
                            }
                            vecP_[i + inc] = b;
                            idxP_[i + inc] = bidx;
                        }
                        // -- recursive call
                        if (s_quickSortStackPos < 0) break;
                        // This pops lo, then hi.
                        lo = s_quickSortStackMT[s_quickSortStackPos--];
                        hi = s_quickSortStackMT[s_quickSortStackPos--];
                        #endregion
                    }
                    else
                    {
                        #region quicksort divide and conquer
                        // choose pivot from first, last, and middle element; 
                        // remark: mean of a segment might a viable pivot; do not eval mean here.
                        //         The mean of the segment is not necessarily a useful pivot if
                        //         one thinks of negative, positive and infinity numbers
                        pivIdx = lo + (((hi - lo) / inc) / 2) * inc;
                        // Value and index are saved together so that they move as one pair.
                        c = vecP_[lo]; cidx = idxP_[lo];
                        piv = vecP_[pivIdx]; pividx = idxP_[pivIdx];
                        d = vecP_[hi]; didx = idxP_[hi];
                        // The lo + inc pair is saved into the pivot slot before the median pair is
                        // written there.
                        vecP_[pivIdx] = vecP_[lo + inc]; idxP_[pivIdx] = idxP_[lo + inc];
                        if (c > piv)
                        {
                            if (c > d)
                            {
                                if (d > piv)
                                {
                                    // c > d > piv
                                    vecP_[hi] = c; idxP_[hi] = cidx;
                                    vecP_[lo] = piv; idxP_[lo] = pividx;
                                    vecP_[lo + inc] = d; idxP_[lo + inc] = didx;
                                }
                                else
                                {
                                    // c > d && d <= piv
                                    vecP_[hi] = c; idxP_[hi] = cidx;
                                    vecP_[lo] = d; idxP_[lo] = didx;
                                    vecP_[lo + inc] = piv; idxP_[lo + inc] = pividx;
                                }
                            }
                            else
                            {
                                // d >= c > piv
                                vecP_[lo] = piv; idxP_[lo] = pividx;
                                vecP_[lo + inc] = c; idxP_[lo + inc] = cidx;
                            }
                        }
                        else
                        {
                            // c <= piv
                            if (piv > d)
                            {
                                // d < piv <= c
                                vecP_[hi] = piv; idxP_[hi] = pividx;
                                if (d > c)
                                {
                                    vecP_[lo + inc] = d; idxP_[lo + inc] = didx;
                                }
                                else
                                {
                                    vecP_[lo + inc] = c; idxP_[lo + inc] = cidx;
                                    vecP_[lo] = d; idxP_[lo] = didx;
                                }
                            }
                            else
                            {
                                // d >= piv
                                // c <= piv; d >= piv => c <= piv <= d 
                                vecP_[lo + inc] = piv; idxP_[lo + inc] = pividx;
                            }
                        }
                        // sort the actual part
                        i = lo + inc; j = hi; b = vecP_[lo + inc]; bidx = idxP_[lo + inc];
                        // The partition swaps values and indices together, so positions in both
                        // arrays stay paired.
                        while (true)
                        {
                            i += inc; while (vecP_[i] < b) i += inc;
                            j -= inc; while (vecP_[j] > b) j -= inc;
                            if (j < i) break;

                            a = vecP_[i]; vecP_[i] = vecP_[j]; vecP_[j] = a;
                            // pividx serves as a temporary because it was already stored during
                            // the median step.
                            pividx = idxP_[i]; idxP_[i] = idxP_[j]; idxP_[j] = pividx;
                        }
                        // The pivot pair is placed at its final slot j.
                        vecP_[lo + inc] = vecP_[j]; vecP_[j] = b;
                        idxP_[lo + inc] = idxP_[j]; idxP_[j] = bidx;
                        // -- recursive call
                        // push the larger segment part onto stack
                        if (hi - i + inc >= j - lo)
                        {
                            if (s_quickSortStackMT == null) s_quickSortStackMT = new int[100];
                            s_quickSortStackMT[++s_quickSortStackPos] = hi;
                            s_quickSortStackMT[++s_quickSortStackPos] = i;
                            hi = j - inc;
                        }
                        else
                        {
                            if (s_quickSortStackMT == null) s_quickSortStackMT = new int[100];
                            s_quickSortStackMT[++s_quickSortStackPos] = j - inc;
                            s_quickSortStackMT[++s_quickSortStackPos] = lo;
                            lo = i;
                        }
                        #endregion
                    }
                }
            }
            return;
        }

        #endregion

        #region DESC

        /// <summary>
        /// Sort floats in descending order in-place (single threaded) while providing the values in <b>idxP</b>.
        /// </summary>
        /// <param name="vecP">a pointer to the data which should be sorted</param>
        /// <param name="idxP">a pointer to a vector containing an additional sorting order (the index vector)
        /// which should be processed along <b>vecP</b><para>If null, only a double vector containing the
        /// sequence numbers of each element of <b>vecP</b> is returned. Else, both input vectors are 
        /// sorted accordingly. The sort is done along <b>vecP</b>, descending.
        /// </para></param>
        /// <param name="lo">start of segment to be sorted</param>
        /// <param name="hi">end of segment to be sorted</param>
        /// <param name="inc">The stepping to use for stepping along <b>vecP</b> data.
        /// Must be the step size to jump from one cell to the next of the sort vector.
        /// (e.g. along: rows = 1; along columns = numRows; along dimension 5 of an ILArray with 
        /// size { 2, 3, 10, 4, 5, 100, 4 } it would be the product of the first four 
        /// dimensions: 10 * 5 * 4 * 3 = 2400</param>
        public static unsafe void QuickSortDescIDXST (float[] vecP, double[] idxP,  int lo, int hi, int inc)
        {
            System.Diagnostics.Debug.Assert(vecP != null);
            System.Diagnostics.Debug.Assert(lo <= hi);
            System.Diagnostics.Debug.Assert(lo >= 0);
            // ascertain vector is longer 1 element
            if (vecP.Length < 2) return;
            // The shared position is reset to empty.
            s_quickSortStackPos = -1;
            int i, j, pivIdx;
            float c, piv, d, b;
            double cidx, pividx, didx, bidx;
            fixed (double* idxP_ = idxP)
            fixed (float* vecP_ = vecP)
            {
                // checkNaNIDXDesc may lower hi by reference; only cells up to the new hi enter the
                // loop, and a true result returns immediately.
                if (checkNaNIDXDesc(lo, ref hi, inc, idxP_, vecP_))
                    return;
                while (true)
                {
                    float a;
                    if (hi - lo < Settings.s_minimumQuicksortLength * inc)
                    {
                        #region small segments (round off or leaf in divide and conquer)
                        // -- sorting small segments
                        // sort the part using straight insertion sort
                        for (j = lo + inc; j <= hi; j += inc)
                        {
                            b = vecP_[j];
                            bidx = idxP_[j];
                            for (i = j - inc; i >= lo; i -= inc)
                            {
                                a = vecP_[i];
                                // Breaking on a >= b keeps equal values in their order.
                                if (a >= b) break;

                                vecP_[i + inc] = a;
                                idxP_[i + inc] = idxP_[i];
                            }
                            vecP_[i + inc] = b;
                            idxP_[i + inc] = bidx;
                        }
                        // -- recursive call
                        if (s_quickSortStackPos < 0) break;
                        // This pops lo, then hi.
                        lo = s_quickSortStackMT[s_quickSortStackPos--];
                        hi = s_quickSortStackMT[s_quickSortStackPos--];
                        #endregion
                    }
                    else
                    {
                        #region quicksort divide and conquer
                        // choose pivot from first, last, and middle element; 
                        // remark: mean of a segment might a viable pivot; do not eval mean here.
                        //         The mean of the segment is not necessarily a useful pivot if
                        //         one thinks of negative, positive and infinity numbers
                        pivIdx = lo + (((hi - lo) / inc) / 2) * inc;
                        // The sampled pairs are saved before their slots are rewritten.
                        c = vecP_[lo];  cidx = idxP_[lo];
                        piv = vecP_[pivIdx];  pividx = idxP_[pivIdx];
                        d = vecP_[hi];  didx = idxP_[hi];
                        // The lo + inc pair is saved to the pivot slot before the median is placed
                        // at lo + inc.
                        vecP_[pivIdx] = vecP_[lo + inc];  idxP_[pivIdx] = idxP_[lo + inc];
                        // This places the largest pair at lo, the smallest at hi and the median at
                        // lo + inc, which stop the scans.
                        if (c < piv)
                        {
                            if (piv < d)
                            {
                                vecP_[hi] = c; idxP_[hi] = cidx;
                                vecP_[lo] = d; idxP_[lo] = didx;
                                vecP_[lo + inc] = piv; idxP_[lo + inc] = pividx;
                            }
                            else if (c < d)
                            {
                                vecP_[lo] = piv; idxP_[lo] = pividx;
                                vecP_[lo + inc] = d; idxP_[lo + inc] = didx;
                                vecP_[hi] = c; idxP_[hi] = cidx;
                            }
                            else
                            {
                                vecP_[lo] = piv; idxP_[lo] = pividx;
                                vecP_[lo + inc] = c; idxP_[lo + inc] = cidx;
                            }
                        }
                        else
                        {
                            if (piv < d)
                            {
                                if (c < d)
                                {
                                    vecP_[lo] = d; idxP_[lo] = didx;
                                    vecP_[hi] = piv; idxP_[hi] = pividx;
                                    vecP_[lo + inc] = c; idxP_[lo + inc] = cidx;
                                }
                                else
                                {
                                    vecP_[hi] = piv; idxP_[hi] = pividx;
                                    vecP_[lo + inc] = d; idxP_[lo + inc] = didx;
                                }
                            }
                            else
                            {
                                vecP_[lo + inc] = piv; idxP_[lo + inc] = pividx;
                            }
                        }
                        // sort the actual part
                        i = lo + inc; j = hi; b = vecP_[lo + inc]; bidx = idxP_[lo + inc];
                        while (true)
                        {
                            i += inc; while (vecP_[i] > b) i += inc;
                            j -= inc; while (vecP_[j] < b) j -= inc;
                            if (j < i) break;

                            a = vecP_[i]; vecP_[i] = vecP_[j]; vecP_[j] = a;
                            // pividx is reused as a swap temporary after its value has been
                            // placed.
                            pividx = idxP_[i]; idxP_[i] = idxP_[j]; idxP_[j] = pividx;
                        }
                        // The pivot pair goes to j.
                        vecP_[lo + inc] = vecP_[j]; vecP_[j] = b;
                        idxP_[lo + inc] = idxP_[j]; idxP_[j] = bidx;
                        // -- recursive call
                        // push the larger segment part onto stack
                        if (hi - i + inc >= j - lo)
                        {
                            if (s_quickSortStackMT == null) s_quickSortStackMT = new int[100];
                            s_quickSortStackMT[++s_quickSortStackPos] = hi;
                            s_quickSortStackMT[++s_quickSortStackPos] = i;
                            hi = j - inc;
                        }
                        else
                        {
                            if (s_quickSortStackMT == null) s_quickSortStackMT = new int[100];
                            s_quickSortStackMT[++s_quickSortStackPos] = j - inc;
                            s_quickSortStackMT[++s_quickSortStackPos] = lo;
                            lo = i;
                        }
                        #endregion
                    }
                }
            }
            return;
        } 
        
        #endregion

        #endregion

        #endregion
    }
}
