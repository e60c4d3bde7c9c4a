using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

public sealed partial class CompactInputForm : Form
{
    private IContainer components;
    private Label firstLabel;
    private Button button1;
    private TextBox firstTextBox;
    private Button button2;
    private Label secondLabel;
    private TextBox secondTextBox;
    private Label thirdLabel;
    private TextBox thirdTextBox;
    private Panel buttonPanel;
    private bool _confirmed;
    private bool _compact;

    public CompactInputForm(bool compact)
    {
        InitializeComponent();
        _compact = compact;
        if (_compact)
        {
            Height -= 53 - SystemInformation.CaptionHeight;
            buttonPanel.Location = new Point(buttonPanel.Location.X, buttonPanel.Location.Y - 53);
            firstTextBox.Visible = false;
            firstLabel.Visible = false;
            secondLabel.Location = new Point(secondLabel.Location.X, secondLabel.Location.Y - 53);
            secondTextBox.Location = new Point(secondTextBox.Location.X, secondTextBox.Location.Y - 53);
            thirdLabel.Location = new Point(thirdLabel.Location.X, thirdLabel.Location.Y - 53);
            thirdTextBox.Location = new Point(thirdTextBox.Location.X, thirdTextBox.Location.Y - 53);
            Text = ResourceStrings.LookupString(843914129);
            secondLabel.Text = ResourceStrings.LookupString(843914167);
            thirdLabel.Text = ResourceStrings.LookupString(843914054);
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
}
