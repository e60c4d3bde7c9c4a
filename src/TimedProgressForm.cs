/*
 * Modal progress dialog that a timer advances in twentieths of max, one step every twentieth of
 * time. For example, max 100 and time 5000 give a step of 5 every 250 ms. A max below 20 gives a
 * step of 0.
 */
using System.Windows.Forms;

public sealed class TimedProgressForm : ProgressForm
{
    #region Variables

    Timer _timer;

    #endregion Variables

    #region Constructor

    TimedProgressForm(string title, int max, int time) : base(title, max)
    {
        progressBar.Step = max / 20;
        progressBar.Value = 1;
        FormClosing += new FormClosingEventHandler(form_FormClosing);
        _timer = new Timer();
        // A Forms Timer throws when Interval is below 1, so time must be at least 20.
        _timer.Interval = time / 20;
        _timer.Tick += new System.EventHandler(timer_Tick);
        _timer.Start();
    }

    #endregion Constructor

    #region Private Methods

    private void form_FormClosing(object sender, FormClosingEventArgs e)
    {
        // Stopping and unhooking on close keeps ticks from reaching a closed form.
        _timer.Stop();
        _timer.Tick -= new System.EventHandler(timer_Tick);
        _timer.Dispose();
    }

    private void timer_Tick(object sender, System.EventArgs e)
    {
        int val = ProgressForm.GetValue();
        SetProgress(val + progressBar.Step);
    }

    #endregion Private Methods

    #region Public Methods

    public static void ShowProgress(string title, int max, int time)
    {
        // Registers the form as current before ShowDialog, which blocks until it closes.
        SetCurrentForm(new TimedProgressForm(title, max, time));
        GetCurrentForm().ShowDialog();
    }

    public static void ShowProgress2(string title, int max)
    {
        SetCurrentForm(new TimedProgressForm(title, max, 5000));
        GetCurrentForm().ShowDialog();
    }

    #endregion Public Methods
}
