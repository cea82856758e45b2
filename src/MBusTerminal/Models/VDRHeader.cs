/*
 * Plain text record of one header, with a factory that sets every field and one that makes an
 * all-empty row. Numbers and enum names such as status and signature are all kept as strings.
 */
namespace MBusTerminal.Models
{
    /// <summary>
    /// The fixed data header of a variable data response, as text: the slave's definition or a
    /// received header.
    /// </summary>
    public class VDRHeader
    {
        /// <summary>
        /// Identifier as text. New headers get one more than the highest numeric HeaderID, and the
        /// selected header is matched by this text.
        /// </summary>
        public string HeaderID { get; set; }
        public string DeviceNumber { get; set; }
        public string FabricationNumber { get; set; }
        public string Manufacturer { get; set; }
        public string Version { get; set; }
        public string DeviceType { get; set; }
        public string AccessNumber { get; set; }
        public string Status { get; set; }
        public string Signature { get; set; }

        public static VDRHeader CreateVDRHeader(string headerId, string deviceNumber, string fabricationNumber,
            string manufacturer, string version, string deviceType, string accessNumber, string status, string signature)
        {
            return new VDRHeader
            {
                HeaderID = headerId,
                DeviceNumber = deviceNumber,
                FabricationNumber = fabricationNumber,
                Manufacturer = manufacturer,
                Version = version,
                DeviceType = deviceType,
                AccessNumber = accessNumber,
                Status = status,
                Signature = signature
            };
        }

        /// <summary>
        /// All fields are empty. An empty HeaderID is what the header view model's add handler
        /// treats as a new row to number and fill with defaults.
        /// </summary>
        public static VDRHeader CreateNewVDRHeader()
        {
            return CreateVDRHeader("", "", "", "", "", "", "", "", "");
        }
    }
}
