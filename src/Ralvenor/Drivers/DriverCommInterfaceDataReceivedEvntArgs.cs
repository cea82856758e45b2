using System;
using System.IO.Ports;

namespace Ralvenor.Drivers
{
    /// <summary>
    /// Bytes received by a communication driver, handed to its DataReceived handler.
    /// </summary>
    public class DriverCommInterfaceDataReceivedEvntArgs : EventArgs
    {
        public byte[] ByteData { get; set; }
        public SerialData EventType { get; set; }
    }
}
