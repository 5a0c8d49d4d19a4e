/*
 * Runs ILQuickSort's ST, MT and IDX variants over several element types, full and strided ranges,
 * NaNs, organ-pipe input and collections forced during sorting. Each case sorts a clone through
 * Check and compares it with LINQ's order. Check also confirms that cells off the stride are
 * untouched and, for index sorts, that idx points back to each value's source. CheckAll runs
 * whichever variants it is given over two ranges. One test changes a static threshold in
 * ILNumerics.Settings and restores it in finally; test parallelization is turned off in
 * AppStartTests.cs.
 */
using System;
using System.Linq;
using System.Threading;
using ILNumerics.Algorithms;
using Xunit;

public class ILQuickSortTests
{
    /// <summary>
    /// lo and hi are inclusive bounds and inc is the stride. The index variant reorders idx
    /// together with vec.
    /// </summary>
    delegate void Sort<T>(T[] vec, int lo, int hi, int inc);
    delegate void SortIdx<T>(T[] vec, double[] idx, int lo, int hi, int inc);

    /// <summary>
    /// A fixed seed gives the same data on every run. make maps raw values from -30000..29999 onto
    /// the element type.
    /// </summary>
    static T[] Random<T>(int n, Func<int, T> make, int seed = 1)
    {
        var rnd = new Random(seed);
        return Enumerable.Range(0, n).Select(_ => make(rnd.Next(-30000, 30000))).ToArray();
    }

    // Sorts a copy of data over lo..hi with stride inc and checks the strided cells against LINQ's
    // order, the cells off the stride untouched, and (with an index sort) idx naming each value's
    // original position.
    static void Check<T>(T[] data, int lo, int hi, int inc, bool descending, Sort<T> sort = null, SortIdx<T> sortIdx = null)
    {
        // The original data stays untouched for building the expected order and checking the other
        // cells.
        var a = (T[])data.Clone();
        // idx starts as the identity, so after sorting each entry holds the original position of
        // the value now in that cell.
        var idx = Enumerable.Range(0, a.Length).Select(i => (double)i).ToArray();
        if (sort != null) sort(a, lo, hi, inc); else sortIdx(a, idx, lo, hi, inc);
        // The cells are lo, lo+inc, …, up to hi, which is (hi-lo)/inc + 1 cells. For n=3001, the
        // range 2..2996 with stride 3 gives 999 cells.
        var cells = Enumerable.Range(0, (hi - lo) / inc + 1).Select(k => lo + k * inc).ToArray();
        var expected = cells.Select(c => data[c]).OrderBy(v => v).ToArray();
        if (descending) Array.Reverse(expected);
        for (int k = 0; k < cells.Length; k++)
        {
            Assert.Equal(expected[k], a[cells[k]]);
            // The value in each sorted cell must be the one that idx says it came from.
            if (sortIdx != null) Assert.Equal(a[cells[k]], data[(int)idx[cells[k]]]);
        }
        for (int i = 0; i < a.Length; i++)
            if (i < lo || i > hi || (i - lo) % inc != 0) Assert.Equal(data[i], a[i]);
    }

    static void CheckAll<T>(T[] data, bool desc, Sort<T> st, Sort<T> mt, SortIdx<T> stIdx, SortIdx<T> mtIdx)
    {
        // The second range leaves two cells at the start and four at the end unsorted and uses
        // stride 3.
        foreach (var (lo, hi, inc) in new[] { (0, data.Length - 1, 1), (2, data.Length - 5, 3) })
        {
            if (st != null) Check(data, lo, hi, inc, desc, st);
            if (mt != null) Check(data, lo, hi, inc, desc, mt);
            if (stIdx != null) Check(data, lo, hi, inc, desc, null, stIdx);
            if (mtIdx != null) Check(data, lo, hi, inc, desc, null, mtIdx);
        }
    }

    [Fact]
    public void SortsEveryElementTypeBothDirectionsWithAndWithoutIndex()
    {
        const int n = 3001;
        // Shifting by 30000 maps the values onto 0..59999, so none are negative.
        var u = Random(n, v => (uint)(v + 30000));
        CheckAll(u, false, ILQuickSort.QuickSortAscST, ILQuickSort.QuickSortAscMT, ILQuickSort.QuickSortAscIDXST, ILQuickSort.QuickSortAscIDXMT);
        CheckAll(u, true, ILQuickSort.QuickSortDescST, ILQuickSort.QuickSortDescMT, ILQuickSort.QuickSortDescIDXST, ILQuickSort.QuickSortDescIDXMT);
        var us = Random(n, v => (ushort)(v + 30000));
        CheckAll(us, false, ILQuickSort.QuickSortAscST, ILQuickSort.QuickSortAscMT, ILQuickSort.QuickSortAscIDXST, ILQuickSort.QuickSortAscIDXMT);
        CheckAll(us, true, ILQuickSort.QuickSortDescST, ILQuickSort.QuickSortDescMT, ILQuickSort.QuickSortDescIDXST, ILQuickSort.QuickSortDescIDXMT);
        var s = Random(n, v => (short)v);
        // A null argument skips that variant for this element type.
        CheckAll(s, false, ILQuickSort.QuickSortAscST, null, ILQuickSort.QuickSortAscIDXST, null);
        CheckAll(s, true, ILQuickSort.QuickSortDescST, null, ILQuickSort.QuickSortDescIDXST, ILQuickSort.QuickSortDescIDXMT);
        var l = Random(n, v => (long)v * 100000);
        CheckAll(l, false, null, ILQuickSort.QuickSortAscMT, null, ILQuickSort.QuickSortAscIDXMT);
        CheckAll(l, true, null, ILQuickSort.QuickSortDescMT, null, ILQuickSort.QuickSortDescIDXMT);
        var f = Random(n, v => v / 7f);
        CheckAll(f, false, ILQuickSort.QuickSortAscST, ILQuickSort.QuickSortAscMT, ILQuickSort.QuickSortAscIDXST, ILQuickSort.QuickSortAscIDXMT);
        CheckAll(f, true, ILQuickSort.QuickSortDescST, ILQuickSort.QuickSortDescMT, ILQuickSort.QuickSortDescIDXST, ILQuickSort.QuickSortDescIDXMT);
        // The shift by 33 bits puts the values above the 32-bit range.
        var ul = Random(n, v => (ulong)(v + 30000) << 33);
        CheckAll(ul, false, null, ILQuickSort.QuickSortAscMT, null, ILQuickSort.QuickSortAscIDXMT);
        CheckAll(ul, true, null, ILQuickSort.QuickSortDescMT, null, ILQuickSort.QuickSortDescIDXMT);
    }

    [Fact]
    public void FloatNaNsLeaveTheRangeAndTheRestIsSorted()
    {
        // In C#, v % 5 is 0 for multiples of 5 of either sign, so about one value in five is NaN.
        var f = Random(501, v => v % 5 == 0 ? float.NaN : v / 3f);
        Sort<float>[] sorts = { ILQuickSort.QuickSortAscST, ILQuickSort.QuickSortDescST, ILQuickSort.QuickSortAscMT, ILQuickSort.QuickSortDescMT };
        SortIdx<float>[] idxSorts = { ILQuickSort.QuickSortAscIDXST, ILQuickSort.QuickSortDescIDXST, ILQuickSort.QuickSortAscIDXMT, ILQuickSort.QuickSortDescIDXMT };
        for (int k = 0; k < 4; k++)
        {
            bool desc = k % 2 == 1;
            float[] a = (float[])f.Clone(), b = (float[])f.Clone();
            var idx = Enumerable.Range(0, a.Length).Select(i => (double)i).ToArray();
            sorts[k](a, 0, a.Length - 1, 1);
            idxSorts[k](b, idx, 0, b.Length - 1, 1);
            int numbers = f.Count(v => !float.IsNaN(v));
            // Ordering by -v gives the descending order without reversing, since the values have
            // no NaNs.
            var expected = f.Where(v => !float.IsNaN(v)).OrderBy(v => desc ? -v : v).ToArray();
            // In both directions the numbers come first in order, and every NaN ends up after
            // them.
            Assert.Equal(expected, a.Take(numbers));
            Assert.All(a.Skip(numbers), v => Assert.True(float.IsNaN(v)));
            Assert.Equal(expected, b.Take(numbers));
            // idx must match every cell, including the NaN cells at the end.
            for (int i = 0; i < b.Length; i++)
                Assert.Equal(f[(int)idx[i]], b[i]);
        }
        // A range that is all NaN must sort without failing.
        var allNaN = new[] { float.NaN, float.NaN, float.NaN };
        ILQuickSort.QuickSortAscMT(allNaN, 0, 2, 1);
        Assert.All(allNaN, v => Assert.True(float.IsNaN(v)));
    }

    [Fact]
    public void OrganPipeInputSortsMultiThreadedWithoutOverflowingTheStack()
    {
        const int n = 150000;
        // The values rise 0..74999 and then fall from 75000 down to 1.
        var pipe = Enumerable.Range(0, n).Select(k => k < n / 2 ? k : n - k).ToArray();
        // The setting is static, so its value is saved and restored in finally for the other
        // tests.
        int handOff = ILNumerics.Settings.s_minParallelElement2Count;
        try
        {
            // every part then goes through the thread-static stack instead of the pool
            ILNumerics.Settings.s_minParallelElement2Count = int.MaxValue;
            // Three element types, both directions and one index sort all go through the MT path.
            Check(pipe.Select(v => (uint)v).ToArray(), 0, n - 1, 1, false, ILQuickSort.QuickSortAscMT);
            Check(pipe.Select(v => (long)v).ToArray(), 0, n - 1, 1, true, null, ILQuickSort.QuickSortDescIDXMT);
            Check(pipe.Select(v => (float)v).ToArray(), 0, n - 1, 1, true, ILQuickSort.QuickSortDescMT);
        }
        finally { ILNumerics.Settings.s_minParallelElement2Count = handOff; }
    }

    [Fact]
    public void MultiThreadedSortStaysCorrectWhileTheCollectorMovesObjects()
    {
        // The collector thread reads done with Volatile.Read, and setting it in finally stops the
        // loop before Join.
        bool done = false;
        // The thread forces collections nonstop while the sorts run.
        var collector = new Thread(() => { while (!Volatile.Read(ref done)) { GC.Collect(); Thread.Sleep(0); } });
        collector.Start();
        try
        {
            for (int round = 0; round < 10; round++)
            {
                // New objects are allocated each round so the collections have something to move.
                var garbage = Enumerable.Range(0, 2000).Select(i => new object()).ToArray();
                // small enough (under 8 kB) to stay in the collector's moving nursery
                Check(Random(3900, v => (ushort)(v + 30000), round), 0, 3899, 1, false, ILQuickSort.QuickSortAscMT);
                // The round number seeds Random, so each round sorts different data.
                Check(Random(3900, v => (ushort)(v + 30000), round), 0, 3899, 1, true, null, ILQuickSort.QuickSortDescIDXMT);
            }
        }
        finally { done = true; collector.Join(); }
    }
}
