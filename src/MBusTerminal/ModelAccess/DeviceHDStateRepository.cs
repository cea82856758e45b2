/*
 * Applies the same pattern to the device-header state enum: a shared name list filled by the first
 * constructor call, plus a lookup from name to value.
 */
using System;
using System.Collections.Generic;
using static System.Convert;
using Ralvenor.Drivers.DriverMBus.Models.Telegrams;

namespace MBusTerminal.ModelAccess
{
    public class DeviceHDStateRepository
    {
        // members

        private static List<string> deviceHDStateList;

        //constructors

        public DeviceHDStateRepository()
        {
            // Later constructors find the list already set and leave it unchanged.
            if (deviceHDStateList == null)
            {
                deviceHDStateList = new List<string>();
                deviceHDStateList.AddRange(Enum.GetNames(typeof(Telegram_DH.DHStates)));
            }
        }

        //methods

        public List<string> GetDeviceHDStateList()
        {
            return deviceHDStateList;
        }

        public int GetDeviceHDStateValue(string hdState)
        {
            Telegram_DH.DHStates dHStates;
            // Matching is case-insensitive and numeric strings also parse and come back as given.
            // Anything else returns -1, which callers must treat as no match.
            if (Enum.TryParse(hdState, true, out dHStates))
            {
                return ToInt32(dHStates);
            }

            return -1;
        }
    }
}
