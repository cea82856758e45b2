namespace MBusTerminal.Configurations
{
    /// <summary>
    /// Where the driver trace goes (setting SetupTraceDestination).
    /// </summary>
    public enum TraceDestinationEnum
    {
        None = 0,
        File = 1,
        Application = 2,
        All = 3
    }
}
