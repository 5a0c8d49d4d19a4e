using System.Xml.Linq;

namespace _1DPC4all
{
    /// <summary>
    /// The live forms of the program and its start-up settings.
    /// </summary>
    public static class P12
    {
        public static Form0MDIMain frm0;
        public static Form1 frm1;
        public static Form2 frm2;
        public static Form3 frm3;

        /// <summary>
        /// settings.xml beside the exe: &lt;settings&gt;&lt;key&gt;value&lt;/key&gt;…&lt;/settings&gt;; null when the file or key is absent.
        /// </summary>
        public static string ReadSetting(string key)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.xml");
            return File.Exists(path) ? XDocument.Load(path).Root.Element(key)?.Value : null;
        }

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            CreateForms();
            Application.Run(frm0);
        }

        /// <summary>
        /// frm1 comes before frm2, whose constructor wires frm1's grid handlers.
        /// λ = 739.0 nm and ρ = 0.02 are Form1's Designer values. Form2's value is only used as
        /// Math.Min(300, …) points per λ (Form2.ModeButtons), so 300. Form3's N (N×N map, samples per λ) must
        /// be > 0 and a multiple of 10 for its 10 % progress steps: 200.
        /// </summary>
        public static void CreateForms()
        {
            frm0 = new Form0MDIMain();
            frm1 = new Form1(new[] { 739.0, 0.02 });
            frm2 = new Form2(300);
            frm3 = new Form3(200);
            // Mono maximizes an MDI child only once the parent is shown, so Step 1 is selected again then.
            frm0.Shown += (s, e) => frm0.step1ToolStripMenuItem_Click(frm0, null);
        }
    }
}
