using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using _1DPC4all;
using Xunit;

// Step 1 jobs, used through Form1's own controls and handlers on the started program.
public class Step1Tests
{
    static Form1 F1 => P12.frm1;
    static DataGridView Layers => P12.frm1.dataGridView2n;
    static T Ctl<T>(string name) where T : Control => (T)P12.frm1.Controls.Find(name, true)[0];
    static CheckBox QuarterWave => Ctl<CheckBox>("checkBox4lmbd4");

    // Token 0 (n) or 2 (i×k) of a "n + i×k" cell.
    static double N(DataGridView g, int row, int token = 0) =>
        double.Parse(g.Rows[row].Cells[0].Value.ToString().Split(' ')[token].Replace("i×", ""), CultureInfo.InvariantCulture);

    static string[] D3List => F1.listBox4d3select.Items.Cast<string>().ToArray();
    // A key typed into a control, as from the keyboard (KeyPress).
    static void Type(Control c, char key) =>
        typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { new KeyPressEventArgs(key) });

    static void Enter(TextBox box, string text) { box.Text = text; Type(box, '\r'); }
    static void Recompute() { QuarterWave.Checked = false; QuarterWave.Checked = true; }

    // Runs a test on the started program. Every message box (also one of another thread) is answered with
    // `answer`, and "caption: text" of each is recorded.
    static void Run(Action<List<string>> test, DialogResult answer = DialogResult.OK)
    {
        AppStartTests.RunOnSta(() =>
        {
            var seen = new List<string>();
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
                {
                    seen.Add(box.Text + ": " + box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                    box.DialogResult = answer;
                }
            };
            timer.Start();
            try { AppStartTests.StartApp(); test(seen); }
            finally { timer.Dispose(); foreach (Form f in Application.OpenForms.Cast<Form>().ToArray()) f.Dispose(); }
        });
    }

    [Fact]
    public void Job1_MaterialRowsComputeIndexFromEachSourceOrByHand()
    {
        Run(boxes =>
        {
            Layers.Rows[0].Cells[1].Value = "Acrylic.nk"; // λ = 739 nm
            Assert.Equal(1.4856, N(Layers, 0), 3);
            Layers.Rows[0].Cells[3].Value = true; // "use a dispersion formula"
            Layers.Rows[0].Cells[2].Value = "BK7.slmr";
            Assert.Equal(1.5121, N(Layers, 0), 4);
            Layers.Rows[0].Cells[2].Value = "Au.drd"; // ε → sqrt(ε) = n + i×k
            Assert.Equal((0.1955, 4.2678), (N(Layers, 0), N(Layers, 0, 2)));
            Layers.Rows[0].Cells[2].Value = "TiO2_70__air_30.gnt"; // 70 % TiO2 (2.54) with 30 % air
            Assert.InRange(N(Layers, 0), 1.8, 2.3);
            Layers.Rows[0].Cells[0].Value = "1.7 + i×0.01";
            F1.dataGridViewAny_CellEndEdit(Layers, new DataGridViewCellEventArgs(0, 0));
            Assert.Equal("editedByUser", Layers.Rows[0].Cells[0].Tag);
            Assert.True(P12.frm3.IsCellValueWasChangedByUser);
            // An emptied cell is no user value (it threw NullReferenceException).
            Layers.Rows[1].Cells[0].Value = null;
            F1.dataGridViewAny_CellEndEdit(Layers, new DataGridViewCellEventArgs(0, 1));
            Assert.Null(Layers.Rows[1].Cells[0].Tag);
            Assert.Empty(boxes);
        });
    }

    [Fact]
    public void Job2_LambdaEnterRecomputesRowsOfStep1Step2AndSlices()
    {
        Run(boxes =>
        {
            QuarterWave.Checked = true; Ctl<Button>("button2Next").PerformClick();
            P12.frm2.checkBox2D.Checked = true; // Step 2's slice tables (reversed stacks)
            var step2 = P12.frm2.copyOfDataGridView2n;
            Enter(F1.textBox4Lambda, "650");
            // SiO2, TiO2 at 650 nm in Step 1, Step 2 and a slice table
            Assert.Equal((1.4565, 2.5742, 1.4565, 2.5742), (N(Layers, 0), N(Layers, 1), N(step2, 1), N(P12.frm2.listDGVfor2D[0], 1)));
            Assert.Equal(F1.str2dbl(P12.frm2.textBox4Im_n.Text), N(step2, 1, 2)); // Step 2's loss is back on
            Enter(F1.textBox4Lambda, "0.5");
            Assert.Equal("739.0", F1.textBox4Lambda.Text);
            Assert.StartsWith("wrong λ range", boxes.Last());
        });
    }

    [Fact]
    public void Job3_RhoAboveNeSwitchesToSurfaceModeLayoutAndBack()
    {
        Run(boxes =>
        {
            F1.textBox4Rho.Text = "1.2"; // > nₑ = 1.0003 (air)
            Assert.True(Ctl<Panel>("panel_n3").Visible && Layers.Rows.Count == 3);
            Assert.Equal(2.5373, N(Layers, 2), 4); // n₃ = TiO2
            F1.textBox4Rho.Text = "0.5";
            Assert.False(Ctl<Panel>("panel_n3").Visible || Layers.Rows.Count != 2);
            F1.textBox4Rho.Text = "2000";
            Assert.Equal("1.0012", F1.textBox4Rho.Text);
            Assert.StartsWith("wrong ρ range", boxes.Single());
        });
    }

    [Fact]
    public void Job4_MetalThicknessEnterIsChecked()
    {
        Run(boxes =>
        {
            Enter(F1.textBox4metalThickness, "12,5");
            Assert.Equal("12.5", F1.textBox4metalThickness.Text);
            Enter(F1.textBox4metalThickness, "300");
            Assert.Equal("8", F1.textBox4metalThickness.Text);
            Assert.StartsWith("wrong range", boxes.Single());
        });
    }

    // d₃ values: an independent transfer-matrix calculation of this stack shows the surface mode (a
    // reflectance dip) at ρ = 1.2 for d₃ = 97.8 nm (n₃ = TiO2) and 321.9 nm (n₃ = SiO2), s-pol.
    [Fact]
    public void Job5_QuarterWaveThicknessesAndTopLayerForN3()
    {
        Run(boxes =>
        {
            QuarterWave.Checked = true;
            Assert.Equal((127.03, 72.82), (Math.Round(F1.d12[0], 2), Math.Round(F1.d12[1], 2))); // λ/(4·sqrt(n² − ρ²))
            Assert.StartsWith("Results for d", boxes.Single());
            Assert.Contains("d₁= 127.03 nm", Ctl<RichTextBox>("richTextBox1").Text);
            F1.textBox4Rho.Text = "1.2";
            Recompute();
            // n₃ is row 2 (TiO2), not n₁; the negative M = 0 value is dropped from the list.
            Assert.Equal(new[] { "97.8", "263.08" }, D3List);
            Assert.Equal("97.8", F1.listBox4d3select.SelectedItem);
            Ctl<RadioButton>("radioButton1").Checked = true; // n₃ = n₁
            Recompute();
            Assert.Equal(new[] { "321.89", "771.44" }, D3List);
            // A top layer below ρ gives no d₃ ≥ 0: all are dropped (the forward loop kept one), Step 2 stays closed.
            Layers.Rows[2].Cells[3].Value = true; Layers.Rows[2].Cells[2].Value = "air.slmr";
            Recompute();
            Assert.Empty(D3List);
            Assert.False(Ctl<Button>("button2Next").Enabled);
            F1.textBox4Rho.Text = "2"; // > n₁: TIR inside a layer
            Recompute();
            Assert.StartsWith("Total Internal Reflection", boxes.Last());
            Assert.Equal(0.999 * 1.4545, F1.str2dbl(F1.textBox4Rho.Text), 4);
            Assert.False(QuarterWave.Checked);
        });
    }

    [Fact]
    public void Job6_OptimalThicknessesOpenTwoMapsWithReadOutGrids()
    {
        Run(boxes =>
        {
            Ctl<CheckBox>("checkBox4optimalD1D2").Checked = true;
            Assert.Equal((108.56, 78.95), (Math.Round(F1.d12[0], 2), Math.Round(F1.d12[1], 2)));
            var maps = Application.OpenForms.Cast<Form>().Where(f => f.Text.StartsWith("maxAttenuation per length")).ToArray();
            Assert.Equal(2, maps.Length);
            // Ctrl+click looks up z[x, y] in these grids: x must be d₂ (the X axis, rows of z), y d₁.
            var (x, y, z, _) = ((double[], double[], double[,], int[,]))maps[1].Tag;
            Assert.Equal((z.GetLength(0), z.GetLength(1)), (x.Length, y.Length));
            Assert.InRange(F1.d12[1], x[0], x[x.Length - 1]);
            Assert.InRange(F1.d12[0], y[0], y[y.Length - 1]);
            Assert.Empty(boxes);
        });
    }

    [Fact]
    public void Job7_StructureOptions()
    {
        Run(boxes =>
        {
            F1.checkBox4LRSPP.Checked = true;
            Assert.True(F1.radio4p_pol.Checked);
            Assert.Equal("1.00088", F1.textBox4Rho.Text); // nₑ(1 + 2(nₑπdₘ/2λ)²)
            Assert.StartsWith("optimal ρ for propagation along metal nanofilm", boxes.Single());
            Assert.Equal(new[] { "SiO2.nk", "TiO2.nk", "TiO2.nk", "Au.nk" }, Layers.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[1].Value));
            Recompute();
            string[] withMetal = D3List;
            object metal = Layers.Rows[3].Cells[0].Value; // n + i×k of Au
            F1.checkBox2addMetal.Checked = false; // "+metal" off: the metal row goes
            Assert.Equal(3, Layers.Rows.Count);
            Recompute();
            Assert.NotEqual(withMetal, D3List);
            F1.checkBox2addMetal.Checked = true; // on again: the metal row comes back
            Assert.Equal(("Au.nk", metal), (Layers.Rows[3].Cells[1].Value, Layers.Rows[3].Cells[0].Value));
            F1.checkBox4LRSPP.Checked = false;
            F1.textBox4Rho.Text = "1.2";
            Ctl<RadioButton>("radioButton1").Checked = true; // n₃ = n₁, then n₃ = n₂
            Ctl<RadioButton>("radioButton2").Checked = true;
            Assert.Equal(Layers.Rows[1].Cells[0].Value, Layers.Rows[2].Cells[0].Value);
            Recompute();
            Assert.Equal("57.24", D3List[0]); // p-pol
            Type(F1, 'A'); // Shift+A shows the hidden sign switch
            Assert.True(Ctl<CheckBox>("checkBox4altSign").Visible);
            Ctl<CheckBox>("checkBox4altSign").Checked = true; // the other root branch for d₃
            Recompute();
            Assert.NotEqual("57.24", D3List[0]);
        });
    }

    [Fact]
    public void Job8_DoubleClickPlotsIndexOverLambda()
    {
        Run(boxes =>
        {
            double n = N(Layers, 1);
            AppStartTests.DoubleClick(Layers, 1, 1); // TiO2.nk
            Layers.EndEdit();
            Assert.Equal(("TiO2.nk", n), (Layers.Rows[1].Cells[1].Value?.ToString(), N(Layers, 1)));
            AppStartTests.DoubleClick(F1.dataGridView4ne, 2, 0); // air.slmr
            Layers.Rows[0].Cells[3].Value = true; Layers.Rows[0].Cells[2].Value = "Au.drd";
            AppStartTests.DoubleClick(Layers, 2, 0);
            Layers.EndEdit();
            Layers.Rows[0].Cells[2].Value = "TiO2_70__air_30.gnt";
            AppStartTests.DoubleClick(Layers, 2, 0);
            var plots = Application.OpenForms.OfType<FormAuxImages>().ToArray();
            Assert.Equal(new[] { "TiO2.nk", "air.slmr", "Au.drd", "TiO2_70__air_30.gnt" }, plots.Select(f => f.Text));
            foreach (var panel in plots.SelectMany(f => new[] { f.splitContainer.Panel1, f.splitContainer.Panel2 }))
                Assert.NotEmpty(panel.Controls.OfType<Chart>().Single().Series[0].Points);
            Assert.Empty(boxes);
        });
    }

    [Fact]
    public void Job9_ToStep2FillsItsTableFromD123AndMedia()
    {
        Run(boxes =>
        {
            F1.textBox4Rho.Text = "1.2";
            QuarterWave.Checked = true; Ctl<Button>("button2Next").PerformClick();
            var g = P12.frm2.copyOfDataGridView2n;
            Assert.Equal(P12.frm2.NL + 2, g.Rows.Count);
            Assert.Equal(new[] { "∞", "82.64", "224.77" }, Enumerable.Range(0, 3).Select(i => g.Rows[i].Cells[4].Value));
            Assert.Equal(new[] { "97.8", "0" }, Enumerable.Range(g.Rows.Count - 2, 2).Select(i => g.Rows[i].Cells[4].Value)); // d₃, nₑ
            Assert.Equal(1.5121, N(g, 0), 4); // n₀ = BK7
            Assert.Same(P12.frm2, P12.frm0.ActiveMdiChild);
        });
    }

    [Fact]
    public void Job10_HintsExitConfirmationAndPaperLinks()
    {
        string log = Path.GetTempFileName();
        Environment.SetEnvironmentVariable("CMD_STUB_LOG", log);
        Run(boxes =>
        {
            F1.Form1_KeyDown(F1, new KeyEventArgs(Keys.F1)); // the hint box comes from a background thread
            for (int i = 0; i < 200 && boxes.Count == 0; i++) { Application.DoEvents(); Thread.Sleep(20); }
            Assert.StartsWith("Hints", boxes.Single());
            F1.Close(); // answered "No"
            Assert.True(boxes.Last().StartsWith("Exit program") && !F1.IsDisposed);
            typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Ctl<LinkLabel>("linkLabel2paper2"), new object[] { new LinkLabelLinkClickedEventArgs(null) });
        }, DialogResult.No);
        for (int i = 0; i < 100 && new FileInfo(log).Length == 0; i++) Thread.Sleep(50);
        Environment.SetEnvironmentVariable("CMD_STUB_LOG", null);
        Assert.Contains("https://doi.org/10.1016/j.photonics.2020.100788", File.ReadAllText(log));
        File.Delete(log);
    }
}
