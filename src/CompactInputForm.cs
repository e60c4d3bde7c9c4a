/*
 * A password-change dialog that asks for the old password in full mode, and in compact mode hides
 * that row, moves the rest up and retitles the form. OK checks the entries in a fixed order,
 * stores only the hash of the new password in the AdminPassword setting and saves the settings at
 * once. Any failed check shows a message and leaves the dialog open.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MTCommon.Extensions;
using CalvaRa.Properties;

public sealed partial class CompactInputForm : Form
{
    private IContainer components;
    private Label oldPasswordLabel;
    private Button okButton;
    private TextBox oldPasswordTextBox;
    private Button cancelButton;
    private Label newPasswordLabel;
    private TextBox newPasswordTextBox;
    private Label confirmPasswordLabel;
    private TextBox confirmPasswordTextBox;
    private Panel buttonPanel;
    private bool _confirmed;
    private bool _compact;

    public CompactInputForm(bool compact)
    {
        InitializeComponent();
        _compact = compact;
        if (_compact)
        {
            // The form loses 53 pixels less the caption height while every remaining control moves
            // up the full 53; with a 23-pixel caption the height drops by 30.
            Height -= 53 - SystemInformation.CaptionHeight;
            buttonPanel.Location = new Point(buttonPanel.Location.X, buttonPanel.Location.Y - 53);
            oldPasswordTextBox.Visible = false;
            oldPasswordLabel.Visible = false;
            newPasswordLabel.Location = new Point(newPasswordLabel.Location.X, newPasswordLabel.Location.Y - 53);
            newPasswordTextBox.Location = new Point(newPasswordTextBox.Location.X, newPasswordTextBox.Location.Y - 53);
            confirmPasswordLabel.Location = new Point(confirmPasswordLabel.Location.X, confirmPasswordLabel.Location.Y - 53);
            confirmPasswordTextBox.Location = new Point(confirmPasswordTextBox.Location.X, confirmPasswordTextBox.Location.Y - 53);
            Text = ResourceStrings.LookupString(843914129);
            newPasswordLabel.Text = ResourceStrings.LookupString(843914167);
            confirmPasswordLabel.Text = ResourceStrings.LookupString(843914054);
        }
    }

    /// <summary>
    /// Stores the new password's hash when the entries hold; otherwise says why and stays open
    /// </summary>
    private void okButton_Click(object sender, EventArgs e)
    {
        // Entries are trimmed as TextInputDialog trims the password it checks.
        string password = newPasswordTextBox.Text.Trim();
        string message = null;
        // Checks run in this order and only the first failure is reported: the old password (full
        // mode only, compared as hashes), then an empty new password, then a confirmation
        // mismatch.
        if (!_compact && oldPasswordTextBox.Text.Trim().GetMD5Hash() != Settings.Default.AdminPassword)
            message = "The old password is not correct.";
        else if (password == string.Empty)
            message = "The password cannot be empty.";
        else if (password != confirmPasswordTextBox.Text.Trim())
            message = "The passwords do not match.";

        // Returning without setting DialogResult keeps the modal dialog open for another try.
        if (message != null)
        {
            MessageBox.Show(this, message, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            return;
        }

        // The setting is saved before DialogResult is set, so the new hash is on disk by the time
        // ShowDialog returns OK.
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
