/*
 * Maps M-Bus device type names to one-byte codes and back through an in-memory DataTable that is
 * built on first use and kept in a static field. Each lookup first calls GetDeviceTypeTable so the
 * table exists, then runs a DataTable.Select filter, and GetCode and GetName read columns of the
 * returned row. The name lookup throws when nothing matches, while the code lookup falls back to
 * the row with code 255. Telegram_DH uses names when encoding and codes when decoding.
 */
using System;
using System.Data;

namespace Ralvenor.Drivers.DriverMBus.Models.Telegrams
{
    /// <summary>
    /// A lazily built, static lookup between device type names and codes.
    /// </summary>
    public class Telegram_DHTable
    {
        #region Constructors and destructors
        /// <summary>
        /// Has no body; every member is static, so an instance is never needed for a lookup.
        /// </summary>
        public Telegram_DHTable()
        {
        }
        #endregion

        #region Public methodes
        /// <summary>
        /// Select compares strings without regard to case by default, so "heat" finds Heat. A null
        /// name becomes empty, matches no row and throws.
        /// </summary>
        public static DataRow FindRecord(string name)
        {
            // Get data table
            GetDeviceTypeTable();

            // Locate record
            string filter = string.Format("Name='{0}'", (name ?? string.Empty).Replace("'", "''"));
            // A quote in the name is doubled above so it stays inside the filter's string literal.
            DataRow[] rows = deviceTypeTable.Select(filter);
            if (rows.Length == 0)
            {
                // Encoding needs a known name, so an unknown name throws instead of falling back.
                throw new ApplicationException(String.Format("Error DH name '{0}' not found in internal VIFTable", name));
            }
            // Because Name is unique, rows holds at most one entry here.
            return rows[0];
        }

        /// <summary>
        /// Telegram_DH passes the result of ReadByte, so -1 at the end of a stream matches no row
        /// and falls back to Reserved255.
        /// </summary>
        public static DataRow FindRecord(int code)
        {
            // Get data table
            GetDeviceTypeTable();

            // Locate record
            string filter = String.Format("Code={0}", code);
            DataRow[] rows = deviceTypeTable.Select(filter);
            if (rows.Length == 0)
            {
                // Device type not found, set to reserved
                rows = deviceTypeTable.Select("Code=255");
            }
            // Depends on the Reserved255 row. Without it the fallback array is empty and this
            // index throws IndexOutOfRangeException.
            return rows[0];
        }

        public static int GetCode(DataRow row)
        {
            // Telegram_DH casts this to a byte, which holds for every code in the table, 0x00 to
            // 0xFF.
            return Convert.ToInt32(row["Code"]);
        }

        public static string GetName(DataRow row)
        {
            // AllowDBNull is false on Name, so a value is always present here.
            return row["Name"].ToString();
        }

        /// <summary>
        /// Lazy creation with no lock, so two threads can each build a table the first time.
        /// </summary>
        public static DataTable GetDeviceTypeTable()
        {
            if (deviceTypeTable == null)
            {
                deviceTypeTable = createDeviceTypeTable();
            }

            return deviceTypeTable;
        }
        #endregion
        #region Private methodes
        private static DataTable createDeviceTypeTable()
        {
            // Name is unique and required, Code has no constraint, and Desc is only text that the
            // shown lookups never read.
            DataTable table = new DataTable("DeviceTable");

            // Setup columns
            DataColumn nameColumn = new DataColumn("Name", typeof(System.String));
            // Name is unique so that a name lookup finds at most one row.
            nameColumn.Unique = true;
            nameColumn.AllowDBNull = false;
            table.Columns.Add(nameColumn);
            // Code is not declared unique, so if two rows shared a code, FindRecord(int) would
            // return the one added first.
            table.Columns.Add("Code", typeof(System.Int32));
            table.Columns.Add("Desc", typeof(System.String));

            // Fill the table with records
            table.Rows.Add(new object[] { "Other", 0x00, "Other device" });
            table.Rows.Add(new object[] { "Oil", 0x01, "Oil device" });
            table.Rows.Add(new object[] { "Electricity", 0x02, "Electricity device" });
            table.Rows.Add(new object[] { "Gas", 0x03, "Gas device" });
            table.Rows.Add(new object[] { "Heat", 0x04, "Heat device" });
            table.Rows.Add(new object[] { "Steam", 0x05, "Steam device" });
            table.Rows.Add(new object[] { "WaterWarm", 0x06, "Warm water device" });
            table.Rows.Add(new object[] { "Water", 0x07, "Water device" });
            table.Rows.Add(new object[] { "HeatCostAllocator", 0x08, "Heat cost allocator device" });
            table.Rows.Add(new object[] { "CompressedAir", 0x09, "Compressed air device" });
            table.Rows.Add(new object[] { "CoolingLoadMeterOutlet", 0x0A, "Cooling load meter (Volume measured at return temperature: outlet)" });
            table.Rows.Add(new object[] { "CoolingLoadMeterInlet", 0x0B, "Cooling load meter (Volume measured at flow temperature: inlet)" });
            table.Rows.Add(new object[] { "HetaInlet", 0x0C, "Heat (Volume measured at flow temperature: inlet)" });
            table.Rows.Add(new object[] { "HeatCoolingLoadMeter", 0x0D, "Heta/Cooling load meter" });
            table.Rows.Add(new object[] { "BusSystem", 0x0E, "Bus/System component" });
            table.Rows.Add(new object[] { "UnknownMedium", 0x0F, "Unknown media" });
            table.Rows.Add(new object[] { "Reserved16", 0x10, "Reserverd 16" });
            table.Rows.Add(new object[] { "Reserved17", 0x11, "Reserverd 17" });
            table.Rows.Add(new object[] { "Reserved18", 0x12, "Reserverd 18" });
            table.Rows.Add(new object[] { "Reserved19", 0x13, "Reserverd 19" });
            table.Rows.Add(new object[] { "Reserved20", 0x14, "Reserverd 20" });
            table.Rows.Add(new object[] { "WaterHot", 0x15, "Hot Water device ( >=90°C)" });
            table.Rows.Add(new object[] { "WaterCold", 0x16, "Cold water device" });
            table.Rows.Add(new object[] { "WaterHotCold", 0x17, "Dual register (hot/cold) water device" });
            table.Rows.Add(new object[] { "Pressure", 0x18, "Pressure device" });
            table.Rows.Add(new object[] { "ConverterAD", 0x19, "A/D converter" });
            table.Rows.Add(new object[] { "Reserved26", 0x1A, "Reserverd 26" });
            table.Rows.Add(new object[] { "Reserved27", 0x1B, "Reserverd 27" });
            table.Rows.Add(new object[] { "Reserved28", 0x1C, "Reserverd 28" });
            table.Rows.Add(new object[] { "Reserved29", 0x1D, "Reserverd 29" });
            table.Rows.Add(new object[] { "Reserved30", 0x1E, "Reserverd 30" });
            table.Rows.Add(new object[] { "Reserved31", 0x1F, "Reserverd 31" });
            table.Rows.Add(new object[] { "Reserved32", 0x20, "Reserverd 32" });
            table.Rows.Add(new object[] { "ValveReserved", 0x21, "Reserved for valve" });
            // FindRecord(int) falls back to this row and needs it present.
            table.Rows.Add(new object[] { "Reserved255", 0xFF, "device not known ($FF)" });

            return table;
        }
        #endregion

        #region Member variables
        /// <summary>
        /// Shared by all callers and stays null until the first lookup.
        /// </summary>
        private static DataTable deviceTypeTable;
        #endregion
    }
}
