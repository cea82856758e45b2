using System;

namespace Ralvenor.Drivers.DriverMBus.Models
{
    /// <summary>
    /// Generic driver interface data to communicate with a slave. 
    /// </summary>
    public class DriverData
    {
        /// <summary>
        /// Output or response data from a sending action.
        /// </summary>
        public byte[] UserData { get; set; }
        /// <summary>
        /// Driver Exception details
        /// </summary>
        public Exception DriverException { get; set; }

        /// <summary>
        /// An empty array rather than null, so callers can read the length without checking.
        /// </summary>
        public DriverData()
        {
            UserData = new byte[0];
        }
    }
}
