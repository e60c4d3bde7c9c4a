internal sealed partial class AboutDialog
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
        this.lblProductVersion = new System.Windows.Forms.Label();
        this.whiteGradientPanel2 = new System.Windows.Forms.Panel();
        this.gradientPanel1 = new System.Windows.Forms.Panel();
        this.btnCheckExe = new System.Windows.Forms.Button();
        this.gbMiWi = new System.Windows.Forms.Panel();
        this.lblRevision = new System.Windows.Forms.Label();
        this.lblNumberNetworkBeacons = new System.Windows.Forms.Label();
        this.lblMiWiMacAddress = new System.Windows.Forms.Label();
        this.lblProcessingNetworkBeacons = new System.Windows.Forms.Label();
        this.lblDriverVersion = new System.Windows.Forms.Label();
        this.lblDLLVersion = new System.Windows.Forms.Label();
        this.logoPictureBox = new System.Windows.Forms.PictureBox();
        this.whiteGradientPanel2.SuspendLayout();
        this.gradientPanel1.SuspendLayout();
        this.gbMiWi.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).BeginInit();
        this.SuspendLayout();
        // 
        // lblProductVersion
        // 
        this.lblProductVersion.AutoSize = true;
        this.lblProductVersion.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
        this.lblProductVersion.Location = new System.Drawing.Point(12, 101);
        this.lblProductVersion.Name = "lblProductVersion";
        this.lblProductVersion.Size = new System.Drawing.Size(0, 15);
        this.lblProductVersion.TabIndex = 12;
        // 
        // whiteGradientPanel2
        // 
        this.whiteGradientPanel2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(175)))), ((int)(((byte)(173)))), ((int)(((byte)(174)))));
        this.whiteGradientPanel2.Controls.Add(this.gradientPanel1);
        this.whiteGradientPanel2.Location = new System.Drawing.Point(153, -3);
        this.whiteGradientPanel2.Name = "whiteGradientPanel2";
        this.whiteGradientPanel2.Size = new System.Drawing.Size(255, 276);
        this.whiteGradientPanel2.TabIndex = 11;
        // 
        // gradientPanel1
        // 
        this.gradientPanel1.BackColor = System.Drawing.SystemColors.Control;
        this.gradientPanel1.Controls.Add(this.btnCheckExe);
        this.gradientPanel1.Controls.Add(this.gbMiWi);
        this.gradientPanel1.Controls.Add(this.lblDriverVersion);
        this.gradientPanel1.Controls.Add(this.lblDLLVersion);
        this.gradientPanel1.Location = new System.Drawing.Point(1, 1);
        this.gradientPanel1.Name = "gradientPanel1";
        this.gradientPanel1.Size = new System.Drawing.Size(411, 272);
        this.gradientPanel1.TabIndex = 0;
        // 
        // btnCheckExe
        // 
        this.btnCheckExe.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.btnCheckExe.Location = new System.Drawing.Point(20, 128);
        this.btnCheckExe.Name = "btnCheckExe";
        this.btnCheckExe.Size = new System.Drawing.Size(188, 24);
        this.btnCheckExe.TabIndex = 8;
        this.btnCheckExe.Text = "Check Files";
        this.btnCheckExe.UseVisualStyleBackColor = true;
        this.btnCheckExe.Click += new System.EventHandler(this.btnCheckExe_Click);
        // 
        // gbMiWi
        // 
        this.gbMiWi.Controls.Add(this.lblRevision);
        this.gbMiWi.Controls.Add(this.lblNumberNetworkBeacons);
        this.gbMiWi.Controls.Add(this.lblMiWiMacAddress);
        this.gbMiWi.Controls.Add(this.lblProcessingNetworkBeacons);
        this.gbMiWi.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.gbMiWi.Location = new System.Drawing.Point(15, 49);
        this.gbMiWi.Name = "gbMiWi";
        this.gbMiWi.Size = new System.Drawing.Size(216, 73);
        this.gbMiWi.TabIndex = 5;
        // 
        // lblRevision
        // 
        this.lblRevision.AutoSize = true;
        this.lblRevision.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.lblRevision.Location = new System.Drawing.Point(6, 12);
        this.lblRevision.Name = "lblRevision";
        this.lblRevision.Size = new System.Drawing.Size(111, 15);
        this.lblRevision.TabIndex = 6;
        this.lblRevision.Text = "Stack Revision: N/A";
        // 
        // lblNumberNetworkBeacons
        // 
        this.lblNumberNetworkBeacons.AutoSize = true;
        this.lblNumberNetworkBeacons.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.lblNumberNetworkBeacons.Location = new System.Drawing.Point(6, 27);
        this.lblNumberNetworkBeacons.Name = "lblNumberNetworkBeacons";
        this.lblNumberNetworkBeacons.Size = new System.Drawing.Size(106, 15);
        this.lblNumberNetworkBeacons.TabIndex = 7;
        this.lblNumberNetworkBeacons.Text = "# Beacons: N/A";
        // 
        // lblMiWiMacAddress
        // 
        this.lblMiWiMacAddress.AutoSize = true;
        this.lblMiWiMacAddress.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.lblMiWiMacAddress.Location = new System.Drawing.Point(6, 27);
        this.lblMiWiMacAddress.Name = "lblMiWiMacAddress";
        this.lblMiWiMacAddress.Size = new System.Drawing.Size(76, 15);
        this.lblMiWiMacAddress.TabIndex = 5;
        this.lblMiWiMacAddress.Text = "Mac Address";
        // 
        // lblProcessingNetworkBeacons
        // 
        this.lblProcessingNetworkBeacons.AutoSize = true;
        this.lblProcessingNetworkBeacons.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.lblProcessingNetworkBeacons.Location = new System.Drawing.Point(6, 42);
        this.lblProcessingNetworkBeacons.Name = "lblProcessingNetworkBeacons";
        this.lblProcessingNetworkBeacons.Size = new System.Drawing.Size(79, 15);
        this.lblProcessingNetworkBeacons.TabIndex = 4;
        this.lblProcessingNetworkBeacons.Text = "Looking For/";
        // 
        // lblDriverVersion
        // 
        this.lblDriverVersion.AutoSize = true;
        this.lblDriverVersion.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.lblDriverVersion.Location = new System.Drawing.Point(21, 34);
        this.lblDriverVersion.Name = "lblDriverVersion";
        this.lblDriverVersion.Size = new System.Drawing.Size(76, 15);
        this.lblDriverVersion.TabIndex = 2;
        this.lblDriverVersion.Text = "Driver Version";
        // 
        // lblDLLVersion
        // 
        this.lblDLLVersion.AutoSize = true;
        this.lblDLLVersion.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.lblDLLVersion.Location = new System.Drawing.Point(21, 16);
        this.lblDLLVersion.Name = "lblDLLVersion";
        this.lblDLLVersion.Size = new System.Drawing.Size(73, 15);
        this.lblDLLVersion.TabIndex = 1;
        this.lblDLLVersion.Text = "DLL Version";
        // 
        // logoPictureBox
        // 
        this.logoPictureBox.Image = ImageResources.GetBitmap20();
        this.logoPictureBox.Location = new System.Drawing.Point(12, 12);
        this.logoPictureBox.Name = "logoPictureBox";
        this.logoPictureBox.Size = new System.Drawing.Size(132, 75);
        this.logoPictureBox.TabIndex = 10;
        this.logoPictureBox.TabStop = false;
        // 
        // AboutDialog
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(402, 160);
        this.Controls.Add(this.lblProductVersion);
        this.Controls.Add(this.whiteGradientPanel2);
        this.Controls.Add(this.logoPictureBox);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "AboutDialog";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        this.Text = "Diagnostics";
        this.whiteGradientPanel2.ResumeLayout(false);
        this.gradientPanel1.ResumeLayout(false);
        this.gradientPanel1.PerformLayout();
        this.gbMiWi.ResumeLayout(false);
        this.gbMiWi.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.Label lblProductVersion;
    private System.Windows.Forms.Panel whiteGradientPanel2;
    private System.Windows.Forms.Panel gradientPanel1;
    private System.Windows.Forms.Button btnCheckExe;
    private System.Windows.Forms.Panel gbMiWi;
    private System.Windows.Forms.Label lblRevision;
    private System.Windows.Forms.Label lblNumberNetworkBeacons;
    private System.Windows.Forms.Label lblMiWiMacAddress;
    private System.Windows.Forms.Label lblProcessingNetworkBeacons;
    private System.Windows.Forms.Label lblDriverVersion;
    private System.Windows.Forms.Label lblDLLVersion;
    private System.Windows.Forms.PictureBox logoPictureBox;
}
