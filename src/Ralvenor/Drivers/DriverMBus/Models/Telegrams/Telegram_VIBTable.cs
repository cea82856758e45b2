/*
 * Builds an in-memory table of value-information codes once, then answers lookups on it by name or
 * by code plus table type. GetVifTable fills the table on first use through createVIFTable, which
 * takes its column layout from CreateNewVIFTable. It keeps the table in a static field that every
 * later lookup shares. Both FindRecord overloads run a DataTable.Select filter over that shared
 * table, return one matching row, and throw ApplicationException when none match. GetTableType,
 * GetCode and GetName read single cells of a row, such as one a lookup returned.
 */
using System;
using System.Data;

namespace Ralvenor.Drivers.DriverMBus.Models.Telegrams
{
    /// <summary>
    /// Every method and the field are static. The protected constructor lets only derived types
    /// create instances, so the class is normally used without one.
    /// </summary>
    public class Telegram_VIBTable
    {
        /// <summary>
        /// Each value equals the int stored in the TableType column. Casting a member to int gives
        /// the filter value, and Enum.Parse maps a cell back to a member. The rows built below use
        /// 1 to 5 and 7 to 9. None uses 6, so a code lookup under ThirdExtension finds nothing and
        /// always throws.
        /// </summary>
        public enum TableTypes
        {
            /// <summary>
            /// Primary rows cover codes 0 to 122, 124, 126 and 127, plus the two rows stored at 251
            /// and 253. Codes 123 and 125 have no row of their own under this type.
            /// </summary>
            Primary = 1,
            /// <summary>
            /// Only codes 0..7, 16..23, 40..47, 64..71 and 88..99 have rows under this type. Each
            /// reuses a Primary code, so any other code, such as 8 or 24, throws when looked up
            /// here.
            /// </summary>
            PrimaryNonMetric = 2,
            /// <summary>
            /// Rows of this type restart their codes at 0. They are told apart from Primary rows
            /// with the same code only by this table type.
            /// </summary>
            MainExtension = 3,
            /// <summary>
            /// Rows of this type also restart at 0 and run up to 127, with many gaps between
            /// groups.
            /// </summary>
            AlternateExtension = 4,
            /// <summary>
            /// Only four rows, codes 116 to 119, use this type.
            /// </summary>
            AlternateExtensionNonMetrinc = 5,
            /// <summary>
            /// Used by no row in createVIFTable.
            /// </summary>
            ThirdExtension = 6,
            /// <summary>
            /// Rows of this type begin at code 32, so codes 0 to 31 throw under it.
            /// </summary>
            CombinableExtension = 7,
            /// <summary>
            /// Rows of this type cover codes 0 to 13 with no gaps.
            /// </summary>
            CombinableExtensionAction = 8,
            /// <summary>
            /// Rows of this type cover scattered codes between 0 and 28.
            /// </summary>
            CombinableExtensionError = 9
        }

        /// <summary>
        /// Used as the Name of the combinable row with code 61. A name lookup with this constant
        /// and the row built below share one literal, so they cannot drift apart.
        /// </summary>
        public const string ConstNonMetricUnitSystem = "NonMetricUnitSystem";

        /// <summary>
        /// Null until the first GetVifTable call. Afterwards it holds the one table every lookup
        /// reads. Because the same instance is handed out each time, rows a caller adds to or
        /// changes in the returned table are seen by all later lookups.
        /// </summary>
        private static DataTable vifTable;

        protected Telegram_VIBTable()
        {
        }

        /// <summary>
        /// Looks up a row by its Name. Name is unique, so at most one row matches and the first
        /// element is the only one. Matching follows the table's CaseSensitive setting, which
        /// createVIFTable leaves at its default of false, so energy_wh_e+0 also finds
        /// Energy_Wh_E+0.
        /// </summary>
        public static DataRow FindRecord(string name)
        {
            DataTable vifTable = Telegram_VIBTable.GetVifTable();
            // Single quotes are doubled because the filter wraps the name in quotes. A name such
            // as a'b becomes Name='a''b' instead of ending the literal early. A null name formats
            // to an empty pair of quotes, which no row built below carries, so it reaches the
            // throw.
            string filterExpression = string.Format("Name='{0}'", name == null ? null : name.Replace("'", "''"));
            // Select parses the expression on each call and returns the matching rows as an array.
            // The array is empty, not null, when nothing matches.
            DataRow[] dataRowArray = vifTable.Select(filterExpression);
            // An unknown name is an error rather than a null result, so callers need no null
            // check. The message repeats the raw name as passed, not the escaped one.
            if (dataRowArray.Length == 0)
                throw new ApplicationException(string.Format("Error VIB name '{0}' not found in internal VIFTable", name));
            return dataRowArray[0];
        }

        /// <summary>
        /// Finds a row by code and table type. A code with the top bit set finds the same row as
        /// the code without it. For example, 131 (binary 1000 0011) is looked up as 3, which under
        /// Primary is Energy_Wh_E+0. Rows stored with the top bit (the extension markers 251 and
        /// 253) are found by their whole code. Throws ApplicationException when nothing matches,
        /// and never returns null.
        /// </summary>
        public static DataRow FindRecord(int code, Telegram_VIBTable.TableTypes tableType)
        {
            // Goes through GetVifTable, so a lookup needs no setup call first and builds the table
            // if no lookup has run yet.
            DataTable vifTable = Telegram_VIBTable.GetVifTable();
            // The masked value is in 0..127, whatever the caller passes; the whole code finds the
            // rows stored above 127. The table type is written as its int value because the
            // column holds ints, not enum names.
            string filterExpression = string.Format("(Code={0} or Code={2}) and TableType={1}", code & 127, (int)tableType, code);
            // For example, code 251 under Primary gives (Code=123 or Code=251) and TableType=1. No
            // Primary row has 123, so Use_Alternate_Extension is found. Code 123 gives Code=123
            // twice, matches nothing and throws. Under AlternateExtension, 251 instead matches
            // MaxPowerCumCount_W_E+0, which is stored at 123. Code 147 masks to 19 and finds
            // Volume_l_E+0 under Primary, but Volume_USgal_E+0 under PrimaryNonMetric.
            DataRow[] dataRowArray = vifTable.Select(filterExpression);
            // Codes in the gaps of a table have no row and throw here, for example 25 or 35 under
            // MainExtension and 8 under PrimaryNonMetric.
            if (dataRowArray.Length == 0)
                throw new ApplicationException(string.Format("Error VIB code '{0}' with table type '{1}' not found in internal VIFTable", code, tableType.ToString()));
            // Several rows can share a code and table type, such as the four MainExtension tariff
            // start rows with code 48. Only one of them is returned, so the others can be reached
            // only through the name lookup.
            return dataRowArray[0];
        }

        /// <summary>
        /// Converts the cell to text and parses it, so an int cell of 7 becomes "7" and then
        /// CombinableExtension. Enum.Parse accepts numeric text even for a value the enum does not
        /// define, so a cell holding 10 gives an undefined TableTypes value instead of an
        /// exception. A DBNull cell makes Parse throw.
        /// </summary>
        public static Telegram_VIBTable.TableTypes GetTableType(DataRow row)
        {
            return (Telegram_VIBTable.TableTypes)Enum.Parse(typeof(Telegram_VIBTable.TableTypes), row["TableType"].ToString());
        }

        /// <summary>
        /// Returns the stored code, which is the value seen after masking, not the raw byte from
        /// the readout, except for the rows stored above 127. A null cell makes Convert.ToInt32
        /// throw InvalidCastException.
        /// </summary>
        public static int GetCode(DataRow row)
        {
            return Convert.ToInt32(row["Code"]);
        }

        /// <summary>
        /// Returns the Name cell as text. The column built by CreateNewVIFTable disallows nulls, so
        /// rows of that table always give a name.
        /// </summary>
        public static string GetName(DataRow row)
        {
            return row["Name"].ToString();
        }

        /// <summary>
        /// Builds the table on the first call and returns the stored instance afterwards, so the
        /// rows below are added only once per process.
        /// </summary>
        public static DataTable GetVifTable()
        {
            if (Telegram_VIBTable.vifTable == null)
                vifTable = Telegram_VIBTable.createVIFTable();
            return vifTable;
        }

        /// <summary>
        /// Creates an empty table with the column layout the rows below rely on. The column order
        /// is Name, TableType, Code, Scaler, Unit, Desc. Rows.Add fills columns by position, so
        /// reordering or inserting a column here shifts every value in createVIFTable into the
        /// wrong column.
        /// </summary>
        public static DataTable CreateNewVIFTable(string name)
        {
            DataTable dataTable = new DataTable(name);
            DataColumn nameColumn = new DataColumn("Name", typeof(string));
            // A unique Name makes Rows.Add throw ConstraintException on a duplicate, so every name
            // added in createVIFTable must be new. This is also what lets the name lookup treat
            // its first match as the only one.
            nameColumn.Unique = true;
            // Adding a row whose name is null throws NoNullAllowedException.
            nameColumn.AllowDBNull = false;
            dataTable.Columns.Add(nameColumn);
            // Holds the int value of a TableTypes member, which is what the code filter compares
            // against and what GetTableType parses.
            dataTable.Columns.Add("TableType", typeof(int));
            // Holds 0..127 for all rows except the two Primary rows stored at 251 and 253. This is
            // why the code lookup compares both the masked and the whole value.
            dataTable.Columns.Add("Code", typeof(int));
            // For most measured rows this is a power of ten matching the name's exponent, for
            // example 0.001 for an E-3 row. Ints passed for it, such as 0 or 2, are stored as
            // doubles.
            dataTable.Columns.Add("Scaler", typeof(double));
            // Unit text is empty for identifier, action and error rows. For some date rows it
            // holds a single letter.
            dataTable.Columns.Add("Unit", typeof(string));
            dataTable.Columns.Add("Desc", typeof(string));
            return dataTable;
        }

        /// <summary>
        /// Adds every row in one pass. Each row lists Name, TableType, Code, Scaler, Unit and Desc
        /// by position, with table types as plain ints that match TableTypes. Row order matters
        /// only where two rows share a code and table type, because the code lookup returns just
        /// one of them. Elsewhere rows may appear out of code order without changing any lookup
        /// result.
        /// </summary>
        private static DataTable createVIFTable()
        {
            // The table name plays no part in any lookup shown here.
            DataTable dataTable = Telegram_VIBTable.CreateNewVIFTable("VIFTable");
            // Eight rows per quantity run from E-3 to E+4. The scaler is 10 to the power of (code
            // mod 8) minus 3, so code 0 gives 0.001, code 3 gives 1.0 and code 7 gives 10000.0.
            dataTable.Rows.Add("Energy_Wh_E-3", 1, 0, 0.001, "Wh", "Energy");
            dataTable.Rows.Add("Energy_Wh_E-2", 1, 1, 0.01, "Wh", "Energy");
            dataTable.Rows.Add("Energy_Wh_E-1", 1, 2, 0.1, "Wh", "Energy");
            dataTable.Rows.Add("Energy_Wh_E+0", 1, 3, 1.0, "Wh", "Energy");
            dataTable.Rows.Add("Energy_Wh_E+1", 1, 4, 10.0, "Wh", "Energy");
            dataTable.Rows.Add("Energy_Wh_E+2", 1, 5, 100.0, "Wh", "Energy");
            dataTable.Rows.Add("Energy_Wh_E+3", 1, 6, 1000.0, "Wh", "Energy");
            dataTable.Rows.Add("Energy_Wh_E+4", 1, 7, 10000.0, "Wh", "Energy");
            // These rows reuse Primary codes 0..7 with table type 2. Code 0 therefore finds
            // Energy_Wh_E-3 under Primary and Energy_kBTU_E-3 under PrimaryNonMetric.
            dataTable.Rows.Add("Energy_kBTU_E-3", 2, 0, 0.001, "kBTU", "Energy");
            dataTable.Rows.Add("Energy_kBTU_E-2", 2, 1, 0.01, "kBTU", "Energy");
            dataTable.Rows.Add("Energy_kBTU_E-1", 2, 2, 0.1, "kBTU", "Energy");
            dataTable.Rows.Add("Energy_kBTU_E+0", 2, 3, 1.0, "kBTU", "Energy");
            dataTable.Rows.Add("Energy_kBTU_E+1", 2, 4, 10.0, "kBTU", "Energy");
            dataTable.Rows.Add("Energy_kBTU_E+2", 2, 5, 100.0, "kBTU", "Energy");
            dataTable.Rows.Add("Energy_kBTU_E+3", 2, 6, 1000.0, "kBTU", "Energy");
            dataTable.Rows.Add("Energy_kBTU_E+4", 2, 7, 10000.0, "kBTU", "Energy");
            // Codes 8 to 15 follow the same pattern: 8 mod 8 is 0, giving E-3. No PrimaryNonMetric
            // row exists for these codes.
            dataTable.Rows.Add("Energy_kJ_E-3", 1, 8, 0.001, "kJ", "Energy");
            dataTable.Rows.Add("Energy_kJ_E-2", 1, 9, 0.01, "kJ", "Energy");
            dataTable.Rows.Add("Energy_kJ_E-1", 1, 10, 0.1, "kJ", "Energy");
            dataTable.Rows.Add("Energy_kJ_E+0", 1, 11, 1.0, "kJ", "Energy");
            dataTable.Rows.Add("Energy_kJ_E+1", 1, 12, 10.0, "kJ", "Energy");
            dataTable.Rows.Add("Energy_kJ_E+2", 1, 13, 100.0, "kJ", "Energy");
            dataTable.Rows.Add("Energy_kJ_E+3", 1, 14, 1000.0, "kJ", "Energy");
            dataTable.Rows.Add("Energy_kJ_E+4", 1, 15, 10000.0, "kJ", "Energy");
            // Volume in litres uses codes 16 to 23; 16 mod 8 is 0, giving 0.001.
            dataTable.Rows.Add("Volume_l_E-3", 1, 16, 0.001, "l", "Volume");
            dataTable.Rows.Add("Volume_l_E-2", 1, 17, 0.01, "l", "Volume");
            dataTable.Rows.Add("Volume_l_E-1", 1, 18, 0.1, "l", "Volume");
            dataTable.Rows.Add("Volume_l_E+0", 1, 19, 1.0, "l", "Volume");
            dataTable.Rows.Add("Volume_l_E+1", 1, 20, 10.0, "l", "Volume");
            dataTable.Rows.Add("Volume_l_E+2", 1, 21, 100.0, "l", "Volume");
            dataTable.Rows.Add("Volume_l_E+3", 1, 22, 1000.0, "l", "Volume");
            dataTable.Rows.Add("Volume_l_E+4", 1, 23, 10000.0, "l", "Volume");
            // The US gallon rows pair with the litre rows on codes 16 to 23 under table type 2.
            dataTable.Rows.Add("Volume_USgal_E-3", 2, 16, 0.001, "USgal", "Volume");
            dataTable.Rows.Add("Volume_USgal_E-2", 2, 17, 0.01, "USgal", "Volume");
            dataTable.Rows.Add("Volume_USgal_E-1", 2, 18, 0.1, "USgal", "Volume");
            dataTable.Rows.Add("Volume_USgal_E+0", 2, 19, 1.0, "USgal", "Volume");
            dataTable.Rows.Add("Volume_USgal_E+1", 2, 20, 10.0, "USgal", "Volume");
            dataTable.Rows.Add("Volume_USgal_E+2", 2, 21, 100.0, "USgal", "Volume");
            dataTable.Rows.Add("Volume_USgal_E+3", 2, 22, 1000.0, "USgal", "Volume");
            dataTable.Rows.Add("Volume_USgal_E+4", 2, 23, 10000.0, "USgal", "Volume");
            // Mass has no non-metric counterpart, so codes 24 to 31 throw under PrimaryNonMetric.
            dataTable.Rows.Add("Mass_kg_E-3", 1, 24, 0.001, "kg", "Mass");
            dataTable.Rows.Add("Mass_kg_E-2", 1, 25, 0.01, "kg", "Mass");
            dataTable.Rows.Add("Mass_kg_E-1", 1, 26, 0.1, "kg", "Mass");
            dataTable.Rows.Add("Mass_kg_E+0", 1, 27, 1.0, "kg", "Mass");
            dataTable.Rows.Add("Mass_kg_E+1", 1, 28, 10.0, "kg", "Mass");
            dataTable.Rows.Add("Mass_kg_E+2", 1, 29, 100.0, "kg", "Mass");
            dataTable.Rows.Add("Mass_kg_E+3", 1, 30, 1000.0, "kg", "Mass");
            dataTable.Rows.Add("Mass_kg_E+4", 1, 31, 10000.0, "kg", "Mass");
            // The time rows differ by unit, not by scale. Each has Scaler 1.0, and the unit
            // carries s, min, h or d for codes 32 to 35.
            dataTable.Rows.Add("OnTime_s", 1, 32, 1.0, "s", "On time");
            dataTable.Rows.Add("OnTime_min", 1, 33, 1.0, "min", "On time");
            dataTable.Rows.Add("OnTime_h", 1, 34, 1.0, "h", "On time");
            dataTable.Rows.Add("OnTime_d", 1, 35, 1.0, "d", "On time");
            // Codes 36 to 39 repeat the same s, min, h, d unit order as the on-time rows.
            dataTable.Rows.Add("OperatingTime_s", 1, 36, 1.0, "s", "Operating time");
            dataTable.Rows.Add("OperatingTime_min", 1, 37, 1.0, "min", "Operating time");
            dataTable.Rows.Add("OperatingTime_h", 1, 38, 1.0, "h", "Operating time");
            dataTable.Rows.Add("OperatingTime_d", 1, 39, 1.0, "d", "Operating time");
            // Power in watts uses codes 40 to 47; 43 mod 8 is 3, giving 1.0.
            dataTable.Rows.Add("Power_W_E-3", 1, 40, 0.001, "W", "Power");
            dataTable.Rows.Add("Power_W_E-2", 1, 41, 0.01, "W", "Power");
            dataTable.Rows.Add("Power_W_E-1", 1, 42, 0.1, "W", "Power");
            dataTable.Rows.Add("Power_W_E+0", 1, 43, 1.0, "W", "Power");
            dataTable.Rows.Add("Power_W_E+1", 1, 44, 10.0, "W", "Power");
            dataTable.Rows.Add("Power_W_E+2", 1, 45, 100.0, "W", "Power");
            dataTable.Rows.Add("Power_W_E+3", 1, 46, 1000.0, "W", "Power");
            dataTable.Rows.Add("Power_W_E+4", 1, 47, 10000.0, "W", "Power");
            // These rows pair with codes 40 to 47 under table type 2.
            dataTable.Rows.Add("Power_mBTU/s_E-3", 2, 40, 0.001, "mBTU", "Power");
            dataTable.Rows.Add("Power_mBTU/s_E-2", 2, 41, 0.01, "mBTU", "Power");
            dataTable.Rows.Add("Power_mBTU/s_E-1", 2, 42, 0.1, "mBTU", "Power");
            dataTable.Rows.Add("Power_mBTU/s_E+0", 2, 43, 1.0, "mBTU", "Power");
            dataTable.Rows.Add("Power_mBTU/s_E+1", 2, 44, 10.0, "mBTU", "Power");
            dataTable.Rows.Add("Power_mBTU/s_E+2", 2, 45, 100.0, "mBTU", "Power");
            dataTable.Rows.Add("Power_mBTU/s_E+3", 2, 46, 1000.0, "mBTU", "Power");
            dataTable.Rows.Add("Power_mBTU/s_E+4", 2, 47, 10000.0, "mBTU", "Power");
            // Codes 48 to 55 have no non-metric counterpart.
            dataTable.Rows.Add("Power_kJ/h_E-3", 1, 48, 0.001, "kJ/h", "Power");
            dataTable.Rows.Add("Power_kJ/h_E-2", 1, 49, 0.01, "kJ/h", "Power");
            dataTable.Rows.Add("Power_kJ/h_E-1", 1, 50, 0.1, "kJ/h", "Power");
            dataTable.Rows.Add("Power_kJ/h_E+0", 1, 51, 1.0, "kJ/h", "Power");
            dataTable.Rows.Add("Power_kJ/h_E+1", 1, 52, 10.0, "kJ/h", "Power");
            dataTable.Rows.Add("Power_kJ/h_E+2", 1, 53, 100.0, "kJ/h", "Power");
            dataTable.Rows.Add("Power_kJ/h_E+3", 1, 54, 1000.0, "kJ/h", "Power");
            dataTable.Rows.Add("Power_kJ/h_E+4", 1, 55, 10000.0, "kJ/h", "Power");
            // Codes 56 to 63 follow the same mod 8 minus 3 scale: 63 gives 10000.0.
            dataTable.Rows.Add("VolumeFlow_l/h_E-3", 1, 56, 0.001, "l/h", "Volume flow");
            dataTable.Rows.Add("VolumeFlow_l/h_E-2", 1, 57, 0.01, "l/h", "Volume flow");
            dataTable.Rows.Add("VolumeFlow_l/h_E-1", 1, 58, 0.1, "l/h", "Volume flow");
            dataTable.Rows.Add("VolumeFlow_l/h_E+0", 1, 59, 1.0, "l/h", "Volume flow");
            dataTable.Rows.Add("VolumeFlow_l/h_E+1", 1, 60, 10.0, "l/h", "Volume flow");
            dataTable.Rows.Add("VolumeFlow_l/h_E+2", 1, 61, 100.0, "l/h", "Volume flow");
            dataTable.Rows.Add("VolumeFlow_l/h_E+3", 1, 62, 1000.0, "l/h", "Volume flow");
            dataTable.Rows.Add("VolumeFlow_l/h_E+4", 1, 63, 10000.0, "l/h", "Volume flow");
            // This group starts one power lower. Code 64 gives E-4 and code 71 gives E+3, so the
            // scaler is 10 to the power of (code mod 8) minus 4.
            dataTable.Rows.Add("VolumeFlow_l/min_E-4", 1, 64, 0.0001, "l/min", "Volume flow ext.");
            dataTable.Rows.Add("VolumeFlow_l/min_E-3", 1, 65, 0.001, "l/min", "Volume flow ext.");
            dataTable.Rows.Add("VolumeFlow_l/min_E-2", 1, 66, 0.01, "l/min", "Volume flow ext.");
            dataTable.Rows.Add("VolumeFlow_l/min_E-1", 1, 67, 0.1, "l/min", "Volume flow ext.");
            dataTable.Rows.Add("VolumeFlow_l/min_E+0", 1, 68, 1.0, "l/min", "Volume flow ext.");
            dataTable.Rows.Add("VolumeFlow_l/min_E+1", 1, 69, 10.0, "l/min", "Volume flow ext.");
            dataTable.Rows.Add("VolumeFlow_l/min_E+2", 1, 70, 100.0, "l/min", "Volume flow ext.");
            dataTable.Rows.Add("VolumeFlow_l/min_E+3", 1, 71, 1000.0, "l/min", "Volume flow ext.");
            // The same minus 4 shift applies under table type 2: code 64 gives 0.0001.
            dataTable.Rows.Add("VolumeFlow_USgal/min_E-4", 2, 64, 0.0001, "USgal/min", "Volume flow ext.");
            dataTable.Rows.Add("VolumeFlow_USgal/min_E-3", 2, 65, 0.001, "USgal/min", "Volume flow ext.");
            dataTable.Rows.Add("VolumeFlow_USgal/min_E-2", 2, 66, 0.01, "USgal/min", "Volume flow ext.");
            dataTable.Rows.Add("VolumeFlow_USgal/min_E-1", 2, 67, 0.1, "USgal/min", "Volume flow ext.");
            dataTable.Rows.Add("VolumeFlow_USgal/min_E+0", 2, 68, 1.0, "USgal/min", "Volume flow ext.");
            dataTable.Rows.Add("VolumeFlow_USgal/min_E+1", 2, 69, 10.0, "USgal/min", "Volume flow ext.");
            dataTable.Rows.Add("VolumeFlow_USgal/min_E+2", 2, 70, 100.0, "USgal/min", "Volume flow ext.");
            dataTable.Rows.Add("VolumeFlow_USgal/min_E+3", 2, 71, 1000.0, "USgal/min", "Volume flow ext.");
            // Codes 72 to 79 return to the minus 3 pattern, so 72 gives 0.001 and 79 gives
            // 10000.0.
            dataTable.Rows.Add("VolumeFlow_ml/s_E-3", 1, 72, 0.001, "ml/s", "Volume flow ext.");
            dataTable.Rows.Add("VolumeFlow_ml/s_E-2", 1, 73, 0.01, "ml/s", "Volume flow ext.");
            dataTable.Rows.Add("VolumeFlow_ml/s_E-1", 1, 74, 0.1, "ml/s", "Volume flow ext.");
            dataTable.Rows.Add("VolumeFlow_ml/s_E+0", 1, 75, 1.0, "ml/s", "Volume flow ext.");
            dataTable.Rows.Add("VolumeFlow_ml/s_E+1", 1, 76, 10.0, "ml/s", "Volume flow ext.");
            dataTable.Rows.Add("VolumeFlow_ml/s_E+2", 1, 77, 100.0, "ml/s", "Volume flow ext.");
            dataTable.Rows.Add("VolumeFlow_ml/s_E+3", 1, 78, 1000.0, "ml/s", "Volume flow ext.");
            dataTable.Rows.Add("VolumeFlow_ml/s_E+4", 1, 79, 10000.0, "ml/s", "Volume flow ext.");
            // Codes 80 to 87 follow the minus 3 pattern.
            dataTable.Rows.Add("MassFlow_kg/h_E-3", 1, 80, 0.001, "kg/h", "Mass flow");
            dataTable.Rows.Add("MassFlow_kg/h_E-2", 1, 81, 0.01, "kg/h", "Mass flow");
            dataTable.Rows.Add("MassFlow_kg/h_E-1", 1, 82, 0.1, "kg/h", "Mass flow");
            dataTable.Rows.Add("MassFlow_kg/h_E+0", 1, 83, 1.0, "kg/h", "Mass flow");
            dataTable.Rows.Add("MassFlow_kg/h_E+1", 1, 84, 10.0, "kg/h", "Mass flow");
            dataTable.Rows.Add("MassFlow_kg/h_E+2", 1, 85, 100.0, "kg/h", "Mass flow");
            dataTable.Rows.Add("MassFlow_kg/h_E+3", 1, 86, 1000.0, "kg/h", "Mass flow");
            dataTable.Rows.Add("MassFlow_kg/h_E+4", 1, 87, 10000.0, "kg/h", "Mass flow");
            // Temperature rows come in fours from E-3 to E+0. The scaler is 10 to the power of
            // (code mod 4) minus 3, so 88 gives 0.001 and 91 gives 1.0.
            dataTable.Rows.Add("TemparatureFlow_°C_E-3", 1, 88, 0.001, "°C", "Temperature flow");
            dataTable.Rows.Add("TemparatureFlow_°C_E-2", 1, 89, 0.01, "°C", "Temperature flow");
            dataTable.Rows.Add("TemparatureFlow_°C_E-1", 1, 90, 0.1, "°C", "Temperature flow");
            dataTable.Rows.Add("TemparatureFlow_°C_E+0", 1, 91, 1.0, "°C", "Temperature flow");
            // These °F rows share codes 88 to 91 with the °C rows, and only table type 2 selects
            // them.
            dataTable.Rows.Add("TemparatureFlow_°F_E-3", 2, 88, 0.001, "°F", "Temperature flow");
            dataTable.Rows.Add("TemparatureFlow_°F_E-2", 2, 89, 0.01, "°F", "Temperature flow");
            dataTable.Rows.Add("TemparatureFlow_°F_E-1", 2, 90, 0.1, "°F", "Temperature flow");
            dataTable.Rows.Add("TemparatureFlow_°F_E+0", 2, 91, 1.0, "°F", "Temperature flow");
            // Codes 92 to 95 use the same mod 4 minus 3 scale as the flow rows.
            dataTable.Rows.Add("TemparatureReturn_°C_E-3", 1, 92, 0.001, "°C", "Temperature return");
            dataTable.Rows.Add("TemparatureReturn_°C_E-2", 1, 93, 0.01, "°C", "Temperature return");
            dataTable.Rows.Add("TemparatureReturn_°C_E-1", 1, 94, 0.1, "°C", "Temperature return");
            dataTable.Rows.Add("TemparatureReturn_°C_E+0", 1, 95, 1.0, "°C", "Temperature return");
            dataTable.Rows.Add("TemparatureReturn_°F_E-3", 2, 92, 0.001, "°F", "Temperature return");
            dataTable.Rows.Add("TemparatureReturn_°F_E-2", 2, 93, 0.01, "°F", "Temperature return");
            dataTable.Rows.Add("TemparatureReturn_°F_E-1", 2, 94, 0.1, "°F", "Temperature return");
            dataTable.Rows.Add("TemparatureReturn_°F_E+0", 2, 95, 1.0, "°F", "Temperature return");
            // The mK rows start at E+0, so 96 gives 1.0 and 99 gives 1000.0. The °F rows on the
            // same codes run from E-3 to E+0, so one code scales differently depending on the
            // table type.
            dataTable.Rows.Add("TemparatureDiff_mK_E+0", 1, 96, 1.0, "mK", "Temperature difference");
            dataTable.Rows.Add("TemparatureDiff_mK_E+1", 1, 97, 10.0, "mK", "Temperature difference");
            dataTable.Rows.Add("TemparatureDiff_mK_E+2", 1, 98, 100.0, "mK", "Temperature difference");
            dataTable.Rows.Add("TemparatureDiff_mK_E+3", 1, 99, 1000.0, "mK", "Temperature difference");
            dataTable.Rows.Add("TemparatureDiff_°F_E-3", 2, 96, 0.001, "°F", "Temperature difference");
            dataTable.Rows.Add("TemparatureDiff_°F_E-2", 2, 97, 0.01, "°F", "Temperature difference");
            dataTable.Rows.Add("TemparatureDiff_°F_E-1", 2, 98, 0.1, "°F", "Temperature difference");
            dataTable.Rows.Add("TemparatureDiff_°F_E+0", 2, 99, 1.0, "°F", "Temperature difference");
            // Codes 100 to 103 have no PrimaryNonMetric row and throw under that type. Their °F
            // rows exist only under AlternateExtension with the _old suffix.
            dataTable.Rows.Add("TemparatureExternal_C_E-3", 1, 100, 0.001, "°C", "Temperature external");
            dataTable.Rows.Add("TemparatureExternal_C_E-2", 1, 101, 0.01, "°C", "Temperature external");
            dataTable.Rows.Add("TemparatureExternal_C_E-1", 1, 102, 0.1, "°C", "Temperature external");
            dataTable.Rows.Add("TemparatureExternal_C_E+0", 1, 103, 1.0, "°C", "Temperature external");
            // Codes 104 to 107 follow the mod 4 minus 3 scale.
            dataTable.Rows.Add("Pressure_bar_E-3", 1, 104, 0.001, "bar", "Pressure");
            dataTable.Rows.Add("Pressure_bar_E-2", 1, 105, 0.01, "bar", "Pressure");
            dataTable.Rows.Add("Pressure_bar_E-1", 1, 106, 0.1, "bar", "Pressure");
            dataTable.Rows.Add("Pressure_bar_E+0", 1, 107, 1.0, "bar", "Pressure");
            // Here Scaler is 2 or 4 and Unit is a single letter, as for the tariff start rows
            // under MainExtension. For these rows Scaler is not a power of ten.
            dataTable.Rows.Add("TimePointDate", 1, 108, 2, "G", "Time point date actual or associated with a storage number/function (type G)");
            dataTable.Rows.Add("TimePointDateTime", 1, 109, 4, "F", "Time point date and time actual or associated with a storage number/function (type F)");
            dataTable.Rows.Add("UnitsForHCA", 1, 110, 1.0, "", "units for H.C.A.");
            // This Primary row at code 111 is separate from the ThirdExtension table type, which
            // has no rows.
            dataTable.Rows.Add("ThirdExtension", 1, 111, 0, "", "Third VIF extension table");
            // Codes 112 to 119 repeat the s, min, h, d order twice, each with Scaler 1.0.
            dataTable.Rows.Add("AveragingDuration_s", 1, 112, 1.0, "s", "Averaging duration");
            dataTable.Rows.Add("AveragingDuration_min", 1, 113, 1.0, "min", "Averaging duration");
            dataTable.Rows.Add("AveragingDuration_h", 1, 114, 1.0, "h", "Averaging duration");
            dataTable.Rows.Add("AveragingDuration_d", 1, 115, 1.0, "d", "Averaging duration");
            dataTable.Rows.Add("ActualityDuration_s", 1, 116, 1.0, "s", "Actuality duration");
            dataTable.Rows.Add("ActualityDuration_min", 1, 117, 1.0, "min", "Actuality duration");
            dataTable.Rows.Add("ActualityDuration_h", 1, 118, 1.0, "h", "Actuality duration");
            dataTable.Rows.Add("ActualityDuration_d", 1, 119, 1.0, "d", "Actuality duration");
            // Identifier rows store Scaler 0 and an empty Unit, unlike the measured quantities,
            // which store a power of ten.
            dataTable.Rows.Add("FabricationNumber", 1, 120, 0, "", "Fabrication number");
            dataTable.Rows.Add("Identification", 1, 121, 0, "", "Identification");
            dataTable.Rows.Add("Address", 1, 122, 0, "", "Address");
            // This row stores its code above 127, so the code lookup finds it by the whole byte.
            dataTable.Rows.Add("Use_Alternate_Extension", 1, 251, 0, "", "First VIF extension table");
            // Stored without the top bit, so code 252 masks to 124 and finds this row.
            dataTable.Rows.Add("Use_Plaintext", 1, 124, 0, "", "VIF in following string (first byte is length)");
            // Stored above 127 like Use_Alternate_Extension.
            dataTable.Rows.Add("Use_Main_Extension", 1, 253, 0, "", "Second VIF extension table");
            // Code 254 masks to 126 and finds this row.
            dataTable.Rows.Add("Any_VIF", 1, 126, 0, "", "Used for readout selection of all VIF's");
            // Code 255 masks to 127 and finds this row.
            dataTable.Rows.Add("Man_Specific", 1, 127, 0, "", "VIFE's and data of this block are manufacturer specific");
            // Credit and debit use 10 to the power of (code mod 4) minus 3: code 0 gives 0.001 and
            // code 3 gives 1.0.
            dataTable.Rows.Add("Credit_E-3", 3, 0, 0.001, "Currency", "Credit of the nominal local legal currency units");
            dataTable.Rows.Add("Credit_E-2", 3, 1, 0.01, "Currency", "Credit of the nominal local legal currency units");
            dataTable.Rows.Add("Credit_E-1", 3, 2, 0.1, "Currency", "Credit of the nominal local legal currency units");
            dataTable.Rows.Add("Credit_E+0", 3, 3, 1.0, "Currency", "Credit of the nominal local legal currency units");
            // Codes 4 to 7 repeat the credit scale for debit: 4 gives 0.001.
            dataTable.Rows.Add("Debit_E-3", 3, 4, 0.001, "Currency", "Debit of the nominal local legal currency units");
            dataTable.Rows.Add("Debit_E-2", 3, 5, 0.01, "Currency", "Debit of the nominal local legal currency units");
            dataTable.Rows.Add("Debit_E-1", 3, 6, 0.1, "Currency", "Debit of the nominal local legal currency units");
            dataTable.Rows.Add("Debit_E+0", 3, 7, 1.0, "Currency", "Debit of the nominal local legal currency units");
            // Unlike the identifier rows around it, this row stores Scaler 1.0 with unit count.
            dataTable.Rows.Add("AccessNumber", 3, 8, 1.0, "count", "Access number (transmission count)");
            dataTable.Rows.Add("DeviceType", 3, 9, 0, "", "Device type");
            dataTable.Rows.Add("Manufacturer", 3, 10, 0, "", "Manufacturer");
            dataTable.Rows.Add("ParameterSetIdentification", 3, 11, 0, "", "Parameter set identification");
            dataTable.Rows.Add("ModelVersion", 3, 12, 0, "", "Model/Version");
            dataTable.Rows.Add("HardwareVersion", 3, 13, 0, "", "Hardware version number");
            dataTable.Rows.Add("Metrology", 3, 14, 0, "", "Metrology (firmware) version number");
            dataTable.Rows.Add("OtherSoftwareVersion", 3, 15, 0, "", "Other software version number");
            dataTable.Rows.Add("CustomerLocation", 3, 16, 0, "", "Customer location");
            dataTable.Rows.Add("Customer", 3, 17, 0, "", "Customer");
            dataTable.Rows.Add("AccessCodeUser", 3, 18, 0, "", "Access code user");
            dataTable.Rows.Add("AccessCodeOperator", 3, 19, 0, "", "Access code operator");
            dataTable.Rows.Add("AccessCodeSystemOperator", 3, 20, 0, "", "Access code system operator");
            dataTable.Rows.Add("AccessCodeDeveloper", 3, 21, 0, "", "Access code developer");
            dataTable.Rows.Add("Password", 3, 22, 0, "", "Password");
            dataTable.Rows.Add("ErrorFlags", 3, 23, 0, "", "Error flags (binary) (device type spcific");
            // No row carries code 25, so that code throws under MainExtension.
            dataTable.Rows.Add("ErrorMask", 3, 24, 0, "", "Error mask");
            dataTable.Rows.Add("DigitalOutput", 3, 26, 0, "", "Digital output (binary)");
            dataTable.Rows.Add("DigitalInput", 3, 27, 0, "", "Digital input (binary)");
            dataTable.Rows.Add("BaudRate", 3, 28, 0, "baud", "Baud rate");
            dataTable.Rows.Add("ResponseDelayTime", 3, 29, 1.0, "bittimes", "Response delay times");
            dataTable.Rows.Add("Retry", 3, 30, 1.0, "", "Retry");
            dataTable.Rows.Add("RemoteControl", 3, 31, 0, "", "Remote control (device specific)");
            dataTable.Rows.Add("StorageNumberFirst", 3, 32, 1.0, "#", "First storage number for cyclic storage");
            dataTable.Rows.Add("StorageNumberLast", 3, 33, 1.0, "#", "Last storage number for cyclic storage");
            dataTable.Rows.Add("StorageBlockSize", 3, 34, 1.0, "#", "Size of storage block");
            // Codes 36 to 41 run s, min, h, d, month and year. Code 35 has no row.
            dataTable.Rows.Add("StorageInterval_s", 3, 36, 1.0, "s", "Storage interval");
            dataTable.Rows.Add("StorageInterval_min", 3, 37, 1.0, "min", "Storage interval");
            dataTable.Rows.Add("StorageInterval_h", 3, 38, 1.0, "h", "Storage interval");
            dataTable.Rows.Add("StorageInterval_d", 3, 39, 1.0, "d", "Storage interval");
            dataTable.Rows.Add("StorageInterval_month", 3, 40, 1.0, "month", "Storage interval");
            dataTable.Rows.Add("StorageInterval_year", 3, 41, 1.0, "year", "Storage interval");
            // Code 42 has no row, so the storage interval rows are followed directly by 43.
            dataTable.Rows.Add("TimePointSecond", 3, 43, 1.0, "s", "Time point second (0..59)");
            dataTable.Rows.Add("DurationSinceLastReadout_s", 3, 44, 1.0, "s", "Duration since last readout");
            dataTable.Rows.Add("DurationSinceLastReadout_min", 3, 45, 1.0, "min", "Duration since last readout");
            dataTable.Rows.Add("DurationSinceLastReadout_h", 3, 46, 1.0, "h", "Duration since last readout");
            dataTable.Rows.Add("DurationSinceLastReadout_d", 3, 47, 1.0, "d", "Duration since last readout");
            dataTable.Rows.Add("TariffStartDate", 3, 48, 2, "G", "Start date of tariff (type G)");
            dataTable.Rows.Add("TariffStartDateTime", 3, 48, 4, "F", "Start date and time of tariff (type F)");
            dataTable.Rows.Add("TariffStartTimeExtended", 3, 48, 3, "J", "Extended Start date of tariff (type F)");
            dataTable.Rows.Add("TariffStartDateTimeExtended", 3, 48, 6, "I", "Extended Start date and time of tariff (type F)");
            dataTable.Rows.Add("TariffDuration_min", 3, 49, 1.0, "min", "Duration of tariff");
            dataTable.Rows.Add("TariffDuration_h", 3, 50, 1.0, "h", "Duration of tariff");
            dataTable.Rows.Add("TariffDuration_d", 3, 51, 1.0, "d", "Duration of tariff");
            dataTable.Rows.Add("TariffPeriod_s", 3, 52, 1.0, "s", "Period of tariff");
            dataTable.Rows.Add("TariffPeriod_min", 3, 53, 1.0, "min", "Period of tariff");
            dataTable.Rows.Add("TariffPeriod_h", 3, 54, 1.0, "h", "Period of tariff");
            // Name lookups must use these names as written, for example TariffPeeriod_d for code
            // 55.
            dataTable.Rows.Add("TariffPeeriod_d", 3, 55, 1.0, "d", "period of tariff");
            dataTable.Rows.Add("TariffPeeriod_month", 3, 56, 1.0, "month", "period of tariff");
            dataTable.Rows.Add("TariffPeeriod_year", 3, 57, 1.0, "year", "period of tariff");
            // Code 58 is the last MainExtension row before the voltage block, so 59 to 63 throw.
            dataTable.Rows.Add("Dimensionless", 3, 58, 1.0, "", "Dimensionless / no VIF");
            // Voltage spans sixteen codes, 64 to 79, one power of ten each. The scaler is 10 to
            // the power of (code minus 73), so 64 gives 1E-09, 73 gives 1.0 and 79 gives
            // 1000000.0.
            dataTable.Rows.Add("Voltage_V_E-9", 3, 64, 1E-09, "V", "Voltage");
            dataTable.Rows.Add("Voltage_V_E-8", 3, 65, 1E-08, "V", "Voltage");
            dataTable.Rows.Add("Voltage_V_E-7", 3, 66, 1E-07, "V", "Voltage");
            dataTable.Rows.Add("Voltage_V_E-6", 3, 67, 1E-06, "V", "Voltage");
            dataTable.Rows.Add("Voltage_V_E-5", 3, 68, 1E-05, "V", "Voltage");
            dataTable.Rows.Add("Voltage_V_E-4", 3, 69, 0.0001, "V", "Voltage");
            dataTable.Rows.Add("Voltage_V_E-3", 3, 70, 0.001, "V", "Voltage");
            dataTable.Rows.Add("Voltage_V_E-2", 3, 71, 0.01, "V", "Voltage");
            dataTable.Rows.Add("Voltage_V_E-1", 3, 72, 0.1, "V", "Voltage");
            dataTable.Rows.Add("Voltage_V_E+0", 3, 73, 1.0, "V", "Voltage");
            dataTable.Rows.Add("Voltage_V_E+1", 3, 74, 10.0, "V", "Voltage");
            dataTable.Rows.Add("Voltage_V_E+2", 3, 75, 100.0, "V", "Voltage");
            dataTable.Rows.Add("Voltage_V_E+3", 3, 76, 1000.0, "V", "Voltage");
            dataTable.Rows.Add("Voltage_V_E+4", 3, 77, 10000.0, "V", "Voltage");
            dataTable.Rows.Add("Voltage_V_E+5", 3, 78, 100000.0, "V", "Voltage");
            dataTable.Rows.Add("Voltage_V_E+6", 3, 79, 1000000.0, "V", "Voltage");
            // Current spans codes 80 to 95 with a scaler of 10 to the power of (code minus 92), so
            // 80 gives 1E-12 and 95 gives 1000.0.
            dataTable.Rows.Add("Current_A_E-12", 3, 80, 1E-12, "A", "Current");
            dataTable.Rows.Add("Current_A_E-11", 3, 81, 1E-11, "A", "Current");
            dataTable.Rows.Add("Current_A_E-10", 3, 82, 1E-10, "A", "Current");
            dataTable.Rows.Add("Current_A_E-9", 3, 83, 1E-09, "A", "Current");
            dataTable.Rows.Add("Current_A_E-8", 3, 84, 1E-08, "A", "Current");
            dataTable.Rows.Add("Current_A_E-7", 3, 85, 1E-07, "A", "Current");
            dataTable.Rows.Add("Current_A_E-6", 3, 86, 1E-06, "A", "Current");
            dataTable.Rows.Add("Current_A_E-5", 3, 87, 1E-05, "A", "Current");
            dataTable.Rows.Add("Current_A_E-4", 3, 88, 0.0001, "A", "Current");
            dataTable.Rows.Add("Current_A_E-3", 3, 89, 0.001, "A", "Current");
            dataTable.Rows.Add("Current_A_E-2", 3, 90, 0.01, "A", "Current");
            dataTable.Rows.Add("Current_A_E-1", 3, 91, 0.1, "A", "Current");
            dataTable.Rows.Add("Current_A_E+0", 3, 92, 1.0, "A", "Current");
            dataTable.Rows.Add("Current_A_E+1", 3, 93, 10.0, "A", "Current");
            dataTable.Rows.Add("Current_A_E+2", 3, 94, 100.0, "A", "Current");
            dataTable.Rows.Add("Current_A_E+3", 3, 95, 1000.0, "A", "Current");
            // Counter and signal rows store Scaler 0, while the week number row below stores 1.0.
            dataTable.Rows.Add("ResetCounter", 3, 96, 0, "", "Reset counter");
            dataTable.Rows.Add("CummulationCounter", 3, 97, 0, "", "Cummulation counter");
            dataTable.Rows.Add("ControlSignal", 3, 98, 0, "", "Control signal");
            dataTable.Rows.Add("WeekDay", 3, 99, 0, "weekday", "Day of week");
            dataTable.Rows.Add("WeekNumber", 3, 100, 1.0, "#", "Week number");
            dataTable.Rows.Add("TimePointDayChange", 3, 101, 0, "", "Time point of day change");
            dataTable.Rows.Add("ParametrActivationState", 3, 102, 0, "", "State of parameter activation");
            dataTable.Rows.Add("SpecialSupplierInformation", 3, 103, 0, "", "Special supplier information");
            // These rows run h, d, month and year on codes 104 to 107, with no s or min rows.
            dataTable.Rows.Add("DurationSinceLastCumulation_h", 3, 104, 1.0, "h", "Duration since last cumulation");
            dataTable.Rows.Add("DurationSinceLastCumulation_d", 3, 105, 1.0, "d", "Duration since last cumulation");
            dataTable.Rows.Add("DurationSinceLastCumulation_month", 3, 106, 1.0, "month", "Duration since last cumulation");
            dataTable.Rows.Add("DurationSinceLastCumulation_year", 3, 107, 1.0, "year", "Duration since last cumulation");
            dataTable.Rows.Add("BatteryOperatingTime_h", 3, 108, 1.0, "h", "Battery operating time");
            dataTable.Rows.Add("BatteryOperatingTime_d", 3, 109, 1.0, "d", "Battery operating time");
            dataTable.Rows.Add("BatteryOperatingTime_month", 3, 110, 1.0, "month", "Battery operating time");
            dataTable.Rows.Add("BatteryOperatingTime_year", 3, 111, 1.0, "year", "Battery operating time");
            // Code 113 has no row under MainExtension.
            dataTable.Rows.Add("TimePointBatteryChange", 3, 112, 0, "", "Date and time point of battery change");
            dataTable.Rows.Add("DayLightSaving", 3, 114, 0, "", "Day light saving (beginning, ending, deviation)");
            dataTable.Rows.Add("ListeningWindow", 3, 115, 0, "", "Listening window management");
            dataTable.Rows.Add("BatteryLifeTimeRemaining_d", 3, 116, 1.0, "d", "Remaining battery lif time");
            // Code 117 is the highest MainExtension code, so 118 to 127 throw under this type.
            dataTable.Rows.Add("StopCounter", 3, 117, 1.0, "#", "Times the meter was stopped");
            // AlternateExtension rows start again from 0 under table type 4. Most quantities have
            // two rows, for example code 0 gives MWh at 0.1 and code 1 at 1.0.
            dataTable.Rows.Add("Energy_MWh_E-1", 4, 0, 0.1, "MWh", "Energy");
            dataTable.Rows.Add("Energy_MWh_E+0", 4, 1, 1.0, "MWh", "Energy");
            dataTable.Rows.Add("ReactiveEnergy_kVarh_E+0", 4, 2, 1.0, "kVarh", "Energy");
            dataTable.Rows.Add("ReactiveEnergy_kVarh_E+1", 4, 3, 10.0, "kVarh", "Energy");
            // Codes 4 to 7 have no row here.
            dataTable.Rows.Add("Energy_GJ_E-1", 4, 8, 0.1, "GJ", "Energy");
            dataTable.Rows.Add("Energy_GJ_E+0", 4, 9, 1.0, "GJ", "Energy");
            // Volume and mass rows here start at E+2, so code 16 gives 100.0.
            dataTable.Rows.Add("Volume_m3_E+2", 4, 16, 100.0, "m3", "Volume");
            dataTable.Rows.Add("Volume_m3_E+3", 4, 17, 1000.0, "m3", "Volume");
            dataTable.Rows.Add("Mass_t_E+2", 4, 24, 100.0, "t", "Mass");
            dataTable.Rows.Add("Mass_t_E+3", 4, 25, 1000.0, "t", "Mass");
            dataTable.Rows.Add("Volume_feet3_E-1", 4, 33, 0.1, "feet3", "Volume");
            // Rows suffixed _old have their own names, so a name lookup must include the suffix. A
            // code lookup finds them under table type 4.
            dataTable.Rows.Add("Volume_Usgallon_E-1_old", 4, 34, 0.1, "Usgallon", "Volume");
            dataTable.Rows.Add("Volume_Usgallon_E+0_old", 4, 35, 1.0, "Usgallon", "Volume");
            dataTable.Rows.Add("VolumeFlow_Usgallon/min_E-3_old", 4, 36, 0.001, "Usgallon/min", "Volume flow");
            dataTable.Rows.Add("VolumeFlow_Usgallon/min_E+0_old", 4, 37, 1.0, "Usgallon/min", "Volume flow");
            dataTable.Rows.Add("VolumeFlow_Usgallon/h_E+0_old", 4, 38, 1.0, "Usgallon/h", "Volume flow");
            // Power has only one row here, at code 40.
            dataTable.Rows.Add("Power_MW_E-1", 4, 40, 0.1, "MW", "Power");
            dataTable.Rows.Add("Power_GJ/h_E+0", 4, 48, 1.0, "GJ/h", "Power");
            // The °F _old rows on codes 88 to 103 use the mod 4 minus 3 scale, like the Primary
            // temperature rows.
            dataTable.Rows.Add("TemparatureFlow_°F_E-3_old", 4, 88, 0.001, "°F", "Temperature flow");
            dataTable.Rows.Add("TemparatureFlow_°F_E-2_old", 4, 89, 0.01, "°F", "Temperature flow");
            dataTable.Rows.Add("TemparatureFlow_°F_E-1_old", 4, 90, 0.1, "°F", "Temperature flow");
            dataTable.Rows.Add("TemparatureFlow_°F_E+0_old", 4, 91, 1.0, "°F", "Temperature flow");
            dataTable.Rows.Add("TemparatureReturn_°F_E-3_old", 4, 92, 0.001, "°F", "Temperature return");
            dataTable.Rows.Add("TemparatureReturn_°F_E-2_old", 4, 93, 0.01, "°F", "Temperature return");
            dataTable.Rows.Add("TemparatureReturn_°F_E-1_old", 4, 94, 0.1, "°F", "Temperature return");
            dataTable.Rows.Add("TemparatureReturn_°F_E+0_old", 4, 95, 1.0, "°F", "Temperature return");
            dataTable.Rows.Add("TemparatureDiff_°F_E-3_old", 4, 96, 0.001, "°F", "Temperature difference");
            dataTable.Rows.Add("TemparatureDiff_°F_E-2_old", 4, 97, 0.01, "°F", "Temperature difference");
            dataTable.Rows.Add("TemparatureDiff_°F_E-1_old", 4, 98, 0.1, "°F", "Temperature difference");
            dataTable.Rows.Add("TemparatureDiff_°F_E+0_old", 4, 99, 1.0, "°F", "Temperature difference");
            dataTable.Rows.Add("TemparatureExternal_°F_E-3_old", 4, 100, 0.001, "°F", "Temperature external");
            dataTable.Rows.Add("TemparatureExternal_°F_E-2_old", 4, 101, 0.01, "°F", "Temperature external");
            dataTable.Rows.Add("TemparatureExternal_°F_E-1_old", 4, 102, 0.1, "°F", "Temperature external");
            dataTable.Rows.Add("TemparatureExternal_°F_E+0_old", 4, 103, 1.0, "°F", "Temperature external");
            // Codes 112 to 115 hold the °F _old limits and 116 to 119 the °C limits, both under
            // table type 4.
            dataTable.Rows.Add("TemparatureColdWarmLimit_°F_E-3_old", 4, 112, 0.001, "°F", "Cold/warm temperature limit");
            dataTable.Rows.Add("TemparatureColdWarmLimit_°F_E-2_old", 4, 113, 0.01, "°F", "Cold/warm temperature limit");
            dataTable.Rows.Add("TemparatureColdWarmLimit_°F_E-1_old", 4, 114, 0.1, "°F", "Cold/warm temperature limit");
            dataTable.Rows.Add("TemparatureColdWarmLimit_°F_E+0_old", 4, 115, 1.0, "°F", "Cold/warm temperature limit");
            dataTable.Rows.Add("TemparatureColdWarmLimit_°C_E-3", 4, 116, 0.001, "°C", "Cold/warm temperature limit");
            dataTable.Rows.Add("TemparatureColdWarmLimit_°C_E-2", 4, 117, 0.01, "°C", "Cold/warm temperature limit");
            dataTable.Rows.Add("TemparatureColdWarmLimit_°C_E-1", 4, 118, 0.1, "°C", "Cold/warm temperature limit");
            dataTable.Rows.Add("TemparatureColdWarmLimit_°C_E+0", 4, 119, 1.0, "°C", "Cold/warm temperature limit");
            // Table type 5 holds only these four rows. They share codes 116 to 119 with the °C
            // rows of type 4, so the table type alone selects °F or °C.
            dataTable.Rows.Add("TemparatureColdWarmLimit_°F_E-3", 5, 116, 0.001, "°F", "Cold/warm temperature limit");
            dataTable.Rows.Add("TemparatureColdWarmLimit_°F_E-2", 5, 117, 0.01, "°F", "Cold/warm temperature limit");
            dataTable.Rows.Add("TemparatureColdWarmLimit_°F_E-1", 5, 118, 0.1, "°F", "Cold/warm temperature limit");
            dataTable.Rows.Add("TemparatureColdWarmLimit_°F_E+0", 5, 119, 1.0, "°F", "Cold/warm temperature limit");
            // Codes 120 to 127 use the full eight-step pattern from E-3 to E+4, with 10 to the
            // power of (code mod 8) minus 3.
            dataTable.Rows.Add("MaxPowerCumCount_W_E-3", 4, 120, 0.001, "W", "Cumulation count max power");
            dataTable.Rows.Add("MaxPowerCumCount_W_E-2", 4, 121, 0.01, "W", "Cumulation count max power");
            dataTable.Rows.Add("MaxPowerCumCount_W_E-1", 4, 122, 0.1, "W", "Cumulation count max power");
            dataTable.Rows.Add("MaxPowerCumCount_W_E+0", 4, 123, 1.0, "W", "Cumulation count max power");
            dataTable.Rows.Add("MaxPowerCumCount_W_E+1", 4, 124, 10.0, "W", "Cumulation count max power");
            dataTable.Rows.Add("MaxPowerCumCount_W_E+2", 4, 125, 100.0, "W", "Cumulation count max power");
            dataTable.Rows.Add("MaxPowerCumCount_W_E+3", 4, 126, 1000.0, "W", "Cumulation count max power");
            dataTable.Rows.Add("MaxPowerCumCount_W_E+4", 4, 127, 10000.0, "W", "Cumulation count max power");
            // The Per rows all store Scaler 1.0, and the unit text carries the divisor.
            dataTable.Rows.Add("Per_s", 7, 32, 1.0, "1/s", "Per second");
            dataTable.Rows.Add("Per_min", 7, 33, 1.0, "1/min", "Per minute");
            dataTable.Rows.Add("Per_h", 7, 34, 1.0, "1/h", "Per hour");
            dataTable.Rows.Add("Per_d", 7, 35, 1.0, "1/d", "Per day");
            dataTable.Rows.Add("Per_week", 7, 36, 1.0, "1/week", "Per week");
            dataTable.Rows.Add("Per_month", 7, 37, 1.0, "1/month", "Per month");
            dataTable.Rows.Add("Per_year", 7, 38, 1.0, "1/year", "Per year");
            dataTable.Rows.Add("PerRevolution", 7, 39, 1.0, "1/revolution", "Per revolution / measurement");
            // The suffix 0 or 1 follows the low bit of the code: 40 is channel 0 and 41 is channel
            // 1.
            dataTable.Rows.Add("IncPerInputPulse_0", 7, 40, 1.0, "Inc/Pulse", "Increment per input pulse on input channel 0");
            dataTable.Rows.Add("IncPerInputPulse_1", 7, 41, 1.0, "Inc/Pulse", "Increment per input pulse on input channel 1");
            dataTable.Rows.Add("IncPerOutputPulse_0", 7, 42, 1.0, "Inc/Pulse", "Increment per output pulse on input channel 0");
            dataTable.Rows.Add("IncPerOutputPulse_1", 7, 43, 1.0, "Inc/Pulse", "Increment per output pulse on input channel 1");
            dataTable.Rows.Add("Per_liter", 7, 44, 1.0, "1/l", "Per liter");
            dataTable.Rows.Add("Per_m3", 7, 45, 1.0, "1/m3", "Per m3");
            dataTable.Rows.Add("Per_kg", 7, 46, 1.0, "1/kg", "Per kg");
            dataTable.Rows.Add("Per_K", 7, 47, 1.0, "1/K", "Per kelvin");
            dataTable.Rows.Add("Per_kWh", 7, 48, 1.0, "1/kWh", "Per kWh");
            dataTable.Rows.Add("Per_GJ", 7, 49, 1.0, "1/GJ", "Per GJ");
            dataTable.Rows.Add("Per_kW", 7, 50, 1.0, "1/kW", "Per kW");
            dataTable.Rows.Add("Per_K*l", 7, 51, 1.0, "1/(K*l)", "Per (kelvin * liter)");
            dataTable.Rows.Add("Per_V", 7, 52, 1.0, "1/V", "Per volt");
            dataTable.Rows.Add("Per_A", 7, 53, 1.0, "1/A", "Per ampere");
            dataTable.Rows.Add("MultipliedBy_s", 7, 54, 1.0, "s", "Multiplied by second");
            dataTable.Rows.Add("MultipliedBy_s/V", 7, 55, 1.0, "s/V", "Multiplied by second per volt");
            dataTable.Rows.Add("MultipliedBy_s/A", 7, 56, 1.0, "s/A", "Multiplied by second per ampere");
            dataTable.Rows.Add("StartDateTimeOf", 7, 57, 0, "", "Start date (time) of or duration");
            dataTable.Rows.Add("UncorrectedUnit", 7, 58, 0, "", "Start date (time) of or duration");
            dataTable.Rows.Add("AccOnlyIfPos", 7, 59, 0, "", "Accumulation only if positive contribution (foreard flow contribution)");
            dataTable.Rows.Add("AccAbsOnlyIfNeg", 7, 60, 0, "", "Accumulation of abs value only if negative contribution (backward flow)");
            // Uses the public constant, so the name lookup with ConstNonMetricUnitSystem finds
            // this row at code 61.
            dataTable.Rows.Add(Telegram_VIBTable.ConstNonMetricUnitSystem, 7, 61, 0, "", "Non metric unit system");
            // LowerLimit and UpperLimit are added ahead of codes 65 and 73. Each code is unique
            // under type 7, so the order of these adds changes no lookup result.
            dataTable.Rows.Add("LowerLimit", 7, 64, 0, "", "Lower limit");
            dataTable.Rows.Add("UpperLimit", 7, 72, 0, "", "Upper limit");
            dataTable.Rows.Add("NumLowerLimitExceeds", 7, 65, 1.0, "#", "Number of lower limit exceeds");
            dataTable.Rows.Add("NumUpperLimitExceeds", 7, 73, 1.0, "#", "Number of upper limit exceeds");
            dataTable.Rows.Add("DateBeginFirstLower", 7, 66, 0, "", "Date (/time) of begin first lower");
            dataTable.Rows.Add("DateEndFirstLower", 7, 67, 0, "", "Date (/time) of end first lower");
            dataTable.Rows.Add("DateBeginLastLower", 7, 70, 0, "", "Date (/time) of begin last lower");
            dataTable.Rows.Add("DateEndLastLower", 7, 71, 0, "", "Date (/time) of end last lower");
            dataTable.Rows.Add("DateBeginFirstUpper", 7, 74, 0, "", "Date (/time) of begin first upper");
            dataTable.Rows.Add("DateEndFirstUpper", 7, 75, 0, "", "Date (/time) of end first upper");
            dataTable.Rows.Add("DateBeginLastUpper", 7, 78, 0, "", "Date (/time) of begin last upper");
            dataTable.Rows.Add("DateEndLastUpper", 7, 79, 0, "", "Date (/time) of end last upper");
            // The suffix 0 to 3 follows code mod 4: code 80 ends in _0 and 83 in _3.
            dataTable.Rows.Add("DurationLimitExceedFirstLower_0", 7, 80, 0, "", "Duration of limit exceed first lower 0");
            dataTable.Rows.Add("DurationLimitExceedFirstLower_1", 7, 81, 0, "", "Duration of limit exceed first lower 1");
            dataTable.Rows.Add("DurationLimitExceedFirstLower_2", 7, 82, 0, "", "Duration of limit exceed first lower 2");
            dataTable.Rows.Add("DurationLimitExceedFirstLower_3", 7, 83, 0, "", "Duration of limit exceed first lower 3");
            dataTable.Rows.Add("DurationLimitExceedLastLower_0", 7, 84, 0, "", "Duration of limit exceed last lower 0");
            dataTable.Rows.Add("DurationLimitExceedLastLower_1", 7, 85, 0, "", "Duration of limit exceed last lower 1");
            dataTable.Rows.Add("DurationLimitExceedLastLower_2", 7, 86, 0, "", "Duration of limit exceed last lower 2");
            dataTable.Rows.Add("DurationLimitExceedLastLower_3", 7, 87, 0, "", "Duration of limit exceed last lower 3");
            dataTable.Rows.Add("DurationLimitExceedFirstUpper_0", 7, 88, 0, "", "Duration of limit exceed first upper 0");
            dataTable.Rows.Add("DurationLimitExceedFirstUpper_1", 7, 89, 0, "", "Duration of limit exceed first upper 1");
            dataTable.Rows.Add("DurationLimitExceedFirstUpper_2", 7, 90, 0, "", "Duration of limit exceed first upper 2");
            dataTable.Rows.Add("DurationLimitExceedFirstUpper_3", 7, 91, 0, "", "Duration of limit exceed first upper 3");
            dataTable.Rows.Add("DurationLimitExceedLastUpper_0", 7, 92, 0, "", "Duration of limit exceed last upper 0");
            dataTable.Rows.Add("DurationLimitExceedLastUpper_1", 7, 93, 0, "", "Duration of limit exceed last upper 1");
            dataTable.Rows.Add("DurationLimitExceedLastUpper_2", 7, 94, 0, "", "Duration of limit exceed last upper 2");
            dataTable.Rows.Add("DurationLimitExceedLastUpper_3", 7, 95, 0, "", "Duration of limit exceed last upper 3");
            // Codes 96 to 103 repeat the mod 4 suffix pattern for first and last.
            dataTable.Rows.Add("DurationOfFirst_0", 7, 96, 0, "", "Duration of first 0");
            dataTable.Rows.Add("DurationOfFirst_1", 7, 97, 0, "", "Duration of first 1");
            dataTable.Rows.Add("DurationOfFirst_2", 7, 98, 0, "", "Duration of first 2");
            dataTable.Rows.Add("DurationOfFirst_3", 7, 99, 0, "", "Duration of first 3");
            dataTable.Rows.Add("DurationOfLast_0", 7, 100, 0, "", "Duration of last 0");
            dataTable.Rows.Add("DurationOfLast_1", 7, 101, 0, "", "Duration of last 1");
            dataTable.Rows.Add("DurationOfLast_2", 7, 102, 0, "", "Duration of last 2");
            dataTable.Rows.Add("DurationOfLast_3", 7, 103, 0, "", "Duration of last 3");
            // Codes 104, 108, 105 and 109 are added in this order. Each is unique under type 7, so
            // a lookup still finds them by code.
            dataTable.Rows.Add("ValueDuringLowerLimitExceed", 7, 104, 0, "", "Value during lower limit exceed");
            dataTable.Rows.Add("ValueDuringUpperLimitExceed", 7, 108, 0, "", "Value during upper limit exceed");
            dataTable.Rows.Add("ValueLeakage", 7, 105, 0, "", "Leakage value");
            dataTable.Rows.Add("ValueOverflow", 7, 109, 0, "", "Overflow value");
            dataTable.Rows.Add("DateOfBeginFirst", 7, 106, 0, "", "Date (/time) of begin first");
            dataTable.Rows.Add("DateOfEndFirst", 7, 107, 0, "", "Date (/time) of end first");
            dataTable.Rows.Add("DateOfBeginLast", 7, 110, 0, "", "Date (/time) of begin last");
            dataTable.Rows.Add("DateOfEndLast", 7, 111, 0, "", "Date (/time) of end last");
            // The multiplicative factor uses 10 to the power of (code minus 118), so 112 gives
            // 1E-06 and 119 gives 10.0.
            dataTable.Rows.Add("CorrectionFactor_E-6", 7, 112, 1E-06, "", "Multiplicative correction factor");
            dataTable.Rows.Add("CorrectionFactor_E-5", 7, 113, 1E-05, "", "Multiplicative correction factor");
            dataTable.Rows.Add("CorrectionFactor_E-4", 7, 114, 0.0001, "", "Multiplicative correction factor");
            dataTable.Rows.Add("CorrectionFactor_E-3", 7, 115, 0.001, "", "Multiplicative correction factor");
            dataTable.Rows.Add("CorrectionFactor_E-2", 7, 116, 0.01, "", "Multiplicative correction factor");
            dataTable.Rows.Add("CorrectionFactor_E-1", 7, 117, 0.1, "", "Multiplicative correction factor");
            dataTable.Rows.Add("CorrectionFactor_E+0", 7, 118, 1.0, "", "Multiplicative correction factor");
            dataTable.Rows.Add("CorrectionFactor_E+1", 7, 119, 10.0, "", "Multiplicative correction factor");
            // The additive constant uses 10 to the power of (code minus 123), so 120 gives 0.001
            // and 123 gives 1.0.
            dataTable.Rows.Add("CorrectionConstant_E-3", 7, 120, 0.001, "", "Additive correction constant");
            dataTable.Rows.Add("CorrectionConstant_E-2", 7, 121, 0.01, "", "Additive correction constant");
            dataTable.Rows.Add("CorrectionConstant_E-1", 7, 122, 0.1, "", "Additive correction constant");
            dataTable.Rows.Add("CorrectionConstant_E+0", 7, 123, 1.0, "", "Additive correction constant");
            // Code 124 has no row, and 125 jumps to E+3 instead of continuing the constant series.
            dataTable.Rows.Add("CorrectionFactor_E+3", 7, 125, 1000.0, "", "Multiplicative correction factor");
            dataTable.Rows.Add("ValueFuture", 7, 126, 0, "", "Future value");
            dataTable.Rows.Add("Man_Specific_Combi", 7, 127, 0, "", "Next VIFE's and data of this block are manufacturer specific");
            // Error rows of table type 9 are added before the action rows of type 8. Codes 8 to
            // 10, 16 to 20, 25 to 27 and anything above 28 have no row under type 9.
            dataTable.Rows.Add("DIF_Error_None", 9, 0, 0, "", "Error DIF none");
            dataTable.Rows.Add("DIF_Error_TooManyDIFEs", 9, 1, 0, "", "Error DIF - to many DIFE's (max 10)");
            dataTable.Rows.Add("DIF_Error_StorageNumber", 9, 2, 0, "", "Error DIF - storage number not implemented");
            dataTable.Rows.Add("DIF_Error_UnitNumber", 9, 3, 0, "", "Error DIF - unit number not implemented");
            dataTable.Rows.Add("DIF_Error_TarrifNumber", 9, 4, 0, "", "Error DIF - tariff number not implemented");
            dataTable.Rows.Add("DIF_Error_Function", 9, 5, 0, "", "Error DIF - function not implemented");
            dataTable.Rows.Add("DIF_Error_DataClass", 9, 6, 0, "", "Error DIF - data class not implemented");
            dataTable.Rows.Add("DIF_Error_DataSize", 9, 7, 0, "", "Error DIF - data size not implemented");
            // The VIF error rows take codes 11 to 15, after a gap following the DIF errors.
            dataTable.Rows.Add("VIF_Error_TooManyVIFEs", 9, 11, 0, "", "Error VIF - to many VIFE's (max 10)");
            dataTable.Rows.Add("VIF_Error_IllegalGroup", 9, 12, 0, "", "Error VIF - illegal VIF group");
            dataTable.Rows.Add("VIF_Error_IllegalExponent", 9, 13, 0, "", "Error VIF - illegal VIF exponent");
            dataTable.Rows.Add("VIF_Error_Mismatch", 9, 14, 0, "", "Error VIF - VIF/DIF mismatch");
            dataTable.Rows.Add("VIF_Error_Action", 9, 15, 0, "", "Error VIF - action not implemented");
            // The data error rows take codes 21 to 24.
            dataTable.Rows.Add("Data_Error_NoData", 9, 21, 0, "", "Error Data - no data available");
            dataTable.Rows.Add("Data_Error_Overflow", 9, 22, 0, "", "Error Data - overflow");
            dataTable.Rows.Add("Data_Error_Underflow", 9, 23, 0, "", "Error Data - underflow");
            dataTable.Rows.Add("Data_Error_Data", 9, 24, 0, "", "Error Data - data error");
            dataTable.Rows.Add("Other_Error_EndOfRecord", 9, 28, 0, "", "Error Other - permature end of record");
            // Action rows cover codes 0 to 13 with no gaps, so any code above 13 throws under
            // CombinableExtensionAction.
            dataTable.Rows.Add("Action_Write", 8, 0, 0, "", "Action - replace old with new data");
            dataTable.Rows.Add("Action_Add", 8, 1, 0, "", "Action - add data to old data");
            dataTable.Rows.Add("Action_Subtract", 8, 2, 0, "", "Action - subtract data from old data");
            dataTable.Rows.Add("Action_OR", 8, 3, 0, "", "Action - data OR old data");
            dataTable.Rows.Add("Action_AND", 8, 4, 0, "", "Action - data AND old data");
            dataTable.Rows.Add("Action_XOR", 8, 5, 0, "", "Action - data XOR old data");
            dataTable.Rows.Add("Action_ANDNOT", 8, 6, 0, "", "Action - data AND NOT old data");
            dataTable.Rows.Add("Action_Clear", 8, 7, 0, "", "Action - set data to zero");
            dataTable.Rows.Add("Action_AddEntry", 8, 8, 0, "", "Action - create a new data record");
            dataTable.Rows.Add("Action_DeleteEntry", 8, 9, 0, "", "Action - delete an existing data record");
            dataTable.Rows.Add("Action_Delayed", 8, 10, 0, "", "Action - execute after message with CI=5Ch is received");
            dataTable.Rows.Add("Action_Freeze", 8, 11, 0, "", "Action - freeze data to storage number");
            dataTable.Rows.Add("Action_AddReadout", 8, 12, 0, "", "Action - add data record to RSP_UD");
            dataTable.Rows.Add("Action_DeleteReadout", 8, 13, 0, "", "Action - delete data record from RSP_UD");
            // The finished table goes back to GetVifTable, which stores it in the static field.
            return dataTable;
        }
    }
}
