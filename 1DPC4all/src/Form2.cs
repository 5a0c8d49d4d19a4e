/*
 * Keeps an editable copy of the multilayer stack from P12.frm1 in copyOfDataGridView2n: row 0 is
 * the incident medium n₀, rows 1..NL are the layers, and an exit medium nₑ row is appended after
 * them. FillTable builds this copy from frm1's tables, lengthens the stack by alternately cloning
 * its top rows, and then applies the loss offset through checkBox4loss_CheckedChanged. MinMaxFill
 * and Title4frm2Fill fill the caption and the wavelength and ρ ranges from the same frm1 inputs.
 * The NL and X text boxes resize or repeat the stack when Enter is pressed, keeping NL and the
 * #layer column in step, and the Notepad button writes rows 1..NL to a text file. Cells are read
 * by fixed column positions laid out by CreateDataGridView: 0 holds the index text, 4 the
 * thickness and 5 the layer number.
 */
using ILNumerics;
using ILNumerics.Drawing;
using Microsoft.CSharp;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using DataTable = System.Data.DataTable;

namespace _1DPC4all
{
    public partial class Form2 : Form
    {
        /// <summary>
        /// Count of layer rows between the incident row 0 and the exit row. RenumerateRows, the
        /// loss toggle and the Notepad export all loop over rows 1..NL, so this count must match
        /// the grid.
        /// </summary>
        public int NL;
        public int oldSliceN;
        public ILArray<complex> d_eff;
        public ILArray<complex> n_eff;
        public ILArray<complex> linearAbsE2zBest;
        public ILArray<complex> deltaExtL;
        private ILArray<double> z4Max;

        private int numPoints4Lambda_dMaxTotal = 500;
        private int totalSliceN = 3;
        private ILArray<double> revCumulativeSumDx;
        private HSLColor[] sliceColors;
        private List<RadioButton> radioButtonList = new List<RadioButton>();
        public Dictionary<int, string> DicLumIndxPS;
        /// <summary>
        /// Slice grids that checkBox4loss_CheckedChanged also updates when checkBox2D is checked.
        /// FillTable parks this list while it replays the loss toggles.
        /// </summary>
        public List<DataGridView> listDGVfor2D = new();
        private bool isIni = true;

        /// <summary>
        /// These three fields are reassigned by every CreateDataGridView call, so they point at the
        /// columns of the grid built last.
        /// </summary>
        public DataGridViewTextBoxColumn RIs;
        public DataGridViewComboBoxColumn Materials_nk;
        public DataGridViewTextBoxColumn Formulas;

        public FormAuxImages frm4plot1;
        public int numDispPointsAsMinYpoints;
        /// <summary>
        /// Folder under the application directory named by today's date in invariant dd-MMM-yyyy
        /// form. The Notepad export creates it on demand and saves into it.
        /// </summary>
        public string pathName4Dir = AppDomain.CurrentDomain.BaseDirectory + "savedResults\\" + DateTime.Today.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture);

        private System.ComponentModel.IContainer components;
        public System.Windows.Forms.DataGridView copyOfDataGridView2n;
        private System.Windows.Forms.Panel panel4NL;
        private System.Windows.Forms.Label label4NL;
        private System.Windows.Forms.TextBox textBox4NL;
        public System.Windows.Forms.Label labelRhoLambda;
        private System.Windows.Forms.Button button4Notepad;
        public System.Windows.Forms.Button button2Step3;
        public System.Windows.Forms.CheckBox checkBox4loss;
        public System.Windows.Forms.TextBox textBox4Im_n;
        private System.Windows.Forms.GroupBox groupBox4chooseLambdaRho;
        public System.Windows.Forms.RadioButton radioButton2Lambda;
        public System.Windows.Forms.RadioButton radioButton2Rho;
        private System.Windows.Forms.Label labelAsSeparator;
        public System.Windows.Forms.TextBox textBox4RhoMax;
        public System.Windows.Forms.TextBox textBox4LambdaMax;
        public System.Windows.Forms.TextBox textBox4RhoMin;
        public System.Windows.Forms.TextBox textBox4LambdaMin;
        private System.Windows.Forms.Label label1;
        public System.Windows.Forms.RadioButton radioButton4Disp;
        public System.Windows.Forms.CheckBox checkBox4Film;
        public System.Windows.Forms.TextBox textBox2metalThickness;
        private System.Windows.Forms.Panel panel2Film;
        public System.Windows.Forms.DataGridView dataGridView4Film;
        private System.Windows.Forms.ComboBox comboBox4Mp;
        private System.Windows.Forms.Label label_dm2;
        private System.Windows.Forms.Button button4SaveDGV;
        private System.Windows.Forms.Button button4LoadDGV;
        private System.Windows.Forms.Button button4Print;
        private System.Windows.Forms.Panel panelX;
        private System.Windows.Forms.Label labelX;
        private System.Windows.Forms.TextBox textBoxX;
        public System.Windows.Forms.CheckBox checkBox2D;
        private System.Windows.Forms.DataGridView SliceDiffDGV4width;
        public System.Windows.Forms.TextBox textBox4SlicesN;
        private System.Windows.Forms.Button button2DCalc;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel4nEff;
        private System.Windows.Forms.GroupBox groupBox4Neff;
        private System.Windows.Forms.Button button4E2xу;
        private System.Windows.Forms.DataGridViewTextBoxColumn slice1;
        private System.Windows.Forms.DataGridViewTextBoxColumn slice2;
        private System.Windows.Forms.DataGridViewTextBoxColumn slice3;


        public Form2(double iniDispPointsAsMinYpoints)
        {
            InitializeComponent();
            this.Font = System.Drawing.SystemFonts.DefaultFont;
            this.KeyPreview = true; // to make the frm2 respond to key press
            // Convert.ToInt32 rounds to the nearest integer, with halves going to the even
            // neighbour, so 2.5 becomes 2 and 3.5 becomes 4.
            numDispPointsAsMinYpoints = Convert.ToInt32(iniDispPointsAsMinYpoints);
            // If the setting is absent, the count falls back to 12. A stored value that is not an
            // integer makes Convert.ToInt32 throw here.
            string numLayers = P12.ReadSetting("numLayers") ?? "12";
            NL = Convert.ToInt32(numLayers);
            textBox4NL.Text = numLayers;

            // The columns are built before any row exists. FillTable later relies on column 4
            // being the thickness and column 5 the layer number.
            CreateDataGridView(copyOfDataGridView2n);
            comboBox4Mp.SelectedIndex = 1;
            // The metal thickness falls back to 15 when the "dm2" setting is absent.
            textBox2metalThickness.Text = P12.ReadSetting("dm2") ?? "15";
        }

        private void Form2_Load(object sender, EventArgs e)
        {
            // Refits the slice grid's height whenever rows are added or removed, so it never shows
            // empty space or a scrollbar for a few rows.
            SliceDiffDGV4width.RowsAdded += new DataGridViewRowsAddedEventHandler((obj, arg) =>
            {
                AutoHeightGrid(SliceDiffDGV4width);
            });
            SliceDiffDGV4width.RowsRemoved += new DataGridViewRowsRemovedEventHandler((obj, arg) =>
            {
                AutoHeightGrid(SliceDiffDGV4width);
            });

            this.WindowState = FormWindowState.Maximized; //makes the form maximized
            // The size and location are also pinned to the primary screen's working area, so the
            // window covers that area on the screen where it is shown.
            Size = Screen.PrimaryScreen.WorkingArea.Size;
            Location = Screen.PrimaryScreen.WorkingArea.Location;

            // AutoPopDelay is in milliseconds, so each tooltip stays up for 25 s, long enough to
            // read the multi-line text below.
            ToolTip ToolTipF2 = new ToolTip { AutoPopDelay = 25000 };
            ToolTipF2.SetToolTip(button4E2xу, @"[click with 'Alt'] for an alternative ColorMap for I(y,x)");
            ToolTipF2.SetToolTip(button2DCalc, "Cutoff-inclusive generalized Effective Index Method (gEIM) for waveguide design");
            ToolTipF2.SetToolTip(button4Print, "[click with 'Ctrl'] - another view of Print");
            ToolTipF2.SetToolTip(button2Step3, "[click with 'Alt'] for 'Dispersion' or '(ρ)' to calculate ∫ of luminescence from layers marked by: \n" +
                "[nᵣ +- i×nᵢ] (↗) if both polarizations are emitted from the layer;\n" +
                "[nᵣ ++ i×nᵢ] (↑ ͢ ) if normal, p-polarization (TM) is emitted from the layer;\n" +
                "[nᵣ -- i×nᵢ] (↔) if tangential, s-polarization (TE) is emitted from the layer.");
        }

        /// <summary>
        /// Builds six columns in a fixed order: 0 index text, 1 material list, 2 dispersion
        /// formula, 3 use-formula flag, 4 thickness, 5 read-only #layer. Cells are addressed only
        /// by these positions elsewhere, so reordering them breaks the table logic. The grid's edit
        /// events are routed to frm1's shared handlers, so edits here behave like edits in frm1's
        /// table.
        /// </summary>
        void CreateDataGridView(DataGridView createdDataGridView)
        {
            RIs = new DataGridViewTextBoxColumn();
            Materials_nk = new DataGridViewComboBoxColumn();
            Formulas = new DataGridViewTextBoxColumn();
            //the table should have all features of frm1.dataGridView2 (by copying).
            RIs.HeaderText = "RI of the layer";
            RIs.Resizable = DataGridViewTriState.True;
            RIs.SortMode = DataGridViewColumnSortMode.NotSortable;
            RIs.Name = "RIs";
            Materials_nk.HeaderText = "materials n₁,₂(λ)";
            Materials_nk.Name = "Materials_nk";
            Materials_nk.Resizable = DataGridViewTriState.True;
            Materials_nk.SortMode = DataGridViewColumnSortMode.NotSortable;
            Formulas.HeaderText = " Sellmeier or Drude\n dispersion formula";
            Formulas.Name = "Formulas";
            Formulas.Resizable = DataGridViewTriState.True;
            Formulas.SortMode = DataGridViewColumnSortMode.NotSortable;
            createdDataGridView.Columns.AddRange(new DataGridViewColumn[] { RIs, Materials_nk, Formulas });
            //
            var checkBoxColumn = new DataGridViewCheckBoxColumn();//
            checkBoxColumn.Name = " use a dispersion formula\n (instead n(λ) dataset)";
            checkBoxColumn.Width = 50;
            checkBoxColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            createdDataGridView.Columns.Add(checkBoxColumn);
            //
            DataGridViewTextBoxColumn dataColumn2 = new DataGridViewTextBoxColumn();
            dataColumn2.Name = "layer thickness, nm";
            dataColumn2.SortMode = DataGridViewColumnSortMode.NotSortable;
            createdDataGridView.Columns.Add(dataColumn2);
            //
            DataGridViewTextBoxColumn dataColumn4 = new DataGridViewTextBoxColumn();
            dataColumn4.Name = "#layer";
            dataColumn4.SortMode = DataGridViewColumnSortMode.NotSortable;
            createdDataGridView.Columns.Add(dataColumn4);
            dataColumn4.ReadOnly = true;
            //events of the created DataGridView similar to those of frm1.dataGridView2
            createdDataGridView.CellValueChanged += P12.frm1.dataGridViewAny_CellValueChanged;
            createdDataGridView.CurrentCellDirtyStateChanged += P12.frm1.dataGridViewAny_CurrentCellDirtyStateChanged;
            createdDataGridView.CellMouseDown += P12.frm1.dataGridViewAny_CellMouseDown;
            createdDataGridView.EditingControlShowing += P12.frm1.dataGridViewAny_EditingControlShowing;
            createdDataGridView.CellEndEdit += P12.frm1.dataGridViewAny_CellEndEdit;
        }


        /// <summary>
        /// Writes 1..NL into column 5 of rows 1..NL and leaves row 0 and the exit row alone. The
        /// grid must hold at least NL+1 rows. The optional argument only updates the text box and
        /// does not change NL.
        /// </summary>
        public void RenumerateRows(int? nl = null)
        {
            for (int i = 1; i < NL + 1; i++)
            {
                copyOfDataGridView2n.Rows[i].Cells[5].Value = i.ToString();
            }
            if (nl is not null) { textBox4NL.Text = nl.ToString(); }
        }

        public void FillTable(double[] d123, bool is_dm_checked)
        {
            button4SaveDGV.Enabled = true;
            button4Notepad.Enabled = true;
            button4Print.Enabled = true;
            textBox4NL.Enabled = true;
            textBoxX.Enabled = true;
            button2Step3.Enabled = true;

            // Counts the zero thicknesses. Fewer than three zeros sets SPPEmeterIsFalse. For
            // example, {100, 50, 0} gives true and {0, 0, 0} gives false.
            double[] zeroValues4d123 = d123.Where(nn => nn == 0).ToArray();
            bool SPPEmeterIsFalse = zeroValues4d123.Length < 3;

            // Minimum layer count is 3, plus 1 for SPPEmeterIsFalse, plus 2 for the film. With
            // both set, NL is raised to at least 6 and the text box shows the new value.
            if (NL < 3 + Convert.ToInt32(SPPEmeterIsFalse) + 2 * Convert.ToInt32(checkBox4Film.Checked))
            {
                NL = 3 + Convert.ToInt32(SPPEmeterIsFalse) + 2 * Convert.ToInt32(checkBox4Film.Checked);
                P12.frm2.textBox4NL.Text = NL.ToString();
            }

            foreach (DataGridViewRow row in P12.frm1.dataGridView2n.Rows)
            {
                copyOfDataGridView2n.Rows.Add(P12.frm1.CloneWithValues(row));
            }
            // check the number of layers
            int cloneNum4DGVfor2 = is_dm_checked
                ? NL - (2 + Convert.ToInt32(SPPEmeterIsFalse) + 2 * Convert.ToInt32(checkBox4Film.Checked)) - 1
                : NL - (2 + Convert.ToInt32(SPPEmeterIsFalse) + 2 * Convert.ToInt32(checkBox4Film.Checked));

            // Thicknesses are formatted with up to two decimals in invariant culture, so 123.456
            // becomes "123.46".
            copyOfDataGridView2n.Rows[0].Cells[4].Value = string.Format("{0}", d123[0].ToString("0.##", CultureInfo.InvariantCulture));//              thickness of dielectric 
            copyOfDataGridView2n.Rows[1].Cells[4].Value = string.Format("{0}", d123[1].ToString("0.##", CultureInfo.InvariantCulture));//               thickness of SPPF
            if (SPPEmeterIsFalse)
            {
                copyOfDataGridView2n.Rows[2].Cells[4].Value = string.Format("{0}", P12.frm1.listBox4d3select.SelectedItem.ToString());// thickness to plot                           
            }
            if (is_dm_checked) { copyOfDataGridView2n.Rows[3].Cells[4].Value = string.Format("{0}", P12.frm1.textBox4metalThickness.Text); }

            // clone all rows to make DBR symmetric periodically ending by 2 others  
            for (int i = 0; i < cloneNum4DGVfor2; i++)
            {
                copyOfDataGridView2n.Rows.Insert(0, P12.frm1.CloneWithValues(copyOfDataGridView2n.Rows[1]));
            }

            // Appends the exit medium from frm1's dataGridView4ne. Its thickness is fixed at "0"
            // and greyed out because it is semi-infinite.
            copyOfDataGridView2n.Rows.Add(P12.frm1.CloneWithValues(P12.frm1.dataGridView4ne.Rows[0]));
            copyOfDataGridView2n.Rows[copyOfDataGridView2n.Rows.Count - 1].Cells[4].Value = "0";
            copyOfDataGridView2n.Rows[copyOfDataGridView2n.Rows.Count - 1].Cells[4].ReadOnly = true;
            copyOfDataGridView2n.Rows[copyOfDataGridView2n.Rows.Count - 1].Cells[4].Style.BackColor = System.Drawing.SystemColors.Control;
            //

            copyOfDataGridView2n.Rows.Insert(0, P12.frm1.CloneWithValues(copyOfDataGridView2n.Rows[0]));
            copyOfDataGridView2n.Rows[0].Cells[4].Value = "∞";
            copyOfDataGridView2n.Rows[0].Cells[4].ReadOnly = true;
            copyOfDataGridView2n.Rows[0].Cells[4].Style.BackColor = System.Drawing.SystemColors.Control;
            RenumerateRows();
            // The end labels are written after RenumerateRows, so n₀ and nₑ are what these rows
            // finally show.
            copyOfDataGridView2n.Rows[0].Cells[5].Value = "n₀";
            copyOfDataGridView2n.Rows[0].Cells[5].ReadOnly = true;
            copyOfDataGridView2n.Rows[0].Cells[5].Style.BackColor = System.Drawing.SystemColors.Control;
            copyOfDataGridView2n.Rows[copyOfDataGridView2n.Rows.Count - 1].Cells[5].Value = "nₑ";
            copyOfDataGridView2n.Rows[copyOfDataGridView2n.Rows.Count - 1].Cells[5].ReadOnly = true;
            copyOfDataGridView2n.Rows[copyOfDataGridView2n.Rows.Count - 1].Cells[5].Style.BackColor = System.Drawing.SystemColors.Control;
            copyOfDataGridView2n.AutoResizeColumns();
            // With loss already on, the freshly copied rows lack the offset. Through the handler,
            // the toggle off subtracts Im_n, the toggle on adds it, and the direct call adds it
            // again, for a net of +Im_n. The else branch adds it once.
            if (checkBox4loss.Checked)
            {
                // The slice tables are not rebuilt here and already carry the loss, so they are
                // left out of these toggles.
                var slices4loss = listDGVfor2D; listDGVfor2D = new();
                checkBox4loss.Checked = false;//to call checkBox4loss_CheckedChanged as for unchecked
                checkBox4loss.Checked = true;//to call checkBox4loss_CheckedChanged as for checked
                checkBox4loss_CheckedChanged(null, null);//plusPartOfImaginaryN manner has to be repeated
                listDGVfor2D = slices4loss;
            }
            else
            {
                checkBox4loss.Checked = true;//to call checkBox4loss_CheckedChanged as for checked
            }
            // invalidate the output to use notifyResize of DataGridView 
            copyOfDataGridView2n.Invalidate();
            checkBox4loss.Enabled = true;
            //
            string Material = P12.ReadSetting("n0") ?? "BK7.slmr";
            P12.frm1.DefaultEntries(Material, copyOfDataGridView2n, 0);
            copyOfDataGridView2n.ClearSelection(); //not one cell will have the blue background color
        }

        /// <summary>
        /// Sets labelRhoLambda to show λ, ρ, the incidence angle and a TIR tag. It returns the
        /// split tokens of the exit medium's index, which MinMaxFill reuses.
        /// </summary>
        public string[] Title4frm2Fill()
        {
            double Rho = P12.frm1.str2dbl(P12.frm1.textBox4Rho.Text);
            double n0;
            try
            {
                n0 = P12.frm1.str2dbl(copyOfDataGridView2n.Rows[0].Cells[0].Value.ToString().Split(Form0MDIMain.char4Split, StringSplitOptions.RemoveEmptyEntries)[0]);
            }
            catch (Exception)
            {
                // Any failure reading n₀ (an empty cell or an unparsable token) yields NaN, so the
                // shown angle becomes NaN instead of throwing.
                n0 = Double.NaN;
            }
            // Angle from ρ = n₀·sin θ₀ in degrees. For example, ρ = 1.0 and n₀ = 1.5 give
            // asin(0.667) ≈ 41.8°. If ρ exceeds n₀, Asin returns NaN.
            double alphaIncident = Math.Asin(Rho / n0) * 180 / Math.PI;
            labelRhoLambda.Text = $"λ = {P12.frm1.textBox4Lambda.Text} nm;    ρ ≡ n₀×sin(θ₀≣{alphaIncident.ToString("0.#", CultureInfo.InvariantCulture)}⁰) = {P12.frm1.textBox4Rho.Text}; ";

            string[] wordsOFnlast = P12.frm1.dataGridView4ne.Rows[0].Cells[0].Value.ToString().Split(Form0MDIMain.char4Split, StringSplitOptions.RemoveEmptyEntries);

            // TIR is tagged when ρ exceeds the real part of the exit medium's index, which is the
            // first token of its cell.
            string tirORnot = P12.frm1.str2dbl(P12.frm1.textBox4Rho.Text) > P12.frm1.str2dbl(wordsOFnlast[0]) ? " (TIR)" : " (no TIR)";
            labelRhoLambda.Text += tirORnot;
            return wordsOFnlast;
        }

        /// <summary>
        /// Rebuilds dataGridView4Film from scratch. It removes all columns, recreates the
        /// six-column layout, and copies the last two layers (rows NL−1 and NL) as the film and
        /// metal rows.
        /// </summary>
        private void FillActiveFilmPanel()
        {
            // to paint the panel of the active film
            panel2Film.Enabled = true;
            panel2Film.Visible = true;
            //
            while (dataGridView4Film.Columns.Count > 0)
            {
                dataGridView4Film.Columns.RemoveAt(0);
            }
            CreateDataGridView(dataGridView4Film);
            dataGridView4Film.Rows.Add(P12.frm1.CloneWithValues(copyOfDataGridView2n.Rows[NL - 1]));
            dataGridView4Film.Rows.Add(P12.frm1.CloneWithValues(copyOfDataGridView2n.Rows[NL]));

            // Row 0 of the film grid takes its material from the "nf" setting, and row 1 takes the
            // metal from "nm2", each with a built-in default file name.
            string Material = P12.ReadSetting("nf") ?? "SuperYellow.slmr";
            P12.frm1.DefaultEntries(Material, dataGridView4Film, 0);

            string metalMaterial = P12.ReadSetting("nm2") ?? "Al.nk";
            P12.frm1.DefaultEntries(metalMaterial, dataGridView4Film, 1);

            // Only the material, formula and use-formula columns stay visible. The RI text,
            // thickness and #layer columns are hidden.
            dataGridView4Film.Columns[5].Visible = false;
            dataGridView4Film.Columns[4].Visible = false;
            dataGridView4Film.Columns[0].Visible = false;
            dataGridView4Film.Columns[0].MinimumWidth = 10;
            dataGridView4Film.Columns[0].Width = 25;
            for (int i = 1; i < dataGridView4Film.Columns.Count; i++)
            {
                dataGridView4Film.Columns[i].MinimumWidth = 50;
                dataGridView4Film.Columns[i].Width = 95;
            }
            dataGridView4Film.AutoResizeColumns();
            dataGridView4Film.Invalidate();
        }//end of FillActiveFilmPanel()

        public void MinMaxFill()
        {

            // Title4frm2Fill runs first, both to refresh the caption and to get the exit-medium
            // tokens used for the ρ range below.
            string[] wordsOFnlast = Title4frm2Fill();

            if (P12.frm1.checkBox2addMetal.Checked && P12.frm1.checkBox4LRSPP.Checked)
            {
                FillActiveFilmPanel();
            }

            // The λ range is ±30 % around the current wavelength, rounded to whole numbers. For
            // example, λ = 600 gives 420 to 780.
            textBox4LambdaMax.Text = (Math.Round(P12.frm1.str2dbl(P12.frm1.textBox4Lambda.Text) * 1.3)).ToString("0.#", CultureInfo.InvariantCulture);
            textBox4LambdaMin.Text = (Math.Round(P12.frm1.str2dbl(P12.frm1.textBox4Lambda.Text) * 0.7)).ToString("0.#", CultureInfo.InvariantCulture);

            // Under TIR, ρ is bounded below n₀ and n₁ taken from frm1's first two rows. For
            // example, ρ = 1.2, n₀ = 1.52, n₁ = 1.45 and nₑ = 1.0 give max = min(1.44, 1.505,
            // 1.4355) → "1.44" and min = max(0.84, 0.9) → "0.9".
            if (P12.frm1.str2dbl(P12.frm1.textBox4Rho.Text) > P12.frm1.str2dbl(wordsOFnlast[0]))
            {
                string[] wordsOFn0 = P12.frm1.dataGridView2n.Rows[0].Cells[0].Value.ToString().Split(Form0MDIMain.char4Split, StringSplitOptions.RemoveEmptyEntries);
                string[] wordsOFn1 = P12.frm1.dataGridView2n.Rows[1].Cells[0].Value.ToString().Split(Form0MDIMain.char4Split, StringSplitOptions.RemoveEmptyEntries);
                //if BSW
                textBox4RhoMax.Text = Math.Min(P12.frm1.str2dbl(P12.frm1.textBox4Rho.Text) * 1.2,
                    Math.Min(P12.frm1.str2dbl(wordsOFn0[0]) * 0.99,
                             P12.frm1.str2dbl(wordsOFn1[0]) * 0.99 //
                             )).ToString("0.##", CultureInfo.InvariantCulture);
                textBox4RhoMin.Text = (Math.Max(P12.frm1.str2dbl(P12.frm1.textBox4Rho.Text) * 0.7, 0.9 * P12.frm1.str2dbl(wordsOFnlast[0]))).ToString("0.#", CultureInfo.InvariantCulture);
            }
            else
            {
                // Without TIR, the range is symmetric at ±1.1·nₑ. For example, nₑ = 1.33 gives
                // "1.5" and "-1.5" after one-decimal rounding.
                textBox4RhoMax.Text = (1.1 * P12.frm1.str2dbl(wordsOFnlast[0])).ToString("0.#", CultureInfo.InvariantCulture);
                textBox4RhoMin.Text = (-1.1 * P12.frm1.str2dbl(wordsOFnlast[0])).ToString("0.#", CultureInfo.InvariantCulture);
            }

        }

        /// <summary>
        /// Shrinking removes row 1 repeatedly, taking layers from the top of the stack. Growing
        /// inserts a clone of row 2 at index 1, which keeps the alternation: n₀ A B … becomes n₀ B
        /// A B …, then n₀ A B A B …. Numbering is left to the caller.
        /// </summary>
        void ResizeNumberOfLayers(int newNL)
        {
            if (newNL < NL)
            {
                for (int i = 0; i < NL - newNL; i++)
                {
                    P12.frm2.copyOfDataGridView2n.Rows.RemoveAt(1);
                }
            }
            else
            {
                for (int i = 0; i < newNL - NL; i++)
                {
                    copyOfDataGridView2n.Rows.Insert(1, P12.frm1.CloneWithValues(copyOfDataGridView2n.Rows[2]));
                }
            }
            NL = newNL;
        }

        void textBox4NL_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Yellow and red mark an edited but uncommitted value. Enter commits it and turns the
            // box lime.
            textBox4NL.BackColor = System.Drawing.Color.LightYellow;
            textBox4NL.ForeColor = System.Drawing.Color.Red;

            if (e.KeyChar == '\r')
            {
                textBox4NL.BackColor = System.Drawing.Color.Lime;
                textBox4NL.ForeColor = System.Drawing.Color.Black;
                if (int.TryParse(textBox4NL.Text, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out int newNL))
                {
                    // Values below 2 are rejected and the box is reset to "12", but NL and the
                    // grid stay unchanged.
                    if (newNL < 2)
                    {
                        MessageBox.Show("NL must be more than 2", "wrong range", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        textBox4NL.Text = "12";
                        return;
                    }
                    if (newNL != NL)
                    {
                        ResizeNumberOfLayers(newNL);
                    }
                    // Renumbering runs even when the count did not change, which also refreshes
                    // the text box.
                    RenumerateRows(newNL);
                }
                else
                {
                    MessageBox.Show("Insert number more than 1", "wrong format", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    textBox4NL.Text = "12";
                }

            }//end of if (e.KeyChar == '\r')
        }

        void textBoxX_KeyPress(object sender, KeyPressEventArgs e)
        {

            textBoxX.BackColor = System.Drawing.Color.LightYellow;
            textBoxX.ForeColor = System.Drawing.Color.Red;

            if (e.KeyChar == '\r')
            {
                textBoxX.BackColor = System.Drawing.Color.Lime;
                textBoxX.ForeColor = System.Drawing.Color.Black;
                if (int.TryParse(textBoxX.Text, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out int nX))
                {
                    if (nX < 1)
                    {
                        MessageBox.Show("factor X in [LHL...]^X must be more than 1", "wrong range", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        textBoxX.Text = "1";
                        return;
                    }
                    // An nX of 1 passes this check but CloneAllLayersXtimes then does nothing.
                    if (MessageBox.Show($"Do you really want to duplicate all layers {nX} times?", "Dublicate all layers", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        CloneAllLayersXtimes(nX);
                    }
                }
                else
                {
                    MessageBox.Show("Insert number more than 1", "wrong format", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    textBoxX.Text = "1";
                }
            }//end of if (e.KeyChar == '\r') 
        }

        /// <summary>
        /// Each extra copy inserts the original block (rows 1..NL) right after itself at index
        /// NL+1. NL stays fixed inside the loop, so later copies push earlier ones down. For
        /// example, NL = 2 with A B and nX = 3 gives A B A B A B, and NL becomes 6.
        /// </summary>
        void CloneAllLayersXtimes(int nX)
        {
            for (int i = 1; i < nX; i++)
            {
                for (int j = 0; j < NL; j++)
                {
                    copyOfDataGridView2n.Rows.Insert(NL + j + 1, P12.frm1.CloneWithValues(copyOfDataGridView2n.Rows[j + 1]));
                }
            }
            NL *= nX;
            RenumerateRows(NL);
            textBoxX.Text = "1";
        }

        private void button4Notepad_Click(object sender, EventArgs e)
        {
            //NotePad
            System.IO.DirectoryInfo pathName = new System.IO.DirectoryInfo(pathName4Dir);
            pathName.Create();
            // The time is formatted in ru-RU style, with spaces and colons replaced by underscores
            // so the text can be used in a file name.
            string dateNow = DateTime.Now.ToString(new CultureInfo("ru-RU")).Replace(' ', '_');
            string saveFileNamePathStruct = pathName4Dir + "\\saved1DPC_" + dateNow.Replace(':', '_') + ".dat";
            // The file is opened in append mode with ASCII encoding. Non-ASCII characters would be
            // lost, which is why '×' is replaced by '*' below.
            using (var sw = new System.IO.StreamWriter(System.IO.Path.GetFullPath(saveFileNamePathStruct), true, new ASCIIEncoding()))
            {
                sw.WriteLine("1D PC structure from " + dateNow);
                sw.WriteLine($"lambda = {P12.frm1.textBox4Lambda.Text} nm;    rho = {P12.frm1.textBox4Rho.Text}; ");
                sw.Write(sw.NewLine);
                sw.WriteLine("layer's RI\t\tthickness, nm\t\t#layer");
                sw.Write(sw.NewLine);
                for (int i = 1; i < NL + 1; i++)
                {
                    // PadLeft(1 + i % 2) indents odd layers by two spaces and even layers by one,
                    // so alternating materials are easy to tell apart in the text.
                    sw.WriteLine(" ".PadLeft(1 + i % 2) + copyOfDataGridView2n.Rows[i].Cells[0].Value.ToString().Replace('×', '*') + "\t\t" + " ".PadLeft(1 + i % 2)
                                 + copyOfDataGridView2n.Rows[i].Cells[4].Value.ToString() + "  \t\t" + copyOfDataGridView2n.Rows[i].Cells[5].Value.ToString() + " ");
                }
                sw.Close();
                try
                {
                    // Notepad is started only after the writer is closed, so it sees the complete
                    // file. Any launch error is just shown in a message box.
                    Process.Start("notepad.exe", System.IO.Path.GetFullPath(saveFileNamePathStruct));
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Exception at Notepade Opening Occurred :" + ex.Message + "," + ex.StackTrace.ToString());
                }
            }//end of NotePad

        }//end of button4Notepad_Click

        public void checkBox4loss_CheckedChanged(object sender, EventArgs e)
        {

            int plusPartOfImaginaryN;
            // The Im_n box is locked while loss is applied, so the amount subtracted on unchecking
            // is the same as the amount that was added.
            if (checkBox4loss.Checked)
            {
                plusPartOfImaginaryN = 1;
                textBox4Im_n.Enabled = false;
            }
            else
            {
                plusPartOfImaginaryN = -1;
                textBox4Im_n.Enabled = true;
            }

            for (int i = 1; i < NL + 1; i++)
            {
                string[] wordsOFinitPiecewise = copyOfDataGridView2n.Rows[i].Cells[0].Value.ToString().Split(Form0MDIMain.char4Split, StringSplitOptions.RemoveEmptyEntries);

                // A cell with fewer than three tokens holds a bare real index, so the imaginary
                // part is just ±Im_n; otherwise the third token minus its first two characters is
                // read as the existing imaginary part and ±Im_n is added to it; the second token
                // (the luminescence mark "+-", "--" or "++") is kept. Example: "1.5 + i×0.01" with
                // Im_n 0.002 checked gives "1.5 + i×0.012", unchecked gives "1.5 + i×0.008".
                string iniPiecewise = wordsOFinitPiecewise.Length < 3
                                      ? $"{wordsOFinitPiecewise[0]} + i×{(plusPartOfImaginaryN * P12.frm1.str2dbl(textBox4Im_n.Text)).ToString("0.######", CultureInfo.InvariantCulture)}"
                                     : $"{wordsOFinitPiecewise[0]} {wordsOFinitPiecewise[1]} i×{(P12.frm1.str2dbl(wordsOFinitPiecewise[2].Remove(0, 2)) + plusPartOfImaginaryN * P12.frm1.str2dbl(textBox4Im_n.Text)).ToString("0.######", CultureInfo.InvariantCulture)}";
                copyOfDataGridView2n.Rows[i].Cells[0].Value = iniPiecewise;
            }

            // In 2D mode, each slice grid gets the same offset on every row except its first and
            // last (the two outer media), since the loop stops at RowCount − 2.
            if (P12.frm2.checkBox2D.Checked)
            {
                for (int j = 0; j < P12.frm2.listDGVfor2D.Count; j++)
                {
                    for (int i = 1; i < listDGVfor2D[j].RowCount - 1; i++)
                    {
                        string[] wordsOFinitPiecewise = listDGVfor2D[j].Rows[i].Cells[0].Value.ToString().Split(Form0MDIMain.char4Split, StringSplitOptions.RemoveEmptyEntries);

                        string iniPiecewise = wordsOFinitPiecewise.Length < 3
                                              ? $"{wordsOFinitPiecewise[0]} + i×{(plusPartOfImaginaryN * P12.frm1.str2dbl(textBox4Im_n.Text)).ToString("0.######", CultureInfo.InvariantCulture)}"
                                             : $"{wordsOFinitPiecewise[0]} {wordsOFinitPiecewise[1]} i×{(P12.frm1.str2dbl(wordsOFinitPiecewise[2].Remove(0, 2)) + plusPartOfImaginaryN * P12.frm1.str2dbl(textBox4Im_n.Text)).ToString("0.######", CultureInfo.InvariantCulture)}";
                        listDGVfor2D[j].Rows[i].Cells[0].Value = iniPiecewise;
                    }
                }
            }
        }
    }//end of Form2
}
