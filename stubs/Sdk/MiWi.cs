// Stand-in for the device SDK: the radio network (addresses, beacons, packets) and the network
// tools. A node exists when it is the station or a beacon of the station file; hops come from
// the beacon's route in that file, and times are measured while the packets "travel".
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using MTCommon.Extensions;

namespace VelleNix.Communications.MiWi
{
    /// <summary>
    /// Gives the network tools (ping, repeated ping, trace, route-table read, file send and
    /// receive, and image load) a shared run pattern: each Start hands ToolRunner.Run a work
    /// delegate that runs on a background thread. The work asks the manager for a route to the
    /// node, returns false when that route is null, and otherwise calls MiWiManager.Travel with the
    /// route's hop count per packet or hop. A non-critical exception in the work counts as failure.
    /// The finish callback then stores the outcome, and only after that is the completion handler
    /// raised with the tool as sender, so results should be read from that handler. Addresses
    /// compare equal on short address and PAN alone, so two nodes with different long addresses can
    /// still match.
    /// </summary>
    public delegate void PacketReceivedEvent(object sender, EventArgs e);

    public enum MiWiCommands
    {
        WillowTagPacket,
        Diagnostic,
        StationQuery
    }

    /// <summary>
    /// A node address: short address within a PAN, plus the node's 8-byte long address.
    /// Two addresses are equal when short address and PAN match.
    /// </summary>
    public struct MiWiAddressStruct
    {
        private readonly ushort shortAddress;
        private readonly ushort panId;
        private readonly byte[] longAddress;

        internal MiWiAddressStruct(ushort shortAddress, ushort panId, byte[] longAddress)
        {
            this.shortAddress = shortAddress;
            this.panId = panId;
            this.longAddress = longAddress;
        }

        public ushort ShortAddress
        {
            get { return shortAddress; }
        }

        public ushort PANID
        {
            get { return panId; }
        }

        /// <summary>
        /// A copy of the long address; all zero when it is not known.
        /// </summary>
        public byte[] LongAddressBytes
        {
            get { return longAddress == null ? new byte[8] : (byte[])longAddress.Clone(); }
        }

        public static bool operator ==(MiWiAddressStruct a, MiWiAddressStruct b)
        {
            return a.shortAddress == b.shortAddress && a.panId == b.panId;
        }

        public static bool operator !=(MiWiAddressStruct a, MiWiAddressStruct b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is MiWiAddressStruct && this == (MiWiAddressStruct)obj;
        }

        public override int GetHashCode()
        {
            return shortAddress << 16 | panId;
        }

        public string ToShortString()
        {
            return "0x" + shortAddress.ToString("X4", CultureInfo.InvariantCulture);
        }

        public string ToLongString()
        {
            return string.Join(":", LongAddressBytes.Select(b => b.ToString("X2", CultureInfo.InvariantCulture)));
        }

        public override string ToString()
        {
            return ToShortString() + " (PAN 0x" + panId.ToString("X4", CultureInfo.InvariantCulture) + ")";
        }
    }

    /// <summary>
    /// A beacon (router) of the network.
    /// </summary>
    public class RFC1000Beacon
    {
        private readonly MiWiAddressStruct address;
        private readonly List<MiWiAddressStruct> route;
        private readonly byte maxRREPs;
        private readonly bool hasPCConnection;
        private readonly Dictionary<byte, MiWiRREPEntry> rreps = new Dictionary<byte, MiWiRREPEntry>();

        internal RFC1000Beacon(MiWiAddressStruct address, List<MiWiAddressStruct> route, byte maxRREPs, bool hasPCConnection)
        {
            this.address = address;
            this.route = route;
            this.maxRREPs = maxRREPs;
            this.hasPCConnection = hasPCConnection;
        }

        public MiWiAddressStruct Address
        {
            get { return address; }
        }

        public ushort PANID
        {
            get { return address.PANID; }
        }

        /// <summary>
        /// Hops from the station.
        /// </summary>
        public int Hops
        {
            get { return route.Count; }
        }

        public bool HasPCConnection
        {
            get { return hasPCConnection; }
        }

        /// <summary>
        /// Size of the beacon's route table.
        /// </summary>
        public byte MaxRREPs
        {
            get { return maxRREPs; }
        }

        /// <summary>
        /// The route table as last read by an RREPGetter, by entry number.
        /// </summary>
        [Browsable(false)]
        public Dictionary<byte, MiWiRREPEntry> RREPs
        {
            get { return rreps; }
        }

        /// <summary>
        /// The path from the station: every hop after it, ending at this beacon.
        /// </summary>
        internal List<MiWiAddressStruct> Route
        {
            get { return new List<MiWiAddressStruct>(route); }
        }

        public static string GetInfoHeader()
        {
            return "Address\tPAN ID\tHops\tPC connection\tMax RREPs";
        }

        public string GetInfoString()
        {
            return string.Join("\t", address.ToShortString(), "0x" + PANID.ToString("X4", CultureInfo.InvariantCulture),
                Hops.ToString(CultureInfo.InvariantCulture), hasPCConnection ? "yes" : "no", maxRREPs.ToString(CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// One entry of a beacon's route table: where a destination is reached through.
    /// </summary>
    public class MiWiRREPEntry
    {
        private readonly MiWiAddressStruct destination;
        private readonly MiWiAddressStruct nextHop;
        private readonly int hops;

        internal MiWiRREPEntry(MiWiAddressStruct destination, MiWiAddressStruct nextHop, int hops)
        {
            this.destination = destination;
            this.nextHop = nextHop;
            this.hops = hops;
        }

        public override string ToString()
        {
            return destination.ToShortString() + " via " + nextHop.ToShortString() + ", " + hops.ToString(CultureInfo.InvariantCulture) + (hops == 1 ? " hop" : " hops");
        }
    }

    /// <summary>
    /// A packet the station received.
    /// </summary>
    public class RxPacket
    {
        private readonly MiWiCommands command;
        private readonly MiWiAddressStruct address;
        private readonly byte[] payload;

        internal RxPacket(MiWiCommands command, MiWiAddressStruct address, byte[] payload)
        {
            this.command = command;
            this.address = address;
            this.payload = payload;
        }

        internal MiWiCommands Command
        {
            get { return command; }
        }

        public byte[] Payload
        {
            get { return payload; }
        }

        /// <summary>
        /// The sender.
        /// </summary>
        public MiWiAddressStruct Address
        {
            get { return address; }
        }
    }

    /// <summary>
    /// Sends the packets of one command to a handler.
    /// </summary>
    public class PacketDirection
    {
        private readonly PacketReceivedEvent handler;
        private readonly MiWiCommands command;

        public PacketDirection(PacketReceivedEvent handler, MiWiCommands command)
        {
            if (handler == null)
                throw new ArgumentNullException("handler");
            this.handler = handler;
            this.command = command;
        }

        internal PacketReceivedEvent Handler
        {
            get { return handler; }
        }

        internal MiWiCommands Command
        {
            get { return command; }
        }
    }

    /// <summary>
    /// Runs a network tool on a background thread: the work tells success, then finish (if any)
    /// records it and marks the tool done, and the completion handler (if any) is called with
    /// the tool as sender.
    /// </summary>
    internal static class ToolRunner
    {
        internal static void Run(string name, object tool, EventHandler completed, Func<bool> work, Action<bool> finish)
        {
            Utils.RunInBackground(name, () =>
            {
                bool succeeded = false;
                try
                {
                    succeeded = work();
                }
                catch (Exception ex)
                {
                    if (Utils.IsCriticalException(ex))
                        throw;
                    DebugOut.WriteLine(DebugOut.Network, name + " failed: " + ex.Message);
                }
                if (finish != null)
                    finish(succeeded);
                DebugOut.WriteLine(DebugOut.Network, name + (succeeded ? " succeeded" : " failed"));
                if (completed != null)
                    Utils.SafeRaise(name, () => completed(tool, EventArgs.Empty));
            });
        }

        internal static void RaiseText(EventHandler handler, string text)
        {
            if (handler != null)
                Utils.SafeRaise("TextOutput", () => handler(text, EventArgs.Empty));
        }
    }

    public class Pinger
    {
        private readonly MiWiAddressStruct target;
        private readonly MiWiManager manager;
        private readonly EventHandler completed;
        private volatile bool succeeded;
        private TimeSpan transitTime;

        public Pinger(MiWiAddressStruct target, MiWiManager manager, EventHandler completed)
        {
            this.target = target;
            this.manager = manager;
            this.completed = completed;
        }

        public bool Succeeded
        {
            get { return succeeded; }
        }

        public MiWiAddressStruct Recipient
        {
            get { return target; }
        }

        /// <summary>
        /// Time from send to reply.
        /// </summary>
        public TimeSpan TransitTime
        {
            get { return transitTime; }
        }

        public void Start()
        {
            ToolRunner.Run("Ping " + target.ToShortString(), this, completed, () =>
            {
                Stopwatch watch = Stopwatch.StartNew();
                List<MiWiAddressStruct> route = manager.RouteTo(target);
                if (route != null)
                    MiWiManager.Travel(route.Count);
                transitTime = watch.Elapsed;
                return route != null;
            }, ok => succeeded = ok);
        }
    }

    public class MultiPinger
    {
        private readonly MiWiAddressStruct target;
        private readonly MiWiManager manager;
        private readonly EventHandler completed;
        private readonly int count;
        private volatile bool running;
        private volatile bool succeeded;
        private int replies;
        private double lossPercentage;
        private double averageTripTimeMS;

        public MultiPinger(MiWiAddressStruct target, MiWiManager manager, EventHandler completed, int count)
        {
            this.target = target;
            this.manager = manager;
            this.completed = completed;
            this.count = count;
        }

        public bool Running
        {
            get { return running; }
        }

        public bool Succeeded
        {
            get { return succeeded; }
        }

        public double LossPercentage
        {
            get { return lossPercentage; }
        }

        public double AverageTripTimeMS
        {
            get { return averageTripTimeMS; }
        }

        public void Start()
        {
            running = true;
            ToolRunner.Run("Multi-ping " + target.ToShortString(), this, completed, () =>
            {
                double totalMs = 0;
                replies = 0;
                for (int i = 0; i < count; i++)
                {
                    Stopwatch watch = Stopwatch.StartNew();
                    List<MiWiAddressStruct> route = manager.RouteTo(target);
                    if (route == null)
                        continue;
                    MiWiManager.Travel(route.Count);
                    totalMs += watch.Elapsed.TotalMilliseconds;
                    replies++;
                }
                lossPercentage = count > 0 ? (count - replies) * 100.0 / count : 100.0;
                averageTripTimeMS = replies > 0 ? totalMs / replies : 0;
                return replies > 0;
            }, ok =>
            {
                succeeded = ok;
                running = false;
            });
        }

        public string GetResultsString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Pinged {0} {1} times: {2} replies, {3:0.##}% lost, average trip {4:0.###} ms\r\n",
                target, count, replies, lossPercentage, averageTripTimeMS);
        }
    }

    public class TraceRouter
    {
        private readonly MiWiAddressStruct target;
        private readonly MiWiAddressStruct source;
        private readonly MiWiManager manager;
        private readonly EventHandler completed;
        private volatile bool running;
        private volatile bool succeeded;
        private List<MiWiAddressStruct> addressHops = new List<MiWiAddressStruct>();

        public TraceRouter(MiWiAddressStruct target, MiWiAddressStruct source, MiWiManager manager, EventHandler completed)
        {
            this.target = target;
            this.source = source;
            this.manager = manager;
            this.completed = completed;
        }

        public bool Running
        {
            get { return running; }
        }

        public bool Succeeded
        {
            get { return succeeded; }
        }

        public MiWiAddressStruct StartTarget
        {
            get { return target; }
        }

        public MiWiAddressStruct Recipient
        {
            get { return target; }
        }

        /// <summary>
        /// The nodes passed, from the source to the target.
        /// </summary>
        public List<MiWiAddressStruct> AddressHops
        {
            get { return addressHops; }
        }

        public void Start()
        {
            running = true;
            ToolRunner.Run("Trace " + target.ToShortString(), this, completed, () =>
            {
                List<MiWiAddressStruct> route = manager.RouteTo(target);
                if (route == null)
                    return false;
                if (source != manager.MyAddress)
                {
                    int at = route.IndexOf(source);
                    if (at < 0)
                        return false;
                    route = route.GetRange(at + 1, route.Count - at - 1);
                }

                List<MiWiAddressStruct> hops = new List<MiWiAddressStruct> { source };
                foreach (MiWiAddressStruct hop in route)
                {
                    MiWiManager.Travel(1);
                    hops.Add(hop);
                }
                addressHops = hops;
                return true;
            }, ok =>
            {
                succeeded = ok;
                running = false;
            });
        }
    }

    /// <summary>
    /// Reads entries of a beacon's route table into its RREPs.
    /// </summary>
    public class RREPGetter
    {
        private readonly RFC1000Beacon beacon;
        private readonly MiWiManager manager;
        private readonly EventHandler completed;
        private readonly byte start;
        private readonly byte count;

        public RREPGetter(RFC1000Beacon beacon, MiWiManager manager, EventHandler completed, byte start, byte count)
        {
            this.beacon = beacon;
            this.manager = manager;
            this.completed = completed;
            this.start = start;
            this.count = count;
        }

        public void Start()
        {
            ToolRunner.Run("Route table of " + beacon.Address.ToShortString(), this, completed, () =>
            {
                List<MiWiAddressStruct> own = manager.RouteTo(beacon.Address);
                if (own == null || own.Count == 0)
                    return false;

                List<MiWiRREPEntry> table = BuildTable(own);
                lock (beacon.RREPs)
                {
                    for (int i = start; i < start + count; i++)
                    {
                        MiWiManager.Travel(own.Count);
                        if (i < table.Count)
                            beacon.RREPs[(byte)i] = table[i];
                        else
                            beacon.RREPs.Remove((byte)i);
                    }
                }
                return true;
            }, null);
        }

        /// <summary>
        /// The beacon's table: back to the station, on to beacons routed through it, and to the
        /// loggers attached to it.
        /// </summary>
        private List<MiWiRREPEntry> BuildTable(List<MiWiAddressStruct> own)
        {
            List<MiWiRREPEntry> table = new List<MiWiRREPEntry>();
            table.Add(new MiWiRREPEntry(manager.MyAddress, own.Count > 1 ? own[own.Count - 2] : manager.MyAddress, own.Count));

            foreach (RFC1000Beacon other in manager.StationBeacons)
            {
                List<MiWiAddressStruct> route = other.Route;
                int at = route.IndexOf(beacon.Address);
                if (at >= 0 && at < route.Count - 1)
                    table.Add(new MiWiRREPEntry(other.Address, route[at + 1], route.Count - 1 - at));
            }

            foreach (MiWiDevice device in manager.Devices)
            {
                if (device.COMConnected && device.MyEndPointAddress == beacon.Address)
                    table.Add(new MiWiRREPEntry(device.MyAddress, device.MyAddress, 1));
            }
            return table;
        }
    }

    /// <summary>
    /// Sends a file to a node in 64-byte packets.
    /// </summary>
    public class BinaryTx
    {
        private const int PacketSize = 64;
        private const int MaxRetries = 3;

        private readonly MiWiAddressStruct target;
        private readonly MiWiManager manager;
        private readonly EventHandler completed;
        private readonly string fileName;
        private readonly List<byte> data;
        private readonly List<DateTime> packetSendTimes = new List<DateTime>();
        private volatile bool succeeded;
        private int packets;
        private int retries;

        public BinaryTx(MiWiAddressStruct target, MiWiManager manager, EventHandler completed, string fileName, List<byte> data)
        {
            this.target = target;
            this.manager = manager;
            this.completed = completed;
            this.fileName = fileName;
            this.data = new List<byte>(data);
        }

        /// <summary>
        /// Progress lines; the sender is the text.
        /// </summary>
        public event EventHandler TextOutput;

        public bool Succeeded
        {
            get { return succeeded; }
        }

        public MiWiAddressStruct Recipient
        {
            get { return target; }
        }

        public List<DateTime> PacketSendTimes
        {
            get { return packetSendTimes; }
        }

        public int Packets
        {
            get { return packets; }
        }

        public int Retries
        {
            get { return retries; }
        }

        public void Start()
        {
            ToolRunner.Run("Send " + fileName + " to " + target.ToShortString(), this, completed, () =>
            {
                List<MiWiAddressStruct> route = manager.RouteTo(target);
                if (route == null)
                {
                    // The first packet is never acknowledged.
                    for (retries = 0; retries < MaxRetries; retries++)
                        MiWiManager.Travel(1);
                    return false;
                }

                int total = Math.Max(1, (data.Count + PacketSize - 1) / PacketSize);
                for (int i = 0; i < total; i++)
                {
                    packetSendTimes.Add(DateTime.Now);
                    MiWiManager.Travel(route.Count);
                    packets++;
                    if (i % 16 == 0 || i == total - 1)
                        ToolRunner.RaiseText(TextOutput, string.Format(CultureInfo.InvariantCulture, "Sent packet {0} of {1} of {2} to {3}\r\n", i + 1, total, fileName, target.ToShortString()));
                }
                return true;
            }, ok => succeeded = ok);
        }
    }

    /// <summary>
    /// Receives a file a node offers. The stand-in's beacons hold no files; the bytes received
    /// are the file name's bytes repeated to the offered length.
    /// </summary>
    public class BinaryRx
    {
        private const int PacketSize = 64;

        private readonly MiWiManager manager;
        private readonly MiWiAddressStruct sender;
        private readonly string fileName;
        private readonly int length;
        private readonly EventHandler completed;
        private readonly List<byte> buffer = new List<byte>();
        private volatile bool succeeded;

        public BinaryRx(MiWiManager manager, MiWiAddressStruct sender, string fileName, int length, EventHandler completed)
        {
            this.manager = manager;
            this.sender = sender;
            this.fileName = fileName;
            this.length = length;
            this.completed = completed;
        }

        /// <summary>
        /// Progress lines; the sender is the text.
        /// </summary>
        public event EventHandler TextOutput;

        public bool Succeeded
        {
            get { return succeeded; }
        }

        public string FileName
        {
            get { return fileName; }
        }

        public List<byte> Buffer
        {
            get { return buffer; }
        }

        /// <summary>
        /// The node the file comes from.
        /// </summary>
        public MiWiAddressStruct Recipient
        {
            get { return sender; }
        }

        public void Start()
        {
            ToolRunner.Run("Receive " + fileName + " from " + sender.ToShortString(), this, completed, () =>
            {
                List<MiWiAddressStruct> route = manager.RouteTo(sender);
                if (route == null || length < 0)
                    return false;

                byte[] pattern = string.IsNullOrEmpty(fileName) ? new byte[] { 0 } : fileName.ToBytes();
                int total = Math.Max(1, (length + PacketSize - 1) / PacketSize);
                for (int i = 0; i < total; i++)
                {
                    MiWiManager.Travel(route.Count);
                    int end = Math.Min(length, (i + 1) * PacketSize);
                    for (int at = buffer.Count; at < end; at++)
                        buffer.Add(pattern[at % pattern.Length]);
                    if (i % 16 == 0 || i == total - 1)
                        ToolRunner.RaiseText(TextOutput, string.Format(CultureInfo.InvariantCulture, "Received {0} of {1} bytes of {2}\r\n", buffer.Count, length, fileName));
                }
                return true;
            }, ok => succeeded = ok);
        }
    }

    /// <summary>
    /// Sends a loaded firmware image to a beacon over the network.
    /// </summary>
    public class NetBootloader
    {
        private const int BlockSize = 64;

        private readonly RFC1000Beacon beacon;
        private readonly MiWiManager manager;
        private readonly EventHandler completed;
        private readonly BootloaderRFC1000 bootloader;
        private volatile bool succeeded;

        public NetBootloader(RFC1000Beacon beacon, MiWiManager manager, EventHandler completed, BootloaderRFC1000 bootloader)
        {
            this.beacon = beacon;
            this.manager = manager;
            this.completed = completed;
            this.bootloader = bootloader;
        }

        public bool Succeeded
        {
            get { return succeeded; }
        }

        public void Start()
        {
            ToolRunner.Run("Bootload " + beacon.Address.ToShortString(), this, completed, () =>
            {
                int? size = bootloader == null ? null : bootloader.ImageSize;
                List<MiWiAddressStruct> route = manager.RouteTo(beacon.Address);
                if (size == null || route == null)
                    return false;

                int blocks = Math.Max(1, (size.Value + BlockSize - 1) / BlockSize);
                for (int i = 0; i < blocks; i++)
                    MiWiManager.Travel(route.Count);
                DebugOut.WriteLine(DebugOut.Network, "Sent " + size.Value + " image bytes in " + blocks + " blocks to " + beacon.Address.ToShortString());
                return true;
            }, ok => succeeded = ok);
        }
    }
}
