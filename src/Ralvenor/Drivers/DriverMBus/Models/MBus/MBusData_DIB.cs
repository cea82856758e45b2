/*
 * Holds the settings read from one DIB: its data, variable-length and function field types, plus
 * storage number, tariff and unit.
 */
using System;

using Ralvenor.Drivers.DriverMBus.Models.Telegrams;


namespace Ralvenor.Drivers.DriverMBus.Models.MBus
{
	public class MBusData_DIB
		{
		private Telegram_DIB.DataTypes dataType;
		private Telegram_DIB.VarLengthTypes varLengthType;
		private Telegram_DIB.FunctionFieldTypes functionFieldType;
		/// <summary>
		/// The storage number is 64 bits wide while tariff and unit are 32; all three and the enum
		/// fields start at zero until set.
		/// </summary>
		private UInt64 storageNumber;
		private UInt32 tariff;
		private UInt32 deviceUnit;

		public Telegram_DIB.DataTypes DataType
			{
			get { return dataType; }
			set { dataType = value; }
			}

		public Telegram_DIB.VarLengthTypes VarLengthType
			{
			get { return varLengthType; }
			set { varLengthType = value; }
			}

		public Telegram_DIB.FunctionFieldTypes FunctionFieldType
			{
			get { return functionFieldType; }
			set { functionFieldType = value; }
			}

		public UInt64 StorageNumber
			{
			get { return storageNumber; }
			set { storageNumber = value; }
			}

		public UInt32 Tariff
			{
			get { return tariff; }
			set { tariff = value; }
			}

		public UInt32 DeviceUnit
			{
			get { return deviceUnit; }
			set { deviceUnit = value; }
			}
		} // end of class MBusData_DIB
	} // end of namespace Ralvenor.Drivers.DriverMBus.Models.MBus
