/*
 * Packs and unpacks the one data information byte that starts an M-Bus data block. One constructor
 * takes the data coding, function, storage low bit and extension flag, and encodes the byte at
 * once. The other constructor reads one byte from a stream and splits it into those fields.
 * Telegram_DIB builds one of these and then checks Extension to decide whether DIFE bytes follow.
 */
using System;
using System.IO;

namespace Ralvenor.Drivers.DriverMBus.Models.Telegrams
{
    /// <summary>
    /// Data Information Field: data coding in the low nibble, function in bits 4-5, storage LSB in
    /// bit 6, extension in bit 7.
    /// </summary>
    public class DriverMBusTelegramDIF
    {
        #region Nested types
        [Flags]
        public enum Masks : byte
        { // 0000 1111
            Data = 0x0F,
            // 0011 0000
            Function = 0x30,
            // 0100 0000
            LSBStorageNumber = 0x40,
            // 1000 0000
            ExtensionBit = 0x80,
        }
        #endregion

        #region Constructors and destructors
        /// <summary>
        /// Encoding can clear the extension flag, so callers read Extension after construction
        /// instead of trusting the argument. Example: ManufacturerSpecificData (0x0F) with
        /// extension true gives DIF 0x0F and Extension false.
        /// </summary>
        public DriverMBusTelegramDIF(Telegram_DIB.DataTypes dataType, Telegram_DIB.FunctionFieldTypes functionType, bool lsbStorageNumber, bool extension)
        {
            this.dataType = dataType;
            this.functionType = functionType;
            this.lsbStorageNumber = lsbStorageNumber;
            this.@extension = extension;
            dif = encode();
        }

        /// <summary>
        /// Consumes exactly one byte from the stream's current position.
        /// </summary>
        public DriverMBusTelegramDIF(MemoryStream stream)
        {
            extension = false;
            lsbStorageNumber = false;
            functionType = Telegram_DIB.FunctionFieldTypes.InstantaneousValue;
            dataType = Telegram_DIB.DataTypes.NoData;
            decode(stream);
        }
        #endregion

        #region Public attributes
        public byte DIF
        {
            get { return dif; }
        }

        public Telegram_DIB.DataTypes DataType
        {
            get { return dataType; }
        }

        public Telegram_DIB.FunctionFieldTypes FunctionType
        {
            get { return functionType; }
        }

        public bool LsbStorageNumber
        {
            get { return lsbStorageNumber; }
        }

        public bool Extension
        {
            get { return extension; }
        }
        #endregion

        #region Private methodes
        private byte encode()
        {
            byte dif = 0x00;
            // Coding values above 0x0F keep their upper bits here. Example: IdleFiller 0x2F has a
            // low nibble of 0x0F, so the byte stays 0x2F and the branch below is skipped.
            dif |= (byte)(this.dataType);
            // A low nibble of 0x0F marks a special function. Its whole 7-bit code is the byte, so
            // no other fields are merged.
            if ((dif & (byte)Masks.Data) != (byte)Masks.Data)
            {
                // Function values are already placed at bits 4-5, so no shift is needed. Example:
                // Integer32, MaximumValue, storage bit and extension give 0x04|0x10|0x40|0x80 =
                // 0xD4.
                dif |= (byte)this.functionType;
                if (this.lsbStorageNumber)
                {
                    dif |= (byte)Masks.LSBStorageNumber;
                }
                if (this.@extension)
                {
                    dif |= (byte)Masks.ExtensionBit;
                }
            }
            else
            {
                // Special function codes never carry DIFEs, even when an extension was requested.
                extension = false;
            }
            return dif;
        }

        private void decode(MemoryStream stream)
        {
            // At the end of the stream ReadByte returns -1, which casts to 0xFF and decodes as the
            // special code 0x7F.
            dif = (byte)stream.ReadByte();

            if ((dif & (byte)Masks.Data) != (byte)Masks.Data)
            {
                dataType = (Telegram_DIB.DataTypes)(dif & (byte)Masks.Data);
                // The value is masked but not shifted, so it equals the enum constants 0x00 to
                // 0x30 directly.
                functionType = (Telegram_DIB.FunctionFieldTypes)(dif & (byte)Masks.Function);
                lsbStorageNumber = (dif & (byte)Masks.LSBStorageNumber) != 0x00;
                extension = (dif & (byte)Masks.ExtensionBit) != 0x00;
            }
            else
            {
                // For special functions the function, storage and extension bits stay at their
                // defaults.
                dataType = (Telegram_DIB.DataTypes)(dif & (int)Telegram_DIB.Masks.SpecialFunctionDataTypeMask);
            }
        }
        #endregion

        #region Member variables
        /// <summary>
        /// The raw byte, kept consistent with the decoded fields below by whichever constructor
        /// ran.
        /// </summary>
        private byte dif;
        private Telegram_DIB.DataTypes dataType;
        private Telegram_DIB.FunctionFieldTypes functionType;
        private bool lsbStorageNumber;
        private bool extension;
        #endregion
    }
}
