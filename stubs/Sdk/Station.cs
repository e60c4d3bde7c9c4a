// Stand-in for the device SDK: reads the station file (named by STATION_FILE) that the stand-in
// plays the station from. stubs/station.xml is an example and describes the format.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using VelleNix.Channels;
using VelleNix.Communications.MiWi;
using VelleNix.Configuration;
using VelleNix.Units;

namespace VelleNix
{
    /// <summary>
    /// A station as its file describes it: its address, beacons, loggers and waiting packets.
    /// </summary>
    internal sealed class StationFile
    {
        internal string PortName;
        internal MiWiAddressStruct Address;
        internal ModelRevision Revision;
        internal string Role;
        internal readonly List<RFC1000Beacon> Beacons = new List<RFC1000Beacon>();
        internal readonly List<LoggerEntry> Loggers = new List<LoggerEntry>();
        internal readonly List<RxPacket> Packets = new List<RxPacket>();

        private static readonly char[] spaces = { ' ', '\t', '\r', '\n' };

        /// <summary>
        /// Reads the file; throws (IOException, XmlException, InvalidDataException, FormatException)
        /// when it cannot be read or is not a station file.
        /// </summary>
        internal static StationFile Load(string path)
        {
            XElement root = XDocument.Load(path).Root;
            if (root.Name != "station")
                throw new InvalidDataException("The root element must be <station>.");

            StationFile file = new StationFile();
            ushort pan = Number16(Required(root, "pan"));
            file.PortName = Optional(root, "port", Path.GetFileName(path));
            file.Address = new MiWiAddressStruct(Number16(Required(root, "shortAddress")), pan, LongAddress(Required(root, "longAddress")));
            file.Revision = ModelRevision.Parse(Required(root, "revision"));
            file.Role = Optional(root, "role", "Coordinator");

            foreach (XElement element in root.Elements("beacon"))
                file.Beacons.Add(ReadBeacon(element, pan));
            foreach (XElement element in root.Elements("logger"))
                file.Loggers.Add(ReadLogger(element, file, pan));
            foreach (XElement element in root.Elements("packet"))
            {
                MiWiCommands command = (MiWiCommands)Enum.Parse(typeof(MiWiCommands), Required(element, "command"));
                file.Packets.Add(new RxPacket(command, Node(Required(element, "from"), pan), Payload(Required(element, "payload"))));
            }

            if (file.Loggers.Select(logger => logger.SerialNumber).Distinct().Count() != file.Loggers.Count)
                throw new InvalidDataException("Serial numbers must be distinct.");
            return file;
        }

        private static RFC1000Beacon ReadBeacon(XElement element, ushort stationPan)
        {
            ushort pan = Number16(Optional(element, "pan", stationPan.ToString(CultureInfo.InvariantCulture)));
            MiWiAddressStruct address = Node(Required(element, "address"), pan);
            List<MiWiAddressStruct> route = Required(element, "route").Split(spaces, StringSplitOptions.RemoveEmptyEntries).Select(text => Node(text, pan)).ToList();
            if (route.Count == 0 || route[route.Count - 1] != address)
                throw new InvalidDataException("The route of beacon " + address.ToShortString() + " must end at the beacon.");
            byte maxRREPs = byte.Parse(Optional(element, "maxRREPs", "8"), CultureInfo.InvariantCulture);
            return new RFC1000Beacon(address, route, maxRREPs, YesNo(Optional(element, "pcConnection", "no")));
        }

        private static LoggerEntry ReadLogger(XElement element, StationFile file, ushort pan)
        {
            LoggerEntry entry = new LoggerEntry();
            entry.SerialNumber = Required(element, "serial");
            entry.ID = Optional(element, "id", entry.SerialNumber);
            entry.Model = Optional(element, "model", "Wireless logger");
            entry.Revision = ModelRevision.Parse(Optional(element, "revision", "1.0"));
            entry.Supported = YesNo(Optional(element, "supported", "yes"));
            entry.Battery = int.Parse(Optional(element, "battery", "100"), CultureInfo.InvariantCulture);
            entry.ReadingRate = MiWiDevice.RateFor(Number(Optional(element, "rate", "10")));
            entry.CalibrationDate = DateTime.ParseExact(Optional(element, "calibrated", "2024-01-01"), "yyyy-MM-dd", CultureInfo.InvariantCulture);
            entry.Address = Node(Required(element, "address"), pan);

            switch (Optional(element, "owner", "nobody"))
            {
                case "mine":
                    entry.Owner = MiWiDevice.enumOwner.MyManager;
                    break;
                case "nobody":
                    entry.Owner = MiWiDevice.enumOwner.NoManager;
                    break;
                case "other":
                    entry.Owner = MiWiDevice.enumOwner.NotMyManager;
                    break;
                default:
                    throw new InvalidDataException("Logger " + entry.SerialNumber + ": owner must be mine, nobody or other.");
            }

            // Logging since some minutes ago, or stopped: with data when it was started once.
            DateTime now = DateTime.Now;
            string started = Optional(element, "startedMinutesAgo", null);
            entry.Status = (enumDeviceOnlineStatus)Enum.Parse(typeof(enumDeviceOnlineStatus), Optional(element, "status", "LoggingStopped"));
            if (entry.Status == enumDeviceOnlineStatus.LoggingStarted)
            {
                if (started == null)
                    throw new InvalidDataException("Logger " + entry.SerialNumber + ": a logging logger needs startedMinutesAgo.");
                entry.StartDate = now.AddMinutes(-Number(started));
            }
            else if (entry.Status == enumDeviceOnlineStatus.LoggingStopped)
            {
                entry.StartDate = started == null ? DateTime.MinValue : now.AddMinutes(-Number(started));
                if (started != null)
                    entry.StopDate = now.AddMinutes(-Number(Optional(element, "stoppedMinutesAgo", "0")));
            }
            else
            {
                throw new InvalidDataException("Logger " + entry.SerialNumber + ": status must be LoggingStarted or LoggingStopped.");
            }

            // A logger talks through the beacon whose short address shares its high byte.
            RFC1000Beacon parent = file.Beacons.FirstOrDefault(beacon => (beacon.Address.ShortAddress & 0xFF00) == (entry.Address.ShortAddress & 0xFF00));
            entry.Parent = parent == null ? file.Address : parent.Address;
            entry.Hops = (parent == null ? 0 : parent.Hops) + 1;

            foreach (XElement channel in element.Elements("channel"))
                entry.Channels.Add(ReadChannel(channel));
            if (entry.Supported && entry.Channels.Count == 0)
                throw new InvalidDataException("Logger " + entry.SerialNumber + " has no channel.");
            return entry;
        }

        private static Channel ReadChannel(XElement element)
        {
            Unit unit = Unit.GetUnitFromBase((UnitBase)Enum.Parse(typeof(UnitBase), Required(element, "unit")));
            ValueRange range = new ValueRange(Number(Required(element, "min")), Number(Required(element, "max")));
            double resolution = Number(Optional(element, "resolution", "0.1"));
            double period = Number(Optional(element, "period", "600"));
            if (resolution <= 0 || period <= 0)
                throw new InvalidDataException("Channel resolution and period must be positive.");

            double[] calibration = Optional(element, "calibration", "0 1").Split(spaces, StringSplitOptions.RemoveEmptyEntries).Select(Number).ToArray();
            if (calibration.Length != 2)
                throw new InvalidDataException("A channel calibration is 'offset gain'.");

            string alarm = Optional(element, "alarmAbove", null);
            return new Channel(Required(element, "name"), unit, range, resolution, new CalibrationInfo(calibration[0], calibration[1]),
                Number(Optional(element, "base", "20")), Number(Optional(element, "amplitude", "1")), period,
                alarm == null ? (double?)null : Number(alarm));
        }

        private static string Required(XElement element, string name)
        {
            XAttribute attribute = element.Attribute(name);
            if (attribute == null)
                throw new InvalidDataException("<" + element.Name + "> needs the attribute " + name + ".");
            return attribute.Value.Trim();
        }

        private static string Optional(XElement element, string name, string fallback)
        {
            XAttribute attribute = element.Attribute(name);
            return attribute == null ? fallback : attribute.Value.Trim();
        }

        private static bool YesNo(string text)
        {
            if (text == "yes")
                return true;
            if (text == "no")
                return false;
            throw new InvalidDataException("Expected yes or no, found '" + text + "'.");
        }

        private static double Number(string text)
        {
            return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A whole number, decimal or 0x-hex.
        /// </summary>
        private static uint Whole(string text, uint maximum)
        {
            uint value = text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? uint.Parse(text.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture)
                : uint.Parse(text, NumberStyles.None, CultureInfo.InvariantCulture);
            if (value > maximum)
                throw new InvalidDataException("'" + text + "' is out of range.");
            return value;
        }

        private static ushort Number16(string text)
        {
            return (ushort)Whole(text, ushort.MaxValue);
        }

        private static MiWiAddressStruct Node(string text, ushort pan)
        {
            return new MiWiAddressStruct(Number16(text), pan, null);
        }

        /// <summary>
        /// Eight hex bytes, e.g. "02 00 00 00 00 00 10 01".
        /// </summary>
        private static byte[] LongAddress(string text)
        {
            byte[] bytes = text.Split(spaces, StringSplitOptions.RemoveEmptyEntries).Select(part => (byte)Whole("0x" + part, byte.MaxValue)).ToArray();
            if (bytes.Length != 8)
                throw new InvalidDataException("A long address has eight bytes.");
            return bytes;
        }

        /// <summary>
        /// Bytes given as decimal or 0x-hex numbers and 'quoted text' (its ASCII bytes).
        /// </summary>
        private static byte[] Payload(string text)
        {
            List<byte> bytes = new List<byte>();
            foreach (Match token in Regex.Matches(text, @"'[^']*'|\S+"))
            {
                if (token.Value.StartsWith("'", StringComparison.Ordinal))
                    bytes.AddRange(Encoding.ASCII.GetBytes(token.Value.Substring(1, token.Value.Length - 2)));
                else
                    bytes.Add((byte)Whole(token.Value, byte.MaxValue));
            }
            return bytes.ToArray();
        }
    }

    /// <summary>
    /// A logger as its file entry describes it; MiWiDevice keeps the state that changes.
    /// </summary>
    internal sealed class LoggerEntry
    {
        internal string SerialNumber;
        internal string ID;
        internal string Model;
        internal ModelRevision Revision;
        internal bool Supported;
        internal MiWiDevice.enumOwner Owner;
        internal enumDeviceOnlineStatus Status;
        internal int Battery;
        internal Device.ReadingRateInfo ReadingRate;
        internal DateTime CalibrationDate;
        internal DateTime StartDate;
        internal DateTime? StopDate;
        internal MiWiAddressStruct Address;
        internal MiWiAddressStruct Parent;
        internal int Hops;
        internal readonly List<Channel> Channels = new List<Channel>();
    }
}
