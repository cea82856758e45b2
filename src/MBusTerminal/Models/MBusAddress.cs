namespace MBusTerminal.Models
{
    /// <summary>
    /// A primary M-Bus address with the name of its address range.
    /// </summary>
    public class MBusAddress
    {
        public string Name { get; set; }
        public int Address { get; set; }

        public static MBusAddress CreateMBusAddress(string name, int address)
        {
            return new MBusAddress { Name = name, Address = address };
        }

        public override string ToString()
        {
            return string.Format("{0} ({1})", Address, Name);
        }
    }
}
