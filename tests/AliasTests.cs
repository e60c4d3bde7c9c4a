/*
 * Checks device aliases end to end: the alias editor opened from the main window, the alias store
 * and its file, and the calls the program makes to an OPC server. Each test drives the form
 * through its private handlers and answers the dialogs it opens, in order, through TestSupport. An
 * in-process OpcRecorder listens on the configured client endpoint and records every
 * DeviceAppeared, Send and DeviceRemoved call for the assertions. AliasScope empties the alias
 * store for a test and afterwards puts back the user's aliases and their file, so it is created
 * first and disposed last.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.Windows.Forms;
using CalvaRa;
using NSPlugin;
using VelleNix.Units;
using Xunit;

public class AliasTests
{
    [Fact]
    public void AliasedLoggersAreAnnouncedAndTheirReadingsSentInTheAliasUnits()
    {
        // The usings are disposed in reverse order: the form closes first, then the server, and
        // AliasScope last restores the user's aliases.
        using (new AliasScope())
        using (OpcRecorder server = OpcRecorder.Open())
        using (MainFormHarness main = new MainFormHarness())
        {
            // Runs AliasSyncWorker's static initializer now, before any alias is added, rather
            // than at its first use.
            RuntimeHelpers.RunClassConstructor(typeof(AliasSyncWorker).TypeHandle);
            // The answers run in order: each editor step queues a click on the add button, the
            // following Type answer names the new alias, and the last step gives LabTag's first
            // channel Fahrenheit and confirms with OK.
            TestSupport.Answering(() => TestSupport.Call(main.Form, "DeviceAliases_Click", null, EventArgs.Empty),
                editor => AddAlias(editor, "100101"), TestSupport.Type("FreezerTag"),
                editor => AddAlias(editor, "100102"), TestSupport.Type("LabTag"),
                editor =>
                {
                    SetUnit(editor, "LabTag", 0, UnitBase.Fahrenheit);
                    TestSupport.Get<Button>(editor, "okButton").PerformClick();
                });
            // FreezerTag's logger reports one channel and LabTag's two, so each announcement is
            // matched by its channel count as well as its tag.
            TestSupport.PumpUntil(() => server.Has("DeviceAppeared", "FreezerTag", call => call.Channels == 1) && server.Has("DeviceAppeared", "LabTag", call => call.Channels == 2));

            main.Select("100102");
            TestSupport.Answering(() => TestSupport.Call(main.Form, "Start_Click", null, EventArgs.Empty),
                dialog =>
                {
                    ComboBox rates = TestSupport.Get<ComboBox>(dialog, "cmbReadingRate");
                    // Picks the entry whose period is one second; First throws if the list has
                    // none.
                    rates.SelectedItem = rates.Items.Cast<VelleNix.Device.ReadingRateInfo>().First(rate => rate.Seconds == 1);
                    TestSupport.Get<Button>(dialog, "OkBtn").PerformClick();
                });
            // 21.5 +- 2 degrees Celsius in Fahrenheit; the humidity channel in its own unit.
            TestSupport.PumpUntil(() => server.Has("Send", "LabTag", call => call.Quality == OPCQuality.Good));
            OpcCall reading = server.Calls("Send", "LabTag").First();
            // Worked range: 19.5 °C gives 19.5 × 9 / 5 + 32 = 67.1 °F and 23.5 °C gives 74.3 °F,
            // both inside 66 to 75.
            Assert.InRange(reading.Values[0].Value, 66.0, 75.0);
            // 45 +- 8 %RH plus the channel's calibration offset of 1.5.
            Assert.InRange(reading.Values[1].Value, 38.0, 55.0);

            // The logger goes and comes back: each of its readings is still sent once.
            TestSupport.Call(main.Form, "Manager_LoggerRemoved", main.Device("100102"));
            TestSupport.Call(main.Form, "Manager_LoggerAttached", main.Device("100102"));
            // The count is taken after the logger is back, so the wait needs four sends beyond
            // those already recorded; distinct times among the Good sends then show no reading
            // went out twice.
            int sent = server.Calls("Send", "LabTag").Count();
            TestSupport.PumpUntil(() => server.Calls("Send", "LabTag").Count() >= sent + 4);
            OpcCall[] good = server.Calls("Send", "LabTag").Where(call => call.Quality == OPCQuality.Good).ToArray();
            Assert.Equal(good.Length, good.Select(call => call.Time).Distinct().Count());

            main.Select("100102");
            TestSupport.Call(main.Form, "StopSelected_Click", null, EventArgs.Empty);
            // Stopping the logger must send OutOfService with every channel value null.
            TestSupport.PumpUntil(() => server.Has("Send", "LabTag", call => call.Quality == OPCQuality.OutOfService && call.Values.All(value => value == null)));

            main.Select("100102");
            // The Yes reply confirms taking the logger offline, after which the server must get
            // NotConnected for its tag.
            TestSupport.Answering(() => TestSupport.Call(main.Form, "MiWiDeviceOffline_Click", null, EventArgs.Empty), TestSupport.Reply(DialogResult.Yes));
            TestSupport.PumpUntil(() => server.Has("Send", "LabTag", call => call.Quality == OPCQuality.NotConnected));

            TestSupport.Answering(() => TestSupport.Call(main.Form, "DeviceAliases_Click", null, EventArgs.Empty),
                editor =>
                {
                    SelectAlias(editor, "LabTag");
                    TestSupport.Get<Button>(editor, "removeButton").PerformClick();
                    TestSupport.Get<Button>(editor, "okButton").PerformClick();
                });
            // Removing only LabTag must announce its removal and leave FreezerTag announced.
            TestSupport.PumpUntil(() => server.Has("DeviceRemoved", "LabTag", call => true));
            Assert.False(server.Has("DeviceRemoved", "FreezerTag", call => true));
        }
    }

    [Fact]
    public void EditorKeepsAliasesAcrossARestartRefusesAnEmptyOneAndCancelDropsChanges()
    {
        // No OPC server is opened here; the test looks only at the editor, the store and the file.
        using (AliasScope scope = new AliasScope())
        using (MainFormHarness main = new MainFormHarness())
        {
            // The second alias gets a blank name; Reply(OK) closes the message that follows, and
            // the last step checks that the editor's private list kept only DockTag before
            // confirming.
            TestSupport.Answering(() => TestSupport.Call(main.Form, "DeviceAliases_Click", null, EventArgs.Empty),
                editor => AddAlias(editor, "100103"), TestSupport.Type("DockTag"),
                editor =>
                {
                    SetUnit(editor, "DockTag", 0, UnitBase.Kelvin);
                    AddAlias(editor, "100104");
                },
                TestSupport.Type(" "), TestSupport.Reply(DialogResult.OK),
                editor =>
                {
                    Assert.Equal(new[] { "DockTag" }, TestSupport.Get<BindingList<DeviceAlias>>(editor, "_aliases").Select(alias => alias.Alias));
                    TestSupport.Get<Button>(editor, "okButton").PerformClick();
                });

            // Cancel drops a new alias and a unit change of a stored one.
            TestSupport.Answering(() => TestSupport.Call(main.Form, "DeviceAliases_Click", null, EventArgs.Empty),
                editor => AddAlias(editor, "100101"), TestSupport.Type("FreezerTag"),
                editor =>
                {
                    SetUnit(editor, "DockTag", 0, UnitBase.Fahrenheit);
                    TestSupport.Get<Button>(editor, "cancelButton").PerformClick();
                });

            // Both the store in memory and a fresh read of the file must hold exactly one alias
            // with its Kelvin unit, so the cancelled edits reached neither.
            foreach (DeviceAlias[] aliases in new[] { DeviceAliasStore.GetAliases().ToArray(), scope.ReadAfterRestart() })
            {
                DeviceAlias alias = Assert.Single(aliases);
                Assert.Equal("100103", alias.SerialNumber);
                Assert.Equal("DockTag", alias.Alias);
                // Only the channel whose unit was set is stored: index 0, named Temperature.
                Assert.Equal("Temperature", alias.ChannelUnits.Single().ChannelName);
                Assert.Equal(UnitBase.Kelvin, alias.ChannelUnits.Single().DisplayUnit);
            }
        }
    }

    [Fact]
    public void WriteDataSaysWhetherTheServerTookTheReadings()
    {
        // The static initializer runs before the server opens, and the wait below reads the
        // worker's private running flag, so WriteData is not called before that flag is set.
        RuntimeHelpers.RunClassConstructor(typeof(AliasSyncWorker).TypeHandle);
        using (OpcRecorder server = OpcRecorder.Open())
        {
            TestSupport.PumpUntil(() => (bool)typeof(AliasSyncWorker).GetField("running", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
            // The recorder answers false for the Refused tag, and WriteData must pass that answer
            // on.
            Assert.False(AliasSyncWorker.WriteData(OpcRecorder.Refused, new double?[] { 2.5 }, OPCQuality.Good, DateTime.UtcNow));
        }
        // With the recorder's host closed, a send for another tag must also report false.
        Assert.False(AliasSyncWorker.WriteData("Taken", new double?[] { 1.5 }, OPCQuality.Good, DateTime.UtcNow));
    }

    /// <summary>
    /// Selects a logger in the editor and clicks its add button; the next answer gets the alias
    /// dialog
    /// </summary>
    private static void AddAlias(Form editor, string serialNumber)
    {
        DataGridView devices = TestSupport.Get<DataGridView>(editor, "deviceGrid");
        // The device grid's rows are bound to MiWiDevice objects; First throws if no row has this
        // serial.
        devices.CurrentCell = devices.Rows.Cast<DataGridViewRow>().First(row => ((VelleNix.MiWiDevice)row.DataBoundItem).SerialNumber == serialNumber).Cells[0];
        // The click is left to ClickLater so that the next answer, not this one, handles the alias
        // dialog it opens.
        TestSupport.ClickLater(editor, "addButton");
    }

    private static void SelectAlias(Form editor, string alias)
    {
        DataGridView aliases = TestSupport.Get<DataGridView>(editor, "aliasGrid");
        // Makes the alias's row current in the alias grid; First throws if no alias has this name.
        aliases.CurrentCell = aliases.Rows.Cast<DataGridViewRow>().First(row => ((DeviceAlias)row.DataBoundItem).Alias == alias).Cells[0];
    }

    /// <summary>
    /// Picks the display unit of an alias's channel as a user does in the unit list
    /// </summary>
    private static void SetUnit(Form editor, string alias, int channel, UnitBase unit)
    {
        SelectAlias(editor, alias);
        TestSupport.Get<ListBox>(editor, "channelListBox").SelectedIndex = channel;
        ComboBox units = TestSupport.Get<ComboBox>(editor, "unitComboBox");
        units.SelectedItem = units.Items.Cast<Unit>().First(item => item.Base == unit);
        // Setting SelectedItem from code does not raise SelectionChangeCommitted, so the handler
        // is called directly, as a user's pick would raise it.
        TestSupport.Call(editor, "unitComboBox_SelectionChangeCommitted", units, EventArgs.Empty);
    }

    /// <summary>
    /// Keeps the user's aliases (the store and its file) and puts them back afterwards
    /// </summary>
    private sealed class AliasScope : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this copy is taken before the
        /// store is cleared.
        /// </summary>
        private readonly DeviceAlias[] _kept = DeviceAliasStore.GetDeviceAliases().ToArray();
        /// <summary>
        /// GetFilePath is private, so it is reached through TestSupport.Call.
        /// </summary>
        private readonly string _path = (string)TestSupport.Call(typeof(DeviceAliasStore), "GetFilePath");
        private readonly byte[] _file;

        internal AliasScope()
        {
            // Null marks that no file existed, so Dispose deletes any file the test created.
            _file = File.Exists(_path) ? File.ReadAllBytes(_path) : null;
            // The list is cleared in place, so the store keeps the same list object.
            DeviceAliasStore.GetDeviceAliases().Clear();
        }

        /// <summary>
        /// The aliases as a new start reads them from the file
        /// </summary>
        internal DeviceAlias[] ReadAfterRestart()
        {
            // The cached list lives in this private static field; it is set aside while GetAliases
            // runs and put back in finally, even if the read throws, so later calls and Dispose
            // use the same object.
            FieldInfo field = typeof(DeviceAliasStore).GetField("_deviceAliases", BindingFlags.NonPublic | BindingFlags.Static);
            object current = field.GetValue(null);
            field.SetValue(null, null);
            try
            {
                return DeviceAliasStore.GetAliases().ToArray();
            }
            finally
            {
                field.SetValue(null, current);
            }
        }

        public void Dispose()
        {
            BindingList<DeviceAlias> store = DeviceAliasStore.GetDeviceAliases();
            // Refilled in place rather than replaced, so anything holding the list sees the user's
            // aliases again.
            store.Clear();
            foreach (DeviceAlias alias in _kept)
                store.Add(alias);
            if (_file != null)
                File.WriteAllBytes(_path, _file);
            else if (File.Exists(_path))
                File.Delete(_path);
        }
    }

    /// <summary>
    /// One recorded server call; fields its kind does not set keep their defaults, such as Channels
    /// 0 on Send and Values null on DeviceAppeared.
    /// </summary>
    internal sealed class OpcCall
    {
        internal string Kind;
        internal string Tag;
        internal int Channels;
        internal double?[] Values;
        internal OPCQuality Quality;
        internal DateTime Time;
    }

    /// <summary>
    /// An OPC server on the address the program's configuration names; it records each call and
    /// refuses the readings of one tag
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    internal sealed class OpcRecorder : IIPCDataSent, IDisposable
    {
        /// <summary>
        /// The one tag whose readings Send refuses.
        /// </summary>
        internal const string Refused = "Refused";
        private readonly List<OpcCall> _calls = new List<OpcCall>();
        private ServiceHost _host;

        /// <summary>
        /// Hosts this single instance with BasicHttpBinding at the first client endpoint address in
        /// the configuration, so the program's client reaches the recorder; the behaviour allows
        /// concurrent calls on several threads, which is why the list is locked.
        /// </summary>
        internal static OpcRecorder Open()
        {
            ClientSection client = (ClientSection)ConfigurationManager.GetSection("system.serviceModel/client");
            OpcRecorder recorder = new OpcRecorder();
            recorder._host = new ServiceHost(recorder);
            recorder._host.AddServiceEndpoint(typeof(IIPCDataSent), new BasicHttpBinding(), client.Endpoints[0].Address);
            recorder._host.Open();
            return recorder;
        }

        internal IEnumerable<OpcCall> Calls(string kind, string tag)
        {
            // Returns a copied array made under the lock, so a caller can enumerate it while new
            // calls arrive.
            lock (_calls)
                return _calls.Where(call => call.Kind == kind && call.Tag == tag).ToArray();
        }

        internal bool Has(string kind, string tag, Func<OpcCall, bool> condition)
        {
            return Calls(kind, tag).Any(condition);
        }

        private void Add(OpcCall call)
        {
            lock (_calls)
                _calls.Add(call);
        }

        public void DeviceAppeared(string tagID, int channelCount)
        {
            Add(new OpcCall { Kind = "DeviceAppeared", Tag = tagID, Channels = channelCount });
        }

        public void DeviceRemoved(string tagID)
        {
            Add(new OpcCall { Kind = "DeviceRemoved", Tag = tagID });
        }

        public bool Send(string tagID, double?[] tagValue, OPCQuality quality, DateTime arrivalTime)
        {
            Add(new OpcCall { Kind = "Send", Tag = tagID, Values = tagValue, Quality = quality, Time = arrivalTime });
            // Only the Refused tag gets false.
            return tagID != Refused;
        }

        public void Ping()
        {
        }

        public void Dispose()
        {
            _host.Close();
        }
    }
}
