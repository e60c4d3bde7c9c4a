using System.Drawing;
using System.Windows.Forms;

public partial class DeviceLogForm
{
    /// <summary>
    /// Cleans up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        bool disposeManaged = disposing;
        if (disposeManaged && (components != null))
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
        this.logTextBox = new System.Windows.Forms.RichTextBox();
        this.okButton = new System.Windows.Forms.Button();
        this.titleLabel = new System.Windows.Forms.Label();
        this.SuspendLayout();
        // 
        // richTextBox1
        // 
        this.logTextBox.Location = new System.Drawing.Point(13, 35);
        this.logTextBox.Name = "richTextBox1";
        this.logTextBox.ReadOnly = true;
        this.logTextBox.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
        this.logTextBox.Size = new System.Drawing.Size(532, 208);
        this.logTextBox.TabIndex = 0;
        this.logTextBox.Text = "";
        // 
        // button1
        // 
        this.okButton.Location = new System.Drawing.Point(239, 251);
        this.okButton.Name = "button1";
        this.okButton.Size = new System.Drawing.Size(76, 23);
        this.okButton.TabIndex = 1;
        this.okButton.Text = "OK";
        this.okButton.UseVisualStyleBackColor = true;
        this.okButton.Click += new System.EventHandler(this.okButton_Click);
        // 
        // label1
        // 
        this.titleLabel.AutoSize = true;
        this.titleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
        this.titleLabel.Location = new System.Drawing.Point(231, 9);
        this.titleLabel.Name = "label1";
        this.titleLabel.Size = new System.Drawing.Size(93, 17);
        this.titleLabel.TabIndex = 3;
        this.titleLabel.Text = "Download Log";
        // 
        // DownloadCompleteForm1
        // 
        this.AcceptButton = this.okButton;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(554, 284);
        this.ControlBox = false;
        this.Controls.Add(this.titleLabel);
        this.Controls.Add(this.okButton);
        this.Controls.Add(this.logTextBox);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.Name = "DownloadCompleteForm1";
        this.ShowIcon = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        this.Text = "CalvaRa";
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    #endregion
    private System.Windows.Forms.RichTextBox logTextBox;
    private System.Windows.Forms.Button okButton;
    private System.Windows.Forms.Label titleLabel;
}
