/*
 * Hosts the three step forms held in P12 as MDI children, switches between them from a vertical
 * side menu, and supplies numeric and display helpers that those forms reach through P12.frm0. On
 * load the children are parented and shown, then the three step handlers run in reverse order so
 * Step 1 ends up highlighted, maximized and focused. The highlight colour each handler sets is
 * later read back by the F1-help box to choose whose help to open. The refractive-index helpers
 * turn coefficient files or tabulated n,k data into complex indices on a wavelength grid:
 * ReadStreamFromAnyTxtFile tokenizes the text, Sellmeier or Drude evaluate coefficients,
 * LinearInterpolation resamples tables, and MaxwellGarnett blends three materials by their
 * percentages. The display helpers map a matrix onto a 32-level colour table, can whiten masked
 * pixels, and place the bitmap in a plain form or as the scaled background of a chart with real
 * axes, while others open ILNumerics line plots.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO.Compression;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using ILNumerics;
using ILNumerics.Drawing;
using Form = System.Windows.Forms.Form;
using Image = System.Drawing.Image;
using Size = System.Drawing.Size;
using System.Windows.Forms.DataVisualization.Charting;
using ILNumerics.Drawing.Graphs;

namespace _1DPC4all
{
    public partial class Form0MDIMain : Form
    {
        /// <summary>
        /// The imaginary unit that Drude and MaxwellGarnett use to build complex denominators and n
        /// + i·k values.
        /// </summary>
        public static readonly complex imUnit = complex.i;

        /// <summary>
        /// Token separators for ReadStreamFromAnyTxtFile: line breaks, tabs and spaces. Both '\r'
        /// and '\n' are listed, so CRLF and LF files split the same way, and RemoveEmptyEntries
        /// there drops the empty tokens that runs of separators produce.
        /// </summary>
        public static char[] char4Split =
        {
                '\n', '\r', '\t', ' '
        };

        /// <summary>
        /// Heat colour table of maxValue4color rows by 3 columns (red, green, blue in 0..255). The
        /// constructor replaces it with the computed table.
        /// </summary>
        private double[,] colorMapHeat = new double[maxValue4color, 3];
        /// <summary>
        /// Black-red-yellow-white table of the same shape, chosen when Array2dToImage is called
        /// with isRedHot.
        /// </summary>
        private double[,] colorMapHot = new double[maxValue4color, 3];
        /// <summary>
        /// Number of colour levels. Array2dToImage scales data to indexes 0..maxValue4color-1, so
        /// every colour table must have at least this many rows. Static initializers run before any
        /// instance exists, so the field initializers above already see 32.
        /// </summary>
        private static int maxValue4color = 32;

        /// <summary>
        /// The designer's 10-pixel font is replaced after InitializeComponent with the system
        /// default font. The colour tables are filled last, because they call instance helpers.
        /// </summary>
        public Form0MDIMain()
        {
            InitializeComponent();
            Font = SystemFonts.DefaultFont;
            colorMapHeat = ColorMapHeat(maxValue4color);
            colorMapHot = ColorMapRedHot(maxValue4color);
        }

        /// <summary>
        /// Builds the heat table from the row counter k = 0..numGrad-1. Red is an arctangent step
        /// centred at 0.52·numGrad that rises from near 0 to near 0.8, green is a sine hump over
        /// the table, and blue falls linearly from 1. Green and blue divide by maxValue4color, so
        /// they span the full range only when numGrad equals it. For numGrad = 32: row 0 gives
        /// about (4, 0, 255) and row 31 about (199, 25, 8) after the ×255.
        /// </summary>
        private double[,] ColorMapHeat(int numGrad)
        {
            var colorIncr = ILMath.counter<double>(0, 1, new ILSize(numGrad, 1));
            var colorMap = ILMath.zeros<double>(numGrad, 3);
            var cc4 = numGrad * 0.52;
            colorMap[":", 0] = 0.8 * (0.5 + ILMath.atan((colorIncr - cc4)) / ILMath.pi);
            colorMap[":", 1] = ILMath.sin(colorIncr * ILMath.pi / maxValue4color);
            colorMap[":", 2] = 1 - colorIncr / maxValue4color;
            return ILArrayToSystemMatrix<double>(colorMap * 255);
        }

        /// <summary>
        /// Piecewise-linear red, then green, then blue ramps. With m = 32, L2 = floor(12) = 12: red
        /// rises over rows 0..11 from 1/12 to 1 and stays 1, green rises over rows 12..23 and stays
        /// 1 from row 24, and blue rises over rows 24..31 from 1/8 to 1. Each guard skips a range
        /// that would be empty for small m. For m = 2, L2 = 0, so red and green are 1 throughout
        /// and blue runs 0.5, 1.
        /// </summary>
        public double[,] ColorMapRedHot(int m)
        {
            var L2 = (int)Math.Floor(0.375 * m);
            var red = ILMath.zeros(m, 1);
            var green = ILMath.zeros(m, 1);
            var blue = ILMath.zeros(m, 1);
            // ILNumerics string ranges are inclusive, so "0:11" covers the L2 = 12 rows that
            // linspace produces.
            if (L2 > 0) red["0:" + (L2 - 1)] = ILMath.linspace(1.0 / L2, 1, L2);
            if ((m - L2) > 0) red[L2 + ":" + (m - 1)] = 1;
            if (L2 > 0) green[L2 + ":" + (2 * L2 - 1)] = ILMath.linspace(1.0 / L2, 1, L2);
            if ((m - 2 * L2) > 0) green[2 * L2 + ":" + (m - 1)] = 1;
            if ((m - 2 * L2) > 0) blue[2 * L2 + ":" + (m - 1)] = ILMath.linspace(1.0 / (m - 2 * L2), 1, m - 2 * L2);
            var colorMap = ILMath.zeros(m, 3);
            colorMap[":", 0] = red;
            colorMap[":", 1] = green;
            colorMap[":", 2] = blue;
            return ILArrayToSystemMatrix<double>(colorMap * 255);
        }

        /// <summary>
        /// Jet-like table. Red is an arctangent step rising at 0.52·numGrad, blue one falling at
        /// 0.33·numGrad, and green the product of a rise at 0.33·numGrad and a fall at
        /// 0.67·numGrad, so green peaks in the middle third. Values are scaled to 0..255 like the
        /// other tables.
        /// </summary>
        private double[,] ColorMapJet(int numGrad)
        {
            var colorIncr = ILMath.counter<double>(0, 1, new ILSize(numGrad, 1));
            var colorMap = ILMath.zeros<double>(numGrad, 3);
            var cc1 = numGrad * 0.33;
            var cc2 = numGrad * 0.67;
            var cc4 = numGrad * 0.52;
            colorMap[":", 0] = 0.5 + ILMath.atan((colorIncr - cc4)) / ILMath.pi;
            colorMap[":", 1] = (0.5 + ILMath.atan((colorIncr - cc1)) / ILMath.pi) * (0.5 - ILMath.atan((colorIncr - cc2)) / ILMath.pi);
            colorMap[":", 2] = 0.5 - ILMath.atan((colorIncr - cc1)) / ILMath.pi;
            return ILArrayToSystemMatrix<double>(colorMap * 255);
        }

        /// <summary>
        /// Children must receive MdiParent before Show so they open inside this container. The
        /// handlers run as 3, 2, 1 because each one maximizes and focuses its own form, and the
        /// last call decides which step is on top and highlighted.
        /// </summary>
        private void Form0MDIMain_Load(object sender, EventArgs e)
        {
            IsMdiContainer = true;
            menuStrip1.Renderer = new MyRenderer();

            // Reconfigures the ILNumerics memory pool for the two element types that the numeric
            // helpers below work with.
            ILNumerics.ILMemoryPool.Pool.Reset<double>(100, 10000);
            ILNumerics.ILMemoryPool.Pool.Reset<complex>(100, 10000);

            P12.frm1.MdiParent = this;
            P12.frm2.MdiParent = this;
            P12.frm3.MdiParent = this;
            P12.frm0.Text = "1D PC design: [Step 1] → set (λ & ρ), choose (nₑ & n₁ & n₂) →  get optimal (d₁ & d₂)  for ∞1DPC";
            P12.frm3.Show();
            P12.frm2.Show();
            P12.frm1.Show();

            step3ToolStripMenuItem_Click(this, null);
            step2ToolStripMenuItem_Click(this, null);
            step1ToolStripMenuItem_Click(this, null);
        }

        /// <summary>
        /// Highlights menu item 0 and resets the other two to the strip's background, then shows
        /// Step 1's form over the whole MDI area. Item indexes follow the designer's AddRange
        /// order. The exact lightened MenuHighlight colour matters, because toolStripTextBox1_Click
        /// compares against it to find the active step.
        /// </summary>
        public void step1ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            menuStrip1.Items[0].BackColor = ControlPaint.Light(SystemColors.MenuHighlight);
            menuStrip1.Items[1].BackColor = SystemColors.GradientActiveCaption;
            menuStrip1.Items[2].BackColor = SystemColors.GradientActiveCaption;
            P12.frm0.Text = "1D PC design: [Step 1] → set (λ & ρ), choose (nₑ & n₁ & n₂) →  get optimal (d₁ & d₂)  for ∞1DPC";
            P12.frm1.Size = Controls.OfType<MdiClient>().First().ClientSize; // the screen's size overflows a child that Mono leaves unresized
            P12.frm1.Location = Screen.PrimaryScreen.WorkingArea.Location;
            // Size and Location are set first so the form has sensible bounds before it is
            // maximized.
            P12.frm1.WindowState = FormWindowState.Maximized;
            P12.frm1.Focus();
        }

        /// <summary>
        /// Same pattern as the Step 1 handler, for item 1 and P12.frm2.
        /// </summary>
        public void step2ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            menuStrip1.Items[1].BackColor = ControlPaint.Light(SystemColors.MenuHighlight);
            menuStrip1.Items[0].BackColor = SystemColors.GradientActiveCaption;
            menuStrip1.Items[2].BackColor = SystemColors.GradientActiveCaption;
            P12.frm0.Text = "1D PC design: [Step 2] → choose  # of layers  and check/modify the final 1D PC structure";
            P12.frm2.Size = Controls.OfType<MdiClient>().First().ClientSize; // the screen's size overflows a child that Mono leaves unresized
            P12.frm2.Location = Screen.PrimaryScreen.WorkingArea.Location;
            P12.frm2.WindowState = FormWindowState.Maximized;
            P12.frm2.Focus();
        }

        /// <summary>
        /// Same pattern, for item 2 and P12.frm3.
        /// </summary>
        public void step3ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            menuStrip1.Items[2].BackColor = ControlPaint.Light(SystemColors.MenuHighlight);
            menuStrip1.Items[0].BackColor = SystemColors.GradientActiveCaption;
            menuStrip1.Items[1].BackColor = SystemColors.GradientActiveCaption;
            P12.frm0.Text = "1D PC design: [Step 3] → visualization of results";
            P12.frm3.Size = Controls.OfType<MdiClient>().First().ClientSize; // the screen's size overflows a child that Mono leaves unresized
            P12.frm3.Location = Screen.PrimaryScreen.WorkingArea.Location;
            P12.frm3.WindowState = FormWindowState.Maximized;
            P12.frm3.Focus();
        }

        /// <summary>
        /// Menu renderer that draws the item under the pointer or keyboard selection with a light
        /// yellow fill and a black frame. Items that are not selected keep the professional
        /// renderer's look.
        /// </summary>
        private class MyRenderer : ToolStripProfessionalRenderer
        {
            protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e)
            {
                if (!e.Item.Selected)
                {
                    base.OnRenderMenuItemBackground(e);
                    return;
                }

                var rect = new Rectangle(System.Drawing.Point.Empty, e.Item.Size);
                e.Graphics.FillRectangle(Brushes.LightYellow, rect);
                // DrawRectangle covers width+1 by height+1 pixels. Starting at x = 1 with width-2
                // and height-1 keeps the frame's right and bottom edges inside the item.
                e.Graphics.DrawRectangle(Pens.Black, 1, 0, rect.Width - 2, rect.Height - 1);
            }
        }

        /// <summary>
        /// Three-term Sellmeier dispersion evaluated element-wise over lambda: n = sqrt(|c0 + Σ
        /// c(2j-1)·λ²/(λ² − c(2j))|) for j = 1..3. It reads c[0] to c[6], so the coefficient array
        /// needs at least 7 values in file order. The abs keeps the square root real when the sum
        /// turns negative near a pole.
        /// </summary>
        public ILRetArray<double> Sellmeier(ILInArray<double> lambda4in, ILInArray<double> c4in)
        {
            // ILScope.Enter ties the input arrays and temporaries to this scope so ILNumerics can
            // reclaim them on exit. The ILRetArray result survives the scope.
            using (ILScope.Enter(lambda4in, c4in))
            {
                ILArray<double> lambda = lambda4in;
                ILArray<double> c = c4in;

                ILArray<double> ll = lambda * lambda;
                return ILMath.sqrt(ILMath.abs(c[0] + ((c[1] * ll) / (ll - c[2])) + ((c[3] * ll) / (ll - c[4])) + ((c[5] * ll) / (ll - c[6]))));
            }
        }

        /// <summary>
        /// Complex dielectric function with one free-carrier term and two resonant terms, written
        /// in w = 1/λ. It uses coefs[0] to coefs[8], so nine coefficients are needed, and the
        /// squared coefficients act as plasma and resonance frequencies. The result is a
        /// permittivity, not an index, so MaxwellGarnett takes its square root.
        /// </summary>
        public ILRetArray<complex> Drude(ILInArray<double> lambda4in, ILInArray<double> cc4in)
        {
            using (ILScope.Enter(lambda4in, cc4in))
            {
                ILArray<double> lambda = lambda4in;
                ILArray<double> cc = cc4in;

                ILArray<complex> coefs = ILMath.tocomplex(cc);
                ILArray<complex> w1 = ILMath.tocomplex(1.0 / lambda);
                ILArray<complex> w2 = w1 * w1;
                return (coefs[0] - ((coefs[1] * coefs[1]) / (w2 + imUnit * coefs[2] * w1))) +
                       ((coefs[3] * coefs[3]) / ((coefs[4] * coefs[4] - w2) - imUnit * coefs[5] * w1)) +
                       ((coefs[6] * coefs[6]) / ((coefs[7] * coefs[7] - w2) - imUnit * coefs[8] * w1));
            }
        }

        /// <summary>
        /// Builds a complex index row for each of three materials on the lambda grid, then hands
        /// them to Garn ordered by share. Items at even positions in namePercent are file names,
        /// and each next item is that material's percentage.
        /// </summary>
        public ILRetArray<complex> MaxwellGarnett(ILInArray<double> lambda4in,
                                                  System.Collections.Generic.List<string> namePercent)
        {
            using (ILScope.Enter((lambda4in)))
            {
                ILArray<double> lambda = lambda4in;
                ILArray<complex> nMG = ILMath.zeros<complex>(3, lambda.Length);
                ILArray<double> percents = ILMath.zeros<double>(3);

                // This loop reads (file, fraction) pairs. With 6 entries the bound is 6/2+2 = 5,
                // which gives i = 0, 2, 4, the three materials that nMG and percents are sized for. The
                // list must hold exactly three pairs.
                for (int i = 0; i < namePercent.Count / 2 + 2; i += 2)
                {
                    switch (Path.GetExtension(namePercent[i]))
                    {
                        case ".slmr":
                            // Sellmeier materials are real-valued, so the imaginary part of their
                            // row is zero.
                            ILArray<double> sellmeierCoef = P12.frm0.ReadSlmrDrdFile("Resources\\calcRI\\" + namePercent[i]);
                            nMG[i / 2, ":"] = ILMath.tocomplex(Sellmeier(lambda, sellmeierCoef));
                            break;
                        case ".drd":
                            ILArray<double> drudeCoef = P12.frm0.ReadSlmrDrdFile("Resources\\calcRI\\" + namePercent[i]);
                            ILArray<complex> drude = Drude(lambda, drudeCoef);
                            nMG[i / 2, ":"] = ILMath.sqrt(drude);
                            break;
                        // Tabulated data come from an entry in the zip, named exactly like the
                        // list item. The entry holds (λ, n, k) triplets, and the column-major
                        // Reshape(3, N/3) turns them into rows of wavelengths, n and k. The grid
                        // is multiplied by 10000 to match the table's wavelength units, and n and
                        // k are interpolated separately.
                        case ".nk":
                            using (FileStream zipFileRead = File.OpenRead("Resources\\allRI.zip"))
                            using (ZipArchive res = new ZipArchive(zipFileRead, ZipArchiveMode.Read))
                            using (Stream entryStream = res.GetEntry(namePercent[i]).Open())
                            using (StreamReader innerStreamReader = new StreamReader(entryStream))
                            {
                                var Zipres = (ILArray<double>)P12.frm0.ReadZipRI(innerStreamReader);
                                ILArray<double> ZipRe = Zipres.Reshape(3, Zipres.Length / 3);
                                ILArray<double> lambdaN = ZipRe[0, ":"];
                                ILArray<double> nRefr = ZipRe[1, ":"];
                                ILArray<double> kExc = ZipRe[2, ":"];
                                nMG[i / 2, ":"] = ILMath.tocomplex(P12.frm0.LinearInterpolation(
                                    lambdaN, nRefr, lambda * 10000)) +
                                                  imUnit * ILMath.tocomplex(P12.frm0.LinearInterpolation(
                                                      lambdaN, kExc, lambda * 10000));
                            }

                            break;
                        // An unknown extension only shows a message. Its nMG row stays zero while
                        // its percentage is still read below.
                        default:
                            MessageBox.Show("Incorrect file extention (use '.slmr' or '.drd' in '.gnt-file')",
                                            "wrong extention", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                    }

                    percents[i / 2] = P12.frm1.str2dbl(namePercent[i + 1]);
                }

                // sort fills ind with the original positions in descending order of percentage, so
                // nGarn1, nGarn2 and nGarn3 take the largest, middle and smallest share.
                ILArray<double> ind = 0.0;
                ILArray<double> percentsSorted = ILMath.sort(percents, ind, 0, true);
                ILArray<complex> nGarn1 = nMG[ind[0], ":"];
                // fGarn1 is the share of everything except the largest component. fGarn2 also
                // removes the smallest one. For example, with percents = {50,30,20}: fGarn1 = 50/100 =
                // 0.5 and fGarn2 = 30/100 = 0.3.
                ILArray<double> fGarn1 = (ILMath.sum(percents) - percentsSorted[0]) / ILMath.sum(percents);
                ILArray<complex> nGarn2 = nMG[ind[1], ":"];
                ILArray<double> fGarn2 = (ILMath.sum(percents) - percentsSorted[0] - percentsSorted[2]) / ILMath.sum(percents);
                // Garn receives the three indices from largest to smallest share together with the
                // two fractions computed above.
                ILArray<complex> nGarn3 = nMG[ind[2], ":"];

                return P12.frm2.Garn(nGarn1, fGarn1, nGarn2, fGarn2, nGarn3);
            }
        }

        /// <summary>
        /// Resamples each row of yData from the ascending row vector xData onto the row vector
        /// xNewGrid. Only the first and last grid points are compared with the data range, so
        /// xNewGrid must be ascending. A grid point outside the data moves the matching end of
        /// xData out to it, with a warning unless hasWarning is false. The end value is then held
        /// at that point, and the first or last segment is stretched to reach it.
        /// </summary>
        public ILRetArray<double> LinearInterpolation(ILInArray<double> xData4in, ILInArray<double> yData4in,
                                                      ILInArray<double> xNewGrid4in, bool hasWarning = true)
        {
            using (ILScope.Enter(xData4in, yData4in, xNewGrid4in))
            {
                ILArray<double> xData = xData4in;
                ILArray<double> yData = yData4in;
                ILArray<double> xNewGrid = xNewGrid4in;
                if (xNewGrid[0] < xData[0])
                {
                    xData[0] = xNewGrid[0];
                    if (hasWarning)
                        MessageBox.Show(
                                        " increase λ_min: \n λ_min is beyond of range of n(λ)-data \n for the selected material",
                                        "λ is beyond table range", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                if (xNewGrid[ILMath.end] > xData[ILMath.end])
                {
                    xData[ILMath.end] = xNewGrid[ILMath.end];
                    if (hasWarning)
                        MessageBox.Show(
                                        " decrease λ_max: \n λ_max is beyond of range of n(λ)-data \n for the selected material",
                                        "λ is beyond table range", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                // Both counts come from the column dimension, so xData and xNewGrid must be row
                // vectors, and xData needs at least two points.
                int Nx = xData.Size[1];
                int Ny = xNewGrid.Size[1];
                ILArray<double> col = xData.T;
                // Nx×Ny mask: entry (j, k) is true when xNewGrid[k] ≥ xData[j]. Summing each
                // column counts the data points at or below each new x, and minus 1 gives the left
                // end LT of the segment that holds it. Example with xData {1,2,4} and x = 3:
                // column {T,T,F}, sum 2, LT = 1, xdiff = (3−2)/(4−2) = 0.5, so the result is
                // 0.5·y[1] + 0.5·y[2]. Memory grows with Nx·Ny.
                ILLogical geMask = ILMath.repmat(xNewGrid, Nx, 1) >= ILMath.repmat(col, 1, Ny);
                ILArray<int> LT = ILMath.sum(ILMath.toint32((ILInArray<byte>)geMask)) - 1;
                // A point equal to the last x gets LT = Nx−1, which leaves no right neighbour.
                // Moving it to Nx−2 keeps LT+1 in range and gives xdiff = 1, so the result is
                // exactly the last y.
                LT[LT == Nx - 1] = Nx - 2;
                ILArray<double> x1x = xNewGrid - xData[LT];
                ILArray<double> x12 = xData[LT + 1] - xData[LT];
                ILArray<double> xdiff = x1x / x12;
                // yData[full, LT] takes whole columns, so every row of yData is interpolated in
                // one pass.
                return (1 - xdiff) * yData[ILMath.full, LT] + xdiff * yData[ILMath.full, LT + 1];
            }
        }

        /// <summary>
        /// Complex overload of the routine above, step for step the same. The only change is that
        /// the constant 1 is converted to complex for the left weight.
        /// </summary>
        public ILRetArray<complex> LinearInterpolation(ILInArray<complex> xData4in, ILInArray<complex> yData4in,
                                                       ILInArray<complex> xNewGrid4in, bool hasWarning = true)
        {
            using (ILScope.Enter(xData4in, yData4in, xNewGrid4in))
            {
                ILArray<complex> xData = xData4in;
                ILArray<complex> yData = yData4in;
                ILArray<complex> xNewGrid = xNewGrid4in;
                if (xNewGrid[0] < xData[0])
                {
                    xData[0] = xNewGrid[0];
                    if (hasWarning)
                        MessageBox.Show(
                                        " increase λ_min: \n λ_min is beyond of range of n(λ)-data \n for the selected material",
                                        "λ is beyond table range", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                if (xNewGrid[ILMath.end] > xData[ILMath.end])
                {
                    xData[ILMath.end] = xNewGrid[ILMath.end];
                    if (hasWarning)
                        MessageBox.Show(
                                        " decrease λ_max: \n λ_max is beyond of range of n(λ)-data \n for the selected material",
                                        "λ is beyond table range", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                int Nx = xData.Size[1];
                int Ny = xNewGrid.Size[1];
                ILArray<complex> col = xData.T;
                ILLogical geMask = ILMath.repmat(xNewGrid, Nx, 1) >= ILMath.repmat(col, 1, Ny);
                ILArray<int> LT = ILMath.sum(ILMath.toint32((ILInArray<byte>)geMask)) - 1;
                LT[LT == Nx - 1] = Nx - 2;
                ILArray<complex> x1x = xNewGrid - xData[LT];
                ILArray<complex> x12 = xData[LT + 1] - xData[LT];
                ILArray<complex> xdiff = x1x / x12;
                return (ILMath.tocomplex(1.0) - xdiff) * yData[ILMath.full, LT] + xdiff * yData[ILMath.full, LT + 1];
            }
        }

        /// <summary>
        /// Reads numbers or name tokens from a text stream and disposes the reader on exit. Leading
        /// blank lines and lines starting with ';' or '#' are skipped. The first data line and the
        /// rest of the stream are joined, and everything from the first remaining ';' or '#' onward
        /// is cut off, so a comment after the data drops all the text after it. An empty stream or
        /// a file of only comments yields no tokens.
        /// </summary>
        public ILRetArray<double> ReadStreamFromAnyTxtFile(StreamReader postedStream,
                                                           ref List<string> listNamePercent)
        {
            using (var streamReader = postedStream)
            {
                var res = new List<double>(10);
                string firstLine = "";
                while ((string.IsNullOrEmpty(firstLine) || firstLine[0] == ';' || firstLine[0] == '#') &&
                       !streamReader.EndOfStream)
                    firstLine = streamReader.ReadLine();
                var restLines = streamReader.ReadToEnd();
                var wholeLines = firstLine + ' ' + restLines;
                var ind = wholeLines.IndexOfAny(new[]
                {
                        '#', ';'
                });
                string str2split = null;
                if (ind >= 0)
                    str2split = wholeLines.Remove(ind);
                else
                    str2split = wholeLines;
                var allnumbers = str2split.Split(char4Split, StringSplitOptions.RemoveEmptyEntries);
                // Numeric mode: each token is parsed as a double, with a comma accepted as the
                // decimal mark because it is replaced by a dot under the invariant culture, so
                // "1,5" gives 1.5. A token that is not a number throws FormatException out of this
                // method.
                if (listNamePercent is null)
                {
                    for (int i = 0; i < allnumbers.Length; i++)
                        res.Add(double.Parse(allnumbers[i].Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture));
                    return (ILArray<double>)res.ToArray();
                }

                // List mode: the raw tokens go out through the ref list and the method returns the
                // fixed value 1.010101.
                var listNamePercentLocal = new List<string>(6);
                for (int i = 0; i < allnumbers.Length; i++)
                    listNamePercentLocal.Add(allnumbers[i]);
                listNamePercent = listNamePercentLocal;
                return 1.010101;
            }
        }

        /// <summary>
        /// The path is resolved against the current directory. The caller's list is passed by ref,
        /// so it receives the file's name and percentage tokens; a null list would switch to
        /// numeric mode instead.
        /// </summary>
        public ILRetArray<double> ReadGarnettFile(string gntFileName, ref List<string> listNamePercent)
        {
            using (var streamReader = new StreamReader(Path.GetFullPath(gntFileName)))
            {
                return ReadStreamFromAnyTxtFile(streamReader, ref listNamePercent);
            }
        }

        /// <summary>
        /// A null list selects numeric mode, so the coefficients come back in file order. Sellmeier
        /// reads 7 of them and Drude 9.
        /// </summary>
        public ILRetArray<double> ReadSlmrDrdFile(string selFileName)
        {
            using (var streamReader = new StreamReader(Path.GetFullPath(selFileName)))
            {
                List<string> listNamePercent = null;
                return ReadStreamFromAnyTxtFile(streamReader, ref listNamePercent);
            }
        }

        /// <summary>
        /// Numeric mode on a reader the caller opened. The reader is disposed by
        /// ReadStreamFromAnyTxtFile.
        /// </summary>
        public ILRetArray<double> ReadZipRI(StreamReader postedZipStream)
        {
            List<string> listNamePercent = null;
            return ReadStreamFromAnyTxtFile(postedZipStream, ref listNamePercent);
        }

        /// <summary>
        /// Returns [n, k] at one wavelength from a (λ, n, k) triplet table, by interpolating over
        /// three neighbouring table points. The lambda string accepts a comma as decimal mark and
        /// is multiplied by 10 to reach table units. Any exception from the interpolation is
        /// swallowed, and the zeros(2) result is returned instead.
        /// </summary>
        public ILRetArray<double> FindRIatCurrentLambda(StreamReader postedZipStream, string lambda)
        {
            var Zipres = (ILArray<double>)ReadZipRI(postedZipStream);
            ILArray<double> ZipRe = Zipres.Reshape(3, Zipres.Length / 3);
            ILArray<double> lambdaN = ZipRe[0, ":"];
            var λλ = double.Parse(lambda.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
            ILArray<double> lambdaInd = 0;
            // Index of the table wavelength nearest to the target. Example: table λ
            // {400,500,600,700} and lambda "56" give target 560 and distances {160,60,40,140}, so
            // the index is 2.
            ILMath.min(ILMath.abs(lambdaN - λλ * 10), lambdaInd, -1);
            // Clamping to 1..Length−2 guarantees a left and a right neighbour: nearest index 0
            // becomes 1 and the last index becomes Length−2. In the example index 2 stays, the
            // grid is {500,600,700}, and 560 is interpolated between 500 and 600 with weight 0.6.
            if (lambdaInd >= lambdaN.Length - 1) lambdaInd = lambdaN.Length - 2;
            if (lambdaInd < 1) lambdaInd = 1;
            ILArray<double> lambdaNewGrid = ILMath.zeros(3);
            lambdaNewGrid[0] = lambdaN[lambdaInd - 1];
            lambdaNewGrid[1] = lambdaN[lambdaInd];
            lambdaNewGrid[2] = lambdaN[lambdaInd + 1];
            // Row 0 holds n and row 1 holds k at the three grid points, so one interpolation call
            // returns both.
            ILArray<double> dataToInterp = ILMath.zeros<double>(2, 3);
            dataToInterp[0, 0] = ZipRe[1, lambdaInd - 1];
            dataToInterp[0, 1] = ZipRe[1, lambdaInd];
            dataToInterp[0, 2] = ZipRe[1, lambdaInd + 1];
            dataToInterp[1, 0] = ZipRe[2, lambdaInd - 1];
            dataToInterp[1, 1] = ZipRe[2, lambdaInd];
            dataToInterp[1, 2] = ZipRe[2, lambdaInd + 1];

            ILRetArray<double> nk0 = ILMath.zeros(2);
            try
            {
                nk0 = LinearInterpolation(lambdaNewGrid.T, dataToInterp, λλ * 10);
            }
            catch (Exception)
            {
            }

            return nk0;
        }

        /// <summary>
        /// Relies on ILNumerics' implicit conversion from a rectangular array. transpose returns
        /// the transposed array instead.
        /// </summary>
        public ILRetArray<T> System2DArrayToILArray<T>(T[,] input2dArray, bool transpose = false)
        {
            using (ILScope.Enter())
            {
                ILArray<T> ILArrayFrom2d = input2dArray;
                if (transpose) return ILArrayFrom2d.T;
                return ILArrayFrom2d;
            }
        }

        /// <summary>
        /// Relies on ILNumerics' implicit conversion from a one-dimensional array.
        /// ShowPlotsInNewForm uses it for each curve.
        /// </summary>
        public ILRetArray<T> System1DArrayToILArray<T>(T[] input1dArray)
        {
            using (ILScope.Enter())
            {
                ILArray<T> ILArrayFrom1d = input1dArray;
                return ILArrayFrom1d;
            }
        }

        /// <summary>
        /// ILNumerics stores values column by column, while a .NET rectangular array is laid out
        /// row by row. Exporting A.T therefore yields A's rows in sequence, and a single byte copy
        /// fills res with A[r, c] at res[r, c]. Buffer.BlockCopy accepts only primitive element
        /// types. Every exception, including one from an empty array reaching dataVector[0], ends
        /// in a message box and a null result.
        /// </summary>
        public T[,] ILArrayToSystemMatrix<T>(ILInArray<T> inputILArray4in)
        {
            try
            {
                using (ILScope.Enter(inputILArray4in))
                {
                    ILArray<T> A = inputILArray4in;
                    ILSize size = A.Size;
                    int numRows = size[0];
                    int numCols = size[1];
                    T[] dataVector = new T[numRows * numCols];
                    T[,] res = new T[numRows, numCols];
                    A.T.ExportValues(ref dataVector);
                    Buffer.BlockCopy(dataVector, 0, res, 0, Marshal.SizeOf(dataVector[0].GetType()) * numRows * numCols);
                    return res;
                }
            }
            catch (Exception er)
            {
                MessageBox.Show("Not enough memory (try to be more economical): " + er.Message);
                return null;
            }
        }

        /// <summary>
        /// Copies A.Length elements in ILNumerics storage order, which is column by column for a
        /// matrix. The byte count uses Marshal.SizeOf(T), and BlockCopy needs a primitive T.
        /// </summary>
        public T[] ILArrayTo1DSystemArray<T>(ILInArray<T> A)
        {
            using (ILScope.Enter(A))
            {
                if (ReferenceEquals(A, null))
                    throw new ArgumentException("A may not be null");
                if (!A.IsMatrix)
                    throw new ArgumentException("Matrix expected");

                T[] res = (T[])Array.CreateInstance(typeof(T), A.Length);
                Buffer.BlockCopy(A.GetArrayForRead(), 0, res, 0, Marshal.SizeOf(typeof(T)) * A.Length);
                return res;
            }
        }

        /// <summary>
        /// Renders a matrix as a 32-bit bitmap through the colour tables. Values are scaled to (v −
        /// min)·31/(max − min), and the float-to-int cast truncates, so only the maximum reaches
        /// index 31. Example: min 2, max 10 and v = 6 give 15.5, which becomes index 15. A constant
        /// matrix has range 0, which is replaced by 1 so every pixel takes index 0. Errors show a
        /// message and return null.
        /// </summary>
        public Image Array2dToImage(ILInArray<float> inputILArray4in, bool isRedHot = false)
        {
            try
            {
                using (ILScope.Enter(inputILArray4in))
                {
                    ILArray<float> data = inputILArray4in;
                    ILSize size = data.Size;
                    int numRows = size[0];
                    int numCols = size[1];
                    int[] intData = new int[numRows * numCols];
                    float[] floatData = new float[numCols * numRows];
                    ILArray<float> data2OutMin = ILMath.min(ILMath.min(data, null, -1), null, -1);
                    ILArray<float> data2OutDiff = ILMath.max(ILMath.max(data, null, -1), null, -1) - data2OutMin;
                    if (data2OutDiff == 0) data2OutDiff = 1;
                    ILMath.abs((data - data2OutMin) * (maxValue4color - 1) / data2OutDiff).ExportValues(
                        ref floatData);
                    // NaN or infinite results would give an invalid table index, so they are drawn
                    // with colour 0.
                    for (int i = 0; i < floatData.Length; i++)
                    {
                        if (float.IsNaN(floatData[i]) || float.IsInfinity(floatData[i]))
                        {
                            floatData[i] = 0;
                        }
                    }
                    var colorTable = isRedHot ? colorMapHot : colorMapHeat;
                    for (int m = 0; m < numCols; m++)
                    {
                        for (int n = 0; n < numRows; n++)
                        {
                            // floatData is in column-major order, so pos is element (n, m). The
                            // bitmap is numRows wide and numCols high, which puts matrix rows
                            // along x and columns along y: the image is the matrix transposed.
                            int pos = m * numRows + n;
                            int index = (int)floatData[pos];
                            var red = (int)colorTable[index, 0];
                            var green = (int)colorTable[index, 1];
                            var blue = (int)colorTable[index, 2];
                            // Packs 0x00RRGGBB, the in-memory layout of Format32bppRgb, whose top
                            // byte is ignored.
                            intData[pos] = blue | green << 8 | red << 16;
                        }
                    }

                    var intBmp = new Bitmap(numRows, numCols, PixelFormat.Format32bppRgb);
                    BitmapData bmpData = intBmp.LockBits(new Rectangle(0, 0, intBmp.Width, intBmp.Height),
                                                         ImageLockMode.ReadWrite, intBmp.PixelFormat);
                    // At 4 bytes per pixel each bitmap row is exactly 4·width bytes with no
                    // padding, so one contiguous copy of intData fills the rows in order.
                    bmpData.Stride = 4 * numRows;
                    Marshal.Copy(intData, 0, bmpData.Scan0, intData.Length);
                    intBmp.UnlockBits(bmpData);
                    return intBmp;
                }
            }
            catch (Exception er)
            {
                MessageBox.Show("Not enough memory (try to be more economical): " + er.Message);
                return null;
            }
        }

        /// <summary>
        /// Whitens, in place, every pixel whose mask entry is 1 and returns the same bitmap. The
        /// mask's first index is x and its second is y, matching Array2dToImage's transposed
        /// layout, so mask[n, m] belongs to matrix element (n, m). The mask should have the
        /// bitmap's size, because the copy assumes rows of exactly width·4 bytes. A null bitmap, as
        /// after a failed render, passes through as null.
        /// </summary>
        public Bitmap ApplyMaskToBitmapDS(Bitmap bitmap, int[,] mask)
        {
            if (bitmap == null)
                return null;
            try
            {
                int width = mask.GetLength(0);
                int height = mask.GetLength(1);
                BitmapData bmpData = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite,
                                                       PixelFormat.Format32bppRgb);

                int bytesPerPixel = 4;
                byte[] pixels = new byte[width * height * bytesPerPixel];
                Marshal.Copy(bmpData.Scan0, pixels, 0, pixels.Length);
                // Each parallel iteration writes only its own row of the byte buffer, so no two
                // threads touch the same bytes. The fourth byte of each pixel is left unchanged.
                Parallel.For(0, height, (y) =>
                {
                    for (int x = 0; x < width; x++)
                    {
                        if (mask[x, y] == 1)
                        {
                            int index = (y * width + x) * bytesPerPixel;
                            pixels[index + 0] = 255; // B
                            pixels[index + 1] = 255; // G
                            pixels[index + 2] = 255; // R
                        }
                    }
                });
                Marshal.Copy(pixels, 0, bmpData.Scan0, pixels.Length);
                bitmap.UnlockBits(bmpData);
                return bitmap;
            }
            catch (Exception er)
            {
                MessageBox.Show("Not enough memory (try to be more economical): " + er.Message);
                return null;
            }
        }

        /// <summary>
        /// Renders zData, applies the optional mask, then picks a display. With axis limits in
        /// d4imgAx it opens a chart form that also carries the system-array data for click lookups;
        /// without them it opens a plain picture form. x and y are converted only for that chart
        /// path. Array2dToImage handles its own errors and returns null, so a failed render reaches
        /// the senders as a null image.
        /// </summary>
        public void ShowImageInNewForm(string title,
                                       (ILInArray<double> xData, ILInArray<double> yData, ILInArray<double> zData,
                                               int[,] mask) tupleXYZ, bool isRedHot = false,
                                       double[] d4imgAx = null, Form frm4pic = null, bool isYreversed = true)
        {
            using (ILScope.Enter(tupleXYZ.xData, tupleXYZ.yData, tupleXYZ.zData))
            {
                ILArray<double> zData = tupleXYZ.zData;
                ILArray<double> xAxisT = tupleXYZ.xData;
                ILArray<double> yAxisT = tupleXYZ.yData;
                int[,] mask = tupleXYZ.mask;
                var x = Extensions4FENVOVEL.ToSystem<double>(xAxisT);
                var y = Extensions4FENVOVEL.ToSystem<double>(yAxisT);
                Image imgOut = null;
                try
                {
                    imgOut = Array2dToImage(ILMath.tosingle(zData), isRedHot);
                }
                catch (Exception er)
                {
                    MessageBox.Show("Not enough memory (try to be more economical): " + er.Message);
                }

                if (mask != null) imgOut = ApplyMaskToBitmapDS((Bitmap)imgOut, mask);

                if (d4imgAx != null)
                {
                    var tupleXYZsys = (x, y, ILArrayToSystemMatrix<double>(zData), mask);
                    SendImageInNewChartForm(imgOut, title, d4imgAx, tupleXYZsys, frm4pic,
                                            isYreversed);
                }
                else SendImageInNewForm(imgOut, title, frm4pic);
            }
        }

        /// <summary>
        /// Reuses form4Picture when one is given, otherwise creates a form. A new PictureBox is
        /// added on every call. The client area is twice the image size, and Zoom keeps the aspect
        /// ratio when the window is resized.
        /// </summary>
        public void SendImageInNewForm(Image img, string title, Form form4Picture = null)
        {
            if (form4Picture == null)
            {
                form4Picture = new Form();
            }

            var pictureBox = new PictureBox();
            form4Picture.Controls.Add(pictureBox);
            //
            form4Picture.ClientSize = new Size(2 * img.Width, 2 * img.Height);
            pictureBox.Image = img;
            pictureBox.Dock = DockStyle.Fill;
            pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            //
            form4Picture.Text = title;
            form4Picture.Show();
            pictureBox.Invalidate();
            form4Picture.Invalidate();
        }

        /// <summary>
        /// Shows the image as the scaled background of a chart area, so the chart's axes label the
        /// pixels in data units. d4imgAx is read as Y limits at [0] and [2], X limits at [3] and
        /// [5], and the plotted point at ([4], [1]). The data tuple is stored in the form's Tag and
        /// captured by the click handler, which forwards clicks to P12.frm3 together with
        /// isYreversed. A null image returns at once; any other failure shows a message.
        /// </summary>
        public void SendImageInNewChartForm(Image img, string title, double[] d4imgAx,
                                        (double[], double[], double[,], int[,]) tupleXYZdbl,
                                        System.Windows.Forms.Form form4Image = null, bool isYreversed = true)
        {
            if (img == null) return;
            try
            {
                if (form4Image == null)
                {
                    form4Image = new Form();
                }
                else
                {
                    // A reused form ends in Normal state, so the ClientSize set below applies to a
                    // restored window rather than a maximized one.
                    form4Image.WindowState = FormWindowState.Maximized;
                    form4Image.WindowState = FormWindowState.Normal;
                }

                form4Image.Tag = tupleXYZdbl;
                var chart1 = new Chart();
                var chartArea1 = new ChartArea();
                var series1 = new Series();
                chart1.ChartAreas.Add(chartArea1);
                chart1.Series.Add(series1);
                form4Image.Controls.Add(chart1);
                var area = chart1.ChartAreas[0];
                // The lambda captures this call's tuple, so each chart looks up values in its own
                // data even if several image forms are open.
                chart1.MouseClick += (object sender, MouseEventArgs e) =>
                {
                    P12.frm3.chart4img_MouseClick4Img(sender, e, tupleXYZdbl, isYreversed);
                };
                chart1.Name = "chart4DispImg";
                series1.Name = "Series4nothing";

                form4Image.ClientSize = new Size(2 * img.Width, 2 * img.Height);

                area.AxisX.MajorGrid.LineWidth = 0;
                area.AxisY.MajorGrid.LineWidth = 0;
                area.AxisY.IsReversed = isYreversed;
                area.AxisX.ArrowStyle = AxisArrowStyle.Lines;
                area.AxisY.ArrowStyle = AxisArrowStyle.Lines;
                area.AxisY.LabelStyle.Format = "0.#;-0.#";
                area.AxisX.LabelStyle.Format = "0.##;-0.##";
                area.AxisY.Maximum = d4imgAx[2];
                area.AxisY.Minimum = d4imgAx[0];
                area.AxisX.Minimum = d4imgAx[3];
                area.AxisX.Maximum = d4imgAx[5];
                // Rounding may widen the X range; Crossing is then taken from the resulting
                // minimum so the X axis sits at its lower end.
                area.AxisX.RoundAxisValues();
                area.AxisX.LabelStyle.IsEndLabelVisible = true;
                area.AxisX.Crossing = area.AxisX.Minimum;
                area.AxisX.Enabled = AxisEnabled.True;
                area.AxisY.Enabled = AxisEnabled.True;
                //
                series1.ChartType = SeriesChartType.Point;
                // The series holds this single point, and BackImageWrapMode.Scaled stretches the
                // image to the plotting area between the axis limits.
                var centrePoint = new DataPoint(d4imgAx[4], d4imgAx[1]);
                chart1.Series["Series4nothing"].Points.Add(centrePoint);
                //
                chart1.Images.Add(new NamedImage("bwImage4trash", img));
                area.BackImage = chart1.Images[0].Name;
                area.BackImageWrapMode = ChartImageWrapMode.Scaled;
                chart1.Dock = DockStyle.Fill;
                form4Image.Text = title;
                form4Image.Show();
                chart1.Invalidate();
                form4Image.Invalidate();
            }
            catch (Exception er)
            {
                MessageBox.Show("Not enough memory (try to be more economical): " + er.Message);
            }
        }

        /// <summary>
        /// Opens a form the size of P12.frm0 with one ILNumerics line graph. Markers are drawn only
        /// when both mark arrays are non-null, as red crosses with the connecting line hidden. The
        /// legend is shown only when a label is given.
        /// </summary>
        public void ShowILPlotInNewForm(string title, ILInArray<double> xData4in, ILInArray<double> yData4in,
                                    ILInArray<double> xMark4in = null, ILInArray<double> yMark4in = null, string labels4Plot = null)
        {
            using (ILScope.Enter(xData4in, yData4in, xMark4in, yMark4in))
            {
                ILArray<double> xData = xData4in;
                ILArray<double> yData = yData4in;
                ILArray<double> xMark = xMark4in;
                ILArray<double> yMark = yMark4in;
                Form formPlot = new Form();
                formPlot.Text = title;
                formPlot.Size = P12.frm0.Size;
                var panel = ILPanel.Create();
                panel.Graphs.AddLineGraph(xData, yData);
                if (!ILMath.isnull(xMark4in) && !ILMath.isnull(yMark4in))
                {
                    ILPlot2DGraph markPlot = panel.Graphs.AddLineGraph(xMark, yMark)[0];
                    markPlot.Line.Visible = false;
                    markPlot.Marker.Shape = ILNumerics.Drawing.MarkerStyle.Cross;
                    markPlot.Marker.Color = Color.Red;
                    if (labels4Plot != null)
                    {
                        markPlot.Label.Text = labels4Plot;
                        panel.Legend.Visible = true;
                    }
                }

                formPlot.Controls.Add(panel);
                formPlot.Show();
            }
        }

        /// <summary>
        /// Each tuple is (x values, y values, legend text) for one line of width 4. One extra
        /// colour is requested when markers are present, and the markers take that last colour,
        /// cc[xyData.Length]. The legend is always shown.
        /// </summary>
        public void ShowPlotsInNewForm(string title, ILInArray<double> xMark4in = null, ILInArray<double> yMark4in = null,
                                   params (double[], double[], string)[] xyData)
        {
            using (ILScope.Enter(xMark4in, yMark4in))
            {
                ILArray<double> xMark = xMark4in;
                ILArray<double> yMark = yMark4in;
                Form formPlot = new Form();
                formPlot.Text = title;
                formPlot.Size = P12.frm0.Size;
                var panel = ILPanel.Create();
                HSLColor[] cc = (!ILMath.isnull(xMark4in) && !ILMath.isnull(yMark4in))
                                        ? P12.frm2.SelectIniColours(xyData.Length + 1)
                                        : P12.frm2.SelectIniColours(xyData.Length);
                var plot2Darr = new ILPlot2DGraph[xyData.Length];
                for (int i = 0; i < xyData.Length; i++)
                {
                    plot2Darr[i] = panel.Graphs.AddLineGraph(System1DArrayToILArray<double>(xyData[i].Item1),
                                                             System1DArrayToILArray<double>(xyData[i].Item2))[0];
                    plot2Darr[i].Label.Text = xyData[i].Item3;
                    plot2Darr[i].Line.Color = (Color)cc[i];
                    plot2Darr[i].Line.Width = 4;
                }

                panel.Legend.Visible = true;
                if (!ILMath.isnull(xMark4in) && !ILMath.isnull(yMark4in))
                {
                    ILPlot2DGraph markPlot = panel.Graphs.AddLineGraph(xMark, yMark)[0];
                    markPlot.Line.Visible = false;
                    markPlot.Marker.Shape = ILNumerics.Drawing.MarkerStyle.Cross;
                    markPlot.Marker.Color = (Color)cc[xyData.Length];
                }
                formPlot.Controls.Add(panel);
                formPlot.Show();
            }
        }

        //-------universal functions-------------------
        public T ClampLocal<T>(T input, T minLimit, T maxLimit) where T : IComparable<T>
        {
            // Returns minLimit when input is below it, maxLimit when above, otherwise input; for
            // example (15, 0, 10) gives 10 and (−3, 0, 10) gives 0. If minLimit exceeds maxLimit,
            // the minLimit test wins for inputs below it.
            return input.CompareTo(minLimit) < 0 ? minLimit : (input.CompareTo(maxLimit) > 0 ? maxLimit : input);
        }

        /// <summary>
        /// The active step is recognised only by the highlight colour the step handlers set on the
        /// menu items, and the matching form's KeyDown handler is called with a synthetic F1 and a
        /// null sender. If no item carries that colour, nothing happens.
        /// </summary>
        private void toolStripTextBox1_Click(object sender, EventArgs e)
        {
            if (P12.frm0.menuStrip1.Items[0].BackColor == ControlPaint.Light(SystemColors.MenuHighlight))
                P12.frm1.Form1_KeyDown(null, new KeyEventArgs(Keys.F1));
            else if (P12.frm0.menuStrip1.Items[1].BackColor == ControlPaint.Light(SystemColors.MenuHighlight))
                P12.frm2.Form2_KeyDown(null, new KeyEventArgs(Keys.F1));
            else if (P12.frm0.menuStrip1.Items[2].BackColor == ControlPaint.Light(SystemColors.MenuHighlight))
                P12.frm3.Form3_KeyDown(null, new KeyEventArgs(Keys.F1));
        }
    }
}
