using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MTCommon.Extensions;
using CalvaRa.Properties;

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

    /// <summary>
    /// Stores the new password's hash when the entries hold; otherwise says why and stays open
    /// </summary>
    private void okButton_Click(object sender, EventArgs e)
    {
        // Entries are trimmed as TextInputDialog trims the password it checks.
        string password = secondTextBox.Text.Trim();
        string message = null;
        if (!_compact && firstTextBox.Text.Trim().GetMD5Hash() != Settings.Default.AdminPassword)
            message = "The old password is not correct.";
        else if (password == string.Empty)
            message = "The password cannot be empty.";
        else if (password != thirdTextBox.Text.Trim())
            message = "The passwords do not match.";

        if (message != null)
        {
            MessageBox.Show(this, message, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            return;
        }

        Settings.Default.AdminPassword = password.GetMD5Hash();
        Settings.Default.Save();
        _confirmed = true;
        DialogResult = DialogResult.OK;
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
