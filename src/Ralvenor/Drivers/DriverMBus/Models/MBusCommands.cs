namespace Ralvenor.Drivers.DriverMBus.Models {
    /// <summary>
    /// Enumeration of all supported M-Bus commands.
    /// </summary>
    public enum MBusCommands {

        /// <summary>
        /// Members are declared in the same order as the InformationCodes and FunctionCodes names
        /// further on, but carry no numeric codes. Unknown is 0 here, so a default value means an
        /// unknown command.
        /// </summary>
        Unknown,                    // unknown
        ApplicationReset,
        MasterDataSend,
        SelectionOfSlaves,
        SynchronizeAction,
        SlaveReportErrors,
        SlaveReportAlarms,
        SlaveVarDataRspH12,         // Variable data structure (Application Words of status, see EN 1434-3)
        SlaveVarDataRspH0,          // Variable data structure (Application Words of status, see EN 1434-3)
        SlaveVarDataRspH4,          // Variable data structure (Application Words of status, see EN 1434-3)
        /// <summary>
        /// Each SetBaud member shares its name with an InformationCodes member, so a name lookup
        /// between the two enums finds the matching value.
        /// </summary>
        SetBaud300,                 // 300 baud
        SetBaud600,                 // 600 baud
        SetBaud1200,                // 1200 baud
        SetBaud2400,                // 2400 baud
        SetBaud4800,                // 4800 baud
        SetBaud9600,                // 9600 baud
        SetBaud19200,               // 19200 baud
        SetBaud38400,               // 38400 baud
        MasterSlaveInitialization,
        MasterRequestForClass2Data,
        MasterRequestForClass1Data,
        SlaveACKTransmission,
    }

}
