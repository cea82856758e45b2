/*
 * Holds an RSP_UD payload as one header plus a list of data blocks; both start as empty objects at
 * construction, though the setters accept null.
 */
using System.Collections.Generic;

using Ralvenor.Drivers.DriverMBus.Models.Telegrams;

namespace Ralvenor.Drivers.DriverMBus.Models.MBus
{
	public class MBusDataRSPUD : MBusData
		{
		public MBusData_HD Header
			{
			get { return header; }
			set { header = value; }
			}

		public List<MBusData_VDB> DataBlocks
			{
			get { return dataBlocks; }
			set { dataBlocks = value; }
			}

		private MBusData_HD header = new MBusData_HD();
		private List<MBusData_VDB> dataBlocks = new List<MBusData_VDB>();
		} // end of class MBusDataRSPUD
	} // end of namespace Ralvenor.Drivers.DriverMBus.Models.MBus
