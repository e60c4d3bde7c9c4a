using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using CalvaRa.Properties;
using VelleNix;
using Xunit;

public class StatusTests
{
    /// <summary>
    /// The status window stand-in, there while STATUS_WINDOW_LOG names its log
    /// </summary>
    private sealed class StatusWindow : IDisposable
    {
        internal readonly string Log = Path.Combine(TestSupport.NewTempDirectory(), "status.log");

        internal StatusWindow()
        {
            Environment.SetEnvironmentVariable("STATUS_WINDOW_LOG", Log);
        }

        internal string[] Lines
        {
            get { return File.Exists(Log) ? File.ReadAllLines(Log) : new string[0]; }
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("STATUS_WINDOW_LOG", null);
        }
    }

    /// <summary>
    /// The log line the stand-in writes for a message
    /// </summary>
    private static string Line(WindowMessenger.MessageKind kind, IEnumerable<byte> bytes)
    {
        return "kind=" + (uint)kind + " length=" + bytes.Count() + string.Concat(bytes.Select(b => " " + b.ToString("x2")));
    }

    private static IEnumerable<byte> Ascii(string text)
    {
        return Encoding.ASCII.GetBytes(text);
    }

    /// <summary>
    /// SaveDataset's layout: serial length, path length low and high byte, serial, path
    /// </summary>
    private static string SaveLine(string serial, string folder)
    {
        // The path separator is a hidden string: its key text stands between the parts.
        string path = folder + "843913154" + Settings.Default.AutosaveFormatDir + "843913154" + Settings.Default.AutosaveFormatFile;
        return Line(WindowMessenger.MessageKind.SaveDataset, new[] { (byte)serial.Length, (byte)path.Length, (byte)(path.Length >> 8) }.Concat(Ascii(serial)).Concat(Ascii(path)));
    }

    [Fact]
    public void FileSaveDatasetSendsTheAutosavePath()
    {
        using (StatusWindow status = new StatusWindow())
        using (MainFormHarness main = new MainFormHarness())
        {
            Settings.Default.ASSaveDataset = true;
            TestSupport.Answering(() => main.Click("Settings_Click"), TestSupport.Click("btnCancel"));
            ToolStripMenuItem item = TestSupport.Get<ToolStripMenuItem>(main.Form, "DumpStreamAS");
            Assert.True(item.Enabled);
            item.PerformClick();
            Assert.Equal(new[] { SaveLine(string.Empty, main.Folder) }, status.Lines);

            // A missing autosave folder is told and nothing is sent.
            Settings.Default.AutosaveDir = Path.Combine(main.Folder, "missing");
            TestSupport.Answering(() => item.PerformClick(), TestSupport.Reply(DialogResult.OK));
            Assert.Single(status.Lines);
        }
    }

    [Fact]
    public void StartAndStopSaveAndClearTheDatasetsWithTheProgressWindow()
    {
        using (StatusWindow status = new StatusWindow())
        using (MainFormHarness main = new MainFormHarness())
        using (Timer watchdog = new Timer { Interval = 10000 })
        {
            // A progress window left open would hold the test in its modal loop: the watchdog
            // closes it, and the test fails.
            bool stuck = false;
            watchdog.Tick += (sender, e) =>
            {
                stuck = true;
                ProgressForm.FinishProgress();
            };
            watchdog.Start();
            Settings.Default.ASSaveDataset = Settings.Default.ASClearDataset = true;
            Settings.Default.AutosaveFormatDir = "%SERIAL%";
            Settings.Default.AutosaveFormatFile = "%ID% %DATE%";
            MiWiDevice logger = main.Device("100102");
            main.Select("100102");
            TestSupport.Answering(() => main.Click("Start_Click"), TestSupport.Click("OkBtn"));
            // The worker sends nothing before the progress window runs, and the last step closes it.
            TestSupport.PumpUntil(() => status.Lines.Length == 2 && !ProgressForm.IsRunning() && !ProgressForm.IsActive());
            Assert.False(stuck);
            Assert.Equal(new[] { SaveLine("100102", main.Folder), Line(WindowMessenger.MessageKind.ClearDataset, new byte[] { 6 }.Concat(Ascii("100102"))) }, status.Lines);

            TestSupport.PumpUntil(() => logger.OnlineStatus == enumDeviceOnlineStatus.LoggingStarted && !logger.IsBusy);
            main.Select("100102");
            main.Click("StopSelected_Click");
            // Stopping saves and never clears.
            TestSupport.PumpUntil(() => status.Lines.Length == 3 && !ProgressForm.IsRunning() && !ProgressForm.IsActive());
            Assert.False(stuck);
            Assert.Equal(SaveLine("100102", main.Folder), status.Lines[2]);
        }
    }

    [Fact]
    public void StreamedReadingsGoOutFramedInSpacedBatches()
    {
        using (StatusWindow status = new StatusWindow())
        using (MainFormHarness main = new MainFormHarness())
        {
            ToolStripMenuItem stream = TestSupport.Get<ToolStripMenuItem>(main.Form, "GraphWhileOffline");
            stream.PerformClick();
            Assert.True(TestSupport.Get<ToolStripButton>(main.Form, "GraphWhileOfflineToolBar").Checked);
            // Logger 100101 logs every 10 seconds: its reading comes as one framed buffer.
            TestSupport.PumpUntil(() => status.Lines.Length > 0, 15000);
            stream.PerformClick();
            byte[] batch = status.Lines[0].Split(' ').Skip(2).Select(hex => Convert.ToByte(hex, 16)).ToArray();
            // Count, frame header (length low and high byte, 1), serial length and serial, ticks
            // and one value of 8 bytes each, then the two closing zero bytes.
            Assert.StartsWith("kind=1 length=29 ", status.Lines[0]);
            Assert.Equal(new byte[] { 1, 23, 0, 1, 6 }.Concat(Ascii("100101")), batch.Take(11));
            Assert.Equal(new byte[] { 0, 0 }, batch.Skip(27));

            // The public calls: a hello, then batches at least two seconds apart.
            WindowMessenger messenger = WindowMessenger.GetInstance();
            messenger.SendTestMessage();
            Assert.Equal(Line(WindowMessenger.MessageKind.CmdHello, new byte[] { 12, 34, 56 }), status.Lines[1]);
            TestSupport.Pump(2000);
            Assert.True(messenger.EnqueueRange(new List<byte[]> { new byte[] { 7 }, new byte[] { 8, 9 } }));
            TestSupport.PumpUntil(() => status.Lines.Length == 3);
            Stopwatch watch = Stopwatch.StartNew();
            Assert.True(messenger.Enqueue(new byte[] { 10 }) && messenger.Enqueue(new byte[] { 11 }));
            TestSupport.PumpUntil(() => status.Lines.Length == 4);
            Assert.InRange(watch.ElapsedMilliseconds, 1900, 3000);
            Assert.Equal(new[] { Line(WindowMessenger.MessageKind.CmdUpdateAll, new byte[] { 2, 7, 8, 9, 0, 0 }), Line(WindowMessenger.MessageKind.CmdUpdateAll, new byte[] { 2, 10, 11, 0, 0 }) }, status.Lines.Skip(2));

            // 256 buffers go out as 255 and then 1.
            Assert.True(messenger.EnqueueRange(Enumerable.Repeat(new byte[] { 1 }, 256).ToList()));
            TestSupport.PumpUntil(() => status.Lines.Length == 6);
            Assert.Equal(new[] { Line(WindowMessenger.MessageKind.CmdUpdateAll, new byte[] { 255 }.Concat(Enumerable.Repeat((byte)1, 255)).Concat(new byte[] { 0, 0 })), Line(WindowMessenger.MessageKind.CmdUpdateAll, new byte[] { 1, 1, 0, 0 }) }, status.Lines.Skip(4));

            // A buffer enqueued while the worker ends its run, after it found the queue empty, is sent.
            TestSupport.PumpUntil(() => !TestSupport.Get<bool>(messenger, "workerRunning"));
            object queueLock = TestSupport.Get<object>(messenger, "queueLock");
            DebugOut.GenericStringDelegate hold = null;
            hold = (category, line) =>
            {
                DebugOut.DebugStringOut -= hold;
                ManualResetEvent held = new ManualResetEvent(false);
                new Thread(() =>
                {
                    lock (queueLock)
                    {
                        held.Set();
                        Thread.Sleep(500);
                        messenger.Enqueue(new byte[] { 12 });
                    }
                }).Start();
                held.WaitOne();
            };
            DebugOut.AddDebugFilter("843927004", true);
            DebugOut.DebugStringOut += hold;
            Assert.True(messenger.Enqueue(new byte[] { 13 }));
            TestSupport.PumpUntil(() => status.Lines.Length == 8, 10000);
            DebugOut.AddDebugFilter("843927004", false);
            Assert.Equal(Line(WindowMessenger.MessageKind.CmdUpdateAll, new byte[] { 1, 12, 0, 0 }), status.Lines[7]);
        }
    }

    [Fact]
    public void WithoutTheStatusWindowNothingIsSentAndStartAndStopWork()
    {
        using (MainFormHarness main = new MainFormHarness())
        {
            WindowMessenger messenger = WindowMessenger.GetInstance();
            Assert.False(messenger.IsConnected());
            Assert.False(messenger.Enqueue(new byte[] { 1 }));
            Assert.False(messenger.EnqueueRange(new List<byte[]> { new byte[] { 1 } }));
            messenger.SendTestMessage();
            main.Click("DumpStreamAS_Click");

            // With autosave on, starting and stopping neither open the progress window nor fail.
            Settings.Default.ASSaveDataset = Settings.Default.ASClearDataset = true;
            MiWiDevice logger = main.Device("100102");
            main.Select("100102");
            TestSupport.Answering(() => main.Click("Start_Click"), TestSupport.Click("OkBtn"));
            TestSupport.PumpUntil(() => logger.OnlineStatus == enumDeviceOnlineStatus.LoggingStarted && !logger.IsBusy);
            Assert.False(ProgressForm.IsRunning());
            main.Select("100102");
            main.Click("StopSelected_Click");
            TestSupport.PumpUntil(() => logger.OnlineStatus == enumDeviceOnlineStatus.LoggingStopped && !logger.IsBusy);
            Assert.False(ProgressForm.IsRunning());
        }
    }
}
