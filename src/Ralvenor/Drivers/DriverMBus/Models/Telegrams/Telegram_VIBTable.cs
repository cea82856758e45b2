using System;
using System.Data;

namespace Ralvenor.Drivers.DriverMBus.Models.Telegrams
{
    /// <summary>
    /// Static lookup table of value-information codes. Each row pairs a code with a table type, a
    /// unit, a description and a scale factor. The same code means different things under different
    /// table types, so every code lookup needs both. The class has only static members and holds
    /// one shared table for the whole process.
    /// </summary>
    public class Telegram_VIBTable
    {
        /// <summary>
        /// The numeric values are stored as plain ints in the TableType column of every row built
        /// below. FindRecord and GetTableType convert between them and this enum. Renumbering a
        /// member without changing the literal ints in the rows would silently point lookups at the
        /// wrong rows.
        /// </summary>
        public enum TableTypes
        {
            Primary = 1,
            PrimaryNonMetric = 2,
            MainExtension = 3,
            AlternateExtension = 4,
            AlternateExtensionNonMetrinc = 5,
            /// <summary>
            /// No row is created with table type 6, so a code lookup with ThirdExtension always
            /// throws.
            /// </summary>
            ThirdExtension = 6,
            CombinableExtension = 7,
            CombinableExtensionAction = 8,
            CombinableExtensionError = 9
        }

        /// <summary>
        /// The name of the combinable-extension row for code 61. It is a constant so callers can
        /// find that row by name without repeating the string. Renaming it here also renames the
        /// row, because the row is built from this constant.
        /// </summary>
        public const string ConstNonMetricUnitSystem = "NonMetricUnitSystem";

        /// <summary>
        /// Built on first use by GetVifTable and then reused for every lookup. All callers share
        /// the same instance.
        /// </summary>
        private static DataTable vifTable;

        /// <summary>
        /// Protected so the class cannot be created directly from outside. Everything useful is
        /// static.
        /// </summary>
        protected Telegram_VIBTable()
        {
        }

        /// <summary>
        /// Finds a row by its unique Name. The name must match exactly, as DataTable string
        /// comparison does by default. Throws ApplicationException when nothing matches, and never
        /// returns null.
        /// </summary>
        public static DataRow FindRecord(string name)
        {
            DataTable vifTable = Telegram_VIBTable.GetVifTable();
            // Single quotes are doubled because DataTable filter expressions delimit string
            // literals with single quotes. An unescaped quote inside a name would end the literal
            // early and make Select throw a syntax error instead of a plain not-found. A null name
            // does not throw here. It is formatted as nothing, and the lookup then falls through
            // to the not-found exception unless a row matches.
            string filterExpression = string.Format("Name='{0}'", name == null ? null : name.Replace("'", "''"));
            DataRow[] dataRowArray = vifTable.Select(filterExpression);
            // Name is a unique column, so a match holds at most one row and element zero is that
            // row.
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
            DataTable vifTable = Telegram_VIBTable.GetVifTable();
            // The masked value is in 0..127, whatever the caller passes; the whole code finds the
            // rows stored above 127. The table type is written as its int value because the
            // column holds ints, not enum names.
            string filterExpression = string.Format("(Code={0} or Code={2}) and TableType={1}", code & 127, (int)tableType, code);
            DataRow[] dataRowArray = vifTable.Select(filterExpression);
            if (dataRowArray.Length == 0)
                throw new ApplicationException(string.Format("Error VIB code '{0}' with table type '{1}' not found in internal VIFTable", code, tableType.ToString()));
            // When several rows share a code and a table type, only the first row Select returns
            // is used. The other rows with that pair are not reachable through this overload and
            // can only be found by name.
            return dataRowArray[0];
        }

        /// <summary>
        /// Converts the stored int back into the enum. Enum.Parse accepts the numeric text, and it
        /// returns a value even for a number with no named member, so an out-of-range stored value
        /// comes back as an unnamed enum value rather than an error. A null cell gives an empty
        /// string, which Enum.Parse rejects with ArgumentException.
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
        /// Name cannot be null because the column disallows it, so ToString never sees DBNull here.
        /// </summary>
        public static string GetName(DataRow row)
        {
            return row["Name"].ToString();
        }

        /// <summary>
        /// Builds the table on the first call and returns the cached instance after that. Callers
        /// get the shared table itself, so adding, changing or deleting rows through it changes
        /// what every later FindRecord sees.
        /// </summary>
        public static DataTable GetVifTable()
        {
            if (Telegram_VIBTable.vifTable == null)
                vifTable = Telegram_VIBTable.cretaeVIFTable();
            return vifTable;
        }

        /// <summary>
        /// Creates an empty table with the column layout the rows below rely on. The column order
        /// is Name, TableType, Code, Scaler, Unit, Desc. Rows.Add fills columns by position, so
        /// reordering or inserting a column here shifts every value in cretaeVIFTable into the
        /// wrong column.
        /// </summary>
        public static DataTable CreateNewVIFTable(string name)
        {
            DataTable dataTable = new DataTable(name);
            DataColumn column1 = new DataColumn("Name", typeof(string));
            // Unique on Name makes adding a second row with an existing name throw
            // ConstraintException while the table is built. Names must therefore differ across all
            // table types, not just within one. This is why the otherwise equal rows below carry
            // suffixes such as _old.
            column1.Unique = true;
            // Name-based lookup depends on every row having a name.
            column1.AllowDBNull = false;
            dataTable.Columns.Add(column1);
            dataTable.Columns.Add("TableType", typeof(int));
            dataTable.Columns.Add("Code", typeof(int));
            // Scaler is a double column. Integer literals passed for it, such as 0, 2 or 4, are
            // stored as doubles.
            dataTable.Columns.Add("Scaler", typeof(double));
            dataTable.Columns.Add("Unit", typeof(string));
            dataTable.Columns.Add("Desc", typeof(string));
            return dataTable;
        }

        /// <summary>
        /// Fills the shared table. Within each quantity group the code steps through powers of ten,
        /// so the exponent can be read from the code. For energy codes 0..7 it is (code &amp; 7) -
        /// 3: code 5 gives 10^2 = 100, so a raw value of 1234 reads as 123400 Wh. Rows with scaler
        /// 0 carry no decimal scale.
        /// </summary>
        private static DataTable cretaeVIFTable()
        {
            DataTable dataTable = Telegram_VIBTable.CreateNewVIFTable("VIFTable");
            // Primary energy in Wh, codes 0..7, scale 0.001 to 10000. Example: code 2 with raw
            // value 1234 gives 1234 * 0.1 = 123.4 Wh.
            dataTable.Rows.Add((object)"Energy_Wh_E-3", (object)1, (object)0, (object)0.001, (object)"Wh", (object)"Energy");
            dataTable.Rows.Add((object)"Energy_Wh_E-2", (object)1, (object)1, (object)0.01, (object)"Wh", (object)"Energy");
            dataTable.Rows.Add((object)"Energy_Wh_E-1", (object)1, (object)2, (object)0.1, (object)"Wh", (object)"Energy");
            dataTable.Rows.Add((object)"Energy_Wh_E+0", (object)1, (object)3, (object)1.0, (object)"Wh", (object)"Energy");
            dataTable.Rows.Add((object)"Energy_Wh_E+1", (object)1, (object)4, (object)10.0, (object)"Wh", (object)"Energy");
            dataTable.Rows.Add((object)"Energy_Wh_E+2", (object)1, (object)5, (object)100.0, (object)"Wh", (object)"Energy");
            dataTable.Rows.Add((object)"Energy_Wh_E+3", (object)1, (object)6, (object)1000.0, (object)"Wh", (object)"Energy");
            dataTable.Rows.Add((object)"Energy_Wh_E+4", (object)1, (object)7, (object)10000.0, (object)"Wh", (object)"Energy");
            // The same codes 0..7 under PrimaryNonMetric carry kBTU instead of Wh. Only the table
            // type passed to FindRecord decides which unit a code gets.
            dataTable.Rows.Add((object)"Energy_kBTU_E-3", (object)2, (object)0, (object)0.001, (object)"kBTU", (object)"Energy");
            dataTable.Rows.Add((object)"Energy_kBTU_E-2", (object)2, (object)1, (object)0.01, (object)"kBTU", (object)"Energy");
            dataTable.Rows.Add((object)"Energy_kBTU_E-1", (object)2, (object)2, (object)0.1, (object)"kBTU", (object)"Energy");
            dataTable.Rows.Add((object)"Energy_kBTU_E+0", (object)2, (object)3, (object)1.0, (object)"kBTU", (object)"Energy");
            dataTable.Rows.Add((object)"Energy_kBTU_E+1", (object)2, (object)4, (object)10.0, (object)"kBTU", (object)"Energy");
            dataTable.Rows.Add((object)"Energy_kBTU_E+2", (object)2, (object)5, (object)100.0, (object)"kBTU", (object)"Energy");
            dataTable.Rows.Add((object)"Energy_kBTU_E+3", (object)2, (object)6, (object)1000.0, (object)"kBTU", (object)"Energy");
            dataTable.Rows.Add((object)"Energy_kBTU_E+4", (object)2, (object)7, (object)10000.0, (object)"kBTU", (object)"Energy");
            // kJ energy uses codes 8..15 with the same exponent pattern, (code & 7) - 3. Code 11
            // gives scale 1.0.
            dataTable.Rows.Add((object)"Energy_kJ_E-3", (object)1, (object)8, (object)0.001, (object)"kJ", (object)"Energy");
            dataTable.Rows.Add((object)"Energy_kJ_E-2", (object)1, (object)9, (object)0.01, (object)"kJ", (object)"Energy");
            dataTable.Rows.Add((object)"Energy_kJ_E-1", (object)1, (object)10, (object)0.1, (object)"kJ", (object)"Energy");
            dataTable.Rows.Add((object)"Energy_kJ_E+0", (object)1, (object)11, (object)1.0, (object)"kJ", (object)"Energy");
            dataTable.Rows.Add((object)"Energy_kJ_E+1", (object)1, (object)12, (object)10.0, (object)"kJ", (object)"Energy");
            dataTable.Rows.Add((object)"Energy_kJ_E+2", (object)1, (object)13, (object)100.0, (object)"kJ", (object)"Energy");
            dataTable.Rows.Add((object)"Energy_kJ_E+3", (object)1, (object)14, (object)1000.0, (object)"kJ", (object)"Energy");
            dataTable.Rows.Add((object)"Energy_kJ_E+4", (object)1, (object)15, (object)10000.0, (object)"kJ", (object)"Energy");
            // Volume in litres, codes 16..23. Code 19 gives scale 1.0, so a raw value of 250 reads
            // as 250 l.
            dataTable.Rows.Add((object)"Volume_l_E-3", (object)1, (object)16, (object)0.001, (object)"l", (object)"Volume");
            dataTable.Rows.Add((object)"Volume_l_E-2", (object)1, (object)17, (object)0.01, (object)"l", (object)"Volume");
            dataTable.Rows.Add((object)"Volume_l_E-1", (object)1, (object)18, (object)0.1, (object)"l", (object)"Volume");
            dataTable.Rows.Add((object)"Volume_l_E+0", (object)1, (object)19, (object)1.0, (object)"l", (object)"Volume");
            dataTable.Rows.Add((object)"Volume_l_E+1", (object)1, (object)20, (object)10.0, (object)"l", (object)"Volume");
            dataTable.Rows.Add((object)"Volume_l_E+2", (object)1, (object)21, (object)100.0, (object)"l", (object)"Volume");
            dataTable.Rows.Add((object)"Volume_l_E+3", (object)1, (object)22, (object)1000.0, (object)"l", (object)"Volume");
            dataTable.Rows.Add((object)"Volume_l_E+4", (object)1, (object)23, (object)10000.0, (object)"l", (object)"Volume");
            // Non-metric counterpart of the litre rows, with the same codes 16..23 under table
            // type 2.
            dataTable.Rows.Add((object)"Volume_USgal_E-3", (object)2, (object)16, (object)0.001, (object)"USgal", (object)"Volume");
            dataTable.Rows.Add((object)"Volume_USgal_E-2", (object)2, (object)17, (object)0.01, (object)"USgal", (object)"Volume");
            dataTable.Rows.Add((object)"Volume_USgal_E-1", (object)2, (object)18, (object)0.1, (object)"USgal", (object)"Volume");
            dataTable.Rows.Add((object)"Volume_USgal_E+0", (object)2, (object)19, (object)1.0, (object)"USgal", (object)"Volume");
            dataTable.Rows.Add((object)"Volume_USgal_E+1", (object)2, (object)20, (object)10.0, (object)"USgal", (object)"Volume");
            dataTable.Rows.Add((object)"Volume_USgal_E+2", (object)2, (object)21, (object)100.0, (object)"USgal", (object)"Volume");
            dataTable.Rows.Add((object)"Volume_USgal_E+3", (object)2, (object)22, (object)1000.0, (object)"USgal", (object)"Volume");
            dataTable.Rows.Add((object)"Volume_USgal_E+4", (object)2, (object)23, (object)10000.0, (object)"USgal", (object)"Volume");
            // Mass in kg, codes 24..31, with the same exponent pattern as the groups above.
            dataTable.Rows.Add((object)"Mass_kg_E-3", (object)1, (object)24, (object)0.001, (object)"kg", (object)"Mass");
            dataTable.Rows.Add((object)"Mass_kg_E-2", (object)1, (object)25, (object)0.01, (object)"kg", (object)"Mass");
            dataTable.Rows.Add((object)"Mass_kg_E-1", (object)1, (object)26, (object)0.1, (object)"kg", (object)"Mass");
            dataTable.Rows.Add((object)"Mass_kg_E+0", (object)1, (object)27, (object)1.0, (object)"kg", (object)"Mass");
            dataTable.Rows.Add((object)"Mass_kg_E+1", (object)1, (object)28, (object)10.0, (object)"kg", (object)"Mass");
            dataTable.Rows.Add((object)"Mass_kg_E+2", (object)1, (object)29, (object)100.0, (object)"kg", (object)"Mass");
            dataTable.Rows.Add((object)"Mass_kg_E+3", (object)1, (object)30, (object)1000.0, (object)"kg", (object)"Mass");
            dataTable.Rows.Add((object)"Mass_kg_E+4", (object)1, (object)31, (object)10000.0, (object)"kg", (object)"Mass");
            // Time-based rows change the unit instead of the exponent, so the scale stays 1.0 and
            // the unit column carries the step: code 32 is seconds, 33 minutes, 34 hours and 35
            // days.
            dataTable.Rows.Add((object)"OnTime_s", (object)1, (object)32, (object)1.0, (object)"s", (object)"On time");
            dataTable.Rows.Add((object)"OnTime_min", (object)1, (object)33, (object)1.0, (object)"min", (object)"On time");
            dataTable.Rows.Add((object)"OnTime_h", (object)1, (object)34, (object)1.0, (object)"h", (object)"On time");
            dataTable.Rows.Add((object)"OnTime_d", (object)1, (object)35, (object)1.0, (object)"d", (object)"On time");
            dataTable.Rows.Add((object)"OperatingTime_s", (object)1, (object)36, (object)1.0, (object)"s", (object)"Operating time");
            dataTable.Rows.Add((object)"OperatingTime_min", (object)1, (object)37, (object)1.0, (object)"min", (object)"Operating time");
            dataTable.Rows.Add((object)"OperatingTime_h", (object)1, (object)38, (object)1.0, (object)"h", (object)"Operating time");
            dataTable.Rows.Add((object)"OperatingTime_d", (object)1, (object)39, (object)1.0, (object)"d", (object)"Operating time");
            // Power in W, codes 40..47. Code 44 gives scale 10, so a raw value of 7 reads as 70 W.
            dataTable.Rows.Add((object)"Power_W_E-3", (object)1, (object)40, (object)0.001, (object)"W", (object)"Power");
            dataTable.Rows.Add((object)"Power_W_E-2", (object)1, (object)41, (object)0.01, (object)"W", (object)"Power");
            dataTable.Rows.Add((object)"Power_W_E-1", (object)1, (object)42, (object)0.1, (object)"W", (object)"Power");
            dataTable.Rows.Add((object)"Power_W_E+0", (object)1, (object)43, (object)1.0, (object)"W", (object)"Power");
            dataTable.Rows.Add((object)"Power_W_E+1", (object)1, (object)44, (object)10.0, (object)"W", (object)"Power");
            dataTable.Rows.Add((object)"Power_W_E+2", (object)1, (object)45, (object)100.0, (object)"W", (object)"Power");
            dataTable.Rows.Add((object)"Power_W_E+3", (object)1, (object)46, (object)1000.0, (object)"W", (object)"Power");
            dataTable.Rows.Add((object)"Power_W_E+4", (object)1, (object)47, (object)10000.0, (object)"W", (object)"Power");
            // Non-metric power under table type 2, with the same codes 40..47 as the W rows.
            dataTable.Rows.Add((object)"Power_mBTU/s_E-3", (object)2, (object)40, (object)0.001, (object)"mBTU", (object)"Power");
            dataTable.Rows.Add((object)"Power_mBTU/s_E-2", (object)2, (object)41, (object)0.01, (object)"mBTU", (object)"Power");
            dataTable.Rows.Add((object)"Power_mBTU/s_E-1", (object)2, (object)42, (object)0.1, (object)"mBTU", (object)"Power");
            dataTable.Rows.Add((object)"Power_mBTU/s_E+0", (object)2, (object)43, (object)1.0, (object)"mBTU", (object)"Power");
            dataTable.Rows.Add((object)"Power_mBTU/s_E+1", (object)2, (object)44, (object)10.0, (object)"mBTU", (object)"Power");
            dataTable.Rows.Add((object)"Power_mBTU/s_E+2", (object)2, (object)45, (object)100.0, (object)"mBTU", (object)"Power");
            dataTable.Rows.Add((object)"Power_mBTU/s_E+3", (object)2, (object)46, (object)1000.0, (object)"mBTU", (object)"Power");
            dataTable.Rows.Add((object)"Power_mBTU/s_E+4", (object)2, (object)47, (object)10000.0, (object)"mBTU", (object)"Power");
            // Power in kJ/h, codes 48..55, with the same exponent pattern.
            dataTable.Rows.Add((object)"Power_kJ/h_E-3", (object)1, (object)48, (object)0.001, (object)"kJ/h", (object)"Power");
            dataTable.Rows.Add((object)"Power_kJ/h_E-2", (object)1, (object)49, (object)0.01, (object)"kJ/h", (object)"Power");
            dataTable.Rows.Add((object)"Power_kJ/h_E-1", (object)1, (object)50, (object)0.1, (object)"kJ/h", (object)"Power");
            dataTable.Rows.Add((object)"Power_kJ/h_E+0", (object)1, (object)51, (object)1.0, (object)"kJ/h", (object)"Power");
            dataTable.Rows.Add((object)"Power_kJ/h_E+1", (object)1, (object)52, (object)10.0, (object)"kJ/h", (object)"Power");
            dataTable.Rows.Add((object)"Power_kJ/h_E+2", (object)1, (object)53, (object)100.0, (object)"kJ/h", (object)"Power");
            dataTable.Rows.Add((object)"Power_kJ/h_E+3", (object)1, (object)54, (object)1000.0, (object)"kJ/h", (object)"Power");
            dataTable.Rows.Add((object)"Power_kJ/h_E+4", (object)1, (object)55, (object)10000.0, (object)"kJ/h", (object)"Power");
            // Volume flow in l/h, codes 56..63.
            dataTable.Rows.Add((object)"VolumeFlow_l/h_E-3", (object)1, (object)56, (object)0.001, (object)"l/h", (object)"Volume flow");
            dataTable.Rows.Add((object)"VolumeFlow_l/h_E-2", (object)1, (object)57, (object)0.01, (object)"l/h", (object)"Volume flow");
            dataTable.Rows.Add((object)"VolumeFlow_l/h_E-1", (object)1, (object)58, (object)0.1, (object)"l/h", (object)"Volume flow");
            dataTable.Rows.Add((object)"VolumeFlow_l/h_E+0", (object)1, (object)59, (object)1.0, (object)"l/h", (object)"Volume flow");
            dataTable.Rows.Add((object)"VolumeFlow_l/h_E+1", (object)1, (object)60, (object)10.0, (object)"l/h", (object)"Volume flow");
            dataTable.Rows.Add((object)"VolumeFlow_l/h_E+2", (object)1, (object)61, (object)100.0, (object)"l/h", (object)"Volume flow");
            dataTable.Rows.Add((object)"VolumeFlow_l/h_E+3", (object)1, (object)62, (object)1000.0, (object)"l/h", (object)"Volume flow");
            dataTable.Rows.Add((object)"VolumeFlow_l/h_E+4", (object)1, (object)63, (object)10000.0, (object)"l/h", (object)"Volume flow");
            // These flow groups start one decade lower than the groups above: the exponent is
            // (code & 7) - 4. Code 64 gives 0.0001 and code 71 gives 1000.
            dataTable.Rows.Add((object)"VolumeFlow_l/min_E-4", (object)1, (object)64, (object)0.0001, (object)"l/min", (object)"Volume flow ext.");
            dataTable.Rows.Add((object)"VolumeFlow_l/min_E-3", (object)1, (object)65, (object)0.001, (object)"l/min", (object)"Volume flow ext.");
            dataTable.Rows.Add((object)"VolumeFlow_l/min_E-2", (object)1, (object)66, (object)0.01, (object)"l/min", (object)"Volume flow ext.");
            dataTable.Rows.Add((object)"VolumeFlow_l/min_E-1", (object)1, (object)67, (object)0.1, (object)"l/min", (object)"Volume flow ext.");
            dataTable.Rows.Add((object)"VolumeFlow_l/min_E+0", (object)1, (object)68, (object)1.0, (object)"l/min", (object)"Volume flow ext.");
            dataTable.Rows.Add((object)"VolumeFlow_l/min_E+1", (object)1, (object)69, (object)10.0, (object)"l/min", (object)"Volume flow ext.");
            dataTable.Rows.Add((object)"VolumeFlow_l/min_E+2", (object)1, (object)70, (object)100.0, (object)"l/min", (object)"Volume flow ext.");
            dataTable.Rows.Add((object)"VolumeFlow_l/min_E+3", (object)1, (object)71, (object)1000.0, (object)"l/min", (object)"Volume flow ext.");
            dataTable.Rows.Add((object)"VolumeFlow_USgal/min_E-4", (object)2, (object)64, (object)0.0001, (object)"USgal/min", (object)"Volume flow ext.");
            dataTable.Rows.Add((object)"VolumeFlow_USgal/min_E-3", (object)2, (object)65, (object)0.001, (object)"USgal/min", (object)"Volume flow ext.");
            dataTable.Rows.Add((object)"VolumeFlow_USgal/min_E-2", (object)2, (object)66, (object)0.01, (object)"USgal/min", (object)"Volume flow ext.");
            dataTable.Rows.Add((object)"VolumeFlow_USgal/min_E-1", (object)2, (object)67, (object)0.1, (object)"USgal/min", (object)"Volume flow ext.");
            dataTable.Rows.Add((object)"VolumeFlow_USgal/min_E+0", (object)2, (object)68, (object)1.0, (object)"USgal/min", (object)"Volume flow ext.");
            dataTable.Rows.Add((object)"VolumeFlow_USgal/min_E+1", (object)2, (object)69, (object)10.0, (object)"USgal/min", (object)"Volume flow ext.");
            dataTable.Rows.Add((object)"VolumeFlow_USgal/min_E+2", (object)2, (object)70, (object)100.0, (object)"USgal/min", (object)"Volume flow ext.");
            dataTable.Rows.Add((object)"VolumeFlow_USgal/min_E+3", (object)2, (object)71, (object)1000.0, (object)"USgal/min", (object)"Volume flow ext.");
            // ml/s returns to the (code & 7) - 3 pattern, so code 72 gives 0.001 and code 79 gives
            // 10000.
            dataTable.Rows.Add((object)"VolumeFlow_ml/s_E-3", (object)1, (object)72, (object)0.001, (object)"ml/s", (object)"Volume flow ext.");
            dataTable.Rows.Add((object)"VolumeFlow_ml/s_E-2", (object)1, (object)73, (object)0.01, (object)"ml/s", (object)"Volume flow ext.");
            dataTable.Rows.Add((object)"VolumeFlow_ml/s_E-1", (object)1, (object)74, (object)0.1, (object)"ml/s", (object)"Volume flow ext.");
            dataTable.Rows.Add((object)"VolumeFlow_ml/s_E+0", (object)1, (object)75, (object)1.0, (object)"ml/s", (object)"Volume flow ext.");
            dataTable.Rows.Add((object)"VolumeFlow_ml/s_E+1", (object)1, (object)76, (object)10.0, (object)"ml/s", (object)"Volume flow ext.");
            dataTable.Rows.Add((object)"VolumeFlow_ml/s_E+2", (object)1, (object)77, (object)100.0, (object)"ml/s", (object)"Volume flow ext.");
            dataTable.Rows.Add((object)"VolumeFlow_ml/s_E+3", (object)1, (object)78, (object)1000.0, (object)"ml/s", (object)"Volume flow ext.");
            dataTable.Rows.Add((object)"VolumeFlow_ml/s_E+4", (object)1, (object)79, (object)10000.0, (object)"ml/s", (object)"Volume flow ext.");
            // Mass flow in kg/h, codes 80..87.
            dataTable.Rows.Add((object)"MassFlow_kg/h_E-3", (object)1, (object)80, (object)0.001, (object)"kg/h", (object)"Mass flow");
            dataTable.Rows.Add((object)"MassFlow_kg/h_E-2", (object)1, (object)81, (object)0.01, (object)"kg/h", (object)"Mass flow");
            dataTable.Rows.Add((object)"MassFlow_kg/h_E-1", (object)1, (object)82, (object)0.1, (object)"kg/h", (object)"Mass flow");
            dataTable.Rows.Add((object)"MassFlow_kg/h_E+0", (object)1, (object)83, (object)1.0, (object)"kg/h", (object)"Mass flow");
            dataTable.Rows.Add((object)"MassFlow_kg/h_E+1", (object)1, (object)84, (object)10.0, (object)"kg/h", (object)"Mass flow");
            dataTable.Rows.Add((object)"MassFlow_kg/h_E+2", (object)1, (object)85, (object)100.0, (object)"kg/h", (object)"Mass flow");
            dataTable.Rows.Add((object)"MassFlow_kg/h_E+3", (object)1, (object)86, (object)1000.0, (object)"kg/h", (object)"Mass flow");
            dataTable.Rows.Add((object)"MassFlow_kg/h_E+4", (object)1, (object)87, (object)10000.0, (object)"kg/h", (object)"Mass flow");
            // Temperature groups span four codes, so the exponent is (code & 3) - 3. Code 90 gives
            // 0.1, so a raw value of 655 reads as 65.5 °C.
            dataTable.Rows.Add((object)"TemparatureFlow_°C_E-3", (object)1, (object)88, (object)0.001, (object)"°C", (object)"Temperature flow");
            dataTable.Rows.Add((object)"TemparatureFlow_°C_E-2", (object)1, (object)89, (object)0.01, (object)"°C", (object)"Temperature flow");
            dataTable.Rows.Add((object)"TemparatureFlow_°C_E-1", (object)1, (object)90, (object)0.1, (object)"°C", (object)"Temperature flow");
            dataTable.Rows.Add((object)"TemparatureFlow_°C_E+0", (object)1, (object)91, (object)1.0, (object)"°C", (object)"Temperature flow");
            // Fahrenheit counterparts under table type 2, with the same codes 88..91.
            dataTable.Rows.Add((object)"TemparatureFlow_°F_E-3", (object)2, (object)88, (object)0.001, (object)"°F", (object)"Temperature flow");
            dataTable.Rows.Add((object)"TemparatureFlow_°F_E-2", (object)2, (object)89, (object)0.01, (object)"°F", (object)"Temperature flow");
            dataTable.Rows.Add((object)"TemparatureFlow_°F_E-1", (object)2, (object)90, (object)0.1, (object)"°F", (object)"Temperature flow");
            dataTable.Rows.Add((object)"TemparatureFlow_°F_E+0", (object)2, (object)91, (object)1.0, (object)"°F", (object)"Temperature flow");
            // Return temperature, codes 92..95, with the same four-step pattern.
            dataTable.Rows.Add((object)"TemparatureReturn_°C_E-3", (object)1, (object)92, (object)0.001, (object)"°C", (object)"Temperature return");
            dataTable.Rows.Add((object)"TemparatureReturn_°C_E-2", (object)1, (object)93, (object)0.01, (object)"°C", (object)"Temperature return");
            dataTable.Rows.Add((object)"TemparatureReturn_°C_E-1", (object)1, (object)94, (object)0.1, (object)"°C", (object)"Temperature return");
            dataTable.Rows.Add((object)"TemparatureReturn_°C_E+0", (object)1, (object)95, (object)1.0, (object)"°C", (object)"Temperature return");
            dataTable.Rows.Add((object)"TemparatureReturn_°F_E-3", (object)2, (object)92, (object)0.001, (object)"°F", (object)"Temperature return");
            dataTable.Rows.Add((object)"TemparatureReturn_°F_E-2", (object)2, (object)93, (object)0.01, (object)"°F", (object)"Temperature return");
            dataTable.Rows.Add((object)"TemparatureReturn_°F_E-1", (object)2, (object)94, (object)0.1, (object)"°F", (object)"Temperature return");
            dataTable.Rows.Add((object)"TemparatureReturn_°F_E+0", (object)2, (object)95, (object)1.0, (object)"°F", (object)"Temperature return");
            // Temperature difference in mK starts at exponent zero: the exponent is code & 3. Code
            // 97 gives 10, so a raw value of 12 reads as 120 mK.
            dataTable.Rows.Add((object)"TemparatureDiff_mK_E+0", (object)1, (object)96, (object)1.0, (object)"mK", (object)"Temperature difference");
            dataTable.Rows.Add((object)"TemparatureDiff_mK_E+1", (object)1, (object)97, (object)10.0, (object)"mK", (object)"Temperature difference");
            dataTable.Rows.Add((object)"TemparatureDiff_mK_E+2", (object)1, (object)98, (object)100.0, (object)"mK", (object)"Temperature difference");
            dataTable.Rows.Add((object)"TemparatureDiff_mK_E+3", (object)1, (object)99, (object)1000.0, (object)"mK", (object)"Temperature difference");
            // The Fahrenheit difference rows under table type 2 use the (code & 3) - 3 pattern
            // instead, unlike the mK rows with the same codes.
            dataTable.Rows.Add((object)"TemparatureDiff_°F_E-3", (object)2, (object)96, (object)0.001, (object)"°F", (object)"Temperature difference");
            dataTable.Rows.Add((object)"TemparatureDiff_°F_E-2", (object)2, (object)97, (object)0.01, (object)"°F", (object)"Temperature difference");
            dataTable.Rows.Add((object)"TemparatureDiff_°F_E-1", (object)2, (object)98, (object)0.1, (object)"°F", (object)"Temperature difference");
            dataTable.Rows.Add((object)"TemparatureDiff_°F_E+0", (object)2, (object)99, (object)1.0, (object)"°F", (object)"Temperature difference");
            // External temperature, codes 100..103, with exponent (code & 3) - 3.
            dataTable.Rows.Add((object)"TemparatureExternal_C_E-3", (object)1, (object)100, (object)0.001, (object)"°C", (object)"Temperature external");
            dataTable.Rows.Add((object)"TemparatureExternal_C_E-2", (object)1, (object)101, (object)0.01, (object)"°C", (object)"Temperature external");
            dataTable.Rows.Add((object)"TemparatureExternal_C_E-1", (object)1, (object)102, (object)0.1, (object)"°C", (object)"Temperature external");
            dataTable.Rows.Add((object)"TemparatureExternal_C_E+0", (object)1, (object)103, (object)1.0, (object)"°C", (object)"Temperature external");
            // Pressure in bar, codes 104..107, with exponent (code & 3) - 3.
            dataTable.Rows.Add((object)"Pressure_bar_E-3", (object)1, (object)104, (object)0.001, (object)"bar", (object)"Pressure");
            dataTable.Rows.Add((object)"Pressure_bar_E-2", (object)1, (object)105, (object)0.01, (object)"bar", (object)"Pressure");
            dataTable.Rows.Add((object)"Pressure_bar_E-1", (object)1, (object)106, (object)0.1, (object)"bar", (object)"Pressure");
            dataTable.Rows.Add((object)"Pressure_bar_E+0", (object)1, (object)107, (object)1.0, (object)"bar", (object)"Pressure");
            // For the date rows the Scaler column holds 2 or 4, paired with the type letter G or F
            // in Unit, rather than a power of ten. Multiplying a reading by this value would not
            // give a scaled quantity.
            dataTable.Rows.Add((object)"TimePointDate", (object)1, (object)108, (object)2, (object)"G", (object)"Time point date actual or associated with a storage number/function (type G)");
            dataTable.Rows.Add((object)"TimePointDateTime", (object)1, (object)109, (object)4, (object)"F", (object)"Time point date and time actual or associated with a storage number/function (type F)");
            dataTable.Rows.Add((object)"UnitsForHCA", (object)1, (object)110, (object)1.0, (object)"", (object)"units for H.C.A.");
            // Marker rows from here on carry scaler 0 and an empty unit. They name a code's role
            // rather than a measured quantity.
            dataTable.Rows.Add((object)"ThirdExtension", (object)1, (object)111, (object)0, (object)"", (object)"Third VIF extension table");
            // Duration rows step the unit with the code (s, min, h, d) and keep scale 1.0, like
            // the on-time rows.
            dataTable.Rows.Add((object)"AveragingDuration_s", (object)1, (object)112, (object)1.0, (object)"s", (object)"Averaging duration");
            dataTable.Rows.Add((object)"AveragingDuration_min", (object)1, (object)113, (object)1.0, (object)"min", (object)"Averaging duration");
            dataTable.Rows.Add((object)"AveragingDuration_h", (object)1, (object)114, (object)1.0, (object)"h", (object)"Averaging duration");
            dataTable.Rows.Add((object)"AveragingDuration_d", (object)1, (object)115, (object)1.0, (object)"d", (object)"Averaging duration");
            dataTable.Rows.Add((object)"ActualityDuration_s", (object)1, (object)116, (object)1.0, (object)"s", (object)"Actuality duration");
            dataTable.Rows.Add((object)"ActualityDuration_min", (object)1, (object)117, (object)1.0, (object)"min", (object)"Actuality duration");
            dataTable.Rows.Add((object)"ActualityDuration_h", (object)1, (object)118, (object)1.0, (object)"h", (object)"Actuality duration");
            dataTable.Rows.Add((object)"ActualityDuration_d", (object)1, (object)119, (object)1.0, (object)"d", (object)"Actuality duration");
            dataTable.Rows.Add((object)"FabricationNumber", (object)1, (object)120, (object)0, (object)"", (object)"Fabrication number");
            dataTable.Rows.Add((object)"Identification", (object)1, (object)121, (object)0, (object)"", (object)"Identification");
            dataTable.Rows.Add((object)"Address", (object)1, (object)122, (object)0, (object)"", (object)"Address");
            // This row stores its code above 127, so the code lookup finds it by the whole byte.
            dataTable.Rows.Add((object)"Use_Alternate_Extension", (object)1, (object)251, (object)0, (object)"", (object)"First VIF extension table");
            dataTable.Rows.Add((object)"Use_Plaintext", (object)1, (object)124, (object)0, (object)"", (object)"VIF in following string (first byte is length)");
            // Stored above 127 like Use_Alternate_Extension.
            dataTable.Rows.Add((object)"Use_Main_Extension", (object)1, (object)253, (object)0, (object)"", (object)"Second VIF extension table");
            dataTable.Rows.Add((object)"Any_VIF", (object)1, (object)126, (object)0, (object)"", (object)"Used for readout selection of all VIF's");
            dataTable.Rows.Add((object)"Man_Specific", (object)1, (object)127, (object)0, (object)"", (object)"VIFE's and data of this block are manufacturer specific");
            // MainExtension (table type 3) rows start again at code 0. Codes here overlap Primary
            // codes but are kept apart by table type. Credit and debit each span four codes with
            // exponent (code & 3) - 3.
            dataTable.Rows.Add((object)"Credit_E-3", (object)3, (object)0, (object)0.001, (object)"Currency", (object)"Credit of the nominal local legal currency units");
            dataTable.Rows.Add((object)"Credit_E-2", (object)3, (object)1, (object)0.01, (object)"Currency", (object)"Credit of the nominal local legal currency units");
            dataTable.Rows.Add((object)"Credit_E-1", (object)3, (object)2, (object)0.1, (object)"Currency", (object)"Credit of the nominal local legal currency units");
            dataTable.Rows.Add((object)"Credit_E+0", (object)3, (object)3, (object)1.0, (object)"Currency", (object)"Credit of the nominal local legal currency units");
            dataTable.Rows.Add((object)"Debit_E-3", (object)3, (object)4, (object)0.001, (object)"Currency", (object)"Debit of the nominal local legal currency units");
            dataTable.Rows.Add((object)"Debit_E-2", (object)3, (object)5, (object)0.01, (object)"Currency", (object)"Debit of the nominal local legal currency units");
            dataTable.Rows.Add((object)"Debit_E-1", (object)3, (object)6, (object)0.1, (object)"Currency", (object)"Debit of the nominal local legal currency units");
            dataTable.Rows.Add((object)"Debit_E+0", (object)3, (object)7, (object)1.0, (object)"Currency", (object)"Debit of the nominal local legal currency units");
            // Scale 1.0 with a count unit: the value is used as read.
            dataTable.Rows.Add((object)"AccessNumber", (object)3, (object)8, (object)1.0, (object)"count", (object)"Access number (transmission count)");
            dataTable.Rows.Add((object)"DeviceType", (object)3, (object)9, (object)0, (object)"", (object)"Device type");
            dataTable.Rows.Add((object)"Manufacturer", (object)3, (object)10, (object)0, (object)"", (object)"Manufacturer");
            dataTable.Rows.Add((object)"ParameterSetIdentification", (object)3, (object)11, (object)0, (object)"", (object)"Parameter set identification");
            dataTable.Rows.Add((object)"ModelVersion", (object)3, (object)12, (object)0, (object)"", (object)"Model/Version");
            dataTable.Rows.Add((object)"HardwareVersion", (object)3, (object)13, (object)0, (object)"", (object)"Hardware version number");
            dataTable.Rows.Add((object)"Metrology", (object)3, (object)14, (object)0, (object)"", (object)"Metrology (firmware) version number");
            dataTable.Rows.Add((object)"OtherSoftwareVersion", (object)3, (object)15, (object)0, (object)"", (object)"Other software version number");
            dataTable.Rows.Add((object)"CustomerLocation", (object)3, (object)16, (object)0, (object)"", (object)"Customer location");
            dataTable.Rows.Add((object)"Customer", (object)3, (object)17, (object)0, (object)"", (object)"Customer");
            dataTable.Rows.Add((object)"AccessCodeUser", (object)3, (object)18, (object)0, (object)"", (object)"Access code user");
            dataTable.Rows.Add((object)"AccessCodeOperator", (object)3, (object)19, (object)0, (object)"", (object)"Access code operator");
            dataTable.Rows.Add((object)"AccessCodeSystemOperator", (object)3, (object)20, (object)0, (object)"", (object)"Access code system operator");
            dataTable.Rows.Add((object)"AccessCodeDeveloper", (object)3, (object)21, (object)0, (object)"", (object)"Access code developer");
            dataTable.Rows.Add((object)"Password", (object)3, (object)22, (object)0, (object)"", (object)"Password");
            dataTable.Rows.Add((object)"ErrorFlags", (object)3, (object)23, (object)0, (object)"", (object)"Error flags (binary) (device type spcific");
            dataTable.Rows.Add((object)"ErrorMask", (object)3, (object)24, (object)0, (object)"", (object)"Error mask");
            dataTable.Rows.Add((object)"DigitalOutput", (object)3, (object)26, (object)0, (object)"", (object)"Digital output (binary)");
            dataTable.Rows.Add((object)"DigitalInput", (object)3, (object)27, (object)0, (object)"", (object)"Digital input (binary)");
            dataTable.Rows.Add((object)"BaudRate", (object)3, (object)28, (object)0, (object)"baud", (object)"Baud rate");
            dataTable.Rows.Add((object)"ResponseDelayTime", (object)3, (object)29, (object)1.0, (object)"bittimes", (object)"Response delay times");
            dataTable.Rows.Add((object)"Retry", (object)3, (object)30, (object)1.0, (object)"", (object)"Retry");
            dataTable.Rows.Add((object)"RemoteControl", (object)3, (object)31, (object)0, (object)"", (object)"Remote control (device specific)");
            // Storage numbers and sizes use '#' as the unit and scale 1.0.
            dataTable.Rows.Add((object)"StorageNumberFirst", (object)3, (object)32, (object)1.0, (object)"#", (object)"First storage number for cyclic storage");
            dataTable.Rows.Add((object)"StorageNumberLast", (object)3, (object)33, (object)1.0, (object)"#", (object)"Last storage number for cyclic storage");
            dataTable.Rows.Add((object)"StorageBlockSize", (object)3, (object)34, (object)1.0, (object)"#", (object)"Size of storage block");
            // Interval rows step the unit with the code, from seconds at 36 to years at 41.
            dataTable.Rows.Add((object)"StorageInterval_s", (object)3, (object)36, (object)1.0, (object)"s", (object)"Storage interval");
            dataTable.Rows.Add((object)"StorageInterval_min", (object)3, (object)37, (object)1.0, (object)"min", (object)"Storage interval");
            dataTable.Rows.Add((object)"StorageInterval_h", (object)3, (object)38, (object)1.0, (object)"h", (object)"Storage interval");
            dataTable.Rows.Add((object)"StorageInterval_d", (object)3, (object)39, (object)1.0, (object)"d", (object)"Storage interval");
            dataTable.Rows.Add((object)"StorageInterval_month", (object)3, (object)40, (object)1.0, (object)"month", (object)"Storage interval");
            dataTable.Rows.Add((object)"StorageInterval_year", (object)3, (object)41, (object)1.0, (object)"year", (object)"Storage interval");
            dataTable.Rows.Add((object)"TimePointSecond", (object)3, (object)43, (object)1.0, (object)"s", (object)"Time point second (0..59)");
            dataTable.Rows.Add((object)"DurationSinceLastReadout_s", (object)3, (object)44, (object)1.0, (object)"s", (object)"Duration since last readout");
            dataTable.Rows.Add((object)"DurationSinceLastReadout_min", (object)3, (object)45, (object)1.0, (object)"min", (object)"Duration since last readout");
            dataTable.Rows.Add((object)"DurationSinceLastReadout_h", (object)3, (object)46, (object)1.0, (object)"h", (object)"Duration since last readout");
            dataTable.Rows.Add((object)"DurationSinceLastReadout_d", (object)3, (object)47, (object)1.0, (object)"d", (object)"Duration since last readout");
            // These four rows share code 48 under the same table type. They differ only in the
            // number held in Scaler and the type letter. A code lookup returns just one of them,
            // so the rest are reachable only by name.
            dataTable.Rows.Add((object)"TariffStartDate", (object)3, (object)48, (object)2, (object)"G", (object)"Start date of tariff (type G)");
            dataTable.Rows.Add((object)"TariffStartDateTime", (object)3, (object)48, (object)4, (object)"F", (object)"Start date and time of tariff (type F)");
            dataTable.Rows.Add((object)"TariffStartTimeExtended", (object)3, (object)48, (object)3, (object)"J", (object)"Extended Start date of tariff (type F)");
            dataTable.Rows.Add((object)"TariffStartDateTimeExtended", (object)3, (object)48, (object)6, (object)"I", (object)"Extended Start date and time of tariff (type F)");
            // Tariff duration and period rows step the unit with the code and keep scale 1.0.
            dataTable.Rows.Add((object)"TariffDuration_min", (object)3, (object)49, (object)1.0, (object)"min", (object)"Duration of tariff");
            dataTable.Rows.Add((object)"TariffDuration_h", (object)3, (object)50, (object)1.0, (object)"h", (object)"Duration of tariff");
            dataTable.Rows.Add((object)"TariffDuration_d", (object)3, (object)51, (object)1.0, (object)"d", (object)"Duration of tariff");
            dataTable.Rows.Add((object)"TariffPeriod_s", (object)3, (object)52, (object)1.0, (object)"s", (object)"Period of tariff");
            dataTable.Rows.Add((object)"TariffPeriod_min", (object)3, (object)53, (object)1.0, (object)"min", (object)"Period of tariff");
            dataTable.Rows.Add((object)"TariffPeriod_h", (object)3, (object)54, (object)1.0, (object)"h", (object)"Period of tariff");
            dataTable.Rows.Add((object)"TariffPeeriod_d", (object)3, (object)55, (object)1.0, (object)"d", (object)"period of tariff");
            dataTable.Rows.Add((object)"TariffPeeriod_month", (object)3, (object)56, (object)1.0, (object)"month", (object)"period of tariff");
            dataTable.Rows.Add((object)"TariffPeeriod_year", (object)3, (object)57, (object)1.0, (object)"year", (object)"period of tariff");
            dataTable.Rows.Add((object)"Dimensionless", (object)3, (object)58, (object)1.0, (object)"", (object)"Dimensionless / no VIF");
            // Voltage spans sixteen codes: the exponent is (code & 15) - 9. Code 64 gives 1E-09
            // and code 73 gives 1.0, so a raw value of 230 with code 73 reads as 230 V.
            dataTable.Rows.Add((object)"Voltage_V_E-9", (object)3, (object)64, (object)1E-09, (object)"V", (object)"Voltage");
            dataTable.Rows.Add((object)"Voltage_V_E-8", (object)3, (object)65, (object)1E-08, (object)"V", (object)"Voltage");
            dataTable.Rows.Add((object)"Voltage_V_E-7", (object)3, (object)66, (object)1E-07, (object)"V", (object)"Voltage");
            dataTable.Rows.Add((object)"Voltage_V_E-6", (object)3, (object)67, (object)1E-06, (object)"V", (object)"Voltage");
            dataTable.Rows.Add((object)"Voltage_V_E-5", (object)3, (object)68, (object)1E-05, (object)"V", (object)"Voltage");
            dataTable.Rows.Add((object)"Voltage_V_E-4", (object)3, (object)69, (object)0.0001, (object)"V", (object)"Voltage");
            dataTable.Rows.Add((object)"Voltage_V_E-3", (object)3, (object)70, (object)0.001, (object)"V", (object)"Voltage");
            dataTable.Rows.Add((object)"Voltage_V_E-2", (object)3, (object)71, (object)0.01, (object)"V", (object)"Voltage");
            dataTable.Rows.Add((object)"Voltage_V_E-1", (object)3, (object)72, (object)0.1, (object)"V", (object)"Voltage");
            dataTable.Rows.Add((object)"Voltage_V_E+0", (object)3, (object)73, (object)1.0, (object)"V", (object)"Voltage");
            dataTable.Rows.Add((object)"Voltage_V_E+1", (object)3, (object)74, (object)10.0, (object)"V", (object)"Voltage");
            dataTable.Rows.Add((object)"Voltage_V_E+2", (object)3, (object)75, (object)100.0, (object)"V", (object)"Voltage");
            dataTable.Rows.Add((object)"Voltage_V_E+3", (object)3, (object)76, (object)1000.0, (object)"V", (object)"Voltage");
            dataTable.Rows.Add((object)"Voltage_V_E+4", (object)3, (object)77, (object)10000.0, (object)"V", (object)"Voltage");
            dataTable.Rows.Add((object)"Voltage_V_E+5", (object)3, (object)78, (object)100000.0, (object)"V", (object)"Voltage");
            dataTable.Rows.Add((object)"Voltage_V_E+6", (object)3, (object)79, (object)1000000.0, (object)"V", (object)"Voltage");
            // Current spans sixteen codes with exponent (code & 15) - 12. Code 89 gives 0.001, so
            // a raw value of 1500 reads as 1.5 A.
            dataTable.Rows.Add((object)"Current_A_E-12", (object)3, (object)80, (object)1E-12, (object)"A", (object)"Current");
            dataTable.Rows.Add((object)"Current_A_E-11", (object)3, (object)81, (object)1E-11, (object)"A", (object)"Current");
            dataTable.Rows.Add((object)"Current_A_E-10", (object)3, (object)82, (object)1E-10, (object)"A", (object)"Current");
            dataTable.Rows.Add((object)"Current_A_E-9", (object)3, (object)83, (object)1E-09, (object)"A", (object)"Current");
            dataTable.Rows.Add((object)"Current_A_E-8", (object)3, (object)84, (object)1E-08, (object)"A", (object)"Current");
            dataTable.Rows.Add((object)"Current_A_E-7", (object)3, (object)85, (object)1E-07, (object)"A", (object)"Current");
            dataTable.Rows.Add((object)"Current_A_E-6", (object)3, (object)86, (object)1E-06, (object)"A", (object)"Current");
            dataTable.Rows.Add((object)"Current_A_E-5", (object)3, (object)87, (object)1E-05, (object)"A", (object)"Current");
            dataTable.Rows.Add((object)"Current_A_E-4", (object)3, (object)88, (object)0.0001, (object)"A", (object)"Current");
            dataTable.Rows.Add((object)"Current_A_E-3", (object)3, (object)89, (object)0.001, (object)"A", (object)"Current");
            dataTable.Rows.Add((object)"Current_A_E-2", (object)3, (object)90, (object)0.01, (object)"A", (object)"Current");
            dataTable.Rows.Add((object)"Current_A_E-1", (object)3, (object)91, (object)0.1, (object)"A", (object)"Current");
            dataTable.Rows.Add((object)"Current_A_E+0", (object)3, (object)92, (object)1.0, (object)"A", (object)"Current");
            dataTable.Rows.Add((object)"Current_A_E+1", (object)3, (object)93, (object)10.0, (object)"A", (object)"Current");
            dataTable.Rows.Add((object)"Current_A_E+2", (object)3, (object)94, (object)100.0, (object)"A", (object)"Current");
            dataTable.Rows.Add((object)"Current_A_E+3", (object)3, (object)95, (object)1000.0, (object)"A", (object)"Current");
            dataTable.Rows.Add((object)"ResetCounter", (object)3, (object)96, (object)0, (object)"", (object)"Reset counter");
            dataTable.Rows.Add((object)"CummulationCounter", (object)3, (object)97, (object)0, (object)"", (object)"Cummulation counter");
            dataTable.Rows.Add((object)"ControlSignal", (object)3, (object)98, (object)0, (object)"", (object)"Control signal");
            dataTable.Rows.Add((object)"WeekDay", (object)3, (object)99, (object)0, (object)"weekday", (object)"Day of week");
            dataTable.Rows.Add((object)"WeekNumber", (object)3, (object)100, (object)1.0, (object)"#", (object)"Week number");
            dataTable.Rows.Add((object)"TimePointDayChange", (object)3, (object)101, (object)0, (object)"", (object)"Time point of day change");
            dataTable.Rows.Add((object)"ParametrActivationState", (object)3, (object)102, (object)0, (object)"", (object)"State of parameter activation");
            dataTable.Rows.Add((object)"SpecialSupplierInformation", (object)3, (object)103, (object)0, (object)"", (object)"Special supplier information");
            // Cumulation and battery durations step the unit with the code, from hours upward.
            dataTable.Rows.Add((object)"DurationSinceLastCumulation_h", (object)3, (object)104, (object)1.0, (object)"h", (object)"Duration since last cumulation");
            dataTable.Rows.Add((object)"DurationSinceLastCumulation_d", (object)3, (object)105, (object)1.0, (object)"d", (object)"Duration since last cumulation");
            dataTable.Rows.Add((object)"DurationSinceLastCumulation_month", (object)3, (object)106, (object)1.0, (object)"month", (object)"Duration since last cumulation");
            dataTable.Rows.Add((object)"DurationSinceLastCumulation_year", (object)3, (object)107, (object)1.0, (object)"year", (object)"Duration since last cumulation");
            dataTable.Rows.Add((object)"BatteryOperatingTime_h", (object)3, (object)108, (object)1.0, (object)"h", (object)"Battery operating time");
            dataTable.Rows.Add((object)"BatteryOperatingTime_d", (object)3, (object)109, (object)1.0, (object)"d", (object)"Battery operating time");
            dataTable.Rows.Add((object)"BatteryOperatingTime_month", (object)3, (object)110, (object)1.0, (object)"month", (object)"Battery operating time");
            dataTable.Rows.Add((object)"BatteryOperatingTime_year", (object)3, (object)111, (object)1.0, (object)"year", (object)"Battery operating time");
            dataTable.Rows.Add((object)"TimePointBatteryChange", (object)3, (object)112, (object)0, (object)"", (object)"Date and time point of battery change");
            dataTable.Rows.Add((object)"DayLightSaving", (object)3, (object)114, (object)0, (object)"", (object)"Day light saving (beginning, ending, deviation)");
            dataTable.Rows.Add((object)"ListeningWindow", (object)3, (object)115, (object)0, (object)"", (object)"Listening window management");
            dataTable.Rows.Add((object)"BatteryLifeTimeRemaining_d", (object)3, (object)116, (object)1.0, (object)"d", (object)"Remaining battery lif time");
            dataTable.Rows.Add((object)"StopCounter", (object)3, (object)117, (object)1.0, (object)"#", (object)"Times the meter was stopped");
            // AlternateExtension (table type 4) codes reuse numbers from the other tables. Only
            // the table type keeps them apart.
            dataTable.Rows.Add((object)"Energy_MWh_E-1", (object)4, (object)0, (object)0.1, (object)"MWh", (object)"Energy");
            dataTable.Rows.Add((object)"Energy_MWh_E+0", (object)4, (object)1, (object)1.0, (object)"MWh", (object)"Energy");
            dataTable.Rows.Add((object)"ReactiveEnergy_kVarh_E+0", (object)4, (object)2, (object)1.0, (object)"kVarh", (object)"Energy");
            dataTable.Rows.Add((object)"ReactiveEnergy_kVarh_E+1", (object)4, (object)3, (object)10.0, (object)"kVarh", (object)"Energy");
            // Each pair here covers two decades: code 8 gives 0.1 GJ and code 9 gives 1.0 GJ.
            dataTable.Rows.Add((object)"Energy_GJ_E-1", (object)4, (object)8, (object)0.1, (object)"GJ", (object)"Energy");
            dataTable.Rows.Add((object)"Energy_GJ_E+0", (object)4, (object)9, (object)1.0, (object)"GJ", (object)"Energy");
            dataTable.Rows.Add((object)"Volume_m3_E+2", (object)4, (object)16, (object)100.0, (object)"m3", (object)"Volume");
            dataTable.Rows.Add((object)"Volume_m3_E+3", (object)4, (object)17, (object)1000.0, (object)"m3", (object)"Volume");
            dataTable.Rows.Add((object)"Mass_t_E+2", (object)4, (object)24, (object)100.0, (object)"t", (object)"Mass");
            dataTable.Rows.Add((object)"Mass_t_E+3", (object)4, (object)25, (object)1000.0, (object)"t", (object)"Mass");
            dataTable.Rows.Add((object)"Volume_feet3_E-1", (object)4, (object)33, (object)0.1, (object)"feet3", (object)"Volume");
            // The _old suffix keeps these names unique, because the Name column rejects
            // duplicates, even where the unit or description resembles another row.
            dataTable.Rows.Add((object)"Volume_Usgallon_E-1_old", (object)4, (object)34, (object)0.1, (object)"Usgallon", (object)"Volume");
            dataTable.Rows.Add((object)"Volume_Usgallon_E+0_old", (object)4, (object)35, (object)1.0, (object)"Usgallon", (object)"Volume");
            dataTable.Rows.Add((object)"VolumeFlow_Usgallon/min_E-3_old", (object)4, (object)36, (object)0.001, (object)"Usgallon/min", (object)"Volume flow");
            dataTable.Rows.Add((object)"VolumeFlow_Usgallon/min_E+0_old", (object)4, (object)37, (object)1.0, (object)"Usgallon/min", (object)"Volume flow");
            dataTable.Rows.Add((object)"VolumeFlow_Usgallon/h_E+0_old", (object)4, (object)38, (object)1.0, (object)"Usgallon/h", (object)"Volume flow");
            dataTable.Rows.Add((object)"Power_MW_E-1", (object)4, (object)40, (object)0.1, (object)"MW", (object)"Power");
            dataTable.Rows.Add((object)"Power_GJ/h_E+0", (object)4, (object)48, (object)1.0, (object)"GJ/h", (object)"Power");
            dataTable.Rows.Add((object)"TemparatureFlow_°F_E-3_old", (object)4, (object)88, (object)0.001, (object)"°F", (object)"Temperature flow");
            dataTable.Rows.Add((object)"TemparatureFlow_°F_E-2_old", (object)4, (object)89, (object)0.01, (object)"°F", (object)"Temperature flow");
            dataTable.Rows.Add((object)"TemparatureFlow_°F_E-1_old", (object)4, (object)90, (object)0.1, (object)"°F", (object)"Temperature flow");
            dataTable.Rows.Add((object)"TemparatureFlow_°F_E+0_old", (object)4, (object)91, (object)1.0, (object)"°F", (object)"Temperature flow");
            dataTable.Rows.Add((object)"TemparatureReturn_°F_E-3_old", (object)4, (object)92, (object)0.001, (object)"°F", (object)"Temperature return");
            dataTable.Rows.Add((object)"TemparatureReturn_°F_E-2_old", (object)4, (object)93, (object)0.01, (object)"°F", (object)"Temperature return");
            dataTable.Rows.Add((object)"TemparatureReturn_°F_E-1_old", (object)4, (object)94, (object)0.1, (object)"°F", (object)"Temperature return");
            dataTable.Rows.Add((object)"TemparatureReturn_°F_E+0_old", (object)4, (object)95, (object)1.0, (object)"°F", (object)"Temperature return");
            dataTable.Rows.Add((object)"TemparatureDiff_°F_E-3_old", (object)4, (object)96, (object)0.001, (object)"°F", (object)"Temperature difference");
            dataTable.Rows.Add((object)"TemparatureDiff_°F_E-2_old", (object)4, (object)97, (object)0.01, (object)"°F", (object)"Temperature difference");
            dataTable.Rows.Add((object)"TemparatureDiff_°F_E-1_old", (object)4, (object)98, (object)0.1, (object)"°F", (object)"Temperature difference");
            dataTable.Rows.Add((object)"TemparatureDiff_°F_E+0_old", (object)4, (object)99, (object)1.0, (object)"°F", (object)"Temperature difference");
            dataTable.Rows.Add((object)"TemparatureExternal_°F_E-3_old", (object)4, (object)100, (object)0.001, (object)"°F", (object)"Temperature external");
            dataTable.Rows.Add((object)"TemparatureExternal_°F_E-2_old", (object)4, (object)101, (object)0.01, (object)"°F", (object)"Temperature external");
            dataTable.Rows.Add((object)"TemparatureExternal_°F_E-1_old", (object)4, (object)102, (object)0.1, (object)"°F", (object)"Temperature external");
            dataTable.Rows.Add((object)"TemparatureExternal_°F_E+0_old", (object)4, (object)103, (object)1.0, (object)"°F", (object)"Temperature external");
            dataTable.Rows.Add((object)"TemparatureColdWarmLimit_°F_E-3_old", (object)4, (object)112, (object)0.001, (object)"°F", (object)"Cold/warm temperature limit");
            dataTable.Rows.Add((object)"TemparatureColdWarmLimit_°F_E-2_old", (object)4, (object)113, (object)0.01, (object)"°F", (object)"Cold/warm temperature limit");
            dataTable.Rows.Add((object)"TemparatureColdWarmLimit_°F_E-1_old", (object)4, (object)114, (object)0.1, (object)"°F", (object)"Cold/warm temperature limit");
            dataTable.Rows.Add((object)"TemparatureColdWarmLimit_°F_E+0_old", (object)4, (object)115, (object)1.0, (object)"°F", (object)"Cold/warm temperature limit");
            dataTable.Rows.Add((object)"TemparatureColdWarmLimit_°C_E-3", (object)4, (object)116, (object)0.001, (object)"°C", (object)"Cold/warm temperature limit");
            dataTable.Rows.Add((object)"TemparatureColdWarmLimit_°C_E-2", (object)4, (object)117, (object)0.01, (object)"°C", (object)"Cold/warm temperature limit");
            dataTable.Rows.Add((object)"TemparatureColdWarmLimit_°C_E-1", (object)4, (object)118, (object)0.1, (object)"°C", (object)"Cold/warm temperature limit");
            dataTable.Rows.Add((object)"TemparatureColdWarmLimit_°C_E+0", (object)4, (object)119, (object)1.0, (object)"°C", (object)"Cold/warm temperature limit");
            // Table type 5 holds the Fahrenheit counterparts of the table type 4 rows with the
            // same codes 116..119.
            dataTable.Rows.Add((object)"TemparatureColdWarmLimit_°F_E-3", (object)5, (object)116, (object)0.001, (object)"°F", (object)"Cold/warm temperature limit");
            dataTable.Rows.Add((object)"TemparatureColdWarmLimit_°F_E-2", (object)5, (object)117, (object)0.01, (object)"°F", (object)"Cold/warm temperature limit");
            dataTable.Rows.Add((object)"TemparatureColdWarmLimit_°F_E-1", (object)5, (object)118, (object)0.1, (object)"°F", (object)"Cold/warm temperature limit");
            dataTable.Rows.Add((object)"TemparatureColdWarmLimit_°F_E+0", (object)5, (object)119, (object)1.0, (object)"°F", (object)"Cold/warm temperature limit");
            // Exponent (code & 7) - 3 again: code 124 gives 10, so a raw value of 5 reads as 50 W.
            dataTable.Rows.Add((object)"MaxPowerCumCount_W_E-3", (object)4, (object)120, (object)0.001, (object)"W", (object)"Cumulation count max power");
            dataTable.Rows.Add((object)"MaxPowerCumCount_W_E-2", (object)4, (object)121, (object)0.01, (object)"W", (object)"Cumulation count max power");
            dataTable.Rows.Add((object)"MaxPowerCumCount_W_E-1", (object)4, (object)122, (object)0.1, (object)"W", (object)"Cumulation count max power");
            dataTable.Rows.Add((object)"MaxPowerCumCount_W_E+0", (object)4, (object)123, (object)1.0, (object)"W", (object)"Cumulation count max power");
            dataTable.Rows.Add((object)"MaxPowerCumCount_W_E+1", (object)4, (object)124, (object)10.0, (object)"W", (object)"Cumulation count max power");
            dataTable.Rows.Add((object)"MaxPowerCumCount_W_E+2", (object)4, (object)125, (object)100.0, (object)"W", (object)"Cumulation count max power");
            dataTable.Rows.Add((object)"MaxPowerCumCount_W_E+3", (object)4, (object)126, (object)1000.0, (object)"W", (object)"Cumulation count max power");
            dataTable.Rows.Add((object)"MaxPowerCumCount_W_E+4", (object)4, (object)127, (object)10000.0, (object)"W", (object)"Cumulation count max power");
            // CombinableExtension (table type 7) rows qualify another value rather than standing
            // alone. Most of them carry scale 1.0 or 0.
            dataTable.Rows.Add((object)"Per_s", (object)7, (object)32, (object)1.0, (object)"1/s", (object)"Per second");
            dataTable.Rows.Add((object)"Per_min", (object)7, (object)33, (object)1.0, (object)"1/min", (object)"Per minute");
            dataTable.Rows.Add((object)"Per_h", (object)7, (object)34, (object)1.0, (object)"1/h", (object)"Per hour");
            dataTable.Rows.Add((object)"Per_d", (object)7, (object)35, (object)1.0, (object)"1/d", (object)"Per day");
            dataTable.Rows.Add((object)"Per_week", (object)7, (object)36, (object)1.0, (object)"1/week", (object)"Per week");
            dataTable.Rows.Add((object)"Per_month", (object)7, (object)37, (object)1.0, (object)"1/month", (object)"Per month");
            dataTable.Rows.Add((object)"Per_year", (object)7, (object)38, (object)1.0, (object)"1/year", (object)"Per year");
            dataTable.Rows.Add((object)"PerRevolution", (object)7, (object)39, (object)1.0, (object)"1/revolution", (object)"Per revolution / measurement");
            dataTable.Rows.Add((object)"IncPerInputPulse_0", (object)7, (object)40, (object)1.0, (object)"Inc/Pulse", (object)"Increment per input pulse on input channel 0");
            dataTable.Rows.Add((object)"IncPerInputPulse_1", (object)7, (object)41, (object)1.0, (object)"Inc/Pulse", (object)"Increment per input pulse on input channel 1");
            dataTable.Rows.Add((object)"IncPerOutputPulse_0", (object)7, (object)42, (object)1.0, (object)"Inc/Pulse", (object)"Increment per output pulse on input channel 0");
            dataTable.Rows.Add((object)"IncPerOutputPulse_1", (object)7, (object)43, (object)1.0, (object)"Inc/Pulse", (object)"Increment per output pulse on input channel 1");
            dataTable.Rows.Add((object)"Per_liter", (object)7, (object)44, (object)1.0, (object)"1/l", (object)"Per liter");
            dataTable.Rows.Add((object)"Per_m3", (object)7, (object)45, (object)1.0, (object)"1/m3", (object)"Per m3");
            dataTable.Rows.Add((object)"Per_kg", (object)7, (object)46, (object)1.0, (object)"1/kg", (object)"Per kg");
            dataTable.Rows.Add((object)"Per_K", (object)7, (object)47, (object)1.0, (object)"1/K", (object)"Per kelvin");
            dataTable.Rows.Add((object)"Per_kWh", (object)7, (object)48, (object)1.0, (object)"1/kWh", (object)"Per kWh");
            dataTable.Rows.Add((object)"Per_GJ", (object)7, (object)49, (object)1.0, (object)"1/GJ", (object)"Per GJ");
            dataTable.Rows.Add((object)"Per_kW", (object)7, (object)50, (object)1.0, (object)"1/kW", (object)"Per kW");
            dataTable.Rows.Add((object)"Per_K*l", (object)7, (object)51, (object)1.0, (object)"1/(K*l)", (object)"Per (kelvin * liter)");
            dataTable.Rows.Add((object)"Per_V", (object)7, (object)52, (object)1.0, (object)"1/V", (object)"Per volt");
            dataTable.Rows.Add((object)"Per_A", (object)7, (object)53, (object)1.0, (object)"1/A", (object)"Per ampere");
            dataTable.Rows.Add((object)"MultipliedBy_s", (object)7, (object)54, (object)1.0, (object)"s", (object)"Multiplied by second");
            dataTable.Rows.Add((object)"MultipliedBy_s/V", (object)7, (object)55, (object)1.0, (object)"s/V", (object)"Multiplied by second per volt");
            dataTable.Rows.Add((object)"MultipliedBy_s/A", (object)7, (object)56, (object)1.0, (object)"s/A", (object)"Multiplied by second per ampere");
            dataTable.Rows.Add((object)"StartDateTimeOf", (object)7, (object)57, (object)0, (object)"", (object)"Start date (time) of or duration");
            dataTable.Rows.Add((object)"UncorrectedUnit", (object)7, (object)58, (object)0, (object)"", (object)"Start date (time) of or duration");
            dataTable.Rows.Add((object)"AccOnlyIfPos", (object)7, (object)59, (object)0, (object)"", (object)"Accumulation only if positive contribution (foreard flow contribution)");
            dataTable.Rows.Add((object)"AccAbsOnlyIfNeg", (object)7, (object)60, (object)0, (object)"", (object)"Accumulation of abs value only if negative contribution (backward flow)");
            // Built from the constant so the row name and the constant cannot drift apart.
            dataTable.Rows.Add((object)Telegram_VIBTable.ConstNonMetricUnitSystem, (object)7, (object)61, (object)0, (object)"", (object)"Non metric unit system");
            // Limit rows are not in code order. Lower and upper entries alternate between code
            // ranges 64.. and 72.., so row order here does not follow code order.
            dataTable.Rows.Add((object)"LowerLimit", (object)7, (object)64, (object)0, (object)"", (object)"Lower limit");
            dataTable.Rows.Add((object)"UpperLimit", (object)7, (object)72, (object)0, (object)"", (object)"Upper limit");
            dataTable.Rows.Add((object)"NumLowerLimitExceeds", (object)7, (object)65, (object)1.0, (object)"#", (object)"Number of lower limit exceeds");
            dataTable.Rows.Add((object)"NumUpperLimitExceeds", (object)7, (object)73, (object)1.0, (object)"#", (object)"Number of upper limit exceeds");
            dataTable.Rows.Add((object)"DateBeginFirstLower", (object)7, (object)66, (object)0, (object)"", (object)"Date (/time) of begin first lower");
            dataTable.Rows.Add((object)"DateEndFirstLower", (object)7, (object)67, (object)0, (object)"", (object)"Date (/time) of end first lower");
            dataTable.Rows.Add((object)"DateBeginLastLower", (object)7, (object)70, (object)0, (object)"", (object)"Date (/time) of begin last lower");
            dataTable.Rows.Add((object)"DateEndLastLower", (object)7, (object)71, (object)0, (object)"", (object)"Date (/time) of end last lower");
            dataTable.Rows.Add((object)"DateBeginFirstUpper", (object)7, (object)74, (object)0, (object)"", (object)"Date (/time) of begin first upper");
            dataTable.Rows.Add((object)"DateEndFirstUpper", (object)7, (object)75, (object)0, (object)"", (object)"Date (/time) of end first upper");
            dataTable.Rows.Add((object)"DateBeginLastUpper", (object)7, (object)78, (object)0, (object)"", (object)"Date (/time) of begin last upper");
            dataTable.Rows.Add((object)"DateEndLastUpper", (object)7, (object)79, (object)0, (object)"", (object)"Date (/time) of end last upper");
            dataTable.Rows.Add((object)"DurationLimitExceedFirstLower_0", (object)7, (object)80, (object)0, (object)"", (object)"Duration of limit exceed first lower 0");
            dataTable.Rows.Add((object)"DurationLimitExceedFirstLower_1", (object)7, (object)81, (object)0, (object)"", (object)"Duration of limit exceed first lower 1");
            dataTable.Rows.Add((object)"DurationLimitExceedFirstLower_2", (object)7, (object)82, (object)0, (object)"", (object)"Duration of limit exceed first lower 2");
            dataTable.Rows.Add((object)"DurationLimitExceedFirstLower_3", (object)7, (object)83, (object)0, (object)"", (object)"Duration of limit exceed first lower 3");
            dataTable.Rows.Add((object)"DurationLimitExceedLastLower_0", (object)7, (object)84, (object)0, (object)"", (object)"Duration of limit exceed last lower 0");
            dataTable.Rows.Add((object)"DurationLimitExceedLastLower_1", (object)7, (object)85, (object)0, (object)"", (object)"Duration of limit exceed last lower 1");
            dataTable.Rows.Add((object)"DurationLimitExceedLastLower_2", (object)7, (object)86, (object)0, (object)"", (object)"Duration of limit exceed last lower 2");
            dataTable.Rows.Add((object)"DurationLimitExceedLastLower_3", (object)7, (object)87, (object)0, (object)"", (object)"Duration of limit exceed last lower 3");
            dataTable.Rows.Add((object)"DurationLimitExceedFirstUpper_0", (object)7, (object)88, (object)0, (object)"", (object)"Duration of limit exceed first upper 0");
            dataTable.Rows.Add((object)"DurationLimitExceedFirstUpper_1", (object)7, (object)89, (object)0, (object)"", (object)"Duration of limit exceed first upper 1");
            dataTable.Rows.Add((object)"DurationLimitExceedFirstUpper_2", (object)7, (object)90, (object)0, (object)"", (object)"Duration of limit exceed first upper 2");
            dataTable.Rows.Add((object)"DurationLimitExceedFirstUpper_3", (object)7, (object)91, (object)0, (object)"", (object)"Duration of limit exceed first upper 3");
            dataTable.Rows.Add((object)"DurationLimitExceedLastUpper_0", (object)7, (object)92, (object)0, (object)"", (object)"Duration of limit exceed last upper 0");
            dataTable.Rows.Add((object)"DurationLimitExceedLastUpper_1", (object)7, (object)93, (object)0, (object)"", (object)"Duration of limit exceed last upper 1");
            dataTable.Rows.Add((object)"DurationLimitExceedLastUpper_2", (object)7, (object)94, (object)0, (object)"", (object)"Duration of limit exceed last upper 2");
            dataTable.Rows.Add((object)"DurationLimitExceedLastUpper_3", (object)7, (object)95, (object)0, (object)"", (object)"Duration of limit exceed last upper 3");
            dataTable.Rows.Add((object)"DurationOfFirst_0", (object)7, (object)96, (object)0, (object)"", (object)"Duration of first 0");
            dataTable.Rows.Add((object)"DurationOfFirst_1", (object)7, (object)97, (object)0, (object)"", (object)"Duration of first 1");
            dataTable.Rows.Add((object)"DurationOfFirst_2", (object)7, (object)98, (object)0, (object)"", (object)"Duration of first 2");
            dataTable.Rows.Add((object)"DurationOfFirst_3", (object)7, (object)99, (object)0, (object)"", (object)"Duration of first 3");
            dataTable.Rows.Add((object)"DurationOfLast_0", (object)7, (object)100, (object)0, (object)"", (object)"Duration of last 0");
            dataTable.Rows.Add((object)"DurationOfLast_1", (object)7, (object)101, (object)0, (object)"", (object)"Duration of last 1");
            dataTable.Rows.Add((object)"DurationOfLast_2", (object)7, (object)102, (object)0, (object)"", (object)"Duration of last 2");
            dataTable.Rows.Add((object)"DurationOfLast_3", (object)7, (object)103, (object)0, (object)"", (object)"Duration of last 3");
            dataTable.Rows.Add((object)"ValueDuringLowerLimitExceed", (object)7, (object)104, (object)0, (object)"", (object)"Value during lower limit exceed");
            dataTable.Rows.Add((object)"ValueDuringUpperLimitExceed", (object)7, (object)108, (object)0, (object)"", (object)"Value during upper limit exceed");
            dataTable.Rows.Add((object)"ValueLeakage", (object)7, (object)105, (object)0, (object)"", (object)"Leakage value");
            dataTable.Rows.Add((object)"ValueOverflow", (object)7, (object)109, (object)0, (object)"", (object)"Overflow value");
            dataTable.Rows.Add((object)"DateOfBeginFirst", (object)7, (object)106, (object)0, (object)"", (object)"Date (/time) of begin first");
            dataTable.Rows.Add((object)"DateOfEndFirst", (object)7, (object)107, (object)0, (object)"", (object)"Date (/time) of end first");
            dataTable.Rows.Add((object)"DateOfBeginLast", (object)7, (object)110, (object)0, (object)"", (object)"Date (/time) of begin last");
            dataTable.Rows.Add((object)"DateOfEndLast", (object)7, (object)111, (object)0, (object)"", (object)"Date (/time) of end last");
            // Multiplicative correction factors, codes 112..119, with exponent (code & 7) - 6.
            // Code 118 gives 1.0 and code 119 gives 10.
            dataTable.Rows.Add((object)"CorrectionFactor_E-6", (object)7, (object)112, (object)1E-06, (object)"", (object)"Multiplicative correction factor");
            dataTable.Rows.Add((object)"CorrectionFactor_E-5", (object)7, (object)113, (object)1E-05, (object)"", (object)"Multiplicative correction factor");
            dataTable.Rows.Add((object)"CorrectionFactor_E-4", (object)7, (object)114, (object)0.0001, (object)"", (object)"Multiplicative correction factor");
            dataTable.Rows.Add((object)"CorrectionFactor_E-3", (object)7, (object)115, (object)0.001, (object)"", (object)"Multiplicative correction factor");
            dataTable.Rows.Add((object)"CorrectionFactor_E-2", (object)7, (object)116, (object)0.01, (object)"", (object)"Multiplicative correction factor");
            dataTable.Rows.Add((object)"CorrectionFactor_E-1", (object)7, (object)117, (object)0.1, (object)"", (object)"Multiplicative correction factor");
            dataTable.Rows.Add((object)"CorrectionFactor_E+0", (object)7, (object)118, (object)1.0, (object)"", (object)"Multiplicative correction factor");
            dataTable.Rows.Add((object)"CorrectionFactor_E+1", (object)7, (object)119, (object)10.0, (object)"", (object)"Multiplicative correction factor");
            // Additive correction constants, codes 120..123, with exponent (code & 3) - 3.
            dataTable.Rows.Add((object)"CorrectionConstant_E-3", (object)7, (object)120, (object)0.001, (object)"", (object)"Additive correction constant");
            dataTable.Rows.Add((object)"CorrectionConstant_E-2", (object)7, (object)121, (object)0.01, (object)"", (object)"Additive correction constant");
            dataTable.Rows.Add((object)"CorrectionConstant_E-1", (object)7, (object)122, (object)0.1, (object)"", (object)"Additive correction constant");
            dataTable.Rows.Add((object)"CorrectionConstant_E+0", (object)7, (object)123, (object)1.0, (object)"", (object)"Additive correction constant");
            // This factor stands apart from the 112..119 range at code 125 with scale 1000, so its
            // scale does not follow the exponent pattern above.
            dataTable.Rows.Add((object)"CorrectionFactor_E+3", (object)7, (object)125, (object)1000.0, (object)"", (object)"Multiplicative correction factor");
            dataTable.Rows.Add((object)"ValueFuture", (object)7, (object)126, (object)0, (object)"", (object)"Future value");
            dataTable.Rows.Add((object)"Man_Specific_Combi", (object)7, (object)127, (object)0, (object)"", (object)"Next VIFE's and data of this block are manufacturer specific");
            // Error rows use table type 9 and action rows table type 8. Their codes restart at 0
            // and overlap the other tables, so lookups must pass the right table type.
            dataTable.Rows.Add((object)"DIF_Error_None", (object)9, (object)0, (object)0, (object)"", (object)"Error DIF none");
            dataTable.Rows.Add((object)"DIF_Error_TooManyDIFEs", (object)9, (object)1, (object)0, (object)"", (object)"Error DIF - to many DIFE's (max 10)");
            dataTable.Rows.Add((object)"DIF_Error_StorageNumber", (object)9, (object)2, (object)0, (object)"", (object)"Error DIF - storage number not implemented");
            dataTable.Rows.Add((object)"DIF_Error_UnitNumber", (object)9, (object)3, (object)0, (object)"", (object)"Error DIF - unit number not implemented");
            dataTable.Rows.Add((object)"DIF_Error_TarrifNumber", (object)9, (object)4, (object)0, (object)"", (object)"Error DIF - tariff number not implemented");
            dataTable.Rows.Add((object)"DIF_Error_Function", (object)9, (object)5, (object)0, (object)"", (object)"Error DIF - function not implemented");
            dataTable.Rows.Add((object)"DIF_Error_DataClass", (object)9, (object)6, (object)0, (object)"", (object)"Error DIF - data class not implemented");
            dataTable.Rows.Add((object)"DIF_Error_DataSize", (object)9, (object)7, (object)0, (object)"", (object)"Error DIF - data size not implemented");
            // Error codes are not contiguous. Codes 8..10, 16..20 and 25..27 have no rows, so a
            // lookup for them throws.
            dataTable.Rows.Add((object)"VIF_Error_TooManyVIFEs", (object)9, (object)11, (object)0, (object)"", (object)"Error VIF - to many VIFE's (max 10)");
            dataTable.Rows.Add((object)"VIF_Error_IllegalGroup", (object)9, (object)12, (object)0, (object)"", (object)"Error VIF - illegal VIF group");
            dataTable.Rows.Add((object)"VIF_Error_IllegalExponent", (object)9, (object)13, (object)0, (object)"", (object)"Error VIF - illegal VIF exponent");
            dataTable.Rows.Add((object)"VIF_Error_Mismatch", (object)9, (object)14, (object)0, (object)"", (object)"Error VIF - VIF/DIF mismatch");
            dataTable.Rows.Add((object)"VIF_Error_Action", (object)9, (object)15, (object)0, (object)"", (object)"Error VIF - action not implemented");
            dataTable.Rows.Add((object)"Data_Error_NoData", (object)9, (object)21, (object)0, (object)"", (object)"Error Data - no data available");
            dataTable.Rows.Add((object)"Data_Error_Overflow", (object)9, (object)22, (object)0, (object)"", (object)"Error Data - overflow");
            dataTable.Rows.Add((object)"Data_Error_Underflow", (object)9, (object)23, (object)0, (object)"", (object)"Error Data - underflow");
            dataTable.Rows.Add((object)"Data_Error_Data", (object)9, (object)24, (object)0, (object)"", (object)"Error Data - data error");
            dataTable.Rows.Add((object)"Other_Error_EndOfRecord", (object)9, (object)28, (object)0, (object)"", (object)"Error Other - permature end of record");
            // Action rows under table type 8 cover codes 0..13 with no gaps.
            dataTable.Rows.Add((object)"Action_Write", (object)8, (object)0, (object)0, (object)"", (object)"Action - replace old with new data");
            dataTable.Rows.Add((object)"Action_Add", (object)8, (object)1, (object)0, (object)"", (object)"Action - add data to old data");
            dataTable.Rows.Add((object)"Action_Subtract", (object)8, (object)2, (object)0, (object)"", (object)"Action - subtract data from old data");
            dataTable.Rows.Add((object)"Action_OR", (object)8, (object)3, (object)0, (object)"", (object)"Action - data OR old data");
            dataTable.Rows.Add((object)"Action_AND", (object)8, (object)4, (object)0, (object)"", (object)"Action - data AND old data");
            dataTable.Rows.Add((object)"Action_XOR", (object)8, (object)5, (object)0, (object)"", (object)"Action - data XOR old data");
            dataTable.Rows.Add((object)"Action_ANDNOT", (object)8, (object)6, (object)0, (object)"", (object)"Action - data AND NOT old data");
            dataTable.Rows.Add((object)"Action_Clear", (object)8, (object)7, (object)0, (object)"", (object)"Action - set data to zero");
            dataTable.Rows.Add((object)"Action_AddEntry", (object)8, (object)8, (object)0, (object)"", (object)"Action - create a new data record");
            dataTable.Rows.Add((object)"Action_DeleteEntry", (object)8, (object)9, (object)0, (object)"", (object)"Action - delete an existing data record");
            dataTable.Rows.Add((object)"Action_Delayed", (object)8, (object)10, (object)0, (object)"", (object)"Action - execute after message with CI=5Ch is received");
            dataTable.Rows.Add((object)"Action_Freeze", (object)8, (object)11, (object)0, (object)"", (object)"Action - freeze data to storage number");
            dataTable.Rows.Add((object)"Action_AddReadout", (object)8, (object)12, (object)0, (object)"", (object)"Action - add data record to RSP_UD");
            dataTable.Rows.Add((object)"Action_DeleteReadout", (object)8, (object)13, (object)0, (object)"", (object)"Action - delete data record from RSP_UD");
            return dataTable;
        }
    }
}
