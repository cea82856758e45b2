using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;

using Ralvenor.Drivers.DriverMBus.Protocol.Layer;
using Ralvenor.Drivers.DriverMBus.Protocol.Stack;

namespace Ralvenor.Drivers.DriverMBus.Interfaces
{
	/// <summary>
	/// Access method to allow checksums to be computed from a hexadecimal MBus telegram
	/// </summary>
	public interface IMBusPhysicalTest
	{
		/// <summary>
		/// Parses the telegram.
		/// </summary>
		/// <param name="hexNibbleString">The hex nibble string.</param>
		/// <returns>true if accepted else nack</returns>
		bool ParseTelegram(string hexNibbleString);
	}
}
