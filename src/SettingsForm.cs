/*
 * Shows a fixed dialog for editing the application options held in Settings.Default and writes
 * them back. The constructor builds the controls, fills the battery list and copies the stored
 * values into the controls. It then resets the Apply button, because loading fires the change
 * handlers that enable it. Most change events share tbUpdateRate_Scroll only to mark the options
 * as changed. OK calls the Apply routine when changes are pending and passes its own sender, so
 * the routine can tell the two paths apart. The allowClose flag lets FormClosing keep the window
 * open when the user refuses to continue without a valid auto-save directory.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CalvaRa.Properties;
using System.Reflection;
using System.ComponentModel;
using VelleNix;

public sealed class SettingsForm : Form
{
    /// <summary>
    /// Owns the error provider, which is created with this container, and is disposed in Dispose.
    /// </summary>
    private System.ComponentModel.IContainer components;
    private Button btnCallBrowser;
    private TextBox txtSoftwareLocation;
    private Label lblSoftwareLocation;
    private Button btnOk;
    private Button btnCancel;
    private Button btnApply;
    private CheckBox cbTimeout;
    private TrackBar tbTimeout;
    private Label lblTimeoutValue;
    private Panel panelTimeout;
    private Panel panelButtons;
    private GroupBox gbWarnings;
    private Panel panelWarnings;
    /// <summary>
    /// Holds the whole numbers 50 down to 1, added by the constructor, so the low-battery threshold
    /// is picked from a fixed list.
    /// </summary>
    private DomainUpDown cmbBattery;
    private CheckBox cbBattery;
    private CheckBox cbBoundaries;
    private CheckBox cbUpload;
    private Label lblPercent;
    private Panel panelUpdateRate;
    private Label lblUpdateMax;
    private Label lblUpdateMaxInfo;
    private TrackBar tbUpdateRate;
    private Label lblUpdateRate;
    private GroupBox gbGeneral;
    private Label lblUpdatePercent;
    private Label lblUpdateMin;
    private Label lblUpdateMinInfo;
    private GroupBox gbAutosave;
    private Label lblAutosaveDir;
    private TextBox txtAutosaveDir;
    private Button btnAutosaveBrowse;
    private CheckBox cbSaveDataset;
    private Panel panelAutosave;
    private Label lblWarnings;
    private ErrorProvider errorProvider;
    private Button btnConfigAS;
    private TextBox txtAutosaveFormatDir;
    private Label lblAutosaveFormat;
    private TextBox txtAutosaveFormatFile;
    private Label lblFormatFile;
    private Label lblFormatDir;
    private CheckBox cbClear;
    private CheckBox cbConfirmStop;
    /// <summary>
    /// Read by SettingsForm_FormClosing. It is only set to false when OK finds an invalid auto-save
    /// directory and the user answers No to continuing without auto-save.
    /// </summary>
    private bool allowClose = true;

    /// <summary>
    /// Initializes the window
    /// </summary>
    public SettingsForm(bool isAdmin)
    {
        this.InitializeComponent();

        // Adds boxed ints, so the int stored in the settings can be matched against the entries
        // when LoadSettings selects one.
        for (int update = 50; update > 0; update--)
        {
            this.cmbBattery.Items.Add(update);
        }
        // Index 0 is 50, the default shown until LoadSettings selects a stored value.
        this.cmbBattery.SelectedIndex = 0;

        LoadSettings();

        //Disable if required
        this.btnAutosaveBrowse.Enabled = this.btnConfigAS.Enabled = this.cbSaveDataset.Enabled = isAdmin;
        this.txtAutosaveDir.ReadOnly = !isAdmin;
        this.lblSoftwareLocation.Select();
        // Must come after LoadSettings: setting Checked and Text there raises handlers that enable
        // Apply, and the timeout label refresh enables it too. Without this line, a freshly opened
        // dialog would look as if it had unsaved changes.
        this.btnApply.Enabled = false;
    }

    /// <summary>
    /// Disposes the form
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (components != null)
            {
                components.Dispose();
            }
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Creates and lays out the controls of the form
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        this.btnCallBrowser = new Button();
        this.txtSoftwareLocation = new TextBox();
        this.lblSoftwareLocation = new Label();
        this.btnOk = new Button();
        this.btnCancel = new Button();
        this.btnApply = new Button();
        this.cbTimeout = new CheckBox();
        this.tbTimeout = new TrackBar();
        this.lblTimeoutValue = new Label();
        this.panelTimeout = new Panel();
        this.panelButtons = new Panel();
        this.lblUpdatePercent = new Label();
        this.gbWarnings = new GroupBox();
        this.lblWarnings = new Label();
        this.panelWarnings = new Panel();
        this.cmbBattery = new DomainUpDown();
        this.cbBattery = new CheckBox();
        this.cbBoundaries = new CheckBox();
        this.cbUpload = new CheckBox();
        this.lblPercent = new Label();
        this.panelUpdateRate = new Panel();
        this.lblUpdateMin = new Label();
        this.lblUpdateMinInfo = new Label();
        this.lblUpdateMax = new Label();
        this.lblUpdateMaxInfo = new Label();
        this.tbUpdateRate = new TrackBar();
        this.lblUpdateRate = new Label();
        this.gbGeneral = new GroupBox();
        this.cbConfirmStop = new CheckBox();
        this.gbAutosave = new GroupBox();
        this.panelAutosave = new Panel();
        this.cbSaveDataset = new CheckBox();
        this.cbClear = new CheckBox();
        this.lblFormatFile = new Label();
        this.lblFormatDir = new Label();
        this.txtAutosaveFormatFile = new TextBox();
        this.lblAutosaveFormat = new Label();
        this.txtAutosaveDir = new TextBox();
        this.btnConfigAS = new Button();
        this.txtAutosaveFormatDir = new TextBox();
        this.btnAutosaveBrowse = new Button();
        this.lblAutosaveDir = new Label();
        this.errorProvider = new ErrorProvider(this.components);
        ((System.ComponentModel.ISupportInitialize)(this.tbTimeout)).BeginInit();
        this.panelTimeout.SuspendLayout();
        this.panelButtons.SuspendLayout();
        this.gbWarnings.SuspendLayout();
        this.panelWarnings.SuspendLayout();
        this.panelUpdateRate.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.tbUpdateRate)).BeginInit();
        this.gbGeneral.SuspendLayout();
        this.gbAutosave.SuspendLayout();
        this.panelAutosave.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
        this.SuspendLayout();
        // 
        // btnCallBrowser
        // 
        this.btnCallBrowser.Location = new Point(231, 32);
        this.btnCallBrowser.Name = ResourceStrings.LookupString(843917648);
        this.btnCallBrowser.Size = new Size(75, 21);
        this.btnCallBrowser.TabIndex = 1;
        this.btnCallBrowser.Text = ResourceStrings.LookupString(843917687);
        this.btnCallBrowser.UseVisualStyleBackColor = true;
        this.btnCallBrowser.Click += new EventHandler(this.btnCallBrowser_Click);
        // 
        // txtSoftwareLocation
        // 
        this.txtSoftwareLocation.Location = new Point(12, 33);
        this.txtSoftwareLocation.Name = ResourceStrings.LookupString(843917575);
        this.txtSoftwareLocation.Size = new Size(213, 20);
        this.txtSoftwareLocation.TabIndex = 0;
        this.txtSoftwareLocation.TextChanged += new EventHandler(this.tbUpdateRate_Scroll);
        // 
        // lblSoftwareLocation
        // 
        this.lblSoftwareLocation.AutoSize = true;
        this.lblSoftwareLocation.Location = new Point(10, 16);
        this.lblSoftwareLocation.Name = ResourceStrings.LookupString(843917584);
        this.lblSoftwareLocation.Size = new Size(133, 13);
        this.lblSoftwareLocation.TabIndex = 3;
        this.lblSoftwareLocation.Text = ResourceStrings.LookupString(843917605);
        // 
        // btnOk
        // 
        this.btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        this.btnOk.Location = new Point(440, 3);
        this.btnOk.Name = ResourceStrings.LookupString(843914979);
        this.btnOk.Size = new Size(75, 25);
        this.btnOk.TabIndex = 12;
        this.btnOk.Text = ResourceStrings.LookupString(843914999);
        this.btnOk.UseVisualStyleBackColor = true;
        this.btnOk.Click += new EventHandler(this.btnOk_Click);
        // 
        // btnCancel
        // 
        this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        this.btnCancel.Location = new Point(515, 3);
        this.btnCancel.Name = ResourceStrings.LookupString(843915004);
        this.btnCancel.Size = new Size(75, 25);
        this.btnCancel.TabIndex = 13;
        this.btnCancel.Text = ResourceStrings.LookupString(843914892);
        this.btnCancel.UseVisualStyleBackColor = true;
        this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
        // 
        // btnApply
        // 
        this.btnApply.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        this.btnApply.Enabled = false;
        this.btnApply.Location = new Point(590, 3);
        this.btnApply.Name = ResourceStrings.LookupString(843917506);
        this.btnApply.Size = new Size(75, 25);
        this.btnApply.TabIndex = 14;
        this.btnApply.Text = ResourceStrings.LookupString(843917525);
        this.btnApply.UseVisualStyleBackColor = true;
        this.btnApply.Click += new EventHandler(this.btnApply_Click);
        // 
        // cbTimeout
        // 
        this.cbTimeout.AutoSize = true;
        this.cbTimeout.Location = new Point(14, 20);
        this.cbTimeout.Name = ResourceStrings.LookupString(843917529);
        this.cbTimeout.Size = new Size(181, 17);
        this.cbTimeout.TabIndex = 2;
        this.cbTimeout.Text = ResourceStrings.LookupString(843917545);
        this.cbTimeout.UseVisualStyleBackColor = true;
        this.cbTimeout.CheckedChanged += new EventHandler(this.cbTimeout_CheckedChanged);
        // 
        // tbTimeout
        // 
        this.tbTimeout.AutoSize = false;
        this.tbTimeout.Location = new Point(34, 3);
        this.tbTimeout.Maximum = 1440;
        this.tbTimeout.Minimum = 10;
        this.tbTimeout.Name = ResourceStrings.LookupString(843917471);
        this.tbTimeout.Size = new Size(183, 31);
        this.tbTimeout.TabIndex = 3;
        this.tbTimeout.TickFrequency = 143;
        this.tbTimeout.Value = 50;
        this.tbTimeout.Scroll += new EventHandler(this.tbTimeout_Scroll);
        // 
        // lblTimeoutValue
        // 
        this.lblTimeoutValue.AutoSize = true;
        this.lblTimeoutValue.Location = new Point(9, 35);
        this.lblTimeoutValue.Name = ResourceStrings.LookupString(843914715);
        this.lblTimeoutValue.Size = new Size(53, 13);
        this.lblTimeoutValue.TabIndex = 12;
        this.lblTimeoutValue.Text = ResourceStrings.LookupString(843917487);
        // 
        // panelTimeout
        // 
        this.panelTimeout.Controls.Add(this.lblTimeoutValue);
        this.panelTimeout.Controls.Add(this.tbTimeout);
        this.panelTimeout.Enabled = false;
        this.panelTimeout.Location = new Point(19, 44);
        this.panelTimeout.Name = ResourceStrings.LookupString(843917503);
        this.panelTimeout.Size = new Size(254, 63);
        this.panelTimeout.TabIndex = 13;
        // 
        // panelButtons
        // 
        this.panelButtons.Controls.Add(this.lblUpdatePercent);
        this.panelButtons.Controls.Add(this.btnOk);
        this.panelButtons.Controls.Add(this.btnApply);
        this.panelButtons.Controls.Add(this.btnCancel);
        this.panelButtons.Dock = DockStyle.Bottom;
        this.panelButtons.Location = new Point(0, 341);
        this.panelButtons.Name = ResourceStrings.LookupString(843913052);
        this.panelButtons.Size = new Size(667, 30);
        this.panelButtons.TabIndex = 14;
        // 
        // lblUpdatePercent
        // 
        this.lblUpdatePercent.AutoSize = true;
        this.lblUpdatePercent.Location = new Point(10, 8);
        this.lblUpdatePercent.Name = ResourceStrings.LookupString(843917388);
        this.lblUpdatePercent.Size = new Size(35, 13);
        this.lblUpdatePercent.TabIndex = 19;
        this.lblUpdatePercent.Text = ResourceStrings.LookupString(843917388);
        this.lblUpdatePercent.Visible = false;
        // 
        // gbWarnings
        // 
        this.gbWarnings.Controls.Add(this.lblWarnings);
        this.gbWarnings.Controls.Add(this.panelWarnings);
        this.gbWarnings.Location = new Point(324, 17);
        this.gbWarnings.Name = ResourceStrings.LookupString(843917393);
        this.gbWarnings.Size = new Size(331, 110);
        this.gbWarnings.TabIndex = 3;
        this.gbWarnings.TabStop = false;
        this.gbWarnings.Text = ResourceStrings.LookupString(843917422);
        // 
        // lblWarnings
        // 
        this.lblWarnings.AutoSize = true;
        this.lblWarnings.Location = new Point(14, 20);
        this.lblWarnings.Name = ResourceStrings.LookupString(843917425);
        this.lblWarnings.Size = new Size(166, 13);
        this.lblWarnings.TabIndex = 13;
        this.lblWarnings.Text = ResourceStrings.LookupString(843917314);
        // 
        // panelWarnings
        // 
        this.panelWarnings.Controls.Add(this.cmbBattery);
        this.panelWarnings.Controls.Add(this.cbBattery);
        this.panelWarnings.Controls.Add(this.cbBoundaries);
        this.panelWarnings.Controls.Add(this.cbUpload);
        this.panelWarnings.Controls.Add(this.lblPercent);
        this.panelWarnings.Location = new Point(30, 39);
        this.panelWarnings.Name = ResourceStrings.LookupString(843917357);
        this.panelWarnings.Size = new Size(200, 61);
        this.panelWarnings.TabIndex = 3;
        // 
        // cmbBattery
        // 
        this.cmbBattery.Enabled = false;
        this.cmbBattery.Location = new Point(113, 39);
        this.cmbBattery.Name = ResourceStrings.LookupString(843917368);
        this.cmbBattery.Size = new Size(42, 20);
        this.cmbBattery.TabIndex = 4;
        this.cmbBattery.TextChanged += new EventHandler(this.tbUpdateRate_Scroll);
        // 
        // cbBattery
        // 
        this.cbBattery.AutoSize = true;
        this.cbBattery.Location = new Point(4, 41);
        this.cbBattery.Name = ResourceStrings.LookupString(843929555);
        this.cbBattery.Size = new Size(108, 17);
        this.cbBattery.TabIndex = 7;
        this.cbBattery.Text = ResourceStrings.LookupString(843929582);
        this.cbBattery.UseVisualStyleBackColor = true;
        this.cbBattery.CheckedChanged += new EventHandler(this.cbBattery_CheckedChanged);
        // 
        // cbBoundaries
        // 
        this.cbBoundaries.AutoSize = true;
        this.cbBoundaries.Location = new Point(4, 3);
        this.cbBoundaries.Name = ResourceStrings.LookupString(843929478);
        this.cbBoundaries.Size = new Size(111, 17);
        this.cbBoundaries.TabIndex = 5;
        this.cbBoundaries.Text = ResourceStrings.LookupString(843929493);
        this.cbBoundaries.UseVisualStyleBackColor = true;
        this.cbBoundaries.CheckedChanged += new EventHandler(this.tbUpdateRate_Scroll);
        // 
        // cbUpload
        // 
        this.cbUpload.AutoSize = true;
        this.cbUpload.Location = new Point(4, 22);
        this.cbUpload.Name = ResourceStrings.LookupString(843929517);
        this.cbUpload.Size = new Size(82, 17);
        this.cbUpload.TabIndex = 6;
        this.cbUpload.Text = ResourceStrings.LookupString(843929533);
        this.cbUpload.UseVisualStyleBackColor = true;
        this.cbUpload.CheckedChanged += new EventHandler(this.tbUpdateRate_Scroll);
        // 
        // lblPercent
        // 
        this.lblPercent.AutoSize = true;
        this.lblPercent.Location = new Point(153, 43);
        this.lblPercent.Name = ResourceStrings.LookupString(843914622);
        this.lblPercent.Size = new Size(15, 13);
        this.lblPercent.TabIndex = 5;
        this.lblPercent.Text = ResourceStrings.LookupString(843929416);
        // 
        // panelUpdateRate
        // 
        this.panelUpdateRate.Controls.Add(this.lblUpdateMin);
        this.panelUpdateRate.Controls.Add(this.lblUpdateMinInfo);
        this.panelUpdateRate.Controls.Add(this.lblUpdateMax);
        this.panelUpdateRate.Controls.Add(this.lblUpdateMaxInfo);
        this.panelUpdateRate.Controls.Add(this.tbUpdateRate);
        this.panelUpdateRate.Location = new Point(19, 141);
        this.panelUpdateRate.Name = ResourceStrings.LookupString(843929424);
        this.panelUpdateRate.Size = new Size(254, 69);
        this.panelUpdateRate.TabIndex = 16;
        // 
        // lblUpdateMin
        // 
        this.lblUpdateMin.AutoSize = true;
        this.lblUpdateMin.Location = new Point(32, 36);
        this.lblUpdateMin.Name = ResourceStrings.LookupString(843929452);
        this.lblUpdateMin.Size = new Size(36, 13);
        this.lblUpdateMin.TabIndex = 12;
        this.lblUpdateMin.Text = ResourceStrings.LookupString(843929471);
        // 
        // lblUpdateMinInfo
        // 
        this.lblUpdateMinInfo.AutoSize = true;
        this.lblUpdateMinInfo.Location = new Point(6, 51);
        this.lblUpdateMinInfo.Name = ResourceStrings.LookupString(843929344);
        this.lblUpdateMinInfo.Size = new Size(85, 13);
        this.lblUpdateMinInfo.TabIndex = 13;
        this.lblUpdateMinInfo.Text = ResourceStrings.LookupString(843929363);
        // 
        // lblUpdateMax
        // 
        this.lblUpdateMax.AutoSize = true;
        this.lblUpdateMax.Location = new Point(189, 35);
        this.lblUpdateMax.Name = ResourceStrings.LookupString(843929387);
        this.lblUpdateMax.Size = new Size(39, 13);
        this.lblUpdateMax.TabIndex = 8;
        this.lblUpdateMax.Text = ResourceStrings.LookupString(843929405);
        // 
        // lblUpdateMaxInfo
        // 
        this.lblUpdateMaxInfo.AutoSize = true;
        this.lblUpdateMaxInfo.Location = new Point(167, 51);
        this.lblUpdateMaxInfo.Name = ResourceStrings.LookupString(843929294);
        this.lblUpdateMaxInfo.Size = new Size(87, 13);
        this.lblUpdateMaxInfo.TabIndex = 9;
        this.lblUpdateMaxInfo.Text = ResourceStrings.LookupString(843929296);
        // 
        // tbUpdateRate
        // 
        this.tbUpdateRate.AutoSize = false;
        this.tbUpdateRate.Location = new Point(35, 3);
        this.tbUpdateRate.Maximum = 100;
        this.tbUpdateRate.Name = ResourceStrings.LookupString(843929320);
        this.tbUpdateRate.Size = new Size(183, 31);
        this.tbUpdateRate.TabIndex = 4;
        this.tbUpdateRate.TickFrequency = 5;
        this.tbUpdateRate.Value = 50;
        this.tbUpdateRate.Scroll += new EventHandler(this.tbUpdateRate_Scroll);
        // 
        // lblUpdateRate
        // 
        this.lblUpdateRate.AutoSize = true;
        this.lblUpdateRate.Location = new Point(19, 125);
        this.lblUpdateRate.Name = ResourceStrings.LookupString(843929219);
        this.lblUpdateRate.Size = new Size(68, 13);
        this.lblUpdateRate.TabIndex = 17;
        this.lblUpdateRate.Text = ResourceStrings.LookupString(843929247);
        // 
        // gbGeneral
        // 
        this.gbGeneral.Controls.Add(this.cbConfirmStop);
        this.gbGeneral.Controls.Add(this.panelTimeout);
        this.gbGeneral.Controls.Add(this.lblUpdateRate);
        this.gbGeneral.Controls.Add(this.cbTimeout);
        this.gbGeneral.Controls.Add(this.panelUpdateRate);
        this.gbGeneral.Location = new Point(13, 61);
        this.gbGeneral.Name = ResourceStrings.LookupString(843929261);
        this.gbGeneral.Size = new Size(293, 274);
        this.gbGeneral.TabIndex = 2;
        this.gbGeneral.TabStop = false;
        this.gbGeneral.Text = ResourceStrings.LookupString(843929159);
        // 
        // cbConfirmStop
        // 
        this.cbConfirmStop.AutoSize = true;
        this.cbConfirmStop.Location = new Point(14, 235);
        this.cbConfirmStop.Margin = new Padding(0);
        this.cbConfirmStop.Name = ResourceStrings.LookupString(843929160);
        this.cbConfirmStop.Size = new Size(144, 17);
        this.cbConfirmStop.TabIndex = 18;
        this.cbConfirmStop.Text = ResourceStrings.LookupString(843929188);
        this.cbConfirmStop.UseVisualStyleBackColor = true;
        this.cbConfirmStop.CheckedChanged += new EventHandler(this.tbUpdateRate_Scroll);
        // 
        // gbAutosave
        // 
        this.gbAutosave.Controls.Add(this.panelAutosave);
        this.gbAutosave.Location = new Point(324, 133);
        this.gbAutosave.Name = ResourceStrings.LookupString(843929095);
        this.gbAutosave.Size = new Size(331, 202);
        this.gbAutosave.TabIndex = 4;
        this.gbAutosave.TabStop = false;
        this.gbAutosave.Text = ResourceStrings.LookupString(843929108);
        // 
        // panelAutosave
        // 
        this.panelAutosave.Controls.Add(this.cbSaveDataset);
        this.panelAutosave.Controls.Add(this.cbClear);
        this.panelAutosave.Controls.Add(this.lblFormatFile);
        this.panelAutosave.Controls.Add(this.lblFormatDir);
        this.panelAutosave.Controls.Add(this.txtAutosaveFormatFile);
        this.panelAutosave.Controls.Add(this.lblAutosaveFormat);
        this.panelAutosave.Controls.Add(this.txtAutosaveDir);
        this.panelAutosave.Controls.Add(this.btnConfigAS);
        this.panelAutosave.Controls.Add(this.txtAutosaveFormatDir);
        this.panelAutosave.Controls.Add(this.btnAutosaveBrowse);
        this.panelAutosave.Controls.Add(this.lblAutosaveDir);
        this.panelAutosave.Location = new Point(8, 19);
        this.panelAutosave.Name = ResourceStrings.LookupString(843929113);
        this.panelAutosave.Size = new Size(317, 177);
        this.panelAutosave.TabIndex = 14;
        // 
        // cbSaveDataset
        // 
        this.cbSaveDataset.AutoSize = true;
        this.cbSaveDataset.Location = new Point(23, 125);
        this.cbSaveDataset.Margin = new Padding(0);
        this.cbSaveDataset.Name = ResourceStrings.LookupString(843929142);
        this.cbSaveDataset.Size = new Size(267, 17);
        this.cbSaveDataset.TabIndex = 8;
        this.cbSaveDataset.Text = ResourceStrings.LookupString(843929026);
        this.cbSaveDataset.UseVisualStyleBackColor = true;
        this.cbSaveDataset.Click += new EventHandler(this.cbSaveDataset_CheckedChanged);
        // 
        // cbClear
        // 
        this.cbClear.AutoSize = true;
        this.cbClear.Location = new Point(40, 144);
        this.cbClear.Margin = new Padding(0);
        this.cbClear.Name = ResourceStrings.LookupString(843929082);
        this.cbClear.Size = new Size(167, 17);
        this.cbClear.TabIndex = 15;
        this.cbClear.Text = ResourceStrings.LookupString(843928983);
        this.cbClear.UseVisualStyleBackColor = true;
        this.cbClear.CheckedChanged += new EventHandler(this.tbUpdateRate_Scroll);
        // 
        // lblFormatFile
        // 
        this.lblFormatFile.AutoSize = true;
        this.lblFormatFile.Location = new Point(46, 96);
        this.lblFormatFile.Name = ResourceStrings.LookupString(843929009);
        this.lblFormatFile.Size = new Size(23, 13);
        this.lblFormatFile.TabIndex = 21;
        this.lblFormatFile.Text = ResourceStrings.LookupString(843928909);
        // 
        // lblFormatDir
        // 
        this.lblFormatDir.AutoSize = true;
        this.lblFormatDir.Location = new Point(20, 74);
        this.lblFormatDir.Name = ResourceStrings.LookupString(843928912);
        this.lblFormatDir.Size = new Size(49, 13);
        this.lblFormatDir.TabIndex = 20;
        this.lblFormatDir.Text = ResourceStrings.LookupString(843928943);
        // 
        // txtAutosaveFormatFile
        // 
        this.txtAutosaveFormatFile.Location = new Point(75, 93);
        this.txtAutosaveFormatFile.Name = ResourceStrings.LookupString(843928959);
        this.txtAutosaveFormatFile.ReadOnly = true;
        this.txtAutosaveFormatFile.Size = new Size(141, 20);
        this.txtAutosaveFormatFile.TabIndex = 19;
        this.txtAutosaveFormatFile.TextChanged += new EventHandler(this.tbUpdateRate_Scroll);
        // 
        // lblAutosaveFormat
        // 
        this.lblAutosaveFormat.AutoSize = true;
        this.lblAutosaveFormat.Location = new Point(20, 52);
        this.lblAutosaveFormat.Name = ResourceStrings.LookupString(843928843);
        this.lblAutosaveFormat.Size = new Size(64, 13);
        this.lblAutosaveFormat.TabIndex = 18;
        this.lblAutosaveFormat.Text = ResourceStrings.LookupString(843928870);
        // 
        // txtAutosaveDir
        // 
        this.txtAutosaveDir.Location = new Point(22, 20);
        this.txtAutosaveDir.Name = ResourceStrings.LookupString(843928884);
        this.txtAutosaveDir.Size = new Size(194, 20);
        this.txtAutosaveDir.TabIndex = 9;
        this.txtAutosaveDir.TextChanged += new EventHandler(this.tbUpdateRate_Scroll);
        // 
        // btnConfigAS
        // 
        this.btnConfigAS.Location = new Point(218, 91);
        this.btnConfigAS.Name = ResourceStrings.LookupString(843928773);
        this.btnConfigAS.Size = new Size(91, 23);
        this.btnConfigAS.TabIndex = 17;
        this.btnConfigAS.Text = ResourceStrings.LookupString(843928795);
        this.btnConfigAS.UseVisualStyleBackColor = true;
        this.btnConfigAS.Click += new EventHandler(this.btnConfigAS_Click);
        // 
        // txtAutosaveFormatDir
        // 
        this.txtAutosaveFormatDir.Location = new Point(75, 71);
        this.txtAutosaveFormatDir.Name = ResourceStrings.LookupString(843928823);
        this.txtAutosaveFormatDir.ReadOnly = true;
        this.txtAutosaveFormatDir.Size = new Size(141, 20);
        this.txtAutosaveFormatDir.TabIndex = 16;
        this.txtAutosaveFormatDir.TextChanged += new EventHandler(this.tbUpdateRate_Scroll);
        // 
        // btnAutosaveBrowse
        // 
        this.btnAutosaveBrowse.Location = new Point(222, 19);
        this.btnAutosaveBrowse.Name = ResourceStrings.LookupString(843928707);
        this.btnAutosaveBrowse.Size = new Size(75, 21);
        this.btnAutosaveBrowse.TabIndex = 10;
        this.btnAutosaveBrowse.Text = ResourceStrings.LookupString(843917687);
        this.btnAutosaveBrowse.UseVisualStyleBackColor = true;
        this.btnAutosaveBrowse.Click += new EventHandler(this.btnAutosaveBrowse_Click);
        // 
        // lblAutosaveDir
        // 
        this.lblAutosaveDir.AutoSize = true;
        this.lblAutosaveDir.Location = new Point(20, 4);
        this.lblAutosaveDir.Name = ResourceStrings.LookupString(843928730);
        this.lblAutosaveDir.Size = new Size(76, 13);
        this.lblAutosaveDir.TabIndex = 9;
        this.lblAutosaveDir.Text = ResourceStrings.LookupString(843928747);
        // 
        // errorProvider
        // 
        this.errorProvider.BlinkStyle = ErrorBlinkStyle.AlwaysBlink;
        this.errorProvider.ContainerControl = this;
        this.errorProvider.RightToLeft = true;
        // 
        // SettingsForm
        // 
        this.AcceptButton = this.btnOk;
        this.AutoScaleDimensions = new SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.CancelButton = this.btnCancel;
        this.ClientSize = new Size(667, 371);
        this.Controls.Add(this.gbAutosave);
        this.Controls.Add(this.gbGeneral);
        this.Controls.Add(this.gbWarnings);
        this.Controls.Add(this.panelButtons);
        this.Controls.Add(this.btnCallBrowser);
        this.Controls.Add(this.txtSoftwareLocation);
        this.Controls.Add(this.lblSoftwareLocation);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = ResourceStrings.LookupString(843928647);
        this.ShowInTaskbar = false;
        this.StartPosition = FormStartPosition.CenterParent;
        this.Text = ResourceStrings.LookupString(843928660);
        this.FormClosing += new FormClosingEventHandler(this.SettingsForm_FormClosing);
        ((System.ComponentModel.ISupportInitialize)(this.tbTimeout)).EndInit();
        this.panelTimeout.ResumeLayout(false);
        this.panelTimeout.PerformLayout();
        this.panelButtons.ResumeLayout(false);
        this.panelButtons.PerformLayout();
        this.gbWarnings.ResumeLayout(false);
        this.gbWarnings.PerformLayout();
        this.panelWarnings.ResumeLayout(false);
        this.panelWarnings.PerformLayout();
        this.panelUpdateRate.ResumeLayout(false);
        this.panelUpdateRate.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.tbUpdateRate)).EndInit();
        this.gbGeneral.ResumeLayout(false);
        this.gbGeneral.PerformLayout();
        this.gbAutosave.ResumeLayout(false);
        this.panelAutosave.ResumeLayout(false);
        this.panelAutosave.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    /// <summary>
    /// Loads the options from the settings file
    /// </summary>
    private void LoadSettings()
    {
        //Load location
        if (Settings.Default.SoftwareLocation.Trim() != string.Empty)
        {
            // A blank stored path leaves the text box empty instead of filling it with whitespace.
            this.txtSoftwareLocation.Text = Settings.Default.SoftwareLocation;
        }

        //Autosave
        this.cbSaveDataset.Checked = Settings.Default.ASSaveDataset;
        // The clear option can only be changed while saving the dataset is on, here and in
        // cbSaveDataset_CheckedChanged.
        this.cbClear.Enabled = this.cbSaveDataset.Checked;
        this.txtAutosaveDir.Text = Settings.Default.AutosaveDir;
        this.txtAutosaveFormatDir.Text = Settings.Default.AutosaveFormatDir;
        this.txtAutosaveFormatFile.Text = Settings.Default.AutosaveFormatFile;
        this.cbClear.Checked = Settings.Default.ASClearDataset;

        //Timeout
        this.cbTimeout.Checked = Settings.Default.OfflineTimeoutMinutes >= 0;
        // A negative stored timeout means the timeout is off, and the slider keeps its designer
        // value of 50. This matches the -1 written by btnApply_Click.
        if (this.cbTimeout.Checked)
        {
            this.tbTimeout.Value = Settings.Default.OfflineTimeoutMinutes;
        }
        // Setting TrackBar.Value in code does not raise Scroll, so the label text is refreshed by
        // calling the handler directly.
        tbTimeout_Scroll(null, null);

        //Datalogger
        if (Settings.Default.UpdateRatePercentOptions >= 0)
        {
            this.tbUpdateRate.Value = Settings.Default.UpdateRatePercentOptions;
        }

        //General
        this.cbConfirmStop.Checked = Settings.Default.ConfirmStop;

        //Warnings
        this.cbBoundaries.Checked = Settings.Default.WarningOutOfRange;
        this.cbUpload.Checked = Settings.Default.WarningOffline;
        // A stored percentage of 0 means the battery warning is off, which matches the 0 written
        // by btnApply_Click.
        this.cbBattery.Checked = Settings.Default.WarningLowBatteryPercent > 0;
        this.lblPercent.Enabled = this.cbBattery.Checked;
        if (this.cbBattery.Checked)
        {
            this.cmbBattery.SelectedItem = Settings.Default.WarningLowBatteryPercent;
        }
    }

    /// <summary>
    /// Allow the user to select the software executable
    /// </summary>
    private void btnCallBrowser_Click(object sender, EventArgs e)
    {
        //Get initial directory
        string initialDirectory;
        string temp = this.txtSoftwareLocation.Text.Trim();
        // Starts the dialog in the folder of the current path only when that file exists;
        // otherwise it starts in Program Files.
        if ((temp != string.Empty) && System.IO.File.Exists(temp) && System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(temp)))
        {
            initialDirectory = System.IO.Path.GetDirectoryName(temp);
        }
        else
        {
            initialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
        }

        //Create dialog
        OpenFileDialog openFileDialog = new OpenFileDialog();
        openFileDialog.InitialDirectory = initialDirectory;
        openFileDialog.Multiselect = false;
        openFileDialog.AutoUpgradeEnabled = false;
        openFileDialog.Filter = "Executable Files (*.exe)|*.exe|All Files (*.*)|*.*";

        //Show and evaluate dialog
        openFileDialog.FileOk += ((s, args) =>
        {
            // Writing the text raises TextChanged, which enables Apply.
            this.txtSoftwareLocation.Text = openFileDialog.FileName;
        });
        openFileDialog.ShowDialog();
        // The dialog is disposed explicitly because it is created on every click.
        openFileDialog.Dispose();
    }

    /// <summary>
    /// Allow the user to select the save directory
    /// </summary>
    private void btnAutosaveBrowse_Click(object sender, EventArgs e)
    {
        string initialDirectory;
        string temp = this.txtAutosaveDir.Text.Trim();
        // Falls back to the folder holding the executing assembly when the typed directory is
        // blank or missing.
        if ((temp == string.Empty) || !System.IO.Directory.Exists(temp))
        {
            initialDirectory = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }
        else
        {
            initialDirectory = temp;
        }
        FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
        folderBrowserDialog.SelectedPath = initialDirectory;
        folderBrowserDialog.ShowNewFolderButton = true;
        if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
        {
            // Cancelling the folder dialog leaves the text box unchanged.
            this.txtAutosaveDir.Text = folderBrowserDialog.SelectedPath;
        }
        folderBrowserDialog.Dispose();
    }

    /// <summary>
    /// Enable fields based on user input
    /// </summary>
    private void cbTimeout_CheckedChanged(object sender, EventArgs e)
    {
        this.panelTimeout.Enabled = this.cbTimeout.Checked;
        this.btnApply.Enabled = true;
    }

    /// <summary>
    /// Enable fields based on user input
    /// </summary>
    private void cbBattery_CheckedChanged(object sender, EventArgs e)
    {
        // The percentage list and its label follow the checkbox, and the same rule is applied when
        // the settings are loaded.
        this.cmbBattery.Enabled = this.lblPercent.Enabled = cbBattery.Checked;
        btnApply.Enabled = true;
    }

    /// <summary>
    /// Updates timeout text based on slider bar value
    /// </summary>
    private void tbTimeout_Scroll(object sender, EventArgs e)
    {
        btnApply.Enabled = true;
        // Formats the slider minutes for display. For example, 30 gives "30 minutes", 60 gives "1
        // hour", 90 gives "1.5 hours", 100 gives "1.67 hours" and the maximum of 1440 gives "24
        // hours".
        TimeSpan timeout = new TimeSpan(0, tbTimeout.Value, 0);
        if (timeout.TotalHours < 1)
        {
            lblTimeoutValue.Text = ((int)timeout.TotalMinutes) + " minutes";
        }
        else if (timeout.TotalHours == 1)
        {
            lblTimeoutValue.Text = "1 hour";
        }
        else
        {
            lblTimeoutValue.Text = timeout.TotalHours.ToString("0.##") + " hours";
        }
    }

    /// <summary>
    /// Marks the options as changed and shows the update interval for the selected rate
    /// </summary>
    private void tbUpdateRate_Scroll(object sender, EventArgs e)
    {
        this.btnApply.Enabled = true;
        // Shared by many text boxes and checkboxes only to enable Apply. The label it also updates
        // is hidden in the designer.
        lblUpdatePercent.Text = MiWiDevice.ConvertUpdatePercentageToSeconds(tbUpdateRate.Value).ToString();
    }

    /// <summary>
    /// Closes the window without saving, also after OK was refused
    /// </summary>
    private void btnCancel_Click(object sender, EventArgs e)
    {
        // Resets the flag so that an earlier refusal in btnOk_Click does not stop Cancel from
        // closing the window.
        allowClose = true;
        this.DialogResult = DialogResult.Cancel;
    }

    /// <summary>
    /// Saves pending changes, or warns if auto-save has to be disabled
    /// </summary>
    private void btnOk_Click(object sender, EventArgs e)
    {
        // Apply is enabled only while there are unsaved changes, so the full validation and save
        // runs just in that case.
        if (this.btnApply.Enabled)
        {
            // Passing the OK sender makes btnApply_Click ask Yes/No instead of only showing an
            // error, and it may set allowClose to false.
            this.btnApply_Click(sender, e);
        }
        else if (!this.ValidateAutosaveDir() && !this.btnApply.Enabled)
        {
            System.Windows.Forms.MessageBox.Show("Options cannot be saved, AutoSave will be disabled.", "Warning", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
        }
        // Set here, not on the button: Mono closes a dialog for its button's result before the
        // click runs, so the window would close although the checks above keep it open.
        this.DialogResult = DialogResult.OK;
    }

    /// <summary>
    /// Disables auto-save and returns false if the auto-save directory does not exist
    /// </summary>
    private bool ValidateAutosaveDir()
    {
        // Resets the flag, so OK with no pending changes always lets the window close, even if the
        // directory check fails.
        allowClose = true;
        string test = this.txtAutosaveDir.Text.Trim();
        if ((test == string.Empty) || !System.IO.Directory.Exists(test))
        {
            // Turns auto-save off in the stored settings right away, without waiting for any other
            // save.
            Settings.Default.ASSaveDataset = false;
            Settings.Default.Save();
            return false;
        }
        return true;
    }

    /// <summary>
    /// Keeps the form open while the options are not accepted
    /// </summary>
    private void SettingsForm_FormClosing(object sender, FormClosingEventArgs e)
    {
        if (!allowClose)
        {
            // Cancelling here keeps the dialog open after DialogResult is set, so the user can fix
            // the directory or press Cancel.
            e.Cancel = true;
        }
    }

    /// <summary>
    /// Validates the software location and the auto-save directory
    /// and saves the options.
    /// </summary>
    private void btnApply_Click(object sender, EventArgs e)
    {
        //Software
        string test = this.txtSoftwareLocation.Text.Trim();
        // An empty path is accepted and clears the stored location. A non-empty path that is not
        // an existing file only shows a message, and the old stored value is kept.
        if ((test != string.Empty) && !System.IO.File.Exists(test))
        {
            System.Windows.Forms.MessageBox.Show(ResourceStrings.LookupString(843928591));
        }
        else
        {
            Settings.Default.SoftwareLocation = test;
        }

        //Check to see if autosave to folder works
        test = this.txtAutosaveDir.Text.Trim();
        if ((test == string.Empty) || !System.IO.Directory.Exists(test))
        {
            // Apply only flags the directory. The OK path asks whether to continue, because the
            // window is about to close.
            if (sender == this.btnApply)
            {
                System.Windows.Forms.MessageBox.Show("The auto-save directory is invalid.", "Folder Problem", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                // The stored AutosaveDir keeps its old value, but the remaining options below are
                // still saved.
                this.errorProvider.SetError(this.txtAutosaveDir, "This directory does not exist.");
            }
            else
            {
                if (System.Windows.Forms.MessageBox.Show("Auto-save directory is invalid, continue without auto-save?", "Folder Problem", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.Yes)
                {
                    //Disable auto-save
                    this.cbSaveDataset.Checked = false;
                    allowClose = true;
                }
                else
                {
                    allowClose = false;
                    this.errorProvider.SetError(this.txtAutosaveDir, "Please cancel the options window if you have entered an invalid file name or path, or select a directory to save the data in.");
                }
            }
        }
        else
        {
            // A valid directory removes any earlier error mark, and the window may close.
            this.errorProvider.Clear();
            Settings.Default.AutosaveDir = test;
            allowClose = true;
        }

        // These text boxes are read-only and are filled only by btnConfigAS_Click or LoadSettings.
        Settings.Default.AutosaveFormatDir = this.txtAutosaveFormatDir.Text;
        Settings.Default.AutosaveFormatFile = this.txtAutosaveFormatFile.Text;

        Settings.Default.ASSaveDataset = this.cbSaveDataset.Checked;
        // The clear option is stored as true only when saving the dataset is also on, even if
        // cbClear stays checked while disabled.
        Settings.Default.ASClearDataset = this.cbClear.Checked && this.cbSaveDataset.Checked;

        //Timeout
        if (this.cbTimeout.Checked)
        {
            Settings.Default.OfflineTimeoutMinutes = this.tbTimeout.Value;
        }
        else
        {
            // -1 marks the timeout as off, and LoadSettings unchecks the box for any negative
            // value.
            Settings.Default.OfflineTimeoutMinutes = -1;
        }

        //Update Rate for Dataloggers
        Settings.Default.UpdateRatePercentOptions = this.tbUpdateRate.Value;

        //Ask confirm stop
        Settings.Default.ConfirmStop = this.cbConfirmStop.Checked;

        //Warnings
        Settings.Default.ShowWarnings = (this.cbBoundaries.Checked || this.cbUpload.Checked || this.cbBattery.Checked);
        Settings.Default.WarningOutOfRange = this.cbBoundaries.Checked;
        Settings.Default.WarningOffline = this.cbUpload.Checked;
        if (this.cbBattery.Checked)
        {
            int ret = 0;
            // A text that does not parse shows a message and keeps the earlier stored percentage.
            if (!int.TryParse(this.cmbBattery.Text, out ret))
            {
                System.Windows.Forms.MessageBox.Show("The battery percentage is invalid. Please select one from the list.");
            }
            else
            {
                Settings.Default.WarningLowBatteryPercent = ret;
            }
        }
        else
        {
            // 0 marks the battery warning as off, and LoadSettings tests for a value above 0.
            Settings.Default.WarningLowBatteryPercent = 0;
        }

        //Save if valid
        Settings.Default.Save();

        //Disable update button
        if (sender == this.btnApply)
        {
            // Only the Apply path disables the button. On the OK path the window is closing.
            this.btnApply.Enabled = false;
        }
        this.btnOk.Focus();
    }

    /// <summary>
    /// Enables folder settings
    /// </summary>
    private void cbSaveDataset_CheckedChanged(object sender, EventArgs e)
    {
        // This handler is wired to Click, not CheckedChanged, so it runs when the user clicks the
        // box but not when LoadSettings or btnApply_Click sets Checked.
        this.cbClear.Enabled = this.cbSaveDataset.Checked;
        this.btnApply.Enabled = true;
    }

    /// <summary>
    /// Show the format dialog
    /// </summary>
    private void btnConfigAS_Click(object sender, EventArgs e)
    {
        // Passes the current unsaved text box values to the dialog, so it opens with what the user
        // sees rather than the stored settings.
        DeviceSelectionForm dlg = new DeviceSelectionForm(this);
        dlg.TemplateFormatFile = this.txtAutosaveFormatFile.Text;
        dlg.TemplateFormatDir = this.txtAutosaveFormatDir.Text;
        dlg.DownloadDirectory = this.txtAutosaveDir.Text;
        // The values are copied back only on OK. Their TextChanged events then enable Apply.
        if (dlg.ShowDialog() == DialogResult.OK)
        {
            this.txtAutosaveFormatDir.Text = dlg.TemplateFormatDir;
            this.txtAutosaveFormatFile.Text = dlg.TemplateFormatFile;
        }
        dlg.Dispose();
    }
}
