/*
 * Declares kernel32 entry points for loading a native library at run time, resolving an exported
 * function's address by name, and unloading the library.
 */
using System;
using System.Runtime.InteropServices;

namespace Ralvenor.Drivers
{
	internal static class DriverFTD2XXDynNativeMethods
	{
		[DllImport("kernel32.dll", EntryPoint = "LoadLibrary")]
		internal static extern IntPtr LoadLibrary(string dllname );

		[DllImport("kernel32.dll", EntryPoint = "GetProcAddress")]
		internal static extern IntPtr GetProcAddress(IntPtr hModule, String procname );

		[DllImport("kernel32.dll", EntryPoint = "FreeLibrary")]
		public static extern bool FreeLibrary(IntPtr hModule);
	}
}
