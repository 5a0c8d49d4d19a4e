using System;

namespace ILNumerics
{
    public static partial class ILMath
    {
        public const double pi = Math.PI;
        public static readonly ILBaseArray full = new FullIdx();
        public static readonly ILEnd end = new ILEnd(0);

        // Inclusive range a..b; either bound may be an end expression or a scalar array.
        public static ILBaseArray r(ILBaseArray a, ILBaseArray b) => new RangeIdx(a, b);

        public static bool isnull(object x) => x == null;

        static ILRetArray<T> Fill<T>(T v, int[] dims)
        {
            int[] d = ILSize.Norm(dims);
            var r = new T[Num.Prod(d)];
            if (!v.Equals(default(T)))
                for (int k = 0; k < r.Length; k++) r[k] = v;
            return new ILRetArray<T>(r, d);
        }

        public static ILRetArray<double> zeros(params int[] dims) => Fill(0.0, dims);
        public static ILRetArray<double> zeros(ILSize size) => Fill(0.0, size.d);
        public static ILRetArray<T> zeros<T>(params int[] dims) => Fill(default(T), dims);
        public static ILRetArray<T> zeros<T>(ILSize size) => Fill(default(T), size.d);
        public static ILRetArray<double> ones(params int[] dims) => Fill(1.0, dims);
        public static ILRetArray<T> ones<T>(params int[] dims) => Fill(Num<T>.O.FromD(1), dims);
        public static ILRetArray<T> ones<T>(ILSize size) => Fill(Num<T>.O.FromD(1), size.d);

        public static ILRetArray<T> counter<T>(T start, T step, ILSize size) => counter(start, step, size.d);
        public static ILRetArray<T> counter<T>(T start, T step, params int[] dims)
        {
            var o = Num<T>.O;
            int[] d = ILSize.Norm(dims);
            var r = new T[Num.Prod(d)];
            for (int k = 0; k < r.Length; k++) r[k] = o.Add(start, o.Mul(o.FromD(k), step));
            return new ILRetArray<T>(r, d);
        }

        public static ILRetArray<T> array<T>(T[] data, params int[] dims) => new ILRetArray<T>((T[])data.Clone(), dims);

        static double ScalarOf(ILBaseArray a)
        {
            var d = a.AsDouble();
            if (d.Length != 1) throw new ArgumentException("scalar expected");
            return d.Data[0];
        }

        // 1 x n row from start to end inclusive; a complex bound counts by its real part. The count
        // is rounded, not truncated: Form2.ModeSearch and Form2.LayerFields pass counts such as 29.999999999999996
        // that mean 30. Fewer than two points give [end] (zLSinLayer then doubles it).
        public static ILRetArray<double> linspace(ILBaseArray start, ILBaseArray end, ILBaseArray n)
        {
            double a = ScalarOf(start), b = ScalarOf(end);
            int m = Num.Round(ScalarOf(n));
            if (m < 2) return new ILRetArray<double>(new[] { b }, 1, 1);
            var r = new double[m];
            for (int k = 0; k < m; k++) r[k] = a + (b - a) * k / (m - 1);
            r[m - 1] = b;
            return new ILRetArray<double>(r, 1, m);
        }

        public static ILRetArray<complex> tocomplex(ILBaseArray a) => a.AsComplex();
        // The real part of complex values.
        public static ILRetArray<double> todouble(ILBaseArray a) => a.AsDouble();
        public static ILRetArray<float> tosingle(ILBaseArray a)
        {
            var d = a.AsDouble();
            return new ILRetArray<float>(Array.ConvertAll(d.Data, x => (float)x), d.Dims);
        }
        // Rounds half away from zero (zLSinLayer in Form2.LayerFields turns a computed point count into an integer).
        public static ILRetArray<int> toint32(ILBaseArray a)
        {
            var d = a.AsDouble();
            return new ILRetArray<int>(Array.ConvertAll(d.Data, Num.Round), d.Dims);
        }
    }
}
