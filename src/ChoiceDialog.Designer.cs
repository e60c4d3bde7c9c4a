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
        this.retryButton = new ChoiceButton();
        this.ignoreButton = new ChoiceButton();
        this.yesButton = new ChoiceButton();
        this.noButton = new ChoiceButton();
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
        this.bottomPanel.Controls.Add(this.retryButton);
        this.bottomPanel.Controls.Add(this.ignoreButton);
        this.bottomPanel.Controls.Add(this.yesButton);
        this.bottomPanel.Controls.Add(this.noButton);
        this.bottomPanel.Controls.Add(this.closeButton);
        this.bottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.bottomPanel.Location = new System.Drawing.Point(0, 96);
        this.bottomPanel.Name = "bottomPanel";
        this.bottomPanel.Size = new System.Drawing.Size(402, 30);
        this.bottomPanel.TabIndex = 1;
        // 
        // retryButton
        // 
        this.retryButton.Choice = DialogChoice.Retry;
        this.retryButton.Location = new System.Drawing.Point(3, 3);
        this.retryButton.Name = "retryButton";
        this.retryButton.Size = new System.Drawing.Size(75, 25);
        this.retryButton.TabIndex = 0;
        this.retryButton.Text = "Retry";
        this.retryButton.UseVisualStyleBackColor = true;
        this.retryButton.Click += new System.EventHandler(this.choiceButton_Click);
        // 
        // ignoreButton
        // 
        this.ignoreButton.Choice = DialogChoice.Ignore;
        this.ignoreButton.Location = new System.Drawing.Point(80, 3);
        this.ignoreButton.Name = "ignoreButton";
        this.ignoreButton.Size = new System.Drawing.Size(75, 25);
        this.ignoreButton.TabIndex = 1;
        this.ignoreButton.Text = "Ignore";
        this.ignoreButton.UseVisualStyleBackColor = true;
        this.ignoreButton.Click += new System.EventHandler(this.choiceButton_Click);
        // 
        // yesButton
        // 
        this.yesButton.Choice = DialogChoice.Yes;
        this.yesButton.Location = new System.Drawing.Point(164, 3);
        this.yesButton.Name = "yesButton";
        this.yesButton.Size = new System.Drawing.Size(75, 25);
        this.yesButton.TabIndex = 2;
        this.yesButton.Text = "Yes";
        this.yesButton.UseVisualStyleBackColor = true;
        this.yesButton.Click += new System.EventHandler(this.choiceButton_Click);
        // 
        // noButton
        // 
        this.noButton.Choice = DialogChoice.No;
        this.noButton.Location = new System.Drawing.Point(241, 3);
        this.noButton.Name = "noButton";
        this.noButton.Size = new System.Drawing.Size(75, 25);
        this.noButton.TabIndex = 3;
        this.noButton.Text = "No";
        this.noButton.UseVisualStyleBackColor = true;
        this.noButton.Click += new System.EventHandler(this.choiceButton_Click);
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
        this.AcceptButton = this.retryButton;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.closeButton;
        this.ClientSize = new System.Drawing.Size(402, 126);
        this.ControlBox = false;
        this.Controls.Add(this.questionLabel);
        this.Controls.Add(this.bottomPanel);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.Name = "ChoiceDialog";
        this.ShowInTaskbar = false;
        this.Text = "CalvaRa Software";
        this.bottomPanel.ResumeLayout(false);
        this.ResumeLayout(false);

    }
    #endregion

    private ChoiceButton closeButton;
    private System.Windows.Forms.Panel bottomPanel;
    private ChoiceButton retryButton;
    private ChoiceButton ignoreButton;
    private ChoiceButton yesButton;
    private ChoiceButton noButton;
    public DialogChoice Result;
    private System.Windows.Forms.Label questionLabel;
}
