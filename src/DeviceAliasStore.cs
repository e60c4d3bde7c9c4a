using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using CalvaRa;

public static partial class DeviceAliasStore
{
    /// <summary>
    /// Null until first read. Every access goes through _locker.
    /// </summary>
    private static BindingList<DeviceAlias> _deviceAliases = null;

    private static XmlSerializer _deviceAliasesSerializer = new XmlSerializer(typeof(BindingList<DeviceAlias>));

    private static object _locker = new object();

    /// <summary>
    /// The XML file in the user's application data folder that keeps the aliases
    /// </summary>
    private static string GetFilePath()
    {
        return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "CalvaRa", "DeviceAliases.xml");
    }

    /// <summary>
    /// The alias list, read from its file on first use
    /// </summary>
    public static BindingList<DeviceAlias> GetDeviceAliases()
    {
        lock (_locker)
        {
            if (_deviceAliases == null)
            {
                string path = GetFilePath();
                // With no file yet the list starts empty until Save writes one. A Deserialize
                // failure leaves the field null, so the next call tries the file again.
                if (File.Exists(path))
                {
                    using (StreamReader reader = new StreamReader(path))
                        _deviceAliases = (BindingList<DeviceAlias>)_deviceAliasesSerializer.Deserialize(reader);
                }
                else
                {
                    _deviceAliases = new BindingList<DeviceAlias>();
                }
            }
            return _deviceAliases;
        }
    }

    /// <summary>
    /// A snapshot of the aliases, safe to walk from any thread
    /// </summary>
    public static IEnumerable<DeviceAlias> GetAliases()
    {
        lock (_locker)
            return GetDeviceAliases().ToArray();
    }

    /// <summary>
    /// Writes the alias list to its file
    /// </summary>
    public static void Save()
    {
        lock (_locker)
        {
            string path = GetFilePath();
            // The folder is created on first save. StreamWriter replaces the whole file each time.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (StreamWriter writer = new StreamWriter(path))
                _deviceAliasesSerializer.Serialize(writer, GetDeviceAliases());
        }
    }
}
