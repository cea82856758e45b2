/*
 * Keeps the same lazily built, shared cache of name/code pairs as the alternate-extension
 * repository, but drawn from VIF table rows whose TableType is 1. The static field is filled on
 * the first call to GetVIBPrimaryList or the VIBPrimaryList property, and later calls return that
 * same list object.
 */
using System.Collections.Generic;
using static System.Convert;
using System.Data;
using Ralvenor.Drivers.DriverMBus.Models.Telegrams;
using Ralvenor.Library;

namespace MBusTerminal.ModelAccess
{
    public class DataVIBPrimaryRepository
    {
        // members

        private static List<NameCodeItem> vibPrimaryList;

        //constructors

        public DataVIBPrimaryRepository()
        {
        }

        //proterties

        public List<NameCodeItem> VIBPrimaryList
        {
            get { return GetVIBPrimaryList(); }
        }

        //methods

        public static List<NameCodeItem> GetVIBPrimaryList()
        {
            // Null means the list has not been built yet; after the first call the table is never
            // queried again.
            if (vibPrimaryList == null)
            {
                var primaryVifRows = Telegram_VIBTable.GetVifTable().Select("TableType = 1");

                vibPrimaryList = new List<NameCodeItem>();

                foreach (var row in primaryVifRows)
                {
                    var vibPrimary = new NameCodeItem();
                    // Name shows the code as two-digit uppercase hex after a dollar sign, while
                    // Code keeps the decimal string; 255 gives "($FF)" and "255".
                    vibPrimary.Name = $"{row[0]} (${ToInt32(row[2]):X2})";
                    vibPrimary.Code = ToInt32(row[2]).ToString();
                    vibPrimaryList.Add(vibPrimary);
                }
            }

            return vibPrimaryList;
        }
    }
}
