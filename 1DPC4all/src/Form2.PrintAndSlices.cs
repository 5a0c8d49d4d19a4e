/*
 * Prints a copy of the layer table and manages the "2D" slice view. In the slice view each slice
 * gets a radio button laid over a column header of SliceDiffDGV4width and its own cloned,
 * row-reversed copy of copyOfDataGridView2n. Only one clone is visible at a time, and oldSliceN
 * holds its index. radioButtonList, listDGVfor2D, sliceColors, totalSliceN, oldSliceN and isIni
 * must stay in step: index i in each list belongs to the same slice. sliceColors must hold at
 * least as many colours as slices before any clone is built. CutoffCalc computes an element-wise
 * complex cutoff quantity from ILNumerics arrays.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Printing;
using System.Globalization;
using ILNumerics;
using static ILNumerics.ILMath;
using Microsoft.VisualBasic;
using CheckBox = System.Windows.Forms.CheckBox;
using Color = System.Drawing.Color;
using RadioButton = System.Windows.Forms.RadioButton;

namespace _1DPC4all
{
    public partial class Form2 : Form
    {
        /// <summary>
        /// Draws copyOfDataGridView2n as a boxed table with one header row, starting at (40, 20).
        /// Column widths come from the widest measured text in each column. The grid must have at
        /// least one row and one column, because cell [0,0] is read for the row height.
        /// </summary>
        private void printDocument1_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            System.Drawing.Graphics g = e.Graphics;
            int cellWidth, cellHeight;
            int leftMargin = 40;
            int xposition = leftMargin; //left margin
            int yposition = 20;  //top margin
            int myHeight = 0;
            int columnCount = copyOfDataGridView2n.ColumnCount;
            int rowCount = copyOfDataGridView2n.RowCount;
            using System.Drawing.Font fCell = new System.Drawing.Font("Tahoma", 12, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            using System.Drawing.Font fHeader = new System.Drawing.Font("Tahoma", 12, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            // Widths start at 0, so any non-empty header text sets the first width. That width is
            // measured with the bold header font.
            int[] columnWidths = new int[columnCount];
            int colIndex = 0, rowIndex = 0;
            //поиск самой длинной строки в колонке

            for (; colIndex < columnCount; colIndex++)
            {
                if (g.MeasureString(copyOfDataGridView2n.Columns[colIndex].HeaderText, fCell).Width > columnWidths[colIndex])
                {
                    columnWidths[colIndex] = (int)g.MeasureString(copyOfDataGridView2n.Columns[colIndex].HeaderText,
                                                                  fHeader).Width;
                }
            }
            colIndex = 0;
            // colIndex is reset after each inner loop because the loops share counters declared
            // outside them.
            for (; rowIndex < rowCount; rowIndex++)
            {
                for (; colIndex < columnCount; colIndex++)
                {
                    if (g.MeasureString(copyOfDataGridView2n[colIndex, rowIndex].Value?.ToString(), fCell).Width > columnWidths[colIndex])
                    {
                        columnWidths[colIndex] = (int)g.MeasureString(copyOfDataGridView2n[colIndex, rowIndex].Value.ToString(),
                                                                      fCell).Width;
                    }
                }
                colIndex = 0;
            }
            colIndex = 0;
            rowIndex = 0;
            string text = "";
            cellWidth = columnWidths[colIndex];
            // The height of cell [0,0] is used for every body-row rectangle.
            cellHeight = copyOfDataGridView2n[colIndex, rowIndex].Size.Height;
            //описание таблицы
            using System.Drawing.SolidBrush cellBrush = new System.Drawing.SolidBrush(Color.Black);

            for (; colIndex < columnCount; colIndex++)
            {
                cellWidth = columnWidths[colIndex];
                // The header row is twice the height of the first row's cells.
                myHeight = 2 * copyOfDataGridView2n[colIndex, rowIndex].Size.Height;
                System.Drawing.Rectangle cellRect = new System.Drawing.Rectangle(xposition, yposition, cellWidth, myHeight);
                //значения колонок
                text = copyOfDataGridView2n.Columns[colIndex].HeaderText;
                g.DrawRectangle(System.Drawing.Pens.Black, cellRect);
                // The header text's y is the top margin scaled by 1.4, so with yposition 20 it
                // lands at 28, 8 pixels below the header box's top.
                g.DrawString(text, fHeader, cellBrush,
                               xposition, (int)Math.Round(yposition * 1.4));
                //next column
                xposition += columnWidths[colIndex];
            }
            colIndex = 0;
            xposition = leftMargin;
            // myHeight still holds the doubled height from the last header cell, so the first body
            // row starts just under the header box.
            yposition += myHeight;
            //значения ячеек
            for (; rowIndex < rowCount; rowIndex++)
            {
                for (; colIndex < columnCount; colIndex++)
                {
                    cellWidth = columnWidths[colIndex];
                    myHeight = copyOfDataGridView2n[colIndex, rowIndex].Size.Height;
                    // The box is drawn with the height of cell [0,0], but the next row's y is
                    // moved by myHeight, the height of this row's last cell.
                    System.Drawing.Rectangle cellRect = new System.Drawing.Rectangle(xposition, yposition, cellWidth, cellHeight);

                    //ячейка с текстом
                    text = copyOfDataGridView2n[colIndex, rowIndex].Value?.ToString();
                    g.DrawRectangle(System.Drawing.Pens.Black, cellRect);
                    g.DrawString(text, fCell, cellBrush,
                                   xposition, yposition);
                    //next column
                    xposition += columnWidths[colIndex];
                }
                colIndex = 0;
                xposition = leftMargin;
                yposition += myHeight;
            }
            //конец цикла
        }

        /// <summary>
        /// Opens a print preview of the table. Holding exactly Ctrl (no other modifier) switches to
        /// printDocument_PrintPage in landscape after clearing the grid selection; any other state
        /// uses the table printer above.
        /// </summary>
        private void button4Print_Click(object sender, EventArgs e)
        {
            using PrintDocument pd = new PrintDocument();
            if (ModifierKeys == Keys.Control)
            {
                copyOfDataGridView2n.ClearSelection();
                pd.PrintPage += new PrintPageEventHandler(printDocument_PrintPage);
                pd.DefaultPageSettings.Landscape = true; //делаем горизонтальный формат
            }
            else
            {
                pd.PrintPage += new PrintPageEventHandler(printDocument1_PrintPage);
            }
            using PrintPreviewDialog preview = new PrintPreviewDialog();
            preview.Document = pd;
            // ShowDialog blocks until the preview closes, so pd and preview are disposed only
            // afterwards.
            preview.ShowDialog();
        }

        /// <summary>
        /// Switches between the single table and the slice view. On the first check the slices are
        /// built from the table. On a later check the user either keeps the existing slices (Retry)
        /// or rebuilds three fresh ones from the current table (Cancel). Unchecking hides the slice
        /// controls and shows the table again.
        /// </summary>
        private void checkBox2D_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBox2D.Checked)
            {
                if (isIni)
                {
                    // The width grid gets its single row here, before the initialising branch of
                    // ResizeNumberOfSlices writes into Rows[0].
                    SliceDiffDGV4width.Rows.Add(1);
                    RestartOrNew(3, isIni);
                }
                else
                {
                    if (MessageBox.Show("Do you want to continue [=> Retry] with the already created slices or [Cancel] them and generate new slices from the current table?", "Retry and continue || Cancel and generate new", MessageBoxButtons.RetryCancel, MessageBoxIcon.Question) == DialogResult.Retry)
                        RestartOrNew(totalSliceN, false);
                    else
                    {
                        // RestartOrNew sets isIni back to false, so after the next call the slice
                        // count is 3 and the slices still use the old clones.
                        isIni = !isIni;
                        textBox4SlicesN.Text = "3";
                        RestartOrNew(3, false);
                        // totalSliceN is 3 at this point, so this removes every radio button and
                        // clone while the width-grid columns stay. The second toggle then makes
                        // isIni true, so RestartOrNew rebuilds three buttons and clones from the
                        // current table through the initialising branch.
                        for (int i = 0; i < totalSliceN; i++)
                        {
                            radioButtonList[radioButtonList.Count - 1].Dispose(); // Dispose also takes a control off its parent
                            radioButtonList.RemoveAt(radioButtonList.Count - 1);
                            listDGVfor2D[listDGVfor2D.Count - 1].Dispose();
                            listDGVfor2D.RemoveAt(listDGVfor2D.Count - 1);
                        }
                        isIni = !isIni;
                        RestartOrNew(totalSliceN, isIni);
                        n_eff = null;
                        d_eff = null;
                        // Disposing a control takes it out of the collection, so repeatedly
                        // disposing index 0 empties the panel.
                        if (flowLayoutPanel4nEff.Controls != null && flowLayoutPanel4nEff.Controls.Count > 0)
                            while (flowLayoutPanel4nEff.Controls.Count > 0) flowLayoutPanel4nEff.Controls[0].Dispose();
                        groupBox4Neff.Text = "";
                        button4E2xу.Enabled = false;
                    }
                }
            }
            else
            {
                // Hides the clone that is currently shown before the plain table is brought back.
                listDGVfor2D[oldSliceN].Visible = false;
                listDGVfor2D[oldSliceN].Enabled = false;
                copyOfDataGridView2n.Show();
                SwitchVisibleAndEnable(false);
            }

            // Shows the slice controls and resizes to _totalSliceN slices. It then sets isIni to
            // false, so later calls treat the slices as existing, and shows the clone at
            // oldSliceN.
            void RestartOrNew(int _totalSliceN, bool _isIni)
            {
                SwitchVisibleAndEnable(true);
                textBox4SlicesN.BringToFront();
                sliceColors = SelectIniColours(_totalSliceN);
                ResizeNumberOfSlices(_totalSliceN, _isIni);
                ReColorAll(_totalSliceN);
                isIni = false;
                listDGVfor2D[oldSliceN].Visible = true;
                listDGVfor2D[oldSliceN].Enabled = true;
            }

            // Shows either the plain table or the slice controls, never both. button4E2xу only has
            // its visibility toggled here; its Enabled state is set elsewhere.
            void SwitchVisibleAndEnable(bool isVisible)
            {
                copyOfDataGridView2n.Enabled = !isVisible;
                copyOfDataGridView2n.Visible = !isVisible;
                flowLayoutPanel4nEff.Enabled = isVisible;
                flowLayoutPanel4nEff.Visible = isVisible;
                SliceDiffDGV4width.Enabled = isVisible;
                SliceDiffDGV4width.Visible = isVisible;
                textBox4SlicesN.Enabled = isVisible;
                textBox4SlicesN.Visible = isVisible;
                groupBox4Neff.Enabled = isVisible;
                groupBox4Neff.Visible = isVisible;
                button2DCalc.Enabled = isVisible;
                button2DCalc.Visible = isVisible;
                button4E2xу.Visible = isVisible;
            }
        }

        /// <summary>
        /// Asks the grid for its preferred size with no size limit and applies that height, so all
        /// rows fit without a vertical scroll.
        /// </summary>
        void AutoHeightGrid(DataGridView grid)
        {
            var h = grid.GetPreferredSize(new System.Drawing.Size(0, 0));
            grid.Height = h.Height;
        }
        /// <summary>
        /// Change amount of 2D cross-sections (i.e. slices) at DGVs of bot side
        /// and visual positions of the corresponding radiobuttons in SliceDiff4Z DGV
        /// </summary>
        /// <param name="newNS"> Slices total amount </param>
        private void ResizeNumberOfSlices(int newNS, bool isIni = false)
        {
            // Colours are recomputed first because AddRadioButtonAndDGV reads sliceColors[i] for
            // the new slices.
            sliceColors = SelectIniColours(newNS);
            // Shrinking removes the last radio button, clone and width column once per removed
            // slice, then marks the new last width cell as "∞" and read-only. For example, going
            // from 5 to 3 runs twice and leaves the cells ∞, 3, ∞.
            if (newNS < totalSliceN) //удаление срезов                      
            {
                for (int i = 0; i < (totalSliceN - newNS); i++)
                {
                    radioButtonList[radioButtonList.Count - 1].Dispose(); // Dispose also takes a control off its parent
                    radioButtonList.RemoveAt(radioButtonList.Count - 1);

                    listDGVfor2D[listDGVfor2D.Count - 1].Dispose();
                    listDGVfor2D.RemoveAt(listDGVfor2D.Count - 1);

                    SliceDiffDGV4width.Columns.RemoveAt(SliceDiffDGV4width.Columns.Count - 1);
                    SliceDiffDGV4width.Rows[0].Cells[SliceDiffDGV4width.Rows[0].Cells.Count - 1].Value = "∞";
                    SliceDiffDGV4width.Rows[0].Cells[SliceDiffDGV4width.Rows[0].Cells.Count - 1].ReadOnly = true;
                }
            }
            else if (isIni == true && newNS == totalSliceN)
            {
                // The initialising branch expects the width grid to already have totalSliceN
                // columns and one row. It builds a button and a clone for each column.
                for (int i = 0; i < totalSliceN; i++)
                {
                    AddRadioButtonAndDGV(i);
                }

                SliceDiffDGV4width.Rows[0].DefaultCellStyle.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
                SliceDiffDGV4width.Rows[0].HeaderCell.Value = "width, μm →";
                SliceDiffDGV4width.Rows[0].Cells[0].Value = "∞";
                SliceDiffDGV4width.Rows[0].Cells[0].ReadOnly = true;
                // For three slices the widths read ∞, 3, ∞. The outer slices are infinite and
                // read-only, and only the inner widths can be edited.
                SliceDiffDGV4width.Rows[0].Cells[1].Value = 3;
                oldSliceN = 1;
                // Checking slice 1 fires rb_CheckedChanged, which shows that slice's clone.
                radioButtonList[oldSliceN].Checked = true;

                SliceDiffDGV4width.Rows[0].Cells[1].ReadOnly = false;
                SliceDiffDGV4width.Rows[0].Cells[SliceDiffDGV4width.Rows[0].Cells.Count - 1].Value = "∞";
                SliceDiffDGV4width.Rows[0].Cells[SliceDiffDGV4width.Rows[0].Cells.Count - 1].ReadOnly = true;
                SliceDiffDGV4width.TopLeftHeaderCell.Value = "↑max(Slice)";
                SliceDiffDGV4width.TopLeftHeaderCell.Style.BackColor = System.Drawing.SystemColors.Info;

                int delt = 4; //must be even number
                System.Drawing.Point bot = SliceDiffDGV4width.Location;
                bot.X += delt;
                bot.Y += delt;
                // The slice-count box sits 4 pixels inside the width grid's corner. The calculate
                // button sits above it by the row-header height plus 12 pixels.
                textBox4SlicesN.Location = bot;
                System.Drawing.Point top = bot;
                top.X -= delt;
                top.Y -= SliceDiffDGV4width.Rows[0].HeaderCell.Size.Height + 3 * delt;
                button2DCalc.Location = top;
            }
            else
            {
                // Growing adds one column per new slice before adding its button, because the
                // button is placed over that column's header. The old last "∞" cell becomes an
                // editable width of 2. For example, 3 → 4 gives ∞, 3, 2, ∞.
                for (int i = 0; i < (newNS - totalSliceN); i++)
                {
                    SliceDiffDGV4width.Columns.Add("slice" + (totalSliceN + i + 1).ToString(), "Slice" + (totalSliceN + i + 1).ToString()); // one-based, like its radio button
                    SliceDiffDGV4width.Rows[0].Cells[totalSliceN + i].ReadOnly = false;
                    AddRadioButtonAndDGV(totalSliceN + i);
                    SliceDiffDGV4width.Rows[0].Cells[SliceDiffDGV4width.Rows[0].Cells.Count - 2].Value = 2;
                    SliceDiffDGV4width.Rows[0].Cells[SliceDiffDGV4width.Rows[0].Cells.Count - 2].ReadOnly = false;
                    SliceDiffDGV4width.Rows[0].Cells[SliceDiffDGV4width.Rows[0].Cells.Count - 1].Value = "∞";
                    SliceDiffDGV4width.Rows[0].Cells[SliceDiffDGV4width.Rows[0].Cells.Count - 1].ReadOnly = true;
                }
            }
            totalSliceN = newNS;
            ReColorAll(totalSliceN);
            // If no radio button is checked (for example because the checked one was disposed),
            // the last slice is selected so one clone is always shown.
            if (!radioButtonList.Any(radButton => radButton.Checked))
                radioButtonList[totalSliceN - 1].Checked = true;
        }

        /// <summary>
        /// Builds slice i: a header radio button, a clone of the table with rows reversed and the
        /// outer labels set, and the clone added to the form hidden. The clone also gets the
        /// table's layout and the same event handlers. Column i must already exist in the width
        /// grid, and sliceColors must have an entry i.
        /// </summary>
        private void AddRadioButtonAndDGV(int i)
        {
            // PrepareRadioButton also appends the button to radioButtonList, so the caller must
            // not add it again.
            SliceDiffDGV4width.Controls.Add(PrepareRadioButton(i));
            listDGVfor2D.Add(CloneDataGridView(copyOfDataGridView2n));
            ReverseDGVrows(listDGVfor2D[i], true);
            this.Controls.Add(listDGVfor2D[i]);
            listDGVfor2D[i].Enabled = false;
            listDGVfor2D[i].Visible = false;
            // Header visual styles are turned off so the header BackColor set next is actually
            // drawn.
            listDGVfor2D[i].EnableHeadersVisualStyles = false;
            listDGVfor2D[i].ColumnHeadersDefaultCellStyle.BackColor = sliceColors[i];
            // The Tag is the one-based slice number. It prefixes the first header, so slice 0
            // shows "[1] …".
            listDGVfor2D[i].Tag = i + 1;
            listDGVfor2D[i].Columns[0].HeaderText = $"[{listDGVfor2D[i].Tag}] {listDGVfor2D[i].Columns[0].HeaderText}";

            // These copied settings overwrite the AllowUserToAddRows = false that
            // CloneDataGridView set.
            listDGVfor2D[i].AllowUserToAddRows = copyOfDataGridView2n.AllowUserToAddRows;
            listDGVfor2D[i].AllowUserToDeleteRows = copyOfDataGridView2n.AllowUserToDeleteRows;
            listDGVfor2D[i].AutoSizeColumnsMode = copyOfDataGridView2n.AutoSizeColumnsMode;
            listDGVfor2D[i].AutoSizeRowsMode = copyOfDataGridView2n.AutoSizeRowsMode;
            listDGVfor2D[i].BackgroundColor = copyOfDataGridView2n.BackgroundColor;
            listDGVfor2D[i].BorderStyle = copyOfDataGridView2n.BorderStyle;
            listDGVfor2D[i].ColumnHeadersHeightSizeMode = copyOfDataGridView2n.ColumnHeadersHeightSizeMode;
            listDGVfor2D[i].Location = copyOfDataGridView2n.Location;
            listDGVfor2D[i].Name = $"copy_{i}";
            listDGVfor2D[i].RowHeadersVisible = copyOfDataGridView2n.RowHeadersVisible;
            listDGVfor2D[i].RowTemplate.Height = copyOfDataGridView2n.RowTemplate.Height;
            listDGVfor2D[i].Size = copyOfDataGridView2n.Size;
            listDGVfor2D[i].TabIndex = copyOfDataGridView2n.TabIndex;

            // The clone gets the same handlers as the table, both this form's and frm1's shared
            // grid handlers, so it behaves like the table when edited.
            listDGVfor2D[i].CellMouseDown += new DataGridViewCellMouseEventHandler(this.copyOfDataGridView2n_CellMouseDown);
            listDGVfor2D[i].DataError += new DataGridViewDataErrorEventHandler(this.copyOfDataGridView2n_DataError);
            listDGVfor2D[i].CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(P12.frm1.dataGridViewAny_CellValueChanged);
            listDGVfor2D[i].CurrentCellDirtyStateChanged += new System.EventHandler(P12.frm1.dataGridViewAny_CurrentCellDirtyStateChanged);
            listDGVfor2D[i].CellMouseDown += new DataGridViewCellMouseEventHandler(P12.frm1.dataGridViewAny_CellMouseDown);
            listDGVfor2D[i].EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(P12.frm1.dataGridViewAny_EditingControlShowing);
            listDGVfor2D[i].CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(P12.frm1.dataGridViewAny_CellEndEdit);
        }

        /// <summary>
        /// Makes the radio button for slice i, labelled "Slice" plus the one-based number. It is
        /// fitted inside the header cell of column i, 4 pixels smaller in each direction and
        /// centred. For example, an 80×40 header gives a 76×36 button offset by (2, 2). The button
        /// is added to radioButtonList here.
        /// </summary>
        RadioButton PrepareRadioButton(int i)
        {
            RadioButton rb = new RadioButton { Text = "Slice" + (i + 1).ToString() };
            radioButtonList.Add(rb);
            rb.AutoSize = false;
            rb.CheckAlign = ContentAlignment.BottomCenter;
            rb.TextAlign = ContentAlignment.TopCenter;
            Rectangle rect = SliceDiffDGV4width.GetCellDisplayRectangle(i, -1, true);
            var margin = 4; //shift
            rb.Width = rect.Width - margin;
            rb.Height = rect.Height - margin;
            System.Drawing.Point loc = rect.Location;
            loc.X = rect.Location.X + margin / 2;
            loc.Y = rect.Location.Y + margin / 2;
            rb.Location = loc;
            rb.CheckedChanged += new System.EventHandler(this.rb_CheckedChanged);
            return rb;
        }
        private void rb_CheckedChanged(object sender, System.EventArgs e)
        {
            var rb = sender as RadioButton;
            // The unchecking of other buttons also raises this event; those calls return here.
            if (!rb.Checked) return;
            // The buttons share a grid rather than a group, so exclusivity is enforced by hand,
            // comparing the buttons by Text.
            foreach (RadioButton r in radioButtonList)
            {
                if (r.Text != rb.Text)
                {
                    if (r.Checked == true) { r.Checked = false; };
                }
            }
            // The slice index comes from the label: TrimStart removes the leading letters, so
            // "Slice12" gives 12 and then index 11.
            int cellN = Convert.ToInt32(rb.Text.TrimStart("Slice".ToCharArray())) - 1;
            Control currentlyShowingDGV = listDGVfor2D[cellN];
            // After shrinking, oldSliceN can point past the end of the list, so the previous clone
            // is hidden only if it still exists.
            if (listDGVfor2D.Count - 1 >= oldSliceN)
            {
                listDGVfor2D[oldSliceN].Visible = false;
                listDGVfor2D[oldSliceN].Enabled = false;
            }
            currentlyShowingDGV.Visible = true;
            currentlyShowingDGV.Enabled = true;
            oldSliceN = cellN;
        }

        /// <summary>
        /// Any key turns the box yellow with red text to mark an unconfirmed value; Enter turns it
        /// lime and applies the number. Counts outside 3–14, or text that does not parse, are reset
        /// to 3 or 14 without resizing. A valid count is applied only after a Yes and only if it
        /// differs from totalSliceN.
        /// </summary>
        private void textBox4SlicesN_KeyPress(object sender, KeyPressEventArgs e)
        {
            textBox4SlicesN.BackColor = System.Drawing.Color.LightYellow;
            textBox4SlicesN.ForeColor = System.Drawing.Color.Red;
            if (e.KeyChar == '\r')
            {
                textBox4SlicesN.BackColor = System.Drawing.Color.Lime;
                textBox4SlicesN.ForeColor = System.Drawing.Color.Black;
                int num;
                bool isParsed = int.TryParse(textBox4SlicesN.Text, NumberStyles.Any, CultureInfo.InvariantCulture, out num);
                if (isParsed)
                {
                    if (num < 3)
                    {
                        MessageBox.Show($"Number of slices must be ≥ 3 (i.e., ≥ 1 waveguides)", "wrong range", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        textBox4SlicesN.Text = "3";
                        return;
                    }
                    else if (num > 14)
                    {
                        MessageBox.Show("Try to be more realistic", "wrong range", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        textBox4SlicesN.Text = "14";
                        return;
                    }
                    // Two of the slices are the outer ones, so num slices means num − 2
                    // waveguides; for example, 5 slices give 3.
                    if (MessageBox.Show($"Do you want to create {num} slices (s)? " + $"(i.e., {num - 2} waveguide)", "Split to slices", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        if (num != totalSliceN) ResizeNumberOfSlices(num);
                }
                else
                {
                    MessageBox.Show($"Insert a whole number ≥ 3", "wrong format", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    textBox4SlicesN.Text = "3";
                }
            }
        }

        /// <summary>
        /// Copies the columns and row values of dgv_org into a new grid. If an exception occurs it
        /// is shown in a message box and the copy built so far is returned.
        /// </summary>
        private DataGridView CloneDataGridView(DataGridView dgv_org)
        {
            DataGridView dgv_copy = new DataGridView();
            try
            {
                if (dgv_copy.Columns.Count == 0)
                {
                    foreach (DataGridViewColumn dgvc in dgv_org.Columns)
                    {
                        var column = dgvc.Clone() as DataGridViewColumn;
                        column.HeaderCell = (DataGridViewColumnHeaderCell)dgvc.HeaderCell.Clone(); // Mono's Clone shares the header cell (text and colour)
                        dgv_copy.Columns.Add(column);
                    }
                }
                DataGridViewRow row = new DataGridViewRow();
                for (int i = 0; i < dgv_org.Rows.Count; i++)
                {
                    // A cloned row has the source row's cell structure but not its values, so the
                    // values are copied one by one by column position.
                    row = (DataGridViewRow)dgv_org.Rows[i].Clone();
                    int intColIndex = 0;
                    foreach (DataGridViewCell cell in dgv_org.Rows[i].Cells)
                    {
                        row.Cells[intColIndex].Value = cell.Value;
                        intColIndex++;
                    }
                    dgv_copy.Rows.Add(row);
                }
                // The copy has no new-row placeholder, so the later row reversal moves only data
                // rows.
                dgv_copy.AllowUserToAddRows = false;
                dgv_copy.Refresh();
            }
            catch (Exception exc)
            {
                MessageBox.Show("Exception at Notepade Opening Occurred :" + exc.Message + "," + exc.StackTrace.ToString());
            }
            return dgv_copy;
        }
        /// <summary>Select the first numChan colours, evenly spread over the hue circle
        /// </summary>
        /// <param name="numChan"> quantity of color </param>
        /// <returns></returns>
        public HSLColor[] SelectIniColours(int numChan)
        {
            // A count of 0 returns an empty array.
            HSLColor[] retColors = new HSLColor[numChan];
            for (int i = 0; i < numChan; i++)
            {
                // Hue i·360/n spreads the colours evenly. For n=4 that gives 0, 90, 180, 270.
                // Saturation and luminance use the 0..240 scale: full saturation, mid luminance
                // (240 would be white for every hue).
                retColors[i] = new HSLColor(i*360d/ numChan, 240, 120);
            }
            return retColors;
        }
        /// <summary>
        /// Applies sliceColors to the first NN clone headers and radio buttons. NN must not exceed
        /// the length of either list or of sliceColors.
        /// </summary>
        public void ReColorAll(int NN)
        {
            for (int index = 0; index < NN; index++)
            {
                listDGVfor2D[index].ColumnHeadersDefaultCellStyle.BackColor = sliceColors[index];
                radioButtonList[index].BackColor = sliceColors[index];
            }
        }

        /// <summary>
        /// Reverse data in DataGridView rows
        /// </summary>
        /// <param name="dgv"> DataGridView in which rows are to be reversed </param>
        private void ReverseDGVrows(DataGridView dgv, bool is_n0_ne_flipped = false)
        {
            // https://stackoverflow.com/questions/13222176/why-are-my-datagridview-rows-ordered-oppositely
            List<DataGridViewRow> collection = new List<DataGridViewRow>();
            // Rows are copied out and the grid is cleared before they are added back, because a
            // row can belong to only one grid at a time.
            collection.AddRange(dgv.Rows.Cast<DataGridViewRow>());
            collection.Reverse();
            dgv.Rows.Clear();
            dgv.Rows.AddRange(collection.ToArray());
            // When flipping, column 4 gets "∞" in the new first row and "0" in the last. Column 5
            // labels them nₑ and n₀. The grid needs at least six columns.
            if (is_n0_ne_flipped && dgv.Rows.Count > 0)
            {
                dgv.Rows[dgv.Rows.Count - 1].Cells[4].Value = "0"; //ghost last line of narrowest layer in reversed oprder
                dgv.Rows[0].Cells[4].Value = "∞";
                dgv.Rows[0].Cells[5].Value = "nₑ";
                dgv.Rows[dgv.Rows.Count - 1].Cells[5].Value = "n₀";
            }
        }

        /// <summary>
        /// Computes a complex cutoff value element by element. It uses λ from frm1's wavelength
        /// box, the layer indices n3_4, the index ne4 and the per-point value
        /// Z_opposite_to_ne_at_ne_4. The 1×1×nPoints inputs broadcast against n3_4, whose layout is
        /// given in the comments below.
        /// </summary>
        private ILRetArray<complex> CutoffCalc(ILInArray<complex> ne4in, ILInArray<complex> n3_4in, ILInArray<complex> Z_opposite_to_ne_at_ne_4in)
        {
            // ILScope.Enter takes ownership of the input arrays for this call, and the returned
            // ILRetArray leaves the scope to the caller.
            using var _ = ILScope.Enter(n3_4in, ne4in, Z_opposite_to_ne_at_ne_4in);
            //dim(n3_4) = nn2 x (total_num_of_layers -1) x (nPoints)
            //dim(ne4in) = 1 x 1 x (nPoints)
            //dim(Z_opposite_to_ne_at_ne_4in) = 1 x 1 x (nPoints)
            ILArray<complex> n3_4 = (n3_4in);
            // Local ILArray copies are needed because ILInArray parameters cannot be used directly
            // in the expressions below.
            ILArray<complex> ne4 = (ne4in);
            ILArray<complex> Z_opposite_to_ne_at_ne_4 = (Z_opposite_to_ne_at_ne_4in);
            //For Non-MQW sample some sample eigen-eqns roots are complex/evanescent
            //Layer angles (k×sinθ) could be complex
            //Expected TE decline from n_1*|k| (cladding) to n_WG_TE*|k|(cover) [n_1 ≥ n_WG_TE] //https://doi.org/10.1016/j.ijleo.2017.11.171
            //Expected TM decline from n_3*|k| (substrate) to n_WG_TM*|k|(cover) [n_3 ≥ n_WG_TM]
            ILArray<complex> p_c = (0 * imUnit);
            //https://doi.org/10.3390/ma14154254
            //https://doi.org/10.1016/j.optmat.2010.05.008
            //https://doi.org/10.1016/j.optmat.2010.05.008 
            //https://doi.org/10.1002/(SICI)1097-010X(1999)280:1<1::AID-JEZ1>3.0.CO;2-H - Hasial exact formalasim of cutoff frequence
            if (P12.frm1.radio4p_pol.Checked)
                p_c = tocomplex(P12.frm1.str2dbl(P12.frm1.textBox4Lambda.Text) / (-2 * pi)) * atan(imUnit * n3_4 * n3_4 * Z_opposite_to_ne_at_ne_4 / sqrt(n3_4 * n3_4 - ne4 * ne4)) / sqrt(n3_4 * n3_4 - ne4 * ne4);
            else
                p_c = tocomplex(P12.frm1.str2dbl(P12.frm1.textBox4Lambda.Text) / (2 * pi)) * atan(-imUnit / (sqrt(n3_4 * n3_4 - ne4 * ne4) * Z_opposite_to_ne_at_ne_4)) / sqrt(n3_4 * n3_4 - ne4 * ne4);
            //https://doi.org/10.1063/1.1339270 
            //https://doi.org/10.1109/JSTQE.2002.1016377 - TM может быть cutoff в поглощ среде
            return p_c;
        }
    }
}
