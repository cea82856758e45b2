/*
 * Converts between M-Bus data-field encodings and their text or numeric forms: packed date/time
 * types I, F, J and G, signed integers, BCD, floats, variable-length (LVAR) values, control-field
 * bits and the three-letter manufacturer code. Every member is static and keeps no state. Readers
 * take either a MemoryStream, consuming bytes from its current position, or a byte array with an
 * offset. Date/time types round-trip in three steps: a TryParse method turns a display string into
 * field values (year as an offset from 2000, with sentinels for unknown fields), a To method packs
 * them into bits, and a _String method unpacks the bits into the same display string.
 */
using System;
using System.IO;
using System.Text;
using System.Numerics;
using Ralvenor.Drivers.DriverMBus.Models.Layer;
using Ralvenor.Drivers.DriverMBus.Models.Telegrams;

namespace Ralvenor.Drivers.DriverMBus.Converter
{

    public class MBusBitConverter
    {
        public static bool IsLeapYear(int year)
        {
            if (year <= 0 || year % 4 != 0)
                return false;
            return year % 100 != 0 || year % 400 == 0;
        }

        #region Convert Date/Time Type I
        public static long ToDateTime_I(int year, int month, int day, int hour, int minute, int second, bool isValid, bool isDaylightSaving, int daylightSavingDeviation)
        {
            long i64 = 0;
            long t64 = 0;

            // The year is split: bits 3 and up go to bit 36, the low three bits to bit 29.
            // Example: offset 24 (2024) puts 24>>3 = 3 at bit 36 and 24&7 = 0 at bit 29.
            i64 = year >> 3;
            t64 |= (i64 << 36);
            i64 = year & 7;
            t64 |= (i64 << 29);

            i64 = month;
            t64 |= (i64 << 32);

            i64 = day;
            t64 |= (i64 << 24);

            i64 = hour;
            t64 |= (i64 << 16);

            i64 = minute;
            t64 |= (i64 << 8);

            i64 = second;
            t64 |= i64;


            // The flag marks invalid, so a cleared bit 15 means valid.
            if (!isValid)
            {
                i64 = 0x8000;
                t64 |= i64;
            }

            if (isDaylightSaving)
            {
                i64 = 0x0040;
                t64 |= i64;
            }

            // A zero deviation sets neither sign nor magnitude; a positive one sets bit 14, and
            // the absolute value goes to bit 46, so -1 and +1 differ only in bit 14.
            if (daylightSavingDeviation != 0)
            {
                if (daylightSavingDeviation > 0)
                {
                    i64 = 0x4000;
                    t64 |= i64;
                }

                i64 = Math.Abs(daylightSavingDeviation);
                t64 |= (i64 << 46);
            }

            // The leap flag is derived from the year, not passed in; the unknown offset 127 maps
            // to 2127, which is not a leap year, so the flag stays clear.
            if (IsLeapYear(year + 2000))
            {
                i64 = 0x0080;
                t64 |= i64;
            }


            return t64;
        }

        public static string ToDateTime_I_String(long val)
        {
            int second = (int)((val & 0x3F)); //00111111
            int minute = (int)((val & 0x3F00) >> 8);
            int hour = (int)((val & 0x1F0000) >> 16);
            int day = (int)((val & 0x1F000000) >> 24);
            int month = (int)((val & 0xF00000000) >> 32);
            int yearL = (int)((val & 0xE0000000) >> 29);
            // The high year bits sit at 36-39; shifting by 33 rather than 36 leaves them three
            // places up, ready to OR with the low three bits. Example: 3 at bit 36 becomes 24,
            // ORed with yearL 0 gives offset 24, year 2024.
            int yearU = (int)((val & 0xF000000000) >> 33);

            bool isValid = ((val & 0x8000) == 0);
            bool isDaylightSaving = ((val & 0x40) == 0x40);
            bool leapYear = ((val & 0x80) == 0x80);
            // The sign comes only from bit 14, so a zero deviation prints as -0, which parses back
            // to 0.
            int daylightSavingDeviation = ((val & 0x4000) == 0x4000) ? 1 : -1;
            // The mask covers bits 46 and 47, so only magnitudes 0 to 3 come back out.
            int daylightSavingDeviationVal = (int)((val & 0xC00000000000) >> 46);

            int year = 2000 + (yearU | yearL);

            return string.Format("{0}-{1}-{2} {3}:{4}:{5} [{6}{7}{8},{9},{10}]", year == 2127 ? "????" : year.ToString("0000"), month == 0 ? "??" : month.ToString("00"), day == 0 ? "??" : day.ToString("00"), hour == 31 ? "??" : hour.ToString("00"), minute == 63 ? "??" : minute.ToString("00"), second == 63 ? "??" : second.ToString("00"), isDaylightSaving ? "S" : "N", daylightSavingDeviation < 0 ? "-" : "+", daylightSavingDeviationVal, isValid ? "V" : "I", leapYear ? "L" : "N");
        }

        /// <summary>
        /// Parses the string from ToDateTime_I_String into ToDateTime_I inputs: year becomes an
        /// offset from 2000, and question marks map to the sentinels the encoder and printer use.
        /// Returns false on a wrong token count, an out-of-range field, an unknown flag letter or
        /// any conversion exception. Outputs are assigned as parsing proceeds, so after a false
        /// return the fields before the failing one hold parsed values and the rest hold sentinels.
        /// </summary>
        public static bool TryParseDateTime_I(string dateTime, out int year, out int month, out int day, out int hour, out int minute, out int second, out bool isValid, out bool isDaylightSaving, out int daylightSavingDeviation, out bool isLeapYear)
        {
            // Every output starts at its unknown sentinel so each out parameter is assigned even
            // on an early return.
            year = 127;
            month = 0;
            day = 0;
            hour = 31;
            minute = 63;
            second = 63;
            isValid = false;
            isDaylightSaving = false;
            daylightSavingDeviation = 0;
            isLeapYear = false;



            // Splitting on spaces with empty entries removed yields date, time and the bracketed
            // flags, so repeated spaces between parts are tolerated.
            string[] str = dateTime.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            if (str.Length != 3)
            {
                return false;
            }

            // Trim strips the brackets from both ends, leaving for example "S+1,V,L".
            str[2] = str[2].Trim(new char[] { '[', ']' });
            string[] date = str[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
            string[] time = str[1].Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
            string[] sys = str[2].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            if (date.Length != 3 || time.Length != 3 || sys.Length != 3)
            {
                return false;
            }

            try
            {
                if (date[0] == "????")
                {
                    year = 127;
                }
                else
                {
                    year = Convert.ToInt32(date[0]);

                    // Only 2000 to 2099 are accepted, giving offsets 0 to 99; offset 127 is
                    // reachable only through "????".
                    if (year < 2000 || year > 2099)
                    {
                        return false;
                    }

                    year = year - 2000;
                }

                if (date[1] == "??")
                {
                    month = 0;
                }
                else
                {
                    month = Convert.ToInt32(date[1]);

                    if (month < 1 || month > 12)
                    {
                        return false;
                    }
                }

                if (date[2] == "??")
                {
                    day = 0;
                }
                else
                {
                    day = Convert.ToInt32(date[2]);

                    // The day is range-checked on its own, 1 to 31, independent of the month.
                    if (day < 1 || day > 31)
                    {
                        return false;
                    }
                }

                if (time[0] == "??")
                {
                    hour = 31;
                }
                else
                {
                    hour = Convert.ToInt32(time[0]);

                    if (hour < 0 || hour > 23)
                    {
                        return false;
                    }
                }

                if (time[1] == "??")
                {
                    minute = 63;
                }
                else
                {
                    minute = Convert.ToInt32(time[1]);

                    if (minute < 0 || minute > 59)
                    {
                        return false;
                    }
                }

                if (time[2] == "??")
                {
                    second = 63;
                }
                else
                {
                    second = Convert.ToInt32(time[2]);

                    if (second < 0 || second > 59)
                    {
                        return false;
                    }
                }

                if (!sys[0].StartsWith("N") && !sys[0].StartsWith("S"))
                {
                    return false;
                }

                if (sys[0].StartsWith("S"))
                {
                    isDaylightSaving = true;
                }

                // The text after the S or N letter is the signed deviation: "+1" gives 1 and "-0"
                // gives 0. A missing number makes ToInt32 throw, and the catch returns false.
                daylightSavingDeviation = Convert.ToInt32(sys[0].Substring(1));

                if (sys[1] != "I" && sys[1] != "V")
                {
                    return false;
                }

                if (sys[1] == "V")
                {
                    isValid = true;
                }

                if (sys[2] != "L" && sys[2] != "N")
                {
                    return false;
                }

                // The leap flag is taken from the text, not computed from the year, unlike the
                // type F and G parsers.
                if (sys[2] == "L")
                {
                    isLeapYear = true;
                }

            }
            catch
            {
                return false;
            }


            return true;
        }
        #endregion

        #region Convert Date/Time Type F
        /// <summary>
        /// Packs a type F date/time, which has no seconds, into 32 bits: minute bits 0-5, invalid
        /// flag bit 7, hour bits 8-12, century bits 13-14, summer-time flag bit 15, day bits 16-20,
        /// year low bits 21-23, month bits 24-27, year high bits 28-31. year is the offset from
        /// 2000. For offset 127 the value 15 lands in bits 28-31 and makes the int negative; the
        /// string decoder reads it back as unsigned.
        /// </summary>
        public static int ToDateTime_F(int year, int month, int day, int hour, int minute, bool isValid, bool isDaylightSaving)
        {
            int i32 = 0;
            int t32 = 0;

            i32 = year >> 3;
            t32 |= (i32 << 28);
            i32 = year & 7;
            t32 |= (i32 << 21);

            // Computer century is always set default to 21 (2000 +)
            int computerCenturyBits = (1 << 13);
            // Century value 1 lets ToDateTime_F_String compute 1*100 + 1900 = 2000 as the base
            // year.
            t32 |= computerCenturyBits;

            i32 = month;
            t32 |= (i32 << 24);

            i32 = day;
            t32 |= (i32 << 16);

            i32 = hour;
            t32 |= (i32 << 8);

            i32 = minute;
            t32 |= i32;


            if (!isValid)
            {
                i32 = 0x80;
                t32 |= i32;
            }

            if (isDaylightSaving)
            {
                i32 = 0x8000;
                t32 |= i32;
            }

            return t32;
        }

        public static string ToDateTime_F_String(int val)
        {
            // Round-tripping through bytes reinterprets the int as unsigned, so a set bit 31 does
            // not sign-extend in the shifts below.
            uint val32 = BitConverter.ToUInt32(BitConverter.GetBytes(val), 0);
            uint minute = (val32 & 0x3F); //00111111
            bool isValid = ((val32 & 0x80) == 0);
            uint hour = (val32 & 0x1F00) >> 8;
            uint computerCentury = (val32 & 0x6000) >> 13;
            bool isDaylightSaving = ((val32 & 0x8000) == 0x8000);
            uint day = (val32 & 0x1F0000) >> 16;
            uint yearL = (val32 & 0xE00000) >> 21;

            uint month = (val32 & 0xF000000) >> 24;
            // As in type I, shifting the high year bits by 25 rather than 28 places them at bits
            // 3-6 to OR with yearL.
            uint yearU = (val32 & 0xF0000000) >> 25;

            uint year = 2000;

            // A nonzero century gives base 1900 + century*100, so century 1 gives 2000 and 2 gives
            // 2100; century 0 falls back to 2000 as well.
            if (computerCentury > 0)
            {
                year = (computerCentury * 100) + 1900 + (yearU | yearL);
            }
            else
            {
                year = 2000 + (yearU | yearL);
            }


            // The unknown month here is 15, not 0 as in type I, and the bracket holds only the
            // summer-time and validity letters, for example "[N,V]".
            return string.Format("{0}-{1}-{2} {3}:{4} [{5},{6}]", year == 2127 ? "????" : year.ToString("0000"), month == 15 ? "??" : month.ToString("00"), day == 0 ? "??" : day.ToString("00"), hour == 31 ? "??" : hour.ToString("00"), minute == 63 ? "??" : minute.ToString("00"), isDaylightSaving ? "S" : "N", isValid ? "V" : "I");
        }

        public static bool TryParseDateTime_F(string dateTime, out int year, out int month, out int day, out int hour, out int minute, out bool isValid, out bool isDaylightSaving, out bool isLeapYear)
        {
            year = 127;
            month = 15;
            day = 0;
            hour = 31;
            minute = 63;
            isValid = false;
            isDaylightSaving = false;
            isLeapYear = false;


            string[] str = dateTime.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            if (str.Length != 3)
            {
                return false;
            }

            str[2] = str[2].Trim(new char[] { '[', ']' });
            string[] date = str[0].Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
            string[] time = str[1].Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
            string[] sys = str[2].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            // Type F has no seconds and two flags, so the time must split into two parts and the
            // bracket into two.
            if (date.Length != 3 || time.Length != 2 || sys.Length != 2)
            {
                return false;
            }

            try
            {
                if (date[0] == "????")
                {
                    year = 127;
                }
                else
                {
                    year = Convert.ToInt32(date[0]);

                    if (year < 2000 || year > 2099)
                    {
                        return false;
                    }

                    isLeapYear = IsLeapYear(year);

                    year = year - 2000;
                }

                if (date[1] == "??")
                {
                    month = 15;
                }
                else
                {
                    month = Convert.ToInt32(date[1]);

                    if (month < 1 || month > 12)
                    {
                        return false;
                    }
                }

                if (date[2] == "??")
                {
                    day = 0;
                }
                else
                {
                    day = Convert.ToInt32(date[2]);

                    if (day < 1 || day > 31)
                    {
                        return false;
                    }
                }

                if (time[0] == "??")
                {
                    hour = 31;
                }
                else
                {
                    hour = Convert.ToInt32(time[0]);

                    if (hour < 0 || hour > 23)
                    {
                        return false;
                    }
                }

                if (time[1] == "??")
                {
                    minute = 63;
                }
                else
                {
                    minute = Convert.ToInt32(time[1]);

                    if (minute < 0 || minute > 59)
                    {
                        return false;
                    }
                }

                // Only the first letter is checked, so anything after S or N is ignored.
                if (!sys[0].StartsWith("N") && !sys[0].StartsWith("S"))
                {
                    return false;
                }

                if (sys[0].StartsWith("S"))
                {
                    isDaylightSaving = true;
                }

                if (sys[1] != "I" && sys[1] != "V")
                {
                    return false;
                }

                if (sys[1] == "V")
                {
                    isValid = true;
                }

            }
            catch
            {
                return false;
            }


            return true;
        }
        #endregion

        #region Convert Time Type J
        /// <summary>
        /// Packs a type J time: second bits 0-5, minute bits 8-13, hour bits 16-20. Inputs are ORed
        /// in as given, so the sentinels 31 and 63 from TryParseTime_J encode unknown fields.
        /// </summary>
        public static int ToTime_J(int hour, int minute, int second)
        {
            int t32 = 0;
            int i32 = 0;

            i32 = hour;
            t32 = t32 | (i32 << 16);

            i32 = minute;
            t32 = t32 | (i32 << 8);

            i32 = second;
            t32 = t32 | i32;

            return t32;
        }

        /// <summary>
        /// Prints hh:mm:ss, with ?? for hour 31 or minute or second 63.
        /// </summary>
        public static string ToTime_J_String(int val)
        {
            int second = (val & 0x3F); //00111111
            int minute = (val & 0x3F00) >> 8;
            int hour = (val & 0x1F0000) >> 16;


            return string.Format("{0}:{1}:{2}", hour == 31 ? "??" : hour.ToString("00"), minute == 63 ? "??" : minute.ToString("00"), second == 63 ? "??" : second.ToString("00"));
        }

        /// <summary>
        /// Parses "hh:mm:ss" with ?? allowed in each field; returns false for a wrong part count,
        /// out-of-range values or non-numeric text, and fields parsed before the failure stay set.
        /// </summary>
        public static bool TryParseTime_J(string time, out int hour, out int minute, out int second)
        {
            hour = 31;
            minute = 63;
            second = 63;

            string[] timeSplit = time.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);

            if (timeSplit.Length != 3)
            {
                return false;
            }

            try
            {
                if (timeSplit[0] == "??")
                {
                    hour = 31;
                }
                else
                {
                    hour = Convert.ToInt32(timeSplit[0]);

                    if (hour < 0 || hour > 23)
                    {
                        return false;
                    }
                }

                if (timeSplit[1] == "??")
                {
                    minute = 63;
                }
                else
                {
                    minute = Convert.ToInt32(timeSplit[1]);

                    if (minute < 0 || minute > 59)
                    {
                        return false;
                    }
                }

                if (timeSplit[2] == "??")
                {
                    second = 63;
                }
                else
                {
                    second = Convert.ToInt32(timeSplit[2]);

                    if (second < 0 || second > 59)
                    {
                        return false;
                    }
                }
            }
            catch
            {
                return false;
            }


            return true;
        }
        #endregion

        #region Convert Date Type G
        /// <summary>
        /// Packs a type G date into 16 bits: day bits 0-4, year low bits 5-7, month bits 8-11, year
        /// high bits 12-15, with year as an offset from 2000. Convert.ToInt16 throws
        /// OverflowException for inputs outside the short range. Example: 2024-03-15 gives
        /// 3&lt;&lt;12 | 0&lt;&lt;5 | 3&lt;&lt;8 | 15 = 0x330F.
        /// </summary>
        public static short ToDate_G(int year, int month, int day)
        {
            short i16 = 0;
            short t16 = 0;

            i16 = (short)(Convert.ToInt16(year) >> 3);
            // For year offsets 64 and above the shift reaches bit 15, and the cast to short wraps
            // to a negative value; arithmetic is unchecked by default, so no exception is thrown.
            t16 |= (short)(i16 << 12);
            i16 = (short)(Convert.ToInt16(year) & 7);
            t16 |= (short)(i16 << 5);

            i16 = Convert.ToInt16(month);
            t16 |= (short)(i16 << 8);

            i16 = Convert.ToInt16(day);
            t16 |= i16;


            return t16;
        }

        public static string ToDate_G_String(short val)
        {
            // Reinterpreting as unsigned keeps bit 15 from sign-extending. Decoding 0x330F gives
            // day 15, month 3, yearU 0x3000>>9 = 24 and yearL 0, so 2024-03-15.
            ushort val16 = BitConverter.ToUInt16(BitConverter.GetBytes(val), 0);
            ushort day = (ushort)(val16 & 0x1F); //00011111
            ushort yearL = (ushort)((val16 & 0xE0) >> 5);
            ushort month = (ushort)((val16 & 0x0F00) >> 8);
            ushort yearU = (ushort)((val16 & 0xF000) >> 9);

            ushort year = (ushort)(2000 + (ushort)(yearU | yearL));


            return string.Format("{0}-{1}-{2}", year == 2127 ? "????" : year.ToString("0000"), month == 15 ? "??" : month.ToString("00"), day == 0 ? "??" : day.ToString("00"));
        }

        /// <summary>
        /// Parses "YYYY-MM-DD", with ???? or ?? for unknown parts, into ToDate_G inputs; year
        /// becomes an offset from 2000, and leapYear is computed only when the year is known.
        /// </summary>
        public static bool TryParseDate_G(string date, out int year, out int month, out int day, out bool leapYear)
        {
            year = 127;
            month = 15;
            day = 0;
            leapYear = false;


            string[] dateSplit = date.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);

            if (dateSplit.Length != 3)
            {
                return false;
            }

            try
            {
                if (dateSplit[0] == "????")
                {
                    year = 127;
                }
                else
                {
                    year = Convert.ToInt32(dateSplit[0]);

                    if (year < 2000 || year > 2099)
                    {
                        return false;
                    }

                    leapYear = IsLeapYear(year);

                    year = year - 2000;
                }


                if (dateSplit[1] == "??")
                {
                    month = 15;
                }
                else
                {
                    month = Convert.ToInt32(dateSplit[1]);

                    if (month < 1 || month > 12)
                    {
                        return false;
                    }
                }


                if (dateSplit[2] == "??")
                {
                    day = 0;
                }
                else
                {
                    day = Convert.ToInt32(dateSplit[2]);

                    if (day < 1 || day > 31)
                    {
                        return false;
                    }
                }
            }
            catch
            {
                return false;
            }

            return true;
        }
        #endregion

        #region Convert Integers
        /// <summary>
        /// Takes a short but accepts only -128 to 127, throwing ApplicationException otherwise,
        /// then keeps the first byte of the BitConverter output, which is the low-order byte on
        /// little-endian hosts.
        /// </summary>
        public static byte[] GetBytesInt8(short val)
        {
            if (val > Math.Pow(2, 7) - 1 || val < -1 * Math.Pow(2, 7))
            {
                throw new ApplicationException("8Bit integer value out of range");
            }

            byte[] ret = new byte[1];

            Array.Copy(BitConverter.GetBytes(val), ret, 1);

            return ret;
        }

        public static byte[] GetBytesInt16(short val)
        {
            return BitConverter.GetBytes(val);
        }

        /// <summary>
        /// Same pattern for 24 bits: the range is -8388608 to 8388607, and three of the four bytes
        /// are kept, so -1 gives FF FF FF.
        /// </summary>
        public static byte[] GetBytesInt24(int val)
        {
            if (val > Math.Pow(2, 23) - 1 || val < -1 * Math.Pow(2, 23))
            {
                throw new ApplicationException("24Bit integer value out of range");
            }

            byte[] ret = new byte[3];

            Array.Copy(BitConverter.GetBytes(val), ret, 3);

            return ret;
        }

        public static byte[] GetBytesInt32(int val)
        {
            return BitConverter.GetBytes(val);
        }

        /// <summary>
        /// 48-bit variant: checks against plus or minus 2^47 and keeps six of the eight bytes.
        /// </summary>
        public static byte[] GetBytesInt48(long val)
        {
            if (val > Math.Pow(2, 47) - 1 || val < -1 * Math.Pow(2, 47))
            {
                throw new ApplicationException("48Bit integer value out of range");
            }

            byte[] ret = new byte[6];

            Array.Copy(BitConverter.GetBytes(val), ret, 6);

            return ret;
        }

        public static byte[] GetBytesInt64(long val)
        {
            return BitConverter.GetBytes(val);
        }


        /// <summary>
        /// Decimal.GetBits returns four ints (three of mantissa, one of scale and sign); only the
        /// low 16 bits of each are written, two bytes per int, giving an 8-byte array.
        /// </summary>
        public static byte[] GetBytesDecimal(decimal val)
        {
            int[] decimalBits = Decimal.GetBits(val);
            byte[] bytes = new byte[decimalBits.Length * 2];

            for (int i = 0; i < decimalBits.Length; i++)
            {
                bytes[i * 2] = (byte)decimalBits[i];
                bytes[i * 2 + 1] = (byte)(decimalBits[i] >> 8);
            }

            return bytes;
        }





        /// <summary>
        /// Reads size bytes from the current stream position and sign-extends them through the
        /// array overload.
        /// </summary>
        public static long GetInt64FromInt(MemoryStream stream, int size)
        {
            byte[] bytes = new byte[size];
            stream.Read(bytes, 0, size);

            return GetInt64FromInt(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Sign-extends a little-endian integer of 1 to 8 bytes to a long; more than 8 bytes
        /// throws. Example: FE FF with length 2 has the high bit of its top byte set, so bytes 2-7
        /// become FF and the result is -2; 7F 00 stays 127.
        /// </summary>
        public static long GetInt64FromInt(byte[] bytes, int start, int length)
        {
            if (length > 8)
            {
                throw new ApplicationException("Binary nunmbers > 8 bytes not supported");
            }

            byte[] int64 = new byte[8];
            Array.Copy(bytes, start, int64, 0, length);

            // complement if highest bit ==1
            if ((int64[length - 1] & 0x80) == 0x80)
            {
                for (int i = length; i < 8; i++)
                {
                    int64[i] = 0xff;
                }
            }

            return BitConverter.ToInt64(int64, 0);
        }

        public static string GetStringFromInt(MemoryStream stream, int size)
        {
            return GetInt64FromInt(stream, size).ToString();
        }

        public static string GetStringFromInt(byte[] bytes, int start, int length)
        {
            return GetInt64FromInt(bytes, start, length).ToString();
        }


        #endregion
        #region Convert BCD

        /// <summary>
        /// Each fixed-size BCD encoder checks the range that fits its digit count, leaving one
        /// digit for the minus sign, then passes the digit count to GetBytesBCD.
        /// </summary>
        public static byte[] GetBytesBCD2(long i64)
        {
            if (i64 < -9 || i64 > 99)
            {
                throw new ApplicationException("BCD2 value must be between -9 to 99");
            }

            return GetBytesBCD(i64, 2);
        }

        public static byte[] GetBytesBCD4(long i64)
        {
            if (i64 < -999 || i64 > 9999)
            {
                throw new ApplicationException("BCD4 value must be between -999 to 9999");
            }

            return GetBytesBCD(i64, 4);
        }

        public static byte[] GetBytesBCD6(long i64)
        {
            if (i64 < -99999 || i64 > 999999)
            {
                throw new ApplicationException("BCD6 value must be between -99999 to 999999");
            }

            return GetBytesBCD(i64, 6);
        }

        public static byte[] GetBytesBCD8(long i64)
        {
            if (i64 < -9999999 || i64 > 99999999)
            {
                throw new ApplicationException("BCD8 value must be between -9999999 to 99999999");
            }

            return GetBytesBCD(i64, 8);
        }

        public static byte[] GetBytesBCD10(long i64)
        {
            if (i64 < -999999999 || i64 > 9999999999)
            {
                throw new ApplicationException("BCD10 value must be between -999999999 to 9999999999");
            }

            return GetBytesBCD(i64, 10);
        }

        public static byte[] GetBytesBCD12(long i64)
        {
            if (i64 < -99999999999 || i64 > 999999999999)
            {
                throw new ApplicationException("BCD10 value must be between -99999999999 to 999999999999");
            }

            return GetBytesBCD(i64, 12);
        }


        /// <summary>
        /// String overloads skip the numeric range check; GetBytesBCD still rejects strings longer
        /// than the digit count.
        /// </summary>
        public static byte[] GetBytesBCD2(string bcdString)
        {

            return GetBytesBCD(bcdString, 2);
        }

        public static byte[] GetBytesBCD4(string bcdString)
        {

            return GetBytesBCD(bcdString, 4);
        }

        public static byte[] GetBytesBCD6(string bcdString)
        {
            return GetBytesBCD(bcdString, 6);
        }

        public static byte[] GetBytesBCD8(string bcdString)
        {
            return GetBytesBCD(bcdString, 8);
        }

        public static byte[] GetBytesBCD10(string bcdString)
        {
            return GetBytesBCD(bcdString, 10);
        }

        public static byte[] GetBytesBCD12(string bcdString)
        {
            return GetBytesBCD(bcdString, 12);
        }

        /// <summary>
        /// Formats the number in decimal and encodes that text, so a negative value carries its
        /// minus sign into the string encoder.
        /// </summary>
        public static byte[] GetBytesBCD(long i64, int bcdSize)
        {
            return GetBytesBCD(i64.ToString(), bcdSize);
        }

        /// <summary>
        /// Encodes a digit string as packed BCD, bcdSize nibbles into bcdSize/2 little-endian
        /// bytes. Even positions from the right fill a low nibble; odd positions fill the high
        /// nibble and move to the next byte. Example: "1234" with size 4 gives 34 12. Upper-case A
        /// to F pack as nibbles 10 to 15, a minus sets the last byte's high nibble to F so "-12"
        /// gives 12 F0, and any other character throws. The minus counts toward the length limit.
        /// </summary>
        public static byte[] GetBytesBCD(string bcdString, int bcdSize)
        {
            if (bcdString.Length > bcdSize)
            {
                throw new ApplicationException(string.Format("BCD{0} value out of range", bcdSize));
            }

            byte[] strBytes = Encoding.ASCII.GetBytes(bcdString);

            byte[] byteArray = new byte[bcdSize / 2];

            int resultPointer = 0;

            for (int i = 0; i < strBytes.Length; i++)
            {
                // Walking from the end puts the least significant digit in the low nibble of byte
                // 0.
                byte charAct = strBytes[strBytes.Length - 1 - i];

                if (charAct > 47 && charAct < 58) //0..9 (Byte: 48..57)
                {
                    if (i % 2 == 0)
                    {
                        byteArray[resultPointer] = (byte)(charAct - 48);
                    }
                    else
                    {
                        byteArray[resultPointer] |= (byte)((charAct - 48) << 4);
                        resultPointer++;
                    }
                }
                else if (charAct > 64 && charAct < 71) //A..F (Byte: 65..70)
                {
                    if (i % 2 == 0)
                    {

                        byteArray[resultPointer] = (byte)(charAct - (65 - 10));
                    }
                    else
                    {
                        byteArray[resultPointer] |= (byte)((charAct - (65 - 10)) << 4);
                        resultPointer++;
                    }
                }
                else if (charAct == 45) //-
                {
                    // The sign nibble goes into the last byte's high nibble wherever the minus
                    // sits, and GetStringFromBCD turns it back into a leading minus.
                    byteArray[byteArray.Length - 1] |= 0xF0;
                }
                else
                {
                    throw new ApplicationException(string.Format("BCD{0} value has invalid chars", bcdSize));
                }
            }

            return byteArray;
        }

        /// <summary>
        /// Reads bcdSize/2 bytes from the current stream position and formats them as BCD text.
        /// </summary>
        public static string GetStringFromBCD(MemoryStream stream, int bcdSize)
        {
            byte[] bytes = new byte[bcdSize / 2];
            stream.Read(bytes, 0, bytes.Length);

            return GetStringFromBCD(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Prints the bytes from last to first as two hex digits each, so the most significant
        /// digit comes first: 34 12 yields "1234". A leading F, the sign nibble from GetBytesBCD,
        /// becomes a minus, so 12 F0 gives "F012" and then "-012". Other hex digits A to F stay in
        /// the text.
        /// </summary>
        public static string GetStringFromBCD(byte[] bytes, int start, int length)
        {
            StringBuilder ret = new StringBuilder();

            for (int i = start + length - 1; i >= start; i--)
            {
                ret.AppendFormat("{0:X2}", bytes[i]);
            }

            if (ret[0] == 'F')
            {
                ret[0] = '-';
            }

            return ret.ToString();
        }

        /// <summary>
        /// Convert.ToInt64 parses the BCD text, so "-012" gives -12; text containing hex letters
        /// throws FormatException.
        /// </summary>
        public static long GetInt64FromBCD(MemoryStream stream, int bcdSize)
        {
            byte[] bytes = new byte[bcdSize / 2];
            stream.Read(bytes, 0, bytes.Length);

            return Convert.ToInt64(GetStringFromBCD(bytes, 0, bytes.Length));
        }

        public static long GetInt64FromBCD(byte[] bytes, int start, int length)
        {
            return Convert.ToInt64(GetStringFromBCD(bytes, start, length));
        }



        #endregion

        #region Convert Float
        /// <summary>
        /// Floats use the 4-byte BitConverter layout that GetFloat reads back.
        /// </summary>
        public static byte[] GetBytesFloat(float f)
        {
            return BitConverter.GetBytes(f);
        }

        /// <summary>
        /// Consumes four bytes from the current stream position.
        /// </summary>
        public static float GetFloat(MemoryStream stream)
        {
            byte[] bytes = new byte[4];
            stream.Read(bytes, 0, 4);

            return GetFloat(bytes, 0);
        }

        public static string GetStringFromFloat(MemoryStream stream)
        {
            return GetFloat(stream).ToString();
        }

        public static string GetStringFromFloat(byte[] bytes, int start)
        {
            return GetFloat(bytes, start).ToString();
        }

        public static float GetFloat(byte[] bytes, int start)
        {
            return BitConverter.ToSingle(bytes, start);
        }
        #endregion


        #region Convert Var Length Types
        /// <summary>
        /// Dispatches to the encoder for the chosen variable-length kind; each result begins with
        /// the header byte that GetStringFromVARL switches on. BCDPos and BCDNeg share one encoder,
        /// which takes the sign from the text rather than from the kind.
        /// </summary>
        public static byte[] GetBytesVARL(Telegram_DIB.VarLengthTypes dataType, string strValue)
        {
            if (dataType == Telegram_DIB.VarLengthTypes.String)
            {
                return GetBytesVARLString(strValue);
            }
            else if (dataType == Telegram_DIB.VarLengthTypes.BCDPos)
            {
                return GetBytesVARLBCD(strValue);
            }
            else if (dataType == Telegram_DIB.VarLengthTypes.BCDNeg)
            {
                return GetBytesVARLBCD(strValue);
            }
            else if (dataType == Telegram_DIB.VarLengthTypes.Binary)
            {
                return GetBytesVARLBinary(strValue);
            }
            else if (dataType == Telegram_DIB.VarLengthTypes.Float)
            {
                return GetBytesVARLFloat(strValue);
            }

            throw new ApplicationException("Unknown data type");
        }

        /// <summary>
        /// The header byte is the byte count, 0 to 191 (0xBF), followed by the ASCII bytes, so "AB"
        /// gives 02 41 42. Longer strings throw because headers from 0xC0 up mark other kinds.
        /// </summary>
        public static byte[] GetBytesVARLString(string strValue)
        {
            byte[] retBytes = new byte[0];

            int strLen = Encoding.ASCII.GetByteCount(strValue);
            if (strLen > 0xBF)
            {
                throw new ApplicationException("String length max for var length type is 191 characters");
            }

            retBytes = new byte[strLen + 1];
            retBytes[0] = (byte)(strLen);
            Array.Copy(Encoding.ASCII.GetBytes(strValue), 0, retBytes, 1, strLen);


            return retBytes;
        }

        /// <summary>
        /// Encodes an integer string as a header plus BCD digits. The magnitude's digits are padded
        /// to an even nibble count; the header is 0xC0 plus the byte count for zero or positive
        /// values and 0xD0 plus the byte count for negative ones. Example: "-123" gives magnitude
        /// "123", 4 nibbles, header D2 and BCD 23 01, so D2 23 01; decoding returns "-0123".
        /// </summary>
        public static byte[] GetBytesVARLBCD(string strValue)
        {
            byte[] retBytes = new byte[0];

            long valLong = Convert.ToInt64(strValue);
            int sign = 1;

            if (valLong < 0)
            {
                sign = -1;
            }

            // The header carries the sign, so only the magnitude is BCD-encoded and no F sign
            // nibble is written.
            valLong *= sign;

            string valStr = valLong.ToString();
            int bcdNibbles = valStr.Length + (valStr.Length % 2);

            retBytes = new byte[(bcdNibbles / 2) + 1];

            if (sign == 1)
            {
                retBytes[0] = (byte)(0xC0 | (bcdNibbles / 2));
            }
            else
            {
                retBytes[0] = (byte)(0xD0 | (bcdNibbles / 2));
            }

            Array.Copy(GetBytesBCD(valStr, bcdNibbles), 0, retBytes, 1, (bcdNibbles / 2));


            return retBytes;
        }

        /// <summary>
        /// BigInteger.ToByteArray gives minimal little-endian two's complement, so 255 needs an
        /// extra sign byte: FF 00 with header E2. At most 15 bytes fit the 0xE0 to 0xEF header
        /// range.
        /// </summary>
        public static byte[] GetBytesVARLBinary(string strValue)
        {
            byte[] retBytes = new byte[0];

            BigInteger valLong = BigInteger.Parse(strValue);
            byte[] valLongByte = valLong.ToByteArray();

            if (valLongByte.Length > 15)
            {
                throw new ApplicationException("Binary length max for var length type is 15 bytes");
            }

            retBytes = new byte[valLongByte.Length + 1];
            retBytes[0] = (byte)(0xE0 | valLongByte.Length);

            Array.Copy(valLongByte, 0, retBytes, 1, valLongByte.Length);


            return retBytes;
        }

        /// <summary>
        /// Header 0xF8 followed by the four float bytes.
        /// </summary>
        public static byte[] GetBytesVARLFloat(string strValue)
        {
            byte[] retBytes = new byte[0];

            byte[] valFloat = GetBytesFloat(Convert.ToSingle(strValue));

            retBytes = new byte[valFloat.Length + 1];
            retBytes[0] = 0xF8;

            Array.Copy(valFloat, 0, retBytes, 1, valFloat.Length);

            return retBytes;
        }


        /// <summary>
        /// Reads a header byte from the stream, decodes the value it introduces and reports its
        /// kind through the ref parameter. 0x00 to 0xBF is an ASCII string of that length; 0xC0 to
        /// 0xCF is positive and 0xD0 to 0xDF negative BCD of (header &amp; 0x0F) bytes; 0xE0 to
        /// 0xEF is two's-complement binary of that many bytes; 0xF8 is a four-byte float. Other
        /// headers throw NotSupportedException. On success the stream is left just past the value.
        /// </summary>
        public static string GetStringFromVARL(MemoryStream stream, ref Telegram_DIB.VarLengthTypes varLengthType)
        {
            int byteVal;
            byte[] bcdBytes;

            byteVal = stream.ReadByte();

            if (byteVal <= 0xBF)
            {
                varLengthType = Telegram_DIB.VarLengthTypes.String;
                byte[] strBytes = new byte[byteVal];
                stream.Read(strBytes, 0, byteVal);

                return GetString(strBytes, 0, strBytes.Length);
            }
            else if (byteVal >= 0xC0 && byteVal <= 0xCF)
            {
                varLengthType = Telegram_DIB.VarLengthTypes.BCDPos;
                byteVal -= 0xC0;
                bcdBytes = new byte[byteVal];
                stream.Read(bcdBytes, 0, byteVal);

                return GetStringFromBCD(bcdBytes, 0, byteVal);
            }
            else if (byteVal >= 0xD0 && byteVal <= 0xDF)
            {
                varLengthType = Telegram_DIB.VarLengthTypes.BCDNeg;
                byteVal -= 0xD0;
                bcdBytes = new byte[byteVal];
                stream.Read(bcdBytes, 0, byteVal);

                // The negative kind adds the minus itself, since its BCD bytes hold only the
                // magnitude.
                return "-" + GetStringFromBCD(bcdBytes, 0, byteVal);
            }
            else if (byteVal >= 0xE0 && byteVal <= 0xEF)
            {
                varLengthType = Telegram_DIB.VarLengthTypes.Binary;
                byteVal -= 0xE0;
                byte[] binaryBytes = new byte[byteVal];
                stream.Read(binaryBytes, 0, byteVal);

                // BigInteger reads the bytes as little-endian two's complement, matching
                // GetBytesVARLBinary.
                BigInteger retVal = new BigInteger(binaryBytes);
                return retVal.ToString();
            }
            else if (byteVal == 0xF8)
            {
                varLengthType = Telegram_DIB.VarLengthTypes.Float;
                return GetStringFromFloat(stream);
            }

            throw new NotSupportedException("Error unknown var length type");
        }

        public static string GetString(byte[] bytes, int start, int length)
        {
            return Encoding.ASCII.GetString(bytes, start, length);
        }
        #endregion

        #region Convert C Field
        /// <summary>
        /// Each C-field reader masks one bit group and turns the number into the enum through
        /// Enum.Parse on its decimal string; Enum.Parse accepts a numeric string even when no
        /// member has that value. Direction uses bit 0x40, and function uses the low nibble 0x0F.
        /// </summary>
        public static CFieldControl.C_FieldDirections Get_C_Field_Direction(byte c)
        {
            byte b = (byte)(c & 0x40);
            return (CFieldControl.C_FieldDirections)Enum.Parse(typeof(CFieldControl.C_FieldDirections), b.ToString());
        }

        public static CFieldControl.C_FieldFunction Get_C_Field_Function(byte c)
        {
            byte b = (byte)(c & 0x0F);
            return (CFieldControl.C_FieldFunction)Enum.Parse(typeof(CFieldControl.C_FieldFunction), b.ToString());
        }

        /// <summary>
        /// FCB and ACD read the same bit 0x20, and FCV and DFC both read 0x10; which reading
        /// applies is left to the caller.
        /// </summary>
        public static CFieldControl.C_FieldFCB Get_C_Field_FCB(byte c)
        {
            byte b = (byte)(c & 0x20);
            return (CFieldControl.C_FieldFCB)Enum.Parse(typeof(CFieldControl.C_FieldFCB), b.ToString());
        }

        public static CFieldControl.C_FieldACD Get_C_Field_ACD(byte c)
        {
            byte b = (byte)(c & 0x20);
            return (CFieldControl.C_FieldACD)Enum.Parse(typeof(CFieldControl.C_FieldACD), b.ToString());
        }

        public static CFieldControl.C_FieldFCV Get_C_Field_FCV(byte c)
        {
            byte b = (byte)(c & 0x10);
            return (CFieldControl.C_FieldFCV)Enum.Parse(typeof(CFieldControl.C_FieldFCV), b.ToString());
        }

        public static CFieldControl.C_FieldDFC Get_C_Field_DFC(byte c)
        {
            byte b = (byte)(c & 0x10);
            return (CFieldControl.C_FieldDFC)Enum.Parse(typeof(CFieldControl.C_FieldDFC), b.ToString());
        }
        #endregion


        #region Manufacturer Specifc
        /// <summary>
        /// Consumes all bytes from the current position to the end and returns them as hex text,
        /// last byte first, so bytes 01 02 give "0201". An exhausted stream yields an empty string.
        /// </summary>
        public static string GetStringManuSpec(MemoryStream stream)
        {
            int arrayLen = (int)stream.Length - (int)stream.Position;


            if (arrayLen <= 0)
            {
                return "";
            }
            else
            {
                byte[] manuSpecBytes = new byte[arrayLen];
                stream.Read(manuSpecBytes, 0, manuSpecBytes.Length);
                StringBuilder result = new StringBuilder();
                for (int i = manuSpecBytes.Length - 1; i > -1; i--)
                {
                    result.AppendFormat("{0:X2}", manuSpecBytes[i]);
                }
                return result.ToString();
            }
        }

        /// <summary>
        /// Inverse of GetStringManuSpec: hex pairs are taken from the end of the string into bytes
        /// 0 upward, so "0201" gives 01 02. Odd lengths throw, and non-hex pairs make
        /// Convert.ToByte throw FormatException.
        /// </summary>
        public static byte[] GetBytesManuSpec(string manuSpecValue)
        {
            if (manuSpecValue.Length % 2 != 0)
            {
                throw new ApplicationException("Length of manufacturer spec. data (hex nibble string) must be even");
            }

            byte[] bytes = new byte[manuSpecValue.Length / 2];
            for (int i = bytes.Length - 1; i > -1; i--)
            {
                bytes[i] = Convert.ToByte(manuSpecValue.Substring(manuSpecValue.Length-(i + 1) * 2, 2), 16);
            }

            return bytes;
        }

        public static string GetStringManufacturer(MemoryStream stream)
        {
            byte[] manufacturerBytes = new byte[2];
            stream.Read(manufacturerBytes, 0, 2);

            return GetStringManufacturer(manufacturerBytes, 0);
        }

        /// <summary>
        /// Unpacks three 5-bit letters from a little-endian 16-bit value, adding 64 to each so that
        /// 1 is A. Example: bytes 43 04 give 0x0443; 0x0443 &gt;&gt; 10 = 1 gives A, (0x0443 &amp;
        /// 1023) &gt;&gt; 5 = 2 gives B, and 0x0443 &amp; 31 = 3 gives C.
        /// </summary>
        public static string GetStringManufacturer(byte[] bytes, int start)
        {
            StringBuilder retBuilder = new StringBuilder();
            
            UInt16 packedCode = BitConverter.ToUInt16(bytes, start);

            char bValue1 = (char)((packedCode >> 10) + 64); // Bit 15..10
            char bValue2 = (char)(((packedCode & 1023) >> 5) + 64); //Bit 9..5
            char bValue3 = (char)((packedCode & 31) + 64); //Bit 4..0

            retBuilder.Append(bValue1);
            retBuilder.Append(bValue2);
            retBuilder.Append(bValue3);

            return retBuilder.ToString();
        }

        /// <summary>
        /// Packs three ASCII letters back into the 16-bit code, so "ABC" gives 0x0443 and bytes 43
        /// 04. Any other length leaves the code at 0 and returns two zero bytes.
        /// </summary>
        public static byte[] GetBytesManufacturer(string manufacturerID)
        {
            byte[] manufacturerIDchars = Encoding.ASCII.GetBytes(manufacturerID);

            UInt16 retValueUInt16 = 0;

            if(manufacturerIDchars.Length == 3)
            {
                retValueUInt16 |= (UInt16)((manufacturerIDchars[0] -64) << 10);
                retValueUInt16 |= (UInt16)((manufacturerIDchars[1] - 64) << 5);
                retValueUInt16 |= (UInt16)(manufacturerIDchars[2] - 64);
            }

            return BitConverter.GetBytes(retValueUInt16);
        }
        #endregion
    }
}
