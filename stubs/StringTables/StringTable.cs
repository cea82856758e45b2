// STAND-IN. The program's hidden-string table (namespace StringTables) is not part of this source.
// This stand-in has only the GetStringN members that the code calls, and each returns an empty
// string: it holds no decoded or guessed text. Jobs that need the hidden text (the updaters'
// addresses and XML names, the licence stream's protocol tag) do not work with it.
namespace StringTables
{
    /// <summary> Stand-in for the hidden-string table: every string is empty. </summary>
    public static class StringTable
    {
        public static string GetString2() { return string.Empty; }
        public static string GetString3() { return string.Empty; }
        public static string GetString86() { return string.Empty; }
        public static string GetString87() { return string.Empty; }
        public static string GetString88() { return string.Empty; }
        public static string GetString89() { return string.Empty; }
        public static string GetString90() { return string.Empty; }
        public static string GetString91() { return string.Empty; }
        public static string GetString92() { return string.Empty; }
        public static string GetString93() { return string.Empty; }
        public static string GetString94() { return string.Empty; }
        public static string GetString95() { return string.Empty; }
        public static string GetString96() { return string.Empty; }
        public static string GetString97() { return string.Empty; }
        public static string GetString98() { return string.Empty; }
        public static string GetString99() { return string.Empty; }
        public static string GetString100() { return string.Empty; }
        public static string GetString101() { return string.Empty; }
        public static string GetString102() { return string.Empty; }
        public static string GetString103() { return string.Empty; }
        public static string GetString104() { return string.Empty; }
        public static string GetString105() { return string.Empty; }
        public static string GetString106() { return string.Empty; }
        public static string GetString107() { return string.Empty; }
        public static string GetString108() { return string.Empty; }
        public static string GetString109() { return string.Empty; }
        public static string GetString110() { return string.Empty; }
        public static string GetString113() { return string.Empty; }
        public static string GetString114() { return string.Empty; }
        public static string GetString115() { return string.Empty; }
        public static string GetString116() { return string.Empty; }
        public static string GetString117() { return string.Empty; }
        public static string GetString118() { return string.Empty; }
        public static string GetString119() { return string.Empty; }
        public static string GetString120() { return string.Empty; }
    }
}
