/*
 * Checks the M-Bus value, table and header-block classes by encoding known inputs, comparing the
 * exact bytes with the expected telegram layout, and decoding them back. The value tests share one
 * helper that builds a Telegram_VAL from text, reparses its bytes from a stream and returns them
 * as spaced hex. The date and time cases go through MBusBitConverter's parse, pack and format
 * methods, so the text must survive a full round trip, flags included.
 */
using System;
using System.IO;
using Ralvenor.Drivers.DriverMBus.Converter;
using Ralvenor.Drivers.DriverMBus.Models.Telegrams;
using Xunit;

namespace MBusTerminal.Tests
{
    public class TelegramValueTests
    {
        /// <summary>Encodes a value text, returns its bytes as hex and checks it decodes back.</summary>
        private static string RoundTrip(Telegram_DIB.DataTypes type, string value)
        {
            byte[] bytes = new Telegram_VAL(type, value).VAL.ToArray();
            MemoryStream stream = new MemoryStream(bytes);
            Assert.Equal(value, new Telegram_VAL(type, stream).DataValue);
            // A position equal to the length shows that the reading constructor consumed exactly
            // the bytes that were written, no more and no fewer.
            Assert.Equal(bytes.Length, stream.Position);
            // BitConverter gives "78-56-34-12", and the dashes become spaces to match the expected
            // strings.
            return BitConverter.ToString(bytes).Replace("-", " ");
        }

        [Fact]
        public void DataTypesEncodeAndDecodeThroughTheConverter()
        {
            // Bytes run least significant first, and BCD packs two decimal digits per byte, so
            // 12345678 gives 78 56 34 12 and BCD4 pads 21 to 21 00.
            Assert.Equal("78 56 34 12", RoundTrip(Telegram_DIB.DataTypes.BCD8, "12345678"));
            Assert.Equal("21 00", RoundTrip(Telegram_DIB.DataTypes.BCD4, "21"));
            // In two's complement -2 is FFFE, 70000 is 0x011170, and 2^40 sets only the sixth
            // byte. Real32 is IEEE 754 single precision, where -4 is C0800000, again written low
            // byte first.
            Assert.Equal("FE FF", RoundTrip(Telegram_DIB.DataTypes.Integer16, "-2"));
            Assert.Equal("70 11 01", RoundTrip(Telegram_DIB.DataTypes.Integer24, "70000"));
            Assert.Equal("00 00 00 00 00 01", RoundTrip(Telegram_DIB.DataTypes.Integer48, "1099511627776"));
            Assert.Equal("00 00 80 C0", RoundTrip(Telegram_DIB.DataTypes.Real32, "-4"));

            // date and time F (32 bit), date G (16 bit), time J (24 bit)
            string text = "2024-05-17 13:45 [N,V]";
            int year, month, day, hour, minute, second;
            bool valid, summer, leap;
            Assert.True(MBusBitConverter.TryParseDateTime_F(text, out year, out month, out day, out hour, out minute, out valid, out summer, out leap));
            string value = MBusBitConverter.ToDateTime_F(year, month, day, hour, minute, valid, summer).ToString();
            // The packed F value travels as the decimal string of an Integer32, and its formatted
            // text must then equal the input exactly.
            RoundTrip(Telegram_DIB.DataTypes.Integer32, value);
            Assert.Equal(text, MBusBitConverter.ToDateTime_F_String(Convert.ToInt32(value)));
            // The year is given as two digits, and the formatter renders 24 as 2024.
            short date = MBusBitConverter.ToDate_G(24, 5, 17);
            RoundTrip(Telegram_DIB.DataTypes.Integer16, date.ToString());
            Assert.Equal("2024-05-17", MBusBitConverter.ToDate_G_String(date));
            Assert.True(MBusBitConverter.TryParseTime_J("13:45:30", out hour, out minute, out second));
            Assert.Equal("13:45:30", MBusBitConverter.ToTime_J_String(MBusBitConverter.ToTime_J(hour, minute, second)));

            // date and time I (48 bit) with a negative daylight-saving deviation
            text = "2024-05-17 13:45:30 [S-1,V,L]";
            int deviation;
            Assert.True(MBusBitConverter.TryParseDateTime_I(text, out year, out month, out day, out hour, out minute, out second, out valid, out summer, out deviation, out leap));
            Assert.Equal(text, MBusBitConverter.ToDateTime_I_String(MBusBitConverter.ToDateTime_I(year, month, day, hour, minute, second, valid, summer, deviation)));
        }

        [Fact]
        public void DeviceTypeTableFindsByNameAndCodeAndKeepsUnknownCodesReserved()
        {
            // Lookups run both ways: a name gives its code and a code gives its name.
            Assert.Equal(7, Telegram_DHTable.GetCode(Telegram_DHTable.FindRecord("Water")));
            Assert.Equal("Electricity", Telegram_DHTable.GetName(Telegram_DHTable.FindRecord(2)));
            // Codes with no entry, such as 0x25 and 0x30, both resolve to the Reserved255 record,
            // whose code is 255.
            Assert.Equal("Reserved255", Telegram_DHTable.GetName(Telegram_DHTable.FindRecord(0x25)));
            Assert.Equal("Reserved255", Telegram_DHTable.GetName(Telegram_DHTable.FindRecord(0x30)));
            Assert.Equal(255, Telegram_DHTable.GetCode(Telegram_DHTable.FindRecord("Reserved255")));
        }

        [Fact]
        public void VifTableFindsTheExtensionMarkersByTheirCode()
        {
            // The codes are passed with the top bit set, as they appear in a telegram, and still
            // find their records in the primary table.
            Assert.Equal("Energy_Wh_E+0", Telegram_VIBTable.GetName(Telegram_VIBTable.FindRecord(0x83, Telegram_VIBTable.TableTypes.Primary)));
            Assert.Equal("Use_Alternate_Extension", Telegram_VIBTable.GetName(Telegram_VIBTable.FindRecord(0xFB, Telegram_VIBTable.TableTypes.Primary)));
            Assert.Equal("Use_Main_Extension", Telegram_VIBTable.GetName(Telegram_VIBTable.FindRecord(0xFD, Telegram_VIBTable.TableTypes.Primary)));
        }

        [Fact]
        public void DifAndDifeDecodeWhatTheirEncodersWrite()
        {
            // A single DIF byte read from a stream comes back unchanged.
            Assert.Equal(0x84, new DriverMBusTelegramDIF(new MemoryStream(new byte[] { 0x84 })).DIF);
            // storage 4 (its lowest bit goes to the DIF) and tariff 1
            byte[] bytes = new DriverMBusTelegramDIFE(4, 1, 0).DIFE;
            // The DIFE holds the remaining storage bits in its low nibble, where 4 shifted right
            // by one gives 2, and the tariff at bit 4, so 0x02 plus 0x10 makes 0x12.
            Assert.Equal(new byte[] { 0x12 }, bytes);
            DriverMBusTelegramDIFE dife = new DriverMBusTelegramDIFE(new MemoryStream(bytes));
            Assert.Equal(bytes, dife.DIFE);
            // From 0x12 alone, the decoder reports storage 4 and tariff 1, matching the encoder's
            // inputs.
            Assert.Equal(4UL, dife.StorageNumber);
            Assert.Equal(1U, dife.Tariff);
        }

        [Fact]
        public void PlainTextVifDecodesWhatItsEncoderWrites()
        {
            byte[] bytes = new Telegram_VIB(0x7C, null, "kW").StreamVIB.ToArray();
            // The VIF is written with its top bit set, so 0x7C becomes 0xFC. It is followed by the
            // text length 2 and then the characters in reverse order, last character first.
            Assert.Equal(new byte[] { 0xFC, 0x02, (byte)'W', (byte)'k' }, bytes);
            MemoryStream stream = new MemoryStream(bytes);
            Telegram_VIB vib = new Telegram_VIB(0x72, stream);
            Assert.Equal(0x7C, vib.VIF);
            Assert.Equal("kW", vib.VIFPlainText);
            // Position 4 shows that the decoder read the length byte and both characters and left
            // nothing unread.
            Assert.Equal(4, stream.Position);
        }
    }
}
