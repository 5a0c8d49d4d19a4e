namespace _1DPC4all
{
    partial class FormAuxControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public System.Windows.Forms.TextBox textBoxAsConsole;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.textBoxAsConsole = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // textBoxAsConsole
            // 
            this.textBoxAsConsole.AcceptsReturn = true;
            this.textBoxAsConsole.AcceptsTab = true;
            this.textBoxAsConsole.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxAsConsole.Location = new System.Drawing.Point(0, 0);
            this.textBoxAsConsole.Multiline = true;
            this.textBoxAsConsole.Name = "textBoxAsConsole";
            this.textBoxAsConsole.ReadOnly = true;
            this.textBoxAsConsole.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxAsConsole.Size = new System.Drawing.Size(1115, 481);
            this.textBoxAsConsole.TabIndex = 0;
            this.textBoxAsConsole.WordWrap = false;
            // 
            // FormAuxControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1115, 481);
            this.Controls.Add(this.textBoxAsConsole);
            this.Name = "FormAuxControl";
            this.Text = "Internal fitting values";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormAuxControl_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
