using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using CalvaRa.Properties;
using VelleNix;
using VelleNix.Communications;

/// <summary>
/// The main window as Main creates it, with a station from the example file
/// </summary>
internal sealed class MainFormHarness : IDisposable
{
    internal readonly MainForm Form;
    internal readonly string Folder;

    /// <summary>
    /// Starts the main window with the example station; its packets are left out unless asked for,
    /// and a test may change the station file first
    /// </summary>
    internal MainFormHarness(bool withStation = true, bool withPackets = false, Action<XDocument> editStation = null)
    {
        Folder = TestSupport.NewTempDirectory();
        TestSupport.ResetSettings();
        // The companion software is not here: any existing file stands for it, so the start does not
        // stop to say it is missing.
        Settings.Default.SoftwareLocation = typeof(MainFormHarness).Assembly.Location;
        Settings.Default.AutosaveDir = Folder;
        Settings.Default.CallUpgrade = false;
        Settings.Default.Save();

        string station = null;
        int supported = 0;
        if (withStation)
        {
            XDocument document = XDocument.Load(Path.Combine(TestSupport.RepositoryRoot, "stubs", "station.xml"));
            if (!withPackets)
                document.Root.Elements("packet").Remove();
            if (editStation != null)
                editStation(document);
            supported = document.Root.Elements("logger").Count(logger => (string)logger.Attribute("supported") != "no");
            station = Path.Combine(Folder, "station.xml");
            document.Save(station);
        }
        Environment.SetEnvironmentVariable("STATION_FILE", station);

        Form = new MainForm();
        Form.Show();
        if (withStation)
            TestSupport.PumpUntil(() => Grid.Rows.Count == supported);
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
        // The grid keeps what is selected while the left button is down and puts back its kept
        // selection after any other change.
        FieldInfo leftMouseDown = typeof(SelectionAwareGrid).GetField("_leftMouseDown", BindingFlags.Instance | BindingFlags.NonPublic);
        leftMouseDown.SetValue(Grid, true);
        Grid.ClearSelection();
        foreach (DataGridViewRow row in Grid.Rows)
            if (serialNumbers.Contains(((MiWiDevice)row.DataBoundItem).SerialNumber))
                row.Selected = true;
        leftMouseDown.SetValue(Grid, false);
    }

    /// <summary>
    /// Calls a handler of the main window as its menu item or button does
    /// </summary>
    internal object Click(string handler)
    {
        return TestSupport.Call(Form, handler, null, EventArgs.Empty);
    }

    public void Dispose()
    {
        // Logger commands still running on the stand-in's threads end while this window listens.
        TestSupport.Pump(200);
        // The station search's events are static: a closed window left on them would keep the next
        // window from hearing of its station and its unsupported loggers.
        CommManager.InterfaceAttached -= Handler<DeviceProviderChangedDelegate>("CommManager_InterfaceAttached");
        CommManager.ExceptionThrown -= Handler<IDeviceProviderExceptionEventHandler>("CommManager_ExceptionThrown");
        DebugOut.DebugStringOut -= Handler<DebugOut.GenericStringDelegate>("DebugOut_DebugStringOut");
        Environment.SetEnvironmentVariable("STATION_FILE", null);
        MiWiManager[] managers = TestSupport.Get<System.ComponentModel.BindingList<MiWiManager>>(Form, "ManagerList").ToArray();
        Logger.SetShuttingDown(true);
        Form.Close();
        Form.Dispose();
        Logger.SetShuttingDown(false);
        // The station is switched off: its loggers would go on sending readings to the closed
        // window's handlers, and through them to the next test's OPC server.
        foreach (MiWiManager manager in managers)
            manager.KillAll();
    }

    private T Handler<T>(string method) where T : class
    {
        return Delegate.CreateDelegate(typeof(T), Form, typeof(MainForm).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)) as T;
    }
}
