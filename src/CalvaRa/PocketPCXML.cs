/*
 * Writes three received byte blocks to an XML file as comma-separated decimal text, each with its
 * length and an 8-bit checksum. The static method fills a new instance, puts the whole data stream
 * into one Packet and passes the instance to XmlSerializer. Its public fields become the elements
 * under the root.
 */
using System.Text;
using System.Xml.Serialization;
using System.IO;

namespace CalvaRa
{
    [XmlRoot("VelleNix_PocketPC")]
    public class PocketPCXML
    {
        /// <summary>
        /// Serialize POB but more efficiency way.
        /// </summary>
        /// <param name="aryReceivedModelInfo">Received ModelInfo block bytes</param>
        /// <param name="aryReceivedConfiguration">Received Configuration block bytes</param>
        /// <param name="aryDataStream">Received DataStream block bytes</param>
        /// <param name="FileName">File will be created.</param>
        public static void SerializeToXML(byte[] aryReceivedModelInfo, byte[] aryReceivedConfiguration, byte[] aryDataStream, string FileName)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(PocketPCXML));
            PocketPCXML writer = new PocketPCXML();
            string temporaryStr = string.Empty;
            int iTempCheckSUM = 0;

            //set ModelInfo info
            foreach (byte item in aryReceivedModelInfo)
            {
                // Each byte is written in decimal followed by a comma, so bytes 200 and 100 give
                // "200,100," with a trailing comma. An empty array gives an empty string and a
                // checksum of 0.
                temporaryStr += item + ",";
                iTempCheckSUM += item;
            }
            writer.ModelInfoBytes = temporaryStr;
            // The checksum is the low byte of the plain sum: 200 + 100 = 300, and 300 & 0xFF = 44.
            writer.ModelCheck = iTempCheckSUM & 0x000000FF;
            writer.ModelLength = aryReceivedModelInfo.Length;

            //set configuration info
            temporaryStr = string.Empty;
            iTempCheckSUM = 0;
            foreach (byte item in aryReceivedConfiguration)
            {
                temporaryStr += item + ",";
                iTempCheckSUM += item;
            }
            writer.ConfigurationBytes = temporaryStr;
            writer.ConfigCheck = iTempCheckSUM & 0x000000FF;
            writer.ConfigLength = aryReceivedConfiguration.Length;

            //set Packet info
            iTempCheckSUM = 0;
            Packet newPacket = new Packet();

            //build up string builder
            StringBuilder sb = new StringBuilder(aryDataStream.Length * 4);
            foreach (byte item in aryDataStream)
            {
                sb.Append(item + ",");
                iTempCheckSUM += item;
            }

            //first one is because we only have 1 packet
            newPacket.PackNumber = 1;
            newPacket.PackData = sb.ToString();
            newPacket.PackDataCheck = iTempCheckSUM & 0x000000FF;

            //set parent info
            writer.TotalDataLength = aryDataStream.Length;
            // With one packet, the length per pack equals the whole stream, and the stream
            // checksum is that packet's checksum.
            writer.DataLengthPerPack = aryDataStream.Length;
            writer.TotalPacks = 1;
            writer.Packets = new Packet[] { newPacket };
            writer.DataStreamCheck = newPacket.PackDataCheck;

            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            // Mapping an empty prefix to an empty namespace stops the serializer from adding its
            // default xsi and xsd declarations to the root.
            ns.Add(string.Empty, string.Empty);
            // Any existing file at this path is overwritten.
            using (StreamWriter streamWriter = new StreamWriter(FileName))
            {
                serializer.Serialize(streamWriter, writer, ns);
            }
        }

        public string ModelInfoBytes = string.Empty;
        public int ModelLength = 0;
        public int ModelCheck = 0;

        public string ConfigurationBytes = string.Empty;
        public int ConfigLength = 0;
        public int ConfigCheck = 0;

        public int TotalDataLength = 0;
        public int DataLengthPerPack = 0;
        public int TotalPacks = 0;

        /// <summary>
        /// Each packet is written as a repeated element directly under the root, with no wrapping
        /// array element.
        /// </summary>
        [XmlElement]
        public Packet[] Packets;
        public int DataStreamCheck = 0;

        /// <summary>
        /// Instances are created only inside this class, by SerializeToXML.
        /// </summary>
        private PocketPCXML() { }
    }
}
