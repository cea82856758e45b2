/*
 * Lists the names of the device-header signature enum and converts a name back to its integer
 * value, using one list that all instances share.
 */
using System;
using System.Collections.Generic;
using static System.Convert;
using Ralvenor.Drivers.DriverMBus.Models.Telegrams;

namespace MBusTerminal.ModelAccess
{
    public class DeviceSignatureRepository
    {
        // members

        private static List<string> deviceHDSignature;

        //constructors

        public DeviceSignatureRepository()
        {
            // The list is filled once; the getter returns this shared instance, not a copy.
            if (deviceHDSignature == null)
            {
                deviceHDSignature = new List<string>();
                deviceHDSignature.AddRange(Enum.GetNames(typeof(Telegram_DH.Signatures)));
            }
        }

        //methods

        public List<string> GetDeviceHDSignatureList()
        {
            return deviceHDSignature;
        }

        public int GetDeviceSignatureValue(string hdSignature)
        {
            Telegram_DH.Signatures dHSignature;
            // Parsing ignores case and also accepts numeric strings; on failure the method returns
            // -1 rather than throwing.
            if (Enum.TryParse(hdSignature, true, out dHSignature))
            {
                return ToInt32(dHSignature);
            }

            return -1;
        }
    }
}
