using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;


namespace Ralvenor.Drivers
{
	/// <summary>
	/// Interface class for setting up a TCP/IP connection for communication interface 
	/// </summary>
	public interface IDriverCommTCPIP : IDriverCommInterface
    {
        /// <summary>
        /// Gets or sets the ip address.
        /// </summary>
        IPAddress IPAddress { get; set; }

        /// <summary>
        /// Gets or sets the ip port.
        /// </summary>
        int IPPort { get; set; }

        /// <summary>
        /// Gets or sets the TCP/IP address. The description is taken 
        /// from the tcpipChannel.tcpipParameters.TCPIPAddress.Address
        /// </summary>
        string TCPIPAddress { get; set; }  // currently the channel parmaters are specified as a tuple < string, int >

        /// <summary>
        /// Gets or sets the port number to which the TCPIP tunnel is chained.
        /// </summary>
        string PortNumber { get; set; }

		/// <summary>
		/// used to implement soft parity
		/// </summary>
		bool UseSoftwareParityEven { get; set; }



		/// <summary>
		/// Gets the Socket instance.
		/// </summary>
		Socket ChannelSocket { get; }

		/// <summary>
		/// Gets or sets the keep alive time - generally, a TCPIP socket is dropped after a certain amount of time
		/// has lapsed since no input sequence has been received. Ths method will allow the socket to continue and 
        /// stay alive.
        /// </summary>
        uint KeepAliveTime { get; set; }
        
    }
}
