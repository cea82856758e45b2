/*
 * Returns the VIB table entries matching TableType = 2, built on the first call and shared
 * afterwards.
 */
using System.Collections.Generic;
using Ralvenor.Library;

namespace MBusTerminal.ModelAccess
{
    public class DataVIBPrimaryNonMetricRepository
    {
        private static List<NameCodeItem> vibPrimaryNonMetricList;

        public static List<NameCodeItem> GetVIBPrimaryNonMetricList()
        {
            return vibPrimaryNonMetricList ?? (vibPrimaryNonMetricList = NameCodeListBuilder.GetVIBList("TableType = 2"));
        }
    }
}
