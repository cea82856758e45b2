/*
 * Gives serial-port access through the framework SerialPort class, behind the same
 * DriverSerialIOCDyn interface as the USB driver. Settings are kept in base-class fields. Open
 * copies them to the SerialPort and opens it only in the COM-port open mode, then sets the
 * timeouts and purges both buffers. Reads and writes pass through to SerialPort, except that
 * ReadByte runs processSoftParity and byte writes can set bit 7 as software parity on a copy of
 * the data. Received data is read inside the SerialPort event and passed to every registered
 * handler.
 */
using System;
using System.Linq;
using System.IO.Ports;

namespace Ralvenor.Drivers
{
    public class DriverSerialIOCDynVCP : DriverSerialIOCDyn
    {
        /// <summary>
        /// Created once in init and reused across every Open and Close.
        /// </summary>
        private SerialPort driver;  
        
        public DriverSerialIOCDynVCP(DriverBase4.DriverTraceInterfaceMethode driverTraceMethode) : base(driverTraceMethode)
        {
            init();            
        }

        private void init()
        {
            driver = new SerialPort();
            deviceIdentifier = new DeviceIdentifier();
            dataBits = 8; // WE DO SUPPORT 7 AND 8 USE 8 JUST FOR START!!!
            stopBits = StopBits.One;
            parity = Parity.None;
            baudRate = 9600;
            readTimeout = 0;
            // A write timeout of -1 is SerialPort's infinite timeout, so writes wait until they
            // finish.
            writeTimeout = -1;
        }

        /// <summary>
        /// A device counts as available when the parsed identifier equals one of the port names the
        /// system reports. Neither the open mode nor whether the port is already in use is checked.
        /// </summary>
        public static bool IsAvailableDevice(String identifier){
            DeviceIdentifier deviceIdentifier = new DeviceIdentifier(identifier);
            String[] ports = SerialPort.GetPortNames();
            for(int i = 0; i < ports.Length; i++){
                if(deviceIdentifier.Identidfier == ports[i]){
                    return(true);
                }
            }
            return(false);
        }

        private event DriverCommInterfaceDataReceivedHandler dataReceivedHandler = null;

        /// <summary>
        /// Handlers accumulate; the internal handler is attached only once, so each receive is
        /// read once and handed to every handler.
        /// </summary>
        public override void SetDataReceivedHandler(DriverCommInterfaceDataReceivedHandler handler)
        {
            dataReceivedHandler += handler;
            driver.DataReceived -= driver_DataReceived;
            driver.DataReceived += driver_DataReceived;
        }

        /// <summary>
        /// SerialPort raises this event on a secondary thread, so handlers run there. The array is
        /// sized from BytesToRead at that moment, and the EventType is passed along with it.
        /// </summary>
        private void driver_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            DriverCommInterfaceDataReceivedEvntArgs evntArgs = new DriverCommInterfaceDataReceivedEvntArgs();
            evntArgs.EventType = e.EventType;
            evntArgs.ByteData = new byte[driver.BytesToRead];
            driver.Read(evntArgs.ByteData, 0, evntArgs.ByteData.Length);
            if (dataReceivedHandler != null)
            {
                dataReceivedHandler(this, evntArgs);
            }
        }
        public override void DiscardOutBuffer()
        {
            driver.DiscardOutBuffer();
        }

        public override void DiscardInBuffer()
        {
            driver.DiscardInBuffer();
        }

        /// <summary>
        /// Does nothing for this port type.
        /// </summary>
        public override void Reset()
        {
            
        }

        public override void SetLatencyTimer(byte timerValue)
        {
            // not implemented for serial platform
        }

        public override bool IsOpen
        {
            get
            {
                return driver.IsOpen;
            }
        }

        public override int BaudRate
        {
            get
            {
                return baudRate;
            }
            // Unlike the timeouts, the baud rate is written to SerialPort even while closed, which
            // SerialPort accepts and keeps for when it opens.
            set
            {
                baudRate = value;
                driver.BaudRate = baudRate;
            }
        }

        public override int ReadTimeout
        {
            get
            {
                return readTimeout;
            }
            // Timeouts reach SerialPort only while open; otherwise Open applies the stored values
            // after opening.
            set
            {
                readTimeout = value;
                if (driver.IsOpen)
                {
                    driver.ReadTimeout = readTimeout;
                }
            }
        }

        public override int WriteTimeout
        {
            get
            {
                return writeTimeout;
            }
            set
            {
                writeTimeout = value;
                if (driver.IsOpen)
                {
                    driver.WriteTimeout = writeTimeout;
                }
            }
        }

        /// <summary>
        /// reusePort is not used; this behaves exactly like Open.
        /// </summary>
        public override void CommOpen(bool reusePort)
        {
            Open();
        }

        public override void Open()
        {
            // Any open mode other than OPEN_BY_COMPORT leaves the port closed without an error.
            if (deviceIdentifier.PortOpenFlag == PortOpenFlags.OPEN_BY_COMPORT)
            {
                driver.PortName = PortName;
                driver.BaudRate = BaudRate;
                driver.DataBits = dataBits;
                driver.StopBits = stopBits;
                driver.Parity = parity;
                // A ParityReplace of 0 tells SerialPort not to replace bytes that have parity
                // errors.
                driver.ParityReplace = 0x00;
                driver.Open();
                // Timeouts are set only after opening, and both buffers are then purged, so
                // anything queued during open is dropped.
                driver.ReadTimeout = readTimeout;
                driver.WriteTimeout = writeTimeout;
                Purge();    
            }
        }

        public override void CommClose()
        {
            Close();
        }

        public override void Close()
        {
            if (driver.IsOpen)
            {
                driver.Close();
            }
        }

        public override void SetDTR()
        {
            SetFlowControlSignals(FlowControlSignals.DTR);
        }

        public override void ResetDTR()
        {
            ResetFlowControlSignals(FlowControlSignals.DTR);
        }

        public override void SetRTS()
        {
            SetFlowControlSignals(FlowControlSignals.RTS);
        }

        public override void ResetRTS()
        {
            ResetFlowControlSignals(FlowControlSignals.RTS);
        }
        
        public override void SetFlowControlSignals(FlowControlSignals signal)
        {
            // Nothing happens while closed, and signal values other than the three cases below are
            // ignored.
            if (driver.IsOpen)
            {
                switch (signal)
                {
                    case FlowControlSignals.RTS:
                        driver.RtsEnable = true;
                        break;
                    case FlowControlSignals.DTR:
                        driver.DtrEnable = true;
                        break;
                    case FlowControlSignals.DTRandRTS:
                        driver.DtrEnable = true;
                        driver.RtsEnable = true;
                        break;
                }
            }
        }

        public override void ResetFlowControlSignals(FlowControlSignals signal)
        {
            if (driver.IsOpen)
            {
                switch (signal)
                {
                    case FlowControlSignals.RTS:
                        driver.RtsEnable = false;
                        break;
                    case FlowControlSignals.DTR:
                        driver.DtrEnable = false;
                        break;
                    case FlowControlSignals.DTRandRTS:
                        driver.DtrEnable = false;
                        driver.RtsEnable = false;
                        break;
                }
            }
        }      
        public override void Purge()
        {
            driver.DiscardInBuffer();
            driver.DiscardOutBuffer();
        }

        /// <summary>
        /// Comes straight from SerialPort using its text encoding, with no soft parity processing.
        /// </summary>
        public override String ReadExisting()
        {
            return driver.ReadExisting();
        }

        /// <summary>
        /// Count is capped at the space left after offset. The value returned is the number of
        /// bytes SerialPort actually read.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int length)
        {
            // Example: with buffer length 16, offset 10 and length 8, SerialPort is asked for 6
            // bytes.
            int count = Math.Min(length, (buffer.Length - offset));
            return driver.Read(buffer, offset, count);
        }

        /// <summary>
        /// Only this single-byte read runs processSoftParity; Read and ReadExisting return bytes as
        /// received.
        /// </summary>
        public override byte ReadByte()
        {
            byte returnByte = (byte)driver.ReadByte();
            return processSoftParity(returnByte);            
        }

        
        /// <summary>
        /// Sends the string through SerialPort's encoding with no soft parity and returns its
        /// character count.
        /// </summary>
        public override int Write(string data)
        {
            driver.Write(data);
            return data.Length;
        }

        public override int Write(byte[] bytes)
        {
            return Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// The slice is copied first so parity bits are set on the copy and never in the caller's
        /// array.
        /// </summary>
        public override int Write(byte[] bytes, int offset, int count)
        {
            byte[] buffer = new byte[count];
            for(int i = 0; i < buffer.Length;i++){
                buffer[i] = bytes[offset + i];
            }
            // The soft parity here works the same way as in the USB driver: bit 7 carries Even or
            // Odd parity over bit 0 to bit 6.
            if ((dataBits == 8) && ((softParity == Parity.Even) || (softParity == Parity.Odd)))
            {
                for (int i = 0; i < buffer.Length; i++)
                {
                    byte maskByte = 0x01;
                    int bits = 0;
                    for (int j = 0; j < 7; j++)
                    {
                        if ((buffer[i] & maskByte) != 0)
                        {
                            bits++;
                        }
                        maskByte <<= 1;
                    }
                    // Example: 0x06 has two set bits, so Even parity clears bit 7 and sends 0x06,
                    // while Odd parity sets it and sends 0x86.
                    if ((bits % 2) == 0)
                    {
                        if (softParity == Parity.Even)
                        {
                            buffer[i] &= 0x7F;
                        }
                        else
                        {
                            buffer[i] |= 0x80;
                        }
                    }
                    else
                    {
                        if (softParity == Parity.Even)
                        {
                            buffer[i] |= 0x80;
                        }
                        else
                        {
                            buffer[i] &= 0x7F;
                        }
                    }

                }
            }
            driver.Write(buffer, 0, buffer.Length);
            return (buffer.Length);
        }
    }
}
