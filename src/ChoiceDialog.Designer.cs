public sealed partial class ChoiceDialog 
{
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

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
        this.closeButton = new ChoiceButton();
        this.bottomPanel = new System.Windows.Forms.Panel();
        this.abort = new ChoiceButton();
        this.retry = new ChoiceButton();
        this.ignore = new ChoiceButton();
        this.yes = new ChoiceButton();
        this.questionLabel = new System.Windows.Forms.Label();
        this.bottomPanel.SuspendLayout();
        this.SuspendLayout();
        // 
        // closeButton
        // 
        this.closeButton.Choice = DialogChoice.Cancel;
        this.closeButton.Location = new System.Drawing.Point(325, 3);
        this.closeButton.Name = "closeButton";
        this.closeButton.Size = new System.Drawing.Size(75, 25);
        this.closeButton.TabIndex = 4;
        this.closeButton.Text = "Cancel";
        this.closeButton.UseVisualStyleBackColor = true;
        this.closeButton.Click += new System.EventHandler(this.choiceButton_Click);
        // 
        // bottomPanel
        // 
        this.bottomPanel.Controls.Add(this.abort);
        this.bottomPanel.Controls.Add(this.retry);
        this.bottomPanel.Controls.Add(this.ignore);
        this.bottomPanel.Controls.Add(this.yes);
        this.bottomPanel.Controls.Add(this.closeButton);
        this.bottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.bottomPanel.Location = new System.Drawing.Point(0, 96);
        this.bottomPanel.Name = "bottomPanel";
        this.bottomPanel.Size = new System.Drawing.Size(402, 30);
        this.bottomPanel.TabIndex = 1;
        // 
        // abort
        // 
        this.abort.Choice = DialogChoice.Retry;
        this.abort.Location = new System.Drawing.Point(3, 3);
        this.abort.Name = "abort";
        this.abort.Size = new System.Drawing.Size(75, 25);
        this.abort.TabIndex = 0;
        this.abort.Text = "Retry";
        this.abort.UseVisualStyleBackColor = true;
        this.abort.Click += new System.EventHandler(this.choiceButton_Click);
        // 
        // retry
        // 
        this.retry.Choice = DialogChoice.Ignore;
        this.retry.Location = new System.Drawing.Point(80, 3);
        this.retry.Name = "retry";
        this.retry.Size = new System.Drawing.Size(75, 25);
        this.retry.TabIndex = 1;
        this.retry.Text = "Ignore";
        this.retry.UseVisualStyleBackColor = true;
        this.retry.Click += new System.EventHandler(this.choiceButton_Click);
        // 
        // ignore
        // 
        this.ignore.Choice = DialogChoice.Yes;
        this.ignore.Location = new System.Drawing.Point(164, 3);
        this.ignore.Name = "ignore";
        this.ignore.Size = new System.Drawing.Size(75, 25);
        this.ignore.TabIndex = 2;
        this.ignore.Text = "Yes";
        this.ignore.UseVisualStyleBackColor = true;
        this.ignore.Click += new System.EventHandler(this.choiceButton_Click);
        // 
        // yes
        // 
        this.yes.Choice = DialogChoice.No;
        this.yes.Location = new System.Drawing.Point(241, 3);
        this.yes.Name = "yes";
        this.yes.Size = new System.Drawing.Size(75, 25);
        this.yes.TabIndex = 3;
        this.yes.Text = "No";
        this.yes.UseVisualStyleBackColor = true;
        this.yes.Click += new System.EventHandler(this.choiceButton_Click);
        // 
        // questionLabel
        // 
        this.questionLabel.Location = new System.Drawing.Point(13, 13);
        this.questionLabel.Name = "questionLabel";
        this.questionLabel.Size = new System.Drawing.Size(377, 71);
        this.questionLabel.TabIndex = 2;
        // 
        // ChoiceDialog
        // 
        this.AcceptButton = this.abort;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.closeButton;
        this.ClientSize = new System.Drawing.Size(402, 126);
        this.ControlBox = false;
        this.Controls.Add(this.questionLabel);
        this.Controls.Add(this.bottomPanel);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.Name = "t";
        this.ShowInTaskbar = false;
        this.Text = "CalvaRa Software";
        this.bottomPanel.ResumeLayout(false);
        this.ResumeLayout(false);

    }
    #endregion

    private ChoiceButton closeButton;
    private System.Windows.Forms.Panel bottomPanel;
    private ChoiceButton abort;
    private ChoiceButton retry;
    private ChoiceButton ignore;
    private ChoiceButton yes;
    public DialogChoice Result;
    private System.Windows.Forms.Label questionLabel;
}
