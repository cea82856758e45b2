/*
 * Converts between hex nibble strings and byte arrays, and turns a hex string into readable text
 * that stops at the first non-printable byte. Decoding always goes through
 * GetByteArrayFromHexNibbleString, so its length and format checks apply to both readers.
 * NamedValue is a simple name and value pair whose ToString shows only the name.
 */
using System;
using System.Linq;
using System.Text;

namespace Ralvenor.Library
{
	public class RalvenorHelpers
	{
		/// <summary>
		/// Return hex string only visual char (32-127)
		/// </summary>
		/// <param name="hexNibbles">Hex nibble string</param>
		/// <returns>Char string</returns>
		public static String GetVisibleStringFromHexNibbleString(String hexNibbles)
		{
			StringBuilder strBldr = new StringBuilder();
			byte[] bytes = GetByteArrayFromHexNibbleString(hexNibbles);
			for (int i = 0; i < bytes.Length; i++)
			{
				// Stops at the first byte outside 32 to 127 instead of skipping it: "41420043"
				// gives the bytes 41, 42, 00, 43 and returns "AB".
				if (bytes[i] <= 31 || bytes[i] >= 128) { break; }
				strBldr.Append((char)bytes[i]);
			}
			return strBldr.ToString();
		}

		/// <summary>
		/// Convert hex sting to byte array
		/// </summary>
		/// <param name="hexNibbleString">hex nibble string with 2n chars</param>
		/// <returns>Array of bytes</returns>
		///  throw ApplicationException: If number of chars is unequal 2n chars
		public static byte[] GetByteArrayFromHexNibbleString(String hexNibbleString)
		{
			// An odd length is rejected before any conversion, because each byte needs exactly two
			// characters.
			if (hexNibbleString.Length % 2 != 0)
			{
				throw new ApplicationException("Error hex nibble string length not even");
			}

			// 2n chars: size of byte array = length / 2 
			byte[] bytes = new byte[hexNibbleString.Length / 2];

			// convert 2n chars to one byte
			for (int i = 0; i < (hexNibbleString.Length / 2); i++)
			{
				// Base-16 parsing accepts both upper- and lower-case digits and throws a
				// FormatException for non-hex characters.
				bytes[i] = Convert.ToByte(hexNibbleString.Substring(i * 2, 2), 16);
			}
			return bytes;
		}

		/// <summary>
		/// Convert byte array form start to start+length to a hex sting
		/// </summary>
		/// <param name="bytes">Array of bytes</param>
		/// <param name="start">Start position</param>
		/// <param name="length">Length from start</param>
		/// <returns>Hex nibble string in upper cases</returns>
		public static String GetHexNibbleStringFormByteArray(Byte[] bytes, int start, int length)
		{
			// The end is clamped to the array length: for the bytes 0A FF 10 with start 1 and
			// length 5, end is 3 and the result is "FF10". A start at or past the end returns "".
			int end = Math.Min(start + length, bytes.Length);
			StringBuilder strBldr = new StringBuilder();
			for (int i = start; i < end; i++)
			{
				strBldr.AppendFormat("{0:X2}", bytes[i]);
			}
			return strBldr.ToString();
		}
	} // class

	public class NamedValue
	{
		public string Name { get; set; }
		public string Value { get; set; }

		public NamedValue()
		{
			Name = "";
			Value = "";
		}

		public NamedValue(string name, string value)
		{
			Name = name;
			Value = value;
		}

		/// <summary>
		/// Returning only the name makes lists and combo boxes that display this object show the
		/// name, not the value.
		/// </summary>
		public override string ToString()
		{
			return Name;
		}
	}
}
