/*
 * Builds a free-standing window with a horizontally split chart area and, in its lower right
 * corner, a label and two save buttons whose clicks run Form3's own save handlers. P12.frm3 must
 * already exist when the constructor runs, because the handlers are taken from it.
 */
namespace _1DPC4all
{
    /// <summary>
    /// A free window with two stacked chart panels and Form3's save buttons (laid out like Form3).
    /// </summary>
    public class FormAuxImages : Form
    {
        public SplitContainer splitContainer = new SplitContainer
        {
            Name = "splitContainer", Orientation = Orientation.Horizontal, Location = new Point(10, 10), Size = new Size(1097, 518),
            Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right
        };

        public FormAuxImages(string title)
        {
            Text = title;
            ClientSize = new Size(1177, 538);
            // Anchoring to bottom and right keeps the label and buttons in the corner when the
            // window is resized, while the split container stretches.
            var corner = AnchorStyles.Bottom | AnchorStyles.Right;
            var label1 = new Label { Name = "label1", AutoSize = true, Location = new Point(1109, 403), Anchor = corner };
            var button4PNG2 = new Button { Text = "save to\r\n*.png", AutoSize = true, Location = new Point(1112, 431), Anchor = corner };
            var buttonSaveMat2 = new Button { Text = "save to\r\n*.mat + \r\n*.xml", AutoSize = true, Location = new Point(1112, 473), Anchor = corner };
            // The buttons call Form3's handlers, so saving works on Form3's state rather than on
            // anything this window holds.
            button4PNG2.Click += P12.frm3.button4PNG2_Click;
            buttonSaveMat2.Click += P12.frm3.buttonSaveMat2_Click;
            Controls.AddRange(new Control[] { label1, buttonSaveMat2, button4PNG2, splitContainer });
        }
    }
}
