/*
 * Tests the main window's logger list and commands against a test station of five listed loggers,
 * 100101 to 100105, plus an unsupported 100106 that shows up in the device log. Each test opens a
 * MainFormHarness, optionally changing the station's XML first through editStation, selects rows
 * by serial, then clicks real toolbar and menu items or calls private handlers, answering each
 * dialog in turn. Results are read back from the grid, the bound MiWiDevice objects and the device
 * log text, and several tests change Settings.Default values along the way. The private helpers at
 * the end find items, rows and menu entries by field name or serial.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using CalvaRa.Properties;
using VelleNix;
using Xunit;

/// <summary>
/// The logger jobs of the main window, run through its own buttons, menus and handlers
/// </summary>
public class LoggerTests
{
    [Fact]
    public void ListFiltersHidesNotMineKeepsSortAndSelection()
    {
        using (MainFormHarness main = new MainFormHarness())
        {
            // The list starts sorted by column 2, in ascending order.
            Assert.Equal(2, main.Grid.SortedColumn.Index);
            main.Select("100102");

            // Ctrl+F goes through the form's own OnKeyDown, which marks the key as handled.
            KeyEventArgs ctrlF = new KeyEventArgs(Keys.Control | Keys.F);
            TestSupport.Call(main.Form, "OnKeyDown", ctrlF);
            Assert.True(ctrlF.SuppressKeyPress);
            ToolStripTextBox filter = TestSupport.Get<ToolStripTextBox>(main.Form, "filterTextBox");
            Assert.Equal(100, filter.Width);
            filter.Text = "L";
            // Shown sorts the serials, so expected arrays are ascending whatever the grid's sort.
            Assert.Equal(new[] { "100102", "100104", "100105" }, Shown(main));
            filter.Text = string.Empty;
            // Clearing the filter brings back all five rows without losing the sort column or
            // direction.
            Assert.Equal(5, main.Grid.Rows.Count);
            Assert.Equal(2, main.Grid.SortedColumn.Index);
            Assert.Equal(SortOrder.Ascending, main.Grid.SortOrder);
            // Messages are pumped before the selection is read, so that work queued by the filter
            // change has run.
            TestSupport.Pump(100);
            Assert.Equal(new[] { "100102" }, Selected(main));
            // Sorting the list moves the selection with its logger.
            TestSupport.Get<BindingSource>(main.Form, "bindingSource").Sort = "SerialNumber DESC";
            TestSupport.Pump(100);
            Assert.Equal(new[] { "100102" }, Selected(main));

            // Searching by serial only: the first option off, through its own click.
            CheckBoxHost options = TestSupport.Get<CheckBoxHost>(main.Form, "searchOptions");
            // Setting the box from code does not run its handler, so the click handler is called
            // directly; with serial search alone, 0104 finds 100104 and L finds nothing.
            options.SetFirstChecked(false);
            TestSupport.Call(options, "StopOnFull_Click", options, EventArgs.Empty);
            filter.Text = "0104";
            Assert.Equal(new[] { "100104" }, Shown(main));
            filter.Text = "L";
            Assert.Empty(Shown(main));
            filter.Text = string.Empty;

            // The toolbar button and the HideNotMine menu item stay in step both ways; hiding
            // leaves the two loggers this station owns.
            Item(main, "HideNotMineToolbar").PerformClick();
            Assert.True(TestSupport.Get<ToolStripMenuItem>(main.Form, "HideNotMine").Checked);
            Assert.Equal(new[] { "100101", "100102" }, Shown(main));
            TestSupport.Get<ToolStripMenuItem>(main.Form, "HideNotMine").PerformClick();
            Assert.False(((ToolStripButton)Item(main, "HideNotMineToolbar")).Checked);
            Assert.Equal(5, main.Grid.Rows.Count);
        }
    }

    [Fact]
    public void ContextMenuOffersWhatTheSelectionAllows()
    {
        using (MainFormHarness main = new MainFormHarness())
        {
            // Both selected loggers belong to this station, so the menu offers their actions but
            // not claim or keep.
            main.Select("100101", "100102");
            RightClick(main, "100102");
            Assert.Equal(new[] { "contextDownload", "contextStop", "contextStart", "contextRelease", "contextForceOffline", "contextChangeId" }, MenuShown(main));

            // A right click on an unselected row selects it alone.
            RightClick(main, "100103");
            Assert.Equal(new[] { "100103" }, Selected(main));
            // An unowned logger offers only claim, and claiming it needs no dialog answer.
            Assert.Equal(new[] { "contextClaim" }, MenuShown(main));
            TestSupport.Answering(() => TestSupport.Get<ToolStripMenuItem>(main.Form, "contextClaim").PerformClick());
            TestSupport.PumpUntil(() => main.Device("100103").IsMine);
        }
    }

    [Fact]
    public void ClaimAsksForLoggersOfOtherStations()
    {
        using (MainFormHarness main = new MainFormHarness(editStation: document =>
        {
            // Station edit: 100104 gets another owner, and a copy of 100105 becomes 100107 with
            // its own ID and address.
            Logger(document, "100104").SetAttributeValue("owner", "other");
            XElement porch = new XElement(Logger(document, "100105"));
            porch.SetAttributeValue("serial", "100107");
            porch.SetAttributeValue("id", "Porch");
            porch.SetAttributeValue("address", "0x0003");
            document.Root.Add(porch);
        }))
        {
            // Claiming 100103 and 100105 takes a single Yes answer.
            main.Select("100103", "100105");
            TestSupport.Answering(() => Item(main, "claimButton").PerformClick(), TestSupport.Reply(DialogResult.Yes));
            TestSupport.PumpUntil(() => main.Device("100103").IsMine && main.Device("100105").IsMine);

            main.Select("100104", "100107");
            // For 100104 and 100107 the claim opens a dialog; its ignore button leaves both
            // unclaimed after half a second, and its retry button claims both.
            TestSupport.Answering(() => Item(main, "claimButton").PerformClick(), TestSupport.Click("ignoreButton"));
            TestSupport.Pump(500);
            Assert.False(main.Device("100104").IsMine || main.Device("100107").IsMine);

            TestSupport.Answering(() => Item(main, "claimButton").PerformClick(), TestSupport.Click("retryButton"));
            TestSupport.PumpUntil(() => main.Device("100104").IsMine && main.Device("100107").IsMine);
        }
    }

    [Fact]
    public void ReleaseAndForceOffline()
    {
        using (MainFormHarness main = new MainFormHarness())
        {
            main.Select("100102");
            TestSupport.Answering(() => Item(main, "releaseButton").PerformClick());
            // Release needs no answer; afterwards the logger belongs to no manager.
            TestSupport.PumpUntil(() => main.Device("100102").BelongsTo == MiWiDevice.enumOwner.NoManager);

            main.Select("100101");
            // Answering No leaves the logger's COM connection up.
            TestSupport.Answering(() => Item(main, "forceOfflineButton").PerformClick(), TestSupport.Reply(DialogResult.No));
            TestSupport.Pump(300);
            Assert.True(main.Device("100101").COMConnected);
            TestSupport.Answering(() => Item(main, "forceOfflineButton").PerformClick(), TestSupport.Reply(DialogResult.Yes));
            // Yes turns the row gray and marks the logger Offline.
            TestSupport.PumpUntil(() => Row(main, "100101").DefaultCellStyle.BackColor == Color.Gray);
            Assert.Equal(enumDeviceOnlineStatus.Offline, main.Device("100101").OnlineStatus);
        }
    }

    [Fact]
    public void StartAsksAboutBatteryAndSkippedLoggersThenStartsAtTheChosenRates()
    {
        using (MainFormHarness main = new MainFormHarness())
        {
            // 100103 is claimed first so that all three selected loggers belong to this station.
            main.Select("100103");
            TestSupport.Answering(() => Item(main, "claimButton").PerformClick());
            TestSupport.PumpUntil(() => main.Device("100103").IsMine);

            main.Select("100101", "100102", "100103");
            // Answers in order: Yes and OK to the two questions before the rate dialog, then the
            // rate dialog, whose list must match 100102's supported rates; it picks 5 s, the
            // override start and a start slider at 100.
            TestSupport.Answering(() => Item(main, "startButton").PerformClick(),
                TestSupport.Reply(DialogResult.Yes),
                TestSupport.Reply(DialogResult.OK),
                dialog =>
                {
                    ComboBox rates = TestSupport.Get<ComboBox>(dialog, "cmbReadingRate");
                    Assert.Equal(main.Device("100102").SupportedReadingRates.Select(rate => rate.Seconds), rates.Items.Cast<Device.ReadingRateInfo>().Select(rate => rate.Seconds));
                    rates.SelectedItem = rates.Items.Cast<Device.ReadingRateInfo>().Single(rate => rate.Seconds == 5);
                    TestSupport.Get<RadioButton>(dialog, "rdoOverride").Checked = true;
                    TestSupport.Get<TrackBar>(dialog, "tbStart").Value = 100;
                    TestSupport.Get<Button>(dialog, "OkBtn").PerformClick();
                });

            foreach (string serial in new[] { "100102", "100103" })
            {
                MiWiDevice device = main.Device(serial);
                TestSupport.PumpUntil(() => device.OnlineStatus == enumDeviceOnlineStatus.LoggingStarted);
                Assert.Equal(5, device.ReadingRate.Seconds);
            }
            // 100101 is already logging, as the stop test shows, so it is skipped and keeps its 10
            // s rate.
            Assert.Equal(10, main.Device("100101").ReadingRate.Seconds);
        }
    }

    [Fact]
    public void ReadingRateDialogWarnsWhenMoreThanTenLoggersShareASecond()
    {
        using (MainFormHarness main = new MainFormHarness(editStation: document =>
        {
            // Ten copies of 100102, serials 100201 to 100210, give eleven stopped loggers of this
            // station.
            for (int i = 1; i <= 10; i++)
            {
                XElement copy = new XElement(Logger(document, "100102"));
                copy.SetAttributeValue("serial", (100200 + i).ToString());
                document.Root.Add(copy);
            }
        }))
        {
            string[] stopped = main.Devices.Where(device => device.IsMine && !device.IsRunning).Select(device => device.SerialNumber).ToArray();
            Assert.Equal(11, stopped.Length);
            main.Select(stopped);
            List<string> warnings = new List<string>();
            // The OK click is posted with BeginInvoke so it runs once the rate dialog's own
            // message loop is running.
            Action<Form> ok = dialog => dialog.BeginInvoke(new MethodInvoker(() => TestSupport.Get<Button>(dialog, "OkBtn").PerformClick()));
            // Rate dialog and warning alternate: the first warning is answered No, which brings
            // the rate dialog back, and the second is answered Yes, which starts all eleven.
            TestSupport.Answering(() => Item(main, "startButton").PerformClick(),
                ok,
                dialog => { warnings.Add(TestSupport.MessageText(dialog)); dialog.DialogResult = DialogResult.No; },
                ok,
                dialog => { warnings.Add(TestSupport.MessageText(dialog)); dialog.DialogResult = DialogResult.Yes; });

            Assert.Contains("2 seconds", warnings[0]);
            foreach (string serial in stopped)
                TestSupport.PumpUntil(() => main.Device(serial).OnlineStatus == enumDeviceOnlineStatus.LoggingStarted);
            // The automatic start rate for one second at the default 50 %.
            Assert.Equal(14, main.Device("100102").WirelessStatus.SlowUpdateInterval);

            // Too many loggers for any listed rate: the warning comes all the same.
            using (ReadingRateDialog many = new ReadingRateDialog(Enumerable.Repeat(main.Device("100102"), 7000).ToList(), true))
                TestSupport.Answering(() => TestSupport.Call(many, "OkBtn_Click", null, EventArgs.Empty), TestSupport.Reply(DialogResult.No));
        }
    }

    [Fact]
    public void StopAsksFirstWhenConfirmStopIsSet()
    {
        using (MainFormHarness main = new MainFormHarness())
        {
            // ConfirmStop is a saved setting; with it on, the No answer keeps 100101 logging.
            Settings.Default.ConfirmStop = true;
            main.Select("100101");
            TestSupport.Answering(() => Item(main, "stopButton").PerformClick(), TestSupport.Reply(DialogResult.No));
            TestSupport.Pump(300);
            Assert.True(main.Device("100101").IsRunning);

            Settings.Default.ConfirmStop = false;
            // With it off, stopping opens no dialog.
            TestSupport.Answering(() => Item(main, "stopButton").PerformClick());
            TestSupport.PumpUntil(() => main.Device("100101").OnlineStatus == enumDeviceOnlineStatus.LoggingStopped);
        }
    }

    [Fact]
    public void DownloadListsWhatItCannotDownloadAndSavesTheRestAsCsv()
    {
        using (MainFormHarness main = new MainFormHarness(editStation: document =>
        {
            // Station edit: 100103 and 100104 belong to this station as well.
            Logger(document, "100103").SetAttributeValue("owner", "mine");
            Logger(document, "100104").SetAttributeValue("owner", "mine");
        }))
        {
            main.Device("100101").IsWrapEnabled = true;
            main.Select("100101", "100102", "100103", "100104", "100105");
            string message = null;
            // The only dialog is the list of loggers that cannot be downloaded; its text is kept
            // and OK closes it.
            TestSupport.Answering(() =>
            {
                // A logger busy with a command is not ready.
                main.Device("100103").Refresh();
                Item(main, "downloadButton").PerformClick();
            },
            dialog => { message = TestSupport.MessageText(dialog); dialog.DialogResult = DialogResult.OK; });

            // Each expected text must appear in that message, and the two checks below tell the
            // two longer texts apart.
            foreach (string expected in new[] { "843922944100105843922992", "843923000100103843922992", "843922851100104843922992", "843922773100101843922992" })
                Assert.Contains(expected, message);
            Assert.Contains("4843922704", message);
            Assert.DoesNotContain("5843922704", message);

            // The path separators and the extension are hidden strings: the file lands beside the
            // autosave folder, with the key texts in its name.
            string pattern = Path.GetFileName(main.Folder) + "843913154100102843913154Lab *843920506";
            string[] files = null;
            // The * in the pattern matches any text between the fixed parts of the name; the wait
            // ends once exactly one matching file exists and is not empty.
            TestSupport.PumpUntil(() => (files = Directory.GetFiles(Path.GetDirectoryName(main.Folder), pattern)).Length == 1 && new FileInfo(files[0]).Length > 0);
            string[] lines = File.ReadAllLines(files[0]);
            // The file is removed before the assertions, so a failing check does not leave it
            // behind.
            File.Delete(files[0]);
            Assert.StartsWith("Time,Temperature", lines[0]);
            // One header line plus one line per reading.
            Assert.Equal(main.Device("100102").Readings + 1, lines.Length);
        }
    }

    [Fact]
    public void ChangeIdByEditingTheCellOrForSeveralLoggersAtOnce()
    {
        using (MainFormHarness main = new MainFormHarness())
        {
            SelectionAwareGrid grid = main.Grid;
            // Double-clicking the ID cell (column 2) of 100105, which this station does not own,
            // must not start editing.
            TestSupport.Call(grid, "OnCellDoubleClick", new DataGridViewCellEventArgs(2, Row(main, "100105").Index));
            Assert.False(grid.IsCurrentCellInEditMode);

            TestSupport.Call(grid, "OnCellDoubleClick", new DataGridViewCellEventArgs(2, Row(main, "100102").Index));
            Assert.True(grid.IsCurrentCellInEditMode);
            grid.EditingControl.Text = string.Empty;
            // An empty ID is refused, so EndEdit returns false.
            Assert.False(grid.EndEdit());
            grid.EditingControl.Text = "Fridge";
            Assert.True(grid.EndEdit());
            TestSupport.PumpUntil(() => main.Device("100102").ID == "Fridge");

            main.Select("100101", "100102");
            RightClick(main, "100101");
            ToolStripMenuItem changeId = TestSupport.Get<ToolStripMenuItem>(main.Form, "contextChangeId");
            // For several loggers an input dialog asks for the ID: an empty one brings a message
            // answered OK and changes nothing, then Store is applied to both.
            TestSupport.Answering(() => changeId.PerformClick(), TypeId(string.Empty), TestSupport.Reply(DialogResult.OK));
            TestSupport.Answering(() => changeId.PerformClick(), TypeId("Store"));
            TestSupport.PumpUntil(() => main.Device("100101").ID == "Store" && main.Device("100102").ID == "Store");
        }
    }

    [Fact]
    public void OfflineLoggerTurnsGrayCanBeKeptOrCleared()
    {
        using (MainFormHarness main = new MainFormHarness())
        {
            // With both warning settings on, each logger going offline is written to the device
            // log.
            Settings.Default.ShowWarnings = Settings.Default.WarningOffline = true;
            foreach (string serial in new[] { "100102", "100101" })
            {
                main.Select(serial);
                TestSupport.Answering(() => Item(main, "forceOfflineButton").PerformClick(), TestSupport.Reply(DialogResult.Yes));
                TestSupport.PumpUntil(() => Row(main, serial).DefaultCellStyle.BackColor == Color.Gray);
                // A gray row is also taken out of the selection.
                Assert.False(Row(main, serial).Selected);
            }
            TestSupport.PumpUntil(() => LogText(main).Contains("100101"));
            Assert.Contains("100102", LogText(main));

            RightClick(main, "100102");
            // A gray row's menu offers only keep; 100102 is kept.
            Assert.Equal(new[] { "contextKeepDevice" }, MenuShown(main));
            TestSupport.Get<ToolStripMenuItem>(main.Form, "contextKeepDevice").PerformClick();
            main.Select("100103");
            Assert.True(Item(main, "clearOfflineButton").Enabled);
            // Clearing offline rows drops 100101 but not the kept 100102, and the selection stays
            // on 100103.
            Item(main, "clearOfflineButton").PerformClick();

            Assert.DoesNotContain("100101", Shown(main));
            Assert.Contains("100102", Shown(main));
            TestSupport.Pump(100);
            Assert.Equal(new[] { "100103" }, Selected(main));
        }
    }

    [Fact]
    public void RefreshReannouncesBehindAProgressWindowAndKillAllAsksFirst()
    {
        using (MainFormHarness main = new MainFormHarness())
        {
            main.Select("100102");
            bool progressShown = false;
            // A WinForms timer ticks only while the UI thread pumps messages, so it records a
            // TimedProgressForm open during the click; PerformClick returns only after the
            // refresh.
            Timer watch = new Timer { Interval = 50 };
            watch.Tick += (sender, e) => progressShown |= Application.OpenForms.OfType<TimedProgressForm>().Any();
            watch.Start();
            Item(main, "refreshButton").PerformClick();
            watch.Dispose();
            Assert.True(progressShown);
            // After the refresh the grid is enabled again, shows all five rows and has no
            // selection.
            Assert.True(main.Grid.Enabled);
            Assert.Equal(5, main.Grid.Rows.Count);
            Assert.Empty(Selected(main));

            // Loggers the station's thread reports again leave the grid in step with the list.
            MiWiDevice[] again = main.Devices.Take(2).ToArray();
            // A second thread reports two listed loggers again after 100 ms; the grid must still
            // have one row per entry of BindList.
            System.Threading.Thread station = new System.Threading.Thread(() =>
            {
                System.Threading.Thread.Sleep(100);
                Array.ForEach(again, device => TestSupport.Call(main.Form, "Manager_LoggerAttached", device));
            });
            station.Start();
            TestSupport.PumpUntil(() => !station.IsAlive);
            Assert.Equal(TestSupport.Get<SortableBindingList<MiWiDevice>>(main.Form, "BindList").Count, main.Grid.Rows.Count);

            // Killing all loggers asks first, and after Yes every row turns gray.
            TestSupport.Answering(() => Item(main, "killAllButton").PerformClick(), TestSupport.Reply(DialogResult.Yes));
            TestSupport.PumpUntil(() => main.Grid.Rows.Cast<DataGridViewRow>().All(row => row.DefaultCellStyle.BackColor == Color.Gray));
        }
    }

    [Fact]
    public void AlarmOfAStartedLoggerIsWrittenToTheDeviceLog()
    {
        // Only 100104 is made this station's; started with the rate dialog's OK, its temperature
        // must reach the device log as above the alarm limit 25 within 15 s.
        using (MainFormHarness main = new MainFormHarness(editStation: document => Logger(document, "100104").SetAttributeValue("owner", "mine")))
        {
            main.Select("100104");
            TestSupport.Answering(() => Item(main, "startButton").PerformClick(), TestSupport.Click("OkBtn"));
            TestSupport.PumpUntil(() => LogText(main).Contains("Cooler (100104): Temperature"), 15000);
            Assert.Contains("is above the alarm limit 25", LogText(main));
        }
    }

    [Fact]
    public void UnsupportedLoggerIsListedOnceInTheDeviceLog()
    {
        using (MainFormHarness main = new MainFormHarness())
        {
            // The unsupported 100106 is logged at start; after a refresh and half a second it must
            // still appear once, counted as the split pieces minus one.
            TestSupport.PumpUntil(() => LogText(main).Contains("100106"));
            TestSupport.Get<ToolStripMenuItem>(main.Form, "refreshMenuItem").PerformClick();
            TestSupport.Pump(500);
            Assert.Equal(1, LogText(main).Split(new[] { "100106" }, StringSplitOptions.None).Length - 1);
        }
    }

    [Fact]
    public void ExitAsksWhileALoggerLogsThenSavesTheWindowSettings()
    {
        using (MainFormHarness main = new MainFormHarness())
        {
            // HideNotMine is switched on here, and its saved value is read back at the end.
            Item(main, "HideNotMineToolbar").PerformClick();
            ToolStripMenuItem exit = TestSupport.Get<ToolStripMenuItem>(main.Form, "exitMenuItem");
            // The exit question, answered No, keeps the form open.
            TestSupport.Answering(() => exit.PerformClick(), TestSupport.Reply(DialogResult.No));
            Assert.False(main.Form.IsDisposed);

            main.Select("100101");
            TestSupport.Answering(() => exit.PerformClick(), TestSupport.Reply(DialogResult.Yes));
            Assert.True(main.Form.IsDisposed);
            // Reload reads the stored settings, so HideNotMine being true shows exit saved them.
            Settings.Default.Reload();
            Assert.True(Settings.Default.HideNotMine);
        }
    }

    /// <summary>
    /// The flags for 100102 and 100103 together add up to 32 + 4 + 16 + 1 = 53; no selection gives
    /// 0.
    /// </summary>
    [Theory]
    [InlineData("", 0)]
    [InlineData("100102,100103", 32 | 4 | 16 | 1)]
    public void DeviceStateFollowsTheSelection(string serials, int expected)
    {
        using (MainFormHarness main = new MainFormHarness())
        {
            // RemoveEmptyEntries turns the empty case into no serials, so nothing is selected.
            main.Select(serials.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
            Assert.Equal(expected, Convert.ToInt32(TestSupport.Call(main.Form, "GetDeviceState")));
        }
    }

    [Fact]
    public void FilterByIdAloneDoesNotMatchTheSerial()
    {
        using (MainFormHarness main = new MainFormHarness())
        {
            // With the second option off only IDs are searched; 10010 is in every serial but
            // matches no ID.
            TestSupport.Get<CheckBoxHost>(main.Form, "searchOptions").SetSecondChecked(false);
            TestSupport.Get<ToolStripTextBox>(main.Form, "filterTextBox").Text = "10010";
            Assert.Empty(Shown(main));
        }
    }

    [Fact]
    public void OfflineTimeoutDropsMissingLoggersOnlyWhenTheirTimeIsUp()
    {
        using (MainFormHarness main = new MainFormHarness())
        {
            // With -1 the tick below keeps every missing logger listed.
            Settings.Default.OfflineTimeoutMinutes = -1;
            foreach (string serial in new[] { "100103", "100104" })
                main.Device(serial).ForceOffline();
            Dictionary<MiWiDevice, DateTime> missing = TestSupport.Get<Dictionary<MiWiDevice, DateTime>>(main.Form, "missingDevices");
            // Waits until the form has put both forced-offline loggers into its missingDevices
            // map.
            TestSupport.PumpUntil(() => missing.Count == 2);
            // Locks the same dictionary object the form holds, then backdates 100103 by 11 minutes
            // and 100104 by 9.
            lock (missing)
            {
                missing[main.Device("100103")] = DateTime.Now.AddMinutes(-11);
                missing[main.Device("100104")] = DateTime.Now.AddMinutes(-9);
            }

            TestSupport.Call(main.Form, "RefreshTimer_Tick", null, EventArgs.Empty);
            Assert.Equal(5, main.Grid.Rows.Count);

            Settings.Default.OfflineTimeoutMinutes = 10;
            // With a 10-minute timeout only 100103, missing for 11 minutes, is dropped; with 0 the
            // 9-minute 100104 goes as well.
            TestSupport.Call(main.Form, "RefreshTimer_Tick", null, EventArgs.Empty);
            Assert.Equal(new[] { "100101", "100102", "100104", "100105" }, Shown(main));

            Settings.Default.OfflineTimeoutMinutes = 0;
            TestSupport.Call(main.Form, "RefreshTimer_Tick", null, EventArgs.Empty);
            Assert.Equal(new[] { "100101", "100102", "100105" }, Shown(main));
        }
    }

    private static XElement Logger(XDocument document, string serial)
    {
        // Single throws unless exactly one logger element has this serial.
        return document.Root.Elements("logger").Single(logger => (string)logger.Attribute("serial") == serial);
    }

    private static ToolStripItem Item(MainFormHarness main, string field)
    {
        return TestSupport.Get<ToolStripItem>(main.Form, field);
    }

    private static DataGridViewRow Row(MainFormHarness main, string serial)
    {
        return main.Grid.Rows.Cast<DataGridViewRow>().Single(row => ((MiWiDevice)row.DataBoundItem).SerialNumber == serial);
    }

    private static string[] Shown(MainFormHarness main)
    {
        // Sorted, so comparisons do not depend on the grid's order.
        return main.Devices.Select(device => device.SerialNumber).OrderBy(serial => serial).ToArray();
    }

    private static string[] Selected(MainFormHarness main)
    {
        return main.Grid.SelectedRows.Cast<DataGridViewRow>().Select(row => ((MiWiDevice)row.DataBoundItem).SerialNumber).OrderBy(serial => serial).ToArray();
    }

    private static string LogText(MainFormHarness main)
    {
        DeviceLogForm log = TestSupport.Get<DeviceLogForm>(main.Form, "deviceLogForm");
        // The log form field is null until the log window exists, and the text is then empty.
        return log == null ? string.Empty : TestSupport.Get<RichTextBox>(log, "logTextBox").Text;
    }

    /// <summary>
    /// Fills the input dialog's text box and sets DialogResult to OK, which closes a modal dialog.
    /// </summary>
    private static Action<Form> TypeId(string id)
    {
        return dialog =>
        {
            TestSupport.Get<TextBox>(dialog, "inputTextBox").Text = id;
            dialog.DialogResult = DialogResult.OK;
        };
    }

    /// <summary>
    /// Right-clicks the logger's row with the pointer over it, as the user does
    /// </summary>
    private static void RightClick(MainFormHarness main, string serial)
    {
        SelectionAwareGrid grid = main.Grid;
        // The middle of the row's ID cell in grid coordinates; the real cursor is moved there in
        // screen coordinates, and the same point goes into the mouse arguments.
        Rectangle cell = grid.GetCellDisplayRectangle(2, Row(main, serial).Index, false);
        Point point = new Point(cell.X + cell.Width / 2, cell.Y + cell.Height / 2);
        Cursor.Position = grid.PointToScreen(point);
        MouseEventArgs click = new MouseEventArgs(MouseButtons.Right, 1, point.X, point.Y, 0);
        TestSupport.Call(grid, "OnMouseDown", click);
        TestSupport.Call(grid, "OnMouseUp", click);
        // Pumps messages so the context menu can open.
        TestSupport.Pump(100);
    }

    /// <summary>
    /// The context menu items shown, in menu order; closes the menu
    /// </summary>
    private static string[] MenuShown(MainFormHarness main)
    {
        ContextMenuStrip menu = TestSupport.Get<ContextMenuStrip>(main.Form, "deviceContextMenu");
        // Fixed list in menu order; ToolStripItem.Visible is false while its menu is closed, so
        // this must run after RightClick has opened it.
        string[] shown = new[] { "contextDownload", "contextStop", "contextStart", "contextClaim", "contextRelease", "contextForceOffline", "contextKeepDevice", "contextChangeId" }
            .Where(field => TestSupport.Get<ToolStripItem>(main.Form, field).Visible).ToArray();
        menu.Close(ToolStripDropDownCloseReason.ItemClicked);
        return shown;
    }
}
