using System.Drawing;
using System.Windows.Forms;

namespace _1DPC4all
{
    partial class Form3
    {
        private System.ComponentModel.IContainer components = null;

        public SplitContainer splitContainer;
        public Button button4PNG2;
        public Button buttonSaveMat2;
        public Label label1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form3));
            splitContainer = new SplitContainer();
            button4PNG2 = new Button();
            buttonSaveMat2 = new Button();
            label1 = new Label();
            ((System.ComponentModel.ISupportInitialize)splitContainer).BeginInit();
            splitContainer.SuspendLayout();
            SuspendLayout();
            // 
            // splitContainer
            // 
            splitContainer.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            splitContainer.Cursor = Cursors.HSplit;
            splitContainer.Location = new Point(10, 10);
            splitContainer.Margin = new Padding(2);
            splitContainer.Name = "splitContainer";
            splitContainer.Orientation = Orientation.Horizontal;
            // 
            // splitContainer.Panel1
            // 
            splitContainer.Panel1.Cursor = Cursors.Arrow;
            splitContainer.Panel1.Margin = new Padding(1, 2, 1, 2);
            splitContainer.Panel1.Padding = new Padding(1, 2, 1, 2);
            // 
            // splitContainer.Panel2
            // 
            splitContainer.Panel2.Cursor = Cursors.Arrow;
            splitContainer.Panel2.Margin = new Padding(1, 2, 1, 2);
            splitContainer.Panel2.Padding = new Padding(1, 2, 1, 2);
            splitContainer.Size = new Size(1097, 518);
            splitContainer.SplitterDistance = 214;
            splitContainer.SplitterWidth = 13;
            splitContainer.TabIndex = 0;
            // 
            // button4PNG2
            // 
            button4PNG2.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            button4PNG2.AutoSize = true;
            button4PNG2.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            button4PNG2.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            button4PNG2.Location = new Point(1112, 431);
            button4PNG2.Margin = new Padding(2);
            button4PNG2.Name = "button4PNG2";
            button4PNG2.Size = new Size(54, 40);
            button4PNG2.TabIndex = 0;
            button4PNG2.Text = "save to\r\n*.png";
            button4PNG2.TextAlign = ContentAlignment.MiddleLeft;
            button4PNG2.UseVisualStyleBackColor = true;
            button4PNG2.Click += new System.EventHandler(button4PNG2_Click);
            // 
            // buttonSaveMat2
            // 
            buttonSaveMat2.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonSaveMat2.AutoSize = true;
            buttonSaveMat2.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            buttonSaveMat2.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            buttonSaveMat2.Location = new Point(1112, 473);
            buttonSaveMat2.Margin = new Padding(2);
            buttonSaveMat2.Name = "buttonSaveMat2";
            buttonSaveMat2.Size = new Size(60, 55);
            buttonSaveMat2.TabIndex = 2;
            buttonSaveMat2.Text = "save to\r\n*.mat + \r\n*.xml";
            buttonSaveMat2.TextAlign = ContentAlignment.MiddleLeft;
            buttonSaveMat2.UseVisualStyleBackColor = true;
            buttonSaveMat2.Click += new System.EventHandler(buttonSaveMat2_Click);
            // 
            // label1
            // 
            label1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            label1.AutoSize = true;
            label1.Font = new Font("Segoe UI", 9F, FontStyle.Bold, GraphicsUnit.Point);
            label1.Location = new Point(1109, 403);
            label1.Margin = new Padding(2, 0, 2, 0);
            label1.Name = "label1";
            label1.Size = new Size(0, 15);
            label1.TabIndex = 3;
            // 
            // Form3
            // 
            AutoScaleDimensions = new SizeF(6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(1177, 538);
            ControlBox = false;
            Controls.Add(label1);
            Controls.Add(buttonSaveMat2);
            Controls.Add(button4PNG2);
            Controls.Add(splitContainer);
            Font = new Font("Segoe UI", 10F, FontStyle.Regular, GraphicsUnit.Pixel);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            Icon = (Icon)resources.GetObject("$this.Icon");
            Margin = new Padding(2);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "Form3";
            Load += new System.EventHandler(Form3_Load);
            KeyDown += new KeyEventHandler(Form3_KeyDown);
            ((System.ComponentModel.ISupportInitialize)splitContainer).EndInit();
            splitContainer.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
