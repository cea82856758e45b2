using Ralvenor.Drivers.DriverMBus.Protocol.Layer;
using Ralvenor.Drivers.DriverMBus.Models;

namespace Ralvenor.Drivers.DriverMBus.Interfaces
{
	/// <summary>
	/// The delegate receives a protocol layer message plus an untyped object.
	/// </summary>
	public delegate void MBusRegisterUserApplicationDelegate(ProtocolLayerMessage message, object obj);

	/// <summary>
	/// Interface of allowing a user application process to be registered for CLI testing and engineering purposes.
	/// </summary>
	public interface IMBusUserApplication
	{
		void RegisterUserApplication(MBusRegisterUserApplicationDelegate userApplicationDelegate);
	}
}
