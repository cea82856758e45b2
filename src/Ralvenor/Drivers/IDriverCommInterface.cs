using System;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Threading;


namespace Ralvenor.Drivers
{
	/// <summary>
	/// Delegate method to be registered for receiving serial data when using SetDataReceivedHandler()
	/// </summary>
	public delegate void DriverCommInterfaceDataReceivedHandler(object sender, DriverCommInterfaceDataReceivedEvntArgs e);

	/// <summary>
	/// Interface class for serial communication 
	/// </summary>
	public interface IDriverCommInterface
	{

		/// <summary>
		/// read/write ticks that indicates when last write/read data
		/// </summary>
        long TicksLastWriteMS { get; set; }
		long TicksLastReadMS { get; set; }

		/// <summary>
		/// A get/set flag rather than an exception, so a timeout is seen only by code that reads
		/// it. Nothing in this interface clears it.
		/// </summary>
		bool Timeout  { get; set; } // used to signal that operation timed out

		/// <summary>
		/// last data written to the channel transmitt buffer
		/// </summary>
		int TxTimeLastWriteMS  { get; set; }


		#region Common Communication Methods

		/// <summary>
		/// Open the serial port using reusePort.
		/// </summary>
		/// <param name="reusePort">if true, use existing port resource</param>
		void CommOpen(bool reusePort);

		/// <summary>
		/// Close the serial port.
		/// </summary>
		void CommClose();

		/// <summary>
		/// Gets a value indicating the open or closed status of the SerialPort object.
		/// </summary>
		bool IsOpen { get; }

		/// <summary>
		/// Reads all immediately available bytes, based on the encoding, in both the stream and the input buffer of the SerialPort object.
		/// </summary>
		/// <returns>see ReadExisting() for microsoft serial port class</returns>
		string ReadExisting();

		/// <summary>
		/// Read length-bytes from the port
		/// </summary>
		/// <param name="buffer">The buffer to read data into.</param>
		/// <param name="offset">The offset of buffer at which to start writing data.</param>
		/// <param name="length">The maximum number of bytes to read.</param>
		/// <returns>see ReadExisting() for microsoft serial port class</returns>
		int Read(byte[] buffer, int offset, int length);

		/// <summary>
		/// Read one byte from the port
		/// </summary>
		/// <returns>see ReadExisting() for microsoft serial port class</returns>
		byte ReadByte();

		/// <summary>
		/// Writes the specified data to the serial port.
		/// </summary>
		/// <param name="data">string containing data to be sent on port</param>
		/// <returns>see ReadExisting() for microsoft serial port class</returns>
		int Write(string data); // sends the string cs-UTF-8 encoded on port 
                                    
		/// <summary>
		/// Writes the specified data to the serial port.
		/// </summary>
		/// <param name="bytes">byte array containing data to be sent on port</param>
		/// <returns>see ReadExisting() for microsoft serial port class</returns>
		int Write(byte[] bytes); // sends a byte array

		/// <summary>
		/// Writes the specified data to the serial port.
		/// </summary>
		/// <param name="bytes">byte array containing data to be sent on port</param>
		/// <param name="offset">offset</param>
		/// <param name="count">count</param>
		/// <returns>see ReadExisting() for microsoft serial port class</returns>
		int Write(byte[] bytes, int offset, int count);

		/// <summary>
		/// Gets or sets the value used to time out synchronous read operations.
		/// </summary>
		int ReadTimeout { get; set; }

		/// <summary>
		/// Gets or sets the length for the write timeout.
		/// </summary>
        int WriteTimeout { get; set; }

        #endregion
        #region Port Methods

        /// <summary>
        /// Discards data from the serial driver's transmit buffer
        /// </summary>
        void DiscardOutBuffer();

		/// <summary>
		/// Ddiscards data from the serial driver's receive buffer
		/// </summary>
		void DiscardInBuffer();

		/// <summary>
		/// Reset the communication interface.
		/// Only the FTDI interface needs to do something - can use dynamic dll funciton to reset the device
		/// </summary>
		void Reset();

		/// <summary>
		/// Returns a string of comm errors
		/// </summary>
		/// <returns>string of comm errors</returns>
		string GetPortError();

		/// <summary>
		/// This Class provides one event that can be used for monitoring the data
		/// received or sent by the serial port.  It is perhaps the better way
		/// of doing things, rather than event registering - so test for events
		/// depending on the provided argument - if rx event received from port
		/// register that implementation else if sent data, register to that functionality
		/// </summary>
		/// <param name="handler">delegate method to be registered to receive event (interfaces are not allowed to have event declarations)</param>
		void SetDataReceivedHandler(DriverCommInterfaceDataReceivedHandler handler);

		#endregion
	}
}
