/*
 * Pairs one DIB with one VIB and the block's value as text, forming one entry of
 * MBusDataRSPUD.DataBlocks.
 */
using Ralvenor.Drivers.DriverMBus.Models.Telegrams;


namespace Ralvenor.Drivers.DriverMBus.Models.MBus
{
	public class MBusData_VDB
		{
		/// <summary>
		/// dib and vib start null, unlike dataValue, which starts empty.
		/// </summary>
		private MBusData_DIB dib;
		private MBusData_VIB vib;
		private string dataValue = string.Empty;

		public MBusData_DIB DIB
			{
			get { return dib; }
			set { dib = value; }
			}

		public MBusData_VIB VIB
			{
			get { return vib; }
			set { vib = value; }
			}

		public string UD_DataValue
			{
			get { return dataValue; }
			set { dataValue = value; }
			}
		} // end of class MBusData_VDB
	} // end of namespace Ralvenor.Drivers.DriverMBus.Models.MBus
