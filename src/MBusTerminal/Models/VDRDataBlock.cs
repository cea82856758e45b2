/*
 * Plain text record of one data block, with a factory that sets every field and one that makes an
 * all-empty row. Because every field is a string, numbers, enum names and hex codes are all held
 * as text. The VIF extensions sit in ten fixed slots, which can also be read together in slot
 * order.
 */
namespace MBusTerminal.Models
{
    /// <summary>
    /// One data block of a variable data response (DIB, VIB and value) as text, in a numbered set.
    /// Definitions hold the DIB enum names, received blocks their numbers.
    /// </summary>
    public class VDRDataBlock
    {
        /// <summary>
        /// SetID groups blocks into sets, and BlockID numbers the blocks within a set. The data
        /// block view model gives a new row one more than the highest numeric BlockID in its set.
        /// </summary>
        public string SetID { get; set; }
        public string BlockID { get; set; }
        public string UnitNumber { get; set; }
        public string StorageNumber { get; set; }
        public string Tariff { get; set; }
        public string DataValue { get; set; }
        public string DataFunction { get; set; }
        public string DataType { get; set; }
        public string VarLengthType { get; set; }
        /// <summary>
        /// The VIF has up to ten extension slots, VIFE0 to VIFE9, and each is text like every other
        /// field.
        /// </summary>
        public string VIF { get; set; }
        public string VIFE0 { get; set; }
        public string VIFE1 { get; set; }
        public string VIFE2 { get; set; }
        public string VIFE3 { get; set; }
        public string VIFE4 { get; set; }
        public string VIFE5 { get; set; }
        public string VIFE6 { get; set; }
        public string VIFE7 { get; set; }
        public string VIFE8 { get; set; }
        public string VIFE9 { get; set; }
        public string VIFEPlaintext { get; set; }

        /// <summary>
        /// Builds a new array of the ten slots in order on every read, so writing into the returned
        /// array does not change the block. Empty or null slots are included, and the length is
        /// always 10.
        /// </summary>
        public string[] VIFEs
        {
            get { return new[] { VIFE0, VIFE1, VIFE2, VIFE3, VIFE4, VIFE5, VIFE6, VIFE7, VIFE8, VIFE9 }; }
        }

        /// <summary>
        /// Each argument sets the property of the same name, in declaration order.
        /// </summary>
        public static VDRDataBlock CreateVDRDataBlock(string setId, string blockId, string unitNumber, string storageNumber,
            string tariff, string dataValue, string dataFunction, string dataType, string varLengthType, string vif,
            string vife0, string vife1, string vife2, string vife3, string vife4, string vife5, string vife6,
            string vife7, string vife8, string vife9, string vifePlaintext)
        {
            return new VDRDataBlock
            {
                SetID = setId,
                BlockID = blockId,
                UnitNumber = unitNumber,
                StorageNumber = storageNumber,
                Tariff = tariff,
                DataValue = dataValue,
                DataFunction = dataFunction,
                DataType = dataType,
                VarLengthType = varLengthType,
                VIF = vif,
                VIFE0 = vife0,
                VIFE1 = vife1,
                VIFE2 = vife2,
                VIFE3 = vife3,
                VIFE4 = vife4,
                VIFE5 = vife5,
                VIFE6 = vife6,
                VIFE7 = vife7,
                VIFE8 = vife8,
                VIFE9 = vife9,
                VIFEPlaintext = vifePlaintext
            };
        }

        /// <summary>
        /// Every field is empty, including SetID and BlockID. An empty BlockID is what the data
        /// block view model's add handler treats as a new row to number and fill with defaults.
        /// </summary>
        public static VDRDataBlock CreateNewVDRDataBlock()
        {
            return CreateVDRDataBlock("", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "");
        }
    }
}
