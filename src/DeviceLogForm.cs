/*
 * Shows a read-only log in a fixed dialog and lets callers add to it. Each append rebuilds the
 * whole text box content by joining the old text with new pieces looked up by number from
 * ResourceStrings. AppendDevice wraps one device in an array for AppendDevices, which writes one
 * entry per device according to its online status.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using VelleNix;

/// <summary>
/// Used to display the download log information after a download
/// </summary>
public sealed partial class DeviceLogForm : Form
{
    private System.ComponentModel.IContainer components;

    public DeviceLogForm()
    {
        InitializeComponent();
    }

    private void okButton_Click(object sender, EventArgs e)
    {
        Close();
    }

    internal void AppendRevisionInfo(String serialNumber, ModelRevision modelRevision)
    {
        String timestamp;
        DateTime now = DateTime.Now;

        // The time is read once, so the date and time parts come from the same instant.
        timestamp = now.ToShortDateString() + ResourceStrings.LookupString(843913402) +
            now.ToShortTimeString() + ResourceStrings.LookupString(843931099);
        logTextBox.Text = logTextBox.Text + timestamp + ResourceStrings.LookupString(843931105) + serialNumber +
            ResourceStrings.LookupString(843931123) + modelRevision + ResourceStrings.LookupString(843931020);
    }
    
    internal void AppendDevice(MiWiDevice device, DateTime time)
    {
        AppendDevices(new MiWiDevice[] { device }, time);
    }

    internal void AppendText(String text)
    {
        logTextBox.Text = logTextBox.Text + text;
    }
    internal void AppendDevices(IEnumerable<MiWiDevice> devices, DateTime time)
    {
        // A null sequence adds nothing, and so does an empty one.
        if (devices == null)
            return;

        foreach (MiWiDevice device in devices)
        {
            // Every entry uses the time the caller passed in, not the current time.
            String timestamp = time.ToShortDateString() + ResourceStrings.LookupString(843913402) +
                         time.ToShortTimeString() + ResourceStrings.LookupString(843919867);
            String deviceText = ResourceStrings.LookupString(843931071) + device.ID + ResourceStrings.LookupString(843930951) +
                device.SerialNumber + ResourceStrings.LookupString(843922992);

            if (device.OnlineStatus == enumDeviceOnlineStatus.Started)
            {
                logTextBox.Text = logTextBox.Text + timestamp + deviceText + ResourceStrings.LookupString(843930957);
            }
            else if (device.OnlineStatus == enumDeviceOnlineStatus.Completed)
            {
                logTextBox.Text = logTextBox.Text + timestamp + ResourceStrings.LookupString(843930981) + deviceText + ResourceStrings.LookupString(843930881);
                // When battery life is below 10, the out-of-range setting is not checked, so at
                // most one warning follows a completed entry.
                if (device.PowerStatus.BatteryLife < 10)
                    logTextBox.Text += ResourceStrings.LookupString(843930902);
                else if (CalvaRa.Properties.Settings.Default.WarningOutOfRange)
                    logTextBox.Text += ResourceStrings.LookupString(843930845);
            }
            else
            {
                // Any status other than Started or Completed gets this entry.
                logTextBox.Text = logTextBox.Text + timestamp + deviceText + ResourceStrings.LookupString(843930757);
            }
        }
    }
}
