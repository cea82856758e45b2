using System;
using System.Globalization;
using System.Windows.Input;
using Ralvenor.Drivers.DriverMBus.Converter;
using Ralvenor.Library.MVVM;

namespace MBusTerminal.ViewModels
{
    /// <summary>
    /// Shows an M-Bus date/time value (types F, G, I and J) both ways: the text of a date and time
    /// as its hex value, and a hex value as its date and time.
    /// </summary>
    public class DateTimeExplorerViewModel : ViewModelBase
    {
        RelayCommand toHexCommand;
        RelayCommand toTextCommand;

        string windowTitle;
        /// <summary>
        /// Starts at F, so a conversion works before the user picks a type.
        /// </summary>
        string selectedDateTimeType = "F";
        string dateTimeText = "";
        string hexValue = "";
        string message = "";

        /// <summary>
        /// Lists the choices offered for SelectedDateTimeType; a new array is returned on each
        /// read.
        /// </summary>
        public string[] DateTimeTypes => new[] { "F", "G", "I", "J" };

        /// <summary>
        /// Each setter raises PropertyChanged on every assignment, even when the value is
        /// unchanged, and the name strings must match the property names for bindings to update.
        /// </summary>
        public string WindowTitle
        {
            get => windowTitle;
            set { windowTitle = value; RaisePropertyChangedEvent("WindowTitle"); }
        }

        public string SelectedDateTimeType
        {
            get => selectedDateTimeType;
            set { selectedDateTimeType = value; RaisePropertyChangedEvent("SelectedDateTimeType"); }
        }

        /// <summary>
        /// Date and time as MBusBitConverter writes them, e.g. "2024-03-05 12:30 [N,V]" for type F.
        /// </summary>
        public string DateTimeText
        {
            get => dateTimeText;
            set { dateTimeText = value; RaisePropertyChangedEvent("DateTimeText"); }
        }

        /// <summary>
        /// The value in hex, most significant byte first.
        /// </summary>
        public string HexValue
        {
            get => hexValue;
            set { hexValue = value; RaisePropertyChangedEvent("HexValue"); }
        }

        public string Message
        {
            get => message;
            set { message = value; RaisePropertyChangedEvent("Message"); }
        }

        /// <summary>
        /// Built on first read and kept in the field for later reads; the command parameter is
        /// ignored.
        /// </summary>
        public ICommand ToHexCommand => toHexCommand ?? (toHexCommand = new RelayCommand(p => toHex()));

        public ICommand ToTextCommand => toTextCommand ?? (toTextCommand = new RelayCommand(p => toText()));

        void toHex()
        {
            int year, month, day, hour, minute, second, deviation;
            bool isValid, isDaylightSaving, isLeapYear;
            bool parsed;
            string hex = "";

            switch (SelectedDateTimeType)
            {
                case "F":
                    parsed = MBusBitConverter.TryParseDateTime_F(DateTimeText, out year, out month, out day, out hour, out minute, out isValid, out isDaylightSaving, out isLeapYear);
                    if (parsed) hex = MBusBitConverter.ToDateTime_F(year, month, day, hour, minute, isValid, isDaylightSaving).ToString("X8");
                    break;
                case "G":
                    parsed = MBusBitConverter.TryParseDate_G(DateTimeText, out year, out month, out day, out isLeapYear);
                    if (parsed) hex = MBusBitConverter.ToDate_G(year, month, day).ToString("X4");
                    break;
                case "I":
                    parsed = MBusBitConverter.TryParseDateTime_I(DateTimeText, out year, out month, out day, out hour, out minute, out second, out isValid, out isDaylightSaving, out deviation, out isLeapYear);
                    if (parsed) hex = MBusBitConverter.ToDateTime_I(year, month, day, hour, minute, second, isValid, isDaylightSaving, deviation).ToString("X12");
                    break;
                // Covers J and any other selected value.
                default:
                    parsed = MBusBitConverter.TryParseTime_J(DateTimeText, out hour, out minute, out second);
                    if (parsed) hex = MBusBitConverter.ToTime_J(hour, minute, second).ToString("X6");
                    break;
            }

            // On a parse failure HexValue keeps its previous text and only Message changes.
            Message = parsed ? "" : "Not a date/time of type " + SelectedDateTimeType;
            if (parsed)
                HexValue = hex;
        }

        /// <summary>
        /// Reads HexValue as a hex number and writes its text form for the selected type to
        /// DateTimeText.
        /// </summary>
        void toText()
        {
            long value;
            // HexNumber accepts 0-9 and A-F in either case with surrounding white space but no 0x
            // prefix; on failure DateTimeText keeps its old text.
            if (!long.TryParse(HexValue, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
            {
                Message = "Not a hex value";
                return;
            }

            switch (SelectedDateTimeType)
            {
                // The casts keep only the low bits: for G, "FFFF" parses to 65535 and (short)
                // turns it into -1, the same 16-bit pattern; for F and J, (int) keeps the low 32
                // bits.
                case "F": DateTimeText = MBusBitConverter.ToDateTime_F_String((int)value); break;
                case "G": DateTimeText = MBusBitConverter.ToDate_G_String((short)value); break;
                case "I": DateTimeText = MBusBitConverter.ToDateTime_I_String(value); break;
                default: DateTimeText = MBusBitConverter.ToTime_J_String((int)value); break;
            }
            Message = "";
        }
    }
}
