/*
 * Builds and parses the fixed data header of an M-Bus variable data response: an 8-digit BCD
 * identification number, a packed three-letter manufacturer code, version, device type code,
 * access number, status byte and a two-byte signature, in that order. The value constructor
 * encodes the fields into the DH stream. The stream constructor reads the same fields back in the
 * same order, consuming them from the stream so that the following records start right after the
 * header. Device types are translated between names and codes through Telegram_DHTable.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace Ralvenor.Drivers.DriverMBus.Models.Telegrams
{
    using Ralvenor.Drivers.DriverMBus.Converter;

    public class Telegram_DH
    {
        #region Nested types
        /// <summary>
        /// The low two bits hold one application status value; bits 2 to 7 are independent error
        /// flags, which decodeStatus combines.
        /// </summary>
        [Flags]
        public enum DHStates : int
        {
            // Status
            StatusNoError = 0x00,
            StatusApplicationBusy = 0x01,
            StatusAnyApplicationError = 0x02,
            StatusReserved = 0x03,
            // Errors
            ErrorPowerLow = 0x04,
            ErrorPermanent = 0x08,
            ErrorTemporary = 0x10,
            ErrorMaufacturerSpecific1 = 0x20,
            ErrorMaufacturerSpecific2 = 0x40,
            ErrorMaufacturerSpecific3 = 0x80
        }

        /// <summary>
        /// Only the high byte identifies the encryption mode; when decoding, the low byte is split
        /// off into EncryptedSize.
        /// </summary>
        public enum Signatures : int
        {
            // Encryption flag
            NoEncryption = 0x0000,
            Encryption02 = 0x0200,
            Encryption03 = 0x0300
        }
        #endregion

        #region Constructors and destructors
        public Telegram_DH(string identificationNumber, string manufacturerIdentification, byte version, string deviceType, byte accessNumber, DHStates status, Signatures signature)
        {
            this.identificationNumber = identificationNumber;
            this.manufacturerIdentification = manufacturerIdentification;
            this.version = version;
            this.deviceType = deviceType;
            this.accessNumber = accessNumber;
            this.status = status;
            this.signature = signature;
            dh = new MemoryStream(encode());
        }

        /// <summary>
        /// DH stays null here because only the value constructor fills it; decode overwrites every
        /// one of these defaults.
        /// </summary>
        public Telegram_DH(MemoryStream stream)
        {
            identificationNumber = "";
            manufacturerIdentification = "";
            version = 0x00;
            deviceType = "Reserved";
            accessNumber = 0x00;
            status = DHStates.StatusNoError;
            signature = Signatures.NoEncryption;
            decode(stream);
        }
        #endregion

        #region Public attributes
        public MemoryStream DH
        {
            get { return dh; }
        }

        public string IdentificationNumber
        {
            get { return identificationNumber; }
        }

        public string ManufacturerIdentification
        {
            get { return manufacturerIdentification; }
        }

        public byte Version
        {
            get { return version; }
        }

        public string DeviceType
        {
            get { return deviceType; }
        }

        public byte AccessNumber
        {
            get { return accessNumber; }
        }

        public DHStates Status
        {
            get { return status; }
        }

        public Signatures Signature
        {
            get { return signature; }
        }

        /// <summary>
        /// Set only when a decoded signature has a non-zero high byte; otherwise it stays 0.
        /// </summary>
        public byte EncryptedSize
        {
            get { return encryptedSize; }
        }
        #endregion

        #region Private methodes
        private byte[] encode()
        {
            List<byte> DHBytes = new List<byte>();

            DHBytes.AddRange(MBusBitConverter.GetBytesBCD8(identificationNumber));
            DHBytes.AddRange(encodeManufacturer(manufacturerIdentification));
            DHBytes.Add(version);

            // The device type name is looked up in Telegram_DHTable, and its code is written as a
            // single byte.
            System.Data.DataRow deviceRow = Telegram_DHTable.FindRecord(deviceType);
            DHBytes.Add((byte)Telegram_DHTable.GetCode(deviceRow));
            DHBytes.Add(accessNumber);
            DHBytes.Add((byte)status);
            // BitConverter writes the bytes in machine byte order, which on little-endian hosts
            // puts the low byte first, as decodeSignature reads it.
            DHBytes.AddRange(BitConverter.GetBytes((ushort)signature));

            return DHBytes.ToArray();
        }

        /// <summary>
        /// Packs three ASCII letters into 5-bit fields, each letter minus 0x40. Example: "ABC"
        /// gives 1&lt;&lt;10 | 2&lt;&lt;5 | 3 = 0x0443. A string of any other length encodes 0.
        /// </summary>
        private byte[] encodeManufacturer(string manufacturerID)
        {
            byte[] letters = Encoding.ASCII.GetBytes(manufacturerID);
            ushort enc = 0;
            if (letters.Length == 3)
            {
                enc |= (ushort)((letters[0] - 0x40) << 10);
                enc |= (ushort)((letters[1] - 0x40) << 5);
                enc |= (ushort)((letters[2] - 0x40));
            }
            return BitConverter.GetBytes(enc);
        }

        private void decode(MemoryStream stream)
        {
            // Identification number
            identificationNumber = MBusBitConverter.GetStringFromBCD(stream, 8);

            // Manufacturer identification
            manufacturerIdentification = decodeManufacturer(stream);

            // Version
            version = (byte)stream.ReadByte();

            // Device type
            System.Data.DataRow deviceRow = Telegram_DHTable.FindRecord(stream.ReadByte());
            // The code read from the stream is mapped back to a name by Telegram_DHTable.
            deviceType = Telegram_DHTable.GetName(deviceRow);

            // Access number
            accessNumber = (byte)stream.ReadByte();

            // Status
            status = decodeStatus((byte)stream.ReadByte());

            // Signature
            signature = decodeSignature(stream);
        }

        private Signatures decodeSignature(MemoryStream stream)
        {
            byte[] bytes = new byte[2];
            stream.Read(bytes, 0, bytes.Length);
            ushort signatureInt = BitConverter.ToUInt16(bytes, 0);

            // A zero high byte means no encryption and no size, and the value is parsed unchanged;
            // otherwise the low byte is the encrypted size. Example: 0x0320 gives EncryptedSize 32
            // and Encryption03.
            if ((signatureInt & 0xff00) == 0x0000)
            {
                encryptedSize = 0x00;
            }
            else
            {
                encryptedSize = (byte)(signatureInt & 0x00ff);
                signatureInt &= 0xff00;
            }

            // Enum.Parse accepts the decimal text of the number, so this maps the integer onto
            // Signatures.
            return (Signatures)Enum.Parse(typeof(Signatures), signatureInt.ToString());
        }

        private DHStates decodeStatus(byte statusByte)
        {
            // Example: 0x15 gives status 1 (StatusApplicationBusy) plus the 0x04 and 0x10 flags,
            // ErrorPowerLow and ErrorTemporary.
            int status = statusByte & 0x03;
            int error = statusByte & 0xfc;
            DHStates errors = (DHStates)Enum.Parse(typeof(DHStates), status.ToString());
            int mask = 0x04;
            // Tests the six error bits, 0x04 through 0x80, one at a time and adds each set bit as
            // a flag.
            for (int i = 0; i < 6; i++)
            {
                int tmp = error & mask;
                if (tmp == mask)
                {
                    errors |= (DHStates)Enum.Parse(typeof(DHStates), tmp.ToString());
                }
                mask <<= 1;
            }

            return errors;
        }

        public string decodeManufacturer(MemoryStream stream)
        {
            byte[] bytes = new byte[2];
            stream.Read(bytes, 0, bytes.Length);
            return decodeManufacturer(bytes);
        }

        /// <summary>
        /// Reverses encodeManufacturer by taking three 5-bit fields and adding 0x40 to each, so
        /// 0x0443 reads back as "ABC".
        /// </summary>
        public string decodeManufacturer(byte[] bytes)
        {
            StringBuilder codeSB = new StringBuilder();
            ushort decode = BitConverter.ToUInt16(bytes, 0);
            char code1 = (char)((decode >> 10) + 0x40);
            char code2 = (char)(((decode & 0x3ff) >> 5) + 0x40);
            char code3 = (char)((decode & 0x1f) + 0x40);
            codeSB.Append(code1);
            codeSB.Append(code2);
            codeSB.Append(code3);
            return codeSB.ToString();
        }
        #endregion

        #region Member variables
        private MemoryStream dh;
        private string identificationNumber;
        private string manufacturerIdentification;
        private byte version;
        private string deviceType;
        private byte accessNumber;
        private DHStates status;
        private Signatures signature;
        private byte encryptedSize;
        #endregion
    }
}
