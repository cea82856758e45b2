namespace Ralvenor.Std.Libraries.Providers.License
{
    /// <summary> The licence of the running application, as its callers use it. </summary>
    public class RalvenorLicenseRunTime
    {
        private RalvenorLicenseValue licenseValue;

        /// <summary> Initializes a new instance of the RalvenorLicenseRunTime class. </summary>
        /// <param name="licenseValue"> The licence value read for the application.</param>
        public RalvenorLicenseRunTime(RalvenorLicenseValue licenseValue)
        {
            this.licenseValue = licenseValue;
        }

        /// <summary> Gets the licence value. </summary>
        public RalvenorLicenseValue LicenseValue {
            get { return this.licenseValue; }
        }

        /// <summary> Gets the text telling when a trial licence expires. </summary>
        /// <param name="remainingDays"> The days left.</param>
        /// <returns> The text for the splash screen. </returns>
        public static string WillExpireText(int remainingDays)
        {
            return string.Format("This trial license will expire in {0} days.", remainingDays);
        }
    }
}
