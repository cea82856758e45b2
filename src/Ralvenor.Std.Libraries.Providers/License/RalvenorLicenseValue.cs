/*
 * Holds the terms of one license and converts them to and from a compact binary layout in a
 * MemoryStream. ToStream writes the base fields in a fixed order: one-byte enums, four-byte
 * integers, and ASCII strings each preceded by a one-byte length. FromStream reads them back in
 * exactly that order, so the two methods must always change together. After the base fields an
 * optional protocol block may follow. ToStream appends a four-byte version tag and two more enum
 * bytes only when protocolVersion equals the GetString86 value, and FromStream reads the tag to
 * decide whether to read those bytes. Any tag other than the GetString3 default or the GetString86
 * value makes either side throw NotImplementedException.
 */
namespace Ralvenor.Std.Libraries.Providers.License
{
    #region namspaces

    using System;
    using System.IO;
    using System.Text;
    using StringTables;

    #endregion

    /// <summary>
    /// Main class for accessing and managing licensing arrangements between a user (client) and a company (developer).
    /// </summary>
    public class RalvenorLicenseValue
    {
        /// <summary>
        /// Byte count of each serialized Int32 field (BitConverter produces four bytes for an int)
        /// and of the protocol version tag written after the base fields.
        /// </summary>
        private const int ConstInstructionLength = 4;
        /// <summary>
        /// Const string for protocol version V000 (deprecated).
        /// </summary>
        public const string CONST_PROTOCOL_VERSION_DEPRECIATED = "V000";
        /// <summary>
        /// Constant string stating protocol version is V001.
        /// </summary>
        private const string ProtocolVersionV001 = "V001";

        /// <summary>
        /// Serialized as a single byte, so only enum values in 0–255 survive a ToStream/FromStream
        /// round trip.
        /// </summary>
        private RalvenorLicenseProvider.LicenseTypes licType;

        private int licVersion = 1;

        private string product = string.Empty;

        private string guid = string.Empty;

        /// <summary>
        /// Starts as the GetString90 text; FromStream replaces it with whatever company text the
        /// stream holds.
        /// </summary>
        private string company = StringTable.GetString90();

        private RalvenorLicenseProvider.LicenseFunctionalities functionality;

        private RalvenorLicenseProvider.LicenseInternalFeatures internalFeatures;

        private string version = string.Empty;

        /// <summary>
        /// This field and registrationRequired are stored only in the protocol block, so reading a
        /// stream without that block leaves them at their defaults of none and no.
        /// </summary>
        private RalvenorLicenseProvider.LicenseHardwareRestrictions hardwareRestrictions = RalvenorLicenseProvider.LicenseHardwareRestrictions.none;

        private RalvenorLicenseProvider.LicenseRegistrationRequired registrationRequired = RalvenorLicenseProvider.LicenseRegistrationRequired.no;

        /// <summary>
        /// Serialized as a four-byte integer, like remainingValue; a fresh instance carries -1
        /// until the value is set or read.
        /// </summary>
        private int expirationValue = -1;

        private int remainingValue = -1;

        /// <summary>
        /// Both dates are stored as ASCII text made by RalvenorLicenseProvider.DateTimeToString and
        /// parsed back by StringToDateTime, so those two must agree on the format.
        /// </summary>
        private DateTime startDate = new DateTime(2000, 1, 1, 0, 0, 0);

        private DateTime lastDate = new DateTime(2000, 1, 1, 0, 0, 0);

        /// <summary>
        /// New instances start at the latest protocol, so ToStream appends the protocol block
        /// unless this is set to the GetString3 value; FromStream always resets it from the stream.
        /// </summary>
        private string protocolVersion = StringTable.GetString86();

        /// <summary> Gets or sets the type of the lic. </summary>
        public RalvenorLicenseProvider.LicenseTypes LicType { 
            get { return this.licType; } 
            set { this.licType = value; } 
        }

        /// <summary> Gets or sets the lic version. </summary>
        public int LicVersion { 
            get { return this.licVersion; } 
            set { this.licVersion = value; } 
        }

        /// <summary> Gets or sets the product. </summary>
        public string Product { 
            get { return this.product; } 
            set { this.product = value; } 
        }

        /// <summary> Gets or sets the guid. </summary>
        public string Guid { 
            get { return this.guid; } 
            set { this.guid = value; } 
        }

        /// <summary> Gets or sets the version. </summary>
        public string Version { 
            get { return this.version; } 
            set { this.version = value; } 
        }

        /// <summary> Gets or sets the company. </summary>
        public string Company { 
            get { return this.company; } 
            set { this.company = value; } 
        }

        /// <summary> Gets or sets the functionality. </summary>
        public RalvenorLicenseProvider.LicenseFunctionalities Functionality { 
            get { return this.functionality; } 
            set { this.functionality = value; }
        }

        /// <summary> Gets or sets the internal features. </summary>
        public RalvenorLicenseProvider.LicenseInternalFeatures InternalFeatures {
            get { return this.internalFeatures; } 
            set { this.internalFeatures = value; }
        }

        /// <summary> Gets or sets the hardware restrictions.</summary>
        public RalvenorLicenseProvider.LicenseHardwareRestrictions HardwareRestrictions { 
            get { return this.hardwareRestrictions; } 
            set { this.hardwareRestrictions = value; } 
        }

        /// <summary> Gets or sets the registration required. </summary>
        public RalvenorLicenseProvider.LicenseRegistrationRequired RegistrationRequired { 
            get { return this.registrationRequired; }
            set { this.registrationRequired = value; }
        }

        /// <summary> Gets or sets the expiration value. </summary>
        public int ExpirationValue { 
            get { return this.expirationValue; } 
            set { this.expirationValue = value; }
        }

        /// <summary> Gets or sets the remaining value. </summary>
        public int RemainingValue { 
            get { return this.remainingValue; }
            set { this.remainingValue = value; }
        }

        /// <summary> Gets or sets the start date. </summary>
        public DateTime StartDate { 
            get { return this.startDate; } 
            set { this.startDate = value; }
        }

        /// <summary> Gets or sets the last date. </summary>
        public DateTime LastDate { 
            get { return this.lastDate; }
            set { this.lastDate = value; }
        }

        /// <summary> Gets or sets the protocol version. </summary>
        public string ProtocolVersion { 
            get { return this.protocolVersion; }  
            set { this.protocolVersion = value; }
        }

        /// <summary> Gets the latest protocol version. </summary>
        /// <returns> The latest protocol version as string. </returns>
        public static string GetLatestProtocolVersion()
        {
            // The same value is the default for protocolVersion and the tag that selects the block
            // written by SetLicensePropertiesV001.
            return StringTable.GetString86();
        }

        /// <summary> Write RalvenorLicenseValue to a memory stream, binary format specific. </summary>
        /// <param name="lic"> The lic value to write to the memory stream.</param>
        /// <returns> A MemoryStream containing the RalvenorLicenseValue information. </returns>
        public static MemoryStream ToStream(RalvenorLicenseValue lic)
        {
            // The stream grows as each field is appended and is returned with its position at the
            // end, so a caller must rewind it before handing it to FromStream.
            MemoryStream licenseValue = new MemoryStream();

            byte[] buffer = new byte[0];  // needed for byte conversion stuff
            byte b;  // needed for conversion of unit8,16,32
            byte textlength;  // same

            // !!!!!!!!!!!!!!
            // ---------------------------------
            // this method/functions must be kept in synch with the FromStream method
            // !!!!!!!!!!!!!!

            //* RalvenorLicenseProvider.LicenseTypes licType;
            b = (byte)lic.licType;
            licenseValue.WriteByte(b);

            // int32 licVersion[4];
            buffer = BitConverter.GetBytes(lic.LicVersion);
            // BitConverter emits the int as four bytes in the running machine's byte order, and
            // FromStream decodes it with the same convention.
            licenseValue.Write(buffer, 0, buffer.Length);

            // string product;
            buffer = Encoding.ASCII.GetBytes(lic.Product);
            // The length prefix is one byte (0–255). ASCII turns any non-ASCII character into '?',
            // so the text read back can differ from the input. Example: product "Tool" is written
            // as 04 followed by the four character codes.
            textlength = (byte)buffer.Length;
            licenseValue.WriteByte(textlength);
            licenseValue.Write(buffer, 0, buffer.Length);

            // string guid (as string);
            buffer = Encoding.ASCII.GetBytes(lic.guid);
            // The guid is written as text with the same one-byte prefix; an empty string writes
            // only a 00 length byte.
            textlength = (byte)buffer.Length;
            licenseValue.WriteByte(textlength);
            licenseValue.Write(buffer, 0, buffer.Length);

            // string version;                
            buffer = Encoding.ASCII.GetBytes(lic.version);
            textlength = (byte)buffer.Length;
            licenseValue.WriteByte(textlength);
            licenseValue.Write(buffer, 0, buffer.Length);

            // string company;
            buffer = Encoding.ASCII.GetBytes(lic.company);
            textlength = (byte)buffer.Length;
            licenseValue.WriteByte(textlength);
            licenseValue.Write(buffer, 0, buffer.Length);

            // LicenseFunctionalities functionality;
            b = (byte)lic.functionality;
            // functionality and then internalFeatures take one byte each, in this order.
            licenseValue.WriteByte(b);

            // LicenseInternalFeatures hardware;
            b = (byte)lic.internalFeatures;
            licenseValue.WriteByte(b);

            // int expirationValue;
            buffer = BitConverter.GetBytes(lic.expirationValue);
            // expirationValue and then remainingValue, four bytes each; the default -1 is written
            // as FF FF FF FF.
            licenseValue.Write(buffer, 0, buffer.Length);

            // int remainingValue;
            buffer = BitConverter.GetBytes(lic.remainingValue);
            licenseValue.Write(buffer, 0, buffer.Length);

            // DateTime startDate;
            buffer = Encoding.ASCII.GetBytes(RalvenorLicenseProvider.DateTimeToString(lic.StartDate));
            // Date text gets the same one-byte length prefix as the other strings.
            textlength = (byte)buffer.Length;
            licenseValue.WriteByte(textlength);
            licenseValue.Write(buffer, 0, buffer.Length);

            // DateTime lastDate;
            buffer = Encoding.ASCII.GetBytes(RalvenorLicenseProvider.DateTimeToString(lic.LastDate));
            textlength = (byte)buffer.Length;
            licenseValue.WriteByte(textlength);
            licenseValue.Write(buffer, 0, buffer.Length);

            // added V001...
            string protocol = lic.protocolVersion;
            // Only the GetString3 value means no protocol block, and the stream then ends right
            // after lastDate.
            if (protocol != StringTable.GetString3())
            {
                // The block starts with the four-byte tag, so FromStream can detect it directly
                // after lastDate.
                if (protocol == StringTable.GetString86())
                {
                    // call V001
                    SetLicensePropertiesV001(licenseValue, lic);
                }
                else
                {
                    // The base fields are already written at this point, but the exception means
                    // the caller never receives the stream.
                    throw new NotImplementedException(StringTable.GetString87() + lic.protocolVersion + StringTable.GetString88());
                }
            }

            return licenseValue;
        }

        /// <summary> Reads from an existing memory stream the license information to a RalvenorLicenseValue. </summary>
        /// <param name="stream"> A Memory Stream containing the license information.</param>
        /// <returns> The read from stream.</returns>
        public static RalvenorLicenseValue FromStream(MemoryStream stream)
        {
            // Starts from a fresh instance, so any field the stream does not carry keeps its
            // constructor default.
            RalvenorLicenseValue licenseValue = new RalvenorLicenseValue();

            byte[] buffer = new byte[0];  // needed for byte conversion stuff

            // !!!!!!!!!!!!!!
            // ---------------------------------
            // this method/functions must be kept in synch with the ToStream method
            // !!!!!!!!!!!!!!

            //* RalvenorLicenseProvider.LicenseTypes licType;
            licenseValue.licType = (RalvenorLicenseProvider.LicenseTypes)stream.ReadByte();

            // int32 licVersion[4];
            buffer = new byte[ConstInstructionLength];
            // Reads from the current position, so the stream must be positioned at the first byte
            // ToStream wrote.
            stream.Read(buffer, 0, buffer.Length);
            licenseValue.LicVersion = BitConverter.ToInt32(buffer, 0);

            // string product;
            buffer = new byte[stream.ReadByte()];
            // The length byte read just before sizes the buffer, so each string consumes exactly
            // its prefix plus that many bytes.
            stream.Read(buffer, 0, buffer.Length);
            licenseValue.Product = Encoding.ASCII.GetString(buffer);

            // string guid (as string);
            buffer = new byte[stream.ReadByte()];
            stream.Read(buffer, 0, buffer.Length);
            licenseValue.guid = Encoding.ASCII.GetString(buffer);

            // string version;                
            buffer = new byte[stream.ReadByte()];
            stream.Read(buffer, 0, buffer.Length);
            licenseValue.version = Encoding.ASCII.GetString(buffer);

            // string company;
            buffer = new byte[stream.ReadByte()];
            stream.Read(buffer, 0, buffer.Length);
            licenseValue.company = Encoding.ASCII.GetString(buffer);

            // LicenseFunctionalities functionality;
            licenseValue.functionality = (RalvenorLicenseProvider.LicenseFunctionalities)stream.ReadByte();

            // LicenseInternalFeatures hardware;
            licenseValue.internalFeatures = (RalvenorLicenseProvider.LicenseInternalFeatures)stream.ReadByte();

            // int expirationValue;
            buffer = new byte[ConstInstructionLength];
            stream.Read(buffer, 0, buffer.Length);
            licenseValue.ExpirationValue = BitConverter.ToInt32(buffer, 0);

            // int remainingValue;
            buffer = new byte[ConstInstructionLength];
            stream.Read(buffer, 0, buffer.Length);
            licenseValue.RemainingValue = BitConverter.ToInt32(buffer, 0);

            // DateTime startDate;
            buffer = new byte[stream.ReadByte()];
            stream.Read(buffer, 0, buffer.Length);
            // StringToDateTime parses the text that DateTimeToString produced on the writing side.
            licenseValue.StartDate = RalvenorLicenseProvider.StringToDateTime(Encoding.ASCII.GetString(buffer));

            // DateTime lastDate;
            buffer = new byte[stream.ReadByte()];
            stream.Read(buffer, 0, buffer.Length);
            licenseValue.LastDate = RalvenorLicenseProvider.StringToDateTime(Encoding.ASCII.GetString(buffer));

            // The tag, if present, sits right after lastDate; this call sets protocolVersion
            // either to that tag or to the GetString3 default.
            GetProtocolVersionInformation(stream, licenseValue);

            string protocol = licenseValue.protocolVersion;
            if (protocol != StringTable.GetString3())
            {
                // Reads the two extra enum bytes in the same order SetLicensePropertiesV001 wrote
                // them.
                if (protocol == StringTable.GetString86())
                {
                    // query V001 Protocol V001
                    GetLicensePropertiesV001(stream, licenseValue);
                }
                else
                {
                    throw new NotImplementedException(StringTable.GetString87() + licenseValue.protocolVersion + StringTable.GetString88());
                }
            }

            return licenseValue;
        }

        /// <summary> Reads the protocol version information from an existing stream. </summary>
        /// <param name="stream"> The stream as input.</param>
        /// <param name="licenseValue"> The license value.</param>
        private static void GetProtocolVersionInformation(MemoryStream stream, RalvenorLicenseValue licenseValue)
        {
            // set to default
            licenseValue.protocolVersion = StringTable.GetString3();

            // The default is set before the read, so any exception caught below leaves the stream
            // treated as having no protocol block.
            try
            {
                // string   protocolVersion;      // at LicenseProtocolVersion                
                var buffer = new byte[4];
                // If the stream ends after lastDate, Read returns fewer bytes and the rest of the
                // buffer keeps its zeros.
                stream.Read(buffer, 0, 4);

                // read value
                string txt = Encoding.ASCII.GetString(buffer);
                // The four bytes count as a tag only if their text starts with GetString89;
                // anything else falls back to GetString3.
                licenseValue.protocolVersion = txt.StartsWith(StringTable.GetString89()) ? txt : StringTable.GetString3();
            }
            catch (Exception)
            {
                // ignore
            }
        }

        /// <summary>
        /// Must mirror SetLicensePropertiesV001: the hardware restrictions byte comes first, then
        /// the registration requirement byte.
        /// </summary>
        private static void GetLicensePropertiesV001(MemoryStream stream, RalvenorLicenseValue licenseValue)
        {
            // LicenseHardwareRestrictions hardwareRestrictions;
            licenseValue.hardwareRestrictions = (RalvenorLicenseProvider.LicenseHardwareRestrictions)stream.ReadByte();

            // LicenseRegistrationRequired registrationRequired;
            licenseValue.registrationRequired = (RalvenorLicenseProvider.LicenseRegistrationRequired)stream.ReadByte();
        }

        /// <summary> Sets the License Properties in Protocol V001 to a memory stream - License Protocol Version V001. </summary>
        /// <param name="licenseValue"> The memory stream to be set.</param>
        /// <param name="lic"> The lic.</param>
        private static void SetLicensePropertiesV001(MemoryStream licenseValue, RalvenorLicenseValue lic)
        {
            // string   protocolVersion;
            byte[] buffer = Encoding.ASCII.GetBytes(lic.ProtocolVersion);
            // Writes exactly the first four bytes of the tag text to match the four-byte read in
            // GetProtocolVersionInformation, so the tag must be at least four ASCII characters
            // long.
            licenseValue.Write(buffer, 0, ConstInstructionLength);

            // LicenseHardwareRestrictions hardwareRestrictions;
            byte b = (byte)lic.hardwareRestrictions;
            // Writes the two enum bytes in the order GetLicensePropertiesV001 reads them.
            licenseValue.WriteByte(b);

            // LicenseRegistrationRequired registrationRequired;
            b = (byte)lic.registrationRequired;
            licenseValue.WriteByte(b);
        }
    }
}
