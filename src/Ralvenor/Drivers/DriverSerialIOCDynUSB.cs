/*
 * Gives serial-port style access to a USB device through a dynamically loaded native driver,
 * behind the shared DriverSerialIOCDyn interface. Baud rate, data format and timeouts are kept in
 * base-class fields. They are sent to the device on Open, or at once if the port is already open.
 * Reads go through a 4096-byte ring buffer that ReadByte fills from the driver, and
 * DiscardInBuffer and Purge empty that ring together with the device's receive queue. Writes copy
 * the caller's bytes and can set bit 7 as software parity before sending, and received-data events
 * are copied and passed to the registered handler.
 */
using System;
using System.Text;
using System.IO.Ports;
using System.Threading;

namespace Ralvenor.Drivers
{
    public class DriverSerialIOCDynUSB : DriverSerialIOCDyn 
    {
        /// <summary>
        /// Holds the native device handle; every open, configure, read and write call goes through
        /// it.
        /// </summary>
        private DriverFTD2XXDyn driver;
        /// <summary>
        /// Ring buffer for received bytes, filled and drained only inside ReadByte; Read uses it
        /// through ReadByte, while ReadExisting bypasses it.
        /// </summary>
        private byte[] readBuffer = new byte[4096];
        /// <summary>
        /// Next slot ReadByte writes to; it wraps to 0 when it reaches readBuffer.Length.
        /// </summary>
        private int readBufferPutPos = 0;
        /// <summary>
        /// Next slot ReadByte takes from; when it equals readBufferPutPos the ring is empty, and
        /// DiscardInBuffer and Purge set both back to 0.
        /// </summary>
        private int readBufferGetPos = 0;

        /// <summary>
        /// Throws ApplicationException when the native library is reported unavailable, so no
        /// instance is returned without it; the defaults from init are set only after that check
        /// passes.
        /// </summary>
        public DriverSerialIOCDynUSB(DriverBase4.DriverTraceInterfaceMethode  driverTraceMethode) : base(driverTraceMethode)
        {
            driver = new DriverFTD2XXDyn();
            if(!driver.IsDriverFTD2XXAvailable) {
                throw new ApplicationException("Error in DriverSerialIOCDynUSB: Dynamic link library 'ftd2xx.dll' not available");
            }
            init();    
        }

        /// <summary>
        /// Defaults are 8 data bits, one stop bit and no parity at 9600 baud, with both timeouts 0;
        /// none of this reaches the device until Open.
        /// </summary>
        private void init()
        {
            deviceIdentifier = new DeviceIdentifier();
            dataBits = 8; // WE DO SUPPORT  7/8 USE 8 JUST FOR START!
            stopBits = StopBits.One;
            parity = Parity.None;
            baudRate = 9600;
            readTimeout = 0;
            writeTimeout = 0;
        }

        public DeviceIdentifier Identifier
        {
            get
            {
                return deviceIdentifier;
            }
            set
            {
                deviceIdentifier = value;                
            }
        }

        /// <summary>
        /// Static check that works before any instance exists: it loads the library on demand and
        /// returns false if loading fails. The identifier string is parsed into an open mode. A
        /// device counts as available only when a matching entry in the device list has a Handle of
        /// zero. An open mode other than the four handled here returns false.
        /// </summary>
        public static bool IsAvailableDevice(String identifier)
        {
            if (!DriverFTD2XXDynWrapper.IsLibraryLoaded) DriverFTD2XXDynWrapper.TryLoadLibrary();
            if (!DriverFTD2XXDynWrapper.IsLibraryLoaded)  return (false); // Driver not available !!!
            bool returnVal = false;
            DeviceIdentifier deviceIdentifier = new DeviceIdentifier(identifier);
            if (deviceIdentifier.PortOpenFlag == PortOpenFlags.OPEN_BY_LISTINDEX)
            {
                // OPEN_BY_LISTINDEX treats the identifier as an index into the device list; an index
                // past the end returns false instead of throwing.
                if(deviceIdentifier.IdentifierListIndex < DriverFTD2XXDynWrapper.DeviceInfoList.Length)
                { 
                    if(DriverFTD2XXDynWrapper.DeviceInfoList[deviceIdentifier.IdentifierListIndex].Handle.ToInt64() == 0)
                    {
                        returnVal = true;
                    }
                }
            }
            else if (deviceIdentifier.PortOpenFlag == PortOpenFlags.OPEN_BY_SERIAL_NUMBER)
            {
                // Every entry is checked, so if serial numbers repeat, one matching entry with a
                // zero Handle is enough for true.
                for (int i = 0; i < DriverFTD2XXDynWrapper.DeviceInfoList.Length; i++)
                {
                    if (deviceIdentifier.Identidfier == DriverFTD2XXDynWrapper.DeviceInfoList[i].SerialNumber)
                    {                     
                        if(DriverFTD2XXDynWrapper.DeviceInfoList[i].Handle.ToInt64() == 0)
                        {
                            returnVal = true;
                        }
                    }
                }
            }
            else if (deviceIdentifier.PortOpenFlag == PortOpenFlags.OPEN_BY_LOCATION)
            {
                for (int i = 0; i < DriverFTD2XXDynWrapper.DeviceInfoList.Length; i++)
                {
                    // The identifier is converted to an unsigned number here so it can be compared
                    // with the numeric location id of each entry.
                    if (Convert.ToUInt32(deviceIdentifier.Identidfier) == DriverFTD2XXDynWrapper.DeviceInfoList[i].LocId)
                    {
                        if(DriverFTD2XXDynWrapper.DeviceInfoList[i].Handle.ToInt64() == 0)
                        {
                            returnVal = true;
                        }
                    }
                }
            }
            else if (deviceIdentifier.PortOpenFlag == PortOpenFlags.OPEN_BY_DESCRIPTION)
            {
                for (int i = 0; i < DriverFTD2XXDynWrapper.DeviceInfoList.Length; i++)
                {
                    if (deviceIdentifier.Identidfier == DriverFTD2XXDynWrapper.DeviceInfoList[i].Description)
                    {
                        if (DriverFTD2XXDynWrapper.DeviceInfoList[i].Handle.ToInt64() == 0)
                        {
                            returnVal = true;
                        }
                    }
                }
            }
            return returnVal;
        }

        public override bool IsOpen
        {
            get
            {
                return driver.IsOpen;
            }
        }

        #region DISCARD/RESET
        public override void DiscardOutBuffer()
        {
            driver.Purge(DriverFTD2XXDyn.FTPurgeFlags.FT_PURGE_TX);
        }

        /// <summary>
        /// The local ring indices are reset along with the device purge; otherwise ReadByte would
        /// still hand out bytes buffered before the discard.
        /// </summary>
        public override void DiscardInBuffer()
        {
            readBufferGetPos = 0;
            readBufferPutPos = 0;
            driver.Purge(DriverFTD2XXDyn.FTPurgeFlags.FT_PURGE_RX);
        }

        public override void Reset()
        {
            driver.ResetDevice();
        }

        public override void SetLatencyTimer(byte timerValue)
        {
            driver.SetLatencyTimer(timerValue);
        }
        #endregion

        #region PROPERTIES

        public override int BaudRate
        {
            get
            {
                return baudRate;
            }
            set
            {
                // Each setter in this region stores the value and sends it to the device only
                // while open; while closed, Open applies the stored value later.
                baudRate = value;
                if (driver.IsOpen)
                {
                    driver.SetBaudRate(baudRate);
                }
            }
        }

        public override int ReadTimeout
        {
            get
            {
                return readTimeout;
            }
            set
            {
                readTimeout = value;
                if (driver.IsOpen)
                {
                    // Read and write timeouts are always sent as a pair, so changing one also
                    // resends the stored other.
                    driver.SetTimeouts(readTimeout, writeTimeout);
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
                    driver.SetTimeouts(readTimeout, writeTimeout);
                }
            }
        }

        #endregion

        #region OPEN/CLOSE

        /// <summary>
        /// reusePort is not used; this behaves exactly like Open.
        /// </summary>
        public override void CommOpen(bool reusePort)
        {
            Open();
        }
        /// <summary>
        /// List-index mode opens by position, and every other mode passes the mapped open flag
        /// together with the identifier string. After opening, the data format and baud rate are
        /// set, then both device queues are purged and the timeouts applied. Bytes the device
        /// queued before configuration are dropped this way.
        /// </summary>
        public override void Open()
        {
            if (deviceIdentifier.PortOpenFlag == PortOpenFlags.OPEN_BY_LISTINDEX)
            {
                driver.Open(deviceIdentifier.IdentifierListIndex);
            }
            else
            {
                driver.Open(DriverSerialIOCDynUSB.getFTD2XXOpenFlag(deviceIdentifier.PortOpenFlag), deviceIdentifier.Identidfier);
            }
            driver.SetDataCharacteristics(DriverSerialIOCDynUSB.getFTD2XXDataBits(dataBits), DriverSerialIOCDynUSB.getFTD2XXStopBits(stopBits), DriverSerialIOCDynUSB.getFTD2XXParity(parity));
            driver.SetBaudRate(baudRate);
            driver.Purge(DriverFTD2XXDyn.FTPurgeFlags.FT_PURGE_RX | DriverFTD2XXDyn.FTPurgeFlags.FT_PURGE_TX);
            driver.SetTimeouts(readTimeout, writeTimeout);
        }  
    
        public override void CommClose()
        {
            Close();
        }

        /// <summary>
        /// Closing a port that is not open does nothing.
        /// </summary>
        public override void Close()
        {
            if (driver.IsOpen)
            {
                driver.Close();
            }
        }

        #endregion
        #region SIGNALHANDLING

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
                        driver.SetRts();
                        break;
                    case FlowControlSignals.DTR:
                        driver.SetDtr();
                        break;
                    case  FlowControlSignals.DTRandRTS:
                        driver.SetDtr();
                        driver.SetRts();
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
                        driver.ClrRts();
                        break;
                    case FlowControlSignals.DTR:
                        driver.ClrDtr();
                        break;
                    case FlowControlSignals.DTRandRTS:
                        driver.ClrDtr();
                        driver.ClrRts();
                        break;
                }
            }
        }

        #endregion

        public override void Purge()
        {
            readBufferGetPos = 0;
            readBufferPutPos = 0;
            driver.Purge(DriverFTD2XXDyn.FTPurgeFlags.FT_PURGE_RX | DriverFTD2XXDyn.FTPurgeFlags.FT_PURGE_TX);
        }

        /// <summary>
        /// Returns whatever the driver's read call yields, decoded as ASCII. It does not include
        /// bytes already held in readBuffer and does not run soft parity processing.
        /// </summary>
        public override String ReadExisting()
        {
            byte[] data = driver.Read();
            return System.Text.Encoding.ASCII.GetString(data, 0, data.Length);
        }

        /// <summary>
        /// The return value is the number of bytes read, not the end position. For example,
        /// offset 10 and length 5 return 5. Each byte goes through ReadByte, so each call can
        /// block.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int length)
        {
            int count = offset;
            // The loop also stops at the end of buffer, so length is capped: with buffer length
            // 12, offset 10 and length 5, it reads 2 bytes and returns 2.
            for (; (count < buffer.Length) && ((count < offset + length)); count++)
            {
                buffer[count] = ReadByte();
            }
            return count - offset;
        }

        /// <summary>
        /// Returns one byte, passed through processSoftParity. When the ring is empty it pulls
        /// everything the driver has. If that is nothing, it waits 2 ms and takes a single byte
        /// from the driver's ReadByte, so a call on an empty ring always stores a fetched byte
        /// before returning.
        /// </summary>
        public override byte ReadByte()
        {
            byte readByte = 0;
            if(readBufferGetPos < readBufferPutPos)
            {
                readByte = readBuffer[readBufferGetPos++];
            }
            else
            {
                // Get ahead of put means put has wrapped past the end, so get runs to the end of
                // the array and then wraps to 0. Example: with both at 4094 and 4 bytes arriving,
                // put writes 4094, 4095, 0 and 1 and ends at 2. The next calls return slots 4094
                // and 4095, then wrap to return 0 and 1.
                if (readBufferGetPos > readBufferPutPos)
                {
                    if (readBufferGetPos == readBuffer.Length)
                    {
                        readBufferGetPos = 0;
                    }
                    readByte = readBuffer[readBufferGetPos++];
                }
                else
                {
                    // Equal indices mean the ring is empty, so new data is fetched from the driver
                    // here.
                    byte[] data = driver.Read();
                    if (data.Length > 0)
                    {
                        for (int i = 0; i < data.Length; i++)
                        {
                            if (readBufferPutPos == readBuffer.Length)
                            {
                                readBufferPutPos = 0;
                            }
                            readBuffer[readBufferPutPos++] = data[i];
                        }
                    }
                    else
                    {
                        // No data was available: after a short pause a single byte is read and
                        // stored like the rest.
                        Thread.Sleep(2);
                        byte lastByte = driver.ReadByte();
                        if (readBufferPutPos == readBuffer.Length)
                        {
                            readBufferPutPos = 0;
                        }
                        readBuffer[readBufferPutPos++] = lastByte;
                    }
                    // Get may sit at readBuffer.Length after an earlier read, so it wraps before
                    // taking the new byte.
                    if (readBufferGetPos == readBuffer.Length)
                    {
                        readBufferGetPos = 0;
                    }
                    readByte = readBuffer[readBufferGetPos++];
                }
            }
            return processSoftParity(readByte); 
        }
        
        /// <summary>
        /// Sends the string unchanged, with no soft parity, and returns its character count.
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
        /// The slice is copied into a new array so parity changes never touch the caller's bytes;
        /// if offset plus count runs past the end of bytes, the copy throws
        /// IndexOutOfRangeException.
        /// </summary>
        public override int Write(byte[] bytes, int offset, int count)
        {
            byte[] buffer = new byte[count];
            for (int i = 0; i < buffer.Length; i++)
            {
                buffer[i] = bytes[offset + i];
            }
            if ((dataBits == 8) && ((softParity == Parity.Even) || (softParity == Parity.Odd)))
            {
                for (int i = 0; i < buffer.Length; i++)
                {
                    byte maskByte = 0x01;
                    int bits = 0;
                    // Bit 0 to bit 6 are counted; bit 7 carries the parity. For example, 0x81 has
                    // one set bit below bit 7, so Even parity keeps bit 7 and sends 0x81.
                    for (int j = 0; j < 7; j++)
                    {
                        if ((buffer[i] & maskByte) != 0)
                        {
                            bits++;
                        }
                        maskByte <<= 1;
                    }
                    // Example: 0x03 has two set bits, so Odd parity sets bit 7 and sends 0x83.
                    // 0x07 has three, so Even parity sets bit 7 and sends 0x87.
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
            driver.Write(buffer);
            return (buffer.Length);
        }

        /// <summary>
        /// Replaced rather than added to on each SetDataReceivedHandler call.
        /// </summary>
        private event DriverCommInterfaceDataReceivedHandler dataReceivedHandler = null;

        /// <summary>
        /// Clears any earlier handler before adding the new one, and registers driver_DataReceived
        /// with the driver again on every call.
        /// </summary>
        public override void SetDataReceivedHandler(DriverCommInterfaceDataReceivedHandler handler)
        {
            dataReceivedHandler = null;
            dataReceivedHandler += handler;
            driver.InitializeReceiveEventHandler(driver_DataReceived);
        }

        /// <summary>
        /// Copies the event bytes into a new array, so the handler receives its own copy; no soft
        /// parity is applied to this data.
        /// </summary>
        private void driver_DataReceived(object sender, DriverFTD2XXDyn.FTD2XXDataReceivedEvntArgs e)
        {
            DriverCommInterfaceDataReceivedEvntArgs evntArgs = new DriverCommInterfaceDataReceivedEvntArgs();
            evntArgs.ByteData = new byte[e.ByteData.Length];
            Array.Copy(e.ByteData, evntArgs.ByteData, evntArgs.ByteData.Length);
            if (dataReceivedHandler != null)
            {
                dataReceivedHandler(this, evntArgs);
            }
        }        
    }
}
