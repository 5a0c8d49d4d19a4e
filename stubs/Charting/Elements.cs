// Stand-in for the WinForms chart control (System.Windows.Forms.DataVisualization.Charting), written
// for Mono, whose copy of that assembly only throws. This file: the elements a Chart holds, the
// enums and the event arguments; only the members the program uses.
using System.Collections;
using System.Collections.ObjectModel;
using System.Drawing;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum SeriesChartType { Point, Line }
    public enum AxisEnabled { Auto, True, False }
    public enum AxisArrowStyle { None, Lines }
    public enum IntervalAutoMode { FixedCount, VariableCount }
    public enum ChartImageWrapMode { Tile, Scaled }
    public enum ChartImageFormat { Png }
    public enum Docking { Right, Left }
    public enum ChartDashStyle { NotSet, Dash, Solid }
    public enum ChartElementType { Nothing, PlottingArea, DataPoint }

    public abstract class ChartNamedElement
    {
        public string Name { get; set; }
        internal Chart chart;
    }

    // A list that repaints its chart on change, names unnamed items and finds items by name.
    public class ChartElementCollection<T> : Collection<T> where T : ChartNamedElement
    {
        private readonly Chart owner;
        internal ChartElementCollection(Chart owner) { this.owner = owner; }

        public T this[string name]
        {
            get
            {
                foreach (T item in this) if (item.Name == name) return item;
                throw new ArgumentException($"No element named '{name}'.");
            }
        }

        /// <summary>
        /// Duplicate names are accepted here, unlike the chart control, which throws
        /// ArgumentException when an added element's name is already in the collection.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            if (item.Name == null) item.Name = typeof(T).Name + (Count + 1);
            item.chart = owner;
            base.InsertItem(index, item);
            owner.Invalidate();
        }

        protected override void SetItem(int index, T item) { item.chart = owner; base.SetItem(index, item); owner.Invalidate(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); owner.Invalidate(); }
        protected override void ClearItems() { base.ClearItems(); owner.Invalidate(); }
    }

    public class ElementPosition
    {
        public float X { get; internal set; }
        public float Y { get; internal set; }
        public float Width { get; internal set; }
        public float Height { get; internal set; }
        public RectangleF ToRectangleF() => new RectangleF(X, Y, Width, Height);
    }

    public class ChartArea : ChartNamedElement
    {
        public ChartArea()
        {
            AxisX = new Axis(this, false);
            AxisY = new Axis(this, true) { rounded = true };
        }

        public Axis AxisX { get; }
        public Axis AxisY { get; }
        public Cursor CursorX { get; } = new Cursor();
        public Cursor CursorY { get; } = new Cursor();
        public string BackImage { get; set; } = "";
        public ChartImageWrapMode BackImageWrapMode { get; set; }

        // The plot area (inside the axes) in percent of the chart's client size.
        public ElementPosition Position { get { chart?.DoLayout(); return position; } }
        internal readonly ElementPosition position = new ElementPosition();
        internal RectangleF plot; // the same in pixels
        internal Rectangle bounds; // the part of the control given to the area and its axes
    }

    public class Axis
    {
        private readonly ChartArea area;
        internal readonly bool vertical;
        internal bool rounded;
        internal double lo = 0, hi = 1; // limits in use, set by the layout
        internal double[] ticks = new double[0];
        internal string[] labels = new string[0];

        internal Axis(ChartArea area, bool vertical) { this.area = area; this.vertical = vertical; }

        public string Title { get; set; } = "";
        public Font TitleFont { get; set; }
        public Color TitleForeColor { get; set; } = Color.Black;
        public double Minimum { get; set; } = double.NaN;
        public double Maximum { get; set; } = double.NaN;
        public bool IsReversed { get; set; }
        public bool IsStartedFromZero { get; set; } = true;
        public double Interval { get; set; }
        public double Crossing { get; set; } = double.NaN;
        public AxisEnabled Enabled { get; set; }
        public AxisArrowStyle ArrowStyle { get; set; }
        public IntervalAutoMode IntervalAutoMode { get; set; }
        public LabelStyle LabelStyle { get; } = new LabelStyle();
        public Grid MajorGrid { get; } = new Grid();
        public AxisScrollBar ScrollBar { get; } = new AxisScrollBar();
        public AxisScaleView ScaleView { get; } = new AxisScaleView();

        // Widens automatic limits to whole intervals.
        public void RoundAxisValues() { rounded = true; }

        public double PixelPositionToValue(double position)
        {
            area.chart?.DoLayout();
            RectangleF p = area.plot;
            double f = vertical ? (p.Bottom - position) / p.Height : (position - p.Left) / p.Width;
            if (IsReversed) f = 1 - f;
            return lo + f * (hi - lo);
        }

        internal float ValueToPixel(double value)
        {
            RectangleF p = area.plot;
            double f = (value - lo) / (hi - lo);
            if (IsReversed) f = 1 - f;
            double px = vertical ? p.Bottom - f * p.Height : p.Left + f * p.Width;
            return (float)Math.Max(-1e6, Math.Min(1e6, px)); // GDI+ fails on huge coordinates
        }
    }

    public class LabelStyle
    {
        public string Format { get; set; } = "";
        public bool IsEndLabelVisible { get; set; } = true;
    }

    public class Grid { public int LineWidth { get; set; } = 1; }
    public class AxisScrollBar { public bool Enabled { get; set; } public bool IsPositionedInside { get; set; } }
    public class AxisScaleView { public bool Zoomable { get; set; } }

    public class Cursor
    {
        public bool IsUserSelectionEnabled { get; set; }
        public double Interval { get; set; } = 1;
        public double SelectionStart { get; set; } = double.NaN;
        public double SelectionEnd { get; set; } = double.NaN;
    }

    public class Series : ChartNamedElement
    {
        public Series() { Points = new DataPointCollection(this); }
        public DataPointCollection Points { get; }
        /// <summary>
        /// In this stub, a new series is drawn as a line, unlike the chart control, whose default
        /// chart type is Column (a type this stub does not define).
        /// </summary>
        public SeriesChartType ChartType { get; set; } = SeriesChartType.Line;
        /// <summary>
        /// In this stub, every new series starts RoyalBlue, unlike the chart control, whose default
        /// is Color.Empty so that each series takes the next palette colour.
        /// </summary>
        public Color Color { get; set; } = Color.RoyalBlue;
        public int BorderWidth { get; set; } = 1;
        public string LegendText { get; set; } = "";
    }

    public class DataPoint
    {
        public DataPoint(double xValue, double yValue) { XValue = xValue; YValues = new[] { yValue }; }
        public double XValue { get; set; }
        public double[] YValues { get; set; }
    }

    public class DataPointCollection : Collection<DataPoint>
    {
        private readonly Series series;
        internal DataPointCollection(Series series) { this.series = series; }

        /// <summary>
        /// Only the first y sequence is read here, so each point gets one y value. The chart
        /// control gives each point one y value per sequence passed.
        /// </summary>
        public void DataBindXY(IEnumerable xValue, params IEnumerable[] yValues)
        {
            Clear();
            IEnumerator y = yValues[0].GetEnumerator();
            foreach (object x in xValue)
                if (y.MoveNext()) Add(new DataPoint(Convert.ToDouble(x), Convert.ToDouble(y.Current)));
        }

        protected override void InsertItem(int index, DataPoint item) { base.InsertItem(index, item); series.chart?.Invalidate(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); series.chart?.Invalidate(); }
        protected override void ClearItems() { base.ClearItems(); series.chart?.Invalidate(); }
    }

    public class Legend : ChartNamedElement
    {
        public string Title { get; set; } = "";
        public Docking Docking { get; set; } = Docking.Right;
    }

    public class NamedImage : ChartNamedElement
    {
        public NamedImage(string name, Image image) { Name = name; Image = image; }
        public Image Image { get; set; }
    }

    public class SmartLabelStyle { public bool Enabled { get; set; } = true; }

    public abstract class Annotation : ChartNamedElement
    {
        public Axis AxisX { get; set; }
        public Axis AxisY { get; set; }
        public double X { get; set; } = double.NaN;
        public double Y { get; set; } = double.NaN;
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public bool IsSizeAlwaysRelative { get; set; } = true;
        public DataPoint AnchorDataPoint { get; set; }
        public double AnchorX { get; set; } = double.NaN;
        public double AnchorY { get; set; } = double.NaN;
        public bool AllowMoving { get; set; }
        public string ClipToChartArea { get; set; } = "NotSet";
        public Color ForeColor { get; set; } = Color.Black;
        public Color BackColor { get; set; } = Color.Empty;
        public Color LineColor { get; set; } = Color.Black;
        public int LineWidth { get; set; } = 1;
        public ChartDashStyle LineDashStyle { get; set; } = ChartDashStyle.Solid;
        public Color ShadowColor { get; set; }
        public Font Font { get; set; }
        public SmartLabelStyle SmartLabelStyle { get; } = new SmartLabelStyle();
    }

    public class TextAnnotation : Annotation { public string Text { get; set; } = ""; }
    public class CalloutAnnotation : TextAnnotation { }
    public class LineAnnotation : Annotation { public bool IsInfinitive { get; set; } }
    public class VerticalLineAnnotation : LineAnnotation { }

    public class HitTestResult
    {
        public ChartElementType ChartElementType { get; internal set; }
        public int PointIndex { get; internal set; } = -1;
        public Series Series { get; internal set; }
        public ChartArea ChartArea { get; internal set; }
    }

    public class ToolTipEventArgs : EventArgs
    {
        internal ToolTipEventArgs(HitTestResult result) { HitTestResult = result; }
        public HitTestResult HitTestResult { get; }
    }

    public class CursorEventArgs : EventArgs
    {
        internal CursorEventArgs(ChartArea area, Axis axis) { ChartArea = area; Axis = axis; }
        public ChartArea ChartArea { get; }
        public Axis Axis { get; }
    }
}
