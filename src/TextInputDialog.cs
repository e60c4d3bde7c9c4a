/*
 * A small modal prompt that returns trimmed text and, in password mode, masks the input and
 * refuses to close on OK until the entry checks out. Without an expected password the trimmed
 * entry's hash is compared with the stored AdminPassword; with one, the trimmed text is compared
 * as is.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MTCommon.Extensions;
using CalvaRa.Properties;

public sealed class TextInputDialog : Form
{
    private IContainer components;
    private Button okButton;
    private Button cancelButton;
    private Panel buttonPanel;
    private TextBox inputTextBox;
    private Label promptLabel;
    private bool _isPassword;
    private string _expectedPassword = string.Empty;

    public TextInputDialog(string prompt, string title)
    {
        InitializeComponent();
        Text = title;
        promptLabel.Text = prompt;
        // Select gives the text box focus so typing starts there when the dialog opens.
        inputTextBox.Select();
    }

    public TextInputDialog(string prompt, string title, bool isPassword)
        : this(prompt, title)
    {
        _isPassword = isPassword;
        if (isPassword)
        {
            inputTextBox.UseSystemPasswordChar = true;
        }
    }

    public TextInputDialog(string prompt, string title, string expectedPassword)
        : this(prompt, title, true)
    {
        _expectedPassword = expectedPassword;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        okButton = new Button();
        cancelButton = new Button();
        buttonPanel = new Panel();
        inputTextBox = new TextBox();
        promptLabel = new Label();
        buttonPanel.SuspendLayout();
        SuspendLayout();
        // 
        // okButton
        // 
        okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        okButton.DialogResult = DialogResult.OK;
        okButton.Location = new Point(58, 7);
        okButton.Name = ResourceStrings.LookupString(843914979);
        okButton.Size = new Size(75, 23);
        okButton.TabIndex = 1;
        okButton.Text = ResourceStrings.LookupString(843914999);
        okButton.UseVisualStyleBackColor = true;
        // 
        // cancelButton
        // 
        cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        cancelButton.DialogResult = DialogResult.Cancel;
        cancelButton.Location = new Point(153, 7);
        cancelButton.Name = ResourceStrings.LookupString(843915004);
        cancelButton.Size = new Size(75, 23);
        cancelButton.TabIndex = 2;
        cancelButton.Text = ResourceStrings.LookupString(843914892);
        cancelButton.UseVisualStyleBackColor = true;
        // 
        // buttonPanel
        // 
        buttonPanel.Controls.Add(cancelButton);
        buttonPanel.Controls.Add(okButton);
        buttonPanel.Dock = DockStyle.Bottom;
        buttonPanel.Location = new Point(0, 58);
        buttonPanel.Name = ResourceStrings.LookupString(843913962);
        buttonPanel.Size = new Size(284, 36);
        buttonPanel.TabIndex = 2;
        // 
        // inputTextBox
        // 
        inputTextBox.Location = new Point(35, 32);
        inputTextBox.Name = ResourceStrings.LookupString(843930207);
        inputTextBox.Size = new Size(216, 20);
        inputTextBox.TabIndex = 0;
        // 
        // promptLabel
        // 
        promptLabel.AutoSize = true;
        promptLabel.Location = new Point(13, 10);
        promptLabel.Name = ResourceStrings.LookupString(843930222);
        promptLabel.Size = new Size(29, 13);
        promptLabel.TabIndex = 4;
        promptLabel.Text = ResourceStrings.LookupString(843930224);
        // 
        // TextInputDialog
        // 
        AcceptButton = okButton;
        AutoScaleDimensions = new SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = cancelButton;
        ClientSize = new Size(284, 94);
        ControlBox = false;
        Controls.Add(promptLabel);
        Controls.Add(inputTextBox);
        Controls.Add(buttonPanel);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        Name = ResourceStrings.LookupString(843930116);
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = ResourceStrings.LookupString(843930116);
        FormClosing += TextInputDialog_FormClosing;
        buttonPanel.ResumeLayout(false);
        ResumeLayout(false);
        PerformLayout();
    }

    public string GetInputText()
    {
        return inputTextBox.Text.Trim();
    }

    /// <summary>
    /// This runs for every close, but only an OK in password mode is checked; Cancel always closes.
    /// </summary>
    private void TextInputDialog_FormClosing(object sender, FormClosingEventArgs e)
    {
        if (_isPassword && DialogResult == DialogResult.OK)
        {
            string storedPassword = Settings.Default.AdminPassword;
            bool mismatch = false;
            if (_expectedPassword == string.Empty)
            {
                mismatch = string.Compare(storedPassword, StringExtensions.GetMD5Hash(GetInputText())) != 0;
            }
            else
            {
                mismatch = string.Compare(GetInputText(), _expectedPassword) != 0;
            }

            if (mismatch)
            {
                MessageBox.Show(ResourceStrings.LookupString(843930130));
                // Cancelling the close keeps the dialog up with the text intact so the user can
                // retry.
                e.Cancel = true;
            }
        }
    }
}
