/*
 * Returns the VIB table entries matching either of two table types, built on the first call and
 * shared afterwards.
 */
using System.Collections.Generic;
using Ralvenor.Library;

namespace MBusTerminal.ModelAccess
{
    public class DataVIBCombinableErrorRepository
    {
        private static List<NameCodeItem> vibCombinableList;

        public static List<NameCodeItem> GetVIBCombinableList()
        {
            return vibCombinableList ?? (vibCombinableList = NameCodeListBuilder.GetVIBList("TableType = 7 OR TableType = 9"));
        }
    }
}
