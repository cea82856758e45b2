/*
 * Names the numeric codes of M-Bus frames: function codes, information codes, application reset
 * selections and application error numbers. Each enum holds only constant values.
 */
namespace Ralvenor.Drivers.DriverMBus.Models {

    /// <summary>
    /// Values run from 1 to 6, with Unknown at 0, which is also what default(FunctionCodes) yields
    /// for an unset field.
    /// </summary>
    public enum FunctionCodes {
        Unknown = 0,
        MasterSlaveInitialization = 0x01,
        MasterSendUserData = 0x02,
        MasterRequestForClass2Data = 0x03,
        MasterRequestForClass1Data = 0x04,
        SlaveUserDataResponse = 0x05,
        SlaveACKTransmission = 0x06,
    }

    /// <summary>
    /// Unknown sits at 0xFF, apart from every named code, so it cannot be confused with a real
    /// information code.
    /// </summary>
    public enum InformationCodes {
        ApplicationReset        = 0x50,
        MasterDataSend          = 0x51,
        SelectionOfSlaves       = 0x52,
        SynchronizeAction       = 0x5C,
        SlaveReportErrors       = 0x70,
        SlaveReportAlarms       = 0x71,
        SlaveVarDataRspH12      = 0x72,
        SlaveVarDataRspH0       = 0x78,
        SlaveVarDataRspH4       = 0x7A,
        /// <summary>
        /// Baud-rate codes are consecutive from 0xB8 to 0xBF, so subtracting 0xB8 gives the rate's
        /// position; for example 0xBB minus 0xB8 is 3, which is SetBaud2400.
        /// </summary>
        SetBaud300              = 0xB8,
        SetBaud600              = 0xB9,
        SetBaud1200             = 0xBA,
        SetBaud2400             = 0xBB,
        SetBaud4800             = 0xBC,
        SetBaud9600             = 0xBD,
        SetBaud19200            = 0xBE,
        SetBaud38400            = 0xBF,

        Unknown                 = 0xFF,
    }

    /// <summary>
    /// Each value uses only the upper four bits and steps by 0x10 from 0x00 to 0xF0, so the lower
    /// nibble is always zero.
    /// </summary>
    public enum ApplicationResetCodes {
        All = 0b_0000_0000,
        UserData = 0b_0001_0000,
        SimpleBilling = 0b_0010_0000,
        EnhancedBilling = 0b_0011_0000,
        MultiTariffBilling = 0b_0100_0000,
        InstaneousValues = 0b_0101_0000,
        LoadManagementValues = 0b_0110_0000,
        Reserved1 = 0b_0111_0000,
        InstallationAndStartup = 0b_1000_0000,
        Testing = 0b_1001_0000,
        Calibration = 0b_1010_0000,
        Manufacturing = 0b_1011_0000,
        Develoopment = 0b_1100_0000,
        Selftest = 0b_1101_0000,
        Reserved2 = 0b_1110_0000,
        Reserved3 = 0b_1111_0000,
    }


    /// <summary>
    /// Members take implicit values 0 to 31 in declaration order, so Reserved31 equals 31 and every
    /// code fits in five bits.
    /// </summary>
    public enum ApplicationErrorCodes {
        Unspecific = 0,
        UnimplementedCIField,    // Application error
        BufferToLong,      // Application error
        ToMansRecords,
        PrematureEndOfRecord,      // Application error
        MoreThan10DIFEs,      // Application error
        MoreThan10VIFEs,      // Application error
        Reserved7,      // Reserved
        ApplicationToBusyForReadoutRequest,    // Application busy
        ToManyReadoutsPerTime,
        Reserved10,
        Reserved11,
        Reserved12,
        Reserved13,
        Reserved14,
        Reserved15,
        Reserved16,
        Reserved17,
        Reserved18,
        Reserved19,
        Reserved20,
        Reserved21,
        Reserved22,
        Reserved23,
        Reserved24,
        Reserved25,
        Reserved26,
        Reserved27,
        Reserved28,
        Reserved29,
        Reserved30,
        Reserved31
    }



}
