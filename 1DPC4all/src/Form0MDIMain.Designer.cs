using System.Drawing;
using System.Windows.Forms;

namespace _1DPC4all
{
    partial class Form0MDIMain
    {
        /// <summary>
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem step1ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem step2ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem step3ToolStripMenuItem;
        private System.Windows.Forms.ToolStripTextBox toolStripTextBox1;

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary>
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form0MDIMain));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.step1ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.step2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.step3ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripTextBox1 = new System.Windows.Forms.ToolStripTextBox();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.menuStrip1.Dock = System.Windows.Forms.DockStyle.Left;
            this.menuStrip1.Font = new System.Drawing.Font("Segoe UI Semibold", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.menuStrip1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.step1ToolStripMenuItem,
            this.step2ToolStripMenuItem,
            this.step3ToolStripMenuItem,
            this.toolStripTextBox1});
            this.menuStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Margin = new System.Windows.Forms.Padding(1, 2, 1, 2);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Padding = new System.Windows.Forms.Padding(5, 2, 0, 2);
            this.menuStrip1.ShowItemToolTips = true;
            this.menuStrip1.Size = new System.Drawing.Size(125, 592);
            this.menuStrip1.TabIndex = 14;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // step1ToolStripMenuItem
            // 
            this.step1ToolStripMenuItem.Checked = true;
            this.step1ToolStripMenuItem.CheckOnClick = true;
            this.step1ToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.step1ToolStripMenuItem.Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.step1ToolStripMenuItem.Margin = new System.Windows.Forms.Padding(0, 10, 0, 0);
            this.step1ToolStripMenuItem.Name = "step1ToolStripMenuItem";
            this.step1ToolStripMenuItem.Size = new System.Drawing.Size(114, 25);
            this.step1ToolStripMenuItem.Text = "Step 1 ";
            this.step1ToolStripMenuItem.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.step1ToolStripMenuItem.ToolTipText = "set (λ & ρ), choose (nₑ & n₁ & n₂) \r\nto get optimal (d₁ & d₂) for ∞1DPC";
            this.step1ToolStripMenuItem.Click += new System.EventHandler(this.step1ToolStripMenuItem_Click);
            // 
            // step2ToolStripMenuItem
            // 
            this.step2ToolStripMenuItem.CheckOnClick = true;
            this.step2ToolStripMenuItem.Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.step2ToolStripMenuItem.Name = "step2ToolStripMenuItem";
            this.step2ToolStripMenuItem.Size = new System.Drawing.Size(114, 25);
            this.step2ToolStripMenuItem.Text = "Step 2";
            this.step2ToolStripMenuItem.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.step2ToolStripMenuItem.ToolTipText = "choose  # of layers  and check the final 1D PC structure ";
            this.step2ToolStripMenuItem.Click += new System.EventHandler(this.step2ToolStripMenuItem_Click);
            // 
            // step3ToolStripMenuItem
            // 
            this.step3ToolStripMenuItem.CheckOnClick = true;
            this.step3ToolStripMenuItem.Font = new System.Drawing.Font("Segoe UI Semibold", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.step3ToolStripMenuItem.Name = "step3ToolStripMenuItem";
            this.step3ToolStripMenuItem.Size = new System.Drawing.Size(114, 25);
            this.step3ToolStripMenuItem.Text = "Step 3";
            this.step3ToolStripMenuItem.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.step3ToolStripMenuItem.ToolTipText = "visualization of results";
            this.step3ToolStripMenuItem.Click += new System.EventHandler(this.step3ToolStripMenuItem_Click);
            // 
            // toolStripTextBox1
            // 
            this.toolStripTextBox1.AutoSize = false;
            this.toolStripTextBox1.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.toolStripTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.toolStripTextBox1.Font = new System.Drawing.Font("Segoe UI Semibold", 14F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Pixel);
            this.toolStripTextBox1.Margin = new System.Windows.Forms.Padding(1, 20, 1, 0);
            this.toolStripTextBox1.Name = "toolStripTextBox1";
            this.toolStripTextBox1.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.toolStripTextBox1.ReadOnly = true;
            this.toolStripTextBox1.Size = new System.Drawing.Size(95, 19);
            this.toolStripTextBox1.Text = "F1-help";
            this.toolStripTextBox1.TextBox.Click += new System.EventHandler(this.toolStripTextBox1_Click); // Mono's ToolStripTextBox does not pass on its box's Click
            // 
            // Form0MDIMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1249, 592);
            this.Controls.Add(this.menuStrip1);
            this.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Name = "Form0MDIMain";
            this.ShowIcon = false;
            this.Text = "1D PC design";
            this.Load += new System.EventHandler(this.Form0MDIMain_Load);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
