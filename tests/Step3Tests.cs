using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using _1DPC4all;
using ILNumerics;
using Xunit;
using static AppStartTests;

// Step 3 jobs, used through Form3's charts, buttons and handlers on the started program.
public class Step3Tests
{
    static Form3 F3 => P12.frm3;
    static Form2 F2 => P12.frm2;
    static SplitContainer Split(Form f) => (SplitContainer)f.Controls["splitContainer"];
    static Chart Top(Form f) => (Chart)Split(f).Panel1.Controls["chart4images1D"];
    static Chart Bottom(Form f) => (Chart)Split(f).Panel2.Controls["chart4images1D"];
    static double[] Xs(Chart c) => c.Series[0].Points.Select(p => p.XValue).ToArray();
    static double[] Ys(Chart c) => c.Series[0].Points.Select(p => p.YValues[0]).ToArray();
    static ILArray<complex> Indices(Chart c) => ((ValueTuple<ILArray<complex>, ILArray<complex>, ILArray<double>, ILArray<complex>, ILArray<complex>, bool>)c.Tag).Item5;
    static int AtLambda0() => Array.FindLastIndex(Xs(Top(F3)), l => l <= 739);
    static double N(int row) => double.Parse(F2.copyOfDataGridView2n.Rows[row].Cells[0].Value.ToString().Split(' ')[0], CultureInfo.InvariantCulture);
    static string Shown(Chart c) => c.Annotations.OfType<TextAnnotation>().Single().Text;
    static double Number(string text, string name) => double.Parse(text.Split('\n').Single(l => l.StartsWith(name + " = ")).Split(' ')[2], CultureInfo.InvariantCulture);
    static void Mouse(Chart c, string onEvent, Point p, MouseButtons b = MouseButtons.Left) => Raise(c, onEvent, new MouseEventArgs(b, 1, p.X, p.Y, 0));
    static Form Opened(string title) => Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Text.StartsWith(title));
    // The pixel of a value pair, from the chart's own pixel-to-value mapping.
    static Point PixelOf(Chart c, double x, double y) => new Point(Pixel(c.ChartAreas[0].AxisX, x), Pixel(c.ChartAreas[0].AxisY, y));
    static int Pixel(Axis a, double v) => (int)Math.Round(100 * (v - a.PixelPositionToValue(0)) / (a.PixelPositionToValue(100) - a.PixelPositionToValue(0)));
    static Point PixelOf(Chart c, int i) => PixelOf(c, c.Series[0].Points[i].XValue, c.Series[0].Points[i].YValues[0]);
    static string savedAs; // the name a save dialog gets

    // Runs a test on the started program. A save dialog gets the name savedAs; other modal boxes and dialogs
    // (the number of layers) are accepted and their captions recorded.
    static void Run(Action<List<string>> test)
    {
        AppStartTests.RunOnSta(() =>
        {
            var seen = new List<string>();
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Text != "Hints").ToArray())
                    if (f.GetType().GetField("owner", Any)?.GetValue(f) is FileDialog dialog)
                    {
                        ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Any).GetValue(dialog)).Text = savedAs;
                        ((Button)typeof(FileDialog).GetField("openSaveButton", Any).GetValue(dialog)).PerformClick();
                    }
                    else { seen.Add(f.Text); f.DialogResult = DialogResult.OK; }
            };
            timer.Start();
            try { AppStartTests.StartApp(); test(seen); }
            finally { Hold(Keys.None); timer.Dispose(); foreach (Form f in Application.OpenForms.Cast<Form>().ToArray()) f.Dispose(); }
        });
    }

    // Step 1 at λ = 739 nm, ρ = 1.2 (TIR against air): quarter-wave d₁, d₂ and d₃, then "To Step 2".
    static void ToStep2()
    {
        P12.frm1.textBox4Rho.Text = "1.2";
        ((CheckBox)P12.frm1.Controls.Find("checkBox4lmbd4", true)[0]).Checked = true;
        ((Button)P12.frm1.Controls.Find("button2Next", true)[0]).PerformClick();
    }

    static void ToStep3() { F2.button2Step3.PerformClick(); Application.DoEvents(); } // shown, so the charts have their size

    // T is |E|² at the exit, so below nₑ the power R + T·nₑcosθₑ/(n₀cosθ₀) of a lossless stack is 1;
    // above nₑ all is reflected.
    [Fact]
    public void Job1_ScansConserveEnergyAndTakeEachLayersIndexFromItsSource()
    {
        Run(boxes =>
        {
            ToStep2();
            F2.checkBox4loss.Checked = false;
            F2.textBox4RhoMin.Text = "0";
            ToStep3();
            Assert.Equal(("R(ρ) and T(ρ)", "R", "T"), (F3.Text, Top(F3).ChartAreas[0].AxisY.Title, Bottom(F3).ChartAreas[0].AxisY.Title));
            double[] rho = Xs(Top(F3)), r = Ys(Top(F3)), t = Ys(Bottom(F3));
            double n0 = N(0), ne = N(F2.NL + 1);
            for (int i = 0; rho[i] < ne; i += 50)
                Assert.Equal(1, r[i] + t[i] * Math.Sqrt(ne * ne - rho[i] * rho[i]) / Math.Sqrt(n0 * n0 - rho[i] * rho[i]), 3);
            F2.radioButton2Lambda.Checked = true;
            ToStep3();
            Assert.Equal(("R(λ) and T(λ)", "λ, nm"), (F3.Text, Top(F3).ChartAreas[0].AxisX.Title));
            Assert.All(Ys(Top(F3)), x => Assert.Equal(1, x, 9)); // ρ = 1.2 > nₑ
            var grid = F2.copyOfDataGridView2n;
            grid.Rows[2].Cells[3].Value = true; grid.Rows[2].Cells[2].Value = "Au.drd";
            grid.Rows[3].Cells[3].Value = true; grid.Rows[3].Cells[2].Value = "TiO2_70__air_30.gnt";
            ToStep3();
            // n(λ) of each layer (BK7 and air formulas, Drude, Maxwell-Garnett, .nk tables) meets Step 2's value at λ₀
            for (int i = 0; i < F2.NL + 2; i++) Assert.Equal(N(i), Indices(Top(F3))[i, AtLambda0()].GetArrayForRead()[0].real, 3);
            F2.radioButton2Rho.Checked = true;
            Click(F2.checkBox2D); // a slice: the mode search plots T(ρ) and the peaks it found
            ToStep3();
            Assert.NotNull(Opened("peakIndices.Count="));
        });
    }

    // A typed index (Step 2) shifts its layer's n(λ) to pass through the typed value at the grid point at or
    // below λ₀ = 739 nm (it was the mirrored point, 861 nm on 400–1200; at the grid's start the index was −1).
    [Theory]
    [InlineData("400")]
    [InlineData("739")]
    public void TypedIndexIsMetAtLambda0(string lambdaMin)
    {
        Run(boxes =>
        {
            ToStep2();
            F2.copyOfDataGridView2n.Rows[1].Cells[0].Value = "2.6 + i×0.0001";
            P12.frm1.dataGridViewAny_CellEndEdit(F2.copyOfDataGridView2n, new DataGridViewCellEventArgs(0, 1));
            (F2.textBox4LambdaMin.Text, F2.textBox4LambdaMax.Text) = (lambdaMin, "1200");
            F2.radioButton2Lambda.Checked = true;
            ToStep3();
            Assert.Equal(2.6, Indices(Top(F3))[1, AtLambda0()].GetArrayForRead()[0].real, 9);
        });
    }

    [Fact]
    public void Job2_CtrlClickRightClickShiftClickAndAltClickOnACurve()
    {
        Run(boxes =>
        {
            ToStep2();
            ToStep3();
            Chart t = Bottom(F3);
            Point p = PixelOf(t, Array.IndexOf(Ys(t), Ys(t).Max())); // the surface mode's peak
            Mouse(t, "OnMouseMove", p, MouseButtons.None); // the tooltip takes the point under the mouse
            Hold(Keys.Control);
            Mouse(t, "OnMouseClick", p);
            DataPoint point = t.Series[0].Points[F3.lastTipedPointIndex];
            Assert.InRange(F3.lastTipedPointIndex, 5550, 5560);
            Assert.Equal($"T = {point.YValues[0].ToString("0.##", CultureInfo.InvariantCulture)}\nρ = {point.XValue.ToString("0.######", CultureInfo.InvariantCulture)}", Shown(t));
            Hold(Keys.None);
            Mouse(t, "OnMouseClick", p, MouseButtons.Right);
            Assert.Empty(t.Annotations);
            Chart r = Top(F3);
            Hold(Keys.Shift);
            Mouse(r, "OnMouseClick", p);
            Assert.Same(Opened("Copy of R(ρ)"), r.FindForm());
            Hold(Keys.Alt);
            foreach (bool pPol in new[] { false, true })
            {
                P12.frm1.radio4p_pol.Checked = pPol;
                ToStep3();
                Mouse(Bottom(F3), "OnMouseMove", p = PixelOf(Bottom(F3), 5555), MouseButtons.None);
                Mouse(Bottom(F3), "OnMouseClick", p); // asks for the number of layers: all 12
            }
            Assert.Equal(2, boxes.Count(b => b.StartsWith("To plot field spatial distribution")));
            var windows = Application.OpenForms.OfType<FormAuxImages>().ToArray();
            Assert.Equal(5, windows.Length); // s: Hₜₐₙ and |E|², E components; p: also the Poynting vector
            foreach (Chart c in windows.SelectMany(w => new[] { Top(w), Bottom(w) }))
            {
                Assert.Equal(12, c.Annotations.OfType<VerticalLineAnnotation>().Count()); // the layer edges
                if (new[] { "|Eₙₒᵣₘ", "|Eₜₒₜₐₗ", "Sₜₐₙ" }.Any(c.ChartAreas[0].AxisY.Title.StartsWith)) continue;
                // Eₜₐₙ, Hₜₐₙ and Sₙₒᵣₘ are continuous: the two samples at a layer edge agree
                double[] x = Xs(c), v = Ys(c);
                for (int i = 1; i < x.Length; i++) if (x[i] == x[i - 1]) Assert.Equal(v[i - 1], v[i], 6);
            }
        });
    }

    // The T(ρ) peak of the surface mode at ρ = 1.19996 is 2.52·10⁻⁴ wide at half maximum (from a 1.199–1.201 scan).
    [Fact]
    public void Job3_CtrlDragOverThePeakShowsItsWidthAndLength()
    {
        Run(boxes =>
        {
            ToStep2();
            ToStep3();
            Chart t = Bottom(F3);
            Hold(Keys.Control);
            Mouse(t, "OnMouseDown", PixelOf(t, 1.197, 100));
            Mouse(t, "OnMouseMove", PixelOf(t, 1.203, 100));
            Mouse(t, "OnMouseUp", PixelOf(t, 1.203, 100));
            string shown = Shown(t);
            Assert.Equal(1.2, Number(shown, "ρ"), 3);
            Assert.InRange(Number(shown, "Δρ"), 2.3e-4, 2.9e-4);
            Assert.Equal(739 / (2 * Math.PI * Number(shown, "Δρ")) / 1000, Number(shown, "Lₛₘ"), 0); // μm, from the rounded Δρ
        });
    }

    // Ctrl+click in a cell of the log10 T(ρ,λ) map shows the cell's value.
    [Fact]
    public void Job4_CtrlClickOnTheMapShowsTheCellsValue()
    {
        Run(boxes =>
        {
            ToStep2();
            F2.radioButton4Disp.Checked = true;
            ToStep3();
            var map = (Chart)F3.Controls["chart4DispImg"];
            var (rho, lambda, z, _) = ((double[], double[], double[,], int[,]))F3.Tag;
            int i = 150, j = 60;
            Hold(Keys.Control);
            Mouse(map, "OnMouseClick", PixelOf(map, (rho[i] + rho[i + 1]) / 2, (lambda[j] + lambda[j + 1]) / 2));
            Assert.StartsWith($"log(T)(at z=0) = {z[i, j].ToString("G4", CultureInfo.InvariantCulture)} for", Shown(map));
        });
    }

    // Names and sizes of the arrays in a MAT-file (level 5, uncompressed, as ILMatFile writes it).
    static Dictionary<string, string> MatArrays(string file)
    {
        var arrays = new Dictionary<string, string>();
        using (var r = new BinaryReader(File.OpenRead(file)))
            for (r.BaseStream.Position = 128; r.BaseStream.Position < r.BaseStream.Length;)
            {
                Assert.Equal(14, r.ReadInt32()); // miMATRIX
                long end = r.ReadInt32() + r.BaseStream.Position;
                r.ReadBytes(20); // array flags, dimensions tag
                int[] dims = Enumerable.Range(0, r.ReadInt32() / 4).Select(k => r.ReadInt32()).ToArray();
                r.ReadBytes(dims.Length % 2 * 4 + 4); // padding, name tag
                arrays[Encoding.UTF8.GetString(r.ReadBytes(r.ReadInt32()))] = string.Join("x", dims);
                r.BaseStream.Position = end;
            }
        return arrays;
    }

    // PNG, .mat, zipped .xml and MATLAB commands of Step 3's charts, its map and a field window, in savedResults/<date>.
    [Fact]
    public void Job5_SavesChartsMapAndDataFromStep3AndAFieldWindow()
    {
        Run(boxes =>
        {
            ToStep2();
            ToStep3();
            string dir = Path.GetFullPath(F2.pathName4Dir), tag = Guid.NewGuid().ToString("N"); // other runs may save there too
            bool existed = Directory.Exists(dir);
            string[] before = existed ? Directory.GetFiles(dir) : new string[0], mats;
            string[] Added(string pattern) => Directory.GetFiles(dir, pattern).Except(before).Select(Path.GetFileName).OrderBy(f => f).ToArray();
            // The images are removed once checked: Mono's file dialog deadlocks if it closes while drawing their thumbnails.
            void SavedPng(Form form, string name, params string[] files)
            {
                savedAs = tag + name + ".png";
                form.Controls.OfType<Button>().Single(b => b.Text.Contains("png")).PerformClick();
                Assert.Equal(files.Select(f => tag + f), Added(tag + "*"));
                foreach (string f in files) File.Delete(Path.Combine(dir, tag + f));
            }
            try
            {
                SavedPng(F3, "", ".png", "_T2.png");
                F3.buttonSaveMat2.PerformClick();
                Assert.Equal(new[] { "R_rho", "T_rho" }, (mats = Added("?_rho_*.mat")).Select(m => m.Substring(0, m.IndexOf("_739nm_"))));
                string t = Path.Combine(dir, Path.GetFileNameWithoutExtension(mats[1]));
                Assert.Equal(new Dictionary<string, string> { ["T"] = "1x10000", ["rho"] = "1x10000" }, MatArrays(t + ".mat"));
                Assert.Equal(new[] { $"load(\"{F2.pathName4Dir}\\{mats[1]}\");", "figure; plot(rho, T)" }, File.ReadAllLines(t + "_commandsForMatLab.txt"));
                using (var zip = new ZipArchive(File.OpenRead(t + ".zip"))) // the table as .xml, only zipped
                {
                    var rows = System.Xml.Linq.XDocument.Load(zip.Entries.Single(e => e.Name == Path.GetFileName(t) + ".xml").Open()).Root.Elements().ToArray();
                    Assert.Equal((10000, "rho", "T"), (rows.Length, rows[0].Elements().First().Name.LocalName, rows[0].Elements().Last().Name.LocalName));
                }
                Assert.Empty(Added("*.xml"));
                Hold(Keys.Alt);
                Mouse(Bottom(F3), "OnMouseClick", PixelOf(Bottom(F3), 5555)); // the field windows
                Hold(Keys.None);
                F2.radioButton4Disp.Checked = true;
                ToStep3(); // Step 3 now shows the map
                SavedPng(F3, "map", "map.png");
                F3.buttonSaveMat2.PerformClick();
                string map = Path.Combine(dir, Added("T_rho_lambda_*.mat").Single());
                Assert.Equal(new Dictionary<string, string> { ["rho"] = "1x200", ["lambda"] = "1x200", ["T"] = "200x200" }, MatArrays(map));
                Assert.Contains("contourf(rho, lambda, logT.', cm)", File.ReadAllText(Path.ChangeExtension(map, null) + "_commandsForMatLab.txt"));
                var fields = (FormAuxImages)Opened("Spatial distribution of the optical E-field components");
                SavedPng(fields, "fields", "fields.png", "fields_T2.png"); // its own charts, not Step 3's map
                fields.Controls.OfType<Button>().Single(b => b.Text.Contains("mat")).PerformClick();
                Assert.Equal(new[] { "E_norm_x_nm", "E_tan_x_nm" }, Added("E_*.mat").Select(m => m.Substring(0, m.IndexOf("_739nm_"))));
                Assert.Equal("saved as\n.mat & .xml", fields.Controls["label1"].Text);
            }
            finally
            {
                foreach (string f in Added("*").Where(f => new[] { tag, "R_rho_", "T_rho_", "E_" }.Any(f.StartsWith))) File.Delete(Path.Combine(dir, f));
                if (!existed && !Directory.EnumerateFileSystemEntries(dir).Any()) Directory.Delete(dir);
            }
        });
    }

    // The title shows the version (Form3_Load). The menu's Step 3 fits Step 3 into the main window; the F1-help box
    // then shows Step 3's hints.
    [Fact]
    public void Job6_TitleVersionMenuStep3AndF1Help()
    {
        Run(boxes =>
        {
            Assert.Equal($"www.photonic-solver.example (version {typeof(Form3).Assembly.GetName().Version})", F3.Text);
            P12.frm0.step3ToolStripMenuItem_Click(null, null);
            Application.DoEvents();
            Size room = P12.frm0.Controls.OfType<MdiClient>().Single().ClientSize; // it had the screen's size: the save buttons lay outside
            Assert.True(F3.ClientSize.Width <= room.Width && F3.ClientSize.Height <= room.Height, $"{F3.ClientSize} in {room}");
            Click(((ToolStripTextBox)((MenuStrip)P12.frm0.Controls["menuStrip1"]).Items["toolStripTextBox1"]).TextBox);
            Form hints = null;
            for (int i = 0; i < 100 && hints == null; i++) { Thread.Sleep(50); hints = Opened("Hints"); }
            Assert.NotNull(hints);
            Assert.StartsWith("[Shift+leftMouseClick] inside Plot", (string)hints.GetType().GetField("msgbox_text", Any).GetValue(hints));
            hints.Invoke(new Action(() => hints.DialogResult = DialogResult.OK)); // it runs on its own thread
        });
    }
}
