/*
 * Builds the name/code list of the DIB function field enum on the first call, caches it in a
 * static field and returns that same list to every later caller.
 */
using System.Collections.Generic;
using Ralvenor.Drivers.DriverMBus.Models.Telegrams;
using Ralvenor.Library;

namespace MBusTerminal.ModelAccess
{
    public class DataDIBFunctionFieldRepository
    {
        private static List<NameCodeItem> dataDIBFunctionFieldList;

        public static List<NameCodeItem> GetDataDIBFunctionFieldList()
        {
            return dataDIBFunctionFieldList ?? (dataDIBFunctionFieldList = NameCodeListBuilder.GetEnumList(typeof(Telegram_DIB.FunctionFieldTypes)));
        }
    }
}
