/*
 * Exposes the names of the VIB table-type enum as a string list and maps a name back to its
 * integer value.
 */
using System;
using System.Collections.Generic;
using static System.Convert;
using Ralvenor.Drivers.DriverMBus.Models.Telegrams;

namespace MBusTerminal.ModelAccess
{
    public class DataVIBTableTypeRepository
    {
        // members

        private static List<string> dataVIBTableTypeList;

        //constructors

        public DataVIBTableTypeRepository()
        {
            // The first instance constructed fills the static list, and every later instance
            // shares it.
            if (dataVIBTableTypeList == null)
            {
                dataVIBTableTypeList = new List<string>();
                dataVIBTableTypeList.AddRange(Enum.GetNames(typeof(Telegram_VIBTable.TableTypes)));
            }
        }

        //methods

        public List<string> GetDataVIBTableTypeList()
        {
            return dataVIBTableTypeList;
        }

        public int GetDataVIBTableTypeValue(string tableType)
        {
            Telegram_VIBTable.TableTypes eTableTypes;
            // Matching ignores case. A numeric string such as "3" also parses, even if no member
            // has that value. Unmatched input yields -1.
            if (Enum.TryParse(tableType, true, out eTableTypes))
            {
                return ToInt32(eTableTypes);
            }

            return -1;
        }
    }
}
