/*
 * Shows an exception's message in a window the constructor opens non-modally; Details swaps in the
 * full exception text and Exit quits the application. _isShowing stays true from construction
 * until Exit or closing, and Program's handler reads it through IsShowing to avoid a second
 * dialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

public sealed class ExceptionDialog : Form
{
    private IContainer components;
    private Label messageLabel;
    private TextBox messageTextBox;
    private Button detailsButton;
    private Button exitButton;
    private Exception _exception;
    private bool _isShowing;

    public ExceptionDialog(Exception exception)
    {
        // Set first so IsShowing is already true while the constructor runs Show.
        _isShowing = true;
        _exception = exception;
        InitializeComponent();
        messageTextBox.Text = exception.Message;
        Show();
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
        messageLabel = new Label();
        messageTextBox = new TextBox();
        detailsButton = new Button();
        exitButton = new Button();
        SuspendLayout();
        // 
        // messageLabel
        // 
        messageLabel.AutoSize = true;
        messageLabel.Location = new Point(12, 9);
        messageLabel.Name = ResourceStrings.LookupString(843914715);
        messageLabel.Size = new Size(73, 13);
        messageLabel.TabIndex = 0;
        messageLabel.Text = ResourceStrings.LookupString(843913588);
        // 
        // messageTextBox
        // 
        messageTextBox.Location = new Point(15, 25);
        messageTextBox.Multiline = true;
        messageTextBox.Name = ResourceStrings.LookupString(843913473);
        messageTextBox.ReadOnly = true;
        messageTextBox.Size = new Size(337, 71);
        messageTextBox.TabIndex = 1;
        // 
        // detailsButton
        // 
        detailsButton.Location = new Point(363, 25);
        detailsButton.Name = ResourceStrings.LookupString(843913488);
        detailsButton.Size = new Size(75, 23);
        detailsButton.TabIndex = 2;
        detailsButton.Text = ResourceStrings.LookupString(843913516);
        detailsButton.UseVisualStyleBackColor = true;
        detailsButton.Click += detailsButton_Click;
        // 
        // exitButton
        // 
        exitButton.Location = new Point(363, 54);
        exitButton.Name = ResourceStrings.LookupString(843913530);
        exitButton.Size = new Size(75, 23);
        exitButton.TabIndex = 3;
        exitButton.Text = ResourceStrings.LookupString(843913420);
        exitButton.UseVisualStyleBackColor = true;
        exitButton.Click += exitButton_Click;
        // 
        // ExceptionDialog
        // 
        AutoScaleDimensions = new SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(450, 108);
        Controls.Add(exitButton);
        Controls.Add(detailsButton);
        Controls.Add(messageTextBox);
        Controls.Add(messageLabel);
        Name = ResourceStrings.LookupString(843913427);
        Text = ResourceStrings.LookupString(843913443);
        FormClosed += ExceptionDialog_FormClosed;
        ResumeLayout(false);
        PerformLayout();
    }

    public bool IsShowing()
    {
        return _isShowing;
    }

    private void detailsButton_Click(object sender, EventArgs e)
    {
        messageTextBox.Text = _exception.ToString();
    }

    private void exitButton_Click(object sender, EventArgs e)
    {
        Application.Exit();
        _isShowing = false;
    }

    private void ExceptionDialog_FormClosed(object sender, FormClosedEventArgs e)
    {
        _isShowing = false;
    }
}
