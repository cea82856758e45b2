/*
 * Converts a data record's storage number, tariff and device unit to and from a chain of DIFE
 * bytes, spreading each value over as many bytes as it needs. The value constructor encodes once
 * and the stream constructor decodes once; both leave the raw bytes in DIFE and the numbers in the
 * read-only properties. Bit 0 of the storage number is never carried here: encode drops it and
 * decode leaves it zero, so the DIF must supply it.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace Ralvenor.Drivers.DriverMBus.Models.Telegrams
{
    public class DriverMBusTelegramDIFE
    {
        #region Nested types
        /// <summary>
        /// Per-byte layout: storage bits 0-3, tariff bits 4-5, device unit bit 6, and bit 7 set
        /// when another DIFE follows.
        /// </summary>
        [Flags]
        public enum Masks : int
        {
            StorageNumber = 0x0f,
            Tariff = 0x30,
            DeviceUnit = 0x40,
            ExtensionBit = 0x80
        }
        #endregion

        #region Constructors and destructors
        public DriverMBusTelegramDIFE(ulong storageNumber, uint tariff, uint deviceUnit)
        {
            this.storageNumber = storageNumber;
            this.tariff = tariff;
            this.deviceUnit = deviceUnit;
            dife = encode();
        }

        public DriverMBusTelegramDIFE(MemoryStream stream)
        {
            storageNumber = 0x00;
            tariff = 0x00;
            deviceUnit = 0x00;
            decode(stream);
        }
        #endregion

        #region Public attributes
        public byte[] DIFE
        {
            get { return dife; }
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

        #region Private methodes
        private byte[] encode()
        {
            List<byte> dife = new List<byte>();
            // The lowest storage bit is carried by the DIF, so the DIFEs start with bit 1.
            ulong sn = storageNumber >> 1;
            // Tariff and device unit are pre-shifted to their in-byte positions so they can be
            // masked directly; after each byte they move down by their per-byte widths of 2 and 1
            // bits.
            uint t = (tariff << 4);
            uint du = (deviceUnit << 6);
            byte difeByte = 0x00;

            // All zero values produce no bytes at all. Example: storage 4, tariff 1 gives one byte
            // 0x12.
            while (sn > 0 || t > 0 || du > 0)
            {
                difeByte = 0x00;
                difeByte |= (byte)(sn & (ulong)Masks.StorageNumber);
                sn >>= 4;
                difeByte |= (byte)(t & (uint)Masks.Tariff);
                t >>= 2; // t is already shifted 4 times
                // Clears the bits that slid below the tariff field, since those bits were already
                // emitted.
                t &= 0xffffffff << 4;
                difeByte |= (byte)(du & (uint)Masks.DeviceUnit);
                du >>= 1; // du is already shifted 6 times
                du &= 0xffffffff << 6;

                // Example: tariff 4 leaves 0x10 after the first byte, so the output is 0x80 and
                // then 0x10.
                if (sn > 0 || t > 0 || du > 0)
                {
                    difeByte |= (byte)Masks.ExtensionBit;
                }

                dife.Add(difeByte);
            }

            return dife.ToArray();
        }

        private void decode(MemoryStream stream)
        {
            storageNumber = 0x00;
            tariff = 0x00;
            deviceUnit = 0x00;

            int c = 0;
            byte b = 0x00;
            List<byte> bytes = new List<byte>();

            do
            {
                b = (byte)stream.ReadByte();
                bytes.Add(b);
                // Byte c adds its 4 storage bits at 4*c, its tariff bits at 2*c and its
                // device-unit bit at c; the latter two keep their in-byte offset until the final
                // shifts.
                storageNumber |= ((ulong)(b & (uint)Masks.StorageNumber)) << (4 * c);
                tariff |= (b & (uint)Masks.Tariff) << (2 * c);
                deviceUnit |= (b & (uint)Masks.DeviceUnit) << (1 * c);
                c++;
                // Throws when an 11th byte is read, so at most ConstDifENumberMax DIFEs are
                // accepted.
                if (c > Telegram_DIB.ConstDifENumberMax)
                {
                    throw new ApplicationException(String.Format("Error DIB number of extension difs '{0}' out of range [0..{1}]", c, Telegram_DIB.ConstDifENumberMax));
                }
            }
            while ((b & (byte)Masks.ExtensionBit) == (byte)Masks.ExtensionBit);
            dife = bytes.ToArray();

            // The storage field starts at bit 1 because the DIF holds bit 0; the other shifts
            // remove the in-byte offsets, turning 0x40 from bytes 0x80, 0x10 back into tariff 4.
            storageNumber <<= 1;
            tariff >>= 4;
            deviceUnit >>= 6;
        }
        #endregion

        #region Member variables
        private byte[] dife;
        private ulong storageNumber;
        private uint tariff;
        private uint deviceUnit;
        #endregion
    }
}
