using System;
using System.IO;
using Ralvenor.Library;
using Ralvenor.Std.Libraries.Providers.License;

namespace MBusTerminal
{
    /// <summary>
    /// The program's licence: read from the licence file in the common application data folder.
    /// Without a valid licence, License holds an unlicensed value and every check is false.
    /// </summary>
    public class AppLicense
    {
        public const string ConstLicenseFileName = "MBusTerminal.lic";

        private static AppLicense instance;

        private bool isLicenseValid;

        private AppLicense()
        {
            License = new RalvenorLicenseRunTime(new RalvenorLicenseValue());
        }

        public static AppLicense Instance
        {
            get { return instance ?? (instance = new AppLicense()); }
        }

        public RalvenorLicenseRunTime License { get; private set; }

        public static string LicenseFilePathName
        {
            get { return Path.Combine(RalvenorApplicationFolders.CommonApplicationData ?? string.Empty, ConstLicenseFileName); }
        }

        /// <summary>
        /// Reads the licence file. False when it is missing, unreadable, for another product or
        /// expired; only a licence of this product replaces the unlicensed value.
        /// </summary>
        public bool CheckLicense()
        {
            isLicenseValid = false;
            try
            {
                RalvenorLicenseValue value;
                using (MemoryStream stream = new MemoryStream(File.ReadAllBytes(LicenseFilePathName)))
                {
                    value = RalvenorLicenseValue.FromStream(stream);
                }

                if (value.Product != RalvenorApplicationFolders.ProductName)
                    return false;

                // a trial runs for ExpirationValue days from its start date; an expired one is
                // kept, so that the start screen tells it
                if (value.LicType == RalvenorLicenseProvider.LicenseTypes.Trial)
                    value.RemainingValue = value.ExpirationValue - (int)(DateTime.Today - value.StartDate.Date).TotalDays;

                License = new RalvenorLicenseRunTime(value);
                isLicenseValid = value.LicType != RalvenorLicenseProvider.LicenseTypes.Trial || value.RemainingValue >= 0;
            }
            catch (Exception)
            {
                // missing or unreadable licence file
            }
            return isLicenseValid;
        }

        /// <summary>
        /// Registered: a valid licence that requires no registration.
        /// </summary>
        public bool CheckIsRegistrated()
        {
            return isLicenseValid && License.LicenseValue.RegistrationRequired == RalvenorLicenseProvider.LicenseRegistrationRequired.no;
        }

        /// <summary>
        /// A licence restricted to the maker's own interfaces (FTDI adapters with its serial prefix).
        /// </summary>
        public bool IsRegistredForRalvenorInterfacesOnly
        {
            get { return License.LicenseValue.HardwareRestrictions != RalvenorLicenseProvider.LicenseHardwareRestrictions.none; }
        }
    }
}
