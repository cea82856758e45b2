namespace Ralvenor.Drivers.DriverMBus.Models
{
    /// <summary>
    /// The special primary addresses, with the values of DriverMBus's address constants.
    /// </summary>
    public enum MBusAddresses : byte
    {
        SecondarySelection = DriverMBus.ADDR_SECONDARY,
        Reserved = DriverMBus.ADDR_BROADCAST_TEST,
        Broadcast = DriverMBus.ADDR_BROADCAST
    }
}
