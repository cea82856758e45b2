using System.IO.Ports;
using System.Net.Sockets;


namespace Ralvenor.Drivers
{
	/// <summary>
	/// Interface class for serial communication 
	/// </summary>
	public interface IDriverCommSerial : IDriverCommInterface
    {

		#region Common Communication Methods

		/// <summary>
		/// LatencyTimer - FTD2XX - used for setting the latency value of the selected port
		/// </summary>
		/// <param name="timerValue">time in mSec</param>
		void SetLatencyTimer(byte timerValue);

        #endregion
        #region Parameter Setting Methods
        /// <summary>
        /// Purge - FTD2XX - method that clears the transmit and receive buffer
        /// </summary>
        void Purge();

        

		/// <summary>
		/// Gets or sets the baud rate.
		/// </summary>
        int BaudRate { get; set; }

        /// <summary>
        /// Gets or sets the standard length of data bits per byte.
        /// </summary>
        int DataBits { get; set; }

        /// <summary>
        /// Gets or sets the standard number of stopbits per byte.
        /// </summary>
        System.IO.Ports.StopBits StopBits { get; set; }

        /// <summary>
        /// Gets or sets the parity value.
        /// </summary>
		string SoftParityValue { get; set; }
        /// <summary>
        /// These are string counterparts of the SoftParity and Parity enum properties below.
        /// Implementations decide how the two forms relate.
        /// </summary>
        string ParityValue { get; set; }
        
        /// <summary>
		/// Gets or sets the software parity-checking protocol.
        /// </summary>
        Parity SoftParity { get; set; }

		/// <summary>
		/// Gets or sets the parity-checking protocol.
		/// </summary>
		Parity Parity { get; set; }

		/// <summary>
		/// Gets or sets the port for communications, including but not limited to all available COM ports.
		/// </summary>
		string PortName { get; set; }

		/// <summary>
		/// One Wire feature - in dallas mode must echo the written characters
		/// </summary>
		bool HasEcho { get; set; }
		/// <summary>
		/// With HasEcho set, the bytes written come back on the receive side. This counts those
		/// still expected before the real reply.
		/// </summary>
		int RemainingEchoBytes { get; set; }


		#endregion

		#region DTR / RTS

		/// <summary>
		/// FTD2XX - this method enables/disables the data transmit ready signal to be sent out on the serial port
		/// the definition of DTR says that 
		/// if set then DTR = Low => means that the device is willing to accept data - Data Terminal Ready
		/// </summary>
		void SetDTR();

		/// <summary>
		/// Resets the DTR signal flag/state
		/// </summary>
		void ResetDTR();

		/// <summary>
		/// if set then RTS = Low => means that the device is requesting that intermediate data equipment "moves" data and places it on the serial link
		/// </summary>
		void SetRTS();

		/// <summary>
		/// resests the RTS signal flag/state
		/// </summary>
		void ResetRTS();

		#endregion
    }
}
