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
        if (_exceptionDialog != null && !_exceptionDialog.IsDisposed && _exceptionDialog.IsShowing())
            return;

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

    private static bool running;

    private static List<DeviceAlias> _notifyDevices = new List<DeviceAlias>();

    static AliasSyncWorker()
    {
        try
        {
            DeviceAliasStore.GetDeviceAliases().ListChanged += aliases_ListChanged;
            IPCDataSentClient ipc = new IPCDataSentClient();
            _ipcClient = ipc;

            _dataMonitorThread = new Thread(DataMonitorThread);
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
    /// Announces the aliases added to the store and withdraws the removed ones
    /// </summary>
    private static void aliases_ListChanged(object sender, ListChangedEventArgs e)
    {
        lock (_locker)
        {
            if (running)
                AnnounceAliases();
        }
    }

    /// <summary>
    /// Pings the OPC server and announces the aliases again after it comes back
    /// </summary>
    private static void DataMonitorThread()
    {
        while (true)
        {
            lock (_locker)
            {
                try
                {
                    _ipcClient.Ping();
                    if (!running)
                    {
                        running = true;
                        _notifyDevices.Clear();
                        AnnounceAliases();
                    }
                }
                catch (Exception ex)
                {
                    if (Utils.IsCriticalException(ex))
                        throw;
                    ServerLost();
                }
            }
            Thread.Sleep(1000);
        }
    }

    /// <summary>
    /// Tells the server about the differences between the store and the aliases announced
    /// </summary>
    private static void AnnounceAliases()
    {
        DeviceAlias[] current = DeviceAliasStore.GetAliases().ToArray();
        foreach (DeviceAlias alias in _notifyDevices.ToArray())
        {
            if (!current.Any(item => item.SerialNumber == alias.SerialNumber && item.Alias == alias.Alias))
            {
                _ipcClient.DeviceRemoved(alias.Alias);
                _notifyDevices.Remove(alias);
            }
        }
        foreach (DeviceAlias alias in current)
        {
            if (!_notifyDevices.Any(item => item.SerialNumber == alias.SerialNumber && item.Alias == alias.Alias))
            {
                _ipcClient.DeviceAppeared(alias.Alias, alias.ChannelUnits == null ? 0 : alias.ChannelUnits.Count);
                _notifyDevices.Add(alias.Clone());
            }
        }
    }

    /// <summary>
    /// Forgets the announced aliases and replaces the client, whose channel is faulted
    /// </summary>
    private static void ServerLost()
    {
        running = false;
        _notifyDevices.Clear();
        _ipcClient.Abort();
        _ipcClient = new IPCDataSentClient();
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
        lock (_locker)
        {
            if (!running)
                return false;

            try
            {
                return _ipcClient.Send(alias, values, quality, time);
            }
            catch (Exception ex)
            {
                if (Utils.IsCriticalException(ex))
                    throw;
                ServerLost();
                return false;
            }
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
