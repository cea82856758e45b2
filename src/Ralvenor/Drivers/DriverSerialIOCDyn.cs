/*
 * Defines an abstract serial-port driver base that parses port identifier strings, keeps UART
 * settings and timing values, lists devices, and converts settings to FTD2XX values, plus a
 * concrete PMR1 driver built on System.IO.Ports.SerialPort. DeviceIdentifier splits a prefixed
 * identifier such as "PMR1.COM5" or "S.1234" into a port type, an open method and a bare name, and
 * IsAvailable uses that type to pick which class checks the device. ReloadDeviceInfoList fills a
 * static list that all instances share. In the PMR1 driver, settings are stored in fields first
 * and pushed to the SerialPort on Open. Baud rate and timeouts are also pushed at once when the
 * port is already open. Soft parity sets bit 7 on Write(byte[]) and checks and strips it on
 * ReadByte.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows.Threading;
using System.Threading;


namespace Ralvenor.Drivers
{
    /// <summary>
    /// Subclasses supply the transport. This class holds the settings they read (parity, dataBits,
    /// stopBits, baudRate, timeouts, softParity) as protected fields, so each subclass decides when
    /// a change reaches the hardware.
    /// </summary>
    public abstract class DriverSerialIOCDyn : DriverBase4, IDriverCommSerial
    {

        /// <summary>
        /// DeviceIdentifier picks the value from the identifier prefix, and IsAvailable dispatches
        /// on it: VCP for "C." and "COM" names, PMR1 for "PMR1." names, USB for everything else.
        /// </summary>
        public enum SerialPortTypes
        {
            VCP,
            USB,
            PMR1,
        }

        

        public enum DriverSerialIOCCommPortocols
        {
            None,
            XonXoff,
            Hardware,
        }

        /// <summary>
        /// One entry of the static device list. The prefixed properties build strings that
        /// DeviceIdentifier parses back to the same open method, so an entry can be turned into a
        /// PortName.
        /// </summary>
        public class DeviceListInfo
        {
            public PortOpenFlags PortOpenFlag { get; set; }
            public UInt32 LocId { get; set; }
            public string SerialNumber { get; set; }
            public string Description { get; set; }


            /// <summary>
            /// "C.COM3" parses to OPEN_BY_COMPORT with the name "COM3", and "S.1234" parses to
            /// OPEN_BY_SERIAL_NUMBER with "1234".
            /// </summary>
            public string SerialNumberWithPrefix
            {
                get
                {
                    if (PortOpenFlag == PortOpenFlags.OPEN_BY_COMPORT)
                        return "C." + SerialNumber;
                    else
                        return "S." + SerialNumber;
                }
            }

            /// <summary>
            /// Empty for OS serial ports, whose LocId is 0 in the list. Otherwise LocId 4321 gives
            /// "L.4321", which parses to OPEN_BY_LOCATION.
            /// </summary>
            public string LocIdWithPrefix
            {
                get
                {
                    if (PortOpenFlag == PortOpenFlags.OPEN_BY_COMPORT)
                        return "";
                    else
                        return "L." + LocId.ToString();
                }
            }

            /// <summary>
            /// Gives, for example, "Serial port - COM3" for an OS port, or "Desc S.1234 L.4321" for
            /// a device found through the FTD2XX wrapper.
            /// </summary>
            public override string ToString()
            {
                if (PortOpenFlag == PortOpenFlags.OPEN_BY_COMPORT)
                    return string.Format("{0} - {1}", Description, SerialNumber);
                return string.Format("{0} S.{1} L.{2}", Description, SerialNumber, LocId.ToString());
            }
        }

        /// <summary>
        /// Splits an identifier string into a port type, an open method and the bare name. The
        /// Identidfier getter returns the bare name, not the string that was set.
        /// </summary>
        public class DeviceIdentifier
        {
            public const string ConstListIndexPrefix = "I.";
            public const string ConstSerialNumberPrefix = "S.";
            public const string ConstLocationPrefix = "L.";
            public const string ConstDescriptionPrefix = "D.";

            public const string ConstStdPortPrefix = "C.";
            public const string ConstComPortPrefix = "COM";

            public const string ConstPMR1PortPrefix = "PMR1.";

            /// <summary>
            /// These three fields are written together by init or by the default constructor, so
            /// they always describe the same identifier.
            /// </summary>
            SerialPortTypes serialPortType;
            PortOpenFlags portOpenFlag;
            string identifier;

            


            /// <summary>
            /// With an empty identifier and OPEN_BY_LISTINDEX, IdentifierListIndex returns 0, which
            /// selects the first list entry.
            /// </summary>
            public DeviceIdentifier()
            {
                identifier = "";
                serialPortType = SerialPortTypes.USB;
                portOpenFlag = PortOpenFlags.OPEN_BY_LISTINDEX;
            }
            public DeviceIdentifier(string identifier)
            {
                init(identifier);

            }

            /// <summary>
            /// Prefixes are tested in order and the first match wins. Two-character prefixes are
            /// cut off. "COM" names are kept whole, so "COM3" stays "COM3". "PMR1." is cut by its
            /// length, so "PMR1.COM5" gives "COM5". A string with no known prefix is taken as a USB
            /// serial number as it stands. identifier must be non-null because StartsWith is called
            /// on it.
            /// </summary>
            void init(string identifier)
            {
                if (identifier.StartsWith(ConstListIndexPrefix))
                {
                    serialPortType = SerialPortTypes.USB;
                    portOpenFlag = PortOpenFlags.OPEN_BY_LISTINDEX;
                    this.identifier = identifier.Substring(2);
                }
                else if (identifier.StartsWith(ConstSerialNumberPrefix))
                {
                    serialPortType = SerialPortTypes.USB;
                    portOpenFlag = PortOpenFlags.OPEN_BY_SERIAL_NUMBER;
                    this.identifier = identifier.Substring(2);
                }
                else if (identifier.StartsWith(ConstLocationPrefix))
                {
                    serialPortType = SerialPortTypes.USB;
                    portOpenFlag = PortOpenFlags.OPEN_BY_LOCATION;
                    this.identifier = identifier.Substring(2);
                }
                else if (identifier.StartsWith(ConstDescriptionPrefix))
                {
                    serialPortType = SerialPortTypes.USB;
                    portOpenFlag = PortOpenFlags.OPEN_BY_DESCRIPTION;
                    this.identifier = identifier.Substring(2);
                }
                // standard serial port
                else if (identifier.StartsWith(ConstStdPortPrefix))
                {
                    serialPortType = SerialPortTypes.VCP;
                    portOpenFlag = PortOpenFlags.OPEN_BY_COMPORT;
                    this.identifier = identifier.Substring(2);
                }
                else if (identifier.StartsWith(ConstComPortPrefix))
                {
                    serialPortType = SerialPortTypes.VCP;
                    portOpenFlag = PortOpenFlags.OPEN_BY_COMPORT;
                    this.identifier = identifier.Substring(0);
                }

                // PMR1 Controller
                else if (identifier.StartsWith(ConstPMR1PortPrefix))
                {
                    serialPortType = SerialPortTypes.PMR1;
                    portOpenFlag = PortOpenFlags.OPEN_BY_COMPORT;
                    this.identifier = identifier.Substring(ConstPMR1PortPrefix.Length);
                }
                else
                {
                    serialPortType = SerialPortTypes.USB;
                    portOpenFlag = PortOpenFlags.OPEN_BY_SERIAL_NUMBER;
                    this.identifier = identifier;
                }
            }

            /// <summary>
            /// Only meaningful for OPEN_BY_LISTINDEX: "I.3" gives 3. A non-numeric name makes
            /// Convert.ToInt32 throw FormatException.
            /// </summary>
            public int IdentifierListIndex
            {
                get
                {
                    if (identifier == "")
                        return 0;
                    else
                        return Convert.ToInt32(identifier);
                }
            }
            public SerialPortTypes SerialPortType
            {
                get
                {
                    return serialPortType;
                }
            }
            public PortOpenFlags PortOpenFlag
            {
                get
                {
                    return portOpenFlag;
                }
            }
            /// <summary>
            /// Setting reparses the whole string, so the port type and open flag change along with
            /// the name. Reading returns the name with its prefix removed.
            /// </summary>
            public string Identidfier
            {
                get
                {
                    return identifier;
                }
                set
                {
                    init(value);
                }
            }
        }


        /// <summary>
        /// getFTD2XXOpenFlag casts this enum straight to the FTD2XX open-flag type, so these
        /// numbers are what the FTD2XX side receives. Changing one changes which flag is passed.
        /// </summary>
        public enum PortOpenFlags
        {
            OPEN_BY_LISTINDEX = 0,
            OPEN_BY_SERIAL_NUMBER = 1,
            OPEN_BY_DESCRIPTION = 2,
            OPEN_BY_LOCATION = 4,
            OPEN_BY_COMPORT = 8
        }


        /// <summary>
        /// Hardware parity; the PMR1 driver hands it to SerialPort on Open.
        /// </summary>
        protected Parity parity;
        protected int dataBits;
        protected StopBits stopBits;
        protected int baudRate;
        /// <summary>
        /// Parity handled in software on bit 7 of 8-bit data. Only Even and Odd have an effect,
        /// through processSoftParity and the PMR1 Write(byte[], int, int).
        /// </summary>
        protected Parity softParity;
        protected int readTimeout;
        /// <summary>
        /// -1 is SerialPort.InfiniteTimeout, so writes wait without limit until the value is
        /// changed.
        /// </summary>
        protected int writeTimeout = -1;

        /// <summary>
        /// DTRandRTS changes both lines in a single call.
        /// </summary>
        public enum FlowControlSignals
        {
            DTR,
            RTS,
            DTRandRTS
        }

        /// <summary>
        /// PortName reads and writes through this object, so a subclass must create it before
        /// PortName is used. The PMR1 init does so.
        /// </summary>
        protected DeviceIdentifier deviceIdentifier;

        /// <summary>
        /// Static, so every driver instance shares one list. ReloadDeviceInfoList replaces the list
        /// instance instead of clearing it.
        /// </summary>
        static protected List<DeviceListInfo> deviceInfoList = new List<DeviceListInfo>();


        #region Requred TimingValues

        /// <summary>
        /// These timing values are only stored and returned in this class. Callers set them through
        /// the matching properties.
        /// </summary>
        protected long ticksLastWriteMS;
        protected long ticksLastReadMS;
        protected bool timeout;
        protected int txTimeLastWriteMS;

        #endregion
        public DriverSerialIOCDyn(DriverBase4.DriverTraceInterfaceMethode driverTraceMethode)
            : base(driverTraceMethode)
        {


        }

        public abstract void DiscardOutBuffer();
        public abstract void DiscardInBuffer();
        public abstract void Reset();
        public abstract void SetLatencyTimer(byte timerValue);
        public abstract void SetDataReceivedHandler(DriverCommInterfaceDataReceivedHandler handler);

        #region Device Information List
        public static List<DeviceListInfo> DeviceInfoList
        {
            get
            {
                return deviceInfoList;
            }
        }
        /// <summary>
        /// The new list is assigned before it is filled. A reference taken earlier from
        /// DeviceInfoList keeps the old entries, while DeviceInfoList read during a reload returns
        /// a partly filled list.
        /// </summary>
        public static void ReloadDeviceInfoList()
        {
            deviceInfoList = new List<DeviceListInfo>();
            
            // The library load is attempted on each reload while it is not loaded. If loading
            // still fails, only OS serial ports are listed.
            if (!DriverFTD2XXDynWrapper.IsLibraryLoaded)
            {
                DriverFTD2XXDynWrapper.TryLoadLibrary();
            }

            if (DriverFTD2XXDynWrapper.IsLibraryLoaded)
            {
                DriverFTD2XXDynWrapper.ReloadDeviceInfoList();

                foreach (DriverFTD2XXDynWrapper.FTDeviceInfoListItem deviceInfo in DriverFTD2XXDynWrapper.DeviceInfoList)
                {
                    DeviceListInfo d = new DeviceListInfo();
                    // Devices from the wrapper are marked to be opened by location, so
                    // LocIdWithPrefix gives an identifier that can be used for them.
                    d.PortOpenFlag = PortOpenFlags.OPEN_BY_LOCATION;
                    d.Description = deviceInfo.Description;
                    d.LocId = deviceInfo.LocId;
                    d.SerialNumber = deviceInfo.SerialNumber;
                    deviceInfoList.Add(d);
                }
            }
            // Each OS port name is added after the wrapper devices, with LocId 0 and the port name
            // in SerialNumber, so SerialNumberWithPrefix yields "C.COM3".
            string[] portNames = SerialPort.GetPortNames();

            foreach (string name in portNames)
            {
                DeviceListInfo d = new DeviceListInfo();
                d.PortOpenFlag = PortOpenFlags.OPEN_BY_COMPORT;
                d.Description = "Serial port";
                d.LocId = 0;
                d.SerialNumber = name;
                deviceInfoList.Add(d);
            }
        }
        #endregion

        public abstract void CommOpen(bool reusePort);
        public abstract void CommClose();
        public abstract void Open();
        public abstract void Close();
        /// <summary>
        /// The base value is false; the PMR1 driver overrides it with the SerialPort state.
        /// </summary>
        public virtual bool IsOpen
        {
            get
            {
                return false;
            }
        }
        public abstract void Purge();

        /// <summary>
        /// Parses the identifier only to read its type; nothing is opened.
        /// </summary>
        public static SerialPortTypes GetPortType(string identifier)
        {
            DeviceIdentifier tmpDeviceIdentifier = new DeviceIdentifier(identifier);
            return tmpDeviceIdentifier.SerialPortType;
        }

        /// <summary>
        /// "COM3" and "C.COM3" go to the VCP check, "PMR1.COM5" goes to the PMR1 check, and any
        /// other string goes to the USB check.
        /// </summary>
        public static bool IsAvailable(string identifier)
        {
            SerialPortTypes type = GetPortType(identifier);
            if (type == SerialPortTypes.VCP)
                return DriverSerialIOCDynVCP.IsAvailableDevice(identifier);
            else if (type == SerialPortTypes.PMR1)
                return DriverSerialIOCDynPMR1.IsAvailableDevice(identifier);
            else
                return DriverSerialIOCDynUSB.IsAvailableDevice(identifier);
        }

        /// <summary>
        /// Virtual, so a subclass can also push the rate to hardware, as the PMR1 driver does. Here
        /// the value is only stored.
        /// </summary>
        public virtual int BaudRate
        {
            get
            {
                return baudRate;
            }
            set
            {
                baudRate = value;
            }
        }


        public abstract string ReadExisting();
        public abstract int Read(byte[] buffer, int offset, int length);

        public abstract byte ReadByte();

        #region Requried to setup echoing
        public abstract int Write(string data);
        public abstract int Write(byte[] bytes);
        public abstract int Write(byte[] bytes, int offset, int count);

        #endregion


        #region Requid to setup MBUS special cases
        /// <summary>
        /// Only stored here. The PMR1 override also pushes the value to an open port.
        /// </summary>
        public virtual int ReadTimeout
        {
            get
            {
                return readTimeout;
            }
            set
            {
                readTimeout = value;
            }
        }

        public virtual int WriteTimeout
        {
            get
            {
                return writeTimeout;
            }
            set
            {
                writeTimeout = value;
            }
        }

        /// <summary>
        /// The base returns an empty string, which means no error text.
        /// </summary>
        public virtual string GetPortError()
        {
            return "";
        }
        #endregion

        #region Required to set the flow control


        public abstract void SetFlowControlSignals(FlowControlSignals signal);
        public abstract void ResetFlowControlSignals(FlowControlSignals signal);

        public abstract void SetDTR();
        public abstract void ResetDTR();
        public abstract void SetRTS();
        public abstract void ResetRTS();
        #endregion

        #region Required to setup new UART parameters
        /// <summary>
        /// Gets or sets the value of dataBits.
        /// </summary>
        /// <value>The value of dataBits.</value>
        public int DataBits
        {
            get
            {
                return dataBits;
            }
            set
            {
                dataBits = value;
            }
        }

        /// <summary>
        /// Gets or sets the value of stopBits.
        /// </summary>
        /// <value>The value of stopBits.</value>
        public StopBits StopBits
        {
            get
            {
                return stopBits;
            }
            set
            {
                stopBits = value;
            }
        }

        #endregion

        #region Properties for Parity
        /// <summary>
        /// The getter gives the uppercase enum name, such as "EVEN". The setter accepts any string
        /// whose first letter GetParityFromValue knows, so "e" and "EVEN" both give Even.
        /// </summary>
        public string SoftParityValue
        {
            get
            {
                return softParity.ToString().ToUpper();
            }
            set
            {
                softParity = GetParityFromValue(value);
            }
        }



        /// <summary>
        /// Same string conversions as SoftParityValue, but for the hardware parity that Open passes
        /// to the port.
        /// </summary>
        public string ParityValue
        {
            get { return parity.ToString().ToUpper(); }
            set { parity = GetParityFromValue(value); }
        }
        public Parity SoftParity
        {
            get
            {
                return softParity;
            }
            set
            {
                softParity = value;
            }
        }

        public Parity Parity
        {
            get
            {
                return parity;
            }
            set
            {
                parity = value;
            }
        }
        #endregion

        /// <summary>
        /// Port name associated with this Port
        /// </summary>
        public string PortName
        {
            // Returns the name without its prefix, so setting "PMR1.COM5" and reading it back
            // gives "COM5".
            get { return deviceIdentifier.Identidfier; }
            set
            {
                deviceIdentifier.Identidfier = value;
            }
        }

        #region Required Timings

        public long TicksLastWriteMS
        {
            get
            {
                return ticksLastWriteMS;
            }
            set
            {
                ticksLastWriteMS = value;
            }
        }

        public long TicksLastReadMS
        {
            get
            {
                return ticksLastReadMS;
            }
            set
            {
                ticksLastReadMS = value;
            }
        }
        public int TxTimeLastWriteMS
        {
            get
            {
                return txTimeLastWriteMS;
            }
            set
            {
                txTimeLastWriteMS = value;
            }
        }
        public bool Timeout
        {
            get
            {
                return timeout;
            }
            set
            {
                timeout = value;
            }

        }


        #endregion

        #region Required for echoing
        public virtual bool HasEcho { get; set; }
        public virtual int RemainingEchoBytes { get; set; }

        #endregion


        #region SoftParity

        /// <summary>
        /// Checks and removes a received soft-parity bit. All eight bits are counted, so the parity
        /// bit itself is included. With Odd, 0xC1 has three set bits, passes, and comes back as
        /// 0x41. With Even, the same byte throws ApplicationException. When dataBits is not 8, or
        /// softParity is None, Mark or Space, the byte is returned unchanged.
        /// </summary>
        protected byte processSoftParity(byte b)
        {
            // only if in normal dataBits mode and softParity is set
            if (dataBits == 8 && (softParity == Parity.Even || softParity == Parity.Odd))
            {
                byte mask = 1;
                int paritySum = 0;
                for (int i = 0; i < 8; i++)
                {
                    if ((b & mask) != 0)
                    {
                        // we have to count the bits
                        paritySum++;
                    }
                    mask <<= 1;
                }

                // After the parity check passes, bit 7 is cleared. That leaves the seven bits the
                // sender computed parity over.
                if ((paritySum % 2) == 0)
                {
                    // Bit0 to Bit7 = even
                    if (softParity == Parity.Odd)
                    {
                        // wrong parity -> Exception
                        throw new ApplicationException("Error wrong soft parity ");
                    }
                }
                else
                {
                    // Bit0 to Bit7 = odd
                    if (softParity == Parity.Even)
                    {
                        throw new ApplicationException("Error wrong soft parity ");
                    }
                }
                // correct parity, so delete soft parity 
                b &= (127);
            }
            return b;


        }
        #endregion


        #region Static conversions



        /// <summary>
        /// Only the first character counts, and case is ignored. Unknown letters give None.
        /// parityValue must be non-null and non-empty, because Substring(0, 1) needs one character.
        /// </summary>
        public static Parity GetParityFromValue(string parityValue)
        {
            Parity returnParity = Parity.None;
            switch (parityValue.ToUpper().Substring(0, 1))
            {
                case "E":
                    returnParity = Parity.Even;
                    break;
                case "O":
                    returnParity = Parity.Odd;
                    break;
                case "N":
                    returnParity = Parity.None;
                    break;
                case "M":
                    returnParity = Parity.Mark;
                    break;
                case "S":
                    returnParity = Parity.Space;
                    break;
                default:
                    returnParity = Parity.None;
                    break;
            }
            return returnParity;
        }

        /// <summary>
        /// Returns uppercase names whose first letters GetParityFromValue maps back. For example,
        /// FT_PARITY_SPACE gives "SPACE", which parses back to Parity.Space.
        /// </summary>
        public static string GetParityValue(DriverFTD2XXDyn.FTDataCharacteristicsParity parity)
        {

            switch (parity)
            {
                case DriverFTD2XXDyn.FTDataCharacteristicsParity.FT_PARITY_EVEN:
                    return "EVEN";
                case DriverFTD2XXDyn.FTDataCharacteristicsParity.FT_PARITY_ODD:
                    return "ODD";
                case DriverFTD2XXDyn.FTDataCharacteristicsParity.FT_PARITY_NONE:
                    return "NONE";
                case DriverFTD2XXDyn.FTDataCharacteristicsParity.FT_PARITY_MARK:
                    return "MARK";
                case DriverFTD2XXDyn.FTDataCharacteristicsParity.FT_PARITY_SPACE:
                    return "SPACE";
                default:
                    return "NONE";
            }
        }


        #endregion

        #region Helper Function for converting values
        /// <summary>
        /// Converts by number alone: OPEN_BY_LOCATION (4) becomes the FTD2XX open flag whose value
        /// is 4.
        /// </summary>
        public static DriverFTD2XXDyn.FTOpenFlags getFTD2XXOpenFlag(PortOpenFlags flag)
        {
            return (DriverFTD2XXDyn.FTOpenFlags)flag;
        }
        public static DriverFTD2XXDyn.FTDataCharacteristicsParity getFTD2XXParity(Parity parity)
        {
            switch (parity)
            {

                case Parity.None:
                    return DriverFTD2XXDyn.FTDataCharacteristicsParity.FT_PARITY_NONE;
                case Parity.Even:
                    return DriverFTD2XXDyn.FTDataCharacteristicsParity.FT_PARITY_EVEN;
                case Parity.Odd:
                    return DriverFTD2XXDyn.FTDataCharacteristicsParity.FT_PARITY_ODD;
                case Parity.Mark:
                    return DriverFTD2XXDyn.FTDataCharacteristicsParity.FT_PARITY_MARK;
                case Parity.Space:
                    return DriverFTD2XXDyn.FTDataCharacteristicsParity.FT_PARITY_SPACE;
                default:
                    return DriverFTD2XXDyn.FTDataCharacteristicsParity.FT_PARITY_NONE;
            }
        }
        /// <summary>
        /// Only 7 and 8 are mapped; any other count, such as 5 or 6, becomes 8 bits.
        /// </summary>
        public static DriverFTD2XXDyn.FTDataCharacteristicsDataBits getFTD2XXDataBits(int dataBits)
        {
            switch (dataBits)
            {

                case 7:
                    return DriverFTD2XXDyn.FTDataCharacteristicsDataBits.FT_BITS_7;
                case 8:
                    return DriverFTD2XXDyn.FTDataCharacteristicsDataBits.FT_BITS_8;
                default:
                    return DriverFTD2XXDyn.FTDataCharacteristicsDataBits.FT_BITS_8;
            }
        }

        /// <summary>
        /// StopBits.None and StopBits.OnePointFive fall to the default and become one stop bit.
        /// </summary>
        public static DriverFTD2XXDyn.FTDataCharacteristicsStopBits getFTD2XXStopBits(StopBits stopBits)
        {
            switch (stopBits)
            {

                case System.IO.Ports.StopBits.One:
                    return DriverFTD2XXDyn.FTDataCharacteristicsStopBits.FT_STOP_BITS_1;
                case System.IO.Ports.StopBits.Two:
                    return DriverFTD2XXDyn.FTDataCharacteristicsStopBits.FT_STOP_BITS_2;
                default:
                    return DriverFTD2XXDyn.FTDataCharacteristicsStopBits.FT_STOP_BITS_1;
            }
        }
        #endregion
    }

    /// <summary>
    /// Drives a PMR1 controller over an OS serial port. Settings live in the base fields and Open
    /// applies them. Baud rate and timeouts are also applied at once when the port is already open,
    /// and a baud change sends a rate command to the controller.
    /// </summary>
    public class DriverSerialIOCDynPMR1 : DriverSerialIOCDyn
    {
        public DriverSerialIOCDynPMR1(DriverBase4.DriverTraceInterfaceMethode driverTraceMethode)
            : base(driverTraceMethode)
        {
            init();
        }
        /// <summary>
        /// Creates the SerialPort before any other member runs, so handlers and settings can be set
        /// before Open. The default DeviceIdentifier has OPEN_BY_LISTINDEX, so Open does nothing
        /// until PortName is set to a COM-port form such as "PMR1.COM5". Defaults are 9600 baud, 8
        /// data bits, no parity and one stop bit.
        /// </summary>
        void init()
        {
            driver = new SerialPort();
            deviceIdentifier = new DeviceIdentifier();
            dataBits = 8;
            stopBits = StopBits.One;
            parity = Parity.None;
            baudRate = 9600;
            readTimeout = 0;
            writeTimeout = -1;

        }

        /// <summary>
        /// Removes the prefix and looks for an exact, case-sensitive match among the OS port names,
        /// so "PMR1.COM5" counts as available when "COM5" exists. The port is not opened.
        /// </summary>
        public static bool IsAvailableDevice(string identifier)
        {
            DeviceIdentifier tmpDeviceIdentifier = new DeviceIdentifier(identifier);

            string[] portNames = SerialPort.GetPortNames();
            foreach (string portName in portNames)
            {
                if (tmpDeviceIdentifier.Identidfier == portName)
                    return true;
            }
            return false;
        }

        SerialPort driver;

        /// <summary>
        /// Each call adds the handler; the DataReceived subscription is made only once, so every
        /// chunk is read once and handed to every handler.
        /// </summary>
        public override void SetDataReceivedHandler(DriverCommInterfaceDataReceivedHandler handler)
        {

            this.dataReceivedHandler += handler;
            driver.DataReceived -= driver_DataReceived;
            driver.DataReceived += driver_DataReceived;

        }
        /// <summary>
        /// Runs on the secondary thread SerialPort uses for DataReceived, not on the caller's
        /// thread. It reads only the bytes that BytesToRead reports at that moment; later bytes
        /// wait for another event. Received bytes are passed on without soft-parity processing.
        /// </summary>
        void driver_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            DriverCommInterfaceDataReceivedEvntArgs args = new DriverCommInterfaceDataReceivedEvntArgs();
            args.EventType = e.EventType;
            args.ByteData = new byte[driver.BytesToRead];
            driver.Read(args.ByteData, 0, args.ByteData.Length);
            if (dataReceivedHandler != null)
                dataReceivedHandler(this, args);
        }
        event DriverCommInterfaceDataReceivedHandler dataReceivedHandler;

        public override void DiscardOutBuffer()
        {
            driver.DiscardOutBuffer();
        }

        public override void DiscardInBuffer()
        {
            driver.DiscardInBuffer();
        }

        /// <summary>
        /// Has no effect for a PMR1 port.
        /// </summary>
        public override void Reset()
        {

        }
        #region Required For LatencyTimer
        /// <summary>
        /// Not sure if available for this driver.
        /// </summary>
        /// <param name="timerValue"></param>
        public override void SetLatencyTimer(byte timerValue)
        {

        }
        #endregion

        #region Required by MBus protocol driver
        public override bool IsOpen
        {
            get
            {
                return driver.IsOpen;
            }
        }
        public override int BaudRate
        {
            get
            {
                return baudRate;
            }
            // The SerialPort rate is changed first, so on an open port the PMR1 rate command goes
            // out at the new rate. On a closed port only the stored values change, and Open
            // applies them.
            set
            {
                baudRate = value;
                driver.BaudRate = baudRate;
                if (driver.IsOpen)
                    setPMR1Baud(baudRate);
            }
        }

        /// <summary>
        /// Sends three 0xFE bytes and then one ASCII code for the rate; 19200 gives FE FE FE '7'. A
        /// rate not in the table sends '1', the same code as 300. The bytes go straight to
        /// SerialPort, so soft parity is not applied to them.
        /// </summary>
        void setPMR1Baud(int baud)
        {

            byte baudByte;
            switch (baud)
            {
                case 300:
                    baudByte = (byte)'1';// 0x31;
                    break;
                case 600:
                    baudByte = (byte)'2';// 0x32;
                    break;
                case 1200:
                    baudByte = (byte)'3';// 0x33;
                    break;
                case 2400:
                    baudByte = (byte)'4';// 0x34;
                    break;
                case 4800:
                    baudByte = (byte)'5';// 0x35;
                    break;
                case 9600:
                    baudByte = (byte)'6';// 0x36;
                    break;
                case 19200:
                    baudByte = (byte)'7';// 0x37;
                    break;
                case 38400:
                    baudByte = (byte)'8';// 0x38;
                    break;
                case 57600:
                    baudByte = (byte)'9';// 0x39;
                    break;
                case 115200:
                    baudByte = (byte)':'; //0x3A;
                    break;
                default:
                    baudByte = (byte)'1'; //0x31;
                    break;
            }
            byte[] writeBytes = new byte[4];
            writeBytes[0] = 0xFE;
            writeBytes[1] = 0xFE;
            writeBytes[2] = 0xFE;
            writeBytes[3] = baudByte;
            driver.Write(writeBytes, 0, writeBytes.Length);
        }
        public override int ReadTimeout
        {
            get
            {
                return readTimeout;
            }
            // The value is always stored. When the port is closed, Open applies it after opening.
            set
            {
                readTimeout = value;
                if (driver.IsOpen)
                    driver.ReadTimeout = readTimeout;
            }
        }

        public override int WriteTimeout
        {
            get
            {
                return writeTimeout;
            }
            set
            {
                writeTimeout = value;

                if (driver.IsOpen)
                    driver.WriteTimeout = writeTimeout;
            }
        }


        public override void CommOpen(bool reusePort)
        {
            Open();
        }
        /// <summary>
        /// Opens only identifiers parsed as OPEN_BY_COMPORT. Any other form returns without opening
        /// and without an error.
        /// </summary>
        public override void Open()
        {
            if (deviceIdentifier.PortOpenFlag == PortOpenFlags.OPEN_BY_COMPORT)
            {
                // PortName is the name without its prefix, such as "COM5" from "PMR1.COM5".
                driver.PortName = PortName;
                driver.BaudRate = BaudRate;
                driver.DataBits = dataBits;
                driver.StopBits = stopBits;
                driver.Parity = parity;
                // A null ParityReplace disables replacement, so bytes with hardware parity errors
                // pass through unchanged.
                driver.ParityReplace = 0x0;
                driver.Open();
                // Timeouts are applied after the port opens. The rate is then set again through
                // driver.BaudRate directly, which does not send the PMR1 rate command.
                driver.ReadTimeout = readTimeout;
                driver.WriteTimeout = writeTimeout;
                driver.BaudRate = BaudRate;
                // Discards anything buffered before setup finished, so the first read sees only
                // new data.
                this.Purge();
            }
        }
        public override void CommClose()
        {
            Close();
        }

        public override void Close()
        {

            // Acts only on an open port, so calling Close twice is harmless.
            if (driver.IsOpen)
            {
                driver.Close();
            }

        }
        #endregion Required by MBus protocol driver

        #region FlowControl
        /// <summary>
        /// Each of these shorthands goes through SetFlowControlSignals or ResetFlowControlSignals,
        /// which act only on an open port.
        /// </summary>
        public override void SetDTR()
        {
            this.SetFlowControlSignals(FlowControlSignals.DTR);
        }

        public override void ResetDTR()
        {
            this.ResetFlowControlSignals(FlowControlSignals.DTR);
        }

        public override void SetRTS()
        {
            this.SetFlowControlSignals(FlowControlSignals.RTS);
        }

        public override void ResetRTS()
        {
            this.ResetFlowControlSignals(FlowControlSignals.RTS);
        }


        /// <summary>
        /// On a closed port nothing happens and the request is not remembered, so signals must be
        /// set after Open.
        /// </summary>
        public override void SetFlowControlSignals(FlowControlSignals signal)
        {
            if (driver.IsOpen)
            {
                switch (signal)
                {
                    case FlowControlSignals.DTR:
                        driver.DtrEnable = true;
                        break;
                    case FlowControlSignals.RTS:
                        driver.RtsEnable = true;
                        break;
                    case FlowControlSignals.DTRandRTS:
                        driver.DtrEnable = true;
                        driver.RtsEnable = true;
                        break;
                    default:
                        break;
                }
            }
        }

        public override void ResetFlowControlSignals(FlowControlSignals signal)
        {
            if (driver.IsOpen)
            {
                switch (signal)
                {
                    case FlowControlSignals.DTR:
                        driver.DtrEnable = false;
                        break;
                    case FlowControlSignals.RTS:
                        driver.RtsEnable = false;
                        break;
                    case FlowControlSignals.DTRandRTS:
                        driver.DtrEnable = false;
                        driver.RtsEnable = false;
                        break;
                    default:
                        break;
                }
            }
        }

        #endregion FlowControl


        #region IO
        /// <summary>
        /// Discards buffered data in both directions; Open calls this right after opening.
        /// </summary>
        public override void Purge()
        {
            driver.DiscardInBuffer();
            driver.DiscardOutBuffer();
        }



        public override string ReadExisting()
        {

            return driver.ReadExisting();
        }

        /// <summary>
        /// length is clamped to the space left after offset: a 10-byte buffer with offset 6 and
        /// length 8 reads at most 4 bytes. The return value is what SerialPort.Read actually got,
        /// which can be fewer. Bytes read here get no soft-parity processing.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int length)
        {
            int readLength = Math.Min(length, buffer.Length - offset);
            return driver.Read(buffer, offset, readLength);
        }

        /// <summary>
        /// SerialPort.ReadByte returns an int. After the cast, processSoftParity checks and strips
        /// the byte and can throw ApplicationException.
        /// </summary>
        public override byte ReadByte()
        {
            byte returnByte = (byte)driver.ReadByte();
            return processSoftParity(returnByte);

        }

        #region Required to setup echoing
        /// <summary>
        /// The string goes to SerialPort.Write as it is, without soft parity. The return value is
        /// the character count.
        /// </summary>
        public override int Write(string data)
        {
            driver.Write(data);
            return data.Length;
        }

        public override int Write(byte[] bytes)
        {

            return this.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Copies the requested range into a new array, so setting bit 7 never changes the caller's
        /// buffer. bytes must hold offset + count entries. Returns count.
        /// </summary>
        public override int Write(byte[] bytes, int offset, int count)
        {
            byte[] writeBytes = new byte[count];
            for (int i = 0; i < writeBytes.Length; i++)
            {
                writeBytes[i] = bytes[offset + i];
            }

            // add parity if neccesary
            // only if in normal dataBits mode and softParity is set
            if (dataBits == 8 && (softParity == Parity.Even || softParity == Parity.Odd))
            {
                // Each byte's bits 0 to 6 are counted on their own, and bit 7 is then overwritten.
                for (int j = 0; j < writeBytes.Length; j++)
                {
                    byte mask = 1;
                    int paritySum = 0;
                    // bit 7 carries the parity, so only bit 0 to bit 6 are counted
                    for (int i = 0; i < 7; i++)
                    {
                        if ((writeBytes[j] & mask) != 0)
                        {
                            // we have to count the bits
                            paritySum++;
                        }
                        mask <<= 1;
                    }

                    // Example with 'A' (0x41, two bits set among bits 0 to 6): Even sends 0x41 and
                    // Odd sends 0xC1. With Odd, processSoftParity on the receiving side accepts
                    // 0xC1 and turns it back into 0x41.
                    if ((paritySum % 2) == 0)
                    {
                        // Bit0 to Bit6 = even
                        if (softParity == Parity.Even)
                            writeBytes[j] &= (0x7F); // set Bit7 = 0
                        else
                            writeBytes[j] |= 0x80;  // set Bit7 = 1
                    }
                    else
                    {
                        // Bit0 to Bit6 = odd
                        if (softParity == Parity.Even)
                            writeBytes[j] |= 0x80;  // set Bit7 = 1
                        else
                            writeBytes[j] &= (0x7F); // set Bit7 = 0

                    }

                }
            }
            driver.Write(writeBytes, 0, writeBytes.Length);
            return writeBytes.Length;

        }

        #endregion

        #endregion IO
    }
}
