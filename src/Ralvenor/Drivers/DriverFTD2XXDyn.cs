/*
 * Gives one FTDI device at a time a serial-port-like interface over the dynamically loaded
 * 'ftd2xx.dll', forwarding each operation to the static DriverFTD2XXDynWrapper along with the
 * handle stored by Open. The constructor tries to load the library and copies its available
 * devices into DeviceInfoList. The settings, inquiry, read, write and line-control methods call
 * checkEnvironment before using the handle. Received data can be pushed by
 * InitializeReceiveEventHandler: a background task waits on an event that the driver signals and
 * hands each read to the handler. Close stops that task, which shares receiveTaskRun,
 * receiveDataEvent and receivedHandler with the caller's thread, and then releases the handle.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Ralvenor.Drivers
{
    public class DriverFTD2XXDyn
    {
        /// <summary>
        /// Stays IntPtr.Zero until an Open succeeds; checkDeviceHandle treats zero as "no device".
        /// </summary>
        private IntPtr ptrDeviceHandle = IntPtr.Zero;

        /// <summary>
        /// Set only once, in the constructor; while false, Open and every checked method throw
        /// ApplicationException.
        /// </summary>
        private bool isFTD2XXAvailable;
        /// <summary>
        /// Holds only devices the driver reports as free, with or without high speed; devices
        /// opened by another process are left out.
        /// </summary>
        private List<DeviceInfoListItem> deviceInfoList;
        private bool isDeviceOpen;
        /// <summary>
        /// Only read by checkForAlreadyOpen, which puts its serial number into the error text.
        /// </summary>
        private DriverFTD2XXDynWrapper.FTDeviceInfoListItem currentDeviceInfo = null;

        /// <summary>
        /// Signalled by the driver when characters arrive and by Close to wake the receive task;
        /// being auto-reset, each Set releases one WaitOne.
        /// </summary>
        private AutoResetEvent receiveDataEvent = null;
        private Task receiveTask = null;
        /// <summary>
        /// Loop flag of the receive task; it is written both by that task and by Close on the
        /// caller's thread.
        /// </summary>
        private bool receiveTaskRun = false;

        public DriverFTD2XXDyn()
        {
            deviceInfoList = new List<DeviceInfoListItem>();
            // If loading fails, deviceInfoList stays the empty list created on the line above.
            isFTD2XXAvailable = DriverFTD2XXDynWrapper.TryLoadLibrary();
            if (isFTD2XXAvailable)
                initializeDeviceInfoList();
        }

        public bool IsDriverFTD2XXAvailable { get { return isFTD2XXAvailable; } }

        public List<DeviceInfoListItem> DeviceInfoList { get { return deviceInfoList; } }

        public void ReloadDeviceInfoList()
        {
            // The wrapper's list must be refreshed first, because initializeDeviceInfoList copies
            // from it.
            DriverFTD2XXDynWrapper.ReloadDeviceInfoList();
            this.initializeDeviceInfoList();
        }

        public bool FreeLibrary()
        {
            return DriverFTD2XXDynWrapper.FreeLibrary();
        }

        #region open&close methods
        public void Open(int deviceListIndex)
        {
            checkFTD2XX();
            checkForAlreadyOpen();

            // The handle is stored before anything else because the calls that follow need it.
            this.ptrDeviceHandle = DriverFTD2XXDynWrapper.Open(deviceListIndex);
            this.currentDeviceInfo = DriverFTD2XXDynWrapper.GetDeviceInfo(this.ptrDeviceHandle);
            DriverFTD2XXDynWrapper.SetLatencyTimer(this.ptrDeviceHandle, 0x2);
            // Set last, so an exception from any earlier wrapper call leaves IsOpen false.
            this.isDeviceOpen = true;
        }

        public void Open(FTOpenFlags flag, string deviceToOpen)
        {
            checkFTD2XX();
            checkForAlreadyOpen();

            int locationId = 0;
            // Location IDs are numbers, so only this flag parses the string; "4" becomes 4, and
            // non-numeric text throws FormatException before anything is opened.
            if (flag == FTOpenFlags.FT_OPEN_BY_LOCATION)
            {
                locationId = Convert.ToInt32(deviceToOpen);
                this.ptrDeviceHandle = DriverFTD2XXDynWrapper.OpenEx((uint)flag, locationId);
            }
            else
                this.ptrDeviceHandle = DriverFTD2XXDynWrapper.OpenEx((uint)flag, deviceToOpen);

            this.currentDeviceInfo = DriverFTD2XXDynWrapper.GetDeviceInfo(this.ptrDeviceHandle);
            DriverFTD2XXDynWrapper.SetLatencyTimer(this.ptrDeviceHandle, 0x2);
            this.isDeviceOpen = true;
        }

        public bool IsOpen { get { return this.isDeviceOpen; } }

        public void Close()
        {
            // Errors from closing the handle are rethrown.
            this.Close(true);
        }

        public void Close(bool throwException)
        {
            // Clearing the flag and then setting the event lets a waiting receive task wake, see
            // the flag at its check after WaitOne and leave without reading.
            this.receiveTaskRun = false;
            if (this.receiveDataEvent != null)
                this.receiveDataEvent.Set();
            this.currentDeviceInfo = null;
            // Gives the receive task time to exit before its event is closed.
            Thread.Sleep(100);
            if (this.receiveDataEvent != null)
                this.receiveDataEvent.Close();
            // a second Close must not Set the disposed event before the handle is closed
            this.receiveDataEvent = null;
            // Clearing the handler means a task that is still running invokes nothing, because it
            // copies the handler into a local before calling it.
            this.receivedHandler = null;
            this.receiveTask = null;
            try
            {
                // Not guarded by checkEnvironment, so Close can run on an object that was never
                // opened; with throwException false any error from the wrapper is swallowed, and
                // the finally block marks the device closed either way.
                DriverFTD2XXDynWrapper.Close(this.ptrDeviceHandle);
            }
            catch
            {
                if (throwException) throw;
            }
            finally
            {
                this.isDeviceOpen = false;
            }
        }

        #endregion

        #region settings things

        public void ResetDevice()
        {
            this.checkEnvironment();
            DriverFTD2XXDynWrapper.ResetDevice(this.ptrDeviceHandle);
        }

        public void SetDataCharacteristics(FTDataCharacteristicsDataBits dataBits, FTDataCharacteristicsStopBits stopBits, FTDataCharacteristicsParity parity)
        {
            checkEnvironment();
            // Each enum value is narrowed to the byte the wrapper expects, e.g. FT_BITS_8 becomes
            // 8.
            DriverFTD2XXDynWrapper.SetDataCharacteristics(this.ptrDeviceHandle, (byte)dataBits, (byte)stopBits, (byte)parity);
        }

        public void SetTimeouts(int readTimeout, int writeTimeout)
        {
            checkEnvironment();
            uint rTo = 0;
            uint wTo = 0;
            // Zero or negative values become 0, so -5 is sent as 0 and 500 as 500; the cast never
            // sees a negative number.
            if (readTimeout > 0) rTo = (uint)readTimeout;
            if (writeTimeout > 0) wTo = (uint)writeTimeout;
            DriverFTD2XXDynWrapper.SetTimeouts(this.ptrDeviceHandle, rTo, wTo);
        }

        public void SetLatencyTimer(byte timerValue)
        {
            checkEnvironment();
            DriverFTD2XXDynWrapper.SetLatencyTimer(this.ptrDeviceHandle, timerValue);
        }

        public void SetBaudRate(int baudRate)
        {
            checkEnvironment();
            uint br = 0;
            // A zero or negative rate is sent as 0 rather than being cast to a large unsigned
            // value.
            if (baudRate > 0) br = (uint)baudRate;
            DriverFTD2XXDynWrapper.SetBaudRate(this.ptrDeviceHandle, br);
        }

        /// <summary>
        /// Set the flow control
        /// </summary>
        /// <param name="flag">none,RTS,DTR ...</param>
        /// <param name="xOnChar">Only necessary, if FT_FLOW_XON_XOFF is selected. Else setting to 0</param>
        /// <param name="xOffChar">Only necessary, if FT_FLOW_XON_XOFF is selected. Else setting to 0</param>
        public void SetFlowControl(FTFlowControl flag, byte xOnChar, byte xOffChar)
        {
            checkEnvironment();
            // The largest flag, 0x0400, fits easily in the ushort the wrapper takes.
            DriverFTD2XXDynWrapper.SetFlowControl(this.ptrDeviceHandle, (ushort)flag, xOnChar, xOffChar);
        }
        #endregion

        #region inquiries
        public FTModemStatusFlags GetModemStatus()
        {
            checkEnvironment();
            // The driver's raw status word is cast directly; see FTModemStatusFlags for how to
            // read it.
            return (FTModemStatusFlags)DriverFTD2XXDynWrapper.GetModemStatus(this.ptrDeviceHandle);
        }
        
        #endregion

        #region receive&send data

        public byte[] Read(uint bytesToRead)
        {
            checkEnvironment();
            return DriverFTD2XXDynWrapper.Read(this.ptrDeviceHandle, bytesToRead);
        }

        public byte[] Read()
        {
            checkEnvironment();
            // Reads whatever is already buffered; the receive task uses this overload.
            return DriverFTD2XXDynWrapper.ReadExisting(this.ptrDeviceHandle);
        }

        public byte ReadByte()
        {
            checkEnvironment();
            return DriverFTD2XXDynWrapper.ReadByte(this.ptrDeviceHandle);
        }

        public int Write(string data)
        {
            checkEnvironment();
            // ASCII encoding gives one byte per character and replaces non-ASCII characters with
            // '?', so data.Length equals the number of bytes sent; a null string throws here.
            byte[] dataBytes = Encoding.ASCII.GetBytes(data);
            DriverFTD2XXDynWrapper.Write(this.ptrDeviceHandle, dataBytes);
            return data.Length;
        }

        public int Write(byte[] bytes)
        {
            checkEnvironment();
            DriverFTD2XXDynWrapper.Write(this.ptrDeviceHandle, bytes);
            // Returns the length of the given buffer; the wrapper's result is not used.
            return bytes.Length;
        }

        public void Purge(FTPurgeFlags flag)
        {
            checkEnvironment();
            DriverFTD2XXDynWrapper.Purge(this.ptrDeviceHandle, (byte)flag);
        }

        public void Purge()
        {
            checkEnvironment();
            // Purges both buffers with the combined value 3.
            DriverFTD2XXDynWrapper.Purge(this.ptrDeviceHandle, (uint)(FTPurgeFlags.FT_PURGE_RX | FTPurgeFlags.FT_PURGE_TX));
        }
        #endregion

        #region special commands

        public void SetDtr()
        {
            checkEnvironment();
            DriverFTD2XXDynWrapper.SetDtr(this.ptrDeviceHandle);
        }

        public void ClrDtr()
        {
            checkEnvironment();
            DriverFTD2XXDynWrapper.ClrDtr(this.ptrDeviceHandle);
        }

        public void SetRts()
        {
            checkEnvironment();
            DriverFTD2XXDynWrapper.SetRts(this.ptrDeviceHandle);
        }

        public void ClrRts()
        {
            checkEnvironment();
            DriverFTD2XXDynWrapper.ClrRts(this.ptrDeviceHandle);
        }

        #endregion

        #region process receive event
        /// <summary>
        /// Handlers can be added only through InitializeReceiveEventHandler, and Close clears them
        /// all.
        /// </summary>
        private event FTD2XXDataReceiveEventHandler receivedHandler = null;

        /// <summary>
        /// Initializes the Event Handler for the received Data Event
        /// </summary>
        /// <param name="handler"></param>
        public void InitializeReceiveEventHandler(FTD2XXDataReceiveEventHandler handler)
        {
            // Needs an open handle; the driver then signals receiveDataEvent on received
            // characters, and the handler runs on the background task's thread, not the caller's.
            checkEnvironment();
            uint mask = (uint)FTEventNotificationMasks.FT_EVENT_RXCHAR;
            this.receiveDataEvent = new AutoResetEvent(false);
            this.receivedHandler += handler;
            DriverFTD2XXDynWrapper.SetEventNotification(this.ptrDeviceHandle, mask, this.receiveDataEvent.SafeWaitHandle);
            this.receiveTask = Task.Factory.StartNew(() => 
            {
                // The flag is set inside the task, and the loop runs until Close clears it.
                this.receiveTaskRun = true;
                while (this.receiveTaskRun == true)
                {
                    try
                    {
                        this.receiveDataEvent.WaitOne();
                        if (!this.receiveTaskRun) break;
                        FTD2XXDataReceivedEvntArgs eArgs = new FTD2XXDataReceivedEvntArgs();
                        try
                        {
                            // An empty buffer or a read error does not stop the loop; an error
                            // leaves ByteData null and puts the message in ErrorMessage.
                            eArgs.ByteData = Read();
                        }
                        catch (Exception ex)
                        {
                            eArgs.ErrorMessage = ex.Message;
                        }
                        // read once: Close on another thread may clear it between check and call
                        FTD2XXDataReceiveEventHandler receiver = receivedHandler;
                        if (receiver != null)
                            receiver(this, eArgs);
                    }
                    catch (ThreadAbortException)
                    {
                      // Ends the loop when the thread is aborted, instead of letting the exception
                      // escape the task.
                      this.receiveTaskRun = false;                       
                    }
                }
            });
        }

        /// <summary>
        /// ByteData and ErrorMessage are filled from a single read; ErrorMessage keeps its initial
        /// value unless Read threw.
        /// </summary>
        public class FTD2XXDataReceivedEvntArgs : EventArgs
        {
            public byte[] ByteData;
            public string ErrorMessage = "";
        }

        #endregion

        #region private helpers

        private void initializeDeviceInfoList()
        {
            // A new list is built rather than the old one cleared, so a list taken earlier from
            // DeviceInfoList keeps its old entries.
            deviceInfoList = new List<DeviceInfoListItem>();
            for (int i = 0; i < DriverFTD2XXDynWrapper.DeviceInfoList.Length; i++)
            {
                var source = DriverFTD2XXDynWrapper.DeviceInfoList[i];
                // Flags are compared for equality, not as bits, so values 1, 3 and 0xFF are all
                // skipped.
                if (source.Flags == DeviceInofListItemFlags.DeviceAvailable
                    || source.Flags == DeviceInofListItemFlags.DeviceAvailableAndHighSpeed)
                {
                    DeviceInfoListItem item = new DeviceInfoListItem();
                    item.Description = source.Description;
                    item.DeviceType = source.DeviceType;
                    item.Flags = source.Flags;
                    item.ID = source.ID;
                    item.LocId = source.LocId;
                    // Handle is not copied and stays IntPtr.Zero in every copied entry.
                    item.SerialNumber = source.SerialNumber;
                    deviceInfoList.Add(item);
                }
            }
        }

        private void checkEnvironment()
        {
            checkFTD2XX();
            checkDeviceHandle();
        }

        private void checkDeviceHandle()
        {
            if (this.ptrDeviceHandle == IntPtr.Zero)
                throw new ApplicationException("Error in DriverFTD2XXDyn: No device handle");
        }

        private void checkFTD2XX()
        {
            if (!isFTD2XXAvailable)
                throw new ApplicationException("Error in DriverFTD2XXDyn: Data link library 'ftd2xx.dll' not available");
        }

        private void checkForAlreadyOpen()
        {
            if (isDeviceOpen)
                throw new ApplicationException("Error in DriverFTD2XXDyn: Driver already opened by '" + currentDeviceInfo.SerialNumber + "'");
        }

        #endregion

        #region nested classes & enums
        public delegate void FTD2XXDataReceiveEventHandler(object sender, FTD2XXDataReceivedEvntArgs e);

        /// <summary>
        /// With [Flags], 3 is the combination of 1 (open elsewhere) and 2 (high speed).
        /// </summary>
        [Flags()]
        public enum DeviceInofListItemFlags : uint
        {
            DeviceAvailable = 0,
            DeviceOpenByAnotherProcess = 1,
            DeviceAvailableAndHighSpeed = 2,
            DeviceHighSpeedAndOpenByAnotherProcess = 3,
            DeviceCurrent = 0xFF
        }

        public class DeviceInfoListItem
        {
            public DeviceInofListItemFlags Flags;
            public uint DeviceType;
            public uint ID;
            public uint LocId;
            public string SerialNumber;
            public string Description;
            public IntPtr Handle;
        }

        public enum FTOpenFlags : int
        {
            FT_OPEN_BY_LISTINDEX = 0,
            FT_OPEN_BY_SERIAL_NUMBER = 1,
            FT_OPEN_BY_DESCRIPTION = 2,
            FT_OPEN_BY_LOCATION = 4,
        }

        public enum FTListDeviceFlags : uint
        {
            /// <summary>
            /// Return Device Count as a number instead of Infos about devices
            /// </summary>
            FT_LIST_NUMBER_ONLY = 0x80000000,
            /// <summary>
            /// Get the Nr' <index_of_device> from the parameter
            /// </summary>
            FT_LIST_BY_INDEX = 0x40000000,
            /// <summary>
            /// List all attached and connected devices
            /// </summary>
            FT_LIST_ALL = 0x20000000,
            /// <summary>
            /// Only Bits 30 and 31 are used by the device listing function
            /// for control over its behaviour
            /// </summary>
            FT_LIST_MASK = FT_LIST_NUMBER_ONLY | FT_LIST_BY_INDEX
        }

        public enum FTPurgeFlags : int
        {
            FT_PURGE_RX = 1,
            FT_PURGE_TX = 2,
        }

        public enum FTFlowControl : int
        {
            FT_FLOW_NONE = 0x0000,
            FT_FLOW_RTS_CTS = 0x0100,
            FT_FLOW_DTR_DSR = 0x0200,
            FT_FLOW_XON_XOFF = 0x0400
        }

        public enum FTDataCharacteristicsStopBits : int
        {
            FT_STOP_BITS_1 = 0x00,
            FT_STOP_BITS_2 = 0x02
        }

        public enum FTDataCharacteristicsDataBits : int
        {
            FT_BITS_8 = 0x0008,
            FT_BITS_7 = 0x0007
        }

        public enum FTDataCharacteristicsParity : int
        {
            FT_PARITY_NONE = 0x00,
            FT_PARITY_ODD = 0x01,
            FT_PARITY_EVEN = 0x02,
            FT_PARITY_MARK = 0x03,
            FT_PARITY_SPACE = 0x04
        }

        public enum FTEventNotificationMasks : int
        {
            FT_EVENT_RXCHAR = 0x0001, 	// A new character was received on the selected port
            FT_EVENT_MODEM_STATUS = 0x0002,	// A change in modem status
            /// <summary>
            /// The value 3 is FT_EVENT_RXCHAR and FT_EVENT_MODEM_STATUS combined.
            /// </summary>
            FT_EVENT_ALL = 0x0003
        }

        /// <summary>
        /// This enum has no [Flags], yet a status value can hold several bits at once, e.g. 0x30
        /// for CTS and DSR, so test each line with a bitwise AND.
        /// </summary>
        public enum FTModemStatusFlags : int
        {
            UNKNOWN = 0x0000,
            CTS = 0x0010, // Clear to Send
            DSR = 0x0020, // Data Set Ready
            RI = 0x0040, // Ring Indicator
            DCD = 0x0080, // Data Carrier Detect
        }
        #endregion
    }
}
