using System.Windows.Forms;

namespace _1DPC4all
{
    /// <summary>
    /// Provides a form that displays certain values that are normally managed internally, 
    /// allowing us to see what is actually going on.
    /// </summary>
    public partial class FormAuxControl : Form
    {
        /// <summary>
        /// Constructor method. Takes no arguments, it simply calls InitializeComponent().
        /// </summary>
        public FormAuxControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Called when the user tries to close this form.
        /// We cancel the close operation in this case, so the user cannot close this form.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FormAuxControl_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only user-initiated closes are cancelled; closes for other reasons, such as the
            // owner closing or application exit, still proceed, so the program can always remove
            // this form.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                // Cancelling keeps the form alive so its textbox can keep receiving values.
                e.Cancel = true;
            }
        }
    }
}
