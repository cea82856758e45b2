using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using MBusTerminal.Models;
using Ralvenor.Drivers.DriverMBus.Models.MBus;

namespace MBusTerminal.ModelAccess
{
	/// <summary>
	/// Repository class to handle MBus access for slave VDR data block data
	/// </summary>
	public class VDRDataBlockResponseRepository
	{
		private readonly System.Collections.Generic.List<VDRDataBlock> vdrDataBlockList;

		/// <summary>
		/// Constructor
		/// Create default VDR data blok with values present in overview data file
		/// </summary>
		public VDRDataBlockResponseRepository()
		{
			this.vdrDataBlockList = new List<VDRDataBlock>();

			this.vdrDataBlockList.Add(VDRDataBlock.CreateNewVDRDataBlock());
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="mbusData">received MBus RSP_UD data</param>
		public VDRDataBlockResponseRepository(MBusDataRSPUD mbusData)
		{
			this.vdrDataBlockList = loadVDRDataBlockList(mbusData);
		}

		/// <summary>
		/// Returns a list of available VDR data blocks contained in MBus RSP_UD response telegram
		/// </summary>
		/// <returns>list of existing data blocks</returns>
		public List<VDRDataBlock> GetVDRDataBlockList()
		{
			return new List<VDRDataBlock>(vdrDataBlockList);
		}

		#region Support Operations

		/// <summary>
		/// Load existing db data
		/// </summary>
		/// <param name="mbusData">mbus RSP_UD respoinse telegram</param>
		private static List<VDRDataBlock> loadVDRDataBlockList(MBusDataRSPUD mbusData)
		{
			System.Collections.Generic.List<MBusData_VDB> vdb = mbusData.DataBlocks;
			List<VDRDataBlock> result = new List<VDRDataBlock>();
			int block_id = 0;
			string[] vife = new string[10];

			// Every block must have a DIB; VIB may be null. An empty block list gives an empty
			// result.
			foreach (MBusData_VDB vdr_data_block in vdb)
			{
				block_id++;

				for (int i = 0; i < 10; i++)
				{
					// The array is reused across blocks, so it is cleared each pass. Otherwise a
					// block with fewer VIFEs would keep the previous block's values.
					vife[i] = "";
				}
				if (vdr_data_block.VIB != null)
				{
					// At most 10 VIFEs are kept; any beyond the tenth are dropped.
					for (int i = 0; i < Math.Min(10, vdr_data_block.VIB.VIFEs.Length); i++)
					{
						vife[i] = vdr_data_block.VIB.VIFEs[i];
					}
				}

				// Set id is always "1" and block ids count from 1 in telegram order. Function,
				// data type and var length type are stored as their numeric byte value, not as
				// enum names.
				var item = VDRDataBlock.CreateVDRDataBlock("1",				// = set id
					block_id.ToString(),		  // = block id
					vdr_data_block.DIB.DeviceUnit.ToString(), // = unit no
					vdr_data_block.DIB.StorageNumber.ToString(),  // = storage no
					vdr_data_block.DIB.Tariff.ToString(),		// = tariff
					vdr_data_block.UD_DataValue,		// = data value
					((byte)vdr_data_block.DIB.FunctionFieldType).ToString(),	// = data func
					((byte)vdr_data_block.DIB.DataType).ToString(),				// = data type 
					((byte)vdr_data_block.DIB.VarLengthType).ToString(),		// = var length type
					vdr_data_block.VIB == null ? "" : vdr_data_block.VIB.VIF,
					vife[0],
					vife[1],
					vife[2],
					vife[3],
					vife[4],
					vife[5],
					vife[6],
					vife[7],
					vife[8],
					vife[9],
					vdr_data_block.VIB == null ? "" : vdr_data_block.VIB.VIFPlainText);

				result.Add(item);
			}

			return result;
		}

		#endregion
	}

}
