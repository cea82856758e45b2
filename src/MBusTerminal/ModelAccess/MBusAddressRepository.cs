/*
 * Builds a table of all 256 one-byte M-Bus primary addresses, each paired with a label for its
 * role, and caches it in a static list that every instance shares. The list index equals the
 * address, so addressList[i] describes address i. The label comes from a fixed chain of range
 * checks, partly against driver constants.
 */
using System;
using System.Collections.Generic;
using static System.Convert;
using MBusTerminal.Models;
using Ralvenor.Drivers.DriverMBus;
using Ralvenor.Drivers.DriverMBus.Models;
using Ralvenor.Library;

namespace MBusTerminal.ModelAccess
{
    public class MBusAddressRepository
    {
        // members

        private static List<MBusAddress> addressList;

        //constructors

        public MBusAddressRepository()
        { }

        //proterties

        public List<MBusAddress> AddressList
        {
            get { return GetAddressList(); }
        }

        //methods

        public static List<MBusAddress> GetAddressList()
        {
            if (addressList == null)
            {
                addressList = new List<MBusAddress>();
                // The loop covers 0 through 255 inclusive.
                for (var i = 0; i < 256; i++)
                    addressList.Add(MBusAddress.CreateMBusAddress(getAddressName(i), i));
            }

            return addressList;
        }

        //private static methodes

        private static string getAddressName(int a)
        {
            // The checks run in order: 0 is "Unconfigured", 1 to 250 "Device", 251 and 252
            // "Reserved", then the driver's secondary and broadcast constants. Any value that
            // matches none of these gets an empty name.
            if (a == 0x00)
                return "Unconfigured";
            if (a > 0x00 && a < 0xFB)
                return "Device";
            if (a == 0xFB || a == 0xFC)
                return "Reserved";
            if (a == DriverMBus.ADDR_SECONDARY)
                return "Secondary";
            if (a == DriverMBus.ADDR_BROADCAST_TEST || a == DriverMBus.ADDR_BROADCAST)
                return "Broadcast";

            return "";
        }
    }
}
