/*
 * Drives Step 2 of the running program through Form2's own controls and handlers, and through
 * Form1's shared cell handler where Step 2 reuses it. Most tests first call ToStep2, which fills
 * Step 2 from a quarter-wave Step 1 at ρ = 1.2. Run puts each test on an STA thread, starts the
 * app and polls open forms on a 50 ms timer: message boxes are recorded and answered, print
 * previews closed and file dialogs accepted. The static fileToOpen and previewed fields carry data
 * between that timer and the test body. The last test calls a RemoveAdjacentDuplicates extension
 * by reflection, without starting the app.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using _1DPC4all;
using ILNumerics;
using Xunit;
using static AppStartTests;
using Chart = System.Windows.Forms.DataVisualization.Charting.Chart;

// Step 2 jobs, used through Form2's own controls and handlers on the started program.
public class Step2Tests
{
    static Form2 F2 => P12.frm2;
    static DataGridView Grid => P12.frm2.copyOfDataGridView2n;
    static T Ctl<T>(Form f, string name) where T : Control => (T)f.Controls.Find(name, true)[0];
    static string Cell(DataGridView g, int row, int col) => g.Rows[row].Cells[col].Value?.ToString();
    /// <summary>
    /// Reads token 0 (n) or token 2 (i×k) of the cell text split on spaces. For example, "2.5373 +
    /// i×0.0001" gives 0.0001 for token 2, and "1.4545 +- i×0" still gives 0. An empty cell makes
    /// Cell return null, so Split throws.
    /// </summary>
    static double N(DataGridView g, int row, int token = 0) => double.Parse(Cell(g, row, 0).Split(' ')[token].Replace("i×", ""), CultureInfo.InvariantCulture);
    /// <summary>
    /// The form reacts to Enter, not to a change of Text, so the key press is raised after the text
    /// is set.
    /// </summary>
    static void Enter(TextBox box, string text) { box.Text = text; Raise(box, "OnKeyPress", new KeyPressEventArgs('\r')); }
    static DataGridViewCellMouseEventArgs Mouse(int col, int row, MouseButtons b) => new DataGridViewCellMouseEventArgs(col, row, 1, 1, new MouseEventArgs(b, 1, 1, 1, 0));
    /// <summary>
    /// Gives the most recently opened form with exactly this title, or null when there is none.
    /// </summary>
    static Form Opened(string title) => Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Text == title);

    /// <summary>
    /// When null, the dialog keeps its own file name. Job8 sets this and resets it in its finally
    /// block.
    /// </summary>
    static string fileToOpen; // the file an open dialog picks
    /// <summary>
    /// Written by the timer when it closes a preview, then read by Job8 to render a page itself.
    /// </summary>
    static PrintDocument previewed; // the document of the last print preview

    // Runs a test on the started program. Message boxes are answered "Yes" and recorded
    // ("caption: text"), file dialogs accepted, print previews closed (Mono needs a printer for pages).
    static void Run(Action<List<string>> test)
    {
        AppStartTests.RunOnSta(() =>
        {
            var seen = new List<string>();
            // A Windows Forms timer ticks on the UI thread, so it also fires inside the message
            // loop of a modal dialog. That is how the dialogs opened by the test body get
            // answered.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // The list is copied first because answering or closing a form changes OpenForms
                // during the loop. The "Hints" box is left open, since Job11 closes it itself.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                    if (f.GetType().Name == "MessageBoxForm" && f.Text != "Hints")
                    {
                        seen.Add(f.Text + ": " + f.GetType().GetField("msgbox_text", Any).GetValue(f));
                        // Setting DialogResult closes the modal box, so every question asked by
                        // the program is answered Yes.
                        f.DialogResult = DialogResult.Yes;
                    }
                    else if (f is PrintPreviewDialog preview) { previewed = preview.Document; preview.Close(); }
                    else if (f.GetType().Name == "DialogForm" && f.GetType().GetField("owner", Any)?.GetValue(f) is FileDialog dialog)
                    {
                        // Typing fileToOpen into the dialog's name box before pressing its button
                        // makes the dialog return that file.
                        if (fileToOpen != null) ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Any).GetValue(dialog)).Text = fileToOpen;
                        ((Button)typeof(FileDialog).GetField("openSaveButton", Any).GetValue(dialog)).PerformClick();
                    }
            };
            timer.Start();
            // The finally block releases any modifier key a test left held and disposes every
            // form, so the next test starts clean.
            try { AppStartTests.StartApp(); test(seen); }
            finally { Hold(Keys.None); timer.Dispose(); foreach (Form f in Application.OpenForms.Cast<Form>().ToArray()) f.Dispose(); }
        });
    }

    // Step 1 at λ = 739 nm, ρ = 1.2 (TIR against air): quarter-wave d₁, d₂ and d₃, then "To Step 2".
    static void ToStep2()
    {
        var quarterWave = Ctl<CheckBox>(P12.frm1, "checkBox4lmbd4");
        P12.frm1.textBox4Rho.Text = "1.2";
        // Unchecking first makes the next check raise the recalculation even if the box was
        // already checked.
        quarterWave.Checked = false;
        quarterWave.Checked = true;
        Ctl<Button>(P12.frm1, "button2Next").PerformClick();
    }

    [Fact]
    public void Job1_StackFromStep1WithOuterMediaLossLabelAndRanges() => Run(boxes =>
    {
        ToStep2();
        // 14 rows are the n₀ row, 12 layers and the nₑ row. Column 2 holds a formula file, column
        // 4 the thickness ("∞" for n₀) and column 5 the label.
        Assert.Equal((14, "BK7.slmr", "∞", "n₀", 1.5121), (Grid.Rows.Count, Cell(Grid, 0, 2), Cell(Grid, 0, 4), Cell(Grid, 0, 5), N(Grid, 0))); // n₀, 12 layers, nₑ
        Assert.Equal(("air.slmr", "0", "nₑ"), (Cell(Grid, 13, 2), Cell(Grid, 13, 4), Cell(Grid, 13, 5)));
        // .nk materials go in column 1, while the outer media use column 2.
        Assert.Equal(("TiO2.nk", "82.64", "1", "SiO2.nk", "224.77"), (Cell(Grid, 1, 1), Cell(Grid, 1, 4), Cell(Grid, 1, 5), Cell(Grid, 2, 1), Cell(Grid, 2, 4)));
        Assert.Equal(P12.frm1.listBox4d3select.SelectedItem.ToString(), Cell(Grid, 12, 4)); // d₃ on top
        // Layer 5 carries the 0.0001 loss, while the n₀ row has zero imaginary part.
        Assert.Equal((0.0001, 0.0), (N(Grid, 5, 2), N(Grid, 0, 2))); // loss on the layers only
        Assert.EndsWith("(θ₀≣52.5⁰) = 1.2;  (TIR)", F2.labelRhoLambda.Text); // asin(1.2/1.5121)
        Assert.Equal(new[] { "517", "961", "0.9", "1.44" }, new[] { F2.textBox4LambdaMin.Text, F2.textBox4LambdaMax.Text, F2.textBox4RhoMin.Text, F2.textBox4RhoMax.Text });
    });

    [Fact]
    public void Job2_LayerCountAndRepeatXResizeTheStack() => Run(boxes =>
    {
        ToStep2();
        // Eight layers plus the two outer media rows give 10 rows, and the labels are renumbered
        // from 1 to 8.
        Enter(Ctl<TextBox>(F2, "textBox4NL"), "8");
        Assert.Equal((8, 10), (F2.NL, Grid.Rows.Count));
        Assert.Equal(new[] { "1", "2", "3", "4", "5", "6", "7", "8" }, Enumerable.Range(1, 8).Select(i => Cell(Grid, i, 5)));
        // Repeating twice doubles NL to 16. Rows 9 to 16 copy the thicknesses of rows 1 to 8, and
        // row 17 is nₑ.
        Enter(Ctl<TextBox>(F2, "textBoxX"), "2");
        Assert.Equal((16, 18), (F2.NL, Grid.Rows.Count));
        Assert.Equal(Enumerable.Range(1, 8).Select(i => Cell(Grid, i, 4)), Enumerable.Range(9, 8).Select(i => Cell(Grid, i, 4)));
        Assert.Equal(("16", "nₑ"), (Cell(Grid, 16, 5), Cell(Grid, 17, 5)));
    });

    [Fact]
    public void Job3_LossSwitchSetsImNAndKeepsLuminescenceMarks() => Run(boxes =>
    {
        ToStep2();
        Grid.Rows[3].Cells[0].Value = "1.4545 +- i×0.0001";
        // With loss off, layer 1's imaginary part becomes 0, but the "+-" mark of row 3 is written
        // back into its rebuilt text.
        F2.checkBox4loss.Checked = false;
        Assert.Equal((0.0, "1.4545 +- i×0"), (N(Grid, 1, 2), Cell(Grid, 3, 0))); // the mark survives the rebuilt cell
        // The new value is set before loss is switched on again, so 0.01 is what gets applied. The
        // box is disabled while loss is on.
        F2.textBox4Im_n.Text = "0.01";
        F2.checkBox4loss.Checked = true;
        Assert.Equal((0.01, "1.4545 +- i×0.01", false), (N(Grid, 1, 2), Cell(Grid, 3, 0), F2.textBox4Im_n.Enabled));
    });

    [Fact]
    public void Job4_MaterialPlotCloneDeleteAndLuminescenceMarkThroughFormOnesHandlers() => Run(boxes =>
    {
        ToStep2();
        // Choosing a new .nk file recomputes the row's index at 739 nm.
        Grid.Rows[1].Cells[1].Value = "SiO2.nk";
        Assert.Equal(1.4545, N(Grid, 1), 4);
        // Columns come first in DoubleClick: this is column 1 of row 1, the material cell. The
        // edit it starts is ended without changing the value.
        DoubleClick(Grid, 1, 1); // n, k over Step 2's λ range
        Grid.EndEdit();
        Assert.Equal(("SiO2.nk", 1.4545), (Cell(Grid, 1, 1), Math.Round(N(Grid, 1), 4)));
        var plot = (FormAuxImages)Opened("SiO2.nk");
        Assert.Equal((1, 1), (plot.splitContainer.Panel1.Controls.Count, plot.splitContainer.Panel2.Controls.Count));
        // A double-click on the label column of row 2 inserts a copy after it: NL goes from 12 to
        // 13, and row 3 gets 224.77 nm with label 3.
        DoubleClick(Grid, 5, 2); // clone layer 2
        Assert.Equal((13, "224.77", "3"), (F2.NL, Cell(Grid, 3, 4), Cell(Grid, 3, 5)));
        // With Shift the same double-click removes row 1, and the former layer 2 (224.77 nm) moves
        // up into row 1.
        Hold(Keys.Shift); DoubleClick(Grid, 5, 1); Hold(Keys.None); // delete layer 1
        Assert.Equal((12, "224.77"), (F2.NL, Cell(Grid, 1, 4)));
        Grid.Rows[2].Cells[0].Value = "1.4545 -- i×0.0001";
        // Step 2's grid goes through Form1's CellEndEdit handler, which colours the marked cell
        // and sets a tooltip.
        P12.frm1.dataGridViewAny_CellEndEdit(Grid, new DataGridViewCellEventArgs(0, 2));
        Assert.Equal((SystemColors.GradientActiveCaption, true), (Grid.Rows[2].Cells[0].Style.BackColor, Grid.Rows[2].Cells[0].ToolTipText.Contains("tangential")));
        Assert.Equal(3, boxes.Count); // Step 1's result and the two Yes/No questions
    });

    [Fact]
    public void Job5_RightClickMergesSelectedLayersByMaxwellGarnett() => Run(boxes =>
    {
        ToStep2();
        // The indexer is [column, row]: the thickness cells of rows 2 and 1 are selected.
        Grid.CurrentCell = Grid[4, 2]; // layers 2 and 1 picked by click and Ctrl+click
        Grid.Rows[1].Cells[4].Selected = true;
        Press(Grid, 4, 2, MouseButtons.Right); // Mono begins editing the current cell
        Grid.EndEdit(); // as the next click does
        // The shares match the thickness fractions: 224.77/307.41 ≈ 73.11 % SiO2 and 82.64/307.41
        // ≈ 26.88 % TiO2, rounded to 73/27 in the file name.
        string gnt = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "calcRI", "SiO2_73__TiO2_27.gnt");
        try
        {
            // The first three lines of the file are skipped. Fifteen characters hold the material
            // name and the share to two decimals.
            Assert.Equal(new[] { "SiO2.nk   73.11", "TiO2.nk   26.88" }, File.ReadAllLines(gnt).Skip(3).Select(l => l.Substring(0, 15)));
            // The merged layer replaces both, so NL drops from 12 to 11. Its thickness is the sum,
            // 82.64 + 224.77 = 307.41.
            Assert.Equal((11, "SiO2_73__TiO2_27.gnt", "307.41", "1"), (F2.NL, Cell(Grid, 1, 2), Cell(Grid, 1, 4), Cell(Grid, 1, 5)));
            Assert.InRange(N(Grid, 1), 1.6, 1.8); // between SiO2 1.4545 and TiO2 2.5373
            Assert.Equal(3, boxes.Count); // Step 1's result and the two questions, no Notepad error
        }
        finally { File.Delete(gnt); }
    });

    [Fact]
    public void Job6_AltClickOnThicknessShowsCutoffForThreeOrders() => Run(boxes =>
    {
        ToStep2();
        // Alt stays held for the clicks below and is released by Run's finally block.
        Hold(Keys.Alt);
        Raise(Grid, "OnCellMouseDown", Mouse(4, 5, MouseButtons.Left));
        string[] lines = Opened("cut-off thickness:").Controls[0].Text.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal((3, true), (lines.Length, lines[0].StartsWith("d_min = "))); // m = 0, 1, 2
        int windows = Application.OpenForms.Count;
        // No window is expected for row 0 or row 13, so the form count must stay the same.
        Raise(Grid, "OnCellMouseDown", Mouse(4, 0, MouseButtons.Left)); // n₀ and nₑ have no neighbour on one side
        Raise(Grid, "OnCellMouseDown", Mouse(4, 13, MouseButtons.Left));
        Assert.Equal(windows, Application.OpenForms.Count);
    });

    [Fact]
    public void Job7_ActiveFilmBetweenTwoMetalNanolayers() => Run(boxes =>
    {
        // As in Step 1, this switch sets ρ and adds the n₃ and metal rows before Step 2 is filled.
        Click(Ctl<CheckBox>(P12.frm1, "checkBox4LRSPP")); // ρ for the LRSPP, n₃ and metal rows
        ToStep2();
        Click(F2.checkBox4Film);
        // With the film on, row 13 holds the SuperYellow film and row 14 a 15 nm Al layer.
        Assert.Equal((14, "SuperYellow.slmr", "Al.nk", "15"), (F2.NL, Cell(Grid, 13, 2), Cell(Grid, 14, 1), Cell(Grid, 14, 4)));
        double film = double.Parse(Cell(Grid, 13, 4), CultureInfo.InvariantCulture); // M = 1
        Click(F2.checkBox4Film);
        Assert.Equal((12, "Au.nk", "nₑ"), (F2.NL, Cell(Grid, 12, 1), Cell(Grid, 13, 5)));
        // Index 2 picks a higher order for the film before it is added again.
        Ctl<ComboBox>(F2, "comboBox4Mp").SelectedIndex = 2;
        Click(F2.checkBox4Film);
        // the next order is half a wavelength of the film's normal wave thicker: λ/(2·sqrt(n² − ρ²))
        double n = N(Grid, 13), rho = double.Parse(P12.frm1.textBox4Rho.Text, CultureInfo.InvariantCulture);
        // Precision 0 compares both sides rounded to whole nanometres.
        Assert.Equal(739 / (2 * Math.Sqrt(n * n - rho * rho)), double.Parse(Cell(Grid, 13, 4), CultureInfo.InvariantCulture) - film, 0);
    });

    [Fact]
    public void Job8_ExportDatSaveLoadBinAndPrint() => Run(boxes =>
    {
        ToStep2();
        // The directory is created so that GetFiles cannot fail, and the earlier files are kept so
        // only new files are picked below.
        Directory.CreateDirectory(F2.pathName4Dir);
        var before = Directory.GetFiles(F2.pathName4Dir);
        Ctl<Button>(F2, "button4Notepad").PerformClick();
        string dat = Directory.GetFiles(F2.pathName4Dir, "*.dat").Except(before).Single();
        Grid.ClearSelection();
        // The right-click below merges the selected thickness cells of layers 1 and 2, as in Job5.
        Grid.Rows[1].Cells[4].Selected = Grid.Rows[2].Cells[4].Selected = true;
        Raise(Grid, "OnCellMouseDown", Mouse(4, 2, MouseButtons.Right)); // layer 1 becomes a Maxwell-Garnett (.gnt) layer
        string gnt = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "calcRI", "SiO2_73__TiO2_27.gnt");
        Ctl<Button>(F2, "button4SaveDGV").PerformClick();
        // The .bin is saved after the merge, so its name counts 11 layers.
        string bin = Directory.GetFiles(F2.pathName4Dir, "11Layers_*.bin").Except(before).Single();
        try
        {
            string[] lines = File.ReadAllLines(dat);
            // The .dat was written before the merge, so it has 5 header lines plus 12 layers.
            Assert.Equal((17, "lambda = 739 nm;    rho = 1.2; ", "  2.5373 + i*0.0001\t\t  82.64  \t\t1 "), (lines.Length, lines[1], lines[5])); // 5 + 12 layers
            // Each row becomes all its cell values joined by "|", so a restored table can be
            // compared as a whole.
            Func<string[]> table = () => Grid.Rows.Cast<DataGridViewRow>().Select(r => string.Join("|", r.Cells.Cast<DataGridViewCell>().Select(c => c.Value))).ToArray();
            string[] saved = table();
            // Shrinking to 5 layers first shows that loading restores the count. Counting the
            // boxes shows that loading asks nothing.
            Enter(Ctl<TextBox>(F2, "textBox4NL"), "5");
            int shown = boxes.Count;
            fileToOpen = bin;
            Ctl<Button>(F2, "button4LoadDGV").PerformClick();
            Assert.Equal((11, "11"), (F2.NL, Ctl<TextBox>(F2, "textBox4NL").Text));
            Assert.Equal("SiO2_73__TiO2_27.gnt", Cell(Grid, 1, 2));
            Assert.Equal(saved, table()); // with the .gnt layer's n + i×k
            Assert.Equal(shown, boxes.Count);
        }
        finally { fileToOpen = null; File.Delete(dat); File.Delete(bin); File.Delete(gnt); }
        // Each pass prints once. The timer stores the preview's document, and its page is then
        // drawn into a white bitmap.
        foreach (var keys in new[] { Keys.None, Keys.Control }) // the drawn table; with Ctrl the grid's snapshot
        {
            Hold(keys);
            Ctl<Button>(F2, "button4Print").PerformClick();
            var page = new Bitmap(1200, 900);
            using (var g = Graphics.FromImage(page)) { g.Clear(Color.White); Raise(previewed, "OnPrintPage", new PrintPageEventArgs(g, Rectangle.Empty, Rectangle.Empty, null)); }
            // the table's first frame at (40, 20); only the snapshot starts at the 10 px margin
            Assert.Equal((true, keys == Keys.Control), (page.GetPixel(40, 20).ToArgb() != Color.White.ToArgb(), page.GetPixel(12, 12).ToArgb() != Color.White.ToArgb()));
        }
    });

    [Fact]
    public void Job9_ToStep3ComputesRhoAndLambdaScansAndTheMap() => Run(boxes =>
    {
        ToStep2();
        // The default scan is over ρ, with T on the Y axis of the lower chart.
        F2.button2Step3.PerformClick();
        Assert.Equal(("R(ρ) and T(ρ)", "T"), (P12.frm3.Text, ((Chart)P12.frm3.splitContainer.Panel2.Controls[0]).ChartAreas[0].AxisY.Title));
        F2.radioButton2Lambda.Checked = true;
        F2.button2Step3.PerformClick();
        Assert.Equal(("R(λ) and T(λ)", "λ, nm"), (P12.frm3.Text, ((Chart)P12.frm3.splitContainer.Panel2.Controls[0]).ChartAreas[0].AxisX.Title));
        Grid.Rows[2].Cells[0].Value = "1.5"; // a bare index typed by hand
        Grid.Rows[3].Cells[0].Value = "1.4545 +- i×0.0001"; // emits both polarizations
        F2.radioButton4Disp.Checked = true;
        Hold(Keys.Alt); // luminescence from the marked layers
        F2.button2Step3.PerformClick();
        Hold(Keys.None);
        // Only row 3 carries a mark, so the typed bare "1.5" of row 2 adds no entry.
        Assert.Equal(new Dictionary<int, string> { [3] = "both" }, F2.DicLumIndxPS);
        Assert.Equal((true, false), (P12.frm3.Controls.ContainsKey("chart4DispImg"), P12.frm3.splitContainer.Visible)); // log10 T(ρ,λ)
        P12.frm1.radio4p_pol.Checked = true;
        Grid.Rows[3].Cells[0].Value = "1.4545 ++ i×0.0001"; // a normal (TM) emitter, seen in p-polarization
        Hold(Keys.Alt);
        F2.button2Step3.PerformClick();
        Hold(Keys.None);
        // Item3 of the Tag holds log10 T. At least one finite value shows the TM emitter gives
        // light in p-polarization.
        Assert.Contains(((ValueTuple<double[], double[], double[,], int[,]>)P12.frm3.Tag).Item3.Cast<double>(), log10T => !double.IsInfinity(log10T));
        // ρ_max 0.5 is below ρ_min 0.9, so Step 3 refuses with a second box after Step 1's result
        // box.
        F2.textBox4RhoMax.Text = "0.5";
        F2.button2Step3.PerformClick();
        Assert.Equal((2, "wrong data range: Insert ρ_max > ρ_min"), (boxes.Count, boxes.Last())); // after Step 1's result box
    });

    [Fact]
    public void Job10_WaveguideSlicesEffectiveIndicesModeMapAndMoreSlices() => Run(boxes =>
    {
        ToStep2();
        Click(F2.checkBox2D);
        Assert.Equal(3, F2.listDGVfor2D.Count); // slices, each a reversed copy of the stack
        DataGridView middle = F2.listDGVfor2D[1];
        // A slice runs in reverse: row 0 is nₑ, row 13 is n₀, and layer 12 comes first.
        Assert.Equal(("nₑ", "n₀", "12"), (Cell(middle, 0, 5), Cell(middle, 13, 5), Cell(middle, 1, 5)));
        Assert.Equal(new[] { "[1] ", "[2] ", "[3] ", "" }.Select(p => p + "RI of the layer"), F2.listDGVfor2D.Append(Grid).Select(g => g.Columns[0].HeaderText));
        middle.Rows[1].Cells[4].Value = "110"; // a thicker top layer makes the middle slice the core
        Ctl<Button>(F2, "button2DCalc").PerformClick();
        var modes = Ctl<FlowLayoutPanel>(F2, "flowLayoutPanel4nEff").Controls.OfType<RadioButton>().ToArray();
        // Each mode button's Tag is a tuple whose first item is the mode's real effective index.
        double[] nEff = modes.Select(m => (((double nReal, double, double, int))m.Tag).nReal).ToArray();
        complex[] slices = F2.n_eff.GetArrayForRead(); // the lateral stack: outer, outer, core, outer, outer
        Assert.All(nEff, n => Assert.InRange(n, slices[0].real, slices[2].real)); // guided between cladding and core
        // The button text shows the index with up to six decimals.
        Assert.StartsWith("N_eff = " + nEff.Last().ToString("0.######", CultureInfo.InvariantCulture), modes.Last().Text);
        Ctl<Button>(F2, "button4E2xу").PerformClick();
        var plots = (FormAuxImages)Opened("Field intensity distributions in the transverse (x-y) plane");
        Assert.Equal((1, 1), (plots.splitContainer.Panel1.Controls.Count, plots.splitContainer.Panel2.Controls.Count)); // I(x), I(y)
        Assert.Equal((true, true), (P12.frm3.Controls.ContainsKey("chart4DispImg"), P12.frm0.Text.StartsWith("1D PC design: [Step 3]"))); // I(y,x) in Step 3
        // With four slices, both the radio buttons and the column headers of the width table run
        // from Slice1 to Slice4.
        Enter(Ctl<TextBox>(F2, "textBox4SlicesN"), "4");
        var widths = Ctl<DataGridView>(F2, "SliceDiffDGV4width"); // a new column is numbered like its radio button
        Assert.Equal(new[] { "Slice1", "Slice2", "Slice3", "Slice4" }, widths.Controls.OfType<RadioButton>().Select(r => r.Text));
        Assert.Equal(new[] { "Slice1", "Slice2", "Slice3", "Slice4" }, widths.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText));
        ToStep2(); // Step 2 filled again: the slices keep their loss
        // Row 2 of the first slice keeps the same 0.0001 loss as the main grid.
        Assert.Equal((0.0001, 0.0001), (N(F2.listDGVfor2D[0], 2, 2), N(Grid, 2, 2)));
    });

    [Fact]
    public void Job11_F1ShowsTheHints() => Run(boxes =>
    {
        ToStep2();
        // Raised on the form itself, the KeyDown does not depend on which control has focus.
        Raise(F2, "OnKeyDown", new KeyEventArgs(Keys.F1)); // the form's KeyDown (KeyPreview brings it from any control)
        Form hints = null;
        // Polls for up to 100 × 50 ms, because the box appears on another thread.
        for (int i = 0; i < 100 && (hints = Opened("Hints")) == null; i++) System.Threading.Thread.Sleep(50);
        Assert.NotNull(hints);
        hints.Invoke(new Action(() => hints.DialogResult = DialogResult.OK)); // it runs on its own thread
    });

    [Fact]
    public void RemoveAdjacentDuplicates_KeepsOneOfEachRunAndMasksTheWholeArray()
    {
        // Picks the overload whose first parameter is ILArray<double>.
        MethodInfo remove = typeof(Form2).Assembly.GetType("_1DPC4all.Extensions4FENVOVEL").GetMethods()
            .Single(m => m.Name == "RemoveAdjacentDuplicates" && m.GetParameters()[0].ParameterType == typeof(ILArray<double>));
        // The transposed array holds the sample 1, 1, 2, 3, 3.
        ILArray<double> row = ((ILArray<double>)new[] { 1.0, 1, 2, 3, 3 }).T;
        // A scalar true goes in, and the method writes into the same mask object.
        ILLogical mask = (ILLogical)true;
        ILArray<double> kept = (ILRetArray<double>)remove.Invoke(null, new object[] { row, mask });
        // Each run of equal neighbours keeps one value: 1, 1, 2, 3, 3 becomes 1, 2, 3.
        Assert.Equal(new[] { 1.0, 2, 3 }, kept.GetArrayForRead());
        // The mask ends with one entry per input element, not per kept value.
        Assert.Equal(5, mask.Length); // the mask picks from parallel arrays (Form2.ModeButtons)
    }
}
