using System.Drawing;
using System.Windows.Forms;

public sealed partial class CompactInputForm
{
    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        oldPasswordLabel = new Label();
        oldPasswordTextBox = new TextBox();
        newPasswordLabel = new Label();
        newPasswordTextBox = new TextBox();
        confirmPasswordLabel = new Label();
        confirmPasswordTextBox = new TextBox();
        buttonPanel = new Panel();
        okButton = new Button();
        cancelButton = new Button();
        buttonPanel.SuspendLayout();
        SuspendLayout();
        // 
        // oldPasswordLabel
        // 
        oldPasswordLabel.AutoSize = true;
        oldPasswordLabel.Location = new Point(12, 9);
        oldPasswordLabel.Text = "Old password:";
        // 
        // oldPasswordTextBox
        // 
        oldPasswordTextBox.Location = new Point(12, 25);
        oldPasswordTextBox.Size = new Size(260, 20);
        oldPasswordTextBox.TabIndex = 0;
        oldPasswordTextBox.UseSystemPasswordChar = true;
        // 
        // newPasswordLabel
        // 
        newPasswordLabel.AutoSize = true;
        newPasswordLabel.Location = new Point(12, 62);
        newPasswordLabel.Text = "New password:";
        // 
        // newPasswordTextBox
        // 
        newPasswordTextBox.Location = new Point(12, 78);
        newPasswordTextBox.Size = new Size(260, 20);
        newPasswordTextBox.TabIndex = 1;
        newPasswordTextBox.UseSystemPasswordChar = true;
        // 
        // confirmPasswordLabel
        // 
        confirmPasswordLabel.AutoSize = true;
        confirmPasswordLabel.Location = new Point(12, 115);
        confirmPasswordLabel.Text = "Confirm new password:";
        // 
        // confirmPasswordTextBox
        // 
        confirmPasswordTextBox.Location = new Point(12, 131);
        confirmPasswordTextBox.Size = new Size(260, 20);
        confirmPasswordTextBox.TabIndex = 2;
        confirmPasswordTextBox.UseSystemPasswordChar = true;
        // 
        // buttonPanel
        // 
        buttonPanel.Controls.Add(okButton);
        buttonPanel.Controls.Add(cancelButton);
        buttonPanel.Location = new Point(0, 165);
        buttonPanel.Size = new Size(284, 36);
        // 
        // okButton
        // 
        okButton.Location = new Point(58, 7);
        okButton.Size = new Size(75, 23);
        okButton.TabIndex = 3;
        okButton.Text = "OK";
        okButton.Click += okButton_Click;
        // 
        // cancelButton
        // 
        cancelButton.DialogResult = DialogResult.Cancel;
        cancelButton.Location = new Point(153, 7);
        cancelButton.Size = new Size(75, 23);
        cancelButton.TabIndex = 4;
        cancelButton.Text = "Cancel";
        // 
        // CompactInputForm
        // 
        AcceptButton = okButton;
        CancelButton = cancelButton;
        ClientSize = new Size(284, 201);
        Controls.Add(oldPasswordLabel);
        Controls.Add(oldPasswordTextBox);
        Controls.Add(newPasswordLabel);
        Controls.Add(newPasswordTextBox);
        Controls.Add(confirmPasswordLabel);
        Controls.Add(confirmPasswordTextBox);
        Controls.Add(buttonPanel);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.CenterParent;
        Text = "Change admin password";
        buttonPanel.ResumeLayout(false);
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion
}
