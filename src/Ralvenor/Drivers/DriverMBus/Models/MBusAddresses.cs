namespace Ralvenor.Drivers.DriverMBus.Models
{
    /// <summary>
    /// The special primary addresses, with the values of DriverMBus's address constants. Every
    /// slave answers the broadcast 254; the broadcast 255 is never answered.
    /// </summary>
    public enum MBusAddresses : byte
    {
        SecondarySelection = DriverMBus.ADDR_SECONDARY,
        Broadcast = DriverMBus.ADDR_BROADCAST_TEST,
        Reserved = DriverMBus.ADDR_BROADCAST
    }
}
