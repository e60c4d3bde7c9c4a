public partial class ProgressForm
{
    /// <summary>
    /// A progress window with the given caption and bar maximum
    /// </summary>
    protected ProgressForm(string title, int max)
    {
        InitializeComponent();
        Text = title;
        progressBar.Maximum = max;
    }
}
