/*
 * Builds the name/code list of the DIB data type enum on the first call, caches it in a static
 * field and returns that same list to every later caller.
 */
using System.Collections.Generic;
using Ralvenor.Drivers.DriverMBus.Models.Telegrams;
using Ralvenor.Library;

namespace MBusTerminal.ModelAccess
{
    public class DataDIBDataTypeRepository
    {
        private static List<NameCodeItem> dataDIBDataTypeList;

        public static List<NameCodeItem> GetDataDIBDataTypeList()
        {
            return dataDIBDataTypeList ?? (dataDIBDataTypeList = NameCodeListBuilder.GetEnumList(typeof(Telegram_DIB.DataTypes)));
        }
    }
}
