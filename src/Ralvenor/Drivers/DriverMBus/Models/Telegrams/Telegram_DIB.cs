/*
 * Builds and parses the data information block of an M-Bus data record: a DIF byte, optionally
 * followed by DIFE bytes. The value constructor first checks the storage number, tariff and device
 * unit against their limits. It then writes the DIF through DriverMBusTelegramDIF and, when the
 * DIF reports an extension, appends the DIFE chain from DriverMBusTelegramDIFE. The stream
 * constructor reads the same parts in the same order. Bit 0 of the storage number is handed to the
 * DIF, and the higher bits go to the DIFEs.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

namespace Ralvenor.Drivers.DriverMBus.Models.Telegrams
{
    /// <summary>
    /// Class to handle MBus Telegram DataInformationBlock (DIB)
    /// </summary>
    public class Telegram_DIB
    {
        #region Nested types
        /// <summary>
        /// Data field coding
        /// </summary>
        public enum DataTypes : int
        {
            /// <summary>
            /// Codes 0x00 to 0x0E give the size and format of the data field; 0x0F and the codes
            /// above it are special function codes whose low nibble is 0xF.
            /// </summary>
            NoData = 0x00,
            Integer8 = 0x01,
            Integer16 = 0x02,
            Integer24 = 0x03,
            Integer32 = 0x04,
            Real32 = 0x05,
            Integer48 = 0x06,
            Integer64 = 0x07,
            SelectReadout = 0x08,
            BCD2 = 0x09,
            BCD4 = 0x0A,
            BCD6 = 0x0B,
            BCD8 = 0x0C,
            VariableLength = 0x0D,
            BCD12 = 0x0E,
            ManufacturerSpecificData = 0x0F,
            MoreManufacturerSpecificData = 0x1F,
            IdleFiller = 0x2F,
            Reserved1 = 0x3F,
            Reserved2 = 0x4F,
            Reserved3 = 0x5F,
            Reserved4 = 0x6F,
            GlobalReadoutRequest = 0x7F
        }

        /// <summary>
        /// Function field coding
        /// </summary>
        [Flags]
        public enum FunctionFieldTypes : int
        {
            InstantaneousValue = 0x00,
            MaximumValue = 0x10,
            MinimumValue = 0x20,
            ValueDuringError = 0x30
        }

        [Flags]
        public enum Masks : int
        {
            SpecialFunctionMask = 0x0f,
            SpecialFunctionDataTypeMask = 0x7f
        }

        public enum VarLengthTypes
        {
            Undefined,
            String,
            BCDPos,
            BCDNeg,
            Binary,
            Float
        }
        #endregion

        #region Constructors and destructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataType"></param>
        /// <param name="functionType"></param>
        /// <param name="storageNumber"></param>
        /// <param name="tariff"></param>
        /// <param name="deviceUnit"></param>
        public Telegram_DIB(DataTypes dataType, FunctionFieldTypes functionType, ulong storageNumber, uint tariff, uint deviceUnit)
        {
            this.dataType = dataType;
            this.functionType = functionType;
            this.storageNumber = storageNumber;
            this.tariff = tariff;
            this.deviceUnit = deviceUnit;
            dib = new MemoryStream(encode());
        }

        /// <summary>
        /// DIB stays null for decoded blocks; only the value constructor fills it.
        /// </summary>
        public Telegram_DIB(MemoryStream stream)
        {
            dataType = DataTypes.NoData;
            functionType = FunctionFieldTypes.InstantaneousValue;
            storageNumber = 0;
            tariff = 0;
            deviceUnit = 0;
            decode(stream);
        }
        #endregion

        #region Public attributes
        /// <summary>
        /// With ConstDifENumberMax DIFEs, each holding 4 storage, 2 tariff and 1 device-unit bits,
        /// these limits match the capacity: 1 + 40 = 41 storage bits, 20 tariff bits and 10
        /// device-unit bits.
        /// </summary>
        public const long ConstStorageNumberMax = 0x1FFFFFFFFFF;
        public const int ConstTariffMax = 0xFFFFF;
        public const int ConstDeviceUnitMax = 0x3FF;
        /// <summary>
        /// DriverMBusTelegramDIFE also enforces this limit while decoding.
        /// </summary>
        public const int ConstDifENumberMax = 10;

        public MemoryStream DIB
        {
            get { return dib; }
        }

        public DataTypes DataType
        {
            get { return dataType; }
        }

        public FunctionFieldTypes FunctionType
        {
            get { return functionType; }
        }

        public ulong StorageNumber
        {
            get { return storageNumber; }
        }

        public uint Tariff
        {
            get { return tariff; }
        }

        public uint DeviceUnit
        {
            get { return deviceUnit; }
        }
        #endregion

        #region Private attributes
        /// <summary>
        /// A storage number of 0 or 1 fits in the DIF alone; anything larger, or any tariff or
        /// device unit, needs DIFE bytes.
        /// </summary>
        private bool isExtension
        {
            get
            {
                return storageNumber > 0x01 || tariff > 0x00 || deviceUnit != 0x00;
            }
        }

        private bool isLSBStorageSet
        {
            get
            {
                return storageNumber % 2 == 1;
            }
        }
        #endregion

        #region Private methodes
        private byte[] encode()
        {
            List<byte> DIBBytes = new List<byte>();
            // Out-of-range values throw ApplicationException before any bytes are produced.
            if (storageNumber > ConstStorageNumberMax)
            {
                throw new ApplicationException(String.Format("Error DIB storage number '{0}' out of range [0..{1}]", storageNumber, ConstStorageNumberMax));
            }
            if (tariff > ConstTariffMax)
            {
                throw new ApplicationException(String.Format("Error DIB tariff number '{0}' out of range [0..{1}]", tariff, ConstTariffMax));
            }
            if (deviceUnit > ConstDeviceUnitMax)
            {
                throw new ApplicationException(String.Format("Error DIB device unit number '{0}' out of range [0..{1}]", deviceUnit, ConstDeviceUnitMax));
            }

            // Build dif
            DriverMBusTelegramDIF dif = new DriverMBusTelegramDIF(dataType, functionType, isLSBStorageSet, isExtension);
            DIBBytes.Add(dif.DIF);

            // Example: storage 5 with tariff 0 and unit 0 gives a DIF with the storage bit set,
            // followed by a DIFE that carries 5 >> 1 = 2.
            if (dif.Extension)
            {
                // If an extension is needed, build dife and add this bytes after dif
                DriverMBusTelegramDIFE dife = new DriverMBusTelegramDIFE(storageNumber, tariff, deviceUnit);
                DIBBytes.AddRange(dife.DIFE);
            }

            return DIBBytes.ToArray();
        }

        /// <summary>
        /// Reads the DIF first and reads DIFEs only when the DIF reports an extension, leaving the
        /// stream just past the block.
        /// </summary>
        private void decode(MemoryStream stream)
        {
            DriverMBusTelegramDIF dif = new DriverMBusTelegramDIF(stream);
            dataType = dif.DataType;
            functionType = dif.FunctionType;
            // Starts from the DIF's bit 0; DIFE storage numbers are already shifted left by one,
            // so adding them never overlaps this bit.
            storageNumber = (ulong)(dif.LsbStorageNumber ? 1 : 0);
            tariff = 0;
            deviceUnit = 0;

            if (dif.Extension)
            {
                DriverMBusTelegramDIFE dife = new DriverMBusTelegramDIFE(stream);
                // Example: a set DIF storage bit and one DIFE byte 0x02 give 1 + 4 = 5.
                storageNumber += dife.StorageNumber;
                tariff = dife.Tariff;
                deviceUnit = dife.DeviceUnit;
            }
        }
        #endregion

        #region Member variables
        private MemoryStream dib;
        private DataTypes dataType;
        private FunctionFieldTypes functionType;
        private ulong storageNumber;
        private uint tariff;
        private uint deviceUnit;
        #endregion
    }
}
