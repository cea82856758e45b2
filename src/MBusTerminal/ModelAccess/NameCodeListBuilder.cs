using System;
using System.Collections.Generic;
using static System.Convert;
using Ralvenor.Drivers.DriverMBus.Models.Telegrams;
using Ralvenor.Library;

namespace MBusTerminal.ModelAccess
{
    /// <summary>
    /// Builds the pick lists of the lookup repositories: VIF table rows named as
    /// DataVIBPrimaryRepository names them ("name ($XX)", code in decimal), and enum members named
    /// as the data files store them (the member name, code in decimal).
    /// </summary>
    internal static class NameCodeListBuilder
    {
        public static List<NameCodeItem> GetVIBList(string tableTypeFilter)
        {
            var list = new List<NameCodeItem>();

            foreach (var row in Telegram_VIBTable.GetVifTable().Select(tableTypeFilter))
            {
                list.Add(new NameCodeItem { Name = $"{row[0]} (${ToInt32(row[2]):X2})", Code = ToInt32(row[2]).ToString() });
            }

            return list;
        }

        public static List<NameCodeItem> GetEnumList(Type enumType)
        {
            var list = new List<NameCodeItem>();

            foreach (var value in Enum.GetValues(enumType))
            {
                list.Add(new NameCodeItem { Name = value.ToString(), Code = ToInt32(value).ToString() });
            }

            return list;
        }
    }
}
