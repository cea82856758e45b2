/*
 * Returns the VIB table entries matching the filter TableType = 5, built on the first call and
 * shared from the static cache afterwards.
 */
using System.Collections.Generic;
using Ralvenor.Library;

namespace MBusTerminal.ModelAccess
{
    public class DataVIBAlternateNonMetricRepository
    {
        private static List<NameCodeItem> vibAlternateExtensionNonMetricList;

        public static List<NameCodeItem> GetVIBAlternateExtensionNonMetricList()
        {
            return vibAlternateExtensionNonMetricList ?? (vibAlternateExtensionNonMetricList = NameCodeListBuilder.GetVIBList("TableType = 5"));
        }
    }
}
