/*
 * Builds the name/code list of the DIB variable-length type enum on the first call, caches it in a
 * static field and returns that same list to every later caller.
 */
using System.Collections.Generic;
using Ralvenor.Drivers.DriverMBus.Models.Telegrams;
using Ralvenor.Library;

namespace MBusTerminal.ModelAccess
{
    public class DataDIBVarLengthTypeRepository
    {
        private static List<NameCodeItem> dataDIBVarLengthTypeList;

        public static List<NameCodeItem> GetDataDIBVarLengthTypeList()
        {
            return dataDIBVarLengthTypeList ?? (dataDIBVarLengthTypeList = NameCodeListBuilder.GetEnumList(typeof(Telegram_DIB.VarLengthTypes)));
        }
    }
}
