/*
 * Fills a diagnostics dialog with the running assembly's version, the CP2102_USB DLL and driver
 * status, and details of the first MiWiManager passed in. Each label already holds its designer
 * caption, so every value is appended after a line break. A button opens a TextViewerForm modally.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using VelleNix.Communications;

internal sealed partial class AboutDialog : Form
{
    #region Constructor

    /// <summary>
    /// Initialized form
    /// </summary>
    public AboutDialog(IList<MiWiManager> managers)
    {
        InitializeComponent();

        lblProductVersion.Text = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

        if (CP2102_USB.DLLPresent == true)
            lblDLLVersion.Text += "\r\n" + CP2102_USB.DLLVersionString;
        else
            lblDLLVersion.Text += "\r\nDLL: Not Installed";

        if (CP2102_USB.DriverPresent == true)
            lblDriverVersion.Text += "\r\n" + CP2102_USB.DriverVersionString;
        else
            lblDriverVersion.Text += "\r\nDriver: Not Installed";

        // Only the first manager is shown. An empty list hides the whole MiWi panel, while a
        // non-empty one hides the "Looking For/" label.
        if (managers.Count > 0)
        {
            lblProcessingNetworkBeacons.Visible = false;
            MiWiManager manager = managers[0];

            lblMiWiMacAddress.Text += "\r\n" + manager.MyAddress.ToLongString();
            lblRevision.Text += "\r\n" + manager.MyRevision;
            lblNumberNetworkBeacons.Text += "\r\n" + manager.NetworkBeacons.Count;
        }
        else
        {
            gbMiWi.Visible = false;
        }
    }

    #endregion

    #region GUI Event Handlers

    void btnOK_Click(object sender, EventArgs e)
    {
        this.Close();
    }

    void btnCheckExe_Click(object sender, EventArgs e)
    {
        TextViewerForm viewer = new TextViewerForm();
        viewer.Owner = this;
        viewer.ShowDialog();
        // A form shown with ShowDialog is not disposed when it closes, so it is released here.
        viewer.Dispose();
    }

    #endregion
}
