using System;
using System.Collections.Generic;
using System.Threading;
using MadgeTech;
using CalvaRa;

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
