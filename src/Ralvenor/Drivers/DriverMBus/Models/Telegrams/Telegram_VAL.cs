/*
 * Converts one M-Bus data value between its text form and its telegram bytes, choosing the coding
 * from a Telegram_DIB data type. The two text constructors store the type, an optional
 * variable-length type and the text, then call encode, which passes the parsed value to the
 * matching MBusBitConverter GetBytes method and wraps the bytes in the VAL stream. The stream
 * constructor goes the other way: decode reads the value from the caller's stream with the
 * matching converter reader and keeps it as text in DataValue.
 */
using System;
using System.IO;

using Ralvenor.Drivers.DriverMBus.Converter;

namespace Ralvenor.Drivers.DriverMBus.Models.Telegrams
{
    /// <summary>
    /// Telegram value coding
    /// </summary>
    public class Telegram_VAL
    {
        MemoryStream val;
        Telegram_DIB.DataTypes dataType;
        Telegram_DIB.VarLengthTypes varLengthType;
        /// <summary>
        /// Text form of the value in both directions: numbers are decimal strings, so encode can
        /// parse them and decode can hand back what it read.
        /// </summary>
        string dataValue = string.Empty;

        /// <summary>
        /// Without a variable-length type, varLengthType keeps its enum default, and encode passes
        /// that default on if dataType is VariableLength.
        /// </summary>
        public Telegram_VAL( Telegram_DIB.DataTypes dataType, string dataValue )
        {
            this.dataType = dataType;
            this.dataValue = dataValue;
            // The fields must be set before encode runs, because it reads them rather than taking
            // arguments.
            this.val = new MemoryStream( encode() );
        }
        public Telegram_VAL( Telegram_DIB.DataTypes dataType, Telegram_DIB.VarLengthTypes varLengthType, string dataValue )
        {
            this.dataType      = dataType;
            this.varLengthType = varLengthType;
            this.dataValue     = dataValue;
            this.val           = new MemoryStream( encode() );
        }
        /// <summary>
        /// val is not assigned on this path, so VAL returns null on an instance built from a
        /// stream.
        /// </summary>
        public Telegram_VAL( Telegram_DIB.DataTypes dataType, System.IO.MemoryStream stream )
        {
            decode( dataType, stream );
        }

      #region PROPERTIES ..............................................................

        public System.IO.MemoryStream VAL
        {
            get { return val;  }
        }

        public Telegram_DIB.DataTypes DataType
        {
            get { return dataType; }
        }

        public Telegram_DIB.VarLengthTypes VarLengthType
        {
            get { return varLengthType; }
        }

        public string DataValue
        {
            get { return dataValue; }
        }

      #endregion .......................................................................

        #region AUXILIARY METHODS .....................................................

        /// <summary>
        /// Parses dataValue with the Convert method for the type, which uses the current culture
        /// and throws FormatException for non-numeric text or OverflowException when the number
        /// does not fit. For Integer8, "-5" gives sbyte -5, but "200" throws. Integer24 is parsed
        /// as Int32 and Integer48 as Int64, so those parses accept more than the field width. These
        /// Convert overloads turn a null string into 0.
        /// </summary>
        private byte[] encode()
        {
            byte[] val = new byte[0];

            // NoData and SelectReadout carry no value bytes, so both give an empty array.
            if (dataType == Telegram_DIB.DataTypes.NoData)
            {
                val = new byte[0];
            }
            else if (dataType == Telegram_DIB.DataTypes.VariableLength)
            {
                val = MBusBitConverter.GetBytesVARL(varLengthType, dataValue);
            }
            else if (dataType == Telegram_DIB.DataTypes.Integer8)
            {
                val = MBusBitConverter.GetBytesInt8(Convert.ToSByte(dataValue));
            }
            else if (dataType == Telegram_DIB.DataTypes.Integer16)
            {
                val = MBusBitConverter.GetBytesInt16(Convert.ToInt16(dataValue));
            }
            else if (dataType == Telegram_DIB.DataTypes.Integer24)
            {
                val = MBusBitConverter.GetBytesInt24(Convert.ToInt32(dataValue));
            }
            else if (dataType == Telegram_DIB.DataTypes.Integer32)
            {
                val = MBusBitConverter.GetBytesInt32(Convert.ToInt32(dataValue));
            }
            else if (dataType == Telegram_DIB.DataTypes.Integer48)
            {
                val = MBusBitConverter.GetBytesInt48(Convert.ToInt64(dataValue));
            }
            else if (dataType == Telegram_DIB.DataTypes.Integer64)
            {
                val = MBusBitConverter.GetBytesInt64(Convert.ToInt64(dataValue));
            }
            else if (dataType == Telegram_DIB.DataTypes.BCD2)
            {
                // Every BCD type is parsed as Int64, and the width is left to whichever
                // GetBytesBCD method is chosen.
                val = MBusBitConverter.GetBytesBCD2(Convert.ToInt64(dataValue));
            }
            else if (dataType == Telegram_DIB.DataTypes.BCD4)
            {
                val = MBusBitConverter.GetBytesBCD4(Convert.ToInt64(dataValue));
            }
            else if (dataType == Telegram_DIB.DataTypes.BCD6)
            {
                val = MBusBitConverter.GetBytesBCD6(Convert.ToInt64(dataValue));
            }
            else if (dataType == Telegram_DIB.DataTypes.BCD8)
            {
                val = MBusBitConverter.GetBytesBCD8(Convert.ToInt64(dataValue));
            }
            else if (dataType == Telegram_DIB.DataTypes.BCD12)
            {
                val = MBusBitConverter.GetBytesBCD12(Convert.ToInt64(dataValue));
            }
            else if (dataType == Telegram_DIB.DataTypes.Real32)
            {
                // Convert.ToSingle reads the text in the current culture, which matches the float
                // ToString that decode uses on the same machine.
                val = MBusBitConverter.GetBytesFloat(Convert.ToSingle(dataValue));
            }
            else if (dataType == Telegram_DIB.DataTypes.SelectReadout)
            {
                val = new byte[0];
            }
            else if (dataType == Telegram_DIB.DataTypes.ManufacturerSpecificData)
            {
                // MoreManufacturerSpecificData has no branch here, so encoding it reaches the
                // exception below, even though decode accepts it.
                val = MBusBitConverter.GetBytesManuSpec(dataValue);
            }
            else
            {
                throw new System.ApplicationException(String.Format("Unexpected data type '{0}' in this context", dataType.ToString()));
            }
            return val;
        }

        /// <summary>
        /// Mirrors encode: for each type the converter reads from stream, and numbers are stored as
        /// decimal text. The text is built in a local dataValue and copied to the field only at the
        /// end, so a branch that throws leaves the field's earlier value unchanged.
        /// </summary>
        private void decode(Telegram_DIB.DataTypes dataType, System.IO.MemoryStream stream)
        {
            this.dataType = dataType;
            // This is reset first, and only the VariableLength branch replaces it, through the ref
            // argument.
            this.varLengthType = Telegram_DIB.VarLengthTypes.Undefined;

            long value = 0;
            string dataValue = "";

            if (dataType == Telegram_DIB.DataTypes.NoData)
            {
                dataValue = "";
            }
            else if (dataType == Telegram_DIB.DataTypes.VariableLength)
            {
                dataValue = MBusBitConverter.GetStringFromVARL(stream, ref varLengthType);
            }
            else if (dataType == Telegram_DIB.DataTypes.Integer8)
            {
                // The second argument is the size that follows the type name: 1, 2, 3, 4, 6 or 8
                // for the integer types.
                value = MBusBitConverter.GetInt64FromInt(stream, 1);
                dataValue = value.ToString();
            }
            else if (dataType == Telegram_DIB.DataTypes.Integer16)
            {
                value = MBusBitConverter.GetInt64FromInt(stream, 2);
                dataValue = value.ToString();
            }
            else if (dataType == Telegram_DIB.DataTypes.Integer24)
            {
                value = MBusBitConverter.GetInt64FromInt(stream, 3);
                dataValue = value.ToString();
            }
            else if (dataType == Telegram_DIB.DataTypes.Integer32)
            {
                value = MBusBitConverter.GetInt64FromInt(stream, 4);
                dataValue = value.ToString();
            }
            else if (dataType == Telegram_DIB.DataTypes.Integer48)
            {
                value = MBusBitConverter.GetInt64FromInt(stream, 6);
                dataValue = value.ToString();
            }
            else if (dataType == Telegram_DIB.DataTypes.Integer64)
            {
                value = MBusBitConverter.GetInt64FromInt(stream, 8);
                dataValue = value.ToString();
            }
            else if (dataType == Telegram_DIB.DataTypes.BCD2)
            {
                // Here the second argument follows the BCD type name: 2, 4, 6, 8 or 12.
                value = MBusBitConverter.GetInt64FromBCD(stream, 2);
                dataValue = value.ToString();
            }
            else if (dataType == Telegram_DIB.DataTypes.BCD4)
            {
                value = MBusBitConverter.GetInt64FromBCD(stream, 4);
                dataValue = value.ToString();
            }
            else if (dataType == Telegram_DIB.DataTypes.BCD6)
            {
                value = MBusBitConverter.GetInt64FromBCD(stream, 6);
                dataValue = value.ToString();
            }
            else if (dataType == Telegram_DIB.DataTypes.BCD8)
            {
                value = MBusBitConverter.GetInt64FromBCD(stream, 8);
                dataValue = value.ToString();
            }
            else if (dataType == Telegram_DIB.DataTypes.BCD12)
            {
                value = MBusBitConverter.GetInt64FromBCD(stream, 12);
                dataValue = value.ToString();
            }
            else if (dataType == Telegram_DIB.DataTypes.Real32)
            {
                // float.ToString uses the current culture, so the decimal separator can differ
                // between machines.
                dataValue = MBusBitConverter.GetFloat(stream).ToString();
            }
            else if (dataType == Telegram_DIB.DataTypes.SelectReadout)
            {
                dataValue = "";
            }
            else if (dataType == Telegram_DIB.DataTypes.ManufacturerSpecificData || dataType == Telegram_DIB.DataTypes.MoreManufacturerSpecificData)
            {
                // Both manufacturer-specific types are read the same way.
                dataValue = MBusBitConverter.GetStringManuSpec(stream);
            }
            else
            {
                // This is reached for any DataTypes member not listed above.
                throw new System.ApplicationException(String.Format("Unexpected data type '{0}' in this context", dataType.ToString()));
            }
            this.dataValue = dataValue;
        }

        #endregion ........................................................................
    }
}
