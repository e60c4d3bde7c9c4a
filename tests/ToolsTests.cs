/*
 * Drives the main window's diagnostic, debug and firmware tools end to end, with each fact built
 * on a MainFormHarness that is disposed when the fact ends. The facts act by clicking menu items
 * and buttons held in private fields. They wait by pumping messages until expected text shows up
 * in an output box, in the DebugOut lines collected by DebugLines, or in a file. Modal dialogs
 * that an action opens are answered through TestSupport.Answering, with ChooseFile steering Mono's
 * file dialog and MessageText reading message boxes. Debug filters and DebugStringOut handlers
 * added for a step are removed again before the step's assertions, because DebugOut is static and
 * later facts see it too.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CalvaRa.Properties;
using VelleNix;
using VelleNix.Communications;
using Xunit;

/// <summary>
/// The facts run one at a time, since parallelization is off for the assembly; the static DebugOut
/// stream and the global Application.OpenForms list they inspect depend on that.
/// </summary>
public class ToolsTests
{
    /// <summary>
    /// Collects the debug lines of the station's two categories (the ones the program switches on)
    /// </summary>
    private sealed class DebugLines : IDisposable
    {
        /// <summary>
        /// Filled from whichever thread raises DebugStringOut, so every read and write, including a
        /// test clearing it, takes the lock on the list itself.
        /// </summary>
        internal readonly List<string> Lines = new List<string>();

        /// <summary>
        /// Subscribes at construction and unsubscribes in Dispose, so a using block bounds the
        /// capture and nothing stays attached after the fact.
        /// </summary>
        internal DebugLines()
        {
            DebugOut.DebugStringOut += Add;
        }

        /// <summary>
        /// The category argument is ignored; lines from every category that DebugOut lets through
        /// are kept.
        /// </summary>
        private void Add(string classText, string line)
        {
            lock (Lines)
                Lines.Add(line);
        }

        /// <summary>
        /// A substring match against any captured line, so a partial message such as a frame prefix
        /// counts.
        /// </summary>
        internal bool Has(string text)
        {
            lock (Lines)
                return Lines.Any(line => line.Contains(text));
        }

        public void Dispose()
        {
            DebugOut.DebugStringOut -= Add;
        }
    }

    /// <summary>
    /// An answer for a file dialog: opens the file's folder, types the path and accepts
    /// </summary>
    internal static Action<Form> ChooseFile(string path)
    {
        // Moves the view first, then fills the path, because the dialog takes no file while the
        // folder it shows is missing.
        return dialog =>
        {
            // Mono's dialog opens in the last folder it saved in the user's settings, or on the
            // desktop when that folder is gone, and takes no file while the folder it shows is missing.
            Control view = Controls(dialog).First(control => control.GetType().Name == "MWFFileView");
            // ChangeDirectory is looked up by its (object, string) signature and called through
            // reflection with a null first argument, as an event handler would be.
            view.GetType().GetMethod("ChangeDirectory", new[] { typeof(object), typeof(string) }).Invoke(view, new object[] { null, Path.GetDirectoryName(path) });
            // The first editable (DropDown) combo box in the tree is the one that receives the
            // full path.
            Controls(dialog).OfType<ComboBox>().First(box => box.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
            ((Button)dialog.AcceptButton).PerformClick();
        };
    }

    /// <summary>
    /// Walks the tree depth first: each child comes before its own descendants, and the parent
    /// itself is left out.
    /// </summary>
    private static IEnumerable<Control> Controls(Control parent)
    {
        return parent.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(Controls(child)));
    }

    /// <summary>
    /// Reads the main form's private ManagerList; the facts index it to reach the first station and
    /// its first beacon.
    /// </summary>
    private static BindingList<MiWiManager> Managers(MainFormHarness main)
    {
        return TestSupport.Get<BindingList<MiWiManager>>(main.Form, "ManagerList");
    }

    /// <summary>
    /// Always writes to the same image.hex in the folder, overwriting any earlier copy, and returns
    /// its path.
    /// </summary>
    private static string HexFile(string folder)
    {
        string path = Path.Combine(folder, "image.hex");
        File.WriteAllLines(path, new[] { ":0400000001020304F2", ":02000400000AF0", ":03001000050607DB", ":00000001FF" });
        return path;
    }

    [Fact]
    public void NetworkDiagnosticsToolsReportTheirResults()
    {
        using (DebugLines debug = new DebugLines())
        using (MainFormHarness main = new MainFormHarness())
        {
            main.Click("NetworkDiagnostics_Click");
            NetworkDiagnosticsForm form = Application.OpenForms.OfType<NetworkDiagnosticsForm>().Last();
            Assert.Equal("Station 0x0000 on COM3 (rev 1.2)", TestSupport.Get<ComboBox>(form, "cbComPort").Text);
            DataGridView beacons = TestSupport.Get<DataGridView>(form, "dgvBeaconList");
            Assert.Equal(2, beacons.Rows.Count);
            Assert.Equal(DataGridViewAutoSizeColumnsMode.AllCellsExceptHeader, beacons.AutoSizeColumnsMode);
            TextBox output = TestSupport.Get<TextBox>(form, "txtOutputText");
            // Each tool's result: a line in the output box, or the frame the station puts on the air.
            void Reports(string text, Action action)
            {
                action();
                // Either source counts, because some tools only put a frame on the air and write
                // nothing to the output box; each waits at most 15 seconds.
                TestSupport.PumpUntil(() => output.Text.Contains(text) || debug.Has(text), 15000);
            }
            Action<string> item = name => TestSupport.Get<ToolStripMenuItem>(form, name).PerformClick();
            Action<string> button = name => TestSupport.Get<Button>(form, name).PerformClick();

            // The first beacon: its loggers and, on its own tab, its routes.
            beacons.ClearSelection();
            // Clearing first leaves exactly one row selected, so the tools below act on the first
            // beacon.
            beacons.Rows[0].Selected = true;
            TabControl tabs = TestSupport.Get<TabControl>(form, "tabControl");
            Assert.Equal("0x0100 (PAN 0x1234) Beacon", tabs.TabPages[1].Text);
            Assert.Equal("100101, 0x0101 (PAN 0x1234), Freezer; 100103, 0x0102 (PAN 0x1234), Dock; ", TestSupport.Get<TextBox>(form, "txtBeaconText").Text);
            TextBox routes = TestSupport.Get<TextBox>(form, "txtRoutesText1");
            button("btnGetRREP");
            // Waits for the first route line; the second is asserted without waiting, since both
            // are expected in the same update.
            TestSupport.PumpUntil(() => routes.Text.Contains("0) 0x0000 via 0x0000, 1 hop"));
            Assert.Contains("1) 0x0200 via 0x0200, 1 hop", routes.Text);
            // Routes that come after the selection was cleared are not shown.
            DebugOut.AddDebugFilter("SDK", true);
            lock (debug.Lines) debug.Lines.Clear();
            button("btnGetRREP");
            // The selection is cleared after the request is sent and before its reply arrives,
            // which is the case being checked.
            beacons.ClearSelection();
            TestSupport.PumpUntil(() => debug.Has("Route table of 0x0100 succeeded"));
            // Extra pumping gives the reply's handler time to run after the success line before
            // checking that it did not fail.
            TestSupport.Pump(500);
            DebugOut.AddDebugFilter("SDK", false);
            Assert.False(debug.Has("handler failed"));
            // Reselects the first beacon so every tool below targets 0x0100.
            beacons.Rows[0].Selected = true;

            Reports("Ping to 0x0100 (PAN 0x1234) succeeded.", () => item("pingBeaconToolStripMenuItem"));
            Reports("1) 0x0100", () => item("traceRouteToolStripMenuItem"));
            Assert.Contains("Trace to 0x0100 (PAN 0x1234) succeeded.  2 hops:0) 0x0000", output.Text);
            Reports("Pinged 0x0100 (PAN 0x1234) 2000 times: 2000 replies, 0% lost", () => item("pingToolStripMenuItem"));
            Reports("TX buzz for 120 s to 0x0100", () => item("buzzerToolStripMenuItem"));
            Reports("TX message to 0x0100: 00 75", () => item("lEDAndBuzzerToolStripMenuItem"));
            Reports("TX kill to 0x0100", () => item("kill"));
            Reports("TX message to 0x0100: 00 78 1E", () => item("killToolStripMenuItem"));
            Reports("TX beacon request to 0x0100", () => item("pingDevicesToolStripMenuItem"));
            Reports("TX message to 0x0100: 00 7B", () => item("sht1xTempHumidToolStripMenuItem"));
            Reports("TX message to 0x0100: 12 31 02 00 00 00 00 00 10 01 00", () => item("sht1xModuleToolStripMenuItem"));
            // Clearing here matters: the ping line from the first ping tool would otherwise
            // satisfy the next wait at once.
            output.Clear();
            Reports("Ping to 0x0100 (PAN 0x1234) succeeded.", () => item("pingRFC1000DevicesToolStripMenuItem"));
            // Timestamp notes the text beside the debug record and tells the beacons.
            TestSupport.Get<TextBox>(form, "txtTimestamp").Text = main.Folder;
            Reports("TX broadcast: 12 49", () => button("btnTimestamp"));
            // The timestamp note is read from DEBUGINFO.txt in the same folder as the logger's
            // file.
            Assert.Contains("RECV ::     :: '" + main.Folder + "'", File.ReadAllText(Path.Combine(Path.GetDirectoryName(Logger.GetFilePath()), "DEBUGINFO.txt")));
            // Answering returns only after its single answer is used, and Reports then waits for
            // the text frame.
            Reports("TX text 'hello' to 0x0100", () => TestSupport.Answering(() => item("sendMessageToolStripMenuItem"), dialog =>
            {
                TestSupport.Get<TextBox>(dialog, "inputTextBox").Text = "hello";
                dialog.AcceptButton.PerformClick();
            }));
            string file = Path.Combine(main.Folder, "notes.txt");
            // The expected report names two packets, so these 100 zero bytes must be split across
            // two sends.
            File.WriteAllBytes(file, new byte[100]);
            Reports("Sent packet 2 of 2 of notes.txt to 0x0100", () => TestSupport.Answering(() => item("dataCollectionTypeToolStripMenuItem"), ChooseFile(file)));
            Reports("Bootloader success!", () => TestSupport.Answering(() => item("bootloadToolStripMenuItem"), ChooseFile(HexFile(main.Folder))));
            Reports("Routes cleared", () => button("btnClearRoutes"));
            Assert.Empty(Managers(main)[0].NetworkBeacons[0].RREPs);
            Reports("Discovered Routes", () => button("btnTreeScan2"));
            // The second beacon's line can arrive after the "Discovered Routes" line, so it is
            // waited for separately.
            TestSupport.PumpUntil(() => output.Text.Contains("0x0200 (PAN 0x1234) - "));
            Assert.Contains("0x0100 (PAN 0x1234) - ", output.Text);
            Assert.Contains(":->0x0100 (PAN 0x1234):->0x0200 (PAN 0x1234)", output.Text);
            // A second scan started while the first runs leaves the first one's results whole.
            DebugOut.AddDebugFilter(Strings.TreeScanLog, true);
            List<Thread> scans = new List<Thread>();
            ManualResetEvent[] gates = { new ManualResetEvent(false), new ManualResetEvent(false) };
            // Blocks each scan thread at its first "About to trace" line, on a gate matching the
            // order in which the threads arrived.
            DebugOut.GenericStringDelegate hold = (category, line) =>
            {
                int index;
                lock (scans)
                {
                    // A thread already registered passes through, so a released scan is not
                    // stopped again at its later traces.
                    if (!line.StartsWith("About to trace") || scans.Contains(Thread.CurrentThread))
                        return;
                    scans.Add(Thread.CurrentThread);
                    index = scans.Count - 1;
                }
                // Waits outside the lock, so the second scan can register while the first is held.
                gates[index].WaitOne();
            };
            DebugOut.DebugStringOut += hold;
            output.Clear();
            button("btnTreeScan2");
            // Both scans are held before either is released; releasing the first alone then shows
            // whether the second disturbs its results.
            TestSupport.PumpUntil(() => scans.Count == 1);
            button("btnTreeScan2");
            TestSupport.PumpUntil(() => scans.Count == 2);
            gates[0].Set();
            TestSupport.PumpUntil(() => output.Text.Contains("Discovered Routes"));
            string first = output.Text;
            gates[1].Set();
            // The second scan's output is appended after the first's captured text.
            TestSupport.PumpUntil(() => output.Text.Length > first.Length);
            DebugOut.DebugStringOut -= hold;
            DebugOut.AddDebugFilter(Strings.TreeScanLog, false);
            Assert.Matches("0x0100 \\(PAN 0x1234\\) - .*:->0x0100", first);
            form.Close();
        }
    }

    [Fact]
    public void StationPacketsAreAnsweredShownAndReceived()
    {
        using (MainFormHarness main = new MainFormHarness(withPackets: true))
        {
            string saved = Path.Combine(main.Folder, "received.log");
            string offer = null, message = null, caption = null;
            // Sorts dialogs by kind: no message text means the file dialog, an "offers" message is
            // accepted with Yes, and any other message is recorded and closed with OK.
            Action<Form> answer = dialog =>
            {
                string text = TestSupport.MessageText(dialog);
                if (text == null)
                {
                    ChooseFile(saved)(dialog);
                    return;
                }
                if (text.Contains("offers"))
                {
                    offer = text;
                    dialog.DialogResult = DialogResult.Yes;
                    return;
                }
                message = text;
                caption = dialog.Text;
                dialog.DialogResult = DialogResult.OK;
            };
            // The text message, the file offer and the dialog that saves the received file.
            TestSupport.Answering(() => { }, answer, answer, answer);

            Assert.Equal("Beacon 0x0200 restarted", message);
            Assert.Equal("843920030" + "0x0200 (PAN 0x1234)", caption);
            // The diagnostic offer opened the diagnostics window, which asked and received the file.
            Assert.Equal("Beacon 0x0100 (PAN 0x1234) offers the file trace.log (1024 bytes). Receive it?", offer);
            NetworkDiagnosticsForm form = Application.OpenForms.OfType<NetworkDiagnosticsForm>().Last();
            TestSupport.PumpUntil(() => TestSupport.Get<TextBox>(form, "txtOutputText").Text.Contains("Received file trace.log."));
            byte[] bytes = File.ReadAllBytes(saved);
            Assert.Equal(1024, bytes.Length);
            // Only the first 18 bytes are compared; the received content begins with the file name
            // twice.
            Assert.Equal("trace.logtrace.log", System.Text.Encoding.ASCII.GetString(bytes, 0, 18));
            form.Close();
        }
    }

    [Fact]
    public void DebugLogRecordDebugResetRadiosAndTheShutdownOnADriverError()
    {
        string log = Logger.GetFilePath();
        // Deleting the log first makes its absence prove that nothing is recorded while
        // RecordDebug is off.
        File.Delete(log);
        using (MainFormHarness main = new MainFormHarness())
        {
            main.Click("OnClick_DebugMenuItem");
            DebugLogForm window = Application.OpenForms.OfType<DebugLogForm>().Last();
            TextBox shown = TestSupport.Get<TextBox>(window, "logTextBox");
            // Puts a null entry in the route list so it is non-empty; its emptiness after the
            // reset shows the reset cleared it.
            Managers(main)[0].NetworkBeacons[0].RREPs[0] = null;
            main.Click("ResetRadios_Clicked");
            // The reset radio forgets its routes; the debug window shows it live; nothing is recorded.
            Assert.Empty(Managers(main)[0].NetworkBeacons[0].RREPs);
            TestSupport.PumpUntil(() => shown.Text.Contains("843908296: Radio of COM3 reset"));
            Assert.False(File.Exists(log));

            ToolStripMenuItem record = TestSupport.Get<ToolStripMenuItem>(main.Form, "RecordDebug");
            record.PerformClick();
            Assert.True(record.Checked && Settings.Default.RecordDebug);
            main.Click("ResetRadios_Clicked");
            Assert.Contains(" 843908296: Radio of COM3 reset", File.ReadAllText(log));
            record.PerformClick();
            Assert.False(record.Checked || Settings.Default.RecordDebug);
            long length = new FileInfo(log).Length;
            main.Click("ResetRadios_Clicked");
            // An unchanged length shows that recording stopped once the item was unchecked.
            Assert.Equal(length, new FileInfo(log).Length);
            window.Close();

            // A driver error: the exception is recorded, the program says so and closes without
            // asking, and the closing station is not detached.
            TestSupport.Answering(() => TestSupport.Call(main.Form, "CommManager_ExceptionThrown", new IOException("USB link lost", 1), Managers(main)[0]), TestSupport.Reply(DialogResult.OK));
            Assert.True(Logger.IsShuttingDown());
            Assert.True(main.Form.IsDisposed);
            Assert.Contains("SI_INVALID_PARAMETER" + Environment.NewLine + "System.IO.IOException: USB link lost", File.ReadAllText(log));
        }
    }

    [Fact]
    public void FirmwareIsFlashedWithProgressAndTheModelReported()
    {
        using (MainFormHarness main = new MainFormHarness())
        {
            // The flashing with the file the dialog gives: the bar's maximum follows the image's
            // records, so the progress window closes by itself, and the model is reported.
            MiWiManager manager = Managers(main)[0];
            string report = null;
            bool progressShown = false;
            // The first modal must be the progress window and is left alone. If it were still open
            // a second later, the box's answer would reach it, and report would stay null.
            TestSupport.Answering(() => TestSupport.Call(main.Form, "FlashFirmware", manager, new BootloaderRFC1000(manager.Stream), HexFile(main.Folder)),
                progress => progressShown = progress is ProgressForm,
                box =>
                {
                    report = TestSupport.MessageText(box);
                    box.DialogResult = DialogResult.OK;
                });
            Assert.True(progressShown);
            Assert.Equal("843917249" + "1.2" + "843921176", report);
            // The station comes back.
            TestSupport.PumpUntil(() => Managers(main).Count == 1 && main.Grid.Enabled);
        }
    }
}
