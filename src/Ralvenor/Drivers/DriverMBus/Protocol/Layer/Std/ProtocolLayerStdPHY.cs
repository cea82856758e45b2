using System;
using System.IO.Ports;
using Ralvenor.Drivers.DriverMBus.Models.Layer;
using Ralvenor.Drivers.DriverMBus.Interfaces;

namespace Ralvenor.Drivers.DriverMBus.Protocol.Layer.Std
{

    /// <summary>
    /// Physical layer: owns the serial driver, drops echoed bytes and gathers received chunks in
    /// one buffer until a whole frame can be passed up.
    /// </summary>
    public class ProtocolLayerStdPHY : ProtocolLayer, IMBusSerialPort, IMBusPhysicalTest
    {
        #region Constructors and destructors
        public ProtocolLayerStdPHY(string name)
            : base(name)
        {
            // The buffer is allocated once and reused; frames are copied out of it before it is
            // cleared.
            this.receiveBuffer = new byte[receiveBufferSize];
            this.receiveBufferIdx = 0;
        }
        #endregion

        #region Public attributes
        public void InitSerialPort(string port, int baudrate, Parity parity, bool echo)
        {
            traceMessageLevel(3, layerName, String.Format("Initialize communication port='{0}' baud rate='{1}' parity='{2}' echo='{3}'", port, baudrate, parity.ToString(), echo.ToString()), DriverBase4.TraceDirections.trcInOut);

            // Substitude hostname with '\\hostname\COMxx'
            portIdent = new DriverSerialIOCDyn.DeviceIdentifier(port);

            // Create the interface driver
            serialPortType = portIdent.SerialPortType;
            // USB and PMR1 port types get their own driver; every other type falls back to the VCP
            // driver.
            if (serialPortType == DriverSerialIOCDyn.SerialPortTypes.USB)
            {
                this.driver = new DriverSerialIOCDynUSB(this.traceMethode);
            }
            else if (serialPortType == DriverSerialIOCDyn.SerialPortTypes.PMR1)
            {
                this.driver = new DriverSerialIOCDynPMR1(this.traceMethode);
            }
            else
            {
                this.driver = new DriverSerialIOCDynVCP(this.traceMethode);
            }

            // Set driveraccess properties; PortName parses the whole identifier with its prefix
            driver.PortName = port;
            driver.BaudRate = baudrate;
            // The data bits are fixed at 8; only baud rate, parity and echo come from the caller.
            driver.DataBits = 8;
            driver.Parity = parity;
            driver.HasEcho = echo;
        }

        public bool IsSerialPortOpen
        {
            get
            {
                if (this.driver == null)
                {
                    return false;
                }
                else
                { 
                    return this.driver.IsOpen;
                }
            }
        }

        public void OpenSerialPort()
        {
            traceMessageLevel(3, layerName, String.Format("Open communication port"), DriverBase4.TraceDirections.trcInOut);
            // The handler is attached after Open, so no bytes are delivered before the port is
            // open.
            driver.Open();
            driver.SetDataReceivedHandler(receivedHandler);
            // Assumes InitSerialPort ran first; with no driver this throws.
            driver.ReadTimeout = 0;
        }

        public void CloseSerialPort()
        {
            traceMessageLevel(3, layerName, String.Format("Close communication port"), DriverBase4.TraceDirections.trcInOut);
            if (driver != null)
            {
                driver.Close();
            }
        }

        public void SetBaudrateSerialPort(int baudrate)
        {
            if (driver != null)
            {
                driver.BaudRate = baudrate;
            }
        }

        public int GetBaudrateSerialPort()
        {
            if (driver != null)
            {
                return driver.BaudRate;
            }
            else
            {
                // -1 tells the caller there is no driver, so no baud rate is set.
                return -1;
            }
        }
        #endregion

        #region Private methodes
        private void receivedHandler(object sender, DriverCommInterfaceDataReceivedEvntArgs e)
        {
            IDriverCommSerial sdrv = sender as IDriverCommSerial;
            if (sdrv != null)
            {
                // Echo handling
                if (sdrv.HasEcho && sdrv.RemainingEchoBytes > 0)
                {
                    // A negative difference means the chunk holds all remaining echo bytes plus
                    // new data. Example: 3 echo bytes left and 5 received gives -2, so the last 2
                    // bytes are kept.
                    int receivedBytes = sdrv.RemainingEchoBytes - e.ByteData.Length;
                    if (receivedBytes < 0)
                    {
                        receivedBytes *= -1;
                        sdrv.RemainingEchoBytes = 0;

                        // Remove the echo bytes from the received buffer
                        byte[] newBytes = new byte[receivedBytes];
                        // The echo is sent first, so the real data is the tail of the chunk.
                        Array.Copy(e.ByteData, e.ByteData.Length - receivedBytes, newBytes, 0, receivedBytes);
                        e.ByteData = newBytes;
                    }
                    else
                    {
                        // Still echo data left, ignore received data
                        sdrv.RemainingEchoBytes -= e.ByteData.Length;
                        // If the chunk holds nothing but echo it is used up here and never reaches
                        // the frame buffer.
                        return;
                    }
                }

                if (receiveDataComplete(e.ByteData))
                {
                    // Compile a MessageBus message and send it to upper layer
                    ProtocolLayerMessage mbusMessage = new ProtocolLayerMessage(ProtocolLayerMessage.MessageTypes.Incoming);

                    // Compile a MBus LayerData record and set as MessageBus Message LayerData
                    LayerDataPHY mbusLayerData = new LayerDataPHY();

                    // The frame is copied out before clearReceiveBuffer zeroes the shared buffer.
                    mbusLayerData.FrameData = new byte[receiveBufferIdx];
                    Buffer.BlockCopy(receiveBuffer, 0, mbusLayerData.FrameData, 0, mbusLayerData.FrameData.Length);

                    mbusMessage.LayerData = mbusLayerData;

                    // Send LayerMessage to upper layer (LLC)
                    UpperLayer.ReceiveMessage(mbusMessage);

                    // Reset the buffer index
                    clearReceiveBuffer();
                }
            }
        }

        /// <summary>
        /// Feeds a hex text telegram through the same frame check as the serial input. Two
        /// characters make one byte, and an odd trailing character is ignored.
        /// </summary>
        public bool ParseTelegram(string hexNibbleString)
        {
            // Earlier partial data is dropped, so the result depends only on this string.
            clearReceiveBuffer();

            byte[] telegramBytes = new byte[hexNibbleString.Length/2];
            for (int i = 0; i < telegramBytes.Length; i++)
            {
                telegramBytes[i] = Convert.ToByte(hexNibbleString.Substring(i * 2, 2), 16);
            }

            if (receiveDataComplete(telegramBytes))
            {
                // Compile a MessageBus message and send it to upper layer
                ProtocolLayerMessage mbusMessage = new ProtocolLayerMessage(ProtocolLayerMessage.MessageTypes.Incoming);

                // Compile a MBus LayerData record and set as MessageBus Message LayerData
                LayerDataPHY mbusLayerData = new LayerDataPHY();

                mbusLayerData.FrameData = new byte[receiveBufferIdx];
                Buffer.BlockCopy(receiveBuffer, 0, mbusLayerData.FrameData, 0, mbusLayerData.FrameData.Length);

                mbusMessage.LayerData = mbusLayerData;

                // Send LayerMessage to upper layer (LLC)
                UpperLayer.ReceiveMessage(mbusMessage);

                // Reset the buffer index
                clearReceiveBuffer();
                return true;
            }
            else
            {
                // An incomplete telegram is discarded instead of waiting for more input.
                clearReceiveBuffer();
                return false;
            }
        }

        /// <summary>
        /// Appends the bytes and reports whether the buffer now starts with a whole frame. Bytes
        /// past the end of that frame are kept as they are.
        /// </summary>
        private bool receiveDataComplete(byte[] bytes)
        {
            bool dataComplete = false;

            // The limit keeps one byte spare. A chunk that would cross it throws away everything
            // already buffered. A single chunk of 2048 bytes or more still overflows Array.Copy.
            if (receiveBufferIdx + bytes.Length > receiveBufferSize - 1)
            {
                // The tempory receive buffer will overflow adding received bytes, destroy the received bytes
                // and start renew
                this.clearReceiveBuffer();
            }

            // Copy the received bytes to the receive buffer
            Array.Copy(bytes, 0, this.receiveBuffer, this.receiveBufferIdx, bytes.Length);

            // Add the received bytes to the receive buffer index
            this.receiveBufferIdx += bytes.Length;

            // Test if the received bytes contain a complete MBus-TPDU
            // 1st char incoming frame

            // Is it a "single character (E5h)" frame ?
            if (receiveBuffer[0] == ProtocolLayerStdDLL.ACK)
            {
                // Single character received!
                dataComplete = true;
            }
            else
            // Is it illegal "short frame" ?? There is no standard mode that transmits short frames containing only
            // 3 bytes (Although the default rule is the EN 13757-3)
            if (receiveBuffer[0] == ProtocolLayerStdDLL.SHORTSTART && this.receiveBufferIdx > 4)
            {
                // Short frame must be complete (not tested) literally the correct end characters (16h) spoken
                if (receiveBuffer[4] == ProtocolLayerStdDLL.FRAMESTOP)
                {
                    // A short frame is five bytes: start byte, three more bytes, then 16h at index
                    // 4.
                    dataComplete = true;
                }
            }
            else
            // Is it a "long frame" or a "control frame" ?
            if (receiveBuffer[0] == ProtocolLayerStdDLL.FRAMESTART && this.receiveBufferIdx > 8)
            {
                // Long frame or control frame
                // test if it must be a control frame ?
                if (receiveBuffer[1] == 0x03 && receiveBuffer[8] == ProtocolLayerStdDLL.FRAMESTOP)
                {
                    // Control frame character received!
                    dataComplete = true;
                }
                else
                if (this.receiveBufferIdx >= receiveBuffer[1] + 6)
                {
                    // A long frame is the length byte plus 6. Example: L=0x03 gives 9 bytes, with
                    // 16h at index 8.
                    if (receiveBuffer[receiveBuffer[1] + 5] == ProtocolLayerStdDLL.FRAMESTOP)
                    {
                        // Long frame
                        dataComplete = true;
                    }
                }
            }

            // Only complete frames are traced, so partial chunks leave no trace.
            if (dataComplete)
            {
                // trace
                traceMessageLevel(3, layerName, buildTraceMessageFormat(receiveBuffer, 0, receiveBufferIdx, "{0:X2}"), DriverBase4.TraceDirections.trcIn);
            }

            return dataComplete;
        }

        /// <summary>
        /// Zeroing the bytes as well as the index matters. The checks read receiveBuffer[0] and
        /// fixed offsets, and old bytes would otherwise look like a frame.
        /// </summary>
        private void clearReceiveBuffer()
        {
            // Set the receivebufferidx to zero
            this.receiveBufferIdx = 0;

            // Clear all previous received data in the buffer
            for (int i = 0; i < this.receiveBuffer.Length; i++)
            {
                // Any change to the buffer size here is covered because the loop runs over the
                // whole length.
                this.receiveBuffer[i] = 0x00;
            }
        }

        protected override void processMessage(ProtocolLayerMessage message)
        {
            if (message.MessageType == ProtocolLayerMessage.MessageTypes.Outgoing)
            {
                // The outgoing LayerData must be a LayerDataPHY; otherwise transmit fails on null.
                LayerDataPHY phyData = message.LayerData as LayerDataPHY;

                // Clear the receive buffer from the MBus Interface to prevent that any queued (remaining) bytes
                // are offered to the SMB Layer as incomming data.
                clearReceiveBuffer();

                // transmit
                transmit(phyData);
            }
            else if (message.MessageType == ProtocolLayerMessage.MessageTypes.Incoming)
            {
                // Push through the Incomming message

                // Send message to upper layer (DLL)
                UpperLayer.ReceiveMessage(message);

            }
        }

        /// <summary>
        /// Arms echo suppression for exactly the number of bytes to send and then writes the frame.
        /// </summary>
        private void transmit(LayerDataPHY phyData)
        {
            // trace
            traceMessageLevel(3, layerName, buildTraceMessageFormat(phyData.FrameData, 0, phyData.FrameData.Length, "{0:X2}"), DriverBase4.TraceDirections.trcOut);

            // set remaining bytes
            if (driver.HasEcho)
            {
                // This is set before Write, so echo bytes that arrive while Write runs are
                // suppressed too.
                driver.RemainingEchoBytes = phyData.FrameData.Length;
            }
            else
            {
                driver.RemainingEchoBytes = 0;
            }

            driver.Write(phyData.FrameData);
        }
        #endregion

        #region Member variables
        private DriverSerialIOCDyn driver;
        private DriverSerialIOCDyn.SerialPortTypes serialPortType;
        private DriverSerialIOCDyn.DeviceIdentifier portIdent;
        private const int receiveBufferSize = 2048;
        private byte[] receiveBuffer;
        private int receiveBufferIdx;
        #endregion
    }
}
