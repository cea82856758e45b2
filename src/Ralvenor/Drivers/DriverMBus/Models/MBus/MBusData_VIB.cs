/*
 * Holds the VIF, the VIFEs and a plain-text form, all as strings.
 */
using Ralvenor.Drivers.DriverMBus.Models.Telegrams;


namespace Ralvenor.Drivers.DriverMBus.Models.MBus
{
	public class MBusData_VIB
		{
		private string vif = string.Empty;
		/// <summary>
		/// Starts as a zero-length array, so looping over VIFEs before it is set runs no times.
		/// </summary>
		private string[] vifes = new string[0];
		private string vifPlainText = string.Empty;

		public string VIF
			{
			get { return vif; }
			set { vif = value; }
			}

		public string[] VIFEs
			{
			get { return vifes; }
			set { vifes = value; }
			}

		public string VIFPlainText
			{
			get { return vifPlainText; }
			set { vifPlainText = value; }
			}
		} // end of class MBusData_VIB
	} // end of namespace Ralvenor.Drivers.DriverMBus.Models.MBus
