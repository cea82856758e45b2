/*
 * Builds and caches a list of name/code pairs from the VIF table rows whose TableType column is 4,
 * for use as selectable items. The list is built on the first request. After that, the same
 * instance is returned to every caller and every repository object, so a change one caller makes
 * to it is seen by all.
 */
using System.Collections.Generic;
using static System.Convert;
using System.Data;
using Ralvenor.Drivers.DriverMBus.Models.Telegrams;
using Ralvenor.Library;

namespace MBusTerminal.ModelAccess
{
    public class DataVIBAlternateExtRepository
    {
        // members

        private static List<NameCodeItem> vibAlternateExtensionList;

        // constructors

        public DataVIBAlternateExtRepository()
        {
        }

        // proterties

        public List<NameCodeItem> VIBAlternateExtensionList
        {
            get { return GetVIBAlternateExtensionList(); }
        }

        //methods

        public static List<NameCodeItem> GetVIBAlternateExtensionList()
        {
            if (vibAlternateExtensionList == null)
            {
                // DataTable.Select filters the rows with a column expression; row[0] supplies the
                // display text and row[2] the numeric code.
                var alternateExtVifRows = Telegram_VIBTable.GetVifTable().Select("TableType = 4");

                vibAlternateExtensionList = new List<NameCodeItem>();

                foreach (var row in alternateExtVifRows)
                {
                    var vibAlternateExtension = new NameCodeItem();
                    // If row[2] is 10, Name ends in "($0A)" and Code is "10": the hex form is for
                    // display, the decimal string is the stored code.
                    vibAlternateExtension.Name = $"{row[0]} (${ToInt32(row[2]):X2})";
                    vibAlternateExtension.Code = ToInt32(row[2]).ToString();
                    vibAlternateExtensionList.Add(vibAlternateExtension);
                }
            }

            return vibAlternateExtensionList;
        }
    }
}
