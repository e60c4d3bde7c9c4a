/*
 * Shows a modal message with an Ok button and one check box, and reports whether the box was left
 * checked.
 */
using System.Windows.Forms;

public sealed partial class ConfirmDialog : Form
{
    private ConfirmDialog(string message, string version)
    {
        InitializeComponent();
        // Replaces the designer text with the message and version, on separate lines.
        lblMessage.Text = message + System.Environment.NewLine + version;
    }

    protected bool IsChecked() => chkUpdate.Checked;

    /// <summary>
    /// Blocks until the dialog closes. The check box state is read before Dispose, and the
    /// DialogResult is not consulted.
    /// </summary>
    public static bool ShowConfirm(Form frm, string message, string version)
    {
        ConfirmDialog form = new ConfirmDialog(message, version) { Owner = frm };
        form.ShowDialog();
        bool isChecked = form.IsChecked();
        form.Dispose();
        return isChecked;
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
        this.btnOk = new System.Windows.Forms.Button();
        this.lblMessage = new System.Windows.Forms.Label();
        this.chkUpdate = new System.Windows.Forms.CheckBox();
        this.SuspendLayout();

        this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
        this.btnOk.Location = new System.Drawing.Point(138, 105);
        this.btnOk.Name = "Ok";
        this.btnOk.Size = new System.Drawing.Size(75, 23);
        this.btnOk.TabIndex = 1;
        this.btnOk.Text = "Ok";
        this.btnOk.UseVisualStyleBackColor = true;

        this.lblMessage.Location = new System.Drawing.Point(13, 17);
        this.lblMessage.Name = "lblMessage";
        this.lblMessage.Size = new System.Drawing.Size(326, 54);
        this.lblMessage.TabIndex = 1;
        this.lblMessage.Text = ResourceStrings.LookupString(843927338);

        this.chkUpdate.AutoSize = true;
        this.chkUpdate.Location = new System.Drawing.Point(16, 83);
        this.chkUpdate.Name = "chkUpdate";
        this.chkUpdate.Size = new System.Drawing.Size(172, 17);
        this.chkUpdate.TabIndex = 0;
        this.chkUpdate.Text = "Automatically update my files.";
        this.chkUpdate.UseVisualStyleBackColor = true;

        this.AcceptButton = this.btnOk;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(351, 134);
        this.ControlBox = false;
        this.Controls.Add(this.chkUpdate);
        this.Controls.Add(this.lblMessage);
        this.Controls.Add(this.btnOk);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.Name = "AboutForm";
        this.ShowInTaskbar = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = "AboutForm";
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    #region Variables

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Button btnOk;
    private System.Windows.Forms.Label lblMessage;
    private System.Windows.Forms.CheckBox chkUpdate;

    #endregion Variables
}
