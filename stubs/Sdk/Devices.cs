// Stand-in for the device SDK: loggers, their channels, settings and events. A logger is played
// from its entry in the station file; its readings are computed from the time (see Channel).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using MTCommon.Extensions;
using VelleNix.Channels;
using VelleNix.Communications;
using VelleNix.Communications.MiWi;
using VelleNix.Configuration;
using VelleNix.Units;

namespace VelleNix
{
    public delegate void LoggerConnectionChangedEventHandler(Device device);

    /// <summary>
    /// A data logger: identity, settings, stored readings and the events of its commands.
    /// </summary>
    public abstract class Device
    {
        public delegate void StatusChangedEventHandler(Device device, StatusChangedEventArgs e);
        public delegate void StartCompletedEventHandler(Device device, AsyncCompletedEventArgs e);
        public delegate void StopCompletedEventHandler(Device device, AsyncCompletedEventArgs e);
        public delegate void DownloadCompletedEventHandler(Device device, DownloadCompletedEventArgs e);

        public enum ReadingStatus
        {
            Normal,
            Calculated
        }

        public enum DeviceModel
        {
            RFC1000
        }

        public sealed class ReadingRateInfo
        {
            private readonly double seconds;

            internal ReadingRateInfo(double seconds)
            {
                this.seconds = seconds;
            }

            public double Seconds
            {
                get { return seconds; }
            }

            /// <summary>
            /// "1 Second", "30 Seconds", "5 Minutes".
            /// </summary>
            public override string ToString()
            {
                double count = seconds;
                string unit = "Second";
                if (seconds >= 60 && seconds % 60 == 0)
                {
                    count = seconds / 60;
                    unit = "Minute";
                }
                return count.ToString(CultureInfo.InvariantCulture) + " " + unit + (count == 1 ? string.Empty : "s");
            }
        }

        public sealed class ReadingData
        {
            private readonly ReadingStatus status;
            private readonly double value;

            internal ReadingData(ReadingStatus status, double value)
            {
                this.status = status;
                this.value = value;
            }

            public ReadingStatus Status
            {
                get { return status; }
            }

            public double Value
            {
                get { return value; }
            }
        }

        public sealed class ReadingValue
        {
            private readonly DateTime timeStamp;
            private readonly List<ReadingData> channelValues;

            internal ReadingValue(DateTime timeStamp, List<ReadingData> channelValues)
            {
                this.timeStamp = timeStamp;
                this.channelValues = channelValues;
            }

            public DateTime TimeStamp
            {
                get { return timeStamp; }
            }

            public List<ReadingData> ChannelValues
            {
                get { return channelValues; }
            }
        }

        /// <summary>
        /// Readings a logger's memory holds; with wrap on, the oldest are overwritten.
        /// </summary>
        private const long MemoryCapacity = 32768;

        private static readonly DeviceFeatures features = new DeviceFeatures(true);

        internal readonly object Sync = new object();
        internal readonly LoggerEntry Entry;
        internal string id;
        internal ReadingRateInfo readingRate;
        internal DateTime startDate;
        internal DateTime? stopDate;
        internal enumDeviceOnlineStatus status;
        internal bool wrapEnabled;
        internal int triggerCount;
        private readonly PowerStatusConfigParameter powerStatus;

        internal Device(LoggerEntry entry)
        {
            Entry = entry;
            id = entry.ID;
            readingRate = entry.ReadingRate;
            startDate = entry.StartDate;
            stopDate = entry.StopDate;
            status = entry.Status;
            powerStatus = new PowerStatusConfigParameter(entry.Battery);
        }

        public event StatusChangedEventHandler StatusChanged;
        public event StartCompletedEventHandler StartCompleted;
        public event StopCompletedEventHandler StopCompleted;
        public event DownloadCompletedEventHandler DownloadCompleted;
        public event EventHandler<RealTimeReadingsRetrievedEventArgs> RealtimeReadingRetrieved;

        public string SerialNumber
        {
            get { return Entry.SerialNumber; }
        }

        public string ID
        {
            get { lock (Sync) return id; }
        }

        public string Name
        {
            get { return Entry.Model; }
        }

        public string Description
        {
            get { return "Wireless logger: " + string.Join(", ", Entry.Channels.Select(channel => channel.Name)); }
        }

        public ModelRevision ModelRevision
        {
            get { return Entry.Revision; }
        }

        public DateTime CalibrationDate
        {
            get { return Entry.CalibrationDate; }
        }

        public List<Channel> Channels
        {
            get { return new List<Channel>(Entry.Channels); }
        }

        public PowerStatusConfigParameter PowerStatus
        {
            get { return powerStatus; }
        }

        public DeviceFeatures Features
        {
            get { return features; }
        }

        public ReadingRateInfo ReadingRate
        {
            get { lock (Sync) return readingRate; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                lock (Sync)
                    readingRate = value;
            }
        }

        /// <summary>
        /// Start of the current or last logging run; DateTime.MinValue when never started.
        /// </summary>
        public DateTime StartDate
        {
            get { lock (Sync) return startDate; }
        }

        /// <summary>
        /// The logger's clock follows the station's, which follows this computer's.
        /// </summary>
        public TimeZoneInfo TimeZone
        {
            get { return TimeZoneInfo.Local; }
        }

        public enumDeviceOnlineStatus Status
        {
            get { lock (Sync) return status; }
        }

        /// <summary>
        /// Number of readings in the logger's memory.
        /// </summary>
        public long Readings
        {
            get { lock (Sync) return StoredIndexes().Count(); }
        }

        /// <summary>
        /// Number of alarms raised since the logger was found.
        /// </summary>
        public int TriggerCount
        {
            get { lock (Sync) return triggerCount; }
        }

        public abstract void Refresh();

        public override string ToString()
        {
            return ID + " (" + SerialNumber + ")";
        }

        /// <summary>
        /// The reading the logger takes at the given time, one value per channel.
        /// </summary>
        internal ReadingValue ReadingAt(DateTime time)
        {
            List<ReadingData> values = new List<ReadingData>();
            foreach (Channel channel in Entry.Channels)
                values.Add(new ReadingData(ReadingStatus.Normal, channel.ValueAt(time)));
            return new ReadingValue(time, values);
        }

        /// <summary>
        /// Indexes (counted from the start date) of the readings held in memory. Call under Sync.
        /// </summary>
        internal IEnumerable<long> StoredIndexes()
        {
            if (startDate == DateTime.MinValue)
                return Enumerable.Empty<long>();

            DateTime end = stopDate ?? DateTime.Now;
            if (end < startDate)
                return Enumerable.Empty<long>();

            long taken = (long)Math.Floor((end - startDate).TotalSeconds / readingRate.Seconds) + 1;
            long first = 0;
            if (taken > MemoryCapacity)
            {
                first = wrapEnabled ? taken - MemoryCapacity : 0;
                taken = MemoryCapacity;
            }
            return LongRange(first, taken);
        }

        private static IEnumerable<long> LongRange(long first, long count)
        {
            for (long i = 0; i < count; i++)
                yield return first + i;
        }

        /// <summary>
        /// The readings in memory. Call under Sync.
        /// </summary>
        internal List<ReadingValue> StoredReadings()
        {
            return StoredIndexes().Select(index => ReadingAt(startDate.AddSeconds(index * readingRate.Seconds))).ToList();
        }

        internal void RaiseStatusChanged()
        {
            StatusChangedEventHandler handler = StatusChanged;
            if (handler != null)
                Utils.SafeRaise("StatusChanged", () => handler(this, new StatusChangedEventArgs()));
        }

        internal void RaiseStartCompleted(Exception error)
        {
            StartCompletedEventHandler handler = StartCompleted;
            if (handler != null)
                Utils.SafeRaise("StartCompleted", () => handler(this, new AsyncCompletedEventArgs(error, false, null)));
        }

        internal void RaiseStopCompleted(Exception error)
        {
            StopCompletedEventHandler handler = StopCompleted;
            if (handler != null)
                Utils.SafeRaise("StopCompleted", () => handler(this, new AsyncCompletedEventArgs(error, false, null)));
        }

        internal void RaiseDownloadCompleted(DownloadCompletedEventArgs e)
        {
            DownloadCompletedEventHandler handler = DownloadCompleted;
            if (handler != null)
                Utils.SafeRaise("DownloadCompleted", () => handler(this, e));
        }

        internal void RaiseRealtimeReadingRetrieved(RealTimeReadingsRetrievedEventArgs e)
        {
            EventHandler<RealTimeReadingsRetrievedEventArgs> handler = RealtimeReadingRetrieved;
            if (handler != null)
                Utils.SafeRaise("RealtimeReadingRetrieved", () => handler(this, e));
        }
    }

    /// <summary>
    /// Loggers of the wireless series: radio update interval and memory wrap.
    /// </summary>
    public abstract class Device_2000Series : Device
    {
        private readonly WirelessStatusInfo wirelessStatus;

        internal Device_2000Series(LoggerEntry entry)
            : base(entry)
        {
            wirelessStatus = new WirelessStatusInfo(MiWiManager.DefaultWirelessUpdateInterval, entry.Hops);
        }

        public WirelessStatusInfo WirelessStatus
        {
            get { return wirelessStatus; }
        }

        public bool IsWrapEnabled
        {
            get { lock (Sync) return wrapEnabled; }
            set { lock (Sync) wrapEnabled = value; }
        }
    }

    /// <summary>
    /// A logger reached through the station's radio network. The same object stands for the
    /// logger for the life of its station; commands run on a worker thread and answer by events.
    /// </summary>
    public class MiWiDevice : Device_2000Series
    {
        public enum enumOwner
        {
            NotMyManager,
            MyManager,
            NoManager
        }

        /// <summary>
        /// Time a command takes over the radio.
        /// </summary>
        private const int RadioDelayMs = 100;

        private static readonly ReadingRateInfo[] readingRates =
        {
            new ReadingRateInfo(1), new ReadingRateInfo(2), new ReadingRateInfo(5), new ReadingRateInfo(10),
            new ReadingRateInfo(30), new ReadingRateInfo(60), new ReadingRateInfo(300), new ReadingRateInfo(600)
        };

        private readonly MiWiManager manager;
        private readonly object commandLock = new object();
        private enumOwner owner;
        private int busy;
        private Timer realtimeTimer;
        private object timerToken;
        private long nextReading;
        private bool alarmRaised;

        internal MiWiDevice(LoggerEntry entry, MiWiManager manager)
            : base(entry)
        {
            this.manager = manager;
            owner = entry.Owner;
        }

        public event EventHandler<WirelessAlarmEventArgs> AlarmEventTriggered;

        /// <summary>
        /// Maps the update-rate slider (0..100 %) linearly onto 10..60 seconds.
        /// </summary>
        public static ushort ConvertUpdatePercentageToSeconds(int percent)
        {
            int clamped = Math.Max(0, Math.Min(100, percent));
            return (ushort)Math.Round(10 + clamped * 50 / 100.0);
        }

        /// <summary>
        /// The listed rate of that many seconds; a rate off the list (a station file may name
        /// one) gets an object of its own.
        /// </summary>
        internal static ReadingRateInfo RateFor(double seconds)
        {
            return readingRates.FirstOrDefault(rate => rate.Seconds == seconds) ?? new ReadingRateInfo(seconds);
        }

        public List<ReadingRateInfo> SupportedReadingRates
        {
            get { return new List<ReadingRateInfo>(readingRates); }
        }

        public enumOwner BelongsTo
        {
            get { lock (Sync) return owner; }
        }

        public enumDeviceOnlineStatus OnlineStatus
        {
            get { lock (Sync) return status; }
        }

        public MiWiAddressStruct MyAddress
        {
            get { return Entry.Address; }
        }

        /// <summary>
        /// The beacon (or the station) the logger talks through.
        /// </summary>
        public MiWiAddressStruct MyEndPointAddress
        {
            get { return Entry.Parent; }
        }

        public bool COMConnected
        {
            get { return OnlineStatus != enumDeviceOnlineStatus.Offline; }
        }

        public bool IsMine
        {
            get { return BelongsTo == enumOwner.MyManager; }
        }

        public bool IsBusy
        {
            get { return Thread.VolatileRead(ref busy) > 0; }
        }

        public bool IsReady
        {
            get { return IsMine && COMConnected && !IsBusy; }
        }

        public bool HasData
        {
            get { lock (Sync) return StoredIndexes().Any(); }
        }

        public bool IsRunning
        {
            get
            {
                enumDeviceOnlineStatus current = OnlineStatus;
                return current == enumDeviceOnlineStatus.LoggingStarted || current == enumDeviceOnlineStatus.WaitingForStart;
            }
        }

        public int IDLength
        {
            get { return 16; }
        }

        public string GetDebugInfo()
        {
            lock (Sync)
            {
                return string.Format(CultureInfo.InvariantCulture, "owner {0}, status {1}, busy {2}, battery {3}%, rate {4}, readings {5}",
                    owner, status, IsBusy, PowerStatus.BatteryLife, readingRate, StoredIndexes().Count());
            }
        }

        /// <summary>
        /// A detached copy that carries settings (reading rate, update interval, wrap) into
        /// StartRealtime; it is not connected to the station.
        /// </summary>
        public object Clone()
        {
            MiWiDevice copy = new MiWiDevice(Entry, null);
            lock (Sync)
            {
                copy.id = id;
                copy.owner = owner;
                copy.status = status;
                copy.readingRate = readingRate;
                copy.startDate = startDate;
                copy.stopDate = stopDate;
                copy.wrapEnabled = wrapEnabled;
                copy.WirelessStatus.SlowUpdateInterval = WirelessStatus.SlowUpdateInterval;
            }
            return copy;
        }

        public void Claim()
        {
            RunCommand("Claim", () =>
            {
                lock (Sync)
                {
                    owner = enumOwner.MyManager;
                    WirelessStatus.SlowUpdateInterval = MiWiManager.DefaultWirelessUpdateInterval;
                }
                return RaiseStatusChanged;
            });
        }

        public void Release()
        {
            RunCommand("Release", () =>
            {
                lock (Sync)
                    owner = enumOwner.NoManager;
                return RaiseStatusChanged;
            });
        }

        /// <summary>
        /// Sends the logger off the network: it goes offline and stops answering announces.
        /// </summary>
        public void ForceOffline()
        {
            RunCommand("ForceOffline", () =>
            {
                lock (Sync)
                {
                    if (status == enumDeviceOnlineStatus.Offline)
                        return null;
                    status = enumDeviceOnlineStatus.Offline;
                    StopTimer();
                }
                return () =>
                {
                    RaiseStatusChanged();
                    manager.RaiseLoggerRemoved(this);
                };
            });
        }

        /// <summary>
        /// Starts logging with the settings of the given copy. Delayed: the logger waits for the
        /// next whole reading interval of the clock before its first reading.
        /// </summary>
        public void StartRealtime(Device_2000Series settings, bool delayed)
        {
            if (settings == null)
                throw new ArgumentNullException("settings");

            ReadingRateInfo rate = settings.ReadingRate;
            ushort updateInterval = settings.WirelessStatus.SlowUpdateInterval;
            bool wrap = settings.IsWrapEnabled;

            RunCommand("Start", () =>
            {
                Exception error;
                lock (Sync)
                {
                    error = Refusal();
                    if (error == null)
                    {
                        readingRate = rate;
                        WirelessStatus.SlowUpdateInterval = updateInterval;
                        wrapEnabled = wrap;
                        DateTime now = DateTime.Now;
                        long rateTicks = TimeSpan.FromSeconds(rate.Seconds).Ticks;
                        startDate = delayed ? new DateTime((now.Ticks / rateTicks + 1) * rateTicks) : now;
                        stopDate = null;
                        status = delayed ? enumDeviceOnlineStatus.WaitingForStart : enumDeviceOnlineStatus.LoggingStarted;
                        alarmRaised = false;
                        StartTimer();
                    }
                }
                return () =>
                {
                    RaiseStartCompleted(error);
                    if (error == null)
                        RaiseStatusChanged();
                };
            });
        }

        public void StopAsync()
        {
            RunCommand("Stop", () =>
            {
                Exception error;
                lock (Sync)
                {
                    error = Refusal();
                    if (error == null && status != enumDeviceOnlineStatus.LoggingStarted && status != enumDeviceOnlineStatus.WaitingForStart)
                        error = new InvalidOperationException("Logger " + SerialNumber + " is not logging.");
                    if (error == null)
                    {
                        StopTimer();
                        stopDate = DateTime.Now;
                        status = enumDeviceOnlineStatus.LoggingStopped;
                    }
                }
                return () =>
                {
                    RaiseStopCompleted(error);
                    if (error == null)
                        RaiseStatusChanged();
                };
            });
        }

        public void DownloadAsync()
        {
            RunCommand("Download", () =>
            {
                DownloadMiWiCompletedEventArgs args;
                lock (Sync)
                {
                    Exception error = Refusal();
                    List<ReadingValue> readings = error == null ? StoredReadings() : null;
                    if (error != null)
                        args = new DownloadMiWiCompletedEventArgs(null, error);
                    else if (readings.Count == 0)
                        args = new DownloadMiWiCompletedEventArgs(null, new InvalidOperationException("Logger " + SerialNumber + " holds no readings."));
                    else
                        args = new DownloadMiWiCompletedEventArgs(new DownloadResult(startDate, readings, Entry.Channels), null);
                }
                return () => RaiseDownloadCompleted(args);
            });
        }

        public void UpdateDeviceID(string newId)
        {
            if (newId == null)
                throw new ArgumentNullException("newId");

            string trimmed = newId.Length > IDLength ? newId.Substring(0, IDLength) : newId;
            RunCommand("UpdateDeviceID", () =>
            {
                lock (Sync)
                    id = trimmed;
                return RaiseStatusChanged;
            });
        }

        /// <summary>
        /// Asks the logger for its state again.
        /// </summary>
        public override void Refresh()
        {
            RunCommand("Refresh", () => RaiseStatusChanged);
        }

        /// <summary>
        /// Called when the logger answers an announce: a logging logger resumes sending readings.
        /// </summary>
        internal void OnAnnounced()
        {
            lock (Sync)
            {
                if ((status == enumDeviceOnlineStatus.LoggingStarted || status == enumDeviceOnlineStatus.WaitingForStart) && realtimeTimer == null)
                    StartTimer();
            }
        }

        /// <summary>
        /// Why the logger refuses a command from this station, or null. Call under Sync.
        /// </summary>
        private Exception Refusal()
        {
            if (status == enumDeviceOnlineStatus.Offline)
                return new InvalidOperationException("Logger " + SerialNumber + " is offline.");
            if (owner != enumOwner.MyManager)
                return new InvalidOperationException("Logger " + SerialNumber + " does not belong to this station.");
            return null;
        }

        /// <summary>
        /// Runs a command on a worker thread, one command at a time per logger. The work changes
        /// the state and returns what to raise, which is raised once the logger is no longer busy.
        /// </summary>
        private void RunCommand(string name, Func<Action> work)
        {
            if (manager == null)
                throw new InvalidOperationException("This copy only carries settings; it is not connected to a station.");

            Interlocked.Increment(ref busy);
            Utils.RunInBackground(name + " " + SerialNumber, () =>
            {
                Action raise;
                try
                {
                    lock (commandLock)
                    {
                        Thread.Sleep(RadioDelayMs);
                        raise = work();
                    }
                }
                finally
                {
                    Interlocked.Decrement(ref busy);
                }
                DebugOut.WriteLine(DebugOut.Network, name + " done for " + SerialNumber);
                if (raise != null)
                    raise();
            });
        }

        /// <summary>
        /// Schedules the realtime reading after the current one. Call under Sync.
        /// </summary>
        private void StartTimer()
        {
            StopTimer();
            double elapsed = (DateTime.Now - startDate).TotalSeconds;
            nextReading = elapsed < 0 ? 0 : (long)Math.Floor(elapsed / readingRate.Seconds) + 1;
            timerToken = new object();
            realtimeTimer = new Timer(OnRealtimeTimer, timerToken, Timeout.Infinite, Timeout.Infinite);
            ScheduleNext();
        }

        private void StopTimer()
        {
            if (realtimeTimer != null)
            {
                realtimeTimer.Dispose();
                realtimeTimer = null;
                timerToken = null;
            }
        }

        private void ScheduleNext()
        {
            TimeSpan due = startDate.AddSeconds(nextReading * readingRate.Seconds) - DateTime.Now;
            realtimeTimer.Change(due < TimeSpan.Zero ? TimeSpan.Zero : due, Timeout.InfiniteTimeSpan);
        }

        private void OnRealtimeTimer(object state)
        {
            bool started = false;
            ReadingValue reading = null;
            WirelessAlarmEventArgs alarm = null;
            lock (Sync)
            {
                // A callback of a timer stopped or replaced meanwhile is dropped.
                if (state != timerToken)
                    return;

                DateTime now = DateTime.Now;
                DateTime due = startDate.AddSeconds(nextReading * readingRate.Seconds);
                if (now < due)
                {
                    // The timer woke early; wait for the reading time.
                    ScheduleNext();
                    return;
                }

                if (status == enumDeviceOnlineStatus.WaitingForStart)
                {
                    status = enumDeviceOnlineStatus.LoggingStarted;
                    started = true;
                }

                // Only the owning station hears the logger's readings and alarms.
                if (owner == enumOwner.MyManager)
                {
                    reading = ReadingAt(due);
                    alarm = CheckAlarm(reading);
                }

                long missed = (long)Math.Floor((now - startDate).TotalSeconds / readingRate.Seconds) + 1;
                nextReading = Math.Max(nextReading + 1, missed);
                ScheduleNext();
            }

            if (started)
                RaiseStatusChanged();
            if (reading != null)
                RaiseRealtimeReadingRetrieved(new MiWiRealTimeReadingsRetrievedEventArgs(reading, LegacyBytes(reading)));
            if (alarm != null)
            {
                EventHandler<WirelessAlarmEventArgs> handler = AlarmEventTriggered;
                if (handler != null)
                    Utils.SafeRaise("AlarmEventTriggered", () => handler(this, alarm));
            }
        }

        /// <summary>
        /// The first reading of a run above a channel's alarm limit raises the alarm. Call under Sync.
        /// </summary>
        private WirelessAlarmEventArgs CheckAlarm(ReadingValue reading)
        {
            if (alarmRaised)
                return null;

            for (int i = 0; i < Entry.Channels.Count; i++)
            {
                Channel channel = Entry.Channels[i];
                double value = reading.ChannelValues[i].Value;
                if (channel.AlarmAbove.HasValue && value > channel.AlarmAbove.Value)
                {
                    alarmRaised = true;
                    triggerCount++;
                    return new WirelessAlarmEventArgs(this, channel.Name, value, channel.AlarmAbove.Value, channel.SensorUnit.Label, reading.TimeStamp);
                }
            }
            return null;
        }

        /// <summary>
        /// The reading as the station passes it on: serial length, serial, timestamp ticks
        /// (8 bytes), then each channel value as an 8-byte double, little-endian.
        /// </summary>
        private byte[] LegacyBytes(ReadingValue reading)
        {
            List<byte> bytes = new List<byte>();
            byte[] serial = SerialNumber.ToBytes();
            bytes.Add((byte)serial.Length);
            bytes.AddRange(serial);
            bytes.AddRange(LittleEndian(BitConverter.GetBytes(reading.TimeStamp.Ticks)));
            foreach (ReadingData value in reading.ChannelValues)
                bytes.AddRange(LittleEndian(BitConverter.GetBytes(value.Value)));
            return bytes.ToArray();
        }

        private static byte[] LittleEndian(byte[] bytes)
        {
            if (!BitConverter.IsLittleEndian)
                Array.Reverse(bytes);
            return bytes;
        }
    }

    public sealed class DeviceFeatures
    {
        private readonly bool hasPowerStatus;

        internal DeviceFeatures(bool hasPowerStatus)
        {
            this.hasPowerStatus = hasPowerStatus;
        }

        public bool HasPowerStatus
        {
            get { return hasPowerStatus; }
        }
    }

    public sealed class WirelessStatusInfo
    {
        private readonly int hops;
        private ushort slowUpdateInterval;

        internal WirelessStatusInfo(ushort slowUpdateInterval, int hops)
        {
            this.slowUpdateInterval = slowUpdateInterval;
            this.hops = hops;
        }

        /// <summary>
        /// Seconds between the logger's status reports while it is idle.
        /// </summary>
        public ushort SlowUpdateInterval
        {
            get { return slowUpdateInterval; }
            set { slowUpdateInterval = value; }
        }

        public override string ToString()
        {
            return "Slow update interval: " + slowUpdateInterval.ToString(CultureInfo.InvariantCulture) + " s\r\nHops to station: " + hops.ToString(CultureInfo.InvariantCulture);
        }
    }

    public class StatusChangedEventArgs : EventArgs
    {
        internal StatusChangedEventArgs()
        {
        }
    }

    /// <summary>
    /// A channel went past its alarm limit.
    /// </summary>
    public class WirelessAlarmEventArgs : EventArgs
    {
        private readonly MiWiDevice device;
        private readonly string channelName;
        private readonly double value;
        private readonly double limit;
        private readonly string unitLabel;
        private readonly DateTime time;

        internal WirelessAlarmEventArgs(MiWiDevice device, string channelName, double value, double limit, string unitLabel, DateTime time)
        {
            this.device = device;
            this.channelName = channelName;
            this.value = value;
            this.limit = limit;
            this.unitLabel = unitLabel;
            this.time = time;
        }

        public MiWiDevice Device
        {
            get { return device; }
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss} {1}: {2} {3} {4} is above the alarm limit {5} {4}",
                time, device, channelName, value, unitLabel, limit);
        }
    }

    public class RealTimeReadingsRetrievedEventArgs : EventArgs
    {
        private readonly List<Device.ReadingValue> readings;

        internal RealTimeReadingsRetrievedEventArgs(List<Device.ReadingValue> readings)
        {
            this.readings = readings;
        }

        public IEnumerable<Device.ReadingValue> Readings
        {
            get { return readings; }
        }
    }

    public class MiWiRealTimeReadingsRetrievedEventArgs : RealTimeReadingsRetrievedEventArgs
    {
        private readonly byte[] legacyData;

        internal MiWiRealTimeReadingsRetrievedEventArgs(Device.ReadingValue reading, byte[] legacyData)
            : base(new List<Device.ReadingValue> { reading })
        {
            this.legacyData = legacyData;
        }

        /// <summary>
        /// Set by a receiver that has passed the reading on.
        /// </summary>
        public bool ReadingConsumed { get; set; }

        public byte[] LegacyData
        {
            get { return legacyData; }
        }
    }

    /// <summary>
    /// The readings of one download.
    /// </summary>
    public class DownloadResult
    {
        private readonly DateTime startTime;
        private readonly List<Device.ReadingValue> readings;
        private readonly List<Channel> channels;

        internal DownloadResult(DateTime startTime, List<Device.ReadingValue> readings, List<Channel> channels)
        {
            this.startTime = startTime;
            this.readings = readings;
            this.channels = channels;
        }

        public DateTime StartTime
        {
            get { return startTime; }
        }

        public IEnumerable<Device.ReadingValue> Readings
        {
            get { return readings; }
        }

        /// <summary>
        /// Writes a header (time, then each channel with its unit) and one line per reading.
        /// </summary>
        public void DumpToCSV(string path)
        {
            StringBuilder text = new StringBuilder();
            text.Append("Time");
            foreach (Channel channel in channels)
                text.Append(',').Append(CsvField(channel.Name + " (" + channel.SensorUnit.Label + ")"));
            text.AppendLine();

            foreach (Device.ReadingValue reading in readings)
            {
                text.Append(reading.TimeStamp.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
                foreach (Device.ReadingData value in reading.ChannelValues)
                    text.Append(',').Append(value.Value.ToString(CultureInfo.InvariantCulture));
                text.AppendLine();
            }
            File.WriteAllText(path, text.ToString(), Encoding.UTF8);
        }

        private static string CsvField(string field)
        {
            if (field.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0)
                return field;
            return "\"" + field.Replace("\"", "\"\"") + "\"";
        }
    }

    public class DownloadCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly DownloadResult result;

        internal DownloadCompletedEventArgs(DownloadResult result, Exception error)
            : base(error, false, null)
        {
            this.result = result;
        }

        /// <summary>
        /// The readings; null when Error is set.
        /// </summary>
        public DownloadResult Result
        {
            get { return result; }
        }
    }

    public class DownloadMiWiCompletedEventArgs : DownloadCompletedEventArgs
    {
        internal DownloadMiWiCompletedEventArgs(DownloadResult result, Exception error)
            : base(result, error)
        {
        }
    }
}

namespace VelleNix.Channels
{
    /// <summary>
    /// One measured quantity. Its value follows a plain curve of the time,
    /// base + amplitude * sin(2 pi t / period), corrected by the calibration, kept in range and
    /// rounded to the resolution.
    /// </summary>
    public sealed class Channel
    {
        private static readonly DateTime epoch = new DateTime(2000, 1, 1);

        private readonly string name;
        private readonly Unit unit;
        private readonly ValueRange range;
        private readonly double resolution;
        private readonly CalibrationInfo calibration;
        private readonly double baseValue;
        private readonly double amplitude;
        private readonly double period;
        private readonly double? alarmAbove;

        internal Channel(string name, Unit unit, ValueRange range, double resolution, CalibrationInfo calibration, double baseValue, double amplitude, double period, double? alarmAbove)
        {
            this.name = name;
            this.unit = unit;
            this.range = range;
            this.resolution = resolution;
            this.calibration = calibration;
            this.baseValue = baseValue;
            this.amplitude = amplitude;
            this.period = period;
            this.alarmAbove = alarmAbove;
        }

        public string Name
        {
            get { return name; }
        }

        public ValueRange AbsoluteRange
        {
            get { return range; }
        }

        public Unit SensorUnit
        {
            get { return unit; }
        }

        public Unit DisplayUnit
        {
            get { return unit; }
        }

        public double Resolution
        {
            get { return resolution; }
        }

        public CalibrationInfo Calibration
        {
            get { return calibration; }
        }

        internal double? AlarmAbove
        {
            get { return alarmAbove; }
        }

        internal double ValueAt(DateTime time)
        {
            double t = (time - epoch).TotalSeconds;
            double raw = baseValue + amplitude * Math.Sin(2 * Math.PI * t / period);
            double value = Math.Max(range.Minimum, Math.Min(range.Maximum, calibration.Apply(raw)));
            return Math.Round(Math.Round(value / resolution) * resolution, 6);
        }
    }

    public sealed class ValueRange
    {
        private readonly double minimum;
        private readonly double maximum;

        internal ValueRange(double minimum, double maximum)
        {
            this.minimum = minimum;
            this.maximum = maximum;
        }

        public double Minimum
        {
            get { return minimum; }
        }

        public double Maximum
        {
            get { return maximum; }
        }
    }
}

namespace VelleNix.Configuration
{
    public sealed class PowerStatusConfigParameter
    {
        private const int LowPercent = 20;

        private readonly int batteryLife;

        internal PowerStatusConfigParameter(int batteryLife)
        {
            this.batteryLife = batteryLife;
        }

        /// <summary>
        /// Remaining battery, percent.
        /// </summary>
        public int BatteryLife
        {
            get { return batteryLife; }
        }

        public bool BatteryLow
        {
            get { return batteryLife < LowPercent; }
        }

        public string BatteryChemistry
        {
            get { return "Lithium"; }
        }

        public int ErrorCode
        {
            get { return 0; }
        }

        public bool ResetWhileDelayStart
        {
            get { return false; }
        }

        public bool ResetWhileLogging
        {
            get { return false; }
        }

        public bool ResetWhileStopped
        {
            get { return false; }
        }

        public bool WallPower
        {
            get { return false; }
        }
    }

    /// <summary>
    /// A channel's two-point calibration: [0] offset, [1] gain; value = raw * gain + offset.
    /// </summary>
    public sealed class CalibrationInfo
    {
        private readonly double[] values;

        internal CalibrationInfo(double offset, double gain)
        {
            values = new[] { offset, gain };
        }

        public int Count
        {
            get { return values.Length; }
        }

        public object this[int index]
        {
            get { return values[index]; }
        }

        internal double Apply(double raw)
        {
            return raw * values[1] + values[0];
        }
    }
}
