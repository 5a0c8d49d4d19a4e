using ILNumerics;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Drawing;
using System.Windows.Forms;
using static _1DPC4all.Extensions4FENVOVEL;
using static ILNumerics.ILMath;

namespace _1DPC4all
{
	/// <summary>
	/// --- Calc components (instruments) for step 1 (Form1.cs) ---
	/// This Form is for "Form 1" = Step 1
	/// </summary>
	public partial class Form1 : Form
	{
		#region VARS
		public Stopwatch swC = new Stopwatch();
		bool altSign;
		public static readonly ILNumerics.complex imUnit = ILNumerics.complex.i;
		public List<string> entryNamesRIzip = new List<string>();
		public List<string> entryNamesDispFormula = new List<string>();
		public FormAuxImages frm4plot;
		public double[] d12 = new double[5];

		/// <summary>
		/// parameters shared by the calculations of Z_pc and d₃
		/// </summary>
		private struct CalcParamsStruct
		{
			public ILArray<complex> Z1;
			public ILArray<complex> Z2;
			public ILArray<complex> k1z;
			public ILArray<complex> k2z;
			public ILArray<complex> rho;
			public ILArray<complex> k0;
			public ILArray<complex> ky;
			public ILArray<complex> Z_e;
			public ILArray<complex> Z3;
			public ILArray<complex> k3z;
		}
		#endregion
		#region SET_FORM1
		/// <summary>
		/// Initialize form and set parameters
		/// </summary>
		public Form1(double[] iniLambdaRho)
		{
			InitializeComponent();
			this.Font = SystemFonts.DefaultFont;
			textBox4Lambda.Text = iniLambdaRho[0].ToString(CultureInfo.InvariantCulture);
			textBox4Rho.Text = iniLambdaRho[1].ToString(CultureInfo.InvariantCulture);
			this.textBox4Rho.TextChanged += new System.EventHandler(this.textBox4Rho_TextChanged);

			this.KeyPreview = true;
			DataGridViewCheckBoxColumn column = new DataGridViewCheckBoxColumn();
			column.Name = "use a dispersion formula\n(instead n(λ) dataset)";
			column.Width = 50;
			dataGridView4ne.Columns.Add(column);
			DataGridViewCheckBoxColumn column2 = new DataGridViewCheckBoxColumn();
			column2.Name = "use a dispersion formula\n(instead n(λ) dataset)";
			column2.Width = 50;
			dataGridView2n.Columns.Add(column2);
		}

		/// <summary>
		/// Load form content (tables of media and refractive indeces) 
		/// </summary>
		private void Form1_Load(object sender, EventArgs e)
		{
			textBox4metalThickness.Text = P12.ReadSetting("dm") ?? "8";

			entryNamesRIzip = PopulateEntryNamesRIzip("Resources\\allRI.zip");
			entryNamesDispFormula = PopulateEntryNamesDispFormula(Path.Combine("Resources", "calcRI"));

			List<string> defaultEntries4n2 = new() { "SiO2.nk", "TiO2.nk" };
			ShowRowsLayerInput(dataGridView2n, defaultEntries4n2);
			dataGridView2n.Rows[0].Cells[3].Value = false;
			dataGridView2n.Rows[1].Cells[3].Value = false;
			dataGridView2n.CellValueChanged += this.dataGridViewAny_CellValueChanged;
			dataGridView2n.CurrentCellDirtyStateChanged += this.dataGridViewAny_CurrentCellDirtyStateChanged;
			this.dataGridViewAny_CellValueChanged(dataGridView2n, new DataGridViewCellEventArgs(1, 0));
			this.dataGridViewAny_CellValueChanged(dataGridView2n, new DataGridViewCellEventArgs(1, 1));
			dataGridView2n.CellMouseDown += this.dataGridViewAny_CellMouseDown;
			dataGridView2n.EditingControlShowing += this.dataGridViewAny_EditingControlShowing;
			dataGridView2n.CellEndEdit += this.dataGridViewAny_CellEndEdit;

			dataGridView4ne.CellEndEdit += this.dataGridViewAny_CellEndEdit;

			dataGridView2n.Rows[0].Cells[2].Value = null; // empty ComboBox initially
			((DataGridViewComboBoxCell)dataGridView2n.Rows[0].Cells[2]).DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
			dataGridView2n.Rows[0].Cells[2].ReadOnly = true;
			dataGridView2n.Rows[1].Cells[2].Value = null; // empty ComboBox initially
			((DataGridViewComboBoxCell)dataGridView2n.Rows[1].Cells[2]).DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
			dataGridView2n.Rows[1].Cells[2].ReadOnly = true;

			string n1DefaultStringRI = P12.ReadSetting("n1") ?? "SiO2.nk";
			DefaultEntries(n1DefaultStringRI, dataGridView2n, 0);
			string n2DefaultStringRI = P12.ReadSetting("n2") ?? "TiO2.nk";
			DefaultEntries(n2DefaultStringRI, dataGridView2n, 1);

			List<string> defaultEntries4ne = new() { "Acrylic.nk" };
			ShowRowsLayerInput(dataGridView4ne, defaultEntries4ne);
			dataGridView4ne.CellValueChanged += this.dataGridViewAny_CellValueChanged;
			dataGridView4ne.CurrentCellDirtyStateChanged += this.dataGridViewAny_CurrentCellDirtyStateChanged;
			dataGridView4ne.CellMouseDown += this.dataGridViewAny_CellMouseDown;
			dataGridView4ne.EditingControlShowing += this.dataGridViewAny_EditingControlShowing;

			string n0DefaultStringRI = P12.ReadSetting("ne") ?? "air.slmr";
			DefaultEntries(n0DefaultStringRI, dataGridView4ne, 0);

			this.dataGridViewAny_CellValueChanged(dataGridView4ne, new DataGridViewCellEventArgs(2, 0));
			textBox4Rho_TextChanged(null, null); // to add 3rd layer if TIR

			textBox4Rho.BackColor = SystemColors.InactiveCaption;
			dataGridView4ne.ClearSelection();
			dataGridView2n.ClearSelection();
		}

		/// <summary>
		/// set the default refractive indexes (settings.xml was checked first)
		/// </summary>
		public void DefaultEntries(string materialName, DataGridView currTable, int indxRow)
		{
			string ext = Path.GetExtension(materialName);
			if (ext == ".slmr" || ext == ".drd" || ext == ".gnt")
			{
				currTable.Rows[indxRow].Cells[3].Value = true;
				this.dataGridViewAny_CellValueChanged(currTable, new DataGridViewCellEventArgs(3, indxRow));
				int idx_el = entryNamesDispFormula.IndexOf(materialName);
				try
				{
					currTable.Rows[indxRow].Cells[2].Value = entryNamesDispFormula[idx_el];
				}
				catch (Exception err)
				{
					MessageBox.Show($"Name '{materialName}' is noncorrect (check extension also)\n\n'{err.Message}'");
				}
				currTable.Rows[indxRow].Cells[1].Value = null;
			}
			else
			{
				currTable.Rows[indxRow].Cells[3].Value = false;
				this.dataGridViewAny_CellValueChanged(currTable, new DataGridViewCellEventArgs(3, indxRow));
				int idx_el = entryNamesRIzip.IndexOf(materialName);
				try
				{
					currTable.Rows[indxRow].Cells[1].Value = entryNamesRIzip[idx_el];
				}
				catch (Exception err)
				{
					MessageBox.Show($"Name '{materialName}' is noncorrect (check extension also)\n\n'{err.Message}'");
				}
				currTable.Rows[indxRow].Cells[2].Value = null;
			}
		}

		/// <summary>
		/// add a 3rd layer (IsTIR OR?? checkBox2addMetal.Checked)
		/// </summary>
		private void AddLayer3()
		{
			var nk2Row = dataGridView2n.Rows[0]; // take the first layer's row
			dataGridView2n.Rows.Add(CloneWithValues(nk2Row));
			dataGridView2n.Rows[2].Visible = true; // make visible

			string n3DefaultStringRI = P12.ReadSetting("n3") ?? "TiO2.nk";
			P12.frm1.DefaultEntries(n3DefaultStringRI, dataGridView2n, 2);

			// mark the row as auxiliary
			dataGridView2n.Rows[2].DefaultCellStyle.BackColor = SystemColors.Info;
			return;
		}

		/// <summary>
		/// Populate list of entry names for formulas with .slmr|.drd
		/// </summary>
		public List<string> PopulateEntryNamesDispFormula(string formulaDirName)
		{
			List<string> listEntryNames =
				Directory.EnumerateFiles(formulaDirName, "*", SearchOption.AllDirectories)
					.Select(Path.GetFileName)
					.ToList();
			listEntryNames.Sort();
			return listEntryNames;
		}
		#endregion
		#region OCS_FORM1
		/// <summary>
		/// Populate list of entry names from ZIP
		/// </summary>
		private List<string> PopulateEntryNamesRIzip(string zipFileName)
		{
			var entryNames = new List<string>();
			using (FileStream zipToOpen = File.OpenRead(zipFileName))
			using (ZipArchive archive = new ZipArchive(zipToOpen, ZipArchiveMode.Read))
			{
				foreach (ZipArchiveEntry entry in archive.Entries)
				{
					if (entry.FullName.EndsWith(".nk", StringComparison.OrdinalIgnoreCase))
					{
						entryNames.Add(entry.Name);
					}
				}
			}
			entryNames.Sort();
			return entryNames;
		}

		/// <summary>
		/// find optimal ρ0 for PCSM: θ_PCSM = arcsin(ρ_PCSM/n0)
		///  where ρ_PCSM = { (SiO2-PCSM: n0_visible = 1.4612), (ampi-SiTiO-PCSM: n0_visible = 1.6341) }
		///  → m is an optimal value for ρ0 → n1 < ρ0 < n2
		/// </summary>
		private void checkBox4lmbd4_CheckedChanged(object sender, EventArgs e)
		{
			string[] ne = dataGridView4ne.Rows[0].Cells[0].Value.ToString().Split(Form0MDIMain.char4Split, StringSplitOptions.RemoveEmptyEntries);
			string[] n1 = dataGridView2n.Rows[0].Cells[0].Value.ToString().Split(Form0MDIMain.char4Split, StringSplitOptions.RemoveEmptyEntries);
			string[] n2 = dataGridView2n.Rows[1].Cells[0].Value.ToString().Split(Form0MDIMain.char4Split, StringSplitOptions.RemoveEmptyEntries);
			string[] n3 = dataGridView2n.Rows.Count > 2 ? dataGridView2n.Rows[2].Cells[0].Value.ToString().Split(Form0MDIMain.char4Split, StringSplitOptions.RemoveEmptyEntries) : n1; // the n₃ row exists when ρ > nₑ
			if (checkBox4lmbd4.Checked)
			{
				// Only one of the two thickness modes can be active; setting the other checkbox
				// re-enters its handler, which does nothing when unchecked.
				checkBox4optimalD1D2.Checked = false;
				if (str2dbl(n1[0]) < str2dbl(textBox4Rho.Text) || str2dbl(n2[0]) < str2dbl(textBox4Rho.Text))
				{
					MessageBox.Show(" TIR inside a layer!\n ρ must be less than RIs n₁ and n₂", "Total Internal Reflection", MessageBoxButtons.OK, MessageBoxIcon.Error);
					// ρ is reset to 0.999 of the smaller layer index so that both layers stay
					// below total internal reflection; for n1 = 1.46 that gives 1.4585.
					double m = 0.999 * Math.Min(str2dbl(n1[0]), str2dbl(n2[0]));
					textBox4Rho.Text = m.ToString();
					this.textBox4Rho_TextChanged(null, null);
					textBox4Rho.SelectAll();
					checkBox4lmbd4.Checked = false;
					return;
				}
				ILArray<double> found_d123 = (ILArray<double>)Find_d123(textBox4Lambda.Text, textBox4Rho.Text, ne[0], n1[0], n2[0], n3[0], true, null, 200);
				d12 = P12.frm0.ILArrayTo1DSystemArray<double>(found_d123);
				MessageBox.Show($" at the current λ, ρ, n₁ and n₂,\n the quarter-wavelength layer's thickness, which is: \n" +
					$" d_(λ ̷ ₄) = λ/[4 sqrt(n² - ρ²)], \n for the corresponding n₁ and n₂, is equal to: " +
					$"\n d₁= " + d12[0].ToString("0.##", CultureInfo.InvariantCulture) + " nm \n" +
					$" d₂= " + d12[1].ToString("0.##", CultureInfo.InvariantCulture) + " nm \n", "Results for d", MessageBoxButtons.OK, MessageBoxIcon.Information);
				RadioButton checkedButton = panel4polarization.Controls.OfType<RadioButton>().FirstOrDefault(r => r.Checked);
				richTextBox1.Text += "the quarter-wavelength layer's thicknesses: \n" +
					" d₁= " + d12[0].ToString("0.##", CultureInfo.InvariantCulture) + " nm \n" +
					" d₂= " + d12[1].ToString("0.##", CultureInfo.InvariantCulture) + " nm \n" +
					" d₃(M=0) = " + d12[2].ToString("0.##", CultureInfo.InvariantCulture) + " nm;\n" +
					" d₃(M=1) = " + d12[3].ToString("0.##", CultureInfo.InvariantCulture) + " nm;\n" +
					" d₃(M=2) = " + d12[4].ToString("0.##", CultureInfo.InvariantCulture) + " nm;\n ";
				PrintOutputValues(ne, checkedButton);
			}
		}

		/// <summary>
		/// find optimal ρ0 for PCSM: θ_PCSM = arcsin(ρ_PCSM/n0)
		///  where ρ_PCSM = { (SiO2-PCSM: n0_visible = 1.4612), (ampi-SiTiO-PCSM: n0_visible = 1.6341) }
		///  → m is an optimal value for ρ0 → n1 < ρ0 < n2
		/// </summary>
		private void checkBox4optimalD1D2_CheckedChanged(object sender, EventArgs e)
		{
			if (checkBox4optimalD1D2.Checked)
			{
				checkBox4lmbd4.Checked = false;

				string[] ne = dataGridView4ne.Rows[0].Cells[0].Value.ToString().Split(Form0MDIMain.char4Split, StringSplitOptions.RemoveEmptyEntries);
				string[] n1 = dataGridView2n.Rows[0].Cells[0].Value.ToString().Split(Form0MDIMain.char4Split, StringSplitOptions.RemoveEmptyEntries);
				string[] n2 = dataGridView2n.Rows[1].Cells[0].Value.ToString().Split(Form0MDIMain.char4Split, StringSplitOptions.RemoveEmptyEntries);
				string[] n3 = dataGridView2n.Rows.Count > 2 ? dataGridView2n.Rows[2].Cells[0].Value.ToString().Split(Form0MDIMain.char4Split, StringSplitOptions.RemoveEmptyEntries) : n1; // the n₃ row exists when ρ > nₑ
				if (str2dbl(n1[0]) < str2dbl(textBox4Rho.Text) || str2dbl(n2[0]) < str2dbl(textBox4Rho.Text))
				{
					MessageBox.Show(" TIR inside a layer!\n ρ must be less than RIs n₁ and n₂", "Total Internal Reflection", MessageBoxButtons.OK, MessageBoxIcon.Error);
					double m = 0.999 * Math.Min(str2dbl(n1[0]), str2dbl(n2[0]));
					textBox4Rho.Text = m.ToString();
					this.textBox4Rho_TextChanged(null, null);
					textBox4Rho.SelectAll();
					checkBox4optimalD1D2.Checked = false;
					return;
				}
				ILArray<double> found_d123 = (ILArray<double>)Find_d123(textBox4Lambda.Text, textBox4Rho.Text, ne[0], n1[0], n2[0], n3[0], false, null, 200);
				// The second call passes the first result, so the scan is narrowed to ±2 % around
				// it and the answer gets finer.
				ILArray<double> found_d123_2 = (ILArray<double>)Find_d123(textBox4Lambda.Text, textBox4Rho.Text, ne[0], n1[0], n2[0], n3[0], false, found_d123, 200);
				d12 = P12.frm0.ILArrayTo1DSystemArray<double>(found_d123_2);
				RadioButton checkedButton = panel4polarization.Controls.OfType<RadioButton>().FirstOrDefault(r => r.Checked);
				richTextBox1.Text += "optimal layer's thicknesses: \n" +
					" d₁= " + d12[0].ToString("0.##", CultureInfo.InvariantCulture) + " nm \n" +
					" d₂= " + d12[1].ToString("0.##", CultureInfo.InvariantCulture) + " nm \n" +
					" d₃(M=0) = " + d12[2].ToString("0.##", CultureInfo.InvariantCulture) + " nm;\n" +
					" d₃(M=1) = " + d12[3].ToString("0.##", CultureInfo.InvariantCulture) + " nm;\n" +
					" d₃(M=2) = " + d12[4].ToString("0.##", CultureInfo.InvariantCulture) + " nm;\n ";
				PrintOutputValues(ne, checkedButton);
			}
		}

		/// <summary>
		/// output found d₁, d₂ for step2 configuration
		/// </summary>
		private void PrintOutputValues(string[] ne, RadioButton checkedButton)
		{
			if (checkBox2addMetal.Checked && checkBox4LRSPP.Checked)
			{
				richTextBox1.Text += "[+" + textBox4metalThickness.Text + " nm metal nanolayer]\n" +
					" (" + checkedButton.Text + ")\n" + "\n";
			}
			else
			{
				richTextBox1.Text += "(" + checkedButton.Text + ")\n" + "\n";
			}
			richTextBox1.BackColor = SystemColors.Window;
			button2Next.BackColor = SystemColors.InactiveCaption;
			button2Next.Enabled = true;
			// Check if ρ exceeds the RI of the external media
			bool isN0Rho = str2dbl(textBox4Rho.Text) > str2dbl(ne[0]);
			listBox4d3select.Enabled = isN0Rho; // Allow only if PCSM
			// The d3 list is shown only when fewer than three entries of d12 are zero; in the
			// quarter-wave or PCSW case d3 entries stay zero.
			if (d12.Where(nn => nn == 0).ToArray().Length < 3)
			{
				listBox4d3select.Visible = true;
				label4d3.Visible = true;
				listBox4d3select.Items.Clear();
				for (int i = 0; i < 3; i++)
				{
					listBox4d3select.Items.Insert(i, d12[i + 2].ToString("0.##", CultureInfo.InvariantCulture));
				}
				// Backwards, so that item i still lines up with d12[i + 2] after a removal.
				for (int i = listBox4d3select.Items.Count - 1; i >= 0; i--)
				{
					if (d12[i + 2] < 0)
					{
						listBox4d3select.Items.RemoveAt(i);
					}
				}
				if (listBox4d3select.Items.Count > 0) listBox4d3select.SetSelected(0, true);
				else button2Next.Enabled = false; // no d₃ ≥ 0 for this n₃, so Step 2 would get no top-layer thickness
			}
		}

		/// <summary>
		/// Find new d1 and d2 for ne(λ₀), n1(λ₀), n2(λ₀), ρ = m(λ₀).
		/// [approximate by adding to boundaries the values ± 2%]
		/// </summary>
		ILRetArray<double> Find_d123(string lambda0, string rho0, string ne0, string n10, string n20, string n30, bool lmbd4 = false, ILInArray<double> d12firstApprox = null, int nPoints = 200)
		{
			var CalcParams = new CalcParamsStruct();

			ILArray<double> lambda = str2dbl(lambda0);
			ILArray<double> rho = str2dbl(rho0);
			ILArray<double> ne = str2dbl(ne0);
			ILArray<double> n1 = str2dbl(n10);
			ILArray<double> n2 = str2dbl(n20);
			ILArray<double> n3 = str2dbl(n30);
			ILArray<double> found_d123 = zeros(5, 1);

			//The approximative search improves next: // fixes error when Acr or PC-1 substrate
			ILArray<double> dq1 = lambda / (4 * sqrt(n1 * n1 - rho * rho));  // approximation
			ILArray<double> dq2 = lambda / (4 * sqrt(n2 * n2 - rho * rho));  // approximation
			// The quarter-wave values are nudged off the exact value by 1e-5 in opposite
			// directions for the two layers; for n2 > n1, d1 shrinks by the factor 0.99999 and d2
			// grows by 1.00001.
			ILArray<double> approxFactorMul = (bool)(n2 > n1) ? 0.99999 : 1.00001;
			ILArray<double> approxFactorDiv = 2 - approxFactorMul;
			ILArray<double> append_q1 = approxFactorMul * dq1;
			ILArray<double> append_q2 = approxFactorDiv * dq2;
			// For a quarter-wave request below the external index, only d1 and d2 are filled, and
			// entries 2..4 stay zero.
			if (lmbd4 && (bool)(rho < ne))
			{
				found_d123[0] = append_q1;
				found_d123[1] = append_q2;
				return found_d123;
			}
			ILArray<complex> lambda_c = tocomplex(lambda);
			CalcParams.rho = tocomplex(rho);
			ILArray<complex> ne_c = tocomplex(ne);
			ILArray<complex> n1_c = tocomplex(n1);
			ILArray<complex> n2_c = tocomplex(n2);
			ILArray<complex> n3_c = tocomplex(n3);
			// Order matters: indices 0..3 are n1, n2, n3, ne, and the s/p assignment below reads Z
			// and Zp in that order.
			ILArray<complex> n123e = zeros<complex>(new ILSize(4, 1));
			n123e[0] = n1_c;
			n123e[1] = n2_c;
			n123e[2] = n3_c;
			n123e[3] = ne_c;
			// k0 = 2π/λ; λ is in nm here, so all thicknesses that follow are in nm too.
			CalcParams.k0 = tocomplex(2 * pi) / lambda_c;  // wave number in empty space
			CalcParams.ky = CalcParams.rho * CalcParams.k0;  // wave number along layer (Y-axis)
			CalcParams.k1z = sqrt(n1_c * n1_c * CalcParams.k0 * CalcParams.k0 - CalcParams.ky * CalcParams.ky);
			CalcParams.k2z = sqrt(n2_c * n2_c * CalcParams.k0 * CalcParams.k0 - CalcParams.ky * CalcParams.ky);
			CalcParams.k3z = sqrt(n3_c * n3_c * CalcParams.k0 * CalcParams.k0 - CalcParams.ky * CalcParams.ky);
			ILArray<complex> Z = zeros<complex>(new ILSize(4, 1));
			ILArray<complex> Zp = zeros<complex>(new ILSize(4, 1));
			ILArray<complex> theta = zeros<complex>(new ILSize(4, 1));
			for (int i = 0; i < 4; i++)
			{
				// For ρ > n, asin returns a complex angle, which gives evanescent fields in that
				// medium without a separate case.
				theta[i] = asin(CalcParams.rho / n123e[i]);
				// For s-polarization the impedance is 1/(n cos θ); p-polarization uses cos θ / n
				// in Zp, selected below by the radio buttons.
				Z[i] = pow(n123e[i] * cos(theta[i]), tocomplex(-1.0));
				Zp[i] = cos(theta[i]) / n123e[i];
			}

			if (radio4s_pol.Checked)
			{
				CalcParams.Z1 = Z[0];
				CalcParams.Z2 = Z[1];
				CalcParams.Z3 = Z[2];
				CalcParams.Z_e = Z[3];
			}
			else // radio4p_pol.Checked
			{
				CalcParams.Z1 = Zp[0];
				CalcParams.Z2 = Zp[1];
				CalcParams.Z3 = Zp[2];
				CalcParams.Z_e = Zp[3];
			}
			using (ILScope.Enter(d12firstApprox))
			{
				ILArray<double> d1 = 0.0, d2 = 0.0;
				if (!lmbd4)
				{
					ILArray<double> d1lin, d2lin;
					string plotTitle;
					if (isnull(d12firstApprox))
					{
						// The first pass scans from a quarter to twice the nudged quarter-wave
						// thickness; with append_q1 = 100 nm and 200 points that is 25 to 200 nm
						// in steps of about 0.88 nm.
						d1lin = linspace(append_q1 / 4, 2 * append_q1, nPoints);
						d2lin = linspace(append_q2 / 4, 2 * append_q2, nPoints);
						plotTitle = "maxAttenuation per length";
					}
					else
					{
						// The second pass refines within ±2 % of the first result; for d1 = 120 nm
						// that is 117.6 to 122.4 nm, steps of about 0.024 nm.
						d1lin = linspace(d12firstApprox[0] * 0.98, 1.02 * d12firstApprox[0], nPoints);
						d2lin = linspace(d12firstApprox[1] * 0.98, 1.02 * d12firstApprox[1], nPoints);
						plotTitle = "maxAttenuation per length (enlarged view)";
					}
					ILArray<double> d2mesh = 0.0;
					ILArray<double> d1mesh = meshgrid(d1lin, d2lin, d2mesh);
					ILArray<complex> d1_c = tocomplex(d1mesh);
					ILArray<complex> d2_c = tocomplex(d2mesh);
					ILArray<complex> Z_pc = tocomplex(0.0);
					// meshgrid writes the d2 mesh into d2mesh, so d1_c and d2_c are the d1 and d2 meshes;
					// CalcZpc writes Z_pc through its out argument; the plotted expression below relies
					// on this pairing.
					ILArray<complex> calculated_Z_pc = CalcZpc(ref CalcParams, d1_c, d2_c, false, Z_pc);   // 2. calculation
					// IL Log-plot:
					ILArray<double> Z_plot = abs(log(abs(((CalcParams.Z2 + Z_pc) * (CalcParams.Z1 + calculated_Z_pc)) * exp(imUnit * (CalcParams.k2z * d2_c + CalcParams.k1z * d1_c)) / ((calculated_Z_pc + CalcParams.Z2) * (Z_pc + CalcParams.Z1))))) / (d1mesh + d2mesh);
					// The first and last rows and columns are dropped; this shifts every index by
					// one, which is why d1lin and d2lin are read at iBestD1 + 1 and iBestD2 + 1 below.
					Z_plot = Z_plot[r(1, end - 1), r(1, end - 1)]; // remove border line artefacts
					ILArray<double> iBestD1 = 0.0, iBestD2 = 0.0;
					// The inner max takes column maxima and the outer call writes the index of the
					// best column into iBestD1, giving the d1 position.
					max(max(Z_plot), iBestD1);
					// Within the best column, iBestD2 receives the row index of the maximum, giving
					// the d2 position.
					max(Z_plot[full, iBestD1], iBestD2);
					// Mesh columns follow d1lin and rows follow d2lin, so the column index selects
					// d1 and the row index selects d2.
					d1 = d1lin[iBestD1 + 1];   // [d1; d2]: 1st index by columns, 2nd index by rows
					d2 = d2lin[iBestD2 + 1];
					ILArray<double> d4imgAx = zeros(1, 6);
					d4imgAx[0] = d1lin[0]; d4imgAx[2] = d1lin[end];
					d4imgAx[1] = d1;
					d4imgAx[4] = d2;
					d4imgAx[3] = d2lin[0];
					d4imgAx[5] = d2lin[end];
					// The map's X axis is d₂ (rows of Z_plot) and its Y axis d₁; the grids lose the same border as Z_plot.
					P12.frm0.ShowImageInNewForm(plotTitle, (d2lin[r(1, end - 1)], d1lin[r(1, end - 1)], Z_plot, null), true, d4imgAx.ToSystem(), null, true);
				}
				// Below the external index no top layer is needed, so the d3 entries stay zero;
				// PrintOutputValues counts these zeros to hide the d3 list.
				if ((bool)(rho < ne)) // PCSW
				{
					found_d123[0] = d1;
					found_d123[1] = d2;
					return found_d123;
				}
				bool withMetal = checkBox2addMetal.Checked && checkBox4LRSPP.Checked;
				ILArray<complex> d3;
				if (lmbd4) // Search for d3 at the quarter-wavelength d1, d2: d_λ_4 = λ/[4 sqrt(n² - ρ²)]
				{
					found_d123[0] = append_q1;
					found_d123[1] = append_q2;
					// isPlus is true exactly when d1 is below its quarter-wave value or d2 is
					// above its quarter-wave value, but not both at once; this decides the root
					// branch passed to CalcD3.
					bool isPlus = (bool)((found_d123[0] < dq1) != (found_d123[1] > dq2));
					// altSign inverts the chosen branch; it is only toggled through the hidden
					// checkbox shown after pressing A.
					if (altSign)
					{
						d3 = (withMetal)
							? CalcD3(ref CalcParams, tocomplex(append_q1), tocomplex(append_q2), !isPlus, withMetal)
							: CalcD3(ref CalcParams, tocomplex(append_q1), tocomplex(append_q2), !isPlus, false);
					}
					else
					{
						d3 = (withMetal)
							? CalcD3(ref CalcParams, tocomplex(append_q1), tocomplex(append_q2), isPlus, withMetal)
							: CalcD3(ref CalcParams, tocomplex(append_q1), tocomplex(append_q2), isPlus, false);
					}
				}
				else
				{
					found_d123[0] = d1;
					found_d123[1] = d2;
					bool isPlus = (bool)((found_d123[0] < dq1) != (found_d123[1] > dq2));
					if (altSign)
					{
						d3 = (withMetal)
							? CalcD3(ref CalcParams, tocomplex(d1), tocomplex(d2), !isPlus, withMetal)
							: CalcD3(ref CalcParams, tocomplex(d1), tocomplex(d2), !isPlus, false);
					}
					else
					{
						d3 = (withMetal)
							? CalcD3(ref CalcParams, tocomplex(d1), tocomplex(d2), isPlus, withMetal)
							: CalcD3(ref CalcParams, tocomplex(d1), tocomplex(d2), isPlus, false);
					}
				}
				// d3 is complex; only the real part is kept for the three orders M = 0, 1, 2.
				found_d123[2] = todouble(d3[0]);
				found_d123[3] = todouble(d3[1]);
				found_d123[4] = todouble(d3[2]);
				return found_d123;
			}
		}

		/// <summary>
		/// impedance Z_pc of the 1D PC for layer thicknesses d1, d2 (the root sign is chosen by isPlus);
		/// if out_Z_pc is given, it receives Z_pc and the impedance seen through the first layer is returned
		/// </summary>
		private static ILRetArray<complex> CalcZpc(ref CalcParamsStruct p, ILInArray<complex> d1in, ILInArray<complex> d2in, bool isPlus, ILOutArray<complex> out_Z_pc = null)
		{
			using (ILScope.Enter(d1in, d2in))
			{
				ILArray<complex> d1 = d1in;
				ILArray<complex> d2 = d2in;
				ILArray<complex> tan1 = tan(p.k1z * d1);
				ILArray<complex> tan2 = tan(p.k2z * d2);
				ILArray<complex> dZ2 = p.Z2 * p.Z2 - p.Z1 * p.Z1;
				// The discriminant is complex, so sqrt here returns the principal complex root;
				// flipping sgn is the only way the other branch is reached.
				ILArray<complex> discr = tocomplex(-4.0) * p.Z1 * p.Z2 * (p.Z2 * tan1 + p.Z1 * tan2) * (p.Z1 * tan1 + p.Z2 * tan2)
					+ pow(dZ2 * tan1 * tan2, tocomplex(2.0));
				ILArray<complex> sgn = isPlus ? tocomplex(1.0) : tocomplex(-1.0);
				// Z_pc is one root of a quadratic; sgn picks which square-root branch is used, so
				// the same d1, d2 give two different impedances depending on isPlus.
				ILArray<complex> Z_pc = (-imUnit / 2) * (dZ2 * tan2 * tan1 + sgn * sqrt(discr)) / (p.Z2 * tan1 + tan2 * p.Z1);
				if (isnull(out_Z_pc))
				{
					return Z_pc;
				}
				out_Z_pc.a = Z_pc;
				// When out_Z_pc is supplied, the caller gets Z_pc through it and the return value
				// is Z_pc transformed through one layer of thickness d1 with impedance Z1.
				return p.Z1 * (Z_pc - imUnit * p.Z1 * tan1) / (p.Z1 - imUnit * Z_pc * tan1);
			}
		}

		/// <summary>
		/// thickness d₃ of the top layer for the orders M = 0, 1, 2 (optionally with a metal nanolayer on top)
		/// </summary>
		private ILRetArray<complex> CalcD3(ref CalcParamsStruct p, ILInArray<complex> d1in, ILInArray<complex> d2in, bool isPlus, bool isMetal = false)
		{
			using (ILScope.Enter(d1in, d2in))
			{
				ILArray<complex> d1 = d1in;
				ILArray<complex> d2 = d2in;
				ILArray<complex> Z_pc = CalcZpc(ref p, d1, d2, isPlus);
				// M = [0, 1, 2]; each order adds π/k3z to d3, so the three returned thicknesses
				// differ by one half-period of the wave in layer 3.
				ILArray<complex> M = counter<complex>(0.0, 1.0, new ILSize(3, 1));
				if (isMetal)
				{
					ILArray<complex> dm = tocomplex(str2dbl(textBox4metalThickness.Text));
					string[] nmStr = dataGridView2n.Rows[3].Cells[0].Value.ToString().Split(Form0MDIMain.char4Split, StringSplitOptions.RemoveEmptyEntries);
					// Metal row text is parsed as "n + i×k"; the third token starts with "i×", so
					// its first two characters are removed before parsing k.
					ILArray<complex> nm = tocomplex(str2dbl(nmStr[0]) + imUnit * str2dbl(nmStr[2].Remove(0, 2)));
					ILArray<complex> Zm = cos(asin(p.rho / nm)) / nm;
					ILArray<complex> kmz = sqrt(nm * nm * p.k0 * p.k0 - p.ky * p.ky);
					ILArray<complex> tanM = tan(kmz * dm);
					// The external medium impedance is carried through the metal film of thickness
					// dm, so the top layer sees this load instead of Z_e.
					ILArray<complex> Z_load = Zm * (p.Z_e - imUnit * Zm * tanM) / (Zm - imUnit * p.Z_e * tanM);
					return (tocomplex(pi) * M + atan(-imUnit * p.Z3 * (Z_pc + Z_load) / (p.Z3 * p.Z3 + Z_load * Z_pc))) / p.k3z;
				}
				// d3 is picked so that the phase through layer 3 matches the PC impedance to the
				// external impedance; arctan gives the base solution and πM adds the higher
				// orders.
				return (tocomplex(pi) * M + atan(-imUnit * p.Z3 * (Z_pc + p.Z_e) / (p.Z3 * p.Z3 + p.Z_e * Z_pc))) / p.k3z;
			}
		}
		#endregion
		#region ROTATETABLE_FORM1
		public void ShowRowsLayerInput(DataGridView dataGridView, List<string> defaultEntries4nk)
		{
			foreach (string defaultStringRI in defaultEntries4nk)
			{
				var i = defaultEntries4nk.IndexOf(defaultStringRI);
				dataGridView.Rows.Add(AddRowWithComboBoxCell(defaultEntries4nk[i]));
			}
		}

		public DataGridViewRow AddRowWithComboBoxCell(string defaultValueName4nk)
		{
			var row = new DataGridViewRow();
			row.Cells.Add(new DataGridViewTextBoxCell()); // index 0 = n2
			var cellRI = new DataGridViewComboBoxCell
			{
				DataSource = entryNamesRIzip
			};
			row.Cells.Add(cellRI);     // index 1 = name4nk
			row.Cells[1].ValueType = typeof(string);
			var idx1_ne = entryNamesRIzip.IndexOf(defaultValueName4nk);
			row.Cells[1].Value = entryNamesRIzip[idx1_ne];
			var cellFS = new DataGridViewComboBoxCell
			{
				DataSource = entryNamesDispFormula
			};
			row.Cells.Add(cellFS);    // index 2 = name.slmrdrdasf
			return row;
		}
		#endregion
		#region LINKS
		private void linkLabel2paper3_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			this.linkLabel2paper3.LinkVisited = true;
			Process.Start("cmd", "/c start https://doi.org/10.1088/1367-2630/12/9/093006");
		}

		private void linkLabel2paper1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			this.linkLabel2paper1.LinkVisited = true;
			Process.Start("cmd", "/c start https://doi.org/10.3390/coatings12101489");
			Process.Start("cmd", "/c start Docs\\coatings-12-01489-v2.pdf");
		}

		private void linkLabel2paper2_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			this.linkLabel2paper2.LinkVisited = true;
			Process.Start("cmd", "/c start https://doi.org/10.1016/j.photonics.2020.100788");
		}
		#endregion
		#region HANDLERS_FORM1
		/// <summary>
		/// LRSP (Long-Range Surface Plasmons) propagating along a metal nanolayer inside PC?
		/// </summary>
		private void checkBox4LRSPP_CheckedChanged(object sender, EventArgs e)
		{
			double rhoLRSP = 0;
			if (checkBox4LRSPP.Checked)
			{
				// LRSP requires p-polarization, so s-polarization is switched off and locked.
				radio4s_pol.Checked = false;
				radio4s_pol.Enabled = false;
				radio4p_pol.Checked = true;
				string[] neStr = dataGridView4ne.Rows[0].Cells[0].Value.ToString().Split(Form0MDIMain.char4Split, StringSplitOptions.RemoveEmptyEntries);
				double currNe = str2dbl(neStr[0]),
					wavelen = str2dbl(textBox4Lambda.Text),
					mThickness = str2dbl(textBox4metalThickness.Text);
				// ρ = ne(1 + 2(ne π dm / (2λ))²); for ne = 1.5, dm = 8 nm, λ = 739 nm this gives
				// about 1.5020.
				rhoLRSP = currNe * (1 + 2 * Math.Pow(currNe * Math.PI * mThickness / (2 * wavelen), 2)); // (PHYS_STATUS_SOLID_G1) p.191
				MessageBox.Show($" at the current λ = {textBox4Lambda.Text} nm, nₑ = {neStr[0]} and dₘ = {textBox4metalThickness.Text} nm \n" +
					$"  ρ₁ ̷ ₂ = nₑ + 2nₑ³[(π dₘ)/(2λ)]² = {rhoLRSP.ToString("0.#####", CultureInfo.InvariantCulture)}",
					"optimal ρ for propagation along metal nanofilm", MessageBoxButtons.OK, MessageBoxIcon.Information);
				textBox4Rho.Text = rhoLRSP.ToString("0.#####", CultureInfo.InvariantCulture);
				textBox4Rho.BackColor = Color.Lime;
				checkBox2addMetal.Visible = true;
				checkBox2addMetal.Enabled = true;
				AddLayer3();
				// AddLayer3 must run first so row 2 exists; checking the box then inserts the
				// metal row at index 3, which CalcD3 reads.
				checkBox2addMetal.Checked = true;
				return;
			}
			radio4s_pol.Enabled = true;
			checkBox2addMetal.Checked = false;
		}

		/// <summary>
		/// string to double conv.
		/// </summary>
		public double str2dbl(string str)
		{
			// A comma is accepted as the decimal separator; with invariant culture "1,5" becomes
			// 1.5.
			if (!double.TryParse(str.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out double str2dbl_value))
			{
				MessageBox.Show("Insert double value, instead of '" + str + "'", "wrong format", MessageBoxButtons.OK, MessageBoxIcon.Error);
				// On a parse failure the caller still gets a number, 1.010101, after the message,
				// so calculations go on with that value.
				str2dbl_value = 1.010101;
			}
			return str2dbl_value;
		}

		// NOTE: This next function is the key to getting the grid's data dirty state committed when the user clicks a checkbox
		public void dataGridViewAny_CurrentCellDirtyStateChanged(object sender, EventArgs e)
		{
			DataGridView dataGridView = sender as DataGridView;
			if (dataGridView.IsCurrentCellDirty)
			{
				// Committing on dirty state makes checkbox clicks raise CellValueChanged at once
				// instead of after focus leaves the cell.
				dataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
			}
		}

		/// <summary>
		/// User chooses RIs in a row
		/// </summary>
		public void dataGridViewAny_CellValueChanged(object sender, DataGridViewCellEventArgs e)
		{   // This is called any time a value is changed or a checkbox is checked or unchecked
			button2Next.Enabled = false;
			button2Next.BackColor = SystemColors.Control;

			listBox4d3select.Enabled = false;

			DataGridView senderGrid = sender as DataGridView;
			// Column indices: 0 is the "n + i×k" text, 1 the .nk dataset, 2 the formula file and 3
			// the formula checkbox.
			switch (senderGrid.Columns[e.ColumnIndex].Index)
			{
				case 3: // true or false
					DataGridViewComboBoxCell cellRI = ((DataGridViewComboBoxCell)senderGrid.Rows[e.RowIndex].Cells[1]);
					DataGridViewComboBoxCell cellFS = ((DataGridViewComboBoxCell)senderGrid.Rows[e.RowIndex].Cells[2]);
					var value = ((DataGridViewCheckBoxCell)senderGrid.Rows[e.RowIndex].Cells[3]).Value;
					// Exactly one of the dataset and formula combos is active; the other is
					// emptied and made read-only, and the active one defaults to the last item of its
					// DataSource (Mono does not fill Items from a DataSource).
					if ((bool)value == true)
					{
						cellRI.Value = null; // make it empty
						cellRI.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
						cellRI.ReadOnly = true;
						cellFS.DisplayStyle = DataGridViewComboBoxDisplayStyle.ComboBox;
						cellFS.ReadOnly = false;
						cellFS.Value = ((List<string>)cellFS.DataSource).Last();
					}
					else //(false == value)
					{
						cellRI.DisplayStyle = DataGridViewComboBoxDisplayStyle.ComboBox;
						cellRI.ReadOnly = false;
						cellRI.Value = ((List<string>)cellRI.DataSource).Last();
						cellFS.Value = null; // make it empty
						cellFS.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
						cellFS.ReadOnly = true;
					}
					break;
				case 2: // to convert data from .slmr or .drd or .gnt file:
						// reprocess text fields with the new value (convert to "n + i*k" value):
					DataGridViewComboBoxCell cell4slmr_drd = ((DataGridViewComboBoxCell)senderGrid.Rows[e.RowIndex].Cells[2]);
					if (cell4slmr_drd.Value != null)
					{
						ILArray<double> formulaCoeffs; //global coefficients from the Sellmeier file or Drude file
						string ext = Path.GetExtension(cell4slmr_drd.Value.ToString());
						double[] print_nVals = { 0 };
						double[] print_kVals = { 0 };
						switch (ext)
						{
							case ".slmr":
								{
									formulaCoeffs = P12.frm0.ReadSlmrDrdFile("Resources\\calcRI\\" + cell4slmr_drd.Value.ToString()); // "SiO2.slmr"
									// Sellmeier and Drude take λ in µm, so the nm value is divided
									// by 1000.
									ILArray<double> nri = P12.frm0.Sellmeier(str2dbl(textBox4Lambda.Text) / 1000, formulaCoeffs);
									nri.ExportValues(ref print_nVals);
								}
								break;
							case ".drd":
								{
									formulaCoeffs = P12.frm0.ReadSlmrDrdFile("Resources\\calcRI\\" + cell4slmr_drd.Value.ToString());
									// Drude gives the permittivity, so the square root turns it
									// into a complex index.
									ILArray<complex> n12 = sqrt(P12.frm0.Drude(str2dbl(textBox4Lambda.Text) / 1000, formulaCoeffs));
									ILArray<double> n12real = real(n12);
									ILArray<double> n12imag = imag(n12);
									n12real.ExportValues(ref print_nVals);
									n12imag.ExportValues(ref print_kVals);
									break;
								}
							case ".gnt":
								List<string> tabulatedData = [];
								P12.frm0.ReadGarnettFile("Resources\\calcRI\\" + cell4slmr_drd.Value.ToString(), ref tabulatedData);
								ILArray<complex> n_complex = P12.frm0.MaxwellGarnett(str2dbl(textBox4Lambda.Text) / 1000, tabulatedData);
								ILArray<double> n_real = real(n_complex);
								ILArray<double> n_imag = imag(n_complex);
								n_real.ExportValues(ref print_nVals);
								n_imag.ExportValues(ref print_kVals);
								break;
							default:
								MessageBox.Show("Incorrect file extention (use '.slmr' '.drd' or '.gnt')", "wrong extention", MessageBoxButtons.OK, MessageBoxIcon.Error);
								break;
						}
						// The cell text format "n + i×k" is what the splitting code elsewhere
						// expects: token 0 is n, token 2 is "i×k".
						senderGrid.Rows[e.RowIndex].Cells[0].Value = $"{print_nVals[0].ToString("0.####", CultureInfo.InvariantCulture)} + i×{print_kVals[0].ToString("0.####", CultureInfo.InvariantCulture)}";
						senderGrid.Rows[e.RowIndex].Cells[0].Tag = null;  // remove tag for making textbox editable
					}
					break;
				case 1: // to convert data from .nk file: take correct values and reprocess text fields with the new value (convert to "n + i*k" value)
					DataGridViewComboBoxCell cell4nk = ((DataGridViewComboBoxCell)senderGrid.Rows[e.RowIndex].Cells[1]);
					if (cell4nk.Value != null)
					{
						using (FileStream zipToOpen = File.OpenRead("Resources\\allRI.zip"))
						using (ZipArchive archive = new ZipArchive(zipToOpen, ZipArchiveMode.Read))
						using (Stream reader = archive.GetEntry(cell4nk.Value.ToString()).Open())
						using (StreamReader sr = new StreamReader(reader))
						{
							double[] n_k = new double[2]; // {n_found, k_found}
							ILArray<double> ILnk = P12.frm0.FindRIatCurrentLambda(sr, textBox4Lambda.Text);
							ILnk.ExportValues(ref n_k);
							senderGrid.Rows[e.RowIndex].Cells[0].Value = $"{n_k[0].ToString("0.####", CultureInfo.InvariantCulture)} + i×{n_k[1].ToString("0.####", CultureInfo.InvariantCulture)}";
							senderGrid.Rows[e.RowIndex].Cells[0].Tag = null;  // remove tag for making textbox editable
						}
					}
					break;
				case 0:
					if (senderGrid.Name == "dataGridView4ne")
					{
						textBox4Rho_TextChanged(null, null);
					}
					// Form1 handlers are also attached to the step-2 grid, so the grid name picks
					// which reaction applies.
					if (senderGrid.Name == "copyOfDataGridView2n")
					{
						P12.frm2.Title4frm2Fill(); // switch the title to a new row 
					}
					break;
			}
			senderGrid.Invalidate();
		}

		/// <summary>
		/// first global changes in λ
		/// </summary>
		private void textBox4Lambda_KeyPress(object sender, KeyPressEventArgs e)
		{
			button2Next.Enabled = false;
			button2Next.BackColor = SystemColors.Control;

			listBox4d3select.Enabled = false;

			textBox4Lambda.BackColor = Color.LightYellow;
			textBox4Lambda.ForeColor = Color.Red;
			if (e.KeyChar == (char)Keys.Return)
			{
				textBox4Lambda.BackColor = Color.Lime;
				textBox4Lambda.ForeColor = Color.Black;
				if (double.TryParse(textBox4Lambda.Text.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out double textBox4Lambda_value))
				{
					// Accepted λ lies above 1 and up to 300000 nm; out of range resets to 739.0.
					if (textBox4Lambda_value <= 1 || textBox4Lambda_value > 300000)
					{
						MessageBox.Show("λ must be in the range [1, 300\u00A0000]\u00A0nm (note that for λ\u00A0=\u00A0300\u00A0000 nm → ν\u00A0≈\u00A01\u00A0THz)", "wrong λ range", MessageBoxButtons.OK, MessageBoxIcon.Error);
						textBox4Lambda.Text = "739.0";
						return;
					}
					textBox4Lambda.Text = textBox4Lambda_value.ToString(CultureInfo.InvariantCulture);
					P12.frm2.Title4frm2Fill();
					RenewAllRows(dataGridView2n);
					if ((bool)dataGridView4ne.Rows[0].Cells[3].Value)
					{
						this.dataGridViewAny_CellValueChanged(dataGridView4ne, new DataGridViewCellEventArgs(2, 0));
					}
					else
					{
						this.dataGridViewAny_CellValueChanged(dataGridView4ne, new DataGridViewCellEventArgs(1, 0));
					}
					bool lossWasChecked = P12.frm2.checkBox4loss.Checked;
					string savedImN = P12.frm2.textBox4Im_n.Text;
					// The loss setting on step 2 is cleared while rows are recalculated and
					// restored afterwards, so the refresh reads lossless data.
					P12.frm2.textBox4Im_n.Text = "0"; // assume Spectroscopic Ellipsometry (SE) mode with extinction coefficient k = 0
					if (lossWasChecked)
					{
						P12.frm2.checkBox4loss.Checked = false;
					}
					if (P12.frm2.copyOfDataGridView2n != null && P12.frm2.copyOfDataGridView2n.RowCount > 0)
					{
						RenewAllRows(P12.frm2.copyOfDataGridView2n);
					}
					if (P12.frm2.checkBox2D.Checked)
					{
						for (int i = 0; i < P12.frm2.listDGVfor2D.Count; i++)
						{
							RenewAllRows(P12.frm2.listDGVfor2D[i]);
						}
					}
					if (lossWasChecked)
					{
						P12.frm2.checkBox4loss.Checked = lossWasChecked;
						P12.frm2.textBox4Im_n.Text = savedImN;
						P12.frm2.checkBox4loss_CheckedChanged(null, null);
					}
					P12.frm2.textBox4Im_n.Text = savedImN;
				}
				else { MessageBox.Show("Insert double from 1 to 300000", "wrong format", MessageBoxButtons.OK, MessageBoxIcon.Error); textBox4Lambda.Text = "739.0"; }
			}
		}

		/// <summary>
		/// adjust all changed rows
		/// </summary>
		private void RenewAllRows(DataGridView dataGridView)
		{
			for (int i = 0; i < dataGridView.Rows.Count; i++)
			{
				// Column 3 decides whether a row is refreshed from its formula (column 2) or from
				// its dataset (column 1).
				if ((bool)dataGridView.Rows[i].Cells[3].Value)
				{
					this.dataGridViewAny_CellValueChanged(dataGridView, new DataGridViewCellEventArgs(2, i));
				}
				else
				{
					this.dataGridViewAny_CellValueChanged(dataGridView, new DataGridViewCellEventArgs(1, i));
				}
			}
			dataGridView.Invalidate();
		}

		public void Form1_KeyDown(Object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.F1)
			{
				// The hint box runs on its own background thread, so it does not block the form.
				new Thread(() =>
				{
					Thread.CurrentThread.IsBackground = true;
					MessageBox.Show("[MouseDoubleClick] on Material (or Formula) name" + " →\r → show n(λ) and k(λ) for this Material (use [DoubleClick] on unselected text [after ESC]);\n" +
						"\n[Shift+leftMouseClick] inside Plot" + " →\r → open Plot in a separate Window;\n" +
						"\n[Ctrl+leftMouseClick] at a curve inside Plot" + " →\r → add Annotation;\n" +
						"\n[rightMouseClick] inside Plot" + " →\r → remove all Annotations;\n" +
						"\n[Shift+A] → alternative sign for search of d₃ that supports PCSW (added only for completeness - actually it is not required, the program itself finds the correct sqrt-signs)\n\n",
						"Hints", MessageBoxButtons.OK, MessageBoxIcon.Information);
				}).Start();
			}
		}
		/// <summary>
		/// for only TiO2 and FK.pdf App.H2
		/// </summary>
		private void Form1_KeyPress(Object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == (char)Keys.A)
			{
				checkBox4altSign.Enabled = true;
				checkBox4altSign.Visible = true;
			}
		}

		/// <summary>
		/// changes in dm
		/// </summary>
		private void textBox4metalThickness_KeyPress(object sender, KeyPressEventArgs e)
		{
			button2Next.Enabled = false;
			button2Next.BackColor = SystemColors.Control;
			listBox4d3select.Enabled = false;
			textBox4metalThickness.BackColor = Color.LightYellow;
			textBox4metalThickness.ForeColor = Color.Red;
			if (e.KeyChar == (char)Keys.Return)
			{
				textBox4metalThickness.BackColor = Color.Lime;
				textBox4metalThickness.ForeColor = Color.Black;
				if (double.TryParse(textBox4metalThickness.Text.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out double value))
				{
					if (value < 0 || value > 200)
					{
						MessageBox.Show("dₘ must be in the range [0, 200] nm", "wrong range", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						textBox4metalThickness.Text = "8";
						return;
					}
					textBox4metalThickness.Text = value.ToString(CultureInfo.InvariantCulture);
					return;
				}
				else
				{
					MessageBox.Show("Insert double from 0 to 200", "wrong format", MessageBoxButtons.OK, MessageBoxIcon.Error);
					textBox4metalThickness.Text = "8";
				}
			}
		}

		/// <summary>
		/// change incidence via Rho
		/// </summary>
		private void textBox4Rho_TextChanged(object sender, EventArgs e)
		{
			button2Next.Enabled = false;
			button2Next.BackColor = SystemColors.Control;

			listBox4d3select.Enabled = false;

			textBox4Rho.BackColor = Color.Lime;
			textBox4Rho.ForeColor = Color.Black;
			if (double.TryParse(textBox4Rho.Text.Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out double textBox4Rho_value))
			{
				// Outside ±1000 is rejected outright; the tighter ±n₀ check below switches the
				// form between PCSM and normal layouts.
				if (textBox4Rho_value < -1000 || textBox4Rho_value > 1000)
				{
					MessageBox.Show($" ρ must be in the range [-n₀, n₀].\n Are you sure your substrate has RI\n n₀\u00A0=\u00A0{textBox4Rho_value}?", "wrong ρ range", MessageBoxButtons.OK, MessageBoxIcon.Question);
					textBox4Rho.Text = "1.0012";
					return;
				}
				// if entered ρ is outside range → form new wallpaper with TIR beyond PCSW
				string[] ne4iden = P12.frm2.Title4frm2Fill();
				double n0 = str2dbl(ne4iden[0]);
				// |ρ| > n₀ means total internal reflection on the external side, so a third (top)
				// layer row is added if missing.
				if (textBox4Rho_value < -n0 || textBox4Rho_value > n0)
				{
					LoadNewPict("1DPC4all_Figure.png");
					label4PCSM.BackColor = Color.Beige;
					label4PCSM.Text = $" ⃰Photonic Crystal Surface Modes (PCSMs) - are electromagnetic modes that exist near and\n " +
						$"propagate along an 1D PC interface. They are bound to the interface by Total Internal Reflection \n" +
						$"(ρ = {textBox4Rho_value.ToString(CultureInfo.InvariantCulture)} > nₑ = {n0.ToString(CultureInfo.InvariantCulture)}) on the external media side and by photonic bandgap on 1D PC side.";
					checkBox4optimalD1D2.Text = "Find optimal\n d₁, d₂  and d₃";
					button2Next.Text = "To [Step 2] with\n last d₁, d₂ and d₃";
					panel_n3.Enabled = true; panel_n3.Visible = true;
					listBox4d3select.Enabled = true;

					if (dataGridView2n.Rows.Count < 3)
					{
						AddLayer3();
					}
				}
				else
				{
					LoadNewPict("1DPC4all_Figure2.png");
					label4PCSM.BackColor = SystemColors.Control;
					label4PCSM.Text = " ⃰Photonic Crystal Surface Modes (PCSMs) - are electromagnetic modes that exist near and \r\n" +
					"propagate along an 1D PC interface. They are bound to the interface by total internal reflection \r\n" +
					"(ρ > nₑ) on the external media side and by photonic bandgap (or multiple reflections) on 1D PC side.";
					checkBox4optimalD1D2.Text = "Find optimal\n d₁, d₂";
					button2Next.Text = "To [Step 2] with\n last d₁, d₂";
					panel_n3.Enabled = false; panel_n3.Visible = false;
					checkBox2addMetal.Checked = false;
					listBox4d3select.Enabled = false;
					while (dataGridView2n.Rows.Count > 2) dataGridView2n.Rows.RemoveAt(2);
				}
			}
			else
			{
				MessageBox.Show("Insert double from -n₀ to n₀", "wrong format", MessageBoxButtons.OK, MessageBoxIcon.Error);
				textBox4Rho.Text = "1.0012";
			}
		}

		/// <summary>
		/// alternative sign for the search of d₃
		/// </summary>
		private void checkBox4altSign_CheckedChanged(object sender, EventArgs e)
		{
			if (checkBox4altSign.Checked)
			{
				altSign = true;
			}
			else altSign = false;
		}

		/// <summary>
		/// Place n1|n2|n1 on top
		/// </summary>
		private void radioButton2_CheckedChanged(object sender, EventArgs e)
		{
			if (radioButton2.Checked)
			{
				if (dataGridView2n.Rows.Count > 2)
				{
					dataGridView2n.Rows.RemoveAt(2);
				}
				// Row 2 is always the top layer; it is replaced by a copy of row 1 (n₂) here, or
				// row 0 (n₁) in the other handler.
				dataGridView2n.Rows.Insert(2, CloneWithValues(dataGridView2n.Rows[1]));
				dataGridView2n.Rows[2].Visible = true; // make visible
				dataGridView2n.Rows[2].DefaultCellStyle.BackColor = SystemColors.Info;
			}
			button2Next.Enabled = false;
			button2Next.BackColor = SystemColors.Control;

			listBox4d3select.Enabled = false;

			dataGridView2n.Invalidate();
		}
		/// <summary>
		/// Place n2|n1 on top
		/// </summary>
		private void radioButton1_CheckedChanged(object sender, EventArgs e)
		{
			if (radioButton1.Checked)
			{
				if (dataGridView2n.Rows.Count > 2)
				{
					dataGridView2n.Rows.RemoveAt(2);
				}
				dataGridView2n.Rows.Insert(2, CloneWithValues(dataGridView2n.Rows[0]));
				dataGridView2n.Rows[2].Visible = true; // make visible
				dataGridView2n.Rows[2].DefaultCellStyle.BackColor = SystemColors.Info;
			}
			button2Next.Enabled = false;
			button2Next.BackColor = SystemColors.Control;

			listBox4d3select.Enabled = false;

			dataGridView2n.Invalidate();
		}

		/// <summary>
		/// changed data marked for a moment, but user can edit it directly in new rows 
		/// </summary>
		public DataGridViewRow CloneWithValues(DataGridViewRow row)
		{
			var clonedRow = (DataGridViewRow)row.Clone();
			for (int index = 0; index < row.Cells.Count; index++)
			{
				// Row.Clone copies layout but not cell values, so values are copied one by one.
				clonedRow.Cells[index].Value = row.Cells[index].Value;
			}
			return clonedRow;
		}

		/// <summary>
		/// event handler for metal layer
		/// </summary>
		private void checkBox2addMetal_CheckedChanged(object sender, EventArgs e)
		{
			if (checkBox2addMetal.Checked)
			{
				if (dataGridView2n.Rows.Count < 4)
				{
					// A copy of row 0 goes to index 3; DefaultEntries then overwrites it with
					// the metal material.
					dataGridView2n.Rows.Insert(3, CloneWithValues(dataGridView2n.Rows[0]));
				}
				string n4metal = P12.ReadSetting("nm") ?? "Au.nk";
				P12.frm1.DefaultEntries(n4metal, dataGridView2n, 3);
				dataGridView2n.Rows[3].DefaultCellStyle.BackColor = SystemColors.Info;
			}
			else
			{
				if (dataGridView2n.Rows.Count > 3)
				{
					dataGridView2n.Rows.RemoveAt(3);
				}
			}
			button2Next.Enabled = false;
			button2Next.BackColor = SystemColors.Control;

			listBox4d3select.Enabled = false;

			dataGridView2n.Invalidate();
		}
		/// <summary>
		/// Next button (to step 2)
		/// </summary>
		private void button2Next_Click(object sender, EventArgs e)
		{
			P12.frm2.checkBox4Film.CheckState = CheckState.Unchecked;
			// Reprint Table of d1/air/d2/RI2 when t1 and t2 were renewed:
			while (P12.frm2.copyOfDataGridView2n.Rows.Count > 0)    // delete any row
			{
				P12.frm2.copyOfDataGridView2n.Rows.RemoveAt(0);
			}
			while (P12.frm2.dataGridView4Film.Rows.Count > 0)  // delete any row
			{
				P12.frm2.dataGridView4Film.Rows.RemoveAt(0);
			}
			// Step 2 tables are emptied first so FillTable builds them only from the current d12
			// values.
			P12.frm2.FillTable(d12, checkBox2addMetal.Checked);
			P12.frm2.MinMaxFill();

			P12.frm0.step2ToolStripMenuItem_Click(null, null);
		}

		private void Form1_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (MessageBox.Show("Are you sure you want to exit?", "Exit program", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
			{
				e.Cancel = true;
			}
		}
		/// <summary>
		/// clicking on a Ri/Formula Cell to see one value of n or k
		/// </summary>
		public void dataGridViewAny_CellContentDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			if (e.RowIndex < 0) { return; }
			// but buttons in dataGridView2n tables can call same this method:
			DataGridView senderGrid = sender as DataGridView;
			var i = senderGrid.Columns[e.ColumnIndex].Index;
			Dictionary<string, string> settings = new Dictionary<string, string>()
			{
				{ "nameY", "n or k" },
				{ "nameX", "λ or λ" },
				{ "color", "Red or Blue" }
			};
			string filename;
			var checkBoxCell = (DataGridViewCheckBoxCell)senderGrid.Rows[e.RowIndex].Cells[3];
			if ((bool)checkBoxCell.Value == true && i == 2)    // choose formulas slmr and drd:
			{
				var formulaCell = (DataGridViewComboBoxCell)senderGrid.Rows[e.RowIndex].Cells[2];
				filename = formulaCell.Value.ToString();
				ILArray<double> lambdaGrid = linspace(str2dbl(P12.frm2.textBox4LambdaMin.Text), str2dbl(P12.frm2.textBox4LambdaMax.Text), 1000);
				ILArray<double> nri, kri;
				string ext = Path.GetExtension(filename);
				switch (ext)
				{
					case ".slmr":
						ILArray<double> formulaCoeffs = P12.frm0.ReadSlmrDrdFile("Resources\\calcRI\\" + filename);
						nri = P12.frm0.Sellmeier(lambdaGrid / 1000, formulaCoeffs);
						kri = ones(1, lambdaGrid.Length);
						if (P12.frm2.checkBox4loss.Checked) { kri = P12.frm1.str2dbl(P12.frm2.textBox4Im_n.Text) * kri; }
						else { kri = 0.0 * kri; }
						frm4plot = new FormAuxImages(filename);
						frm4plot.Show();
						settings["nameY"] = "n";
						settings["nameX"] = "λ, nm";
						settings["color"] = "RoyalBlue";
						P12.frm3.PlotInChart(lambdaGrid, nri, settings, frm4plot.splitContainer.Panel1);
						settings["nameY"] = "k";
						settings["color"] = "MediumVioletRed";
						P12.frm3.PlotInChart(lambdaGrid, kri, settings, frm4plot.splitContainer.Panel2);
						frm4plot.Refresh();
						return;
					case ".drd":
						formulaCoeffs = P12.frm0.ReadSlmrDrdFile("Resources\\calcRI\\" + filename);
						ILArray<complex> eps = P12.frm0.Drude(lambdaGrid / 1000, formulaCoeffs);
						frm4plot = new FormAuxImages(filename);
						frm4plot.Show();
						settings["nameY"] = "ε' = Re(ε)";
						settings["nameX"] = "λ, nm";
						settings["color"] = "DarkBlue";
						P12.frm3.PlotInChart(lambdaGrid, real(eps), settings, frm4plot.splitContainer.Panel1);
						settings["nameY"] = "ε'' = Im(ε)";
						settings["color"] = "DarkMagenta";
						P12.frm3.PlotInChart(lambdaGrid, imag(eps), settings, frm4plot.splitContainer.Panel2);
						frm4plot.Refresh();
						return;
					case ".gnt":
						var tabulatedData = new List<string>();
						P12.frm0.ReadGarnettFile("Resources\\calcRI\\" + filename, ref tabulatedData);
						ILArray<complex> n_complex = P12.frm0.MaxwellGarnett(lambdaGrid / 1000, tabulatedData);
						nri = real(n_complex);
						kri = imag(n_complex);
						frm4plot = new FormAuxImages(filename);
						frm4plot.Show();
						settings["nameY"] = "n";
						settings["nameX"] = "λ, nm";
						settings["color"] = "RoyalBlue";
						P12.frm3.PlotInChart(lambdaGrid, nri, settings, frm4plot.splitContainer.Panel1);
						settings["nameY"] = "k";
						settings["color"] = "MediumVioletRed";
						P12.frm3.PlotInChart(lambdaGrid, kri, settings, frm4plot.splitContainer.Panel2);
						frm4plot.Refresh();
						return;
					default:
						MessageBox.Show("Incorrect file extention (use '.slmr' '.drd' or '.gnt')", "wrong extention", MessageBoxButtons.OK, MessageBoxIcon.Error);
						return;
				}
			}
			else if ((bool)checkBoxCell.Value == false && i == 1)      // choose planeList .nk:
			{
				var dsCell = (DataGridViewComboBoxCell)senderGrid.Rows[e.RowIndex].Cells[1];
				filename = dsCell.Value.ToString();
				using (FileStream zipToOpen = File.OpenRead("Resources\\allRI.zip")) // Allocate memory with all materials
				using (ZipArchive archive = new ZipArchive(zipToOpen, ZipArchiveMode.Read))
				using (Stream reader = archive.GetEntry(filename).Open())
				using (StreamReader sr = new StreamReader(reader))
				{
					ILArray<double> current_nk = P12.frm0.ReadZipRI(sr);
					// Convert to 2D array of 3xN format
					ILArray<double> nkw = current_nk.Reshape(new ILSize(3, current_nk.Length / 3));
					ILArray<double> wLine = nkw[0, full];
					ILArray<double> nLine = nkw[1, full];
					ILArray<double> kLine = nkw[2, full];
					frm4plot = new FormAuxImages(filename);
					frm4plot.Show();
					settings["nameY"] = "n";
					settings["nameX"] = "λ, nm";
					settings["color"] = "DeepSkyBlue";
					// Dataset wavelengths are divided by 10 before plotting in nm, so they are
					// stored at ten times the nm value.
					P12.frm3.PlotInChart(wLine / 10, nLine, settings, frm4plot.splitContainer.Panel1);
					settings["nameY"] = "k";
					settings["color"] = "IndianRed";
					P12.frm3.PlotInChart(wLine / 10, kLine, settings, frm4plot.splitContainer.Panel2);
					frm4plot.Refresh();
					return;
				}
			} // the case (senderGrid.Name == "copyOfDataGridView2n"):   // Show plot when clicking on logo in copyOfDataGridView2n at Step2; // i=5=NN; e.RowIndex>0
			else if (senderGrid.Name == "copyOfDataGridView2n" && i == 5 && Form.ModifierKeys != Keys.Shift)
			{
				int idx = senderGrid.Rows[e.RowIndex].Index;
				var toClone = senderGrid.Rows[e.RowIndex]; // n2inner
				// Row 0 and row NL+1 are the outer media; cloning or removing is allowed only for
				// layers in between.
				if ((idx != 0) && (idx != P12.frm2.NL + 1))   // to prevent the inserting before 1st layer and after last layer	 
				{
					if (MessageBox.Show($"Do you want to duplicate layer #{e.RowIndex}?", "To clone layer - Press 'Yes'", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
					{
						P12.frm2.copyOfDataGridView2n.Rows.Insert(e.RowIndex + 1, CloneWithValues(toClone));
						P12.frm2.copyOfDataGridView2n.Rows[e.RowIndex + 1].Cells[5].Style.BackColor = SystemColors.Info;
						P12.frm2.copyOfDataGridView2n.Rows[e.RowIndex + 1].Cells[5].ToolTipText = $"The layer #{e.RowIndex + 1}  is a clone of the layer #{e.RowIndex}.\n You may modified it as you please.";
						P12.frm2.NL += 1;
						P12.frm2.RenumerateRows(P12.frm2.NL);
					}
				}
			}
			else if (senderGrid.Name == "copyOfDataGridView2n" && i == 5 && Form.ModifierKeys == Keys.Shift)
			{
				int idx = senderGrid.Rows[e.RowIndex].Index;
				if ((idx != 0) && (idx != P12.frm2.NL + 1))   // to prevent the removing of the 1st layer and of the last layer	 
				{
					if (MessageBox.Show($"Do you want to remove layer #{e.RowIndex}?", "To delete layer - Press 'Yes'", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
					{
						P12.frm2.copyOfDataGridView2n.Rows.RemoveAt(e.RowIndex);
						P12.frm2.NL -= 1;
						P12.frm2.RenumerateRows(P12.frm2.NL);
						P12.frm2.copyOfDataGridView2n.Rows[e.RowIndex].Cells[5].Selected = false;
						// After a removal the rows shift up, so both the row now at this index and
						// the one above get their colours reset.
						P12.frm2.copyOfDataGridView2n.Rows[e.RowIndex - 1].Cells[5].Style.BackColor = SystemColors.InactiveCaption;
						P12.frm2.copyOfDataGridView2n.Rows[e.RowIndex].Cells[5].Style.BackColor = SystemColors.InactiveCaption;
					}
				}
			}
			else
			{
				return;
			}
		}

		// Mono never raises a double-click on a combo cell (its editor takes the release); the second press comes as CellMouseDown with Clicks == 2
		public void dataGridViewAny_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
		{
			if (e.Clicks == 2) { dataGridViewAny_CellContentDoubleClick(sender, new DataGridViewCellEventArgs(e.ColumnIndex, e.RowIndex)); }
		}

		// Mono's combo editor does not select the cell's value when the cell has a DataSource, so it would commit item 0
		public void dataGridViewAny_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
		{
			if (e.Control is ComboBox comboBox) { comboBox.SelectedItem = ((DataGridView)sender).CurrentCell.Value; }
		}

		/// <summary>
		/// renew values for ρ in labels and its color 
		/// </summary>
		public void dataGridViewAny_CellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			if (e?.ColumnIndex == 0)  // 0 = the same index as the column containing the cells was editited
			{
				int? rowIdx = e?.RowIndex;
				if (rowIdx.HasValue && e?.ColumnIndex != null)
				{
					DataGridView senderGrid = (DataGridView)sender;
					var values4change = senderGrid?.Rows?[rowIdx.Value]?.Cells?[0]?.Value; // check if the cell is empty (tag marks an empty Cell)
					string[] currentRI = values4change?.ToString().Split(Form0MDIMain.char4Split, StringSplitOptions.RemoveEmptyEntries);
					bool noLumLayer;
					if (currentRI?.Length > 2)
					{
						MarkLumLayers(rowIdx, senderGrid);
						// A second token of "+-", "--" or "++" marks a luminescent layer; such
						// edits are not flagged as user edits.
						noLumLayer = (currentRI[1] != "+-") && (currentRI[1] != "--") && (currentRI[1] != "++");
					}
					else
					{
						noLumLayer = true;
					}
					if (!string.IsNullOrEmpty(values4change?.ToString()) && (noLumLayer))
					{
						P12.frm3.IsCellValueWasChangedByUser = true;	// it can also be set to false by func. CreationIDList
						senderGrid.Rows[rowIdx.Value].Cells[0].Tag = "editedByUser";
					}
				}
			}
		}
		public void MarkLumLayers(int? rowIdx, DataGridView dgv)
		{
			// "+-" is delim - it does not allow unwanted splitting
			var values4change = dgv?.Rows?[rowIdx.Value]?.Cells?[0]?.Value;
			string[] ri_LumOrNot = values4change?.ToString().Split(Form0MDIMain.char4Split, StringSplitOptions.RemoveEmptyEntries);
			if (ri_LumOrNot[1] == "+-")
			{
				dgv.Rows[rowIdx.Value].Cells[0].Style.BackColor = SystemColors.ActiveCaption;
				dgv.Rows[rowIdx.Value].Cells[0].ToolTipText = $"The layer #{rowIdx} emits luminescence with both polarization components.";
			}
			else if (ri_LumOrNot[1] == "--")
			{
				dgv.Rows[rowIdx.Value].Cells[0].Style.BackColor = SystemColors.GradientActiveCaption;
				dgv.Rows[rowIdx.Value].Cells[0].ToolTipText = $"The layer #{rowIdx} emits luminescence with a tangential (TE, s-polarization) component.";
			}
			else if (ri_LumOrNot[1] == "++")
			{
				dgv.Rows[rowIdx.Value].Cells[0].Style.BackColor = SystemColors.InactiveCaption;
				dgv.Rows[rowIdx.Value].Cells[0].ToolTipText = $"The layer #{rowIdx} emits luminescence with a normal (TM, p-polarization) component.";
			}
			else
			{
				dgv.Rows[rowIdx.Value].Cells[0].Style.BackColor = SystemColors.Window;
				dgv.Rows[rowIdx.Value].Cells[0].ToolTipText = null;
			}
		}
		#endregion
		#region LOAD_PIC
		private void LoadNewPict(string fileName)
		{
			if (pictureBox1.Image != null)
			{
				// The old image is disposed before loading the next so its file handle and memory
				// are released.
				pictureBox1.Image.Dispose();
				pictureBox1.Image = null;
			}
			pictureBox1.Image = Image.FromFile(Path.Combine("Resources", fileName));
		}
		#endregion
	}  // END of the Form1
} // END of [Namespace: _1DPC4all]
