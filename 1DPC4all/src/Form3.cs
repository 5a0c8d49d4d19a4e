/*
 * Runs the third step of the layer-stack calculation. It computes reflection R and transmission T
 * of a stack of media with an impedance recursion (CalculateToutR), then shows the result either
 * as two charts for a ρ or λ scan in the split container or as a 2D T(ρ,λ) map in a separate
 * chart. ShowInForm3 gathers thicknesses and indices, using PopulateRI4allLambda for
 * wavelength-dependent media, calls CalculateToutR and passes the results to PlotInChart, which
 * stores the stack and interface coefficients in each chart's Tag and wires up the shared mouse
 * handlers. Hovering a data point sets lastTipedPointIndex, and the Ctrl- and Alt-click,
 * peak-width and field-distribution code then work on that point. SpatialDistrib and Zspatial4Lum
 * turn the stored per-interface factors into forward and backward amplitudes through ABfromT01R01.
 * The two buttons save the shown charts as PNG, or as .mat/.xml files with MATLAB scripts.
 */
#pragma warning disable CS0219 // Variable is assigned but its value is never used
#pragma warning disable CS0162 // Unreachable code detected
#pragma warning disable CA1416

using System.Numerics;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using ILNumerics;

using System.Text;

using static _1DPC4all.Form0MDIMain;
using static _1DPC4all.P12;

using System.Threading;
using System.Linq;
using static _1DPC4all.Extensions4FENVOVEL;
using System.Runtime.CompilerServices;
using static HSLColor;
using System.Xml.Linq;
using System.IO.Compression;
using System.Threading.Tasks;
using static ILNumerics.ILMath;
using System.Data.Common;
using System.Drawing.Drawing2D;

namespace _1DPC4all
{
    public partial class Form3 : Form
    {
        /// <summary>
        /// Imaginary unit used to build complex zeros (0 * imUnit) and the phase factor 2πi/λ;
        /// multiplying real values by it is how they get a complex type throughout this class.
        /// </summary>
        public static readonly ILNumerics.complex imUnit = ILNumerics.complex.i;
        /// <summary>
        /// While true, PopulateRI4allLambda shifts each layer whose index cell is tagged as edited
        /// so that its dispersion curve passes through the typed value at the current wavelength.
        /// </summary>
        public bool IsCellValueWasChangedByUser = false;
        /// <summary>
        /// Index of the data point last hovered (see chart4img_GetToolTipText) or, while a
        /// luminescence spectrum is computed, of the current direction. Annotations, CalcWidth,
        /// SpatialDistrib and Zspatial4Lum all read it as the point or coefficient column to work
        /// on, so it has to be set before they run.
        /// </summary>
        public int lastTipedPointIndex = 0;
        /// <summary>
        /// Size of the 2D T(ρ,λ) map along each axis, and also the depth sample count that
        /// SpatialDistrib requests from zLSinLayer for each layer.
        /// </summary>
        public int numXYpoints4disp;
        /// <summary>
        /// The 2D map's wavelength grid, ρ grid and T matrix (ρ rows × λ columns) are kept after
        /// ShowInForm3 so that saveOne2DsetOfData can write them later; they stay null until a map
        /// has been computed.
        /// </summary>
        ILArray<double> lambdaInLS4disp = null;
        ILArray<double> rhoInLS4disp = null;
        ILArray<double> aT4disp = null;

        /// <summary>
        /// KeyPreview lets Form3_KeyDown receive F1 even when a chart has focus. Convert.ToInt32
        /// rounds the double to the nearest integer, sending halves to the even value, so 100.5
        /// gives 100 and 101.5 gives 102.
        /// </summary>
        public Form3(double iniNumXYpoints)
        {
            InitializeComponent();
            Font = SystemFonts.DefaultFont;
            KeyPreview = true; // to enable keyDown on this Form
            numXYpoints4disp = Convert.ToInt32(iniNumXYpoints);
        }

        /// <summary>
        /// Sets the caption once, when the form is loaded, from VersionLabel.
        /// </summary>
        private void Form3_Load(object sender, EventArgs e)
        {
            this.Text = VersionLabel;
        }

        /// <summary>
        /// Builds the caption text from the executing assembly's version, inserting its Major,
        /// Minor, Build and Revision parts in that order.
        /// </summary>
        public string VersionLabel
        {
            get
            {
                Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                return $"www.photonic-solver.example (version {version.Major}.{version.Minor}.{version.Build}.{version.Revision})";
            }
        }

        /// <summary>
        /// Click handler for image charts that carry the grid tuple. A Ctrl+left click inside the
        /// chart area reads the grid value under the cursor and pins a callout with it. A click
        /// outside the area adds a warning callout. A right click removes every annotation and the
        /// anchor points the callouts added. Returns at once if any grid array is null.
        /// </summary>
        public void chart4img_MouseClick4Img(object sender, MouseEventArgs e, (double[] xDoubles, double[] yDoubles, double[,] zDoubles, int[,] maskBoolInts) tupleXYZ, bool isYreversed = true)
        {
            // The x and y grids are wrapped as ILArrays so that the comparisons below can test the
            // click against every grid value at once; z stays a plain array indexed [x, y].
            double[,] zDisplayImageDoubles = tupleXYZ.zDoubles;
            ILArray<double> yDispImageDoubles = tupleXYZ.yDoubles;
            ILArray<double> xDispImageDoubles = tupleXYZ.xDoubles;

            if (xDispImageDoubles == null || yDispImageDoubles == null || zDisplayImageDoubles == null) return;

            // sender has to be a Chart; only chart area 0 and series 0 are used.
            Chart sendingChart = sender as Chart;
            ChartArea currArea = sendingChart.ChartAreas[0];

            // Only clicks inside the chart-area rectangle read values from the grid.
            if (ChartAreaClientRectangle(sendingChart, currArea).Contains(e.Location))
            {
                if (e.Button == MouseButtons.Left && ModifierKeys == Keys.Control)
                {
                    // Converts pixel coordinates to axis values, so the grid lookup below works in
                    // data units.
                    double xx8click = currArea.AxisX.PixelPositionToValue(e.X);
                    double yy8click = currArea.AxisY.PixelPositionToValue(e.Y);

                    // Stays 0 if the lookup below throws, so the callout then reports 0 instead of
                    // the click failing.
                    double zz8click = 0.0;
                    try
                    {
                        // Counting the grid values not above the click gives the index. With an x
                        // grid [0, 1, 2, 3], a click at 1.7 counts 2, minus 1 is index 1. A click
                        // left of the grid counts 0 and clamps to 0; a click right of it clamps to
                        // the last index. The grid has to be ascending for this count to mean a
                        // position.
                        int indOfClickedPointX = Extensions4FENVOVEL.Clamp((int)(ILMath.sum(ILMath.toint32(xx8click >= xDispImageDoubles)) - 1), 0, xDispImageDoubles.Length - 1); // X-index of the nearest  smaller grid x-value from the click position;
                        int indOfClickedPointY = Extensions4FENVOVEL.Clamp((int)(ILMath.sum(ILMath.toint32(yy8click >= yDispImageDoubles)) - 1), 0, yDispImageDoubles.Length - 1); // Y-index of the nearest  smaller grid y-value from the click position;
                        // With isYreversed the z matrix is read as [x, y] directly. Otherwise the
                        // y index is mirrored, so on a 5-point y grid index 1 reads column 3,
                        // which suits an image whose y axis runs the other way.
                        if (isYreversed) zz8click = zDisplayImageDoubles[indOfClickedPointX, indOfClickedPointY];
                        else zz8click = zDisplayImageDoubles[indOfClickedPointX, yDispImageDoubles.Length - 1 - indOfClickedPointY];
                    }
                    catch (Exception) { }

                    // The label names a log value for the reversed-axis map and a plain T(y,x)
                    // otherwise; the value is printed with 4 significant digits.
                    var annDoubles = isYreversed ? "log(T)(at z=0)" : "T(y,x)";
                    var label4annDoubles = annDoubles + " = " + zz8click.ToString("G4", CultureInfo.InvariantCulture) + " for " + $"\n[{currArea.AxisX.Title} = {xx8click.ToString("0.####", CultureInfo.InvariantCulture)};" + $"\n{currArea.AxisY.Title} = {yy8click.ToString("0.##", CultureInfo.InvariantCulture)}]";
                    var myCallout = new CalloutAnnotation();
                    // A callout needs a DataPoint to anchor to, so each Ctrl+click appends one at
                    // the click position to series 0. The right-click branch below removes these
                    // points again.
                    sendingChart.Series[0].Points.Add(new DataPoint(xx8click, yy8click)); // add  a new point
                    myCallout.AnchorDataPoint = sendingChart.Series[0].Points.Last(); // set last clicked point for annotation text
                    myCallout.AllowMoving = true;
                    myCallout.SmartLabelStyle.Enabled = true; // in order not to infringe on the chart elements
                    myCallout.ShadowColor = Color.White;
                    myCallout.Text = label4annDoubles;

                    sendingChart.Annotations.Add(myCallout);
                }
            }
            else
            {
                string annOutsideChartArea = "You have clicked beyond ChartArea";
                // Anchored at series point lastTipedPointIndex, not at the click position, because
                // a click outside the area has no data coordinates.
                AddAnnotationText2Point(new CalloutAnnotation(), sendingChart, annOutsideChartArea, Color.MediumVioletRed); // initiate calloutAnnotation

            }
            // Runs for right clicks both inside and outside the area. Points are removed from the
            // end down to index 1, so index 0 survives and every anchor point added by Ctrl+clicks
            // is dropped; with 4 points, indices 3, 2 and 1 are removed.
            if (e.Button == MouseButtons.Right) // to remove all annotations for the chart
            {
                sendingChart.Annotations.Clear();
                int numPoints = sendingChart.Series[0].Points.Count;
                if (numPoints > 1) // to clear the bufer before the next mouse click
                {
                    for (int k = numPoints - 1; k > 0; k--)
                    {
                        sendingChart.Series[0].Points.RemoveAt(k);
                    }
                }
            }
        }

        /// <summary>
        /// Converts the chart area's Position, held in percent of the chart control, to pixels so
        /// that a mouse location can be tested against it. For an 800×600 client and a Position of
        /// (10, 5, 80, 90) the result is (80, 30, 640, 540). It covers the whole chart area, axis
        /// labels included, not only the inner plot.
        /// </summary>
        public RectangleF ChartAreaClientRectangle(Chart chart, ChartArea CA)
        {
            RectangleF CA_rect = CA.Position.ToRectangleF(); // area in percentage coordinate
            float pw = chart.ClientSize.Width / 100f;   // one percentage point of the control's width
            float ph = chart.ClientSize.Height / 100f;   // one percentage point of the control's height
            return new RectangleF(
                pw * CA_rect.X,      // x-coordinate of upper left corner
                ph * CA_rect.Y,      // y-coordinate of upper left corner
                pw * CA_rect.Width,  // width of the area
                ph * CA_rect.Height  // height of the area
            );
        }

        /// <summary>
        /// Builds a new line chart for one x/y series and adds it, docked to fill, to panel12,
        /// which must not be null. dict4Ch must hold nameX, nameY and color, a known color name; an
        /// optional colorAsInt ARGB value overrides the color and also tints the axis titles.
        /// tuple4Plot goes into the chart's Tag for chart4img_MouseClick and SpatialDistrib. A
        /// non-null d4vLines4in switches to the layer-profile layout, with dashed vertical lines at
        /// the layer edges and numbered labels.
        /// </summary>
        public void PlotInChart(ILInArray<double> xx4in, ILInArray<double> yy4in, Dictionary<string, string> dict4Ch, SplitterPanel panel12 = null, (ILArray<ILNumerics.complex> T01, ILArray<ILNumerics.complex> R01, ILArray<double> lambda0Array, ILArray<ILNumerics.complex> d4all, ILArray<ILNumerics.complex> n4all, bool isTM)? tuple4Plot = default, ILInArray<Double> d4vLines4in = null)
        {
            // ILNumerics memory scope for the input arrays and for the temporaries created in this
            // method.
            using var _d = ILScope.Enter(xx4in, yy4in, d4vLines4in);

            ILArray<double> xx4out = xx4in;
            ILArray<double> yy4out = yy4in;
            ILArray<double> d4vLines4out = d4vLines4in;

            // The chart binds plain double arrays, so the ILArrays are copied out first.
            double[] xx4outDoubles = frm0.ILArrayTo1DSystemArray<double>(xx4out);
            double[] yy4outDoubles = frm0.ILArrayTo1DSystemArray<double>(yy4out);

            Chart chart4img = new Chart();
            ChartArea ca = new ChartArea();
            Series s = new Series();
            // The series is named after the Y title; saveTwo1DsetsOfData later matches on this
            // name to choose the variable name in the saved files.
            chart4img.Series.Add(s); s.Name = dict4Ch["nameY"];
            chart4img.ChartAreas.Add(ca);
            ChartArea CA = chart4img.ChartAreas[0];
            CA.AxisX.Title = dict4Ch["nameX"];
            CA.AxisY.Title = dict4Ch["nameY"];
            chart4img.Name = "chart4images1D";
            ca.Name = "chArea0";
            // Holds the nullable tuple, or null when none is passed. SpatialDistrib casts it back,
            // so only charts built with a tuple can use the Alt+click field plot.
            chart4img.Tag = tuple4Plot;
            chart4img.Series[0].Points.DataBindXY(xx4outDoubles, yy4outDoubles);

            // creation of  a graph with specified Indents
            s.ChartType = SeriesChartType.Line;     //  a line graph in ChartAreas [0] area
            CA.AxisX.IsStartedFromZero = false;         //  not necessarily starting from zero
            CA.AxisY.IsStartedFromZero = false;         //  not necessarily starting from zero
            CA.AxisX.RoundAxisValues(); // round Axis Values
            CA.AxisX.IntervalAutoMode = IntervalAutoMode.VariableCount; // a number of intervals
            CA.AxisX.LabelStyle.IsEndLabelVisible = true; // set the visibility of the upper  value of axis X/
            CA.AxisY.LabelStyle.IsEndLabelVisible = true;
            CA.AxisY.LabelStyle.Format = "G";
            CA.AxisX.LabelStyle.Format = "G";
            CA.AxisY.LabelStyle.Format = "0.###;-0.###";
            CA.AxisX.LabelStyle.Format = "0.###;-0.###";

            CA.AxisX.Enabled = AxisEnabled.True; // visible X axis  - YES
            CA.AxisY.Enabled = AxisEnabled.True;  // visible Y axis   - YES

            CA.AxisX.TitleFont = new Font("Unicode", 12);
            CA.AxisY.TitleFont = new Font("Unicode", 16);
            var colorStr = dict4Ch["color"];
            // Color.FromName gives a color with all ARGB parts 0 for an unknown name, so the color
            // value must be a known name unless colorAsInt is supplied.
            Color colorDrawing = Color.FromName(colorStr); // from System.Drawing

            // colorAsInt is used only when present and parsable as an Int32; it then also colors
            // both axis titles.
            if (dict4Ch.TryGetValue("colorAsInt", out string colorAsInteger) && Int32.TryParse(colorAsInteger, out int colorAsInt))
            {
                colorDrawing = Color.FromArgb(colorAsInt); // from System.Drawing
                CA.AxisX.TitleForeColor = colorDrawing;
                CA.AxisY.TitleForeColor = colorDrawing;
            }

            s.Color = colorDrawing; // from System.Drawing
            s.BorderWidth = 2;

            // The X axis zooms by cursor selection, and the X cursor snaps to 1e-3. The selection
            // it produces is what the SelectionRangeChanging and SelectionRangeChanged handlers
            // read for CalcWidth.
            CA.AxisX.ScrollBar.Enabled = true;
            CA.CursorX.IsUserSelectionEnabled = true;
            CA.AxisX.ScaleView.Zoomable = true;
            CA.AxisX.ScrollBar.IsPositionedInside = true;
            CA.CursorX.Interval = 1e-3; // For more accurate detection of Lsp

            // The Y axis zooms the same way, with the cursor snapping to 0.1.
            CA.AxisY.ScrollBar.Enabled = true;
            CA.CursorY.IsUserSelectionEnabled = true;
            CA.AxisY.ScaleView.Zoomable = true;
            CA.AxisY.ScrollBar.IsPositionedInside = true;
            CA.CursorY.Interval = 1e-1; // For more accurate detection of Lsp

            chart4img.Dock = DockStyle.Fill;

            // Layer-profile layout, used when vertical-line positions are given (from
            // SpatialDistrib); plain charts get grid lines instead.
            if (!isnull(d4vLines4out))
            {
                // Rounds the axis start down to a multiple of 100: a first x of 237 starts the
                // axis at 200, and −37 starts it at −100.
                CA.AxisX.Minimum = Math.Floor(xx4outDoubles[0] / 100) * 100;
                // Only X titles containing "(from maximum)" get this branch, with fixed 100-unit
                // intervals and integer labels.
                if (CA.AxisX.Title.Contains("(from maximum)"))
                {
                    // help for removal of to close in distance lines
                    for (int k = 1; k < d4vLines4out.Length; k++)
                    {
                        if ((bool)(abs(d4vLines4out[k - 1]) == 0.0) && (bool)(abs(d4vLines4out[k]) == 0.0))
                        {
                            d4vLines4out[k - 1] = null;
                            d4vLines4out[k - 1] = null;
                        }
                    }
                    // In ILNumerics, assigning null deletes the addressed element, so the last
                    // edge gets no line in this layout.
                    d4vLines4out[end] = null;


                    CA.AxisX.Interval = 100;
                    CA.AxisX.LabelStyle.Format = "#";

                    var legend = new Legend();
                    legend.Title = "←--- ● ---→";
                    chart4img.Legends.Add(legend);
                }
                else
                {
                    // In the other layout the x axis runs right to left, and the legend is docked
                    // on the left.
                    CA.AxisX.IsReversed = true;
                    var legend = new Legend();
                    legend.Title = "→------→-------→   ";
                    chart4img.Legends.Add(legend);
                    chart4img.Legends[0].Docking = Docking.Left;
                }

                // Legend text follows the Y title: tangential quantities get the ↑↓ text and
                // normal ones the ↔ text.
                if (CA.AxisY.Title.Contains("ₜₐₙ(x)")) chart4img.Series[0].LegendText = "field vector: ↑↓";
                if (CA.AxisY.Title.Contains("ₙₒᵣₘ(x)")) chart4img.Series[0].LegendText = "field vector: ↔";

                // cntLine2draw and the running i_cntLine2draw turn each line's position in the
                // list into a layer number below.
                int cntLine2draw = d4vLines4out.Length;
                int i_cntLine2draw = 0;
                // Each element is enumerated as a one-element array and gets a dashed, infinitely
                // long vertical line plus a number label.
                foreach (ILArray<double> col in d4vLines4out)
                {

                    VerticalLineAnnotation verticalLine = new VerticalLineAnnotation();
                    verticalLine.AxisX = ca.AxisX;
                    verticalLine.AllowMoving = false;
                    verticalLine.IsInfinitive = true;
                    verticalLine.ClipToChartArea = ca.Name;
                    verticalLine.LineColor = Color.DarkGray;
                    verticalLine.LineWidth = 2;
                    verticalLine.X = col.ToSystem()[0];
                    verticalLine.LineDashStyle = ChartDashStyle.Dash;
                    chart4img.Annotations.Add(verticalLine);

                    // help number over the line
                    TextAnnotation FittingTitle = new TextAnnotation();
                    FittingTitle.AxisX = ca.AxisX;
                    FittingTitle.IsSizeAlwaysRelative = false; FittingTitle.Width = 25; FittingTitle.Height = 8; // in axisX units!!
                    FittingTitle.AxisY = ca.AxisY;
                    // Recomputed for every line from all series points; the labels sit near the
                    // top of the curve.
                    double yMax = s.Points.Select(v => v.YValues[0]).Max();
                    // Even-numbered labels sit at yMax and odd ones at 0.9·yMax, each lowered by
                    // half the label height, so labels of close neighbouring lines do not overlap.
                    // With yMax = 2 they are placed at 2 − 4 and 1.8 − 4 in axis units.
                    FittingTitle.Y = yMax * (1 - 0.1 * (i_cntLine2draw % 2)) - FittingTitle.Height / 2; // under the horizontal line
                    // The label box ends at its line, 25 axis units to the left of it.
                    FittingTitle.X = verticalLine.X - FittingTitle.Width;
                    FittingTitle.ForeColor = Color.DarkGray;
                    // Numbers the lines so that the last one is layer NL: with NL = 5 and 3 lines
                    // the labels read 3, 4 and 5.
                    FittingTitle.Text = (i_cntLine2draw + frm2.NL - cntLine2draw + 1).ToString();
                    i_cntLine2draw = i_cntLine2draw + 1;
                    FittingTitle.Font = new Font("Arial", 8);
                    chart4img.Annotations.Add(FittingTitle);

                }

                // Grid lines are hidden so that only the layer edges mark the x axis.
                CA.AxisX.MajorGrid.LineWidth = 0;
                CA.AxisY.MajorGrid.LineWidth = 0;
            }
            else
            {
                CA.AxisX.MajorGrid.LineWidth = 1;
                CA.AxisY.MajorGrid.LineWidth = 1;
            }

            // Forces a repaint after all series, axes and annotations have been set.
            chart4img.Invalidate(); // added 11/05/2013
            // Every chart shares the same click and tooltip handlers; the tooltip handler keeps
            // lastTipedPointIndex current for the click handler.
            chart4img.MouseClick += new MouseEventHandler(chart4img_MouseClick);
            chart4img.GetToolTipText += new EventHandler<ToolTipEventArgs>(chart4img_GetToolTipText);
            double[] x1x2 = new double[3];
            // x1x2 is created per chart and captured by both selection lambdas: Changing stores
            // the selection ends in slots 0 and 1, and Changed counts its events in slot 2.
            chart4img.SelectionRangeChanging += (object sender, CursorEventArgs EventArgs) => chart4img_SelectionRangeChanging(sender, EventArgs, ref x1x2);
            chart4img.SelectionRangeChanged += (object sender, CursorEventArgs EventArgs) => chart4img_SelectionRangeChanged(sender, EventArgs, x1x2);

            // label1 belongs to this Form3 even when panel12 belongs to another window.
            label1.Text = ""; // to clean label1 with 'save' hint
            panel12.Controls.Add(chart4img);// to enable scroll
        }

        /// <summary>
        /// Only on charts whose Y title is T or 1/Z_Z, and only while Ctrl is held, records the
        /// current X cursor selection in x1x2 for the Changed handler.
        /// </summary>
        private void chart4img_SelectionRangeChanging(object sender, CursorEventArgs e, ref double[] x1x2)
        {
            Chart sendingChart = (Chart)sender;
            if (sendingChart.ChartAreas[0].AxisY.Title == "T" || // defines width of the light escaping cone from the layer
                sendingChart.ChartAreas[0].AxisY.Title == "1/Z_Z") // measure the width of the peak T(ψ) in order to evaluate the escaping energy losses
            {
                if (Control.ModifierKeys == Keys.Control)
                {
                    x1x2[0] = sendingChart.ChartAreas[0].CursorX.SelectionStart;
                    x1x2[1] = sendingChart.ChartAreas[0].CursorX.SelectionEnd;
                }
            }
        }

        /// <summary>
        /// Orders the stored ends so that xMin ≤ xMax, increments the counter in slot 2 and calls
        /// CalcWidth only when the count is odd. It therefore runs on the 1st, 3rd, 5th and later
        /// odd Ctrl+drag completions on this chart and skips the others.
        /// </summary>
        private void chart4img_SelectionRangeChanged(object sender, CursorEventArgs e, double[] x1x2)
        {
            Chart sendingChart = (Chart)sender;
            if (sendingChart.ChartAreas[0].AxisY.Title == "T" || // defines width of the light escaping cone from the layer
                sendingChart.ChartAreas[0].AxisY.Title == "1/Z_Z") // measure the width of the peak T(ψ) in order to evaluate the escaping energy losses
            {
                if (Control.ModifierKeys == Keys.Control)
                {
                    var currArea = e.ChartArea;
                    var xMin = Math.Min(x1x2[0], x1x2[1]);
                    var xMax = Math.Max(x1x2[0], x1x2[1]);
                    x1x2[2] = x1x2[2] + 1;
                    if ((x1x2[2] % 2) == 1d)
                    {
                        CalcWidth(sendingChart, currArea, xMin, xMax);
                    }

                }
            }
        }

        /// <summary>
        /// Estimates the width of the peak inside [xMin, xMax] from the curvature at its top and
        /// annotates it. The selection ends snap to the nearest data points, the maximum between
        /// them is found, and the second difference there gives the curvature.
        /// sqrt(|−8·Max·dx²/Δ²y|) is the full width at half maximum of a Lorentzian with that
        /// height and curvature. For ρ charts the loss length λ/(2π·width) is added in micrometres.
        /// </summary>
        public void CalcWidth(Chart currChart, ChartArea currArea, double xMin, double xMax)
        {
            int numPoints = currChart.Series[0].Points.Count;
            DataPoint[] sendingChartDPs = currChart.Series[0].Points.ToArray();

            // Distance of every point to each selection end; the minima below give the points
            // nearest to each end.
            ILArray<double> yDPs = zeros(1, numPoints);
            ILArray<double> xMinDPs = zeros(1, numPoints);
            ILArray<double> xMaxDPs = zeros(1, numPoints);
            for (int k = 0; k < numPoints; k++)
            {
                yDPs[k] = sendingChartDPs[k].YValues[0];
                xMinDPs[k] = Math.Abs(sendingChartDPs[k].XValue - xMin);
                xMaxDPs[k] = Math.Abs(sendingChartDPs[k].XValue - xMax);
            }
            // ILNumerics min writes the position of the minimum into the array passed as its
            // second argument, so these start at 0 and receive the indices.
            ILArray<double> indofminX = 0;
            var minXMin = min(xMinDPs, indofminX);
            ILArray<double> indofminXmax = 0;
            var minXMax = min(xMaxDPs, indofminXmax);

            // For example, ends snapped to points 120 and 123 differ by 3, and the method returns
            // without drawing anything.
            if ((indofminXmax - indofminX) < 4) return; // more then 4 points in half-width is necessary to determine Slope in points of Max and Min

            // r(a, b) is an inclusive index range, so the slice holds every point from the left
            // snapped end to the right one.
            ILArray<double> y4HalfWidthDPs = yDPs[r(indofminX, indofminXmax)];
            ILArray<double> indOfMax = 0;
            // indOfMax is relative to the slice; adding indofminX below turns it back into a
            // series index.
            var Max = max(y4HalfWidthDPs, indOfMax);
            ILArray<double> dy = zeros(y4HalfWidthDPs.Length);
            // Second differences of the slice, two fewer than its points, one per interior point.
            dy = diff(y4HalfWidthDPs, 2);
            // The sample step at the peak, taken from the peak point and the one after it; the
            // width formula treats the step as uniform around the peak.
            ILArray<double> dx = sendingChartDPs[(int)(indOfMax + indofminX + 1)].XValue - sendingChartDPs[(int)(indOfMax + indofminX)].XValue;
            // dy[k] is centred on sample k+1, so the peak's curvature is dy[indOfMax-1]; a maximum on
            // the selection's edge takes the nearest centred value.
            indOfMax = Math.Max(1, Math.Min((int)indOfMax, dy.Length));
            // With Max = 1, dx = 0.001 and a second difference of −0.08, the width is
            // sqrt(8·1·10⁻⁶/0.08) = 0.01.
            var widthHalfMax_nm = frm0.ILArrayTo1DSystemArray<double>(sqrt(abs(-8 * Max * dx * dx / dy[indOfMax - 1])))[0];
            // λ comes from Step 1's text box. For λ = 600 and a width of 0.01 this gives
            // 600/(2π·0.01) ≈ 9549, shown below as 9.5 μm.
            var lossLength_nm = frm1.str2dbl(frm1.textBox4Lambda.Text) / (2 * Math.PI * widthHalfMax_nm);
            // Removes every earlier annotation of this chart, callouts included, before the new
            // one is added.
            currChart.Annotations.Clear(); // to clear previous  annotation
            var colorAnnot = ControlPaint.Light(currChart.Series[0].Color);
            // Moves the shared index to the peak point so that AddAnnotationText2Point anchors the
            // text there.
            lastTipedPointIndex = (int)(indOfMax + indofminX);
            string annotText = $"{currArea.AxisY.Title} = {currChart.Series[0].Points[lastTipedPointIndex].YValues[0].ToString("0.##", CultureInfo.InvariantCulture)}" + $"\n{currArea.AxisX.Title} = {currChart.Series[0].Points[lastTipedPointIndex].XValue.ToString("0.####", CultureInfo.InvariantCulture)}" + $"\n\n  ↔\n" + $"Δ{currArea.AxisX.Title} = {widthHalfMax_nm.ToString("0.######", CultureInfo.InvariantCulture)}";
            // The loss length is appended only on ρ charts.
            if (currArea.AxisX.Title == "ρ")
            {
                annotText = annotText + "\nLₛₘ = " + (lossLength_nm / 1000).ToString("0.#", CultureInfo.InvariantCulture) + " μm";
            }

            // Passed as a TextAnnotation, so AddAnnotationText2Point halves its anchor height and
            // enlarges its font.
            AddAnnotationText2Point(new TextAnnotation(), currChart, annotText, colorAnnot);
        }

        /// <summary>
        /// Computes and shows the Step 3 result chosen on frm2: a ρ scan, a λ scan, or, when
        /// neither radio button is checked, a 2D T(ρ,λ) map. Thicknesses and indices come from
        /// frm2.FilldnFinal as a two-column matrix. The 1D scans fill the two split-container
        /// panels with R and T charts through PlotInChart; the map goes to frm0.ShowImageInNewForm
        /// and the split container is hidden. The wait cursor and the disabled step button are
        /// restored at the end.
        /// </summary>
        public void ShowInForm3(bool isLuminescence, bool isCalcSlice, bool isPol_p) // in response to click on button4Disp
        {
            ILArray<ILNumerics.complex> d4Matrix = zeros<ILNumerics.complex>(frm2.NL + 2, 2);
            // In 2D mode the current slice's table is used, and luminescence is not requested from
            // FilldnFinal.
            d4Matrix = frm2.checkBox2D.Checked ? frm2.FilldnFinal(frm2.listDGVfor2D[frm2.oldSliceN], false) : frm2.FilldnFinal(frm2.copyOfDataGridView2n, isLuminescence);
            // Column 0 holds the thicknesses and column 1 the complex indices, one row per medium.
            ILArray<ILNumerics.complex> d4 = d4Matrix[full, 0];
            ILArray<ILNumerics.complex> n4 = d4Matrix[full, 1];
            // Rows 0 and end are the outer media, and their thicknesses are zeroed; for the last
            // medium this makes the factor exp(−ik₀n·cosθ·d) in CalculateToutR's transfer loop
            // equal 1.
            d4[0] = 0 * imUnit; d4[end] = 0 * imUnit;

            // Both panels are emptied before new charts are added.
            splitContainer.Panel1.Controls.Clear();// clear previous textBoxes of previous layersPanel
            splitContainer.Panel2.Controls.Clear();// clear previous textBoxes of previous layersPanel

            Dictionary<string, string> dirAux = new Dictionary<string, string>();
            dirAux.Add("nameY", "R or T");
            dirAux.Add("nameX", "ρ or λ");
            dirAux.Add("color", "Red or Blue");

            // Number of points for the 1D plots, read from the app settings; it is 10000 when the
            // setting is absent, and a non-numeric value throws here.
            int numPointsPerPlot = Convert.ToInt32(ReadSetting("NumPlotPoints") ?? "10000");

            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
            frm2.button2Step3.Enabled = false;

            // ρ scan: the wavelength is fixed to Step 1's value.
            if (frm2.radioButton2Rho.Checked) // scan Angle
            {
                Text = "R(ρ) and T(ρ)";
                // Evenly spaced ρ values between Step 2's limits, both ends included.
                ILArray<double> rhoInLS4outDouble = ILNumerics.ILMath.linspace(frm1.str2dbl(frm2.textBox4RhoMin.Text), frm1.str2dbl(frm2.textBox4RhoMax.Text), numPointsPerPlot);
                splitContainer.Visible = true;// set one-column double-row CA
                // Disposing the previous map chart removes it from frm3, so a 1D result is not
                // left behind an old map.
                if (frm3.Controls.ContainsKey("chart4DispImg")) frm3.Controls["chart4DispImg"].Dispose(); // clear previous chart4DispImg

                // t01, r01 and R4plot start as scalars and are filled through CalculateToutR's out
                // parameters.
                ILArray<ILNumerics.complex> t01 = 0 * imUnit;
                ILArray<ILNumerics.complex> r01 = 0 * imUnit;
                ILArray<double> R4plot = 0.0;
                ILArray<double> lambda0DoubleAarray = frm1.str2dbl(frm1.textBox4Lambda.Text);
                // Requires both the flag and at least one emitting layer in DicLumIndxPS. The
                // lower panel then shows the emitted spectrum instead of T.
                if (isLuminescence && frm2.DicLumIndxPS.Count > 0) // radiative emission:
                {
                    ILArray<double> aTm_p_outILArray = CalculateToutR<double>(lambda0DoubleAarray, rhoInLS4outDouble, d4, n4, isPol_p, R4plot, t01, r01, isLuminescence); // calculate to out  T_p or  T_s!

                    // The tuple saved in the chart's Tag lets SpatialDistrib rebuild the fields at
                    // a clicked ρ.
                    var tuple4Plot1 = (T01: t01, R01: r01, lambda0Array: lambda0DoubleAarray, d4all: d4, n4all: n4, isTM: isPol_p);
                    dirAux["nameY"] = "R"; dirAux["nameX"] = "ρ"; dirAux["color"] = "RoyalBlue";
                    PlotInChart(rhoInLS4outDouble, R4plot, dirAux, splitContainer.Panel1, tuple4Plot: tuple4Plot1);

                    dirAux["nameY"] = "∫ T(z₊₋)dz"; dirAux["color"] = "MediumVioletRed";
                    // No tuple is passed, so this chart's Tag is null; its Y title is neither R
                    // nor T, so the Alt+click field plot is not offered on it.
                    PlotInChart(rhoInLS4outDouble, aTm_p_outILArray, dirAux, splitContainer.Panel2);
                }
                else if (isCalcSlice)
                {
                    // Slice mode scans ρ at a fixed step of 1e-5 instead of the plot point count:
                    // ρ from 0.5 to 1.5 gives 100000 values. No chart is built here; the peak
                    // search is left to frm2.FindNmaxAndAllRhoPeaks.
                    var rhoMin = frm1.str2dbl(frm2.textBox4RhoMin.Text);
                    var rhoMax = frm1.str2dbl(frm2.textBox4RhoMax.Text);
                    var stepRho = 1e-5;
                    var cntRho = (int)((rhoMax - rhoMin) / stepRho);
                    ILArray<double> rhoArray4Slice = ILMath.linspace(rhoMin, rhoMax, cntRho);

                    // Effective thickness and index data on frm2, when both are set, are used in
                    // place of the current stack.
                    if ((frm2.d_eff != null) && (frm2.n_eff != null))
                    {
                        frm2.FindNmaxAndAllRhoPeaks(d4in: (frm2.d_eff, frm2.n_eff), !isPol_p, rho: rhoArray4Slice, true);
                    }
                    else
                    {
                        frm2.FindNmaxAndAllRhoPeaks(d4in: (d4, n4), isPol_p, rho: rhoArray4Slice, true);
                    }
                }
                else
                {
                    // Excitation case: R goes to the upper panel and T to the lower one, and both
                    // charts carry the tuple, so both support Alt+click.
                    ILArray<double> aTILArray = CalculateToutR<double>(lambda0DoubleAarray, rhoInLS4outDouble, d4, n4, isPol_p, R4plot, t01, r01, isCalc4Luminescence: false); // calculate to out  T_p or  T_s!
                    var tuple4Plot1 = (T01: t01, R01: r01, lambda0Array: lambda0DoubleAarray, d4all: d4, n4all: n4, isTM: isPol_p);
                    dirAux["nameY"] = "R"; dirAux["nameX"] = "ρ"; dirAux["color"] = "RoyalBlue";
                    PlotInChart(rhoInLS4outDouble, R4plot, dirAux, splitContainer.Panel1, tuple4Plot: tuple4Plot1);
                    dirAux["nameY"] = "T"; dirAux["color"] = "MediumVioletRed";
                    PlotInChart(rhoInLS4outDouble, aTILArray, dirAux, splitContainer.Panel2, tuple4Plot: tuple4Plot1);
                }
            }
            else if (frm2.radioButton2Lambda.Checked) // scan Wavelength
            {
                Text = "R(λ) and T(λ)";

                // λ scan: the grid uses the same point count as the ρ scan, and ρ is fixed to Step
                // 1's value.
                ILArray<double> lambdaInLS4outDouble = ILNumerics.ILMath.linspace(frm1.str2dbl(frm2.textBox4LambdaMin.Text), frm1.str2dbl(frm2.textBox4LambdaMax.Text), numPointsPerPlot);
                // One index column per wavelength, (NL + 2) × numPointsPerPlot, so CalculateToutR
                // gets one column per scan point.
                ILArray<ILNumerics.complex> n4Array = PopulateRI4allLambda(lambdaInLS4outDouble);
                ILArray<ILNumerics.complex> t01 = 0 * imUnit;
                ILArray<ILNumerics.complex> r01 = 0 * imUnit;
                ILArray<double> rSpectrum = 0.0;
                ILArray<double> rhoDoubleArray = frm1.str2dbl(frm1.textBox4Rho.Text);
                ILArray<double> tSpectrum = CalculateToutR<double>(lambdaInLS4outDouble, rhoDoubleArray, d4, n4Array, isPol_p, rSpectrum, t01, r01, false);
                splitContainer.Visible = true;// set one-column double-row CA
                if (frm3.Controls.ContainsKey("chart4DispImg")) frm3.Controls["chart4DispImg"].Dispose(); // clear previous chart4DispImg

                // For a λ scan the tuple's lambda0Array slot holds ρ; SpatialDistrib relies on
                // this and swaps the roles when the X title marks a λ scan.
                var tuple4Plot1 = (T01: t01, R01: r01, lambda0Array: rhoDoubleArray, d4all: d4, n4all: n4Array, isTM: isPol_p);
                dirAux["nameY"] = "R"; dirAux["nameX"] = "λ, nm"; dirAux["color"] = "Cyan";
                PlotInChart(lambdaInLS4outDouble, rSpectrum, dirAux, splitContainer.Panel1, tuple4Plot: tuple4Plot1);
                dirAux["nameY"] = "T"; dirAux["color"] = "Magenta";
                PlotInChart(lambdaInLS4outDouble, tSpectrum, dirAux, splitContainer.Panel2, tuple4Plot: tuple4Plot1);
            }
            else // 2D map
            {
                // Both grids have numXYpoints4disp points; T is filled one wavelength column at a
                // time.
                lambdaInLS4disp = ILNumerics.ILMath.linspace(frm1.str2dbl(frm2.textBox4LambdaMin.Text), frm1.str2dbl(frm2.textBox4LambdaMax.Text), numXYpoints4disp);
                rhoInLS4disp = ILNumerics.ILMath.linspace(frm1.str2dbl(frm2.textBox4RhoMin.Text), frm1.str2dbl(frm2.textBox4RhoMax.Text), numXYpoints4disp);
                aT4disp = ILNumerics.ILMath.zeros(numXYpoints4disp, numXYpoints4disp);
                // Indices for every map wavelength, computed once before the loop.
                ILArray<ILNumerics.complex> RIforAllLambda = PopulateRI4allLambda(lambdaInLS4disp);
                string buttonText = frm2.radioButton4Disp.Text;
                // Each pass computes T over the whole ρ grid for one wavelength, using that
                // wavelength's index column; no reflection output is requested.
                for (int cntL = 0; cntL < numXYpoints4disp; cntL++)
                {
                    if (isLuminescence && frm2.DicLumIndxPS.Count > 0) // radiative emission:
                    {
                        ILArray<ILNumerics.complex> t01 = 0 * imUnit;
                        ILArray<ILNumerics.complex> r01 = 0 * imUnit;
                        aT4disp[full, cntL] = CalculateToutR<double>(lambdaInLS4disp[cntL], rhoInLS4disp, d4, RIforAllLambda[full, cntL], isPol_p, null, t01, r01, isLuminescence);
                    }
                    else
                    {
                        aT4disp[full, cntL] = CalculateToutR<double>(lambdaInLS4disp[cntL], rhoInLS4disp, d4, RIforAllLambda[full, cntL], isPol_p, null, null, null, isCalc4Luminescence: false);
                    }
                    // Progress is shown when cntL·10 is a multiple of the grid size: for 200
                    // points at cntL 0, 20, 40… (0 %, 10 %, …), and for 25 points at 0, 5, 10… (0
                    // %, 20 %, …). Refresh repaints frm2 while the loop is still running.
                    if ((cntL * 10) % numXYpoints4disp == 0) 
                    {
                        frm2.radioButton4Disp.Text = $"{cntL * 100 / numXYpoints4disp}%\n completed";
                        frm2.Refresh();
                    }
                }
                // Puts back the button text that the progress messages replaced.
                frm2.radioButton4Disp.Text = buttonText;
                ILArray<double> corners = zeros(1, 6);
                corners[0] = lambdaInLS4disp[0]; //lambdaMin
                corners[1] = frm1.str2dbl(frm1.textBox4Lambda.Text); // lambdaNow
                corners[2] = lambdaInLS4disp[end]; // lambdaMax
                corners[3] = rhoInLS4disp[0]; // rhoMin
                corners[4] = frm1.str2dbl(frm1.textBox4Rho.Text); // rhoNow
                corners[5] = rhoInLS4disp[end]; // rhoMax
                double[] cornersDouble = frm0.ILArrayTo1DSystemArray<double>(corners);
                var isYreversed = true; // orientation of axis Y in the chart

                // The map is shown outside the split container, so the split container is hidden;
                // the save buttons test this to tell the two modes apart.
                splitContainer.Visible = false;// set one-column double-row CA
                if (frm3.Controls.ContainsKey("chart4DispImg")) frm3.Controls["chart4DispImg"].Dispose(); // clear previous chart4DispImg
                // The map shows log10 of T, while aT4disp itself stays linear; saveOne2DsetOfData
                // writes the linear values and its script takes log10.
                frm0.ShowImageInNewForm("log10[T(ρ,λ)]", (rhoInLS4disp, lambdaInLS4disp, log10(aT4disp), null), isRedHot: false, cornersDouble, frm3, isYreversed);
                // Looks up by name the chart that ShowImageInNewForm is expected to have added to
                // frm3, and retitles its axes.
                var currChart = frm3.Controls[frm3.Controls.IndexOfKey("chart4DispImg")] as Chart;
                currChart.ChartAreas[0].AxisX.Title = "ρ = n₀×sin(θ₀) = kₓ(λ/2π)";
                currChart.ChartAreas[0].AxisY.Title = "λ, nm";
                currChart.ChartAreas[0].AxisX.TitleFont = new Font("Unicode", 14);
                currChart.ChartAreas[0].AxisY.TitleFont = new Font("Unicode", 14);
            }

            // Restores the cursor and re-enables frm2's step button after every branch.
            System.Windows.Forms.Cursor.Current = Cursors.Default;
            frm2.button2Step3.Enabled = true;

        }

        /// <summary>
        /// Computes, for a stack of numL media (rows of d4 and n4), the power transmission at every
        /// scan point, and optionally the reflection and per-interface coefficients. Either λ has
        /// one value and ρ is scanned, or λ is scanned and ρ has one value; n4 has one column, or
        /// one per λ. Each medium gets its Snell angle from ρ = n·sinθ and a value Z, cosθ/n for p
        /// or 1/(n·cosθ) for s. M is carried from the last medium back to medium 1, and R =
        /// |(M₁−Z₀)/(M₁+Z₀)|².
        /// </summary>
        public ILRetArray<double> CalculateToutR<T>(ILInArray<double> lambda4in, ILInArray<T> rho4in, ILInArray<ILNumerics.complex> d4in, ILInArray<ILNumerics.complex> n4in, bool isPol_p, ILOutArray<double> out_R = null, ILOutArray<ILNumerics.complex> out_T01 = null, ILOutArray<ILNumerics.complex> out_R01 = null, bool isCalc4Luminescence = false)
        {
            using var _d = ILScope.Enter(lambda4in, rho4in, n4in, d4in);
            ILArray<ILNumerics.complex> d4 = d4in;
            ILArray<ILNumerics.complex> n4 = n4in;
            ILArray<double> lambda0Double = lambda4in;
            ILArray<T> rhoT = rho4in;
            ILArray<ILNumerics.complex> lambda0Array = tocomplex(lambda0Double);
            ILArray<ILNumerics.complex> rho = tocomplex(rhoT);

            int numL;
            int numEk;
            // The number of scan points numEk follows whichever input is the vector: ρ when a
            // single wavelength is given, λ otherwise.
            if (lambda0Array.Length == 1)
            {
                numEk = rho.Length;
            }
            else
            {
                numEk = lambda0Array.Length;
            }
            numL = d4.Length;

            // Rows are media and columns are scan points.
            ILArray<ILNumerics.complex> theta = zeros<ILNumerics.complex>(numL, numEk);
            ILArray<ILNumerics.complex> cosTheta = zeros<ILNumerics.complex>(numL, numEk);
            ILArray<ILNumerics.complex> Z = zeros<ILNumerics.complex>(numL, numEk);
            // Each iteration writes only row kk of theta, cosTheta and Z and reads only row kk of
            // n4, so the rows do not depend on one another.
            System.Threading.Tasks.Parallel.For(0, numL, (kk) =>
             {
                 // Calculate theta for the current layer based on RI and rho
                 theta[kk, full] = asin(rho / n4[kk, full]);

                 // Compute cosine of theta
                 cosTheta[kk, full] = cos(theta[kk, full]);

                 // pow(x, −1) is 1/x, so s-polarisation uses 1/(n·cosθ). For n = 1.5 at normal
                 // incidence both branches give 0.667.
                 Z[kk, full] = isPol_p ? cosTheta[kk, full] / n4[kk, full] : (pow((n4[kk, full] * cosTheta[kk, full]), (tocomplex(-1))));
             });

            // M is seeded with the last medium's Z, i.e. a semi-infinite exit medium with no wave
            // coming back.
            ILArray<ILNumerics.complex> M = zeros<ILNumerics.complex>(numL, numEk);
            M[numL - 1, full] = Z[numL - 1, full]; // field reflection

            // ik₀ = 2πi/λ, one value per wavelength, or a scalar in a ρ scan.
            ILArray<ILNumerics.complex> ik0 = tocomplex(2 * pi) * imUnit / lambda0Array;

            // cntL runs from numL−1 down to 2 and fills M rows numL−2 down to 1; row 0 is not
            // filled because R uses Z₀ directly. With 4 media, rows 2 and 1 are computed.
            for (int cntL = numL - 1; cntL > 1; cntL--)
            {
                // Phase of one pass through medium cntL−1, 2πi·n·cosθ·d/λ; ex1 and ex2 = 1/ex1
                // stand for the two directions.
                ILArray<ILNumerics.complex> arg = ik0 * n4[cntL - 1, full] * cosTheta[cntL - 1, full] * d4[cntL - 1];
                ILArray<ILNumerics.complex> ex1 = exp(arg);
                ILArray<ILNumerics.complex> ex2 = tocomplex(1) / ex1;
                // Transforms the value M of the media behind into the value seen at this medium's
                // front face. With d = 0 both exponentials are 1 and the expression reduces to
                // Z·2M/2Z = M, so a zero-thickness layer changes nothing.
                M[cntL - 1, full] = Z[cntL - 1, full] * ((Z[cntL - 1, full] + M[cntL, full]) * ex2 + (M[cntL, full] - Z[cntL - 1, full]) * ex1) / ((Z[cntL - 1, full] + M[cntL, full]) * ex2 + (Z[cntL - 1, full] - M[cntL, full]) * ex1);
            }


            // R is computed only when the caller passed an output array; the 2D map passes null.
            if (!isnull(out_R))
            {
                ILArray<double> Refl = abs((M[1, full] - Z[0, full]) / (M[1, full] + Z[0, full])); // field reflection for R
                ILArray<double> R = Refl * Refl;  // power reflection
                out_R.a = R;
            }

            // tr starts as ones, so its last row, which the loop never writes, is a neutral factor
            // in the prod below; t starts as zeros, so its last row stays 0.
            ILArray<ILNumerics.complex> t = zeros<ILNumerics.complex>(numL, numEk);
            ILArray<ILNumerics.complex> tr = ones<ILNumerics.complex>(numL, numEk);
            // Covers the interfaces between media img−1 and img, for img = 1 … numL−1.
            for (int img = 1; img < numL; img++)
            {
                // tr holds the amplitude factor carried from medium img−1 into medium img,
                // including medium img's phase; t holds the local reflection (M−Z)/(M+Z) at the
                // same interface.
                tr[img - 1, full] = -tocomplex(1) / ((M[img, full] + Z[img - 1, full]) * exp(-ik0 * n4[img, full] * cosTheta[img, full] * d4[img]) / (Z[img, full] + M[img, full]));
                t[img - 1, full] = (M[img, full] - Z[img - 1, full]) / (M[img, full] + Z[img - 1, full]);
            }

            // tr leaves through out_T01 and t through out_R01.
            if (!isnull(out_T01)) out_T01.a = tr;
            if (!isnull(out_R01)) out_R01.a = t;

            ILArray<double> spectr;
            // Emission needs the flag and at least one emitting layer; otherwise the excitation
            // transmission below is returned.
            if (isCalc4Luminescence && frm2.DicLumIndxPS.Count > 0)
            {
                // One emitted intensity per scan direction.
                ILArray<double> T0m = zeros<double>(new ILSize(numEk)); // vector from T_m0 of layer#0 to each km - direction
                ILArray<ILNumerics.complex> calcTanComponent = 0 * imUnit;
                ILArray<ILNumerics.complex> calcNormComponent = 0 * imUnit;
                (ILArray<ILNumerics.complex> E1, ILArray<ILNumerics.complex> S1) E1S1 = (0 * imUnit, 0 * imUnit);
                // For each direction lastTipedPointIndex is set to it, because Zspatial4Lum passes
                // it to ABfromT01R01 as the coefficient column. After the loop it keeps the last
                // direction until a tooltip resets it.
                for (int cntkm = 0; cntkm < T0m.Length; cntkm++) // km th direction of spectrum
                {
                    lastTipedPointIndex = cntkm; // to enable chart4img_GetToolTipText
                    calcTanComponent = 0 * imUnit; calcNormComponent = 0 * imUnit; // defenition of zero complex value
                    // Each emitting layer (its key in DicLumIndxPS is the layer index) adds its
                    // depth-averaged fields. The value string selects what is added: normTM_p the
                    // normal term S1, tanTE_s the tangential field E1, both adds both, and any
                    // other value adds nothing.
                    for (int cntLdeposit = 0; cntLdeposit < frm2.DicLumIndxPS.Count; cntLdeposit++)
                    {
                        var Zspatial4Lum_pAndCoeffAB = Zspatial4Lum(tr, t, lambda0Array, rho[cntkm], d4, n4, isPol_p,
                                              frm2.DicLumIndxPS.ElementAt(cntLdeposit).Key, 30);

                        E1S1 = (Zspatial4Lum_pAndCoeffAB.E1, Zspatial4Lum_pAndCoeffAB.S1);

                        switch (frm2.DicLumIndxPS.ElementAt(cntLdeposit).Value)
                        {
                            case "normTM_p": // SPP emitter at the metal face
                                calcNormComponent = calcNormComponent + E1S1.S1;
                                break;
                            case "tanTE_s":
                                calcTanComponent = calcTanComponent + E1S1.E1;// Molecules emitter in dielectrics
                                break;
                            case "both":
                                calcTanComponent = calcTanComponent + E1S1.E1;
                                calcNormComponent = calcNormComponent + E1S1.S1;
                                break;
                        }
                        // Recomputed after every layer, so the value left after the last one is
                        // |ΣE1|² + |ΣS1|². The fields add before squaring: E1 = 1 from each of two
                        // layers gives 4, not 2.
                        T0m[cntkm] = (abs(calcTanComponent) * abs(calcTanComponent)) + (abs(calcNormComponent) * abs(calcNormComponent)); // field reflection for T              
                    }
                }
                spectr = T0m;
            }
            else // excitation
            {
                // prod multiplies the interface factors down each column, giving the transmitted
                // amplitude relative to the incident one; the last row of tr is 1 and does not
                // change the product.
                ILArray<double> rt0m = abs(prod(tr));
                // For p-polarisation the squared amplitude is rescaled by |Z₀/Z_last ·
                // n₀/n_last|²; for s it is used unchanged.
                spectr = isPol_p ? (rt0m * rt0m) * pow(abs(
                     Z[0, full] / Z[numL - 1, full] * n4[0, full] / n4[numL - 1, full]
                     ), 2) : (rt0m * rt0m);

            }

            return spectr;
        }

        /// <summary>
        /// Averages the standing-wave field of layer N_last over numPoints4lambda depth samples,
        /// for one scan direction. Returns the mean tangential field E1 and, for p-polarisation
        /// only, the mean normal term S1, as in SpatialDistrib. For s-polarisation S1 is zero.
        /// </summary>
        public (ILRetArray<ILNumerics.complex> E1, ILRetArray<ILNumerics.complex> S1) Zspatial4Lum(ILInArray<ILNumerics.complex> T01_4in, ILInArray<ILNumerics.complex> R01_4in,
            ILInArray<ILNumerics.complex> lambda4in, ILInArray<ILNumerics.complex> rho4in, ILInArray<ILNumerics.complex> d4in, ILInArray<ILNumerics.complex> n4in,
            bool isPol_p, int N_last, int numPoints4lambda = 30)
        {
            // ILNumerics memory scope for the inputs and for the temporaries of this method.
            using var _d = ILScope.Enter(T01_4in, R01_4in, lambda4in, rho4in, n4in, d4in);
            ILArray<ILNumerics.complex> T01_4 = T01_4in;
            ILArray<ILNumerics.complex> R01_4 = R01_4in;
            ILArray<ILNumerics.complex> lambda0 = lambda4in;
            ILArray<ILNumerics.complex> rho4 = rho4in;
            ILArray<ILNumerics.complex> d4 = d4in;
            ILArray<ILNumerics.complex> n4 = n4in;

            // Column 0 of n4 is used, which matches a stack with a single index column, as in a ρ
            // scan.
            int rho_lambdaIndex = 0;
            // Depth samples in layer N_last, taken from frm2.zLSinLayer for this layer's
            // thickness, λ and the requested sample count.
            ILArray<ILNumerics.complex> zTH = tocomplex(frm2.zLSinLayer<ILNumerics.complex>(d4[N_last], lambda0, numPoints4lambda));
            int nz = zTH.Length;
            ILArray<ILNumerics.complex> S1 = zeros<ILNumerics.complex>(1, nz);

            // Snell angle in layer N_last for this direction's ρ.
            ILArray<ILNumerics.complex> th2 = asin(rho4 / n4[N_last, 0]);
            ILArray<ILNumerics.complex> cos_th2 = cos(th2);
            // Complex phase 2πi·n·cosθ·z/λ at every depth sample.
            ILArray<ILNumerics.complex> k0z = tocomplex(2 * pi) * imUnit * n4[N_last, rho_lambdaIndex] * cos_th2 * zTH / lambda0;

            // The forward amplitude starts at 1 in medium 0; the coefficient column is
            // lastTipedPointIndex, which CalculateToutR's loop has set to the current direction.
            var abN = ABfromT01R01(T01_4, R01_4, lastTipedPointIndex, 0);
            ILArray<ILNumerics.complex> a = abN.a;
            ILArray<ILNumerics.complex> b = abN.b;
            // a travels with exp(−k₀z) and b with exp(+k₀z).
            ILArray<ILNumerics.complex> a_N1 = a[N_last] * exp(-k0z); // forward wave
            ILArray<ILNumerics.complex> b_N1 = b[N_last] * exp(k0z);  // backward wave

            // Their sum is the tangential field at each depth, averaged on return.
            ILArray<ILNumerics.complex> eTH = a_N1 + b_N1;
            if (!isPol_p)
            {
                S1 = 0 * imUnit;
            }
            else
            {
                S1 = (a_N1 - b_N1) * sin(th2) / cos_th2;
            }

            // mean over the depth samples reduces each field to one complex value for this layer
            // and direction.
            return (mean(eTH), mean(S1));
        }

        /// <summary>
        /// F1 lists the chart mouse gestures that the click and selection handlers support.
        /// </summary>
        public void Form3_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F1)
            {
                // The hint box runs on its own background thread, so this form stays usable while
                // it is open, and the thread does not keep the process alive.
                Thread thread = new Thread(() => {
                    Thread.CurrentThread.IsBackground = true;
                    MessageBox.Show("[Shift+leftMouseClick] inside Plot →" + "\r" +
                        " → open Plot in a separate Window;" + "\n\n" +
                        "[Ctrl+leftMouseClick] at a curve inside Plot →" + "\r" +
                        @" → add annotation;" + "\n\n" +
                        "[Ctrl+leftMouseClick & drag] →" + "\r" +
                        " → select an area with a peak in T(ρ) to measure propagation length Lsw ;" + "\n\n" +
                        "[Alt+leftMouseClick] at a curve inside Plot → " + "\r" +
                        @" → plot spatial distribution of field components inside layers;" + "\n\n" +
                        "[rightMouseClick] inside Plot →" + "\r" +
                        " → remove all annotations",
                         "Hints", MessageBoxButtons.OK, MessageBoxIcon.Information);
                });
                thread.Start();
            }
        }

        /// <summary>
        /// Builds an (NL + 2) × numλ matrix of complex refractive indices, one row per medium in
        /// the order of frm2.copyOfDataGridView2n and one column per wavelength. A row's source is
        /// either a formula file (Cells[3] true, name in Cells[2]) or a table inside
        /// Resources\allRI.zip (name in Cells[1]). Each distinct file is evaluated once into
        /// forCompexRIs and shared by every row that names it. Rows edited by the user can then be
        /// shifted by a constant.
        /// </summary>
        private ILRetArray<ILNumerics.complex> PopulateRI4allLambda(ILInArray<double> lambdaInLS4disp4in)
        {
            using var _d = ILScope.Enter(lambdaInLS4disp4in);
            ILArray<double> lambdaInLS4in = lambdaInLS4disp4in;
            ILArray<ILNumerics.complex> RIforAllLambda = zeros<ILNumerics.complex>(frm2.NL + 2, lambdaInLS4in.Length);
            ILArray<double> REforAllLambda = zeros(frm2.NL + 2, lambdaInLS4in.Length);
            ILArray<double> IMforAllLambda = zeros(frm2.NL + 2, lambdaInLS4in.Length);
            //===Populate RI for all λ [specified in Step2] to ILArray RIforAllLambda


            HashSet<string> zipFileNames = new HashSet<string>();
            // HashSets drop repeated file names, so a material used by several layers is read only
            // once.
            HashSet<string> calcFileNames = new HashSet<string>();
            // Cells[3] is cast to bool, so every row must hold a boolean there.
            for (int i = 0; i < frm2.NL + 2; i++)
            {
                if ((bool)frm2.copyOfDataGridView2n.Rows[i].Cells[3].Value)
                {
                    calcFileNames.Add((frm2.copyOfDataGridView2n.Rows[i].Cells[2].Value).ToString());
                }
                else
                {
                    zipFileNames.Add((frm2.copyOfDataGridView2n.Rows[i].Cells[1].Value).ToString());
                }
            }
            Dictionary<string, ILArray<ILNumerics.complex>> forCompexRIs = new Dictionary<string, ILArray<ILNumerics.complex>>();
            ILArray<double> ones4replication = ILNumerics.ILMath.ones(1, lambdaInLS4in.Length);
            // With the loss box checked, the typed imaginary part is added at every wavelength to
            // Sellmeier and zip materials; Drude and Maxwell-Garnett results keep their own
            // imaginary part.
            ILArray<double> imagForIndex = frm2.checkBox4loss.Checked ? frm1.str2dbl(frm2.textBox4Im_n.Text) * ones4replication : 0 * ones4replication;
            foreach (var nFile in calcFileNames)
            {
                // The file extension selects the dispersion model.
                switch (Path.GetExtension(nFile))
                {
                    case ".slmr":
                        ILArray<double> table4Sellmeier = frm0.ReadSlmrDrdFile(@"Resources\calcRI\" + nFile);
                        // Wavelengths are divided by 1000, from nm to μm, before the Sellmeier
                        // evaluation; the other models get the same conversion.
                        ILArray<double> indxCalc = frm0.Sellmeier((lambdaInLS4in / 1000), table4Sellmeier);
                        forCompexRIs.Add(nFile, ILMath.tocomplex(indxCalc) + imUnit * ILMath.tocomplex(imagForIndex));
                        break;
                    case ".drd":
                        ILArray<double> tableLorentzLike = frm0.ReadSlmrDrdFile(@"Resources\calcRI\" + nFile);
                        ILArray<ILNumerics.complex> empt4DRD = ILNumerics.ILMath.zeros<ILNumerics.complex>(1, 1);
                        // Drude returns a permittivity, and its complex square root is the
                        // refractive index.
                        ILArray<ILNumerics.complex> nDrude = ILMath.sqrt(frm0.Drude((lambdaInLS4in / 1000), tableLorentzLike));
                        ILArray<double> indxReal = ILNumerics.ILMath.real(nDrude);
                        ILArray<double> indxImagMayBeZero = ILNumerics.ILMath.imag(nDrude);
                        forCompexRIs.Add(nFile, ILMath.tocomplex(indxReal) + imUnit * ILMath.tocomplex(indxImagMayBeZero));
                        break;
                    case ".gnt":
                        List<string> gntCatalogTable = new List<string>();
                        ILArray<double> matr4gnt = frm0.ReadGarnettFile(@"Resources\calcRI\" + nFile, ref gntCatalogTable);
                        ILArray<ILNumerics.complex> nMaxwellGarnett = frm0.MaxwellGarnett((lambdaInLS4in / 1000), gntCatalogTable);
                        forCompexRIs.Add(nFile, nMaxwellGarnett);
                        break;
                    // An unknown extension only shows a message. The row naming that file then
                    // finds no key in forCompexRIs, and the lookup below throws
                    // KeyNotFoundException.
                    default:
                        MessageBox.Show("Incorrect file extention (use '.slmr' '.drd' or '.gnt')", "wrong extention", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                }
            }
            foreach (var nFile in zipFileNames)
            {
                // The archive is opened anew for each file. GetEntry returns null for a name that
                // is not in the archive, and calling Open on that null throws.
                using (FileStream zipToOpenStream = File.OpenRead(@"Resources\allRI.zip")) // as Stream(for Read)
                using (ZipArchive archive = new ZipArchive(zipToOpenStream, ZipArchiveMode.Read)) // as Zip
                using (var s = archive.GetEntry(nFile).Open())
                using (StreamReader stream = new StreamReader(s)) // in-file reading
                {
                    ILArray<double> matr4zip = frm0.ReadZipRI(stream); // read whole row * 3 columns matrix which is in the Chosen file with |StreamReader sr|

                    // Values are stored as consecutive triples, so reshaping to 3 rows gives the
                    // sampling points, n and k as rows; 300 numbers give 100 columns.
                    ILArray<double> matr4zipShaped = matr4zip.Reshape(3, matr4zip.Length / 3);
                    ILArray<double> f = matr4zipShaped[0, full];
                    ILArray<double> n = matr4zipShaped[1, full];
                    ILArray<double> k = matr4zipShaped[2, full];
                    // The table is interpolated at λ×10, so its first row is read on a scale ten
                    // times the nanometre value; k also receives the optional extra loss.
                    forCompexRIs.Add(nFile, ILMath.tocomplex(frm0.LinearInterpolation(f, n, lambdaInLS4in * 10, true)) + imUnit * ILMath.tocomplex(imagForIndex + frm0.LinearInterpolation(f, k, lambdaInLS4in * 10, true)));
                }
            }
            StringBuilder messageBoxCS = new StringBuilder();

            // Column of the grid wavelength at which edited rows are matched to the typed value.
            ILArray<int> ind = 0; // starts from 0 ends in (lambda.Length - 1)
            if (IsCellValueWasChangedByUser) // if  N.D.F. was changed in Step2
            {
                int cntEnd = lambdaInLS4disp4in.Length;

                var lambdaNow = frm1.str2dbl(frm1.textBox4Lambda.Text);

                // repmat(x, 1, 1) is a plain copy of the grid.
                ILArray<double> lambdaINLS4disMatrix = ILMath.repmat(lambdaInLS4disp4in, 1, 1);

                ILArray<double> lambdaNowMatrix = ILMath.repmat(lambdaNow, 1, cntEnd);

                // Counting the grid wavelengths not above the current λ and subtracting 1 gives
                // the last grid index at or below it. For a grid [400, 500, 600] and λ = 550 the
                // count is 2, so ind = 1 (500 nm).
                ind = ILMath.sum(ILMath.toint32(lambdaINLS4disMatrix <= lambdaNowMatrix)) - 1;

                // Keeps the index valid when the current λ lies below the grid.
                ind[ind < 0] = 0; // for cases when Lambda0 < lambdaINLS4disp4in[0]
            }

            // Every medium row, outer media included, gets a full row of indices.
            for (int i = 0; i < frm2.NL + 2; i++) // starts from 0 ends in (NL + 1)
            {
                // Each row is looked up by the same cell that was used to collect its file name
                // above.
                RIforAllLambda[i, full] = (bool)frm2.copyOfDataGridView2n.Rows[i].Cells[3].Value ? forCompexRIs[frm2.copyOfDataGridView2n.Rows[i].Cells[2].Value.ToString()] : forCompexRIs[frm2.copyOfDataGridView2n.Rows[i].Cells[1].Value.ToString()];

                if (IsCellValueWasChangedByUser)
                {
                    // Only rows whose first cell is tagged editedByUser are corrected.
                    if ((string)frm2.copyOfDataGridView2n.Rows[i].Cells[0].Tag == "editedByUser")
                    {
                        // The cell text is split with char4Split. Fewer than three pieces means a
                        // real value; otherwise piece 2, after dropping its first two characters,
                        // is the imaginary part.
                        string[] pieces = frm2.copyOfDataGridView2n.Rows[i].Cells[0].Value.ToString().Split(char4Split, StringSplitOptions.RemoveEmptyEntries);
                        ILArray<ILNumerics.complex> corrInd = pieces.Length < 3 ? ILMath.tocomplex(frm1.str2dbl(pieces[0])) : ILMath.tocomplex(frm1.str2dbl(pieces[0]) + imUnit * frm1.str2dbl(pieces[2].Remove(0, 2)));
                        messageBoxCS.AppendLine($"n(λ) in the Layer #{i} is corrected by user. Δn (for all λ) = {((corrInd - RIforAllLambda[i, ind])).ToString().Remove(0, 22)}" + "\n");
                        // The whole curve is shifted by one constant so that at grid point ind it
                        // equals the typed value: a typed 1.50 over a tabulated 1.45 adds 0.05 at
                        // every λ.
                        RIforAllLambda[i, full] = RIforAllLambda[i, full] + corrInd - RIforAllLambda[i, ind];
                    }
                }
            }
            // The correction notice, one line per edited layer, is shown on a background thread so
            // that the calculation does not wait for it.
            if (messageBoxCS.Length != 0)
            {
                Thread thread = new Thread(() => {
                    Thread.CurrentThread.IsBackground = true;
                    MessageBox.Show(messageBoxCS.ToString(), "Attention! Dispersion curve is modified.");
                });
                thread.Start();
            }

            return RIforAllLambda; // ILArray<ILNumerics.complex> with all nₗ values
        }

        /// <summary>
        /// Shared click handler of every chart built by PlotInChart. Ctrl+left adds a callout at
        /// the hovered point, right clears the annotations, Shift+left moves the chart into a new
        /// window, and Alt+left on an R or T chart asks for a layer count and plots the fields
        /// there. Every branch uses lastTipedPointIndex, so marks land on the point last hovered,
        /// not on the click position.
        /// </summary>
        public void chart4img_MouseClick(object sender, MouseEventArgs e)
        {
            Chart sendingChart = sender as Chart;

            if (e.Button == MouseButtons.Left && ModifierKeys == Keys.Control)
            {
                var colorAnnot = ControlPaint.Light(sendingChart.Series[0].Color);// in order to be seen the color of the annotation fillness is fainted;

                string annotText = $"{sendingChart.ChartAreas[0].AxisY.Title} = {sendingChart.Series[0].Points[lastTipedPointIndex].YValues[0].ToString("0.##", CultureInfo.InvariantCulture)}" + $"\n{sendingChart.ChartAreas[0].AxisX.Title} = {sendingChart.Series[0].Points[lastTipedPointIndex].XValue.ToString("0.######", CultureInfo.InvariantCulture)}";
                AddAnnotationText2Point(new CalloutAnnotation(), sendingChart, annotText, colorAnnot);
            }

            if (e.Button == MouseButtons.Right) // to remove all annotations for the chart
            {
                sendingChart.Annotations.Clear(); // to clear previous  annotation
            }

            // Adding the chart to the new form's controls takes it out of its panel, so the source
            // panel is left empty; the new window is 110 % of the chart's size.
            if (e.Button == MouseButtons.Left && ModifierKeys == Keys.Shift)
            {
                var myForm = new Form(); // creating plotting form
                myForm.Height = (int)(1.1 * sendingChart.Height);
                myForm.Width = (int)(1.1 * sendingChart.Width);
                myForm.Text = $"Copy of {sendingChart.ChartAreas[0].AxisY.Title}" + $"({sendingChart.ChartAreas[0].AxisX.Title})" +
                    $". You may return to [Step 1/2]," +
                    $" change some parameters and recalculate a new " +
                    $"{sendingChart.ChartAreas[0].AxisY.Title}" + $"({sendingChart.ChartAreas[0].AxisX.Title})" +
                    $" for comparison.";
                myForm.Show();
                myForm.Controls.Add(sendingChart);
                myForm.BringToFront();

            }

            // Layer count offered in the dialog: the length of the stored thickness column minus
            // the two outer media, or 1 when the chart has no tuple. A stack of 7 media offers 5.
            int NumN = sendingChart.Tag == null ? 1 : ((ValueTuple<ILArray<ILNumerics.complex>, ILArray<ILNumerics.complex>, ILArray<double>, ILArray<ILNumerics.complex>, ILArray<ILNumerics.complex>, bool>)sendingChart.Tag).Item4.Length - 2;
            // The field plot is offered only on charts titled R or T, which ShowInForm3 builds
            // with a tuple in their Tag.
            if (sendingChart.ChartAreas[0].AxisY.Title == "R" || sendingChart.ChartAreas[0].AxisY.Title == "T")
            {

                if (e.Button == MouseButtons.Left && ModifierKeys == Keys.Alt)
                {
                    if (ShowInputDialogBox(ref NumN, "Plot spatial distribution of the optical-field components inside layers at " + sendingChart.ChartAreas[0].AxisX.Title + " = " + sendingChart.Series[0].Points[lastTipedPointIndex].XValue.ToString("0.####", CultureInfo.InvariantCulture) +
                        "\nNumber of last layers to plot: " + "\n\n(Hint: to see the fields in the external environment - insert an extra layer with RI=nₑ)", "To plot field spatial distribution - Press 'OK'", 570, 120) == System.Windows.Forms.DialogResult.OK)
                    {
                        var colorAnnot = ControlPaint.Light(sendingChart.Series[0].Color);// in order to be seen the color of the annotation fillness is fainted;
                        string annotText = $"{sendingChart.ChartAreas[0].AxisY.Title} = {sendingChart.Series[0].Points[lastTipedPointIndex].YValues[0].ToString("0.##", CultureInfo.InvariantCulture)}" + $"\n{sendingChart.ChartAreas[0].AxisX.Title} = {sendingChart.Series[0].Points[lastTipedPointIndex].XValue.ToString("0.####", CultureInfo.InvariantCulture)}";
                        AddAnnotationText2Point(new CalloutAnnotation(), sendingChart, "spatial distribution at:\n" + annotText, colorAnnot);
                        SpatialDistrib(sendingChart, NumN);
                    }

                }
            }
        }


        /// <summary>
        /// Shows a modal box with one integer field prefilled with inputInt and accepts only values
        /// from 1 to that initial value. On return inputInt holds the last accepted value, also
        /// after Cancel, so callers must check the returned DialogResult.
        /// </summary>
        private System.Windows.Forms.DialogResult ShowInputDialogBox(ref int inputInt, string prompt, string title = "Title", int width = 570, int height = 120)
        {
            int inInt4out = inputInt;
            int inInt = inputInt;

            System.Drawing.Size size = new System.Drawing.Size(width, height);
            using Form inputBox = new Form();

            inputBox.FormBorderStyle = FormBorderStyle.FixedDialog;
            inputBox.ClientSize = size;
            // Centred on the primary screen.
            inputBox.Top = (Screen.PrimaryScreen.Bounds.Height - inputBox.Height) / 2;
            inputBox.Left = (Screen.PrimaryScreen.Bounds.Width - inputBox.Width) / 2;
            inputBox.Text = title;
            Label label = new Label();
            label.Text = prompt;
            label.Width = size.Width - 10;
            label.Height = size.Height;
            label.Dock = DockStyle.Top;
            inputBox.Controls.Add(label);
            // =====Forward reading TextBox =======// 
            TextBox textBox = new TextBox();
            textBox.Size = new Size(30, 20);
            textBox.Location = new Point(label.Location.X + label.Width / 3 + 5, label.Location.Y + label.Height / 3 - 20);
            textBox.Text = inInt.ToString();
            inputBox.Controls.Add(textBox);
            textBox.BringToFront();
            // cc validates every edit. It unsubscribes itself while it rewrites the text, so its
            // own assignments do not re-enter it, and subscribes again in finally.
            textBox.TextChanged += cc;
            void cc(object sender, System.EventArgs e)
            {
                try
                {
                    textBox.TextChanged -= (cc);
                    if (int.TryParse(textBox.Text, NumberStyles.Any, CultureInfo.InvariantCulture, out inInt4out))
                    {
                        // With an initial value of 5, typing 7 shows a range warning and restores
                        // 5; typing 3 is kept.
                        if (inInt4out < 1 || inInt4out > inInt)
                        {
                            MessageBox.Show(" N must be in the range" + $" [1, {inInt}]", "wrong N range", MessageBoxButtons.OK, MessageBoxIcon.Warning); ;
                            textBox.Text = inInt.ToString();
                            inInt4out = inInt;
                            textBox.SelectAll();
                        }
                        else
                        {
                            textBox.Text = inInt4out.ToString();
                        }
                    }
                    else
                    {
                        MessageBox.Show($"Insert integer" + $" from 1 to {inInt}", "wrong format", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        textBox.Text = inInt.ToString();
                        inInt4out = inInt;
                        textBox.SelectAll();
                    }
                }
                catch (Exception ex) { MessageBox.Show(ex.Message); }
                finally { textBox.TextChanged += cc; }
            }
            
            //=====OK-Cancel button=====\\ 
            Button okButton = new Button();
            okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            okButton.Name = "okButton";
            okButton.Size = new Size(75, 23);
            okButton.Text = "&OK";
            okButton.Location = new Point(size.Width - 80 - 80, size.Height - 30);
            inputBox.Controls.Add(okButton);
            Button cancelButton = new Button();
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.Size = new Size(75, 23);
            cancelButton.Text = "&Cancel";
            cancelButton.Location = new Point(size.Width - 80, size.Height - 30);
            inputBox.Controls.Add(cancelButton);
            // Enter triggers OK and Escape triggers Cancel.
            inputBox.AcceptButton = okButton;
            inputBox.CancelButton = cancelButton;
            okButton.BringToFront();
            cancelButton.BringToFront();

            // ShowDialog blocks until OK, Cancel or closing; the using declaration disposes the
            // box when the method returns.
            var curDialogBoxResult = inputBox.ShowDialog();
            // Written back whatever the result, as the last validated value.
            inputInt = inInt4out;

            return curDialogBoxResult;
        }


        /// <summary>
        /// Rebuilds the optical fields inside the last N_last layers at the hovered scan point and
        /// plots them in new FormAuxImages windows. The stack and the per-interface coefficients
        /// come from the chart's Tag set by ShowInForm3. Forward and backward amplitudes from
        /// ABfromT01R01 are propagated through depth samples of each layer, from the last layer
        /// towards the first, and laid end to end on one depth axis. p-polarisation also gets a
        /// window with the two Poynting terms.
        /// </summary>
        public void SpatialDistrib(Chart sendingChart, int N_last)
        {
            (ILArray<ILNumerics.complex> T01, ILArray<ILNumerics.complex> R01, ILArray<double> lambda0Array, ILArray<ILNumerics.complex> d4all, ILArray<ILNumerics.complex> n4all, bool isTM) = ((ILArray<ILNumerics.complex> T01, ILArray<ILNumerics.complex> R01, ILArray<double> lambda0Array, ILArray<ILNumerics.complex> d4all, ILArray<ILNumerics.complex> n4all, bool isTM))sendingChart.Tag;

            ILArray<ILNumerics.complex> d4 = d4all; // tag values saved with the chart
            ILArray<ILNumerics.complex> n4 = n4all; // tag values saved with the chart
            // t holds the transfers (out_T01) and tr the local reflections (out_R01), the reverse
            // of their meaning in CalculateToutR; ABfromT01R01 gets them in its own order.
            ILArray<ILNumerics.complex> t = T01; // tag values saved with the chart
            ILArray<ILNumerics.complex> tr = R01; // tag values saved with the chart

            // An X title that splits into several pieces under char4Split is read as a λ scan; a
            // one-piece ρ title is not.
            var Xtitle = sendingChart.ChartAreas[0].AxisX.Title.Split(char4Split);
            double x4Indx = sendingChart.Series[0].Points[lastTipedPointIndex].XValue;
            ILArray<ILNumerics.complex> lambda0;
            ILArray<ILNumerics.complex> rho;
            int rho_lambdaIndex;
            // For a λ scan the clicked x is λ and the tuple's lambda0Array slot holds the fixed ρ,
            // and the index column follows the hovered point. For a ρ scan the indices have one
            // column, so column 0 is used.
            if (Xtitle.Length > 1) // lambda is scanned
            {
                lambda0 = tocomplex(x4Indx);
                rho = tocomplex(lambda0Array);
                rho_lambdaIndex = lastTipedPointIndex;
            }
            else  //  Rho is scanned
            {
                rho = tocomplex(x4Indx);
                lambda0 = tocomplex(lambda0Array);
                rho_lambdaIndex = 0;
            }

            int numL4Zs = d4.Length; 
            // C counts the plotted layers plus the two bounding media. The loops cover indices
            // from lastMedium-1 down to lastSkippedLayer+1.
            int C = N_last + 2; // amount of calc layers
            // Example: 7 media and N_last = 3 give lastMedium 6 and lastSkippedLayer 2, so layers
            // 5, 4 and 3 are plotted.
            int lastMedium = numL4Zs - 1;
            int lastSkippedLayer = numL4Zs - C;
            int ind = 0;

            // Snell angle in every medium at this scan point.
            ILArray<ILNumerics.complex> theta = zeros<ILNumerics.complex>(numL4Zs, 1);
            for (int k4i0 = 0; k4i0 < numL4Zs; k4i0++)
            {
                theta[k4i0] = asin(rho / n4[k4i0, rho_lambdaIndex]);
            }

            ILArray<ILNumerics.complex> Sinth1 = sin(theta);
            ILArray<ILNumerics.complex> Costh1 = cos(theta);

            // The first pass only counts the samples, so that the output arrays can be sized once.
            for (int cntLayer = lastMedium - 1; cntLayer > lastSkippedLayer; cntLayer--)
            {
                // Both passes call zLSinLayer with the same arguments, so the counts found here
                // match the samples filled below.
                ILArray<ILNumerics.complex> zTH = tocomplex(frm2.zLSinLayer<ILNumerics.complex>(d4[cntLayer], lambda0, numXYpoints4disp));
                ind = ind + zTH.Length;
            }

            ILArray<ILNumerics.complex> eTan = zeros<ILNumerics.complex>(1, ind);
            ILArray<ILNumerics.complex> eNorm = zeros<ILNumerics.complex>(1, ind);
            ILArray<ILNumerics.complex> hTan = zeros<ILNumerics.complex>(1, ind);
            ILArray<double> sNorm = zeros(1, ind);
            ILArray<double> sTan = zeros(1, ind);
            ILArray<ILNumerics.complex> xPositions = zeros<ILNumerics.complex>(1, ind);
            ILArray<ILNumerics.complex> layerEdges = zeros<ILNumerics.complex>(new ILSize(numL4Zs));
            int indx = 0;

            // Uses the hovered column of the stored coefficients; the forward amplitude is 1 in
            // medium 0.
            var abN = ABfromT01R01(t, tr, lastTipedPointIndex, 0);
            ILArray<ILNumerics.complex> a = abN.a;
            ILArray<ILNumerics.complex> b = abN.b;

            for (int cntLayer = lastMedium - 1; cntLayer > lastSkippedLayer; cntLayer--)
            {
                ILArray<ILNumerics.complex> zTH1 = tocomplex(frm2.zLSinLayer<ILNumerics.complex>(d4[cntLayer], lambda0, numXYpoints4disp));
                for (int cntZ = 0; cntZ < zTH1.Length; cntZ++)
                {
                    // Phase at one depth sample, 2πi·n·cosθ·z/λ, in this layer.
                    ILArray<ILNumerics.complex> k0z = tocomplex(2 * pi) * imUnit * n4[cntLayer, rho_lambdaIndex] * Costh1[cntLayer] * zTH1[cntZ] / lambda0;
                    ILArray<ILNumerics.complex> forward = a[cntLayer] * exp(-k0z);
                    ILArray<ILNumerics.complex> backward = b[cntLayer] * exp(k0z);
                    eTan[indx + cntZ] = forward + backward;
                    if (isTM)
                    {
                        // p-polarisation: the normal field uses tanθ, and the magnetic field
                        // equals (forward − backward)/Z with Z = cosθ/n.
                        eNorm[indx + cntZ] = (forward - backward) * Sinth1[cntLayer] / Costh1[cntLayer];
                        hTan[indx + cntZ] = (forward - backward) * n4[cntLayer, rho_lambdaIndex] / Costh1[cntLayer];
                    }
                    else
                    {
                        eNorm[indx + cntZ] = 0 * imUnit;
                        // s-polarisation has no normal E component, and the magnetic field again
                        // equals (forward − backward)/Z, now with Z = 1/(n·cosθ).
                        hTan[indx + cntZ] = (forward - backward) * n4[cntLayer, rho_lambdaIndex] * Costh1[cntLayer];
                    }
                    // Positions are cumulative from the back. Each layer's samples start at the
                    // edge of the previously filled layer. layerEdges[lastMedium] stays 0 as the
                    // origin.
                    xPositions[indx + cntZ] = layerEdges[cntLayer + 1] + zTH1[cntZ];
                }
                // indx moves past this layer's samples, and the layer's far edge is recorded for
                // the next layer and for the vertical lines.
                indx = indx + zTH1.Length;
                layerEdges[cntLayer] = xPositions[indx - 1];
            }

            // Element-wise time averages 0.5·Re(E·H*) of the two products.
            sNorm = 0.5 * real(eTan * conj(hTan));
            sTan = 0.5 * real(eNorm * conj(hTan));
            // Edges of the plotted layers only, indices lastSkippedLayer+1 … lastMedium−1; each is
            // the position where that layer's samples end.
            ILArray<double> d4vLines = todouble(layerEdges[r(lastSkippedLayer + 1, lastMedium - 1)]);

            Dictionary<string, string> dirAux = new Dictionary<string, string>();
            dirAux.Add("nameY", "E1 or S1");
            dirAux.Add("nameX", "z or z");
            dirAux.Add("color", "Red or Blue");
            string polName = isTM ? "p-pol" : "s-pol";

            if (isTM)
            {
                FormAuxImages frmPoynting = new FormAuxImages($"Spatial distribution of the Poynting vector components [{polName}] inside layers at {x4Indx})");
                frmPoynting.Show();
                dirAux["nameY"] = "Sₙₒᵣₘ(x) ×100"; dirAux["nameX"] = "x, nm"; dirAux["color"] = "Magenta";
                // abs turns the complex positions into real distances for the x axis; the normal
                // term is scaled by 100 for display.
                PlotInChart(abs(xPositions), sNorm * 100, dirAux, frmPoynting.splitContainer.Panel1, d4vLines4in: d4vLines);
                dirAux["nameY"] = "Sₜₐₙ(x)"; dirAux["nameX"] = "x, nm"; dirAux["color"] = "RoyalBlue";
                PlotInChart(abs(xPositions), sTan, dirAux, frmPoynting.splitContainer.Panel2, d4vLines4in: d4vLines);
            }

            FormAuxImages frmHandTotal = new FormAuxImages($"Spatial distribution of the |Hₜₐₙ(x)| and the total field [{polName}] inside layers at {x4Indx}");
            frmHandTotal.Show();
            FormAuxImages frmEcomponents = new FormAuxImages($"Spatial distribution of the optical E-field components [{polName}] inside layers at {x4Indx}");
            frmEcomponents.Show();

            dirAux["nameY"] = "|Hₜₐₙ(x)|"; dirAux["nameX"] = "x, nm"; dirAux["color"] = "RoyalBlue";
            PlotInChart(abs(xPositions), abs(hTan), dirAux, frmHandTotal.splitContainer.Panel1, d4vLines4in: d4vLines);
            dirAux["nameY"] = "|Eₜₒₜₐₗ(x)|²"; dirAux["nameX"] = "x, nm"; dirAux["color"] = "Magenta";
            PlotInChart(abs(xPositions), abs(eNorm) * abs(eNorm) + abs(eTan) * abs(eTan), dirAux, frmHandTotal.splitContainer.Panel2, d4vLines4in: d4vLines);
            dirAux["nameY"] = "|Eₜₐₙ(x)|"; dirAux["nameX"] = "x, nm"; dirAux["color"] = "RoyalBlue";
            PlotInChart(abs(xPositions), abs(eTan), dirAux, frmEcomponents.splitContainer.Panel1, d4vLines4in: d4vLines);
            dirAux["nameY"] = "|Eₙₒᵣₘ(x)|"; dirAux["nameX"] = "x, nm"; dirAux["color"] = "Red";
            PlotInChart(abs(xPositions), abs(eNorm), dirAux, frmEcomponents.splitContainer.Panel2, d4vLines4in: d4vLines);
        }

        /// <summary>
        /// Builds forward amplitudes by chaining the transfer factors from an amplitude of 1 in
        /// medium numIniLayerExcitation, and backward ones by multiplying each by that medium's
        /// reflection. A T01 column [0.5, 2, 1] gives a = [1, 0.5, 1], and with an R01 column [0.2,
        /// 0.1, 0] b = [0.2, 0.05, 0]. Media before numIniLayerExcitation keep a = 0. Only column
        /// rho_lambdaIndex is used.
        /// </summary>
        public (ILRetArray<ILNumerics.complex> a, ILRetArray<ILNumerics.complex> b) ABfromT01R01(ILInArray<ILNumerics.complex> T01_4in, ILInArray<ILNumerics.complex> R01_4in, int rho_lambdaIndex = 0, int numIniLayerExcitation = 0)
        {
            using var _d = ILScope.Enter(T01_4in, R01_4in);
            ILArray<ILNumerics.complex> T01_4 = T01_4in;
            ILArray<ILNumerics.complex> R01_4 = R01_4in;
            int numBasis = T01_4.Size[0];
            ILArray<ILNumerics.complex> a4_plus = zeros<ILNumerics.complex>(numBasis, 1);
            a4_plus[numIniLayerExcitation] = tocomplex(1);
            for (int k = numIniLayerExcitation + 1; k < numBasis; k++) a4_plus[k] = T01_4[k - 1, rho_lambdaIndex] * a4_plus[k - 1];
            ILArray<ILNumerics.complex> b4_plus = R01_4[full, rho_lambdaIndex] * a4_plus;
            return (a: a4_plus, b: b4_plus);
        }

        /// <summary>
        /// Scales the HSL luminosity by darkenAmount, so 0.5 halves it; the HSLColor is converted
        /// back to a Color on return.
        /// </summary>
        public Color Darken(Color color, double darkenAmount)
        {
            HSLColor hslColor = new HSLColor(color);
            hslColor.Luminosity *= darkenAmount;
            return hslColor;
        }

        /// <summary>
        /// Anchors the annotation at series point lastTipedPointIndex with the given text and
        /// background. Callouts are added unchanged; any other TextAnnotation, such as CalcWidth's,
        /// gets its anchor height halved and a larger font.
        /// </summary>
        public void AddAnnotationText2Point(TextAnnotation currAnnot, Chart sendingChart, string annotText, Color annotColor)
        {
            currAnnot.AnchorDataPoint = sendingChart.Series[0].Points[lastTipedPointIndex];
            currAnnot.AnchorX = sendingChart.Series[0].Points[lastTipedPointIndex].XValue;
            currAnnot.AnchorY = sendingChart.Series[0].Points[lastTipedPointIndex].YValues[0];
            currAnnot.BackColor = annotColor;
            currAnnot.ClipToChartArea = "Default";
            currAnnot.AllowMoving = true;
            currAnnot.Text = annotText;
            currAnnot.SmartLabelStyle.Enabled = true; // in order not to infringe on the chart elements
            if (currAnnot.GetType().Name == "CalloutAnnotation")
            {
                sendingChart.Annotations.Add(currAnnot);
            }
            else
            {
                // Halving the anchor height places the text halfway between the axis and the
                // point.
                currAnnot.AnchorY = currAnnot.AnchorY / 2;
                currAnnot.Font = new Font("Unicode", 12);
                sendingChart.Annotations.Add(currAnnot);
            }
        }

        /// <summary>
        /// Runs while the pointer is over a chart; only hits on a data point update
        /// lastTipedPointIndex, so hovering elsewhere keeps the last point. No tooltip text is set.
        /// </summary>
        private void chart4img_GetToolTipText(object sender, ToolTipEventArgs e)
        {
            // Check selected chart element and set text depending on it
            if (e.HitTestResult.ChartElementType == ChartElementType.DataPoint)
            {
                lastTipedPointIndex = e.HitTestResult.PointIndex;
            }
        }

        /// <summary>
        /// Works for whichever form holds the clicked button, as long as that form has a control
        /// named splitContainer. Creates frm2.pathName4Dir when needed and asks for a file name.
        /// With the split container visible, both panel charts are saved; otherwise the map chart
        /// in frm3 is saved.
        /// </summary>
        public void button4PNG2_Click(object sender, EventArgs e)
        { // creation of Save PNG image mechanism
            Form form3OrUndocked = (sender as Button).FindForm();
            // The lookup is by control name, so the clicked form must name its container
            // splitContainer.
            SplitContainer splitContainerFrm3 = form3OrUndocked.Controls["splitContainer"] as SplitContainer;

            DirectoryInfo dirInfo4test = new DirectoryInfo(frm2.pathName4Dir);
            dirInfo4test.Create(); // create the directory if it does not exist               
            SaveFileDialog save1 = new SaveFileDialog();
            save1.InitialDirectory = Path.GetFullPath(frm2.pathName4Dir);
            save1.Filter = "PNG Files (*.png) |*.png";
            // Nothing is written when the dialog is cancelled.
            if (save1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The charts of the form whose button was clicked, or the map that Step 3 shows instead.
                if (splitContainerFrm3.Visible)
                {
                    var chart4img = splitContainerFrm3.Panel1.Controls[splitContainerFrm3.Panel1.Controls.IndexOfKey("chart4images1D")] as Chart;
                    chart4img.SaveImage(save1.FileName, System.Windows.Forms.DataVisualization.Charting.ChartImageFormat.Png);
                    var chart4imgSecondAxesPlot = splitContainerFrm3.Panel2.Controls[splitContainerFrm3.Panel2.Controls.IndexOfKey("chart4images1D")] as Chart;
                    // The lower chart gets _T2 inserted before the extension: a.png becomes
                    // a_T2.png.
                    chart4imgSecondAxesPlot.SaveImage(save1.FileName.Replace(".png", "_T2.png"), System.Windows.Forms.DataVisualization.Charting.ChartImageFormat.Png);
                }
                else
                {
                    // In map mode only a chart named chart4DispImg in frm3 is saved; when there is
                    // none, nothing is written.
                    if (frm3.Controls.ContainsKey("chart4DispImg"))
                    {
                        var chart4DispImg = frm3.Controls[frm3.Controls.IndexOfKey("chart4DispImg")] as Chart;
                        chart4DispImg.SaveImage(save1.FileName, System.Windows.Forms.DataVisualization.Charting.ChartImageFormat.Png);
                    }
                }
            }
        }
        /// <summary>
        /// Writes one chart's series to a .mat file (x and y as row vectors) and to a zipped .xml
        /// table, plus a MATLAB plotting script next to them. Variable and file names come from the
        /// axis and series titles mapped to ASCII names; the mapping also renames the chart's
        /// series and Y title permanently. The label on the chart's form reports the save.
        /// </summary>
        private void saveTwo1DsetsOfData(Chart chart4img)
        {
            // Timestamp in ru-RU form with spaces, and later colons, replaced by underscores so it
            // can be part of a file name.
            var dateAndTime = DateTime.Now.ToString(new System.Globalization.CultureInfo("ru-RU")).Replace(' ', '_');

            string xVarName;

            // Titles are compared after TruncateLongString(6); any unmatched title becomes
            // xValues.
            switch (chart4img.ChartAreas[0].AxisX.Title.TruncateLongString(6))
            {
                case "ρ": xVarName = "rho"; break;
                case "λ, nm": xVarName = "lambda_nm"; break;
                case "z, nm": xVarName = "z_nm"; break;
                case "x, nm": xVarName = "x_nm"; break;
                case "y, nm": xVarName = "y_nm"; break;
                case "max(ρ)": xVarName = "max_rho"; break;
                default: xVarName = "xValues"; break; // Default case
            }

            // The series name is compared after TruncateLongString(13); unmatched names become
            // SpatialFieldDistrib with the Y title Ytitle.
            switch (chart4img.Series[0].Name.TruncateLongString(13))
            {
                case "Sₙₒᵣₘ(x) ×100": chart4img.Series[0].Name = "S_norm_100"; chart4img.ChartAreas[0].AxisY.Title = "S_norm_100"; break;
                case "Sₜₐₙ(x)": chart4img.Series[0].Name = "S_tan"; chart4img.ChartAreas[0].AxisY.Title = "S_tan"; break;
                case "|Hₜₐₙ(x)|": chart4img.Series[0].Name = "H_tan"; chart4img.ChartAreas[0].AxisY.Title = "H_tan"; break;
                case "|Eₜₒₜₐₗ(x)|²": chart4img.Series[0].Name = "E2_total"; chart4img.ChartAreas[0].AxisY.Title = "E2_total"; break;
                case "|Eₜₐₙ(x)|": chart4img.Series[0].Name = "E_tan"; chart4img.ChartAreas[0].AxisY.Title = "E_tan"; break;
                case "|Eₙₒᵣₘ(x)|": chart4img.Series[0].Name = "E_norm"; chart4img.ChartAreas[0].AxisY.Title = "E_norm"; break;
                case "R": chart4img.Series[0].Name = "R"; chart4img.ChartAreas[0].AxisY.Title = "R"; break;
                case "T": chart4img.Series[0].Name = "T"; chart4img.ChartAreas[0].AxisY.Title = "T"; break;
                case "n": chart4img.Series[0].Name = "n"; chart4img.ChartAreas[0].AxisY.Title = "n"; break;
                case "k": chart4img.Series[0].Name = "k"; chart4img.ChartAreas[0].AxisY.Title = "k"; break;
                case "∫ T(z₊₋)dz": chart4img.Series[0].Name = "intTdz"; chart4img.ChartAreas[0].AxisY.Title = "intTdz"; break;
                case "I(x) [distrib": chart4img.Series[0].Name = "I_x"; chart4img.ChartAreas[0].AxisY.Title = "I_x"; break;
                case "I(y) [distrib": chart4img.Series[0].Name = "I_y"; chart4img.ChartAreas[0].AxisY.Title = "I_y"; break;
                case "    T[of all ": chart4img.Series[0].Name = "T_all"; chart4img.ChartAreas[0].AxisY.Title = "T_all"; break;
                case "   T[to layer": chart4img.Series[0].Name = "T_maxL"; chart4img.ChartAreas[0].AxisY.Title = "T_maxL"; break;
                default: chart4img.Series[0].Name = "SpatialFieldDistrib"; chart4img.ChartAreas[0].AxisY.Title = "Ytitle"; break; // Default case
            }

            // File names combine the ASCII Y title, the x name, Step 1's λ text and the timestamp.
            var matFileName = frm2.pathName4Dir + "\\" + $"{chart4img.ChartAreas[0].AxisY.Title}_{xVarName}_{frm1.textBox4Lambda.Text}nm_" + dateAndTime.Replace(':', '_') + ".mat";
            var xmlFileName = frm2.pathName4Dir + "\\" + $"{chart4img.ChartAreas[0].AxisY.Title}_{xVarName}_{frm1.textBox4Lambda.Text}nm_" + dateAndTime.Replace(':', '_') + ".xml";
            // The zip replaces the .xml extension with .zip.
            string zipFileName = xmlFileName.Remove(xmlFileName.Length - 4, 4) + ".zip";
            int seriesPointsCount = chart4img.Series[0].Points.Count;
            double[] xDoubles = new double[seriesPointsCount];
            double[] yDoubles = new double[seriesPointsCount];
            object[] dataPointsObjectArray = new object[seriesPointsCount];
            DataTable dt = new DataTable(chart4img.ChartAreas[0].AxisY.Title);
            dt.Columns.Add(xVarName, typeof(double));

            using (ILMatFile matFile = new ILMatFile()) // saving to .mat
            {
                dt.Columns.Add(chart4img.Series[0].Name, typeof(double));
                // Y values are also boxed into dataPointsObjectArray so that the DataTable rows
                // can take them.
                for (int i = 0; i < chart4img.Series[0].Points.Count; i++)
                {
                    yDoubles[i] = chart4img.Series[0].Points[i].YValues[0];
                    dataPointsObjectArray[i] = yDoubles[i];
                };
                ILArray<double> ILdoublesYvalues = ILMath.array<double>(yDoubles, 1, yDoubles.Length);
                matFile[chart4img.Series[0].Name] = ILdoublesYvalues;
                for (int i = 0; i < seriesPointsCount; i++)
                {
                    xDoubles[i] = chart4img.Series[0].Points[i].XValue;
                    DataRow row = dt.NewRow();
                    row[0] = xDoubles[i];
                    row[1] = dataPointsObjectArray[i];
                    dt.Rows.Add(row);
                };
                ILArray<double> ILdoublesXvalues = ILMath.array<double>(xDoubles, 1, xDoubles.Length);
                matFile[xVarName] = ILdoublesXvalues;
                // A file of the same name is deleted first, so it is overwritten.
                if (File.Exists(matFileName)) File.Delete(matFileName);
                matFile.Write(matFileName);
                dt.WriteXml(xmlFileName);
            }

            // Only the XML goes into the zip, under its bare file name, and the XML itself is
            // deleted afterwards, leaving the .mat, the .zip and the script.
            using (FileStream zipToOpen = new FileStream(zipFileName, FileMode.Create))
            {
                using (ZipArchive archive = new ZipArchive(zipToOpen, ZipArchiveMode.Create))
                {
                    archive.CreateEntryFromFile(xmlFileName, Path.GetFileName(xmlFileName));
                }
            }
            File.Delete(xmlFileName);

            (chart4img.FindForm().Controls.Find("label1", true)[0] as Label).Text = "saved as\n.mat & .xml";
            // The script names come from the same x and series names written into the .mat.
            hintForMatFile(matFileName, xVarName, chart4img.Series[0].Name);
        }

        /// <summary>
        /// Saves the last map's ρ grid, λ grid and linear T matrix from the fields into one .mat
        /// file, with a MATLAB script; the fields are null before a map has been computed.
        /// </summary>
        private void saveOne2DsetOfData()
        {
            var dateAndTime = DateTime.Now.ToString(new System.Globalization.CultureInfo("ru-RU")).Replace(' ', '_');
            var matFileName = frm2.pathName4Dir + "\\" + $"T_rho_lambda_" + dateAndTime.Replace(':', '_') + ".mat";
            using (ILMatFile matFile = new ILMatFile())
            {
                matFile["rho"] = rhoInLS4disp;
                matFile["lambda"] = lambdaInLS4disp;
                matFile["T"] = aT4disp;

                if (File.Exists(matFileName)) File.Delete(matFileName);
                matFile.Write(matFileName);
            }
            label1.Text = "saved as\n.mat-file";

            using (StreamWriter sw = new StreamWriter(Path.GetFullPath(matFileName.Remove(matFileName.Length - 4, 4) + "_commandsForMatLab.txt"), false, new System.Text.ASCIIEncoding()))
            {
                sw.WriteLine("load(\"" + matFileName + "\");");
                // The script takes log10 and builds 17 contour levels from the minimum to the
                // maximum in 16 equal steps.
                sw.WriteLine("logT = log10(T); maxT = max(max(logT)); minT = min(min(logT)); cm =[minT: (maxT - minT) / 16:maxT];");
                // contourf(rho, lambda, Z) needs one row per λ, so T, stored with ρ rows and λ
                // columns, is transposed; the λ axis is drawn reversed.
                sw.WriteLine("figure; hold on; colormap(jet); set(gca, 'YDir', 'reverse', 'TickDir', 'out'); contourf(rho, lambda, logT.', cm); hold off");
                sw.Close();
            }

        }
        /// <summary>
        /// Saves an image tuple (grids, values and mask) to a .mat file with a two-figure MATLAB
        /// script.
        /// </summary>
        private void saveIxyData((double[] xDoubles, double[] yDoubles, double[,] zDoubles, int[,] maskBoolInts) tupleXYZdbl)
        {
            var dateAndTime = DateTime.Now.ToString(new System.Globalization.CultureInfo("ru-RU")).Replace(' ', '_');
            var matFileName = frm2.pathName4Dir + "\\" + $"I_y_x_" + dateAndTime.Replace(':', '_') + ".mat";
            using (ILMatFile matFile = new ILMatFile())
            {
                ILArray<double> aTmatrix = tupleXYZdbl.zDoubles;
                ILArray<double> xDispImageArray = tupleXYZdbl.xDoubles;
                ILArray<double> yDispImageArray = tupleXYZdbl.yDoubles;
                ILArray<int> maskArray = tupleXYZdbl.maskBoolInts;

                // The .mat variable y holds the tuple's xDoubles and x holds its yDoubles, which
                // matches the script's contourf(y, x, T) call.
                matFile["y"] = xDispImageArray;
                matFile["x"] = yDispImageArray;
                matFile["mask"] = maskArray;
                matFile["T"] = aTmatrix;

                if (File.Exists(matFileName)) File.Delete(matFileName);
                matFile.Write(matFileName);
            }
            label1.Text = "saved as\n.mat-file";

            using (StreamWriter sw = new StreamWriter(Path.GetFullPath(matFileName.Remove(matFileName.Length - 4, 4) + "_commandsForMatLab.txt"), false, new System.Text.ASCIIEncoding()))
            {
                sw.WriteLine("load(\"" + matFileName + "\");");
                sw.WriteLine("figure; hold on; colormap(jet(64)); [C,h]=contourf(y, x, T, 64); set(h,'LineColor','none'); set(gca, 'TickDir', 'out');  hold off");
                // Masked cells (mask == 1) are set above the maximum; with caxis clamped to [min,
                // max] and a white entry appended to the hot colormap, they are drawn white.
                sw.WriteLine("figure; hold on; T_mask = T; min_val = min(T(:)); max_val = max(T(:)); T_mask(mask == 1) = max_val + 1; [C2, h2] = contourf(y, x, T_mask, 64); colormap([hot; 1 1 1]); caxis([min_val, max_val]); set(h2, 'EdgeColor', 'none')");
                sw.Close();
            }

        }

        /// <summary>
        /// Chooses what to save. If this Form3's own split container is visible, the two 1D charts
        /// of the clicked form are saved. Otherwise the caption of the form holding the button
        /// selects the I(y,x) image from that form's Tag or the 2D T map from the fields, and any
        /// other caption again saves the two charts of that form's split container.
        /// </summary>
        public void buttonSaveMat2_Click(object sender, EventArgs e)
        { // enginering of Save txt-doc mechanism
            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;

            Form form3orUndocked = (sender as Button).FindForm();
            SplitContainer splitContainerFrm3 = form3orUndocked.Controls["splitContainer"] as SplitContainer;

            DirectoryInfo dirInfo4test = new DirectoryInfo(frm2.pathName4Dir);
            dirInfo4test.Create(); // create the directory if it does not exist

            // This tests Form3's own split container, while the charts below are taken from the
            // form that holds the button.
            if (splitContainer.Visible)
            {
                var chart4img = splitContainerFrm3.Panel1.Controls[splitContainerFrm3.Panel1.Controls.IndexOfKey("chart4images1D")] as Chart;
                var chart4img2 = splitContainerFrm3.Panel2.Controls[splitContainerFrm3.Panel2.Controls.IndexOfKey("chart4images1D")] as Chart;
                saveTwo1DsetsOfData(chart4img);
                saveTwo1DsetsOfData(chart4img2);

            }
            else if (form3orUndocked.Text.Contains("I(y,x)"))
            {
                var tupleXYZdbl = ((double[] xDoubles, double[] yDoubles, double[,] zDoubles, int[,] maskBoolInts))form3orUndocked.Tag;
                saveIxyData(tupleXYZdbl);
            }
            else if (form3orUndocked.Text.Contains("log10[T(ρ,λ)]"))
            {
                saveOne2DsetOfData();
            }
            else
            {
                var chart4img = splitContainerFrm3.Panel1.Controls[splitContainerFrm3.Panel1.Controls.IndexOfKey("chart4images1D")] as Chart;
                var chart4img2 = splitContainerFrm3.Panel2.Controls[splitContainerFrm3.Panel2.Controls.IndexOfKey("chart4images1D")] as Chart;
                saveTwo1DsetsOfData(chart4img);
                saveTwo1DsetsOfData(chart4img2);

            }

            System.Windows.Forms.Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Writes a two-line script beside the .mat file that loads it and plots y against x by the
        /// saved variable names.
        /// </summary>
        private void hintForMatFile(string selFileName, string xTitle, string yTitle)
        {
            using (StreamWriter sw = new StreamWriter(Path.GetFullPath(selFileName.Remove(selFileName.Length - 4, 4) + "_commandsForMatLab.txt"), false, new System.Text.ASCIIEncoding()))
            {
                sw.WriteLine("load(\"" + selFileName + "\");");
                sw.WriteLine($"figure; plot({xTitle}, {yTitle})");
                sw.Close();
            }
        }
    }
}
