using Ralvenor.Drivers.DriverMBus.Models.Telegrams;

namespace Ralvenor.Drivers.DriverMBus.Models.MBus
{
	/// <summary>
	/// Acknowledge reply; it carries no data beyond the base address and command.
	/// </summary>
	public class MBusDataACK : MBusData
		{
		} // end of class MBusDataACK
	} // end of namespace Ralvenor.Drivers.DriverMBus.Models.MBus
