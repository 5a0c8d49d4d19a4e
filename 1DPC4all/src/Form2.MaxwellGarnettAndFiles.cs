/*
 * Merges two or three selected layer rows of the layer grid into one effective-medium layer with a
 * Maxwell Garnett mixing rule. It writes the mixing recipe to a .gnt file and replaces the merged
 * rows with the result. It also offers a two-phase layered mixing formula, binary save and load of
 * the whole grid, a data-error handler and printing. CombineMaxwellGarnett reads each row's index
 * (column 0), source name (column 1 or 2, chosen by the column 3 check) and amount (column 4),
 * then calls Garn. The grid, and the layer count NL taken as its rows minus the first and last,
 * are shared by the merge and the load.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using ILNumerics;
using static ILNumerics.ILMath;
using System.Diagnostics;
using System.Drawing;
using System.IO.Compression;

namespace _1DPC4all
{
    public partial class Form2 : Form
    {
        /// <summary>
        /// Each selected row index goes into one of three slots, so at most three rows fit, because
        /// str2 has three entries. The rows must be consecutive with listSelectedCells[0] the
        /// lowest, because the deletion below always removes at that index.
        /// </summary>
        private void CombineMaxwellGarnett(List<int> listSelectedCells) // called from the right-click merge (copyOfDataGridView2n_CellMouseDown)
        {
            // Slots for selected rows start at zero amount, so an unused third slot adds nothing
            // to the sum.
            ILArray<double> values = zeros(1, 3);
            // Unused slots default to index 1, so a two-layer merge passes a harmless third
            // component to Garn.
            ILArray<complex> re_n_m_4in = ones<complex>(1, 3);
            string[] str2 = new string[3];
            for (int i = 0; i < listSelectedCells.Count; i++)
            {
                values[i] = P12.frm1.str2dbl(copyOfDataGridView2n.Rows[listSelectedCells[i]].Cells[4].Value.ToString());
                String[] toks1 = copyOfDataGridView2n.Rows[listSelectedCells[i]].Cells[0].Value.ToString().Split(Form0MDIMain.char4Split, StringSplitOptions.RemoveEmptyEntries);
                // With fewer than three tokens only a real index is read. Otherwise the third
                // token, without its first two characters, is the imaginary part, which fits the
                // 're + i×im' text this method writes into column 0.
                re_n_m_4in[i] = toks1.Length < 3 ? tocomplex(P12.frm1.str2dbl(toks1[0])) : tocomplex(P12.frm1.str2dbl(toks1[0]) + Form0MDIMain.imUnit * P12.frm1.str2dbl(toks1[2].Remove(0, 2)));
                // The column 3 check picks the name in column 2 when true and column 1 when false,
                // so the recipe names whichever source the row uses.
                str2[i] = (bool)copyOfDataGridView2n.Rows[listSelectedCells[i]].Cells[3].Value ? copyOfDataGridView2n.Rows[listSelectedCells[i]].Cells[2].Value.ToString() : copyOfDataGridView2n.Rows[listSelectedCells[i]].Cells[1].Value.ToString();
            }
            // ind must exist before the call because sort fills it with the original positions.
            ILArray<double> ind = 0;
            // Sorts the volume values descending and writes the original positions into ind, so
            // ind[0] is the layer with the largest value; that layer becomes the host medium for
            // the mixing rule.
            ILArray<double> sortdF4 = sort(values, ind, 1, true);
            // The host index is the one whose amount is largest.
            ILArray<complex> n_m_4in = re_n_m_4in[ind[0]];
            // The total amount later becomes the merged row's column 4 value.
            ILArray<double> sum = ILMath.sum(values, -1);
            // f_4in is the share of everything except the host. For values 60, 30 and 10 the host
            // is 60, sum is 100 and f_4in is 0.4, so the host share written to the file is 60.
            ILArray<double> f_4in = (sum - sortdF4[0]) / sum;
            // f1_4in leaves out both the host and the smallest value, so it is the share of the
            // middle layer; with 60, 30 and 10 it is 0.3, and f_4in - f1_4in = 0.1 belongs to the
            // smallest.
            ILArray<double> f1_4in = (sum - sortdF4[0] - sortdF4[2]) / sum;
            // With only two selected layers, values[2] and re_n_m_4in[2] keep their defaults of 0
            // and 1, so the empty slot sorts last and ind[2] points at it with zero share, which
            // Garn accepts.
            ILArray<complex> result = Garn(n_m_4in, f_4in, re_n_m_4in[ind[1]], f1_4in, re_n_m_4in[ind[2]]);// Garn_ch3(n_m_4in, f_4in, n1_4in, f1_4in, n2_4in
            // Only the first two selected layers carry a name in str2, so the two-layer case
            // relies on the empty slot sorting last.
            var fName = Path.GetFileNameWithoutExtension(str2[(int)(double)ind[0]]) + "_" + Math.Round((double)((1 - f_4in) * 100))
                + "__" + Path.GetFileNameWithoutExtension(str2[(int)(double)ind[1]]) + "_" + Math.Round((double)(f1_4in * 100));
            // A third recipe part, with the smallest share, is named only when three rows were
            // merged.
            if (listSelectedCells.Count == 3)
                fName  = fName + "__" + Path.GetFileNameWithoutExtension(str2[(int)(double)ind[2]]) + "_" + Math.Round((double)((f_4in - f1_4in) * 100));

            // Nothing is written, deleted or changed unless the user answers Yes.
            if (MessageBox.Show("Maxwell Garnett RI of a resulting layer is ∑n =" + result.ToString().Remove(0, 28) +
              $". Do you want to delete {listSelectedCells.Count} layers, " +
                $"create file '{fName}.gnt' and insert this resulting layer?",
                $"To convert {listSelectedCells.Count} layers into a single layer - Press 'Yes'",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                // save the 'gnt' to 'Resources / calcRI'
                string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "calcRI", fName + ".gnt");
                {
                    // The file is overwritten if it exists, and ASCII encoding turns any non-ASCII
                    // character in a source name into '?'.
                    using (var outputFile = new StreamWriter(Path.GetFullPath(filePath), false, new ASCIIEncoding()))
                    {
                        outputFile.WriteLine("# Maxwell Garnett effective medium approximations");  // 1
                        outputFile.WriteLine("# Denial of responsibility: you use this data at your own risk! ");  // 2
                        // The third line of the file stays blank, between the two header lines and
                        // the recipe.
                        outputFile.Write(outputFile.NewLine);  // 3  
                        // Each recipe line is a source name followed by its share in percent, in
                        // the same order as the name: host, middle, smallest.
                        outputFile.Write(str2[(int)(double)ind[0]] + $"   {(double)((1 - f_4in) * 100)} \n");
                        outputFile.Write(str2[(int)(double)ind[1]] + $"   {(double)(f1_4in * 100)} \n");
                        if (listSelectedCells.Count == 3)
                            outputFile.Write(str2[(int)(double)ind[2]] + $"   {(double)((f_4in - f1_4in) * 100)} \n");
                        // Closing before Notepad starts makes sure the text is flushed to disk
                        // when the editor reads it.
                        outputFile.Close();
                        // A failure to open Notepad is only reported; the file stays written and
                        // the grid update below still runs.
                        try
                        { Process.Start("notepad.exe", Path.GetFullPath(filePath)); }
                        catch (Exception e) { MessageBox.Show("Exception at Notepade Opening Occurred :" + e.Message + "," + e.StackTrace.ToString()); }
                    }
                }
                // Update comboBoxes in DGV in-memory
                P12.frm1.entryNamesDispFormula = P12.frm1.PopulateEntryNamesDispFormula(Path.Combine("Resources", "calcRI")); // including the recently added file 'fName'
                // NL + 2 covers the layers plus the first and last rows. Rebinding every row's
                // column 2 list makes the new .gnt name selectable, which the assignment to column
                // 2 below needs.
                for (int i = 0; i < NL + 2; i++)
                {
                    (((DataGridViewComboBoxCell)(copyOfDataGridView2n.Rows[i].Cells[2]))).DataSource = P12.frm1.entryNamesDispFormula;
                }

                // Removing at the same index count-1 times deletes the first rows of the run and
                // leaves the last one at listSelectedCells[0]. For rows 3, 4 and 5, rows 3 and 4
                // go, the old row 5 moves to 3 and is overwritten, and NL drops by 2.
                for (int i = 0; i < listSelectedCells.Count - 1; i++)
                { copyOfDataGridView2n.Rows.RemoveAt(listSelectedCells[0]); NL--; }


                // change row[firstSelectedRowIndex] by the converged MG-stack ===
                copyOfDataGridView2n.Rows[listSelectedCells[0]].Cells[5].Style.BackColor = SystemColors.Info; // to EMAcolumn4 totally in yellow
                copyOfDataGridView2n.Rows[listSelectedCells[0]].Cells[5].ToolTipText = $"The layer #{listSelectedCells[0]} is a Maxwell Garnett layer.";
                // The merged layer keeps the total amount of its parts, shown with up to two
                // decimals in invariant format.
                copyOfDataGridView2n.Rows[listSelectedCells[0]].Cells[4].Value = $"{((double)sum).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture)}";
                // Setting the check to true makes column 2, the new .gnt name, the source for this
                // row on any later read.
                copyOfDataGridView2n.Rows[listSelectedCells[0]].Cells[3].Value = true;  // now 'true' and formula should be added to combo-box
                copyOfDataGridView2n.Rows[listSelectedCells[0]].Cells[2].Value = fName + ".gnt";
                copyOfDataGridView2n.Rows[listSelectedCells[0]].Cells[1].Value = null;            // 'string' became simply 'null'
                // Real and imaginary parts are written with up to four decimals as 're + i×im',
                // the form the token parsing above reads back.
                string resul = $"{P12.frm0.ILArrayTo1DSystemArray<double>(real(result))[0].ToString("0.####", System.Globalization.CultureInfo.InvariantCulture)} + i×{P12.frm0.ILArrayTo1DSystemArray<double>(imag(result))[0].ToString("0.####", System.Globalization.CultureInfo.InvariantCulture)}";
                copyOfDataGridView2n.Rows[listSelectedCells[0]].Cells[0].Value = resul;
                copyOfDataGridView2n.Rows[listSelectedCells[0]].Cells[0].Style.BackColor = SystemColors.Info;
                copyOfDataGridView2n.Rows[listSelectedCells[0]].Cells[4].Style.BackColor = SystemColors.Info;
                copyOfDataGridView2n.Rows[listSelectedCells[0]].Cells[4].ToolTipText = $"The layer #{listSelectedCells[0]} is a Maxwell Garnett layer.";
                copyOfDataGridView2n.Rows[listSelectedCells[0]].Cells[4].Selected = false;
                RenumerateRows(P12.frm2.NL);
            }
        }
        /// <summary>
        /// Returns the square root of a Maxwell Garnett permittivity for host n_m_4in with two
        /// inclusions. f_4in is the total inclusion share, f1_4in the share of n1_4in, and the
        /// rest, f_4in − f1_4in, belongs to n2_4in. When both inclusions equal the host index, each
        /// weighted term reduces to the host permittivity and the denominator to 1, so the result
        /// is the host index.
        /// </summary>
        public ILRetArray<complex> Garn(ILInArray<complex> n_m_4in, ILInArray<double> f_4in, ILInArray<complex> n1_4in, ILInArray<double> f1_4in, ILInArray<complex> n2_4in)
        {
            using (ILScope.Enter(n_m_4in, f_4in, n1_4in, f1_4in, n2_4in))
            {
                ILArray<complex> n1 = n_m_4in,
                n2 = n1_4in,
                n3 = n2_4in;
                // ReSharper disable once InconsistentNaming
                ILArray<double> f2 = f_4in, f3 = f1_4in;
                // Shares are clamped so f2 stays in [0, 1] and f3 in [0, f2]. The second inclusion
                // share f2 − f3 therefore never goes negative, and f2 = 0 returns the host index.
                if (f2 < 0)
                    f2 = 0;
                if (f2 > 1)
                    f2 = 1;
                if (f3 < 0)
                    f3 = 0;
                if (f3 > f2)
                    f3 = f2;
                // convert to complex data type.
                ILArray<complex> fz = tocomplex(f2);
                ILArray<complex> fx = tocomplex(f3);
                ILArray<complex> ine1 = tocomplex(1.0);
                ILArray<complex> ine2 = tocomplex(2.0);
                ILArray<complex> ine3 = tocomplex(3.0);
                // Squaring the refractive indices gives the permittivities the mixing rule works
                // on.
                ILArray<complex> n1coef = n1 * n1;
                ILArray<complex> n2coef = n2 * n2;
                ILArray<complex> n3coef = n3 * n3;
                // Each inclusion adds its permittivity weighted by 3ε1/(εi + 2ε1), and the same
                // weights normalise the denominator. The complex square root turns the mixed
                // permittivity back into an index.
                return ILMath.sqrt(((ine1 - fz) * n1coef + (fx * n2coef * ine3 * n1coef) / (n2coef + ine2 * n1coef)
                    + ((fz - fx) * n3coef * ine3 * n1coef) / (n3coef + ine2 * n1coef)) /
                        ((ine1 - fz) + (fx * ine3 * n1coef) / (n2coef + ine2 * n1coef)
                    + ((fz - fx) * ine3 * n1coef) / (n3coef + ine2 * n1coef)));
            }

        }

        /// <summary>
        /// Mixes two phases with share fb of nb. For p it uses the harmonic mean of permittivities,
        /// εaεb/((1−f)εb + fεa); otherwise it uses the arithmetic mean, (1−f)εa + fεb. With na = 1,
        /// nb = 2 and fb = 0.5, the second gives ε = 2.5 (n ≈ 1.581) and the first gives 4/2.5 =
        /// 1.6 (n ≈ 1.265).
        /// </summary>
        public ILRetArray<complex> EMA_layers(ILInArray<complex> na4in, ILInArray<double> fb4in, ILInArray<complex> nb4in, bool isPol_p)
        {
            using (ILScope.Enter(na4in, fb4in, nb4in))
            {
                ILArray<complex> na = na4in, nb = nb4in;
                ILArray<double> fb = fb4in;
                ILArray<complex> fz = tocomplex(fb);
                ILArray<complex> na_coef = na * na;
                ILArray<complex> nb_coef = nb * nb;
                if (isPol_p)
                    return
                    sqrt((na_coef * nb_coef) / ((tocomplex(1.0) - fz) * nb_coef + fz * na_coef));
                else
                    return
                    sqrt((tocomplex(1.0) - fz) * na_coef + fz * nb_coef);
            }
        }
        /// <summary>
        /// Writes the grid as two Int32 values (column count, row count), then for every row and
        /// column either a true flag and the cell's ToString text, or two false flags for an empty
        /// cell. The suggested file name starts with NL and a ru-RU timestamp whose spaces and
        /// colons become underscores.
        /// </summary>
        private void button4SaveDGV_Click(object sender, EventArgs e)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(P12.frm2.pathName4Dir);
            // The folder is created first so the dialog can open in it even on first use.
            dirInfo.Create();
            string CurDateTime = DateTime.Now.ToString(new System.Globalization.CultureInfo("ru-RU")).Replace(' ', '_');
            string path = NL.ToString() + "Layers_" + CurDateTime.Replace(':', '_') + ".bin";
            SaveFileDialog sfdProj = new SaveFileDialog
            {
                InitialDirectory = Path.GetFullPath(P12.frm2.pathName4Dir),
                Filter = "BIN Files (*.bin) |*.bin",
                Title = "Select a bin file",
                FileName = path
            };
            // Determine whether the user selects a file from the dialog box.
            if (sfdProj.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                path = sfdProj.FileName;
                DataGridView dgvTmp = copyOfDataGridView2n;
                using (BinaryWriter writer = new BinaryWriter(File.Open(path, FileMode.Create)))
                {
                    writer.Write(dgvTmp.Columns.Count);
                    writer.Write(dgvTmp.Rows.Count);
                    foreach (DataGridViewRow r in dgvTmp.Rows)
                        for (int i = 0; i < dgvTmp.Columns.Count; i++)
                        {
                            object val = r.Cells[i].Value;
                            if (val == null)
                            {
                                // Two false flags are needed because the loader reads a flag and,
                                // on false, consumes one more boolean, which keeps the stream
                                // aligned.
                                writer.Write(false);
                                writer.Write(false);
                            }
                            else
                            {
                                writer.Write(true);
                                writer.Write(val.ToString());
                            }
                        }
                }
            }
        }
        /// <summary>
        /// Rebuilds the grid from a file in the save format, recreating the combo cells in columns
        /// 1 and 2 and restoring the row markings, the layer count and the enabled buttons.
        /// </summary>
        private void button4LoadDGV_Click(object sender, EventArgs e)
        {
            //Creates an instance of an OpenFileDialog to request a file to open.
            DirectoryInfo dirInfo = new DirectoryInfo(P12.frm2.pathName4Dir);
            dirInfo.Create();
            OpenFileDialog ofdProj = new OpenFileDialog();
            ofdProj.InitialDirectory = Path.GetFullPath(P12.frm2.pathName4Dir);
            ofdProj.Filter = "BIN Files (*.bin) |*.bin";
            ofdProj.Title = "Select a bin file";

            if (ofdProj.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The change handler is detached while cells are rebuilt, so it does not fire for
                // each loaded value, and is attached again at the end.
                copyOfDataGridView2n.CellValueChanged -= new DataGridViewCellEventHandler(P12.frm1.dataGridViewAny_CellValueChanged);
                // Determine whether the user selects a file from the dialog box.
                string path = ofdProj.FileName;
                DataGridView dgvTmp = copyOfDataGridView2n;
                // Mono's cell indexer inserts the new cell instead of replacing the old one, which is then dropped.
                void SetCell(int r, int c, DataGridViewCell cell) { dgvTmp.Rows[r].Cells[c] = cell; if (dgvTmp.Rows[r].Cells.Count > dgvTmp.ColumnCount) dgvTmp.Rows[r].Cells.RemoveAt(c + 1); }
                // Old rows are cleared, so the loaded file fully replaces the grid.
                dgvTmp.Rows.Clear();
                using (BinaryReader reader = new BinaryReader(File.Open(path, FileMode.Open)))
                {
                    int columns = reader.ReadInt32();
                    int rows = reader.ReadInt32();
                    for (int j = 0; j < rows; j++)
                    {
                        dgvTmp.Rows.Add();
                        // The names read from columns 1 and 2 are kept for this row, because
                        // column 3, read after them, needs whichever one is present.
                        String str1= null, str2= null;
                        for (int i = 0; i < columns; i++)
                        {
                            if (reader.ReadBoolean())
                            {
                                String val = reader.ReadString();

                                // A stored column 1 name puts source lists in both combo columns
                                // and hides column 2 as empty and read-only. The text itself is
                                // not placed in the cell here but kept in str1 for DefaultEntries.
                                if (i == 1)
                                {
                                    str1 = val;// remember
                                    DataGridViewComboBoxCell gridComboBox = new DataGridViewComboBoxCell();
                                    gridComboBox.DataSource = P12.frm1.entryNamesRIzip;
                                    SetCell(j, i, gridComboBox);
                                    dgvTmp.Rows[j].Cells[i].ValueType = typeof(String);
                                    // continue populating if one more type of comboboxes is specified in other columns
                                    DataGridViewComboBoxCell gridComboBox2 = new DataGridViewComboBoxCell();
                                    gridComboBox2.DataSource = P12.frm1.entryNamesDispFormula;
                                    SetCell(j, i + 1, gridComboBox2);
                                    dgvTmp.Rows[j].Cells[(i + 1)].ValueType = typeof(String);
                                    // add 'null' and disable editing
                                    dgvTmp.Rows[j].Cells[(i + 1)].Value = null; // disable selection
                                    (dgvTmp.Rows[j].Cells[(i + 1)] as DataGridViewComboBoxCell).DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
                                    dgvTmp.Rows[j].Cells[(i + 1)].ReadOnly = true;
                                }
                                else if (i == 2)
                                {
                                    str2 = val;
                                    DataGridViewComboBoxCell gridComboBox3 = new DataGridViewComboBoxCell();
                                    gridComboBox3.DataSource = P12.frm1.entryNamesRIzip;
                                    SetCell(j, i - 1, gridComboBox3);
                                    dgvTmp.Rows[j].Cells[(i - 1)].ValueType = typeof(String);
                                    dgvTmp.Rows[j].Cells[(i - 1)].Value = null; // disable selection
                                    (dgvTmp.Rows[j].Cells[(i - 1)] as DataGridViewComboBoxCell).DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
                                    dgvTmp.Rows[j].Cells[(i - 1)].ReadOnly = true;
                                    // continue populating if one more type of comboboxes is specified in other columns
                                    DataGridViewComboBoxCell gridComboBox4 = new DataGridViewComboBoxCell();
                                    gridComboBox4.DataSource = P12.frm1.entryNamesDispFormula;
                                    SetCell(j, i, gridComboBox4);
                                    dgvTmp.Rows[j].Cells[i].ValueType = typeof(String);

                                }
                                else if (i == 3)// update comboBoxes by info on "Maxwell Garnett effective medium approximations" 
                                {
                                    // This only runs when column 3 had a stored value, and prefers
                                    // the column 1 name when both exist.
                                    String str = str1 is null ? str2 : str1;
                                    P12.frm1.DefaultEntries(str, copyOfDataGridView2n, j);
                                }
                                else
                                    dgvTmp.Rows[j].Cells[i].Value = val;
                            }

                            else
                                reader.ReadBoolean();
                        }
                    }
                    // Rows are marked only after all of them are filled, since marking may read
                    // any cell of the row.
                    for (int i = 0; i < rows; i++)
                        P12.frm1.MarkLumLayers(i, dgvTmp);

                    // The first and last rows are not counted as layers, so a file with 5 rows
                    // gives NL = 3.
                    NL = rows - 2; textBox4NL.Text = NL.ToString();
                }
                // Columns 4 and 5 of the first and last rows are shaded as non-layer cells.
                copyOfDataGridView2n.Rows[0].Cells[4].Style.BackColor = SystemColors.Control;
                copyOfDataGridView2n.Rows[0].Cells[5].Style.BackColor = SystemColors.Control;
                copyOfDataGridView2n.Rows[copyOfDataGridView2n.Rows.Count - 1].Cells[4].Style.BackColor = SystemColors.Control;
                copyOfDataGridView2n.Rows[copyOfDataGridView2n.Rows.Count - 1].Cells[5].Style.BackColor = SystemColors.Control;
                copyOfDataGridView2n.CellValueChanged += new DataGridViewCellEventHandler(P12.frm1.dataGridViewAny_CellValueChanged);
                // These controls are enabled only after a file has loaded.
                button4SaveDGV.Enabled = true; button4Notepad.Enabled = true; button4Print.Enabled = true; textBox4NL.Enabled = true; textBoxX.Enabled = true; button2Step3.Enabled = true;
            }
        }
        /// <summary>
        /// Handling DataError suppresses the grid's default error dialog, for example when a stored
        /// combo value is not in its list.
        /// </summary>
        private void copyOfDataGridView2n_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            e.Cancel = true;
        }
        /// <summary>
        /// Prints one page showing the grid as it appears on screen. The bitmap is 10 pixels larger
        /// than the grid and is drawn at a 10-pixel offset, and the using declaration disposes it
        /// when the handler returns.
        /// </summary>
        private void printDocument_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            //convert control's visual surface to bitmap
            using Bitmap memoryImage = new Bitmap(copyOfDataGridView2n.Size.Width + 10, copyOfDataGridView2n.Size.Height + 10);
            copyOfDataGridView2n.DrawToBitmap(memoryImage, new Rectangle(0, 0, copyOfDataGridView2n.Width, copyOfDataGridView2n.Height));
            //cast it to Image and clear the graphic object of the e object
            e.Graphics.DrawImage(memoryImage, 10, 10);
        }
    } // partial class Form
} // end namespace
