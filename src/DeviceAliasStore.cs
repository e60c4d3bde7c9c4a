using System.ComponentModel;
using System.Xml.Serialization;
using CalvaRa;

public static partial class DeviceAliasStore
{
    private static BindingList<DeviceAlias> _deviceAliases = null;

    private static XmlSerializer _deviceAliasesSerializer = new XmlSerializer(typeof(BindingList<DeviceAlias>));
}
