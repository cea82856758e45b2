/*
 * Returns the VIB table entries matching TableType = 3, built on the first call and shared
 * afterwards.
 */
using System.Collections.Generic;
using Ralvenor.Library;

namespace MBusTerminal.ModelAccess
{
    public class DataVIBMainExtRepository
    {
        private static List<NameCodeItem> vibMainExtensionList;

        public static List<NameCodeItem> GetVIBMainExtensionList()
        {
            return vibMainExtensionList ?? (vibMainExtensionList = NameCodeListBuilder.GetVIBList("TableType = 3"));
        }
    }
}
