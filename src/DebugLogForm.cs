using System;
using System.Drawing;
using System.Windows.Forms;
using VelleNix;

/// <summary>
/// Shows the debug output live
/// </summary>
public sealed class DebugLogForm : Form
{
    private TextBox logTextBox;

    public DebugLogForm()
    {
        InitializeComponent();
        DebugOut.DebugStringOut += DebugOut_DebugStringOut;
        FormClosed += (sender, e) => DebugOut.DebugStringOut -= DebugOut_DebugStringOut;
    }

    private void DebugOut_DebugStringOut(string classText, string line)
    {
        if (IsDisposed)
            return;

        if (InvokeRequired)
        {
            BeginInvoke(new MethodInvoker(() => DebugOut_DebugStringOut(classText, line)));
            return;
        }
        logTextBox.AppendText(DateTime.Now.ToString("HH:mm:ss.fff") + " " + classText + ": " + line + Environment.NewLine);
    }

    private void InitializeComponent()
    {
        logTextBox = new TextBox();
        SuspendLayout();
        // 
        // logTextBox
        // 
        logTextBox.Dock = DockStyle.Fill;
        logTextBox.Multiline = true;
        logTextBox.ReadOnly = true;
        logTextBox.ScrollBars = ScrollBars.Vertical;
        // 
        // DebugLogForm
        // 
        ClientSize = new Size(600, 400);
        Controls.Add(logTextBox);
        StartPosition = FormStartPosition.CenterScreen;
        Text = "Debug log";
        ResumeLayout(false);
        PerformLayout();
    }
}
