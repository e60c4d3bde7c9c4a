namespace CalvaRa
{
    /// <summary>
    /// One data packet of a PocketPCXML file
    /// </summary>
    public class Packet
    {
        public int PackNumber = 0;
        public string PackData = string.Empty;
        public int PackDataCheck = 0;
    }
}
