using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;



namespace _1DPC4all
{
  public partial class Form2 : Form
  {
    private void InitializeComponent()
    {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form2));
            copyOfDataGridView2n = new System.Windows.Forms.DataGridView();
            panel4NL = new System.Windows.Forms.Panel();
            label4NL = new System.Windows.Forms.Label();
            textBox4NL = new System.Windows.Forms.TextBox();
            labelRhoLambda = new System.Windows.Forms.Label();
            button4Notepad = new System.Windows.Forms.Button();
            button2Step3 = new System.Windows.Forms.Button();
            checkBox4loss = new System.Windows.Forms.CheckBox();
            textBox4Im_n = new System.Windows.Forms.TextBox();
            groupBox4chooseLambdaRho = new System.Windows.Forms.GroupBox();
            label1 = new System.Windows.Forms.Label();
            radioButton4Disp = new System.Windows.Forms.RadioButton();
            labelAsSeparator = new System.Windows.Forms.Label();
            textBox4RhoMax = new System.Windows.Forms.TextBox();
            textBox4LambdaMax = new System.Windows.Forms.TextBox();
            textBox4RhoMin = new System.Windows.Forms.TextBox();
            textBox4LambdaMin = new System.Windows.Forms.TextBox();
            radioButton2Lambda = new System.Windows.Forms.RadioButton();
            radioButton2Rho = new System.Windows.Forms.RadioButton();
            checkBox4Film = new System.Windows.Forms.CheckBox();
            textBox2metalThickness = new System.Windows.Forms.TextBox();
            panel2Film = new System.Windows.Forms.Panel();
            label_dm2 = new System.Windows.Forms.Label();
            comboBox4Mp = new System.Windows.Forms.ComboBox();
            dataGridView4Film = new System.Windows.Forms.DataGridView();
            button4SaveDGV = new System.Windows.Forms.Button();
            button4LoadDGV = new System.Windows.Forms.Button();
            button4Print = new System.Windows.Forms.Button();
            panelX = new System.Windows.Forms.Panel();
            labelX = new System.Windows.Forms.Label();
            textBoxX = new System.Windows.Forms.TextBox();
            checkBox2D = new System.Windows.Forms.CheckBox();
            SliceDiffDGV4width = new System.Windows.Forms.DataGridView();
            slice1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            slice2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            slice3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            textBox4SlicesN = new System.Windows.Forms.TextBox();
            button2DCalc = new System.Windows.Forms.Button();
            flowLayoutPanel4nEff = new System.Windows.Forms.FlowLayoutPanel();
            groupBox4Neff = new System.Windows.Forms.GroupBox();
            button4E2xу = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)copyOfDataGridView2n).BeginInit();
            panel4NL.SuspendLayout();
            groupBox4chooseLambdaRho.SuspendLayout();
            panel2Film.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dataGridView4Film).BeginInit();
            panelX.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)SliceDiffDGV4width).BeginInit();
            groupBox4Neff.SuspendLayout();
            SuspendLayout();
            // 
            // copyOfDataGridView2n
            // 
            copyOfDataGridView2n.AllowUserToAddRows = false;
            copyOfDataGridView2n.AllowUserToDeleteRows = false;
            copyOfDataGridView2n.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            copyOfDataGridView2n.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCells;
            copyOfDataGridView2n.BackgroundColor = System.Drawing.SystemColors.Control;
            copyOfDataGridView2n.BorderStyle = System.Windows.Forms.BorderStyle.None;
            copyOfDataGridView2n.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            copyOfDataGridView2n.Location = new Point(29, 45);
            copyOfDataGridView2n.Name = "copyOfDataGridView2n";
            copyOfDataGridView2n.RowHeadersVisible = false;
            copyOfDataGridView2n.Size = new Size(905, 477);
            copyOfDataGridView2n.TabIndex = 4;
            copyOfDataGridView2n.CellMouseDown += copyOfDataGridView2n_CellMouseDown;
            copyOfDataGridView2n.DataError += copyOfDataGridView2n_DataError;
            // 
            // panel4NL
            // 
            panel4NL.AutoSize = true;
            panel4NL.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            panel4NL.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            panel4NL.Controls.Add(label4NL);
            panel4NL.Controls.Add(textBox4NL);
            panel4NL.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point);
            panel4NL.Location = new Point(667, 6);
            panel4NL.Name = "panel4NL";
            panel4NL.Size = new Size(196, 29);
            panel4NL.TabIndex = 8;
            // 
            // label4NL
            // 
            label4NL.AutoSize = true;
            label4NL.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Bold, GraphicsUnit.Pixel);
            label4NL.Location = new Point(3, 3);
            label4NL.Name = "label4NL";
            label4NL.Size = new Size(138, 19);
            label4NL.TabIndex = 8;
            label4NL.Text = "Number of Layers  =";
            label4NL.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // textBox4NL
            // 
            textBox4NL.BackColor = System.Drawing.SystemColors.InactiveCaption;
            textBox4NL.BorderStyle = BorderStyle.None;
            textBox4NL.Enabled = false;
            textBox4NL.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Bold, GraphicsUnit.Pixel);
            textBox4NL.Location = new Point(147, 5);
            textBox4NL.Name = "textBox4NL";
            textBox4NL.Size = new Size(44, 19);
            textBox4NL.TabIndex = 7;
            textBox4NL.Text = "12";
            textBox4NL.TextAlign = HorizontalAlignment.Center;
            textBox4NL.KeyPress += textBox4NL_KeyPress;
            // 
            // labelRhoLambda
            // 
            labelRhoLambda.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            labelRhoLambda.AutoSize = true;
            labelRhoLambda.BorderStyle = BorderStyle.Fixed3D;
            labelRhoLambda.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Regular, GraphicsUnit.Pixel);
            labelRhoLambda.Location = new Point(310, 10);
            labelRhoLambda.Name = "labelRhoLambda";
            labelRhoLambda.Size = new Size(311, 21);
            labelRhoLambda.TabIndex = 9;
            labelRhoLambda.Text = " λ = 739.0 nm;    ρ = n₀×sin(θ₀) = 0.02; (no TIR)";
            labelRhoLambda.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // button4Notepad
            // 
            button4Notepad.AutoSize = true;
            button4Notepad.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            button4Notepad.Enabled = false;
            button4Notepad.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            button4Notepad.Location = new Point(941, 129);
            button4Notepad.Name = "button4Notepad";
            button4Notepad.Size = new Size(92, 40);
            button4Notepad.TabIndex = 10;
            button4Notepad.Text = "export current\r\ndesign in .dat";
            button4Notepad.UseVisualStyleBackColor = true;
            button4Notepad.Click += button4Notepad_Click;
            // 
            // button2Step3
            // 
            button2Step3.AutoSize = true;
            button2Step3.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            button2Step3.BackColor = System.Drawing.SystemColors.ActiveCaption;
            button2Step3.Enabled = false;
            button2Step3.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            button2Step3.Location = new Point(941, 462);
            button2Step3.Name = "button2Step3";
            button2Step3.Size = new Size(101, 70);
            button2Step3.TabIndex = 11;
            button2Step3.Text = "To [Step 3] to\r\nplot data with \r\ncurrent d, n, # \r\n(as function of:)";
            button2Step3.TextAlign = ContentAlignment.MiddleLeft;
            button2Step3.UseVisualStyleBackColor = false;
            button2Step3.Click += button2Step3_Click;
            // 
            // checkBox4loss
            // 
            checkBox4loss.AutoSize = true;
            checkBox4loss.Enabled = false;
            checkBox4loss.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            checkBox4loss.Location = new Point(69, 12);
            checkBox4loss.Name = "checkBox4loss";
            checkBox4loss.Size = new Size(89, 19);
            checkBox4loss.TabIndex = 12;
            checkBox4loss.Text = "add Im(n) =";
            checkBox4loss.UseVisualStyleBackColor = true;
            checkBox4loss.CheckedChanged += checkBox4loss_CheckedChanged;
            // 
            // textBox4Im_n
            // 
            textBox4Im_n.BackColor = System.Drawing.SystemColors.InactiveCaption;
            textBox4Im_n.BorderStyle = BorderStyle.None;
            textBox4Im_n.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            textBox4Im_n.Location = new Point(164, 13);
            textBox4Im_n.Name = "textBox4Im_n";
            textBox4Im_n.Size = new Size(53, 16);
            textBox4Im_n.TabIndex = 13;
            textBox4Im_n.Text = "0.0001";
            // 
            // groupBox4chooseLambdaRho
            // 
            groupBox4chooseLambdaRho.AutoSize = true;
            groupBox4chooseLambdaRho.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            groupBox4chooseLambdaRho.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            groupBox4chooseLambdaRho.Controls.Add(label1);
            groupBox4chooseLambdaRho.Controls.Add(radioButton4Disp);
            groupBox4chooseLambdaRho.Controls.Add(labelAsSeparator);
            groupBox4chooseLambdaRho.Controls.Add(textBox4RhoMax);
            groupBox4chooseLambdaRho.Controls.Add(textBox4LambdaMax);
            groupBox4chooseLambdaRho.Controls.Add(textBox4RhoMin);
            groupBox4chooseLambdaRho.Controls.Add(textBox4LambdaMin);
            groupBox4chooseLambdaRho.Controls.Add(radioButton2Lambda);
            groupBox4chooseLambdaRho.Controls.Add(radioButton2Rho);
            groupBox4chooseLambdaRho.Font = new Font("Segoe UI", 14F, FontStyle.Regular, GraphicsUnit.Pixel);
            groupBox4chooseLambdaRho.Location = new Point(939, 212);
            groupBox4chooseLambdaRho.Name = "groupBox4chooseLambdaRho";
            groupBox4chooseLambdaRho.Size = new Size(119, 240);
            groupBox4chooseLambdaRho.TabIndex = 14;
            groupBox4chooseLambdaRho.TabStop = false;
            groupBox4chooseLambdaRho.Text = "      R( ),   T( )";
            // 
            // label1
            // 
            label1.BorderStyle = BorderStyle.Fixed3D;
            label1.Location = new Point(1, 162);
            label1.Name = "label1";
            label1.Size = new Size(112, 2);
            label1.TabIndex = 8;
            // 
            // radioButton4Disp
            // 
            radioButton4Disp.AutoSize = true;
            radioButton4Disp.CheckAlign = ContentAlignment.TopCenter;
            radioButton4Disp.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            radioButton4Disp.Location = new Point(25, 168);
            radioButton4Disp.Name = "radioButton4Disp";
            radioButton4Disp.Size = new Size(69, 47);
            radioButton4Disp.TabIndex = 7;
            radioButton4Disp.TabStop = true;
            radioButton4Disp.Text = "Dispersion\r\nlog[ T(ρ,λ)]";
            radioButton4Disp.TextAlign = ContentAlignment.MiddleCenter;
            radioButton4Disp.UseVisualStyleBackColor = true;
            // 
            // labelAsSeparator
            // 
            labelAsSeparator.BorderStyle = BorderStyle.Fixed3D;
            labelAsSeparator.Location = new Point(65, 26);
            labelAsSeparator.Name = "labelAsSeparator";
            labelAsSeparator.Size = new Size(2, 136);
            labelAsSeparator.TabIndex = 6;
            // 
            // textBox4RhoMax
            // 
            textBox4RhoMax.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            textBox4RhoMax.HideSelection = false;
            textBox4RhoMax.Location = new Point(75, 130);
            textBox4RhoMax.Name = "textBox4RhoMax";
            textBox4RhoMax.Size = new Size(29, 23);
            textBox4RhoMax.TabIndex = 5;
            textBox4RhoMax.Text = "1.2";
            textBox4RhoMax.TextAlign = HorizontalAlignment.Right;
            // 
            // textBox4LambdaMax
            // 
            textBox4LambdaMax.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            textBox4LambdaMax.HideSelection = false;
            textBox4LambdaMax.Location = new Point(7, 130);
            textBox4LambdaMax.Name = "textBox4LambdaMax";
            textBox4LambdaMax.Size = new Size(49, 23);
            textBox4LambdaMax.TabIndex = 4;
            textBox4LambdaMax.Text = "1200";
            // 
            // textBox4RhoMin
            // 
            textBox4RhoMin.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            textBox4RhoMin.HideSelection = false;
            textBox4RhoMin.Location = new Point(75, 99);
            textBox4RhoMin.Name = "textBox4RhoMin";
            textBox4RhoMin.Size = new Size(29, 23);
            textBox4RhoMin.TabIndex = 3;
            textBox4RhoMin.Text = "0.9";
            textBox4RhoMin.TextAlign = HorizontalAlignment.Right;
            // 
            // textBox4LambdaMin
            // 
            textBox4LambdaMin.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            textBox4LambdaMin.HideSelection = false;
            textBox4LambdaMin.Location = new Point(7, 99);
            textBox4LambdaMin.Name = "textBox4LambdaMin";
            textBox4LambdaMin.Size = new Size(49, 23);
            textBox4LambdaMin.TabIndex = 2;
            textBox4LambdaMin.Text = "400";
            // 
            // radioButton2Lambda
            // 
            radioButton2Lambda.AutoSize = true;
            radioButton2Lambda.CheckAlign = ContentAlignment.BottomCenter;
            radioButton2Lambda.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            radioButton2Lambda.Location = new Point(7, 25);
            radioButton2Lambda.Name = "radioButton2Lambda";
            radioButton2Lambda.Size = new Size(29, 47);
            radioButton2Lambda.TabIndex = 0;
            radioButton2Lambda.Text = "(λ) \r\nnm";
            radioButton2Lambda.TextAlign = ContentAlignment.TopCenter;
            radioButton2Lambda.UseVisualStyleBackColor = true;
            // 
            // radioButton2Rho
            // 
            radioButton2Rho.AutoSize = true;
            radioButton2Rho.CheckAlign = ContentAlignment.BottomCenter;
            radioButton2Rho.Checked = true;
            radioButton2Rho.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            radioButton2Rho.Location = new Point(75, 25);
            radioButton2Rho.Name = "radioButton2Rho";
            radioButton2Rho.Size = new Size(26, 47);
            radioButton2Rho.TabIndex = 1;
            radioButton2Rho.TabStop = true;
            radioButton2Rho.Text = "(ρ)\r\n ";
            radioButton2Rho.UseVisualStyleBackColor = true;
            // 
            // checkBox4Film
            // 
            checkBox4Film.AutoSize = true;
            checkBox4Film.CheckAlign = ContentAlignment.TopLeft;
            checkBox4Film.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            checkBox4Film.Location = new Point(3, 3);
            checkBox4Film.Name = "checkBox4Film";
            checkBox4Film.Size = new Size(209, 34);
            checkBox4Film.TabIndex = 15;
            checkBox4Film.Text = "add a film sandwiched between \r\ntwo metal nanolayers, dₘ₂=       nm\r\n";
            checkBox4Film.UseVisualStyleBackColor = true;
            checkBox4Film.CheckStateChanged += checkBox4Film_CheckedChanged;
            // 
            // textBox2metalThickness
            // 
            textBox2metalThickness.BorderStyle = BorderStyle.None;
            textBox2metalThickness.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            textBox2metalThickness.Location = new Point(166, 21);
            textBox2metalThickness.Name = "textBox2metalThickness";
            textBox2metalThickness.Size = new Size(21, 16);
            textBox2metalThickness.TabIndex = 16;
            textBox2metalThickness.Text = "15";
            textBox2metalThickness.TextAlign = HorizontalAlignment.Center;
            textBox2metalThickness.KeyPress += textBox2metalThickness_KeyPress;
            // 
            // panel2Film
            // 
            panel2Film.AutoSize = true;
            panel2Film.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            panel2Film.BorderStyle = BorderStyle.FixedSingle;
            panel2Film.Controls.Add(label_dm2);
            panel2Film.Controls.Add(comboBox4Mp);
            panel2Film.Controls.Add(dataGridView4Film);
            panel2Film.Controls.Add(textBox2metalThickness);
            panel2Film.Controls.Add(checkBox4Film);
            panel2Film.Enabled = false;
            panel2Film.Location = new Point(939, 6);
            panel2Film.Name = "panel2Film";
            panel2Film.Size = new Size(329, 116);
            panel2Film.TabIndex = 17;
            panel2Film.Visible = false;
            // 
            // label_dm2
            // 
            label_dm2.AutoSize = true;
            label_dm2.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            label_dm2.Location = new Point(271, 75);
            label_dm2.Name = "label_dm2";
            label_dm2.Size = new Size(37, 15);
            label_dm2.TabIndex = 20;
            label_dm2.Text = "← dₘ₂";
            // 
            // comboBox4Mp
            // 
            comboBox4Mp.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            comboBox4Mp.FormattingEnabled = true;
            comboBox4Mp.Items.AddRange(new object[] { "M=0", "M=1", "M=2" });
            comboBox4Mp.Location = new Point(271, 46);
            comboBox4Mp.Name = "comboBox4Mp";
            comboBox4Mp.Size = new Size(53, 23);
            comboBox4Mp.TabIndex = 19;
            comboBox4Mp.Text = "M=0";
            // 
            // dataGridView4Film
            // 
            dataGridView4Film.AllowUserToAddRows = false;
            dataGridView4Film.AllowUserToDeleteRows = false;
            dataGridView4Film.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            dataGridView4Film.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCells;
            dataGridView4Film.BackgroundColor = System.Drawing.SystemColors.Control;
            dataGridView4Film.BorderStyle = BorderStyle.None;
            dataGridView4Film.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridView4Film.ColumnHeadersVisible = false;
            dataGridView4Film.Location = new Point(6, 46);
            dataGridView4Film.Name = "dataGridView4Film";
            dataGridView4Film.RowHeadersVisible = false;
            dataGridView4Film.Size = new Size(259, 65);
            dataGridView4Film.TabIndex = 18;
            // 
            // button4SaveDGV
            // 
            button4SaveDGV.AutoSize = true;
            button4SaveDGV.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            button4SaveDGV.Enabled = false;
            button4SaveDGV.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            button4SaveDGV.Location = new Point(940, 175);
            button4SaveDGV.Name = "button4SaveDGV";
            button4SaveDGV.Size = new Size(101, 25);
            button4SaveDGV.TabIndex = 18;
            button4SaveDGV.Text = "save table in file";
            button4SaveDGV.UseVisualStyleBackColor = true;
            button4SaveDGV.Click += button4SaveDGV_Click;
            // 
            // button4LoadDGV
            // 
            button4LoadDGV.AutoSize = true;
            button4LoadDGV.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            button4LoadDGV.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            button4LoadDGV.Location = new Point(1047, 175);
            button4LoadDGV.Name = "button4LoadDGV";
            button4LoadDGV.Size = new Size(117, 25);
            button4LoadDGV.TabIndex = 19;
            button4LoadDGV.Text = "load table from file";
            button4LoadDGV.UseVisualStyleBackColor = true;
            button4LoadDGV.Click += button4LoadDGV_Click;
            // 
            // button4Print
            // 
            button4Print.AutoSize = true;
            button4Print.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            button4Print.Enabled = false;
            button4Print.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            button4Print.Location = new Point(1047, 129);
            button4Print.Name = "button4Print";
            button4Print.Size = new Size(83, 40);
            button4Print.TabIndex = 20;
            button4Print.Text = "print current\r\ndesign";
            button4Print.TextAlign = ContentAlignment.MiddleLeft;
            button4Print.UseVisualStyleBackColor = true;
            button4Print.Click += button4Print_Click;
            // 
            // panelX
            // 
            panelX.AutoSize = true;
            panelX.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            panelX.BorderStyle = BorderStyle.FixedSingle;
            panelX.Controls.Add(labelX);
            panelX.Controls.Add(textBoxX);
            panelX.Font = new Font("Segoe UI Semibold", 12F, FontStyle.Bold, GraphicsUnit.Point);
            panelX.Location = new Point(869, 6);
            panelX.Name = "panelX";
            panelX.Size = new Size(51, 29);
            panelX.TabIndex = 21;
            // 
            // labelX
            // 
            labelX.AutoSize = true;
            labelX.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Bold, GraphicsUnit.Pixel);
            labelX.Location = new Point(3, 3);
            labelX.Margin = new Padding(0);
            labelX.Name = "labelX";
            labelX.Size = new Size(19, 19);
            labelX.TabIndex = 8;
            labelX.Text = "×";
            labelX.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // textBoxX
            // 
            textBoxX.BackColor = System.Drawing.SystemColors.InactiveCaption;
            textBoxX.BorderStyle = BorderStyle.None;
            textBoxX.Enabled = false;
            textBoxX.Font = new Font("Segoe UI Semibold", 14F, FontStyle.Bold, GraphicsUnit.Pixel);
            textBoxX.Location = new Point(25, 5);
            textBoxX.Name = "textBoxX";
            textBoxX.Size = new Size(21, 19);
            textBoxX.TabIndex = 7;
            textBoxX.Text = "1";
            textBoxX.TextAlign = HorizontalAlignment.Center;
            textBoxX.KeyPress += textBoxX_KeyPress;
            // 
            // checkBox2D
            // 
            checkBox2D.AutoSize = true;
            checkBox2D.CheckAlign = ContentAlignment.BottomRight;
            checkBox2D.FlatStyle = FlatStyle.Flat;
            checkBox2D.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            checkBox2D.Image = Properties.Resources._2Dwaveguide;
            checkBox2D.ImageAlign = ContentAlignment.MiddleRight;
            checkBox2D.Location = new Point(943, 538);
            checkBox2D.Name = "checkBox2D";
            checkBox2D.Size = new Size(132, 78);
            checkBox2D.TabIndex = 22;
            checkBox2D.Text = "\r\n2D waveguide";
            checkBox2D.TextAlign = ContentAlignment.TopLeft;
            checkBox2D.UseVisualStyleBackColor = true;
            checkBox2D.CheckedChanged += checkBox2D_CheckedChanged;
            // 
            // SliceDiffDGV4width
            // 
            SliceDiffDGV4width.AllowUserToAddRows = false;
            SliceDiffDGV4width.AllowUserToDeleteRows = false;
            SliceDiffDGV4width.AllowUserToResizeColumns = false;
            SliceDiffDGV4width.AllowUserToResizeRows = false;
            SliceDiffDGV4width.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.ColumnHeader;
            SliceDiffDGV4width.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllHeaders;
            SliceDiffDGV4width.BackgroundColor = System.Drawing.SystemColors.Control;
            SliceDiffDGV4width.BorderStyle = BorderStyle.None;
            SliceDiffDGV4width.ColumnHeadersHeight = 50;
            SliceDiffDGV4width.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            SliceDiffDGV4width.Columns.AddRange(new DataGridViewColumn[] { slice1, slice2, slice3 });
            SliceDiffDGV4width.Dock = DockStyle.Bottom;
            SliceDiffDGV4width.Enabled = false;
            SliceDiffDGV4width.Location = new Point(0, 651);
            SliceDiffDGV4width.Name = "SliceDiffDGV4width";
            SliceDiffDGV4width.RowHeadersWidth = 70;
            SliceDiffDGV4width.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            SliceDiffDGV4width.SelectionMode = DataGridViewSelectionMode.CellSelect;
            SliceDiffDGV4width.Size = new Size(1374, 67);
            SliceDiffDGV4width.TabIndex = 27;
            SliceDiffDGV4width.Visible = false;
            // 
            // slice1
            // 
            slice1.HeaderText = "Slice1";
            slice1.Name = "slice1";
            slice1.Width = 54;
            // 
            // slice2
            // 
            slice2.HeaderText = "Slice2";
            slice2.Name = "slice2";
            slice2.Width = 54;
            // 
            // slice3
            // 
            slice3.HeaderText = "Slice3";
            slice3.Name = "slice3";
            slice3.Width = 54;
            // 
            // textBox4SlicesN
            // 
            textBox4SlicesN.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            textBox4SlicesN.BackColor = Color.Gold;
            textBox4SlicesN.BorderStyle = BorderStyle.None;
            textBox4SlicesN.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            textBox4SlicesN.Location = new Point(12, 658);
            textBox4SlicesN.Name = "textBox4SlicesN";
            textBox4SlicesN.Size = new Size(21, 16);
            textBox4SlicesN.TabIndex = 28;
            textBox4SlicesN.Text = "3";
            textBox4SlicesN.TextAlign = HorizontalAlignment.Center;
            textBox4SlicesN.Visible = false;
            textBox4SlicesN.KeyPress += textBox4SlicesN_KeyPress;
            // 
            // button2DCalc
            // 
            button2DCalc.Dock = DockStyle.Left;
            button2DCalc.Enabled = false;
            button2DCalc.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            button2DCalc.Location = new Point(1, 15);
            button2DCalc.MinimumSize = new Size(70, 35);
            button2DCalc.Name = "button2DCalc";
            button2DCalc.Size = new Size(70, 87);
            button2DCalc.TabIndex = 29;
            button2DCalc.Text = "Calculate\r\nNeff in 2D\r\n(by gEIM)";
            button2DCalc.UseVisualStyleBackColor = true;
            button2DCalc.Visible = false;
            button2DCalc.Click += button2DCalc_Click;
            // 
            // flowLayoutPanel4nEff
            // 
            flowLayoutPanel4nEff.AutoScroll = true;
            flowLayoutPanel4nEff.Dock = DockStyle.Top;
            flowLayoutPanel4nEff.Enabled = false;
            flowLayoutPanel4nEff.FlowDirection = FlowDirection.TopDown;
            flowLayoutPanel4nEff.Location = new Point(71, 15);
            flowLayoutPanel4nEff.Name = "flowLayoutPanel4nEff";
            flowLayoutPanel4nEff.Size = new Size(260, 78);
            flowLayoutPanel4nEff.TabIndex = 30;
            flowLayoutPanel4nEff.Visible = false;
            flowLayoutPanel4nEff.WrapContents = false;
            // 
            // groupBox4Neff
            // 
            groupBox4Neff.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            groupBox4Neff.Controls.Add(flowLayoutPanel4nEff);
            groupBox4Neff.Controls.Add(button2DCalc);
            groupBox4Neff.Controls.Add(button4E2xу);
            groupBox4Neff.Enabled = false;
            groupBox4Neff.Location = new Point(0, 507);
            groupBox4Neff.Margin = new Padding(1);
            groupBox4Neff.Name = "groupBox4Neff";
            groupBox4Neff.Padding = new Padding(1);
            groupBox4Neff.Size = new Size(396, 103);
            groupBox4Neff.TabIndex = 31;
            groupBox4Neff.TabStop = false;
            groupBox4Neff.Visible = false;
            // 
            // button4E2xу
            // 
            button4E2xу.Dock = DockStyle.Right;
            button4E2xу.Enabled = false;
            button4E2xу.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            button4E2xу.Location = new Point(331, 15);
            button4E2xу.Name = "button4E2xу";
            button4E2xу.Size = new Size(64, 87);
            button4E2xу.TabIndex = 31;
            button4E2xу.Text = "Plot 2D\r\nprofile of\r\nE²(x,у)";
            button4E2xу.UseVisualStyleBackColor = true;
            button4E2xу.Visible = false;
            button4E2xу.Click += button4E2xу_Click;
            // 
            // Form2
            // 
            AutoScaleDimensions = new SizeF(6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(1374, 718);
            ControlBox = false;
            Controls.Add(groupBox4chooseLambdaRho);
            Controls.Add(button2Step3);
            Controls.Add(checkBox2D);
            Controls.Add(textBox4SlicesN);
            Controls.Add(panelX);
            Controls.Add(button4Print);
            Controls.Add(button4LoadDGV);
            Controls.Add(button4SaveDGV);
            Controls.Add(panel2Film);
            Controls.Add(textBox4Im_n);
            Controls.Add(checkBox4loss);
            Controls.Add(button4Notepad);
            Controls.Add(labelRhoLambda);
            Controls.Add(panel4NL);
            Controls.Add(copyOfDataGridView2n);
            Controls.Add(SliceDiffDGV4width);
            Controls.Add(groupBox4Neff);
            Font = new Font("Segoe UI", 10F, FontStyle.Regular, GraphicsUnit.Pixel);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "Form2";
            Load += Form2_Load;
            KeyDown += Form2_KeyDown;
            ((System.ComponentModel.ISupportInitialize)copyOfDataGridView2n).EndInit();
            panel4NL.ResumeLayout(false);
            panel4NL.PerformLayout();
            groupBox4chooseLambdaRho.ResumeLayout(false);
            groupBox4chooseLambdaRho.PerformLayout();
            panel2Film.ResumeLayout(false);
            panel2Film.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)dataGridView4Film).EndInit();
            panelX.ResumeLayout(false);
            panelX.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)SliceDiffDGV4width).EndInit();
            groupBox4Neff.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();

    }
  }
}
