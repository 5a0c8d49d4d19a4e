// Stand-in for the numerics library's plot panel (ILNumerics.Drawing), written for Mono: not a
// renderer, a WinForms control that keeps the line graphs it is given and draws them auto-scaled
// as polylines, markers as crosses and graph labels as a legend.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using ILNumerics.Drawing.Graphs;

namespace ILNumerics.Drawing
{
    public enum MarkerStyle { None, Cross }

    public class ILLegend
    {
        public bool Visible { get; set; }
    }

    public class ILGraphCollection
    {
        private readonly ILPanel panel;
        internal readonly List<ILPlot2DGraph> graphs = new List<ILPlot2DGraph>();
        internal ILGraphCollection(ILPanel panel) { this.panel = panel; }

        public ILPlot2DGraph[] AddLineGraph(ILBaseArray x, ILBaseArray y)
        {
            // The values are copied now: the caller's arrays may be gone when the panel paints.
            var graph = new ILPlot2DGraph(ToDoubles(x), ToDoubles(y));
            graphs.Add(graph);
            panel.Invalidate();
            return new[] { graph };
        }

        private static double[] ToDoubles(ILBaseArray x)
        {
            ILArray<double> a = ILMath.todouble(x);
            double[] v = new double[a.Length];
            a.ExportValues(ref v);
            return v;
        }
    }

    public class ILPanel : Control
    {
        private static readonly Color[] palette = { Color.Blue, Color.Green, Color.Red, Color.DarkCyan, Color.Magenta, Color.Olive };

        public static ILPanel Create() => new ILPanel();

        private ILPanel()
        {
            Graphs = new ILGraphCollection(this);
            Dock = DockStyle.Fill;
            BackColor = Color.White;
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        public ILGraphCollection Graphs { get; }
        public ILLegend Legend { get; } = new ILLegend();

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            List<ILPlot2DGraph> graphs = Graphs.graphs;
            IEnumerable<(double x, double y)> all = graphs.SelectMany(gr => gr.x.Zip(gr.y, (x, y) => (x, y)))
                                                          .Where(p => IsFinite(p.x) && IsFinite(p.y));
            if (!all.Any()) return;
            double x0 = all.Min(p => p.x), x1 = all.Max(p => p.x), y0 = all.Min(p => p.y), y1 = all.Max(p => p.y);
            if (x1 <= x0) { x0 -= 0.5; x1 += 0.5; }
            if (y1 <= y0) { y0 -= 0.5; y1 += 0.5; }
            var plot = new RectangleF(70, 20, Math.Max(1, ClientSize.Width - 90), Math.Max(1, ClientSize.Height - 60));
            PointF Pixel(double x, double y) => new PointF(plot.Left + (float)((x - x0) / (x1 - x0)) * plot.Width,
                                                           plot.Bottom - (float)((y - y0) / (y1 - y0)) * plot.Height);

            g.DrawRectangle(Pens.Black, plot.X, plot.Y, plot.Width, plot.Height);
            double Tick(double lo, double hi, int i) { double q = (hi - lo) * 1e-3; return Math.Round((lo + i * (hi - lo) / 4) / q) * q; }
            for (int i = 0; i <= 4; i++)
            {
                double xv = Tick(x0, x1, i), yv = Tick(y0, y1, i);
                PointF px = Pixel(xv, y0), py = Pixel(x0, yv);
                g.DrawString(xv.ToString("G4"), Font, Brushes.Black, px.X, plot.Bottom + 4, new StringFormat { Alignment = StringAlignment.Center });
                g.DrawString(yv.ToString("G4"), Font, Brushes.Black, plot.Left - 4, py.Y,
                             new StringFormat { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center });
            }

            for (int k = 0; k < graphs.Count; k++)
            {
                ILPlot2DGraph gr = graphs[k];
                Color lineColor = gr.Line.Color.IsEmpty ? palette[k % palette.Length] : gr.Line.Color;
                Color markColor = gr.Marker.Color.IsEmpty ? lineColor : gr.Marker.Color;
                var run = new List<PointF>();
                using (var pen = new Pen(lineColor, gr.Line.Width))
                using (var markPen = new Pen(markColor, 1.5f))
                {
                    for (int i = 0; i <= gr.x.Length; i++)
                    {
                        bool ok = i < gr.x.Length && i < gr.y.Length && IsFinite(gr.x[i]) && IsFinite(gr.y[i]);
                        if (ok) run.Add(Pixel(gr.x[i], gr.y[i]));
                        if (ok && gr.Marker.Shape == MarkerStyle.Cross)
                        {
                            PointF c = run[run.Count - 1];
                            g.DrawLine(markPen, c.X - 4, c.Y - 4, c.X + 4, c.Y + 4);
                            g.DrawLine(markPen, c.X - 4, c.Y + 4, c.X + 4, c.Y - 4);
                        }
                        if (ok) continue;
                        if (gr.Line.Visible && run.Count > 1) g.DrawLines(pen, run.ToArray()); // a gap breaks the line
                        run.Clear();
                    }
                }
            }

            if (!Legend.Visible) return;
            float ly = plot.Top + 6, lineH = Font.Height + 4;
            var labelled = graphs.Select((gr, k) => (gr, k)).Where(t => !string.IsNullOrEmpty(t.gr.Label.Text)).ToList();
            if (labelled.Count == 0) return;
            float w = labelled.Max(t => g.MeasureString(t.gr.Label.Text, Font).Width) + 40;
            var box = new RectangleF(plot.Right - w - 6, ly, w, labelled.Count * lineH + 6);
            g.FillRectangle(Brushes.White, box);
            g.DrawRectangle(Pens.Gray, box.X, box.Y, box.Width, box.Height);
            foreach (var (gr, k) in labelled)
            {
                Color c = gr.Line.Visible ? (gr.Line.Color.IsEmpty ? palette[k % palette.Length] : gr.Line.Color)
                                          : (gr.Marker.Color.IsEmpty ? Color.Black : gr.Marker.Color);
                using (var pen = new Pen(c, 2))
                    if (gr.Line.Visible) g.DrawLine(pen, box.X + 5, ly + lineH / 2 + 3, box.X + 30, ly + lineH / 2 + 3);
                    else { g.DrawLine(pen, box.X + 13, ly + 5, box.X + 21, ly + 13); g.DrawLine(pen, box.X + 13, ly + 13, box.X + 21, ly + 5); }
                g.DrawString(gr.Label.Text, Font, Brushes.Black, box.X + 35, ly + 3);
                ly += lineH;
            }
        }

        private static bool IsFinite(double v) => !double.IsNaN(v) && !double.IsInfinity(v);
    }
}

namespace ILNumerics.Drawing.Graphs
{
    public class ILPlot2DGraph
    {
        internal readonly double[] x, y;
        internal ILPlot2DGraph(double[] x, double[] y) { this.x = x; this.y = y; }

        public ILLine Line { get; } = new ILLine();
        public ILMarker Marker { get; } = new ILMarker();
        public ILLabel Label { get; } = new ILLabel();
    }

    public class ILLine
    {
        public bool Visible { get; set; } = true;
        public Color Color { get; set; }
        public int Width { get; set; } = 1;
    }

    public class ILMarker
    {
        public MarkerStyle Shape { get; set; }
        public Color Color { get; set; }
    }

    public class ILLabel
    {
        public string Text { get; set; } = "";
    }
}
