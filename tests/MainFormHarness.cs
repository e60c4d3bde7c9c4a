using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using CalvaRa.Properties;
using VelleNix;

/// <summary>
/// The main window as Main creates it, with a station from the example file
/// </summary>
internal sealed class MainFormHarness : IDisposable
{
    internal readonly MainForm Form;
    internal readonly string Folder;

    /// <summary>
    /// Starts the main window with the example station; its packets are left out unless asked for
    /// </summary>
    internal MainFormHarness(bool withStation = true, bool withPackets = false)
    {
        Folder = TestSupport.NewTempDirectory();
        Settings.Default.Reset();
        // The companion software is not here: any existing file stands for it, so the start does not
        // stop to say it is missing.
        Settings.Default.SoftwareLocation = typeof(MainFormHarness).Assembly.Location;
        Settings.Default.AutosaveDir = Folder;
        Settings.Default.CallUpgrade = false;
        Settings.Default.Save();

        string station = null;
        if (withStation)
        {
            XDocument document = XDocument.Load(Path.Combine(TestSupport.RepositoryRoot, "stubs", "station.xml"));
            if (!withPackets)
                document.Root.Elements("packet").Remove();
            station = Path.Combine(Folder, "station.xml");
            document.Save(station);
        }
        Environment.SetEnvironmentVariable("STATION_FILE", station);

        Form = new MainForm();
        Form.Show();
        if (withStation)
            TestSupport.PumpUntil(() => Grid.Rows.Count == 5);
    }

    internal SelectionAwareGrid Grid
    {
        get { return TestSupport.Get<SelectionAwareGrid>(Form, "deviceDataGridView"); }
    }

    internal MiWiDevice[] Devices
    {
        get { return Grid.Rows.Cast<DataGridViewRow>().Select(row => (MiWiDevice)row.DataBoundItem).ToArray(); }
    }

    internal MiWiDevice Device(string serialNumber)
    {
        return TestSupport.Get<SortableBindingList<MiWiDevice>>(Form, "BindList").Concat(TestSupport.Get<System.Collections.Generic.List<MiWiDevice>>(Form, "allMiWiDevicesFound"))
            .First(device => device.SerialNumber == serialNumber);
    }

    /// <summary>
    /// Selects the rows of the given loggers as a user would
    /// </summary>
    internal void Select(params string[] serialNumbers)
    {
        Grid.ClearSelection();
        foreach (DataGridViewRow row in Grid.Rows)
            if (serialNumbers.Contains(((MiWiDevice)row.DataBoundItem).SerialNumber))
                row.Selected = true;
        TestSupport.Call(Grid, "StoreSelection");
    }

    public void Dispose()
    {
        Logger.SetShuttingDown(true);
        Form.Close();
        Form.Dispose();
        Logger.SetShuttingDown(false);
        Environment.SetEnvironmentVariable("STATION_FILE", null);
    }
}
