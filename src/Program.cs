using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Threading;
using System.Windows.Forms;
using VelleNix;
using CalvaRa;
using NSPlugin;

internal static class Program
{
    private static ExceptionDialog _exceptionDialog;

    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    [STAThread]
    static void Main()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        // This handler sees only exceptions raised on the UI thread.
        Application.ThreadException += Application_ThreadException;
        // The static constructor hooks the alias store and starts the OPC server monitor.
        RuntimeHelpers.RunClassConstructor(typeof(AliasSyncWorker).TypeHandle);
        Application.Run(new MainForm());
    }

    /// <summary>
    /// Shows an unhandled UI exception, one dialog at a time
    /// </summary>
    internal static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
    {
        // A further exception while the dialog is open is dropped, not queued, so a repeating
        // error cannot pile up dialogs.
        if (_exceptionDialog != null && !_exceptionDialog.IsDisposed && _exceptionDialog.IsShowing())
            return;

        // The constructor shows the dialog itself.
        _exceptionDialog = new ExceptionDialog(e.Exception);
    }
}

internal static partial class AliasSyncWorker
{
    private static Thread _dataMonitorThread;

    /// <summary>
    /// IPC used for sending data messages.
    /// </summary>
    private static IPCDataSentClient _ipcClient;

    private static object _locker = new object();

    /// <summary>
    /// True once the aliases went out through the current client. WriteData sends data only while
    /// this holds.
    /// </summary>
    private static bool running;

    /// <summary>
    /// Clones of the aliases as last announced, compared against the store to find what to add or
    /// remove.
    /// </summary>
    private static List<DeviceAlias> _notifyDevices = new List<DeviceAlias>();

    private static bool _aliasesChanged;

    static AliasSyncWorker()
    {
        // Any non-critical failure is swallowed. The monitor is then not started and WriteData
        // returns false.
        try
        {
            DeviceAliasStore.GetDeviceAliases().ListChanged += aliases_ListChanged;
            _ipcClient = new IPCDataSentClient();

            _dataMonitorThread = new Thread(DataMonitorThread);
            // A background thread, so the endless loop does not keep the process alive after the
            // main form closes.
            _dataMonitorThread.IsBackground = true;
            _dataMonitorThread.Start();
        }
        catch (Exception ex)
        {
            if (Utils.IsCriticalException(ex))
                throw;
        }
    }

    /// <summary>
    /// Marks the store as changed; the monitor thread tells the server on its next round
    /// </summary>
    private static void aliases_ListChanged(object sender, ListChangedEventArgs e)
    {
        lock (_locker)
            _aliasesChanged = true;
    }

    /// <summary>
    /// Pings the OPC server each second, announces the aliases again after it comes back and
    /// passes on the store's changes. No lock is held during a call, so threads that read the
    /// aliases or write data never wait for the server.
    /// </summary>
    private static void DataMonitorThread()
    {
        while (true)
        {
            IPCDataSentClient client;
            bool announce;
            lock (_locker)
            {
                client = _ipcClient;
                // Announces on every round while not running, so the list goes out again once the
                // server comes back.
                announce = !running || _aliasesChanged;
                // Cleared under the same lock it is read in, so a change arriving during the calls
                // sets it again for the next round.
                _aliasesChanged = false;
            }

            try
            {
                client.Ping();
                if (announce)
                    AnnounceAliases(client);
            }
            catch (Exception ex)
            {
                if (Utils.IsCriticalException(ex))
                    throw;
                // ServerLost clears running, so the next round announces everything to the new
                // client.
                ServerLost(client);
            }
            Thread.Sleep(1000);
        }
    }

    /// <summary>
    /// Tells the server about the differences between the store and the aliases announced
    /// </summary>
    private static void AnnounceAliases(IPCDataSentClient client)
    {
        // Removals go before additions, so a renamed alias leaves under its old name before it
        // appears under the new one.
        DeviceAlias[] current = DeviceAliasStore.GetAliases().ToArray();
        foreach (DeviceAlias alias in GetAliases())
        {
            // Matches on serial and alias together, so a rename counts as a removal plus an
            // addition. A change of channel units alone sends nothing.
            if (!current.Any(item => item.SerialNumber == alias.SerialNumber && item.Alias == alias.Alias))
            {
                client.DeviceRemoved(alias.Alias);
                lock (_locker)
                    _notifyDevices.Remove(alias);
            }
        }
        foreach (DeviceAlias alias in current)
        {
            if (!GetAliases().Any(item => item.SerialNumber == alias.SerialNumber && item.Alias == alias.Alias))
            {
                client.DeviceAppeared(alias.Alias, alias.ChannelUnits == null ? 0 : alias.ChannelUnits.Count);
                lock (_locker)
                    _notifyDevices.Add(alias.Clone());
            }
        }
        lock (_locker)
            running = client == _ipcClient;
    }

    /// <summary>
    /// Forgets the announced aliases and replaces the client, whose channel is faulted, unless
    /// another thread has replaced it already
    /// </summary>
    private static void ServerLost(IPCDataSentClient client)
    {
        lock (_locker)
        {
            if (client != _ipcClient)
                return;

            running = false;
            _notifyDevices.Clear();
            // A faulted WCF channel is aborted, not closed, and a fresh client takes its place.
            _ipcClient.Abort();
            _ipcClient = new IPCDataSentClient();
        }
    }

    /// <summary>
    /// The aliases the OPC server has been told about
    /// </summary>
    internal static IEnumerable<DeviceAlias> GetAliases()
    {
        lock (_locker)
            return _notifyDevices.ToArray();
    }

    /// <summary>
    /// Sends readings of an alias to the OPC server; false when it did not take them
    /// </summary>
    internal static bool WriteData(string alias, double?[] values, OPCQuality quality, DateTime time)
    {
        IPCDataSentClient client;
        lock (_locker)
        {
            // Refuses while not running, so data never goes out before its alias is announced.
            if (!running)
                return false;
            client = _ipcClient;
        }

        try
        {
            // Called outside the lock, so a slow server blocks only this writer.
            return client.Send(alias, values, quality, time);
        }
        catch (Exception ex)
        {
            if (Utils.IsCriticalException(ex))
                throw;
            ServerLost(client);
            return false;
        }
    }

    private sealed class DeviceAliasInfo
    {
        private string _alias;
        private int _index;
    }

    private sealed class ReadingSeriesState
    {
        private string _serialNumber;
        private double[] _readings;
        private DateTime _timestamp;
    }
}
