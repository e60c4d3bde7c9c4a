/*
 * Checks what the main window offers on start, with the example station and without one, and that
 * the UI-thread exception handler opens only one exception dialog even when the same fault happens
 * again.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class StartTests
{
    [Fact]
    public void MainWindowListsTheSupportedLoggersOfTheStation()
    {
        using (MainFormHarness main = new MainFormHarness())
        {
            // Five loggers are listed; order is ignored since the grid may sort.
            Assert.Equal(new[] { "100101", "100102", "100103", "100104", "100105" }, main.Devices.Select(device => device.SerialNumber).OrderBy(serial => serial));
            Assert.True(main.Grid.Enabled);
            Assert.True(TestSupport.Get<ToolStripMenuItem>(main.Form, "LoggerSubmenu").Enabled);
        }
    }

    [Fact]
    public void WithoutAStationTheLoggerCommandsAreOffAndTheToolsStay()
    {
        using (MainFormHarness main = new MainFormHarness(withStation: false))
        {
            // Without a station there is no row count to wait for, so a fixed time is pumped.
            TestSupport.Pump(500);
            Assert.False(main.Grid.Enabled);
            Assert.False(TestSupport.Get<ToolStripMenuItem>(main.Form, "LoggerSubmenu").Enabled);
            Assert.False(TestSupport.Get<ToolStripButton>(main.Form, "refreshButton").Enabled);
            Assert.True(TestSupport.Get<ToolStripMenuItem>(main.Form, "ToolsSubmenu").Enabled);
            Assert.True(TestSupport.Get<ToolStripMenuItem>(main.Form, "HelpSubmenu").Enabled);
        }
    }

    [Fact]
    public void AnExceptionOnTheUiThreadOpensOneExceptionDialog()
    {
        // Main hooks the same handler before it runs the main window.
        Application.ThreadException += Program.Application_ThreadException;
        try
        {
            using (Form form = new Form())
            {
                // Every paint throws, so each repaint raises the exception again.
                form.Paint += (sender, e) => { throw new InvalidOperationException("paint failed"); };
                form.Show();
                TestSupport.PumpUntil(() => Application.OpenForms.OfType<ExceptionDialog>().Any());
                // Forces a second paint and so a second exception while the first dialog is open.
                form.Invalidate();
                TestSupport.Pump(300);

                // Single fails if the second exception opened another dialog.
                ExceptionDialog dialog = Application.OpenForms.OfType<ExceptionDialog>().Single();
                Assert.Equal("paint failed", TestSupport.Get<TextBox>(dialog, "messageTextBox").Text);
                // Details adds the exception type to the message.
                TestSupport.Get<Button>(dialog, "detailsButton").PerformClick();
                Assert.Contains("InvalidOperationException: paint failed", TestSupport.Get<TextBox>(dialog, "messageTextBox").Text);
                dialog.Close();
                Assert.False(dialog.IsShowing());
            }
        }
        finally
        {
            // Unhooked so later tests see their exceptions themselves.
            Application.ThreadException -= Program.Application_ThreadException;
        }
    }
}
