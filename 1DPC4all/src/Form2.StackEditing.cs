/*
 * Handles the layer-stack grid of Form2. It checks the λ and ρ ranges before step 3 opens, and
 * turns grid rows into a complex thickness/index array. It also inserts or removes a
 * film-plus-second-metal pair, whose film thickness is derived for long-range surface plasmons,
 * and validates the metal thickness text. Mouse gestures on thickness cells either merge layers by
 * Maxwell Garnett or show a cut-off thickness. The methods share NL, the layer count, with the
 * grid holding NL+2 rows (incident medium, NL layers, exit medium). Both insertion and removal
 * change NL and the row count together by 2.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ILNumerics;
using static _1DPC4all.P12;
using System.Collections.Generic;
using System.Threading;
using static _1DPC4all.Form1;


namespace _1DPC4all
{
	/// <summary>
	/// Description of Form2.
	/// </summary>
	public partial class Form2 : Form
	{
		/// <summary>
		/// Checks both ranges before step 3 opens. Equal bounds are rejected too. On a bad pair,
		/// the text of both boxes is selected and the handler returns with nothing reset or shown.
		/// </summary>
		private void button2Step3_Click(object sender, EventArgs e)
		{

			if ((frm1.str2dbl(textBox4LambdaMin.Text) >= frm1.str2dbl(textBox4LambdaMax.Text)))
			{
				textBox4LambdaMin.SelectAll();
				textBox4LambdaMax.SelectAll();
				MessageBox.Show("Insert λ_max > λ_min", "wrong data range", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			textBox4LambdaMin.DeselectAll();
			textBox4LambdaMax.DeselectAll();

			if ((frm1.str2dbl(textBox4RhoMin.Text) >= frm1.str2dbl(textBox4RhoMax.Text)))
			{
				textBox4RhoMin.SelectAll();
				textBox4RhoMax.SelectAll();
				MessageBox.Show("Insert ρ_max > ρ_min", "wrong data range", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			textBox4RhoMin.DeselectAll();
			textBox4RhoMax.DeselectAll();

			frm3.lastTipedPointIndex = 0;

			bool isLuminescence = false;
			// ModifierKeys must equal Keys.Alt exactly, so Alt+Shift or Alt+Ctrl leave
			// luminescence mode off.
			if (ModifierKeys == Keys.Alt) isLuminescence = true;

			frm3.ShowInForm3(isLuminescence, checkBox2D.Checked, frm1.radio4p_pol.Checked);

			frm0.step3ToolStripMenuItem_Click(null, null);
		}
		/// <summary>
		/// Builds an (NL+2)×2 complex array: column 0 holds the thickness from cell 4 and column 1
		/// the refractive index from cell 0. DicLumIndxPS is replaced by a new dictionary on every
		/// call, so it ends empty whenever isCalc4Lum is false.
		/// </summary>
		public ILRetArray<complex> FilldnFinal(DataGridView DGVcopy, bool isCalc4Lum = false)
		{
			ILArray<complex> dnFinal = ILMath.zeros<complex>(NL + 2, 2);
			DicLumIndxPS = new Dictionary<int, string>(NL + 2);

			for (int i = 0; i< NL + 2; i++)
			{
				// With fewer than three tokens the index is real and comes from the first token.
				// Otherwise the third token, minus its first two characters, becomes the imaginary
				// part. For example, first token 1.5 and a remainder of 0.02 give 1.5 + 0.02i.
				string[] _dnFinal = DGVcopy.Rows[i].Cells[0].Value.ToString().Split(Form0MDIMain.char4Split, StringSplitOptions.RemoveEmptyEntries);
				dnFinal[i, 1] = (_dnFinal.Length < 3 ? ILMath.tocomplex(frm1.str2dbl(_dnFinal[0])) : ILMath.tocomplex(frm1.str2dbl(_dnFinal[0]) + Form0MDIMain.imUnit * frm1.str2dbl(_dnFinal[2].Remove(0, 2))));
				// The second token is read as a polarisation marker only when isCalc4Lum is true.
				// A grid row whose marker matches none of the three (or a bare "1.5") leaves no entry.
				if (isCalc4Lum && _dnFinal.ElementAtOrDefault(1) == "++")
				{
					DicLumIndxPS.Add(i, "normTM_p"); 
				}
				else if (isCalc4Lum && _dnFinal.ElementAtOrDefault(1) == "--")
				{
					DicLumIndxPS.Add(i, "tanTE_s"); 
				}
				else if (isCalc4Lum && _dnFinal.ElementAtOrDefault(1) == "+-")
				{
					DicLumIndxPS.Add(i, "both");
				}
				// Row 0 is the semi-infinite incident medium, so it gets inf4IL instead of a
				// number read from cell 4.
				if (i == 0)
					dnFinal[i, 0] = inf4IL;
				else
				{
					dnFinal[i, 0] = ILMath.tocomplex(frm1.str2dbl(DGVcopy.Rows[i].Cells[4].Value.ToString()));
				}
			}
			return dnFinal;
		}
		public void Form2_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.F1)
			{
				// The hint box runs its own message loop on a separate thread, so Form2 stays
				// usable while it is open. IsBackground lets the process exit without waiting for
				// it.
				Thread thread = new Thread(() =>
				{
					Thread.CurrentThread.IsBackground = true;
					MessageBox.Show(
						"[MouseDoubleClick] on Material (or Formula) name →" +
						"\r → show n(λ) and k(λ) for this Material (use [DoubleClick] on unselected text [after ESC]);" +
						"\n\n" +
						"[MouseDoubleClick] on a layer number →" +
						"\r → add a clone of this layer;" +
						"\n\n" +
						"[Shift+MouseDoubleClick] on a layer number →" +
						"\r → remove this layer (or simply set the layer thickness dₙ = 0 nm, to remove a layer from calculations);" +
						"\n\n" +
						"[rightMouseClick] on selected \"layer thickness\" cells →" +
						"\r → combine these selected layers (2 or 3 layers)into a single layer with RI by Maxwell Garnett equation;" +
						"\n\n" +
						"[Alt+MouseClick] on selected \"layer thickness\" cells →" +
						"\r → see cut-off thickness of this layer;" +
						"\n\n" +
						"[Shift+leftMouseClick] inside Plot →" +
						"\r → open Plot in a separate Window;" +
						"\n\n" +
						"[Ctrl+leftMouseClick] at a curve inside Plot →" +
						"\r → add annotation;" +
						"\n\n" +
						"[rightMouseClick] inside Plot →" +
						"\r → remove all annotations",
						"Hints",
						MessageBoxButtons.OK, MessageBoxIcon.Information);
				});
				thread.Start();

			}
		}
		/// <summary>
		/// Checking inserts two rows before the exit-medium row and fills them from
		/// dataGridView4Film. Unchecking removes rows NL and NL-1, taking these to be the two
		/// inserted rows.
		/// </summary>
		private void checkBox4Film_CheckedChanged(object sender, EventArgs e)
		{

			if (checkBox4Film.Checked)
			{
				// Trace with NL=3 (rows 0..4): after both inserts and NL=5, row 3 is a clone
				// keeping the old last layer. Row 4 is a clone that becomes the film. Row 5, the
				// old row-3 object, is overwritten as the second metal, and row 6 is the exit
				// medium.
				copyOfDataGridView2n.Rows.Insert(NL, frm1.CloneWithValues(copyOfDataGridView2n.Rows[NL]));
				copyOfDataGridView2n.Rows.Insert(NL + 1, frm1.CloneWithValues(copyOfDataGridView2n.Rows[NL - 1]));
				NL += 2;
				RenumerateRows(NL);

				copyOfDataGridView2n.Rows[NL].Cells[4].Value = textBox2metalThickness.Text;//d₂ in nm
				copyOfDataGridView2n.Rows[NL].Cells[3].Value =
				dataGridView4Film.Rows[1].Cells[3].Value;
				copyOfDataGridView2n.Rows[NL].Cells[2].Value =
				dataGridView4Film.Rows[1].Cells[2].Value;
				copyOfDataGridView2n.Rows[NL].Cells[1].Value =
				dataGridView4Film.Rows[1].Cells[1].Value;
				copyOfDataGridView2n.Rows[NL].Cells[0].Value =
				dataGridView4Film.Rows[1].Cells[0].Value;

				copyOfDataGridView2n.Rows[NL - 1].Cells[3].Value =
				dataGridView4Film.Rows[0].Cells[3].Value;
				copyOfDataGridView2n.Rows[NL - 1].Cells[2].Value =
				dataGridView4Film.Rows[0].Cells[2].Value;
				copyOfDataGridView2n.Rows[NL - 1].Cells[1].Value =
				dataGridView4Film.Rows[0].Cells[1].Value;
				copyOfDataGridView2n.Rows[NL - 1].Cells[0].Value =
				dataGridView4Film.Rows[0].Cells[0].Value;

				// Indices are parsed the same way as in FilldnFinal. ne is read from the grid's
				// last row, which is the exit medium.
				string[] _n_film = dataGridView4Film.Rows[0].Cells[0].Value.ToString()
					   .Split(Form0MDIMain.char4Split, StringSplitOptions.RemoveEmptyEntries);
				ILArray<complex> n_film = (_n_film.Length < 3 ? ILMath.tocomplex(frm1.str2dbl(_n_film[0])) : ILMath.tocomplex(frm1.str2dbl(_n_film[0]) + Form0MDIMain.imUnit * frm1.str2dbl(_n_film[2].Remove(0, 2))));

				string[] _n_m2 = dataGridView4Film.Rows[1].Cells[0].Value.ToString()
					.Split(Form0MDIMain.char4Split, StringSplitOptions.RemoveEmptyEntries);
				ILArray<complex> n_m2 = (_n_m2.Length < 3 ? ILMath.tocomplex(frm1.str2dbl(_n_m2[0])) : ILMath.tocomplex(frm1.str2dbl(_n_m2[0]) + Form0MDIMain.imUnit * frm1.str2dbl(_n_m2[2].Remove(0, 2))));

				DataGridViewRowCollection rowsAsincolumn = copyOfDataGridView2n.Rows;
				string[] _ne = rowsAsincolumn[rowsAsincolumn.Count - 1].Cells[0].Value.ToString()
						   .Split(Form0MDIMain.char4Split, StringSplitOptions.RemoveEmptyEntries);
				ILArray<complex> ne = (_ne.Length < 3 ? ILMath.tocomplex(frm1.str2dbl(_ne[0])) : ILMath.tocomplex(frm1.str2dbl(_ne[0]) + Form0MDIMain.imUnit * frm1.str2dbl(_ne[2].Remove(0, 2))));

				ILArray<complex> d_m2 = ActiveFilmThickness(frm1.str2dbl(frm1.textBox4Rho.Text),
					frm1.str2dbl(frm1.textBox4Lambda.Text),
					frm1.str2dbl(textBox2metalThickness.Text),
					n_film,
					n_m2,
					ne
					);
				// d_m2 holds thicknesses for mode orders 0, 1 and 2, and comboBox4Mp's index picks
				// one. It is formatted with invariant culture to at most two decimals, so 123.456
				// becomes "123.46".
				string dm2str = frm0.ILArrayTo1DSystemArray<double>(ILMath.todouble(d_m2[comboBox4Mp.SelectedIndex]))[0].ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);

				copyOfDataGridView2n.Rows[NL - 1].Cells[4].Value = dm2str;//d₂ output in nm
				copyOfDataGridView2n.Rows[NL - 1].Cells[4].ToolTipText = "d_film is derived to support LRSPs\n(Long-Range Surface Plasmons)\nfor both metal nanofilms";

				copyOfDataGridView2n.Rows[NL - 1].Cells[4].Style.BackColor = Color.YellowGreen;
				copyOfDataGridView2n.Rows[NL - 1].Cells[4].Style.Alignment = DataGridViewContentAlignment.MiddleCenter;


			}
			else
			{
				// Removing NL before NL-1 keeps the second index pointing at the intended row.
				frm2.copyOfDataGridView2n.Rows.RemoveAt(NL);
				frm2.copyOfDataGridView2n.Rows.RemoveAt(NL - 1);
				NL -= 2;
				RenumerateRows(NL);
			}
		}
		/// <summary>
		/// Returns a 1×3 array of film thicknesses in nm, one per mode order m = 0, 1, 2: (π·m −
		/// atan(F)) / k2rho. F combines per-medium factors for film, second metal and exit medium
		/// with tan(k2z·d_m2) of the metal layer, and rho serves as the effective index shared by
		/// all media.
		/// </summary>
		ILRetArray<complex> ActiveFilmThickness(ILInArray<double> rho4in,//for epsilon_be
									   ILInArray<double> lambda4in,//for epsilon_be	     
									   ILInArray<double> d_m24in,//in nm
									   ILInArray<complex> n_film4in,
									   ILInArray<complex> n_m24in,
									   ILInArray<complex> ne4in)
		{
			// ILScope.Enter registers the input arrays so that ILNumerics manages the temporaries
			// created inside the block.
			using (ILScope.Enter(rho4in, lambda4in, d_m24in, n_film4in, n_m24in, ne4in))
			{
				ILArray<complex> rho = ILMath.tocomplex(rho4in);
				ILArray<complex> lambda = ILMath.tocomplex(lambda4in);//[nm]

				ILArray<complex> d_m2 = ILMath.tocomplex(d_m24in);
				ILArray<complex> n_film = n_film4in;
				ILArray<complex> n_m2 = n_m24in;
				ILArray<complex> ne = ne4in;

				// Four slots are allocated, but only the first three are filled, one per medium in
				// nMedia.
				ILArray<complex> theta_m2 = ILMath.zeros<complex>(1, 4, 1),
				alpha_m2 = ILMath.zeros<complex>(1, 4, 1);

				ILArray<complex> nMedia = ILMath.zeros<complex>(1, 3, 1);
				nMedia[0] = n_film;
				nMedia[1] = n_m2;
				nMedia[2] = ne;

				for (int i = 0; i < 3; i++)
				{
					// Applies Snell's law with rho = n·sin α. The complex arithmetic lets
					// absorbing media, or rho > n, give complex angles. Example: rho 1.2 and n 1.5
					// give sin α 0.8, cos α 0.6 and a factor of 0.4.
					alpha_m2[i] = ILMath.asin(rho / nMedia[i]);
					theta_m2[i] = ILMath.cos(alpha_m2[i]) / nMedia[i];
				}

				ILArray<complex> theta_m2_0 = theta_m2[0];
				ILArray<complex> theta_m2_z = theta_m2[2];
				ILArray<complex> theta_m2_x = theta_m2[1];

				// λ = 628.3 nm gives w ≈ 0.01 nm⁻¹. kRho is the tangential wavenumber, and k2rho
				// and k2z are the normal components in film and metal, each sqrt((n·w)² − kRho²).
				ILArray<complex> w = ILMath.tocomplex(2 * ILMath.pi) / lambda;  // in [1/nm]
				ILArray<complex> kRho = rho * w;
				ILArray<complex> k2rho = ILMath.sqrt(n_film * n_film * w * w - kRho * kRho);
				ILArray<complex> k2z = ILMath.sqrt(n_m2 * n_m2 * w * w - kRho * kRho);

				// counter yields [0, 1, 2], so consecutive mode orders differ in thickness by
				// π/k2rho.
				ILArray<complex> modeOrder = ILMath.counter<complex>(0.0, 1.0, new ILSize(1, 3, 1));

				return ILMath.tocomplex(ILMath.pi) * modeOrder / k2rho
				   - ILMath.atan(theta_m2_0 * ILMath.tan(k2z * d_m2) *
				(-theta_m2_x * theta_m2_x + theta_m2_z * theta_m2_z) /
				(-imUnit * theta_m2_x * theta_m2_x * ILMath.tan(k2z * d_m2) * theta_m2_z
				+ theta_m2_x * theta_m2_z * theta_m2_z
				- theta_m2_x * theta_m2_0 * theta_m2_0
				+ imUnit * ILMath.tan(k2z * d_m2) * theta_m2_0 * theta_m2_0 * theta_m2_z
					)) / k2rho;
			}
		}
		/// <summary>
		/// Any keystroke marks the box yellow/red as unconfirmed, and Enter turns it lime/black and
		/// validates. A comma is read as a decimal point, so "12,5" becomes 12.5. Values outside
		/// [0, 200], or text that does not parse, reset the box to 12. The value is read from this
		/// box the next time the film box is checked.
		/// </summary>
		private void textBox2metalThickness_KeyPress(object sender, KeyPressEventArgs e)
		{

			textBox2metalThickness.BackColor = Color.LightYellow;
			textBox2metalThickness.ForeColor = Color.Red;

			if (e.KeyChar.ToString() == "\r")
			{
				textBox2metalThickness.BackColor = Color.Lime;
				textBox2metalThickness.ForeColor = Color.Black;

				if (double.TryParse(textBox2metalThickness.Text.Replace(',', '.'), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double thickness))
				{
					if ((thickness < 0) || (thickness > 200))
					{
						MessageBox.Show("dₘ must be in the range [0, 200] nm", "wrong range", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						textBox2metalThickness.Text = 12.ToString();
						return;
					}
					textBox2metalThickness.Text = thickness.ToString(System.Globalization.CultureInfo.InvariantCulture);
					return;
				}
				MessageBox.Show("Insert double from 1 to 20", "wrong format", MessageBoxButtons.OK, MessageBoxIcon.Error);
				textBox2metalThickness.Text = 12.ToString();

			}
		}
		/// <summary>
		/// Handles two separate gestures on thickness column 4: right-click to merge layers and
		/// Alt+left-click to show a cut-off.
		/// </summary>
		private void copyOfDataGridView2n_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
		{
			DataGridView copyOfCurrentDGV = sender as DataGridView;
			if ((copyOfCurrentDGV.Name == "copyOfDataGridView2n") &&
			 (e.ColumnIndex == 4) &&
			  (e.RowIndex != -1) &&
			  (e.Button == MouseButtons.Right))
			{
				DataGridViewCell cell = copyOfCurrentDGV[e.ColumnIndex, e.RowIndex];
				// A right-click on an unselected cell only selects that cell. A right-click on an
				// already selected cell gathers all selected thickness cells in rows 0..NL+1, and
				// for 2 or 3 of them asks before calling CombineMaxwellGarnett.
				if (cell.Selected)
				{
					copyOfCurrentDGV.EndEdit(); // Mono begins editing the current cell on a right-click too
					List<int> listOfSelectedLayers = new List<int>(NL + 2);
					for (int i = 0; i < NL + 2; i++)
					{
						if (copyOfCurrentDGV.Rows[i].Cells[4].Selected)
						{
							listOfSelectedLayers.Add(i);
						}
					}
					if ((listOfSelectedLayers.Count < 2) || (listOfSelectedLayers.Count > 3))
					{
						MessageBox.Show("Choose 2 or 3 layers to obtaine a single layer with RI calculated by Maxwell Garnett equation",
						"wrong number of layers", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
					else
					{

						if (MessageBox.Show($"Do you want to combine {listOfSelectedLayers.Count} layers into a single layer with RI calculated by Maxwell Garnett equation?",
							"To combine in a single layer - Press 'Yes'", MessageBoxButtons.YesNo, MessageBoxIcon.Question)
									== DialogResult.Yes)
						{
							CombineMaxwellGarnett(listOfSelectedLayers);
						}
					}
				}
				else
				{
					cell.DataGridView.ClearSelection();
					cell.DataGridView.CurrentCell = cell;
					cell.Selected = true;
				}
			}
			// The name test also matches grids named "copy_…", whose data is read from
			// listDGVfor2D[oldSliceN] instead.
			if ((copyOfCurrentDGV.Name.StartsWith("copy")) &&
			  (e.ColumnIndex == 4) &&
			  (e.RowIndex > 0) && (e.RowIndex < copyOfCurrentDGV.RowCount - 1) && // a layer between n₀ and nₑ, which have no cut-off
			  (e.Button == MouseButtons.Left) && ModifierKeys == Keys.Alt)
			{
				ILArray<complex> dnFinal = ILMath.zeros<complex>(NL + 2, 2);
				if (copyOfCurrentDGV.Name.StartsWith("copy_"))
				{
					dnFinal = FilldnFinal(listDGVfor2D[oldSliceN]);
				}
				else
				{
					dnFinal = FilldnFinal(copyOfDataGridView2n);
				}
				// Passes column 0 (thicknesses), column 1 (indices) and the clicked layer's row.
				ILArray<complex> th_min = LayerThicknessCutoff(dnFinal[ILMath.full, 0], dnFinal[ILMath.full, 1],
				e.RowIndex, true  /* For Alt+MouseClick need an extra boolean. And not overload!*/ );


				// The regex drops the first line of th_min's text form, and the remaining lines
				// follow "d_min = ".
				string goodPart = ("d_min = " + System.Text.RegularExpressions.Regex.Replace($"{th_min}", @"^(.*\n){1}", ""));
				// Every such click opens a new small non-modal window.
				Form frmLittle = new Form();
				RichTextBox txtBox4Min = new RichTextBox();
				frmLittle.Controls.Add(txtBox4Min);
				txtBox4Min.Dock = DockStyle.Fill;
				txtBox4Min.AutoSize = true;
				txtBox4Min.Text = goodPart;
				frmLittle.Text = "cut-off thickness:";
				frmLittle.Size = new Size(350, 100);
				frmLittle.Show();
			}
		}
	}
}
