/*
 * Base for the MBus payload classes, adding a command and a one-byte device address (0 to 255) to
 * DriverData.
 */
using System;

using Ralvenor.Drivers.DriverMBus.Models.Telegrams;

namespace Ralvenor.Drivers.DriverMBus.Models.MBus
{
	public class MBusData : DriverData
		{
		private MBusCommands command;
		private Byte deviceAddress;

		public MBusCommands Command
			{
			get { return command; }
			set { command = value; }
			}

		public Byte DeviceAddress
			{
			get { return deviceAddress; }
			set { deviceAddress = value; }
			}
		} // end of class MBusData
	} // end of namespace Ralvenor.Drivers.DriverMBus.Models.MBus
