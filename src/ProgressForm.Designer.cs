#region Namespaces

using System.ComponentModel;
using System.Windows.Forms;

#endregion

public partial class ProgressForm : Form
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private IContainer components = null;

    protected ProgressBar progressBar;

    private static ProgressForm progressWindow = null;

    private static bool running;

    private static MethodInvoker OneShortOfFullMethodInvoker = new MethodInvoker(SetOneShortOfFull);
    private static MethodInvoker FullMethodInvoker = new MethodInvoker(SetFull);
    private static MethodInvoker CloseMethodInvoker = new MethodInvoker(CloseProgressWindow);

    /// <summary>
    /// Getter
    /// </summary>
    protected static ProgressForm GetCurrentForm()
    {
        return progressWindow;
    }

    /// <summary>
    /// Setter
    /// </summary>
    protected static void SetCurrentForm(ProgressForm value)
    {
        progressWindow = value;
    }

    /// <summary>
    /// True if the dialog is open
    /// </summary>
    public static bool IsActive()
    {
        return GetCurrentForm() != null && !GetCurrentForm().Disposing && !GetCurrentForm().IsDisposed;
    }

    /// <summary>
    /// True while a progress window is being shown
    /// </summary>
    public static bool IsRunning()
    {
        return running;
    }

    private static void SetRunning(bool value)
    {
        running = value;
    }

    /// <summary>
    /// Fill the bar and close the window
    /// </summary>
    public static void FinishProgress()
    {
        if (!IsActive())
            return;

        try
        {
            GetCurrentForm().Invoke(OneShortOfFullMethodInvoker);
            GetCurrentForm().Invoke(FullMethodInvoker);
            GetCurrentForm().Invoke(CloseMethodInvoker);
            SetRunning(false);
        }
        catch 
        { }
    }

    /// <summary>
    /// Sets the bar one step short of its maximum
    /// </summary>
    static void SetOneShortOfFull()
    {
        GetCurrentForm().progressBar.Value = GetCurrentForm().progressBar.Maximum - 1;
    }

    /// <summary>
    /// Sets the bar to its maximum
    /// </summary>
    static void SetFull()
    {
        GetCurrentForm().progressBar.Value = GetCurrentForm().progressBar.Maximum;
    }

    /// <summary>
    /// Close the window
    /// </summary>
    static void CloseProgressWindow()
    {
        GetCurrentForm().Close();
    }

    /// <summary>
    /// Current value being displayed by the bar.
    /// </summary>
    public static int GetValue()
    {
        return !IsActive() ? 0 : GetCurrentForm().progressBar.Value;
    }

    /// <summary>
    /// Set the current progress step for our bar.
    /// </summary>
    public static void SetProgress(int value)
    {
        if (!IsActive())
            return;

        if (value > GetCurrentForm().progressBar.Maximum)
            value = GetCurrentForm().progressBar.Maximum;

        try
        {
            GetCurrentForm().Invoke(new MethodInvoker(delegate { GetCurrentForm().progressBar.Value = value; }));
        }
        catch (System.InvalidOperationException)
        {
            return;
        }

        //at 100 % finish and close
        if (value >= GetCurrentForm().progressBar.Maximum)
            FinishProgress();
    }

    /// <summary>
    /// Getter bar max
    /// </summary>
    public static int GetMaximum()
    {
        return GetCurrentForm().progressBar.Maximum;
    }

    /// <summary>
    /// Set the bar while the progress window is open
    /// </summary>
    public static void SetMaximum(int value)
    {
        if (IsActive())
            GetCurrentForm().Invoke(new MethodInvoker( delegate { GetCurrentForm().progressBar.Maximum = value; }));
    }

    /// <summary>
    /// Open the progress window and show it until it is closed
    /// </summary>
    /// <param name="title"></param>
    /// <param name="max"></param>
    public static void ShowProgress(string title, int max)
    {
        SetCurrentForm(new ProgressForm(title, max));
        // Running is reported while the window is shown: a worker that waits for it may then
        // set the progress, which is lost while the window has no handle yet.
        GetCurrentForm().Shown += delegate { SetRunning(true); };

        GetCurrentForm().ShowDialog();
        SetRunning(false);
        GetCurrentForm().Dispose();
        SetCurrentForm(null);
    }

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

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.progressBar = new System.Windows.Forms.ProgressBar();
        this.SuspendLayout();
        // 
        // progressBar
        // 
        this.progressBar.Location = new System.Drawing.Point(26, 8);
        this.progressBar.Name = "progressBar";
        this.progressBar.Size = new System.Drawing.Size(207, 18);
        this.progressBar.TabIndex = 0;
        // 
        // ProgressForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(251, 32);
        this.ControlBox = false;
        this.Controls.Add(this.progressBar);
        this.DoubleBuffered = true;
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.Name = "ProgressForm";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = "Starting Job";
        this.ResumeLayout(false);

    }

    #endregion

}
