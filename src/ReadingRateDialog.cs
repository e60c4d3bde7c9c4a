/*
 * Dialog for choosing a reading rate and a start rate for a list of devices, then starting
 * realtime on them. The constructor fills the rate list from the first device and restores saved
 * settings. OK warns when the rate is too fast for the device count, saves the choices, clones the
 * first device as a template and starts every device that is not busy.
 */
using VelleNix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Properties = CalvaRa.Properties;

public sealed class ReadingRateDialog : Form
{
    #region Constructor

    /// <summary>
    /// devices must be non-empty, and the first device must list at least one rate, because the
    /// rate list and the template both come from devices[0].
    /// </summary>
    internal ReadingRateDialog(List<MiWiDevice> devices, bool startOptions)
    {
        InitializeComponent();

        var rates = devices[0].SupportedReadingRates;
        cmbReadingRate.Items.AddRange(rates.ToArray());
        if (Properties.Settings.Default.StartReadingRateSeconds > 0)
        {
            _rateSeconds = Properties.Settings.Default.StartReadingRateSeconds;
            // _rateSeconds is set first because HasRate compares against it. Assigning the
            // selection raises SelectedIndexChanged, which overwrites _rateSeconds from the chosen
            // item.
            cmbReadingRate.SelectedItem = rates.FirstOrDefault(HasRate);
        }
        else
        {
            // With no saved rate, the first listed rate is chosen, and the change handler sets
            // _rateSeconds from it.
            cmbReadingRate.SelectedIndex = 0;
        }

        // Caps the value used by OK's warning check at 60 seconds. Later selections set it again
        // through the change handler.
        _rateSeconds = Math.Min(_rateSeconds, 60);

        rdoOverride.Checked = Properties.Settings.Default.UpdateRateOverride;
        rdoAuto.Checked = !rdoOverride.Checked;
        pnlStartOvveride.Enabled = rdoOverride.Checked;
        // The slider shows the saved start percentage in override mode, and the saved options
        // percentage otherwise.
        if (rdoOverride.Checked) { tbStart.Value = Properties.Settings.Default.UpdateRatePercentStart; }
        else { tbStart.Value = Properties.Settings.Default.UpdateRatePercentOptions; }

        // When startOptions is false, the whole options area is disabled, but OK still runs with
        // the restored values.
        pnlDeviceOptions.Enabled = startOptions;

        _devices = devices;
    }

    #endregion Constructor

    #region Private Methods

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
        this.label1 = new System.Windows.Forms.Label();
        this.CancelBtn = new System.Windows.Forms.Button();
        this.OkBtn = new System.Windows.Forms.Button();
        this.tbStart = new System.Windows.Forms.TrackBar();
        this.cmbReadingRate = new System.Windows.Forms.ComboBox();
        this.label2 = new System.Windows.Forms.Label();
        this.label3 = new System.Windows.Forms.Label();
        this.label4 = new System.Windows.Forms.Label();
        this.label5 = new System.Windows.Forms.Label();
        this.pnlStartOvveride = new System.Windows.Forms.Panel();
        this.bottomPanel = new System.Windows.Forms.Panel();
        this.rdoAuto = new System.Windows.Forms.RadioButton();
        this.rdoOverride = new System.Windows.Forms.RadioButton();
        this.pnlDeviceOptions = new System.Windows.Forms.Panel();
        ((System.ComponentModel.ISupportInitialize)(this.tbStart)).BeginInit();
        this.pnlStartOvveride.SuspendLayout();
        this.bottomPanel.SuspendLayout();
        this.pnlDeviceOptions.SuspendLayout();
        this.SuspendLayout();
        // 
        // label1
        // 
        this.label1.AutoSize = true;
        this.label1.Location = new System.Drawing.Point(11, 5);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(73, 13);
        this.label1.TabIndex = 1;
        this.label1.Text = "Reading Rate:";
        // 
        // CancelBtn
        // 
        this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.CancelBtn.Location = new System.Drawing.Point(144, 3);
        this.CancelBtn.Name = "CancelBtn";
        this.CancelBtn.Size = new System.Drawing.Size(75, 27);
        this.CancelBtn.TabIndex = 6;
        this.CancelBtn.Text = "Cancel";
        this.CancelBtn.UseVisualStyleBackColor = true;
        this.CancelBtn.Click += new System.EventHandler(this.CancelBtn_Click);
        // 
        // OkBtn
        // 
        this.OkBtn.Location = new System.Drawing.Point(39, 3);
        this.OkBtn.Name = "OkBtn";
        this.OkBtn.Size = new System.Drawing.Size(75, 27);
        this.OkBtn.TabIndex = 5;
        this.OkBtn.Text = "Ok";
        this.OkBtn.UseVisualStyleBackColor = true;
        this.OkBtn.Click += new System.EventHandler(this.OkBtn_Click);
        // 
        // tbStart
        // 
        this.tbStart.Location = new System.Drawing.Point(40, 3);
        this.tbStart.Maximum = 100;
        this.tbStart.Name = "tbStart";
        this.tbStart.Size = new System.Drawing.Size(144, 45);
        this.tbStart.TabIndex = 4;
        this.tbStart.TickFrequency = 5;
        this.tbStart.Value = 50;
        // 
        // cmbReadingRate
        // 
        this.cmbReadingRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.cmbReadingRate.FormattingEnabled = true;
        this.cmbReadingRate.Location = new System.Drawing.Point(63, 24);
        this.cmbReadingRate.Name = "cmbReadingRate";
        this.cmbReadingRate.Size = new System.Drawing.Size(121, 21);
        this.cmbReadingRate.TabIndex = 0;
        this.cmbReadingRate.SelectedIndexChanged += new System.EventHandler(this.cmbReadingRate_SelectedIndexChanged);
        // 
        // label2
        // 
        this.label2.AutoSize = true;
        this.label2.Location = new System.Drawing.Point(29, 37);
        this.label2.Name = "label2";
        this.label2.Size = new System.Drawing.Size(36, 13);
        this.label2.TabIndex = 8;
        this.label2.Text = "10 Min";
        // 
        // label3
        // 
        this.label3.AutoSize = true;
        this.label3.Location = new System.Drawing.Point(7, 53);
        this.label3.Name = "label3";
        this.label3.Size = new System.Drawing.Size(85, 13);
        this.label3.TabIndex = 9;
        this.label3.Text = "(Fastest Rate)";
        // 
        // label4
        // 
        this.label4.AutoSize = true;
        this.label4.Location = new System.Drawing.Point(156, 37);
        this.label4.Name = "label4";
        this.label4.Size = new System.Drawing.Size(39, 13);
        this.label4.TabIndex = 10;
        this.label4.Text = "55 Min";
        // 
        // label5
        // 
        this.label5.AutoSize = true;
        this.label5.Location = new System.Drawing.Point(130, 52);
        this.label5.Name = "label5";
        this.label5.Size = new System.Drawing.Size(87, 13);
        this.label5.TabIndex = 11;
        this.label5.Text = "(Slowest Rate)";
        // 
        // pnlStartOvveride
        // 
        this.pnlStartOvveride.Controls.Add(this.label4);
        this.pnlStartOvveride.Controls.Add(this.label5);
        this.pnlStartOvveride.Controls.Add(this.label2);
        this.pnlStartOvveride.Controls.Add(this.label3);
        this.pnlStartOvveride.Controls.Add(this.tbStart);
        this.pnlStartOvveride.Enabled = false;
        this.pnlStartOvveride.Location = new System.Drawing.Point(13, 107);
        this.pnlStartOvveride.Name = "pnlStartOvveride";
        this.pnlStartOvveride.Size = new System.Drawing.Size(232, 69);
        this.pnlStartOvveride.TabIndex = 3;
        // 
        // bottomPanel
        // 
        this.bottomPanel.Controls.Add(this.OkBtn);
        this.bottomPanel.Controls.Add(this.CancelBtn);
        this.bottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.bottomPanel.Location = new System.Drawing.Point(0, 185);
        this.bottomPanel.Name = "bottomPanel";
        this.bottomPanel.Size = new System.Drawing.Size(261, 33);
        this.bottomPanel.TabIndex = 14;
        // 
        // rdoAuto
        // 
        this.rdoAuto.AutoSize = true;
        this.rdoAuto.Checked = true;
        this.rdoAuto.Location = new System.Drawing.Point(19, 61);
        this.rdoAuto.Name = "rdoAuto";
        this.rdoAuto.Size = new System.Drawing.Size(176, 17);
        this.rdoAuto.TabIndex = 1;
        this.rdoAuto.TabStop = true;
        this.rdoAuto.Text = "Automatically Select Start Rate";
        this.rdoAuto.UseVisualStyleBackColor = true;
        // 
        // rdoOverride
        // 
        this.rdoOverride.AutoSize = true;
        this.rdoOverride.Location = new System.Drawing.Point(19, 84);
        this.rdoOverride.Name = "rdoOverride";
        this.rdoOverride.Size = new System.Drawing.Size(137, 17);
        this.rdoOverride.TabIndex = 2;
        this.rdoOverride.Text = "Manually Select Start Rate";
        this.rdoOverride.UseVisualStyleBackColor = true;
        this.rdoOverride.CheckedChanged += new System.EventHandler(this.rdoOverride_CheckedChanged);
        // 
        // pnlDeviceOptions
        // 
        this.pnlDeviceOptions.Controls.Add(this.pnlStartOvveride);
        this.pnlDeviceOptions.Controls.Add(this.rdoOverride);
        this.pnlDeviceOptions.Controls.Add(this.label1);
        this.pnlDeviceOptions.Controls.Add(this.rdoAuto);
        this.pnlDeviceOptions.Controls.Add(this.cmbReadingRate);
        this.pnlDeviceOptions.Location = new System.Drawing.Point(1, 2);
        this.pnlDeviceOptions.Name = "pnlDeviceOptions";
        this.pnlDeviceOptions.Size = new System.Drawing.Size(260, 181);
        this.pnlDeviceOptions.TabIndex = 15;
        // 
        // ReadingRateSelectForm
        // 
        this.AcceptButton = this.OkBtn;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.CancelBtn;
        this.ClientSize = new System.Drawing.Size(261, 218);
        this.Controls.Add(this.pnlDeviceOptions);
        this.Controls.Add(this.bottomPanel);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "ReadingRateSelectForm";
        this.ShowInTaskbar = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        this.Text = "Reading Rate";
        ((System.ComponentModel.ISupportInitialize)(this.tbStart)).EndInit();
        this.pnlStartOvveride.ResumeLayout(false);
        this.pnlStartOvveride.PerformLayout();
        this.bottomPanel.ResumeLayout(false);
        this.pnlDeviceOptions.ResumeLayout(false);
        this.pnlDeviceOptions.PerformLayout();
        this.ResumeLayout(false);
    }

    private void CancelBtn_Click(object sender, EventArgs e)
    {
        Close();
    }

    private void OkBtn_Click(object sender, EventArgs e)
    {
        if (cmbReadingRate.SelectedItem == null)
        {
            MessageBox.Show("Must select a reading rate before continuing.");
            return;
        }

        // Devices per second. For example, 50 devices at 4 s gives 12.5, which warns, while 5 s
        // gives 10, which does not.
        if ((_devices.Count / (double)_rateSeconds) > 10)
        {
            string message = ResourceStrings.LookupString(843931510);
            message += "This rate may cause some or all of the devices to complete their configures improperly.\n\n";
            // Picks the first listed rate whose rounded devices-per-second is at most 10; when no
            // listed rate meets that, the recommendation is left out.
            var rate = cmbReadingRate.Items.OfType<VelleNix.Device.ReadingRateInfo>().FirstOrDefault(CheckRate);
            if (rate != null) message += "It is reccommended to choose a slower rate greater than " + rate.ToString().ToLower() + ".\n\n";
            message += "Are you sure you want to continue?";
            if (MessageBox.Show(this, message, "Warning", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes) { return; }
        }

        ushort start = 0;
        int pct = 0;
        if (rdoOverride.Checked) { pct = tbStart.Value; }
        else { pct = Properties.Settings.Default.UpdateRatePercentOptions; }
        // Without an override the saved options percentage is used, not the slider value, and
        // the saved start percentage is kept.
        start = GetStartRate((int)((VelleNix.Device.ReadingRateInfo)cmbReadingRate.SelectedItem).Seconds, pct);

        DebugOut.WriteLine(string.Format("Devices: {0}, ReadingRate: {1}, StartRate: {2}", _devices.Count, _rateSeconds, start));

        Properties.Settings.Default.UpdateRateOverride = rdoOverride.Checked;
        Properties.Settings.Default.StartReadingRateSeconds = (int)((VelleNix.Device.ReadingRateInfo)cmbReadingRate.SelectedItem).Seconds;
        if (rdoOverride.Checked) { Properties.Settings.Default.UpdateRatePercentStart = tbStart.Value; }
        Properties.Settings.Default.Save();

        // The clone carries the chosen rate and start interval, and is passed as the shared
        // settings to each device.
        var dev = _devices[0].Clone() as VelleNix.Device_2000Series;
        dev.ReadingRate = cmbReadingRate.SelectedItem as VelleNix.Device.ReadingRateInfo;
        dev.WirelessStatus.SlowUpdateInterval = start;
        dev.IsWrapEnabled = true;

        // Start realtime
        foreach (var device in _devices)
        {
            // Busy devices are skipped, not retried.
            if (!device.IsBusy) { device.StartRealtime(dev, false); }
        }

        // OK is the only path that sets DialogResult.OK. Cancel closes with the button's Cancel
        // result.
        DialogResult = DialogResult.OK;
        Close();
    }

    /// <summary>
    /// This method gets the start rate for the given reading rate and thermometer percentage.
    /// </summary>
    /// <param name="rateSec">Actual reading rate value.</param>
    /// <param name="pct">Precentage on the scale, defaulting to 50%</param>
    /// <returns>Updated reading rate.</returns>
    private ushort GetStartRate(double rateSec, double pct)
    {
        double ret = 0;
        // Maps a slider value of 0..100 to a factor of -1..1, which moves the result between 10
        // and the midpoint, or between the midpoint and 60. For example, rate 10 s at 75% gives
        // midpoint 16.4 and factor 0.5, so 16.4 + 43.6 * 0.5 = 38.2, which returns 38.
        pct = ((pct / 50d) - 1);
        double midpoint = (rateSec * .28) + 13.6;
        if (pct > 0) { ret = midpoint + ((60 - midpoint) * pct); }
        else { ret = midpoint + ((midpoint - 10) * pct); }
        // Clamping covers large rates. For example, 200 s gives midpoint 69.6, and at 50% the
        // result is held to 60.
        if (ret < (10)) { ret = 10; }
        if (ret > (60)) { ret = 60; }
        // Math.Round rounds halves to even, so 30.5 becomes 30.
        return (ushort)Math.Round(ret);
    }

    private void cmbReadingRate_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (cmbReadingRate.SelectedItem == null) { return; }
        // Keeps _rateSeconds in step with the combo, which OK's warning test depends on.
        _rateSeconds = (int)((VelleNix.Device.ReadingRateInfo)cmbReadingRate.SelectedItem).Seconds;
    }

    private void rdoOverride_CheckedChanged(object sender, EventArgs e)
    {
        pnlStartOvveride.Enabled = rdoOverride.Checked;
    }

    bool HasRate(VelleNix.Device.ReadingRateInfo rrt)
    {
        return rrt.Seconds == _rateSeconds;
    }

    bool CheckRate(VelleNix.Device.ReadingRateInfo rrt)
    {
        // Uses the same banker's rounding. For example, 21 devices at 2 s gives 10.5, which rounds
        // to 10 and passes, while 25 devices at 2 s rounds to 12 and fails.
        return Math.Round((double)_devices.Count / rrt.Seconds) <= 10;
    }

    #endregion Private Methods

    #region Variables

    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Button OkBtn;
    private System.Windows.Forms.Button CancelBtn;
    private System.Windows.Forms.TrackBar tbStart;
    private System.Windows.Forms.ComboBox cmbReadingRate;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.Panel pnlStartOvveride;
    private System.Windows.Forms.Panel bottomPanel;
    private System.Windows.Forms.RadioButton rdoAuto;
    private System.Windows.Forms.RadioButton rdoOverride;
    private System.Windows.Forms.Panel pnlDeviceOptions;
    List<MiWiDevice> _devices;
    /// <summary>
    /// Seconds of the selected rate. It is set from settings or the combo, and capped once at 60 in
    /// the constructor.
    /// </summary>
    int _rateSeconds;

    #endregion Variables
}
