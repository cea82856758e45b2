using System;
using System.Collections.Generic;
using System.IO.Ports;
using MBusTerminal.Models;
using Ralvenor.Drivers.DriverMBus.Models.MBus;

namespace MBusTerminal.ModelAccess
{
	/// <summary>
	/// Repository class to handle MBus access for slave VDR header data
	/// </summary>
	public class VDRHeaderResponseRepository
	{
		private readonly System.Collections.Generic.List<VDRHeader> vdrHeaderList;

		/// <summary>
		/// Constructor
		/// Create default VDR header with values present in overview data file
		/// </summary>
		public VDRHeaderResponseRepository()
		{
			this.vdrHeaderList = new List<VDRHeader>();

			this.vdrHeaderList.Add(VDRHeader.CreateNewVDRHeader());
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="mbusData">received MBus RSP_UD data</param>
		public VDRHeaderResponseRepository(MBusDataRSPUD mbusData)
		{
			this.vdrHeaderList = loadVDRHeaderList(mbusData);
		}

		/// <summary>
		/// Returns a list of available VDR headers contained in MBus RSP_UD response telegram
		/// </summary>
		/// <returns>list of existing headers</returns>
		public List<VDRHeader> GetVDRHeaderList()
		{
			return new List<VDRHeader>(vdrHeaderList);
		}

		#region Support Operations

		/// <summary>
		/// Load existing db data
		/// </summary>
		/// <param name="mbusData">mbus RSP_UD respoinse telegram</param>
		private static List<VDRHeader> loadVDRHeaderList(MBusDataRSPUD mbusData)
		{
			// Header must not be null; its fields are read without checks.
			MBusData_HD mbus_header = mbusData.Header;
			List<VDRHeader> result = new List<VDRHeader>();
			// Always exactly one row, with header id "1". The fabrication number stays empty
			// because it is not taken from the telegram. The other numeric fields become text
			// through ToString.
			VDRHeader row = VDRHeader.CreateVDRHeader("1",
				mbus_header.IdentificationNumber,
				"",
				mbus_header.ManufacturerIdentification,
				mbus_header.Version.ToString(),
				mbus_header.DeviceType,
				mbus_header.AccessNumber.ToString(),
				mbus_header.Status.ToString(),
				mbus_header.Signature.ToString());
			result.Add(row);

			return result;
		}

		#endregion
	}

}
