using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

public partial class TextViewerForm
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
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
        this.burnoutRTB = new System.Windows.Forms.RichTextBox();
        this.okButton = new System.Windows.Forms.Button();
        this.SuspendLayout();
        // 
        // burnoutRTB
        // 
        this.burnoutRTB.Location = new System.Drawing.Point(13, 13);
        this.burnoutRTB.Name = "burnoutRTB";
        this.burnoutRTB.ReadOnly = true;
        this.burnoutRTB.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
        this.burnoutRTB.Size = new System.Drawing.Size(326, 136);
        this.burnoutRTB.TabIndex = 0;
        this.burnoutRTB.Text = "";
        // 
        // okButton
        // 
        this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.okButton.Location = new System.Drawing.Point(138, 155);
        this.okButton.Name = "okButton";
        this.okButton.Size = new System.Drawing.Size(75, 23);
        this.okButton.TabIndex = 1;
        this.okButton.Text = "OK";
        this.okButton.UseVisualStyleBackColor = true;
        // 
        // TextViewerForm
        // 
        this.AcceptButton = this.okButton;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.okButton;
        this.ClientSize = new System.Drawing.Size(351, 187);
        this.Controls.Add(this.okButton);
        this.Controls.Add(this.burnoutRTB);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.Name = "TextViewerForm";
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        this.Text = "Burnout Diagnostics";
        this.ResumeLayout(false);

    }

    #endregion

    private RichTextBox burnoutRTB;
    private Button okButton;
}
