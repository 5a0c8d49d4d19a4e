using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using _1DPC4all;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class AppStartTests
{
    internal const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
    internal static object Raise(object control, string onEvent, object args) => control.GetType().GetMethod(onEvent, Any).Invoke(control, new[] { args });
    internal static void Click(Control c) => Raise(c, "OnClick", EventArgs.Empty); // as a mouse click, which Mono's Checked setter is not

    // A mouse press on a grid cell, through the grid's OnMouseDown as Mono gets it.
    internal static void Press(DataGridView g, int col, int row, MouseButtons button, int clicks = 1)
    {
        var at = g.GetCellDisplayRectangle(col, row, false);
        Raise(g, "OnMouseDown", new MouseEventArgs(button, clicks, at.X + 5, at.Y + 5, 0));
    }
    // A double-click on a grid cell as Mono delivers it: two presses, the second with Clicks == 2.
    internal static void DoubleClick(DataGridView g, int col, int row) { Press(g, col, row, MouseButtons.Left); Press(g, col, row, MouseButtons.Left, 2); }

    // Mono reads Control.ModifierKeys from its X11 key table; a test holds Shift/Ctrl/Alt by setting it.
    internal static void Hold(Keys keys)
    {
        object driver = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI").GetField("driver", Any).GetValue(null);
        object keyboard = driver.GetType().GetField("Keyboard", Any).GetValue(driver);
        var table = (byte[])keyboard.GetType().GetField("key_state_table", Any).GetValue(keyboard);
        foreach (var (key, code) in new[] { (Keys.Shift, Keys.ShiftKey), (Keys.Control, Keys.ControlKey), (Keys.Alt, Keys.Menu) })
            table[(int)code] = (byte)((keys & key) != 0 ? 0x80 : 0);
    }

    // WinForms needs an STA thread (the runner's are MTA). An exception in an event handler fails
    // the test first: without a ThreadException handler Mono opens a modal dialog and the run hangs.
    internal static void RunOnSta(Action action)
    {
        ExceptionDispatchInfo failure = null;
        var thread = new Thread(() =>
        {
            Application.ThreadException += (s, e) => failure ??= ExceptionDispatchInfo.Capture(e.Exception);
            try { action(); } catch (Exception e) { failure ??= ExceptionDispatchInfo.Capture(e); }
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        thread.Join();
        failure?.Throw();
    }

    // The start as Main does it (call inside RunOnSta; dispose P12.frm0 at the end).
    internal static void StartApp()
    {
        Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory; // Resources\… are read relative to it
        P12.CreateForms();
        P12.frm0.Show(); // Form0's Load shows and loads Step 3, 2, 1
        Application.DoEvents();
    }

    static void AssertIndex(DataGridView grid, int row, double n)
    {
        string[] parts = grid.Rows[row].Cells[0].Value.ToString().Split(' '); // "n + i×k"
        Assert.Equal(n, double.Parse(parts[0], CultureInfo.InvariantCulture), 1e-3);
        Assert.Equal("i×0", parts[2]);
    }

    [Fact]
    public void StartOpensStep1MaximizedWithIndicesAtLambda()
    {
        RunOnSta(() =>
        {
            try
            {
                StartApp();
                Assert.Equal(FormWindowState.Maximized, P12.frm1.WindowState);
                Assert.Same(P12.frm0, P12.frm1.MdiParent);
                // λ = 739 nm: SiO2 (Malitson) 1.4545, TiO2 (DeVore) 2.5371, air 1.0003, all lossless.
                AssertIndex(P12.frm1.dataGridView2n, 0, 1.4545);
                AssertIndex(P12.frm1.dataGridView2n, 1, 2.5371);
                AssertIndex(P12.frm1.dataGridView4ne, 0, 1.0003);
            }
            finally { P12.frm0?.Dispose(); } // left to the finalizers, Mono's controls fail at unload
        });
    }
}
