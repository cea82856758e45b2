/*
 * Exposes D2XX device functions as static methods over one process-wide library handle.
 * TryLoadLibrary must succeed before any call, because each wrapper looks up its export by name on
 * every call, turns it into a StdCall delegate and hands the returned status to check. Devices are
 * reached through the IntPtr handle from Open or OpenEx, which the caller owns until Close.
 * ReloadDeviceInfoList rebuilds the cached device list and FreeLibrary drops it.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32.SafeHandles;

namespace Ralvenor.Drivers
{
    /// <summary>
    /// Loads the FTDI D2XX library (ftd2xx.dll) at run time and calls its functions by name.
    /// Where the library cannot be loaded, TryLoadLibrary returns false and IsLibraryLoaded stays
    /// false. Every call with a failing FT_STATUS throws an ApplicationException.
    /// </summary>
    public static class DriverFTD2XXDynWrapper
    {
        /// <summary>
        /// An entry of the D2XX device list, with the fields of the driver's own list entry.
        /// </summary>
        public class FTDeviceInfoListItem : DriverFTD2XXDyn.DeviceInfoListItem
        {
        }

        /// <summary>
        /// Loaded by file name only, so the normal DLL search order decides which file is used.
        /// </summary>
        private const string libraryName = "ftd2xx.dll";

        /// <summary>
        /// Zero means not loaded; TryLoadLibrary sets it and FreeLibrary clears it.
        /// </summary>
        private static IntPtr hLibrary = IntPtr.Zero;
        /// <summary>
        /// Never null: it is empty until ReloadDeviceInfoList succeeds and again after FreeLibrary.
        /// </summary>
        private static FTDeviceInfoListItem[] deviceInfoList = new FTDeviceInfoListItem[0];

        #region D2XX function signatures
        /// <summary>
        /// Each delegate matches the parameter layout of one or more exports, with StdCall and a
        /// uint status result; several exports share a layout, e.g. FtHandle serves Close,
        /// ResetDevice and the four modem-line calls.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate uint FtRefUInt(ref uint value);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate uint FtHandle(IntPtr h);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate uint FtHandleUInt(IntPtr h, uint value);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate uint FtHandleByte(IntPtr h, byte value);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate uint FtHandleRefUInt(IntPtr h, ref uint value);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate uint FtHandleUIntUInt(IntPtr h, uint value1, uint value2);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate uint FtDataCharacteristics(IntPtr h, byte bits, byte stop, byte parity);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate uint FtFlowControl(IntPtr h, ushort flow, byte xon, byte xoff);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate uint FtReadWrite(IntPtr h, byte[] buffer, uint count, ref uint done);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate uint FtOpen(int index, ref IntPtr h);
        /// <summary>
        /// The first argument is either a pointer to an ANSI string or a location number passed as
        /// the pointer value itself, as the two OpenEx overloads show.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate uint FtOpenEx(IntPtr arg, uint flags, ref IntPtr h);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate uint FtGetDeviceInfoDetail(uint index, ref uint flags, ref uint type, ref uint id, ref uint locId, byte[] serial, byte[] description, ref IntPtr h);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate uint FtGetDeviceInfo(IntPtr h, ref uint type, ref uint id, byte[] serial, byte[] description, IntPtr dummy);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate uint FtSetEventNotification(IntPtr h, uint mask, SafeWaitHandle ev);
        #endregion

        #region library
        public static bool IsLibraryLoaded
        {
            get { return hLibrary != IntPtr.Zero; }
        }

        /// <summary>
        /// Loads the library at most once; later calls only report the stored state.
        /// </summary>
        public static bool TryLoadLibrary()
        {
            try
            {
                if (hLibrary == IntPtr.Zero)
                    hLibrary = DriverFTD2XXDynNativeMethods.LoadLibrary(libraryName);
            }
            catch
            {
                // Without kernel32 (another platform) the library cannot be loaded
                hLibrary = IntPtr.Zero;
            }
            return IsLibraryLoaded;
        }

        /// <summary>
        /// Returns false when nothing was loaded; otherwise it clears the handle and the device
        /// list and returns the native result.
        /// </summary>
        public static bool FreeLibrary()
        {
            if (hLibrary == IntPtr.Zero)
                return false;
            bool freed = DriverFTD2XXDynNativeMethods.FreeLibrary(hLibrary);
            hLibrary = IntPtr.Zero;
            deviceInfoList = new FTDeviceInfoListItem[0];
            return freed;
        }

        public static uint GetLibraryVersion()
        {
            uint version = 0;
            check("FT_GetLibraryVersion", function<FtRefUInt>("FT_GetLibraryVersion")(ref version));
            return version;
        }
        #endregion

        #region device list
        public static FTDeviceInfoListItem[] DeviceInfoList
        {
            get { return deviceInfoList; }
        }

        /// <summary>
        /// Asks the library to build its device list, which reports the count, then reads each
        /// entry by index into fresh buffers.
        /// </summary>
        public static void ReloadDeviceInfoList()
        {
            uint count = 0;
            check("FT_CreateDeviceInfoList", function<FtRefUInt>("FT_CreateDeviceInfoList")(ref count));
            FtGetDeviceInfoDetail getDetail = function<FtGetDeviceInfoDetail>("FT_GetDeviceInfoDetail");
            // The new array replaces the cache only after every entry was read, so if a call
            // throws, the previous list stays.
            FTDeviceInfoListItem[] list = new FTDeviceInfoListItem[count];
            for (uint i = 0; i < count; i++)
            {
                uint flags = 0, type = 0, id = 0, locId = 0;
                // Fixed sizes: 16 bytes for the serial number and 64 for the description, read up
                // to their first zero byte by toText.
                byte[] serial = new byte[16];
                byte[] description = new byte[64];
                IntPtr h = IntPtr.Zero;
                check("FT_GetDeviceInfoDetail", getDetail(i, ref flags, ref type, ref id, ref locId, serial, description, ref h));
                list[i] = new FTDeviceInfoListItem
                {
                    Flags = (DriverFTD2XXDyn.DeviceInofListItemFlags)flags,
                    DeviceType = type,
                    ID = id,
                    LocId = locId,
                    SerialNumber = toText(serial),
                    Description = toText(description),
                    Handle = h
                };
            }
            deviceInfoList = list;
        }

        /// <summary>
        /// Reads type, ID, serial number and description of an already open device; Flags and LocId
        /// stay at their defaults.
        /// </summary>
        public static FTDeviceInfoListItem GetDeviceInfo(IntPtr h)
        {
            uint type = 0, id = 0;
            byte[] serial = new byte[16];
            byte[] description = new byte[64];
            check("FT_GetDeviceInfo", function<FtGetDeviceInfo>("FT_GetDeviceInfo")(h, ref type, ref id, serial, description, IntPtr.Zero));
            return new FTDeviceInfoListItem { DeviceType = type, ID = id, SerialNumber = toText(serial), Description = toText(description), Handle = h };
        }
        #endregion

        #region open & close
        /// <summary>
        /// Returns the device handle; the caller passes it to every later call and finally to
        /// Close.
        /// </summary>
        public static IntPtr Open(int index)
        {
            IntPtr h = IntPtr.Zero;
            check("FT_Open", function<FtOpen>("FT_Open")(index, ref h));
            return h;
        }

        public static IntPtr OpenEx(uint flags, int location)
        {
            IntPtr h = IntPtr.Zero;
            // The location is sent as the pointer value itself, not as the address of a number;
            // e.g. location 0x21 becomes IntPtr 0x21.
            check("FT_OpenEx", function<FtOpenEx>("FT_OpenEx")(new IntPtr(location), flags, ref h));
            return h;
        }

        public static IntPtr OpenEx(uint flags, string serialOrDescription)
        {
            IntPtr h = IntPtr.Zero;
            // Copies the string to unmanaged memory as ANSI; the finally block frees it even when
            // check throws.
            IntPtr arg = Marshal.StringToHGlobalAnsi(serialOrDescription);
            try
            {
                check("FT_OpenEx", function<FtOpenEx>("FT_OpenEx")(arg, flags, ref h));
            }
            finally
            {
                Marshal.FreeHGlobal(arg);
            }
            return h;
        }

        public static void Close(IntPtr h)
        {
            callHandle("FT_Close", h);
        }

        public static void ResetDevice(IntPtr h)
        {
            callHandle("FT_ResetDevice", h);
        }
        #endregion

        #region settings
        /// <summary>
        /// Each setting call passes its values unchanged to the export of the same name and throws
        /// on a non-zero status.
        /// </summary>
        public static void SetLatencyTimer(IntPtr h, byte timerValue)
        {
            check("FT_SetLatencyTimer", function<FtHandleByte>("FT_SetLatencyTimer")(h, timerValue));
        }

        public static void SetDataCharacteristics(IntPtr h, byte dataBits, byte stopBits, byte parity)
        {
            check("FT_SetDataCharacteristics", function<FtDataCharacteristics>("FT_SetDataCharacteristics")(h, dataBits, stopBits, parity));
        }

        public static void SetTimeouts(IntPtr h, uint readTimeout, uint writeTimeout)
        {
            check("FT_SetTimeouts", function<FtHandleUIntUInt>("FT_SetTimeouts")(h, readTimeout, writeTimeout));
        }

        public static void SetBaudRate(IntPtr h, uint baudRate)
        {
            check("FT_SetBaudRate", function<FtHandleUInt>("FT_SetBaudRate")(h, baudRate));
        }

        public static void SetFlowControl(IntPtr h, ushort flowControl, byte xOn, byte xOff)
        {
            check("FT_SetFlowControl", function<FtFlowControl>("FT_SetFlowControl")(h, flowControl, xOn, xOff));
        }

        public static void SetEventNotification(IntPtr h, uint mask, SafeWaitHandle ev)
        {
            check("FT_SetEventNotification", function<FtSetEventNotification>("FT_SetEventNotification")(h, mask, ev));
        }

        public static uint GetModemStatus(IntPtr h)
        {
            uint status = 0;
            check("FT_GetModemStatus", function<FtHandleRefUInt>("FT_GetModemStatus")(h, ref status));
            return status;
        }
        #endregion

        #region read & write
        /// <summary>
        /// Reads up to bytesToRead bytes; when fewer arrive, e.g. 3 of 8 before the read timeout,
        /// the array is shortened to 3, so an empty array means nothing arrived.
        /// </summary>
        public static byte[] Read(IntPtr h, uint bytesToRead)
        {
            byte[] buffer = new byte[bytesToRead];
            uint done = 0;
            check("FT_Read", function<FtReadWrite>("FT_Read")(h, buffer, bytesToRead, ref done));
            if (done < bytesToRead)
                Array.Resize(ref buffer, (int)done);
            return buffer;
        }

        /// <summary>
        /// Reads exactly the byte count the receive queue reported; with an empty queue this
        /// returns an empty array.
        /// </summary>
        public static byte[] ReadExisting(IntPtr h)
        {
            uint available = 0;
            check("FT_GetQueueStatus", function<FtHandleRefUInt>("FT_GetQueueStatus")(h, ref available));
            return Read(h, available);
        }

        /// <summary>
        /// Turns an empty read into a TimeoutException, so the caller gets either a byte or an
        /// exception.
        /// </summary>
        public static byte ReadByte(IntPtr h)
        {
            byte[] data = Read(h, 1);
            if (data.Length == 0)
                throw new TimeoutException("Error in DriverFTD2XXDynWrapper: no byte received");
            return data[0];
        }

        public static void Write(IntPtr h, byte[] data)
        {
            uint done = 0;
            check("FT_Write", function<FtReadWrite>("FT_Write")(h, data, (uint)data.Length, ref done));
        }

        public static void Purge(IntPtr h, uint mask)
        {
            check("FT_Purge", function<FtHandleUInt>("FT_Purge")(h, mask));
        }
        #endregion

        #region modem lines
        /// <summary>
        /// These raise or clear DTR and RTS through the shared single-handle call.
        /// </summary>
        public static void SetDtr(IntPtr h) { callHandle("FT_SetDtr", h); }
        public static void ClrDtr(IntPtr h) { callHandle("FT_ClrDtr", h); }
        public static void SetRts(IntPtr h) { callHandle("FT_SetRts", h); }
        public static void ClrRts(IntPtr h) { callHandle("FT_ClrRts", h); }
        #endregion

        #region private helpers
        /// <summary>
        /// Resolves the export on every call without caching, and throws when the library is not
        /// loaded or the name is missing, so every wrapper fails the same way before touching the
        /// device.
        /// </summary>
        private static T function<T>(string name) where T : class
        {
            if (hLibrary == IntPtr.Zero)
                throw new ApplicationException("Error in DriverFTD2XXDynWrapper: Data link library '" + libraryName + "' not loaded");
            IntPtr address = DriverFTD2XXDynNativeMethods.GetProcAddress(hLibrary, name);
            if (address == IntPtr.Zero)
                throw new ApplicationException("Error in DriverFTD2XXDynWrapper: Function '" + name + "' not found");
            // The pointer becomes a delegate of type T, whose calling convention and parameters
            // must match the export.
            return Marshal.GetDelegateForFunctionPointer(address, typeof(T)) as T;
        }

        private static void callHandle(string name, IntPtr h)
        {
            check(name, function<FtHandle>(name)(h));
        }

        /// <summary>
        /// Zero is the only success value; any other status is reported by number with the function
        /// name.
        /// </summary>
        private static void check(string name, uint status)
        {
            if (status != 0)
                throw new ApplicationException(string.Format("Error in DriverFTD2XXDynWrapper: {0} returned status {1}", name, status));
        }

        /// <summary>
        /// Decodes a fixed buffer as ASCII up to the first zero byte, e.g. bytes 41 42 00 give
        /// "AB"; with no zero byte the whole buffer is used.
        /// </summary>
        private static string toText(byte[] data)
        {
            int length = Array.IndexOf(data, (byte)0);
            return Encoding.ASCII.GetString(data, 0, length < 0 ? data.Length : length);
        }
        #endregion
    }
}
