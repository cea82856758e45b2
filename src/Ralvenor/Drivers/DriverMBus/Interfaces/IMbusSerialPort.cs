using System.IO.Ports;
using System.Net.Sockets;

namespace Ralvenor.Drivers.DriverMBus.Interfaces
{
	/// <summary>
	/// Mbus Serial Port interface used to set up channel communication
	/// </summary>
	public interface IMBusSerialPort
	{
		/// <summary>
		/// Initializes the serial port.
		/// </summary>
		/// <param name="port">Port name</param>
		/// <param name="baudrate">The baudrate.</param>
		/// <param name="parity">The parity.</param>
		/// <param name="echo">if set to <c>true</c> echo enabled.</param>
		void InitSerialPort(string port, int baudrate, Parity parity, bool echo);

		/// <summary>
		/// Opens the serial port.
		/// </summary>
		void OpenSerialPort();

		/// <summary>
		/// Closes the serial port.
		/// </summary>
		void CloseSerialPort();

		/// <summary>
		/// Sets the baudrate in serial port.
		/// </summary>
		/// <param name="baudrate">The baudrate.</param>
		void SetBaudrateSerialPort(int baudrate);

		/// <summary>
		/// Gets the baudrate in serial port.
		/// </summary>
		/// <returns>current baud rate</returns>
		int GetBaudrateSerialPort();

		/// <summary>
		/// Gets a value indicating whether [is serial port open].
		/// </summary>
		bool IsSerialPortOpen { get; }
	}
}
