// Stand-in for the device SDK: finding the station, the station itself (MiWiManager), its
// stream, the USB driver report and the firmware bootloader. The station is played from the
// file named by the environment variable STATION_FILE (see Station.cs and stubs/station.xml).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using VelleNix.Communications.MiWi;
using VelleNix.Communications.USB;
using VelleNix.ModelInformation;

namespace VelleNix.Communications
{
    public delegate void DeviceProviderChangedDelegate(DeviceProviderBase provider);

    public delegate void IDeviceProviderExceptionEventHandler(Exception ex, object sender);

    /// <summary>
    /// Finds stations and reports them.
    /// </summary>
    public static class CommManager
    {
        private static DeviceProviderChangedDelegate interfaceRemoved;

        public static event DeviceProviderChangedDelegate InterfaceAttached;

        /// <summary>
        /// The stand-in's station stays plugged in for the life of the process, so this is never
        /// raised; handlers are kept like those of the other events.
        /// </summary>
        public static event DeviceProviderChangedDelegate InterfaceRemoved
        {
            add { interfaceRemoved += value; }
            remove { interfaceRemoved -= value; }
        }

        public static event IDeviceProviderExceptionEventHandler ExceptionThrown;

        /// <summary>
        /// The window that takes the events; the search waits until its handle exists.
        /// </summary>
        public static object SyncToken { get; set; }

        /// <summary>
        /// Searches for a station on a background thread. Each call is a search of its own.
        /// </summary>
        public static void StartCOMSearch()
        {
            object token = SyncToken;
            Utils.RunInBackground("COM search", () => Search(token));
        }

        private static void Search(object token)
        {
            string path = Environment.GetEnvironmentVariable("STATION_FILE");
            if (string.IsNullOrEmpty(path))
            {
                DebugOut.WriteLine(DebugOut.Station, "STATION_FILE is not set: no station found.");
                return;
            }

            StationFile station;
            try
            {
                station = StationFile.Load(path);
            }
            catch (Exception ex)
            {
                if (Utils.IsCriticalException(ex))
                    throw;
                Console.Error.WriteLine("Station file " + path + " not used: " + ex.Message);
                DebugOut.WriteLine(DebugOut.Station, "Station file " + path + " not used: " + ex.Message);
                return;
            }

            Control window = token as Control;
            while (window != null && !window.IsHandleCreated)
            {
                if (window.IsDisposed)
                    return;
                Thread.Sleep(50);
            }

            MiWiManager manager = new MiWiManager(station);
            DebugOut.WriteLine(DebugOut.Station, "Station found on " + manager.Stream.Name);
            DeviceProviderChangedDelegate handler = InterfaceAttached;
            if (handler != null)
                Utils.SafeRaise("InterfaceAttached", () => handler(manager));
        }

        internal static void RaiseExceptionThrown(Exception ex, object sender)
        {
            IDeviceProviderExceptionEventHandler handler = ExceptionThrown;
            if (handler != null)
                Utils.SafeRaise("ExceptionThrown", () => handler(ex, sender));
        }
    }

    /// <summary>
    /// The link to the station hardware.
    /// </summary>
    public abstract class CommStream
    {
        private readonly string name;
        private volatile bool open;

        internal CommStream(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get { return name; }
        }

        internal bool IsOpen
        {
            get { return open; }
        }

        public void Open()
        {
            open = true;
            DebugOut.WriteLine(DebugOut.Station, "Opened " + name);
        }
    }

    /// <summary>
    /// Something that provides loggers: here, a station.
    /// </summary>
    public abstract class DeviceProviderBase
    {
        private readonly CommStream stream;
        private volatile bool enabled = true;

        internal DeviceProviderBase(CommStream stream)
        {
            this.stream = stream;
        }

        public CommStream Stream
        {
            get { return stream; }
        }

        /// <summary>
        /// A disabled provider does not announce its loggers.
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                enabled = value;
                DebugOut.WriteLine(DebugOut.Station, stream.Name + (value ? " enabled" : " disabled"));
            }
        }
    }

    /// <summary>
    /// A USB radio station and the network of beacons and loggers it reaches.
    /// </summary>
    public class MiWiManager : DeviceProviderBase
    {
        private static ushort defaultWirelessUpdateInterval = MiWiDevice.ConvertUpdatePercentageToSeconds(50);

        private readonly StationFile station;
        private readonly List<MiWiDevice> devices = new List<MiWiDevice>();
        private readonly BindingList<RFC1000Beacon> beacons;
        private readonly List<PacketDirection> receivers = new List<PacketDirection>();
        private readonly object sync = new object();
        private bool packetsScheduled;
        private readonly HashSet<MiWiDevice> attached = new HashSet<MiWiDevice>();
        private string debugText = string.Empty;

        internal MiWiManager(StationFile station)
            : base(new RFC1000Stream(station.PortName))
        {
            this.station = station;
            beacons = new BindingList<RFC1000Beacon>(station.Beacons.ToList());
            foreach (LoggerEntry entry in station.Loggers.Where(entry => entry.Supported))
                devices.Add(new MiWiDevice(entry, this));
            Stream.Open();
        }

        /// <summary>
        /// Update interval in seconds a logger gets when this station claims it.
        /// </summary>
        public static ushort DefaultWirelessUpdateInterval
        {
            get { return defaultWirelessUpdateInterval; }
            set { defaultWirelessUpdateInterval = value; }
        }

        public event LoggerConnectionChangedEventHandler LoggerAttached;
        public event LoggerConnectionChangedEventHandler LoggerRemoved;

        public MiWiAddressStruct MyAddress
        {
            get { return station.Address; }
        }

        public ModelRevision MyRevision
        {
            get { return station.Revision; }
        }

        public string MyRole
        {
            get { return station.Role; }
        }

        /// <summary>
        /// The network's clock, kept by the station from this computer's.
        /// </summary>
        public DateTime NetworkTime
        {
            get { return DateTime.Now; }
        }

        public BindingList<RFC1000Beacon> NetworkBeacons
        {
            get { return beacons; }
        }

        /// <summary>
        /// Every supported logger of the network, offline ones included.
        /// </summary>
        public List<MiWiDevice> Devices
        {
            get { return new List<MiWiDevice>(devices); }
        }

        /// <summary>
        /// A tag the station puts on its debug output.
        /// </summary>
        public string DebugText
        {
            get { return debugText; }
            set
            {
                debugText = value ?? string.Empty;
                DebugOut.WriteLine(DebugOut.Network, "Debug text set to '" + debugText + "'");
            }
        }

        public void RegisterPacketReceiver(PacketDirection direction)
        {
            if (direction == null)
                throw new ArgumentNullException("direction");
            lock (sync)
                receivers.Add(direction);
        }

        public void DeRegisterPacketReceiver(PacketReceivedEvent handler)
        {
            lock (sync)
                receivers.RemoveAll(direction => direction.Handler == handler);
        }

        /// <summary>
        /// Asks every logger in range to announce itself. The answers come on a worker thread:
        /// LoggerAttached per supported logger, CommManager.ExceptionThrown per unsupported one.
        /// After the first announce the station also delivers the packets waiting for it.
        /// </summary>
        public void AnnounceMe()
        {
            if (!Enabled)
            {
                DebugOut.WriteLine(DebugOut.Network, Stream.Name + " is disabled; no announce sent");
                return;
            }
            Transmit("announce request", null, null);

            bool deliverPackets;
            lock (sync)
            {
                deliverPackets = !packetsScheduled;
                packetsScheduled = true;
            }

            Utils.RunInBackground("Announce", () =>
            {
                foreach (LoggerEntry entry in station.Loggers)
                {
                    if (!entry.Supported)
                    {
                        CommManager.RaiseExceptionThrown(new DeviceNotSupportedException(entry.SerialNumber, new ModelInfo(entry.Revision)), this);
                        continue;
                    }

                    MiWiDevice device = devices.First(candidate => candidate.Entry == entry);
                    if (!device.COMConnected)
                        continue;
                    device.OnAnnounced();
                    // A logger already attached answers, but is not reported again.
                    lock (sync)
                        if (!attached.Add(device))
                            continue;
                    LoggerConnectionChangedEventHandler handler = LoggerAttached;
                    if (handler != null)
                        Utils.SafeRaise("LoggerAttached", () => handler(device));
                }
            });

            if (deliverPackets)
                Utils.RunInBackground("Packets", DeliverPackets);
        }

        /// <summary>
        /// Sends every logger off the network.
        /// </summary>
        public void KillAll()
        {
            Transmit("kill all", null, null);
            foreach (MiWiDevice device in devices.Where(device => device.COMConnected))
                device.ForceOffline();
        }

        /// <summary>
        /// Restarts the station's radio; the routes it learnt are gone.
        /// </summary>
        public void ResetRFC101A()
        {
            ResetRoutes();
            DebugOut.WriteLine(DebugOut.Network, "Radio of " + Stream.Name + " reset");
        }

        public void ResetRoutes()
        {
            foreach (RFC1000Beacon beacon in station.Beacons)
                lock (beacon.RREPs)
                    beacon.RREPs.Clear();
            DebugOut.WriteLine(DebugOut.Network, "Routes cleared");
        }

        public void SendMessageByShortAddress(MiWiAddressStruct address, IList<byte> data)
        {
            Transmit("message", address, data);
        }

        public void SendMessageByBroadcast(byte[] data)
        {
            Transmit("broadcast", null, data);
        }

        public void BuzzRFC101A(MiWiAddressStruct address, int seconds)
        {
            Transmit("buzz for " + seconds.ToString(CultureInfo.InvariantCulture) + " s", address, null);
        }

        public void KillRFC1000(MiWiAddressStruct address)
        {
            Transmit("kill", address, null);
        }

        public void RFC1000RequestBeacon(MiWiAddressStruct address)
        {
            Transmit("beacon request", address, null);
        }

        public void PushMessage(MiWiAddressStruct address, string message)
        {
            Transmit("text '" + message + "'", address, null);
        }

        public override string ToString()
        {
            return "Station " + MyAddress.ToShortString() + " on " + Stream.Name + " (rev " + MyRevision + ")";
        }

        internal void RaiseLoggerRemoved(MiWiDevice device)
        {
            lock (sync)
                attached.Remove(device);
            LoggerConnectionChangedEventHandler handler = LoggerRemoved;
            if (handler != null)
                Utils.SafeRaise("LoggerRemoved", () => handler(device));
        }

        /// <summary>
        /// The file's beacons, whether or not the list shown to the user still holds them.
        /// </summary>
        internal List<RFC1000Beacon> StationBeacons
        {
            get { return station.Beacons; }
        }

        /// <summary>
        /// The path from the station to an address (station excluded, target included), or null
        /// when the address is neither the station nor one of its beacons. Null too while the
        /// bootloader owns the stream.
        /// </summary>
        internal List<MiWiAddressStruct> RouteTo(MiWiAddressStruct address)
        {
            RFC1000Stream stream = (RFC1000Stream)Stream;
            if (!Enabled || stream.BlockMiWiSending)
                return null;
            if (address == MyAddress)
                return new List<MiWiAddressStruct>();
            RFC1000Beacon beacon = station.Beacons.FirstOrDefault(candidate => candidate.Address == address);
            return beacon == null ? null : beacon.Route;
        }

        /// <summary>
        /// Time one packet takes there and back over a number of hops.
        /// </summary>
        internal static void Travel(int hops)
        {
            Thread.Sleep(Math.Max(1, hops));
        }

        /// <summary>
        /// Puts a frame on the air: here, the debug output records it.
        /// </summary>
        private void Transmit(string what, MiWiAddressStruct? address, IList<byte> data)
        {
            if (((RFC1000Stream)Stream).BlockMiWiSending)
                throw new MiWiRFC1000TimeoutException("The station does not answer: its stream is held by the bootloader.");

            string line = "TX " + what + (address.HasValue ? " to " + address.Value.ToShortString() : string.Empty);
            if (data != null)
                line += ": " + string.Join(" ", data.Select(b => b.ToString("X2", CultureInfo.InvariantCulture)));
            if (address.HasValue && RouteTo(address.Value) == null && !devices.Any(device => device.MyAddress == address.Value))
                line += " (no such node; not acknowledged)";
            DebugOut.WriteLine(DebugOut.Network, line);
        }

        /// <summary>
        /// About a second after the first announce, each packet of the file goes to every
        /// receiver registered for its command.
        /// </summary>
        private void DeliverPackets()
        {
            Thread.Sleep(1000);
            foreach (RxPacket packet in station.Packets)
            {
                List<PacketDirection> targets;
                lock (sync)
                    targets = receivers.Where(direction => direction.Command == packet.Command).ToList();

                DebugOut.WriteLine(DebugOut.Network, "RX " + packet.Command + " from " + packet.Address.ToShortString() + " to " + targets.Count + " receiver(s)");
                foreach (PacketDirection direction in targets)
                    Utils.SafeRaise("Packet " + packet.Command, () => direction.Handler(packet, EventArgs.Empty));
            }
        }
    }

    /// <summary>
    /// The USB-serial bridge's driver and library, as installed on this computer: neither is.
    /// </summary>
    public static class CP2102_USB
    {
        public enum SIReturnCode
        {
            SI_INVALID_PARAMETER = 1,
            SI_INVALID_REQUEST_LENGTH = 2,
            SI_GLOBAL_DATA_ERROR = 3
        }

        public static bool DLLPresent
        {
            get { return false; }
        }

        public static bool DriverPresent
        {
            get { return false; }
        }

        public static string DLLVersionString
        {
            get { return "Not installed"; }
        }

        public static string DriverVersionString
        {
            get { return "Not installed"; }
        }
    }

    /// <summary>
    /// Loads a firmware image from an Intel HEX file and sends it to the station.
    /// </summary>
    public abstract class Bootloader
    {
        public delegate void BootloaderProgressChangedEventHandler(int step, int maximum, int value);

        private readonly CommStream stream;
        private readonly Device.DeviceModel model;
        private List<KeyValuePair<uint, byte[]>> image;
        private ModelRevision targetRevision;
        private ModelInfo supportedModel;

        internal Bootloader(CommStream stream, Device.DeviceModel model)
        {
            this.stream = stream;
            this.model = model;
        }

        public event BootloaderProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// What the station reports after a successful SendHEX; null before.
        /// </summary>
        public ModelInfo SupportedModel
        {
            get { return supportedModel; }
        }

        /// <summary>
        /// Total bytes of the loaded image, or null when none is loaded.
        /// </summary>
        internal int? ImageSize
        {
            get { return image == null ? (int?)null : image.Sum(record => record.Value.Length); }
        }

        /// <summary>
        /// Reads an Intel HEX file (data, end-of-file, extended segment and linear address
        /// records; start address records are skipped). Throws InvalidDataException on a bad
        /// line or checksum; no image is kept then.
        /// </summary>
        public void LoadHEX(string fileName)
        {
            image = null;
            List<KeyValuePair<uint, byte[]>> records = new List<KeyValuePair<uint, byte[]>>();
            uint upper = 0;
            bool end = false;
            int lineNumber = 0;

            foreach (string raw in File.ReadLines(fileName))
            {
                lineNumber++;
                string line = raw.Trim();
                if (line.Length == 0)
                    continue;
                string where = fileName + " line " + lineNumber.ToString(CultureInfo.InvariantCulture);
                if (end)
                    throw new InvalidDataException(where + ": data after the end-of-file record.");
                if (line[0] != ':' || line.Length < 11 || line.Length % 2 == 0)
                    throw new InvalidDataException(where + ": not an Intel HEX record.");

                byte[] bytes = new byte[(line.Length - 1) / 2];
                byte sum = 0;
                for (int i = 0; i < bytes.Length; i++)
                {
                    if (!byte.TryParse(line.Substring(1 + 2 * i, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out bytes[i]))
                        throw new InvalidDataException(where + ": bad hex digits.");
                    sum += bytes[i];
                }

                int count = bytes[0];
                if (bytes.Length != count + 5)
                    throw new InvalidDataException(where + ": length does not match the record.");
                if (sum != 0)
                    throw new InvalidDataException(where + ": checksum error.");

                uint offset = (uint)(bytes[1] << 8 | bytes[2]);
                byte[] data = new byte[count];
                Array.Copy(bytes, 4, data, 0, count);
                switch (bytes[3])
                {
                    case 0x00:
                        records.Add(new KeyValuePair<uint, byte[]>(upper + offset, data));
                        break;
                    case 0x01:
                        end = true;
                        break;
                    case 0x02:
                        upper = (uint)(AddressWord(data, where) << 4);
                        break;
                    case 0x04:
                        upper = (uint)(AddressWord(data, where) << 16);
                        break;
                    case 0x03:
                    case 0x05:
                        break;
                    default:
                        throw new InvalidDataException(where + ": unknown record type " + bytes[3].ToString("X2", CultureInfo.InvariantCulture) + ".");
                }
            }

            if (!end)
                throw new InvalidDataException(fileName + ": no end-of-file record.");
            image = records;
            DebugOut.WriteLine("Bootloader", "Loaded " + fileName + ": " + records.Count + " records, " + ImageSize + " bytes");
        }

        private static int AddressWord(byte[] data, string where)
        {
            if (data.Length != 2)
                throw new InvalidDataException(where + ": an address record holds two bytes.");
            return data[0] << 8 | data[1];
        }

        /// <summary>
        /// Checks that an image is loaded and made for the model; force skips the model check.
        /// Remembers the revision of the device to flash.
        /// </summary>
        public void CheckImageCompatibility(Device.DeviceModel targetModel, DeviceProtocols protocols, ModelRevision revision, bool force)
        {
            if (image == null)
                throw new InvalidOperationException("No firmware image is loaded.");
            if (!force && targetModel != model)
                throw new InvalidOperationException("The image is for " + model + ", not " + targetModel + ".");
            targetRevision = revision;
            DebugOut.WriteLine("Bootloader", "Image fits " + targetModel + " rev " + revision + " (" + protocols + " protocols)");
        }

        /// <summary>
        /// Sends the loaded image record by record over the open stream, reporting progress.
        /// </summary>
        public void SendHEX()
        {
            List<KeyValuePair<uint, byte[]>> records = image;
            if (records == null)
                throw new InvalidOperationException("No firmware image is loaded.");
            if (stream == null || !stream.IsOpen)
                throw new IOException("The station's stream is not open.");

            supportedModel = null;
            BootloaderProgressChangedEventHandler handler = ProgressChanged;
            for (int i = 0; i < records.Count; i++)
            {
                Thread.Sleep(1);
                if (handler != null)
                    handler(1, records.Count, i + 1);
            }
            DebugOut.WriteLine("Bootloader", "Sent " + records.Count + " records over " + stream.Name);
            if (targetRevision != null)
                supportedModel = new ModelInfo(targetRevision);
        }
    }

    public class BootloaderRFC1000 : Bootloader
    {
        /// <summary>
        /// The stream may be null for an image that is only sent over the network.
        /// </summary>
        public BootloaderRFC1000(CommStream stream)
            : base(stream, Device.DeviceModel.RFC1000)
        {
        }
    }
}

namespace VelleNix.Communications.USB
{
    /// <summary>
    /// The station's USB serial stream.
    /// </summary>
    public class RFC1000Stream : CommStream
    {
        private volatile bool blockMiWiSending;

        internal RFC1000Stream(string name)
            : base(name)
        {
        }

        /// <summary>
        /// While set, the bootloader owns the stream and radio traffic is refused.
        /// </summary>
        public bool BlockMiWiSending
        {
            get { return blockMiWiSending; }
            set { blockMiWiSending = value; }
        }
    }
}
