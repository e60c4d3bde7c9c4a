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
        firstLabel = new Label();
        firstTextBox = new TextBox();
        secondLabel = new Label();
        secondTextBox = new TextBox();
        thirdLabel = new Label();
        thirdTextBox = new TextBox();
        buttonPanel = new Panel();
        button1 = new Button();
        button2 = new Button();
        buttonPanel.SuspendLayout();
        SuspendLayout();
        // 
        // firstLabel
        // 
        firstLabel.AutoSize = true;
        firstLabel.Location = new Point(12, 9);
        firstLabel.Text = "Old password:";
        // 
        // firstTextBox
        // 
        firstTextBox.Location = new Point(12, 25);
        firstTextBox.Size = new Size(260, 20);
        firstTextBox.TabIndex = 0;
        firstTextBox.UseSystemPasswordChar = true;
        // 
        // secondLabel
        // 
        secondLabel.AutoSize = true;
        secondLabel.Location = new Point(12, 62);
        secondLabel.Text = "New password:";
        // 
        // secondTextBox
        // 
        secondTextBox.Location = new Point(12, 78);
        secondTextBox.Size = new Size(260, 20);
        secondTextBox.TabIndex = 1;
        secondTextBox.UseSystemPasswordChar = true;
        // 
        // thirdLabel
        // 
        thirdLabel.AutoSize = true;
        thirdLabel.Location = new Point(12, 115);
        thirdLabel.Text = "Confirm new password:";
        // 
        // thirdTextBox
        // 
        thirdTextBox.Location = new Point(12, 131);
        thirdTextBox.Size = new Size(260, 20);
        thirdTextBox.TabIndex = 2;
        thirdTextBox.UseSystemPasswordChar = true;
        // 
        // buttonPanel
        // 
        buttonPanel.Controls.Add(button1);
        buttonPanel.Controls.Add(button2);
        buttonPanel.Location = new Point(0, 165);
        buttonPanel.Size = new Size(284, 36);
        // 
        // button1
        // 
        button1.Location = new Point(58, 7);
        button1.Size = new Size(75, 23);
        button1.TabIndex = 3;
        button1.Text = "OK";
        button1.Click += okButton_Click;
        // 
        // button2
        // 
        button2.DialogResult = DialogResult.Cancel;
        button2.Location = new Point(153, 7);
        button2.Size = new Size(75, 23);
        button2.TabIndex = 4;
        button2.Text = "Cancel";
        // 
        // CompactInputForm
        // 
        AcceptButton = button1;
        CancelButton = button2;
        ClientSize = new Size(284, 201);
        Controls.Add(firstLabel);
        Controls.Add(firstTextBox);
        Controls.Add(secondLabel);
        Controls.Add(secondTextBox);
        Controls.Add(thirdLabel);
        Controls.Add(thirdTextBox);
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
