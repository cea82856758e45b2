using Ralvenor.Drivers.DriverMBus.Models;
using Ralvenor.Drivers.DriverMBus.Protocol.Layer;
using Ralvenor.Drivers.DriverMBus.Protocol.Stack;

namespace Ralvenor.Drivers.DriverMBus.Interfaces
{
	/// <summary>
	/// Interface for specifying MBus protocol driver initialization.
	/// </summary>
	public interface IMBusLayerSetup
	{
		/// <summary>
		/// Values are untyped, so a value of the wrong type for a parameter shows up only at run
		/// time.
		/// </summary>
		void Set(ProtocolLayer.Parameters parameterType, object parameterValue);

		object Get(ProtocolLayer.Parameters parameterType);
	}
}
