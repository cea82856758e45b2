/*
 * Caches a list of all 256 byte values, each named as two-digit hex after a dollar sign and coded
 * as decimal text, e.g. 26 gives "$1A" and "26".
 */
using System.Collections.Generic;
using System.Linq;
using Ralvenor.Library;

namespace MBusTerminal.ModelAccess
{
    public class DataVIBHex8Repository
    {
        private static List<NameCodeItem> vibHex8List;

        public static List<NameCodeItem> GetVIBHex8List()
        {
            return vibHex8List ?? (vibHex8List = Enumerable.Range(0, 256).Select(code => new NameCodeItem { Name = $"${code:X2}", Code = code.ToString() }).ToList());
        }
    }
}
