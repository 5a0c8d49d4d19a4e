namespace _1DPC4all
{
	partial class Form1
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			dataGridView2n = new System.Windows.Forms.DataGridView();
			RIs = new System.Windows.Forms.DataGridViewTextBoxColumn();
			Materials_nk = new System.Windows.Forms.DataGridViewComboBoxColumn();
			Formulas = new System.Windows.Forms.DataGridViewTextBoxColumn();
			dataGridView4ne = new System.Windows.Forms.DataGridView();
			n_e = new System.Windows.Forms.DataGridViewTextBoxColumn();
			material = new System.Windows.Forms.DataGridViewComboBoxColumn();
			sellmeier = new System.Windows.Forms.DataGridViewComboBoxColumn();
			richTextBox1 = new System.Windows.Forms.RichTextBox();
			panel4Wavelength = new System.Windows.Forms.Panel();
			textBox4Lambda = new System.Windows.Forms.TextBox();
			label4Wavelength = new System.Windows.Forms.Label();
			panel4Rho = new System.Windows.Forms.Panel();
			panel4polarization = new System.Windows.Forms.Panel();
			radio4p_pol = new System.Windows.Forms.RadioButton();
			radio4s_pol = new System.Windows.Forms.RadioButton();
			textBox4metalThickness = new System.Windows.Forms.TextBox();
			checkBox4LRSPP = new System.Windows.Forms.CheckBox();
			label4Rho2 = new System.Windows.Forms.Label();
			label4Rho = new System.Windows.Forms.Label();
			textBox4Rho = new System.Windows.Forms.TextBox();
			panel1 = new System.Windows.Forms.Panel();
			linkLabel2paper3 = new System.Windows.Forms.LinkLabel();
			linkLabel2paper2 = new System.Windows.Forms.LinkLabel();
			linkLabel2paper1 = new System.Windows.Forms.LinkLabel();
			button2Next = new System.Windows.Forms.Button();
			panel_n3 = new System.Windows.Forms.Panel();
			checkBox2addMetal = new System.Windows.Forms.CheckBox();
			radioButton2 = new System.Windows.Forms.RadioButton();
			radioButton1 = new System.Windows.Forms.RadioButton();
			panel4d1d2 = new System.Windows.Forms.Panel();
			checkBox4optimalD1D2 = new System.Windows.Forms.CheckBox();
			checkBox4lmbd4 = new System.Windows.Forms.CheckBox();
			label4PCSM = new System.Windows.Forms.Label();
			checkBox4altSign = new System.Windows.Forms.CheckBox();
			listBox4d3select = new System.Windows.Forms.ListBox();
			label4d3 = new System.Windows.Forms.Label();
			pictureBox1 = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)dataGridView2n).BeginInit();
			((System.ComponentModel.ISupportInitialize)dataGridView4ne).BeginInit();
			panel4Wavelength.SuspendLayout();
			panel4Rho.SuspendLayout();
			panel4polarization.SuspendLayout();
			panel1.SuspendLayout();
			panel_n3.SuspendLayout();
			panel4d1d2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
			SuspendLayout();
			// 
			// dataGridView2n
			// 
			dataGridView2n.AllowUserToAddRows = false;
			dataGridView2n.AllowUserToDeleteRows = false;
			dataGridView2n.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			dataGridView2n.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCells;
			dataGridView2n.BackgroundColor = System.Drawing.SystemColors.Control;
			dataGridView2n.BorderStyle = System.Windows.Forms.BorderStyle.None;
			dataGridView2n.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			dataGridView2n.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { RIs, Materials_nk, Formulas });
			dataGridView2n.Location = new System.Drawing.Point(221, 27);
			dataGridView2n.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			dataGridView2n.Name = "dataGridView2n";
			dataGridView2n.RowHeadersVisible = false;
			dataGridView2n.RowTemplate.DividerHeight = 1;
			dataGridView2n.RowTemplate.Height = 25;
			dataGridView2n.Size = new System.Drawing.Size(696, 114);
			dataGridView2n.TabIndex = 1;
			// 
			// RIs
			// 
			RIs.HeaderText = "RI's of the double layers";
			RIs.Name = "RIs";
			RIs.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// Materials_nk
			// 
			Materials_nk.HeaderText = "materials n₁,₂(λ)";
			Materials_nk.Name = "Materials_nk";
			Materials_nk.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			// 
			// Formulas
			// 
			Formulas.HeaderText = "Sellmeier or Drude dispersion formula";
			Formulas.Name = "Formulas";
			Formulas.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			// 
			// dataGridView4ne
			// 
			dataGridView4ne.AllowUserToAddRows = false;
			dataGridView4ne.AllowUserToDeleteRows = false;
			dataGridView4ne.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			dataGridView4ne.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCells;
			dataGridView4ne.BackgroundColor = System.Drawing.SystemColors.Control;
			dataGridView4ne.BorderStyle = System.Windows.Forms.BorderStyle.None;
			dataGridView4ne.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			dataGridView4ne.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { n_e, material, sellmeier });
			dataGridView4ne.Location = new System.Drawing.Point(273, 158);
			dataGridView4ne.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			dataGridView4ne.Name = "dataGridView4ne";
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.GradientInactiveCaption;
			dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			dataGridView4ne.RowHeadersDefaultCellStyle = dataGridViewCellStyle1;
			dataGridView4ne.RowHeadersVisible = false;
			dataGridView4ne.RowTemplate.Height = 25;
			dataGridView4ne.Size = new System.Drawing.Size(645, 77);
			dataGridView4ne.TabIndex = 2;
			// 
			// n_e
			// 
			n_e.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			n_e.Frozen = true;
			n_e.HeaderText = "RI of the external media";
			n_e.Name = "n_e";
			n_e.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			n_e.Width = 188;
			// 
			// material
			// 
			material.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			material.HeaderText = "material nₑ(λ)";
			material.Name = "material";
			material.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			material.Width = 189;
			// 
			// sellmeier
			// 
			sellmeier.HeaderText = "Sellmeier or Drude dispersion formula";
			sellmeier.Name = "sellmeier";
			sellmeier.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			// 
			// richTextBox1
			// 
			richTextBox1.BackColor = System.Drawing.SystemColors.Control;
			richTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			richTextBox1.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			richTextBox1.Location = new System.Drawing.Point(465, 341);
			richTextBox1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			richTextBox1.Name = "richTextBox1";
			richTextBox1.Size = new System.Drawing.Size(240, 134);
			richTextBox1.TabIndex = 3;
			richTextBox1.Text = "";
			// 
			// panel4Wavelength
			// 
			panel4Wavelength.AutoSize = true;
			panel4Wavelength.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			panel4Wavelength.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			panel4Wavelength.Controls.Add(textBox4Lambda);
			panel4Wavelength.Controls.Add(label4Wavelength);
			panel4Wavelength.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
			panel4Wavelength.Location = new System.Drawing.Point(10, 8);
			panel4Wavelength.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			panel4Wavelength.Name = "panel4Wavelength";
			panel4Wavelength.Size = new System.Drawing.Size(208, 26);
			panel4Wavelength.TabIndex = 7;
			// 
			// textBox4Lambda
			// 
			textBox4Lambda.BackColor = System.Drawing.SystemColors.InactiveCaption;
			textBox4Lambda.BorderStyle = System.Windows.Forms.BorderStyle.None;
			textBox4Lambda.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			textBox4Lambda.Location = new System.Drawing.Point(113, 5);
			textBox4Lambda.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			textBox4Lambda.Name = "textBox4Lambda";
			textBox4Lambda.Size = new System.Drawing.Size(59, 16);
			textBox4Lambda.TabIndex = 7;
			textBox4Lambda.Text = "739.0";
			textBox4Lambda.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			textBox4Lambda.KeyPress += new System.Windows.Forms.KeyPressEventHandler(textBox4Lambda_KeyPress);
			// 
			// label4Wavelength
			// 
			label4Wavelength.AutoSize = true;
			label4Wavelength.Font = new System.Drawing.Font("Segoe UI Semibold", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			label4Wavelength.Location = new System.Drawing.Point(3, 5);
			label4Wavelength.Name = "label4Wavelength";
			label4Wavelength.Size = new System.Drawing.Size(200, 19);
			label4Wavelength.TabIndex = 8;
			label4Wavelength.Text = "Wavelength  λ =                 nm";
			label4Wavelength.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// panel4Rho
			// 
			panel4Rho.AutoSize = true;
			panel4Rho.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			panel4Rho.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			panel4Rho.Controls.Add(panel4polarization);
			panel4Rho.Controls.Add(textBox4metalThickness);
			panel4Rho.Controls.Add(checkBox4LRSPP);
			panel4Rho.Controls.Add(label4Rho2);
			panel4Rho.Controls.Add(label4Rho);
			panel4Rho.Controls.Add(textBox4Rho);
			panel4Rho.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			panel4Rho.Location = new System.Drawing.Point(10, 283);
			panel4Rho.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			panel4Rho.Name = "panel4Rho";
			panel4Rho.Size = new System.Drawing.Size(412, 89);
			panel4Rho.TabIndex = 8;
			// 
			// panel4polarization
			// 
			panel4polarization.AutoSize = true;
			panel4polarization.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			panel4polarization.BackColor = System.Drawing.SystemColors.InactiveCaption;
			panel4polarization.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			panel4polarization.Controls.Add(radio4p_pol);
			panel4polarization.Controls.Add(radio4s_pol);
			panel4polarization.Location = new System.Drawing.Point(182, 26);
			panel4polarization.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			panel4polarization.Name = "panel4polarization";
			panel4polarization.Size = new System.Drawing.Size(67, 46);
			panel4polarization.TabIndex = 16;
			// 
			// radio4p_pol
			// 
			radio4p_pol.AutoSize = true;
			radio4p_pol.BackColor = System.Drawing.SystemColors.InactiveCaption;
			radio4p_pol.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Pixel);
			radio4p_pol.Location = new System.Drawing.Point(3, 21);
			radio4p_pol.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			radio4p_pol.Name = "radio4p_pol";
			radio4p_pol.Size = new System.Drawing.Size(57, 19);
			radio4p_pol.TabIndex = 16;
			radio4p_pol.Text = "p-pol.";
			radio4p_pol.UseVisualStyleBackColor = false;
			// 
			// radio4s_pol
			// 
			radio4s_pol.AutoSize = true;
			radio4s_pol.BackColor = System.Drawing.SystemColors.InactiveCaption;
			radio4s_pol.Checked = true;
			radio4s_pol.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Pixel);
			radio4s_pol.Location = new System.Drawing.Point(3, 2);
			radio4s_pol.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			radio4s_pol.Name = "radio4s_pol";
			radio4s_pol.Size = new System.Drawing.Size(55, 19);
			radio4s_pol.TabIndex = 15;
			radio4s_pol.TabStop = true;
			radio4s_pol.Text = "s-pol.";
			radio4s_pol.UseVisualStyleBackColor = false;
			// 
			// textBox4metalThickness
			// 
			textBox4metalThickness.BorderStyle = System.Windows.Forms.BorderStyle.None;
			textBox4metalThickness.Font = new System.Drawing.Font("Segoe UI", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			textBox4metalThickness.Location = new System.Drawing.Point(323, 65);
			textBox4metalThickness.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			textBox4metalThickness.Name = "textBox4metalThickness";
			textBox4metalThickness.Size = new System.Drawing.Size(18, 15);
			textBox4metalThickness.TabIndex = 11;
			textBox4metalThickness.Text = "8";
			textBox4metalThickness.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			textBox4metalThickness.KeyPress += new System.Windows.Forms.KeyPressEventHandler(textBox4metalThickness_KeyPress);
			// 
			// checkBox4LRSPP
			// 
			checkBox4LRSPP.AutoSize = true;
			checkBox4LRSPP.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			checkBox4LRSPP.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			checkBox4LRSPP.Location = new System.Drawing.Point(251, 6);
			checkBox4LRSPP.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			checkBox4LRSPP.Name = "checkBox4LRSPP";
			checkBox4LRSPP.Size = new System.Drawing.Size(156, 79);
			checkBox4LRSPP.TabIndex = 10;
			checkBox4LRSPP.Text = "find optimal ρ₁ ̷ ₂  for \r\nLong-Range Surface \r\nPlasmons (LRSP)\r\n[at metal layer thickness \r\n              dₘ =        nm]";
			checkBox4LRSPP.UseVisualStyleBackColor = true;
			checkBox4LRSPP.CheckedChanged += new System.EventHandler(checkBox4LRSPP_CheckedChanged);
			// 
			// label4Rho2
			// 
			label4Rho2.AutoSize = true;
			label4Rho2.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Pixel);
			label4Rho2.Location = new System.Drawing.Point(3, 24);
			label4Rho2.Name = "label4Rho2";
			label4Rho2.Size = new System.Drawing.Size(181, 60);
			label4Rho2.TabIndex = 9;
			label4Rho2.Text = "This is an angle of incidence \r\n[in numerical aperture units] \r\n(e.g., for normal incidence ρ=0,\r\nwhile for PCSM ⃰⃰ excitation ρ > nₑ)";
			label4Rho2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label4Rho
			// 
			label4Rho.AutoSize = true;
			label4Rho.Font = new System.Drawing.Font("Segoe UI Semibold", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			label4Rho.Location = new System.Drawing.Point(3, 3);
			label4Rho.Name = "label4Rho";
			label4Rho.Size = new System.Drawing.Size(113, 19);
			label4Rho.TabIndex = 8;
			label4Rho.Text = "ρ ≡ n₀×sin(θ₀) =";
			label4Rho.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// textBox4Rho
			// 
			textBox4Rho.BackColor = System.Drawing.SystemColors.InactiveCaption;
			textBox4Rho.BorderStyle = System.Windows.Forms.BorderStyle.None;
			textBox4Rho.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			textBox4Rho.HideSelection = false;
			textBox4Rho.Location = new System.Drawing.Point(128, 6);
			textBox4Rho.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			textBox4Rho.Name = "textBox4Rho";
			textBox4Rho.Size = new System.Drawing.Size(57, 16);
			textBox4Rho.TabIndex = 7;
			textBox4Rho.Text = "0.02";
			// 
			// panel1
			// 
			panel1.AutoSize = true;
			panel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			panel1.Controls.Add(linkLabel2paper3);
			panel1.Controls.Add(linkLabel2paper2);
			panel1.Controls.Add(linkLabel2paper1);
			panel1.Location = new System.Drawing.Point(711, 383);
			panel1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			panel1.Name = "panel1";
			panel1.Size = new System.Drawing.Size(224, 37);
			panel1.TabIndex = 11;
			// 
			// linkLabel2paper3
			// 
			linkLabel2paper3.AutoSize = true;
			linkLabel2paper3.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			linkLabel2paper3.Location = new System.Drawing.Point(174, 6);
			linkLabel2paper3.Name = "linkLabel2paper3";
			linkLabel2paper3.Size = new System.Drawing.Size(47, 12);
			linkLabel2paper3.TabIndex = 13;
			linkLabel2paper3.TabStop = true;
			linkLabel2paper3.Text = " and here";
			linkLabel2paper3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			linkLabel2paper3.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(linkLabel2paper3_LinkClicked);
			// 
			// linkLabel2paper2
			// 
			linkLabel2paper2.AutoSize = true;
			linkLabel2paper2.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			linkLabel2paper2.Location = new System.Drawing.Point(177, 18);
			linkLabel2paper2.Name = "linkLabel2paper2";
			linkLabel2paper2.Size = new System.Drawing.Size(44, 12);
			linkLabel2paper2.TabIndex = 12;
			linkLabel2paper2.TabStop = true;
			linkLabel2paper2.Text = "and here";
			linkLabel2paper2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			linkLabel2paper2.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(linkLabel2paper2_LinkClicked);
			// 
			// linkLabel2paper1
			// 
			linkLabel2paper1.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			linkLabel2paper1.AutoSize = true;
			linkLabel2paper1.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			linkLabel2paper1.Location = new System.Drawing.Point(6, 6);
			linkLabel2paper1.Name = "linkLabel2paper1";
			linkLabel2paper1.Size = new System.Drawing.Size(168, 12);
			linkLabel2paper1.TabIndex = 11;
			linkLabel2paper1.TabStop = true;
			linkLabel2paper1.Text = "Calculation details can be found here";
			linkLabel2paper1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			linkLabel2paper1.UseWaitCursor = true;
			linkLabel2paper1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(linkLabel2paper1_LinkClicked);
			// 
			// button2Next
			// 
			button2Next.Enabled = false;
			button2Next.FlatAppearance.BorderColor = System.Drawing.SystemColors.MenuHighlight;
			button2Next.FlatAppearance.BorderSize = 5;
			button2Next.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			button2Next.Location = new System.Drawing.Point(809, 283);
			button2Next.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			button2Next.Name = "button2Next";
			button2Next.Size = new System.Drawing.Size(108, 39);
			button2Next.TabIndex = 14;
			button2Next.Text = "To [Step 2] with\r\nlast d₁, d₂";
			button2Next.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			button2Next.UseVisualStyleBackColor = false;
			button2Next.Click += new System.EventHandler(button2Next_Click);
			// 
			// panel_n3
			// 
			panel_n3.AutoSize = true;
			panel_n3.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			panel_n3.BackColor = System.Drawing.SystemColors.Info;
			panel_n3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			panel_n3.Controls.Add(checkBox2addMetal);
			panel_n3.Controls.Add(radioButton2);
			panel_n3.Controls.Add(radioButton1);
			panel_n3.Enabled = false;
			panel_n3.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			panel_n3.Location = new System.Drawing.Point(156, 54);
			panel_n3.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			panel_n3.Name = "panel_n3";
			panel_n3.Size = new System.Drawing.Size(65, 88);
			panel_n3.TabIndex = 15;
			panel_n3.Visible = false;
			// 
			// checkBox2addMetal
			// 
			checkBox2addMetal.AutoSize = true;
			checkBox2addMetal.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			checkBox2addMetal.Enabled = false;
			checkBox2addMetal.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			checkBox2addMetal.Location = new System.Drawing.Point(3, 66);
			checkBox2addMetal.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			checkBox2addMetal.Name = "checkBox2addMetal";
			checkBox2addMetal.Size = new System.Drawing.Size(55, 16);
			checkBox2addMetal.TabIndex = 2;
			checkBox2addMetal.Text = "+metal";
			checkBox2addMetal.UseVisualStyleBackColor = true;
			checkBox2addMetal.Visible = false;
			checkBox2addMetal.CheckedChanged += new System.EventHandler(checkBox2addMetal_CheckedChanged);
			// 
			// radioButton2
			// 
			radioButton2.AutoSize = true;
			radioButton2.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
			radioButton2.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			radioButton2.Location = new System.Drawing.Point(3, 21);
			radioButton2.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			radioButton2.Name = "radioButton2";
			radioButton2.Size = new System.Drawing.Size(55, 40);
			radioButton2.TabIndex = 1;
			radioButton2.Text = "= n₂ →\r\n↑\r\n↑ n₃ →";
			radioButton2.UseVisualStyleBackColor = true;
			radioButton2.CheckedChanged += new System.EventHandler(radioButton2_CheckedChanged);
			// 
			// radioButton1
			// 
			radioButton1.AutoSize = true;
			radioButton1.CheckAlign = System.Drawing.ContentAlignment.TopLeft;
			radioButton1.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			radioButton1.Location = new System.Drawing.Point(3, 2);
			radioButton1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			radioButton1.Name = "radioButton1";
			radioButton1.Size = new System.Drawing.Size(55, 16);
			radioButton1.TabIndex = 0;
			radioButton1.Text = "= n₁ →";
			radioButton1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			radioButton1.UseVisualStyleBackColor = true;
			radioButton1.CheckedChanged += new System.EventHandler(radioButton1_CheckedChanged);
			// 
			// panel4d1d2
			// 
			panel4d1d2.AutoSize = true;
			panel4d1d2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			panel4d1d2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			panel4d1d2.Controls.Add(checkBox4optimalD1D2);
			panel4d1d2.Controls.Add(checkBox4lmbd4);
			panel4d1d2.Location = new System.Drawing.Point(465, 283);
			panel4d1d2.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			panel4d1d2.Name = "panel4d1d2";
			panel4d1d2.Size = new System.Drawing.Size(243, 54);
			panel4d1d2.TabIndex = 16;
			// 
			// checkBox4optimalD1D2
			// 
			checkBox4optimalD1D2.AutoSize = true;
			checkBox4optimalD1D2.CheckAlign = System.Drawing.ContentAlignment.BottomCenter;
			checkBox4optimalD1D2.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			checkBox4optimalD1D2.Location = new System.Drawing.Point(157, 2);
			checkBox4optimalD1D2.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			checkBox4optimalD1D2.Name = "checkBox4optimalD1D2";
			checkBox4optimalD1D2.Size = new System.Drawing.Size(81, 48);
			checkBox4optimalD1D2.TabIndex = 18;
			checkBox4optimalD1D2.Text = "Find optimal \r\nd₁, d₂";
			checkBox4optimalD1D2.UseVisualStyleBackColor = true;
			checkBox4optimalD1D2.CheckedChanged += new System.EventHandler(checkBox4optimalD1D2_CheckedChanged);
			// 
			// checkBox4lmbd4
			// 
			checkBox4lmbd4.AutoSize = true;
			checkBox4lmbd4.CheckAlign = System.Drawing.ContentAlignment.BottomCenter;
			checkBox4lmbd4.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			checkBox4lmbd4.Location = new System.Drawing.Point(3, 2);
			checkBox4lmbd4.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			checkBox4lmbd4.Name = "checkBox4lmbd4";
			checkBox4lmbd4.Size = new System.Drawing.Size(155, 48);
			checkBox4lmbd4.TabIndex = 17;
			checkBox4lmbd4.Text = "Use quarter-wavelength\r\nlayer's thicknesses  → OR →";
			checkBox4lmbd4.UseVisualStyleBackColor = true;
			checkBox4lmbd4.CheckedChanged += new System.EventHandler(checkBox4lmbd4_CheckedChanged);
			// 
			// label4PCSM
			// 
			label4PCSM.AutoSize = true;
			label4PCSM.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			label4PCSM.Enabled = false;
			label4PCSM.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Pixel);
			label4PCSM.Location = new System.Drawing.Point(10, 377);
			label4PCSM.Name = "label4PCSM";
			label4PCSM.Size = new System.Drawing.Size(423, 38);
			label4PCSM.TabIndex = 12;
			label4PCSM.Text = resources.GetString("label4PCSM.Text");
			label4PCSM.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// checkBox4altSign
			// 
			checkBox4altSign.AutoSize = true;
			checkBox4altSign.CheckAlign = System.Drawing.ContentAlignment.BottomLeft;
			checkBox4altSign.Enabled = false;
			checkBox4altSign.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			checkBox4altSign.Location = new System.Drawing.Point(711, 286);
			checkBox4altSign.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			checkBox4altSign.Name = "checkBox4altSign";
			checkBox4altSign.Size = new System.Drawing.Size(62, 49);
			checkBox4altSign.TabIndex = 17;
			checkBox4altSign.Text = "altSign\r\nValue \r\nfor d₃";
			checkBox4altSign.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			checkBox4altSign.UseVisualStyleBackColor = true;
			checkBox4altSign.Visible = false;
			checkBox4altSign.CheckedChanged += new System.EventHandler(checkBox4altSign_CheckedChanged);
			// 
			// listBox4d3select
			// 
			listBox4d3select.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			listBox4d3select.FormattingEnabled = true;
			listBox4d3select.ItemHeight = 15;
			listBox4d3select.Items.AddRange(new object[] { "M=0", "M=1", "M=2" });
			listBox4d3select.Location = new System.Drawing.Point(843, 330);
			listBox4d3select.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			listBox4d3select.Name = "listBox4d3select";
			listBox4d3select.Size = new System.Drawing.Size(52, 49);
			listBox4d3select.TabIndex = 18;
			listBox4d3select.Visible = false;
			// 
			// label4d3
			// 
			label4d3.AutoSize = true;
			label4d3.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			label4d3.Location = new System.Drawing.Point(809, 342);
			label4d3.Name = "label4d3";
			label4d3.Size = new System.Drawing.Size(29, 15);
			label4d3.TabIndex = 19;
			label4d3.Text = "d₃ =";
			label4d3.Visible = false;
			// 
			// pictureBox1
			// 
			pictureBox1.Image = _1DPC4all.Properties.Resources._1DPC4all_Figure;
			pictureBox1.Location = new System.Drawing.Point(10, 103);
			pictureBox1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			pictureBox1.Name = "pictureBox1";
			pictureBox1.Size = new System.Drawing.Size(236, 178);
			pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			pictureBox1.TabIndex = 20;
			pictureBox1.TabStop = false;
			// 
			// Form1
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			ClientSize = new System.Drawing.Size(1178, 474);
			ControlBox = false;
			Controls.Add(label4d3);
			Controls.Add(listBox4d3select);
			Controls.Add(checkBox4altSign);
			Controls.Add(panel4d1d2);
			Controls.Add(panel_n3);
			Controls.Add(button2Next);
			Controls.Add(label4PCSM);
			Controls.Add(panel1);
			Controls.Add(panel4Rho);
			Controls.Add(panel4Wavelength);
			Controls.Add(richTextBox1);
			Controls.Add(dataGridView4ne);
			Controls.Add(dataGridView2n);
			Controls.Add(pictureBox1);
			Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
			Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "Form1";
			FormClosing += new System.Windows.Forms.FormClosingEventHandler(Form1_FormClosing);
			Load += new System.EventHandler(Form1_Load);
			KeyDown += new System.Windows.Forms.KeyEventHandler(Form1_KeyDown);
			KeyPress += new System.Windows.Forms.KeyPressEventHandler(Form1_KeyPress);
			((System.ComponentModel.ISupportInitialize)dataGridView2n).EndInit();
			((System.ComponentModel.ISupportInitialize)dataGridView4ne).EndInit();
			panel4Wavelength.ResumeLayout(false);
			panel4Wavelength.PerformLayout();
			panel4Rho.ResumeLayout(false);
			panel4Rho.PerformLayout();
			panel4polarization.ResumeLayout(false);
			panel4polarization.PerformLayout();
			panel1.ResumeLayout(false);
			panel1.PerformLayout();
			panel_n3.ResumeLayout(false);
			panel_n3.PerformLayout();
			panel4d1d2.ResumeLayout(false);
			panel4d1d2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
			ResumeLayout(false);
			PerformLayout();
		}
		#endregion

		public System.Windows.Forms.DataGridView dataGridView2n;
		public System.Windows.Forms.DataGridView dataGridView4ne;
		private System.Windows.Forms.RichTextBox richTextBox1;
		private System.Windows.Forms.Panel panel4Wavelength;
		private System.Windows.Forms.Label label4Wavelength;
		public System.Windows.Forms.TextBox textBox4Lambda;
		private System.Windows.Forms.Panel panel4Rho;
		private System.Windows.Forms.Label label4Rho2;
		private System.Windows.Forms.Label label4Rho;
		public System.Windows.Forms.TextBox textBox4Rho;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.LinkLabel linkLabel2paper2;
		private System.Windows.Forms.LinkLabel linkLabel2paper1;
		public System.Windows.Forms.CheckBox checkBox4LRSPP;
		public System.Windows.Forms.TextBox textBox4metalThickness;
		private System.Windows.Forms.Label label4PCSM;
		private System.Windows.Forms.Button button2Next;
		private System.Windows.Forms.Panel panel_n3;
		private System.Windows.Forms.RadioButton radioButton2;
		private System.Windows.Forms.RadioButton radioButton1;
		private System.Windows.Forms.Panel panel4d1d2;
		private System.Windows.Forms.Panel panel4polarization;
		public System.Windows.Forms.RadioButton radio4p_pol;
		private System.Windows.Forms.RadioButton radio4s_pol;
		private System.Windows.Forms.CheckBox checkBox4lmbd4;
		private System.Windows.Forms.CheckBox checkBox4optimalD1D2;
		private System.Windows.Forms.CheckBox checkBox4altSign;
		public System.Windows.Forms.CheckBox checkBox2addMetal;
		public System.Windows.Forms.ListBox listBox4d3select;
		private System.Windows.Forms.Label label4d3;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.DataGridViewTextBoxColumn RIs;
		private System.Windows.Forms.DataGridViewComboBoxColumn Materials_nk;
		private System.Windows.Forms.DataGridViewTextBoxColumn Formulas;
		private System.Windows.Forms.DataGridViewTextBoxColumn n_e;
		private System.Windows.Forms.DataGridViewComboBoxColumn material;
		private System.Windows.Forms.DataGridViewComboBoxColumn sellmeier;
		private System.Windows.Forms.LinkLabel linkLabel2paper3;
	}
}
