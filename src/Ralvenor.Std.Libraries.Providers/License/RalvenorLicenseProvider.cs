namespace Ralvenor.Std.Libraries.Providers.License
{
    #region namspaces

    using System;
    using System.Globalization;

    #endregion

    /// <summary> Kinds of licence values and the date format of the licence stream. </summary>
    public static class RalvenorLicenseProvider
    {
        /// <summary> The type of a licence. </summary>
        public enum LicenseTypes : byte
        {
            Trial
        }

        /// <summary> The functionality a licence grants. </summary>
        public enum LicenseFunctionalities : byte
        {
        }

        /// <summary> The internal features a licence grants. </summary>
        public enum LicenseInternalFeatures : byte
        {
        }

        /// <summary> The hardware a licence is restricted to. </summary>
        public enum LicenseHardwareRestrictions : byte
        {
            none
        }

        /// <summary> Whether a licence must be registered. </summary>
        public enum LicenseRegistrationRequired : byte
        {
            no
        }

        /// <summary> Writes a date as ASCII text that <see cref="StringToDateTime"/> reads back. </summary>
        /// <param name="dateTime"> The date to write.</param>
        /// <returns> The date as round-trip text, independent of the culture. </returns>
        public static string DateTimeToString(DateTime dateTime)
        {
            return dateTime.ToString("o", CultureInfo.InvariantCulture);
        }

        /// <summary> Reads a date written by <see cref="DateTimeToString"/>. </summary>
        /// <param name="text"> The date as text.</param>
        /// <returns> The date. </returns>
        public static DateTime StringToDateTime(string text)
        {
            return DateTime.ParseExact(text, "o", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }
    }
}
