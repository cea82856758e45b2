/*
 * Gives access to the device-type table supplied by the device-header table helper.
 */
using System.Data;
using Ralvenor.Drivers.DriverMBus.Models.Telegrams;

namespace MBusTerminal.ModelAccess
{
    public class DeviceTypeRepository
    {
        // members

        private readonly DataTable deviceTypeTable;

        //constructors

        public DeviceTypeRepository()
        {
            deviceTypeTable = Telegram_DHTable.GetDeviceTypeTable();
        }

        // methods

        public DataTable GetDeviceTypeTable()
        {
            // Returns the table stored at construction, unlike the static DeviceTypeTable
            // property, which calls the helper again on every access.
            return deviceTypeTable;
        }

        // properties

        public static DataTable DeviceTypeTable => Telegram_DHTable.GetDeviceTypeTable();
    }
}
