/*
 * Gives typed access to user settings. Each property reads or writes a named entry through the
 * ApplicationSettingsBase indexer, and falls back to the text of its DefaultSettingValue,
 * converted to the property type, when no stored value exists. One synchronized instance, Default,
 * is shared by every caller, so a value set in one view model is seen at once by the others. The
 * key string in each getter and setter must equal the property name, because the indexer looks up
 * the setting by that name and throws for an unknown one.
 */
using System.Configuration;
using Ralvenor.Library;

namespace MBusTerminal.Properties
{
    /// <summary>
    /// The program's settings, kept per profile by ConfProfileProvider (one "Key=Value" line a
    /// setting in a .conf file).
    /// </summary>
    [SettingsProvider(typeof(ConfProfileProvider))]
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so reads and writes from different threads are
        /// serialized. Every caller uses this one object, never a fresh Settings.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Master command addresses follow, one per command and each defaulting to 1, so each
        /// command can go to a different address.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int MasterCommandAddress
        {
            // The cast unboxes the converted value, so the runtime type must be int. Changing the
            // property type also means changing this cast and the default text.
            get { return (int)this["MasterCommandAddress"]; }
            set { this["MasterCommandAddress"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int MasterCommandAddressSlaveInitialization
        {
            get { return (int)this["MasterCommandAddressSlaveInitialization"]; }
            set { this["MasterCommandAddressSlaveInitialization"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int MasterCommandAddressSynchronize
        {
            get { return (int)this["MasterCommandAddressSynchronize"]; }
            set { this["MasterCommandAddressSynchronize"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int MasterCommandAddressApplicationReset
        {
            get { return (int)this["MasterCommandAddressApplicationReset"]; }
            set { this["MasterCommandAddressApplicationReset"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int MasterCommandAddressSetBaudrate
        {
            get { return (int)this["MasterCommandAddressSetBaudrate"]; }
            set { this["MasterCommandAddressSetBaudrate"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int MasterCommandAddressDataRequest1
        {
            get { return (int)this["MasterCommandAddressDataRequest1"]; }
            set { this["MasterCommandAddressDataRequest1"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int MasterCommandAddressDataRequest2
        {
            get { return (int)this["MasterCommandAddressDataRequest2"]; }
            set { this["MasterCommandAddressDataRequest2"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int MasterCommandAddressDataSend
        {
            get { return (int)this["MasterCommandAddressDataSend"]; }
            set { this["MasterCommandAddressDataSend"] = value; }
        }

        /// <summary>
        /// This selection ID is text with default "1", while the addresses around it are ints.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public string MasterDefinitionSelectionOfSlaveDataID
        {
            get { return (string)this["MasterDefinitionSelectionOfSlaveDataID"]; }
            set { this["MasterDefinitionSelectionOfSlaveDataID"] = value; }
        }

        /// <summary>
        /// Block set sent in the MasterToSlave direction. VDRDataBlockViewModel reads and writes
        /// it, compares it with VDRDataBlock.SetID as text, and resets an empty value to "1".
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public string MasterDefinitionDataBlockSetID
        {
            get { return (string)this["MasterDefinitionDataBlockSetID"]; }
            set { this["MasterDefinitionDataBlockSetID"] = value; }
        }

        /// <summary>
        /// Header the slave answers with, compared with VDRHeader.HeaderID as text.
        /// VDRHeaderViewModel resets an empty value to "1".
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public string SlaveDefinitionHeaderID
        {
            get { return (string)this["SlaveDefinitionHeaderID"]; }
            set { this["SlaveDefinitionHeaderID"] = value; }
        }

        /// <summary>
        /// Block set sent in the SlaveToMaster direction, used the same way as the master set ID.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public string SlaveDefinitionDataBlockSetID
        {
            get { return (string)this["SlaveDefinitionDataBlockSetID"]; }
            set { this["SlaveDefinitionDataBlockSetID"] = value; }
        }

        /// <summary>
        /// Alarm code as an int, default 0.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int SlaveDefinitionAlarmCode
        {
            get { return (int)this["SlaveDefinitionAlarmCode"]; }
            set { this["SlaveDefinitionAlarmCode"] = value; }
        }

        /// <summary>
        /// Empty by default, meaning no serial port has been chosen yet.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SetupCommPort
        {
            get { return (string)this["SetupCommPort"]; }
            set { this["SetupCommPort"] = value; }
        }

        /// <summary>
        /// Baud rate as text, default "2400", so readers must parse it before use.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("2400")]
        public string SetupCommBaudrate
        {
            get { return (string)this["SetupCommBaudrate"]; }
            set { this["SetupCommBaudrate"] = value; }
        }

        /// <summary>
        /// Parity as text, default "EVEN".
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("EVEN")]
        public string SetupCommParity
        {
            get { return (string)this["SetupCommParity"]; }
            set { this["SetupCommParity"] = value; }
        }

        /// <summary>
        /// The default text "False" is parsed to a bool, and the getter's cast relies on that
        /// conversion.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool SetupCommEcho
        {
            get { return (bool)this["SetupCommEcho"]; }
            set { this["SetupCommEcho"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool SetupCommInterfacePower
        {
            get { return (bool)this["SetupCommInterfacePower"]; }
            set { this["SetupCommInterfacePower"] = value; }
        }

        /// <summary>
        /// An empty path is the default.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SetupTraceFilePath
        {
            get { return (string)this["SetupTraceFilePath"]; }
            set { this["SetupTraceFilePath"] = value; }
        }

        /// <summary>
        /// Trace destination is an integer code, default 2.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("2")]
        public int SetupTraceDestination
        {
            get { return (int)this["SetupTraceDestination"]; }
            set { this["SetupTraceDestination"] = value; }
        }

        /// <summary>
        /// Trace level is an integer code, default 0.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int SetupTraceLevel
        {
            get { return (int)this["SetupTraceLevel"]; }
            set { this["SetupTraceLevel"] = value; }
        }

        /// <summary>
        /// Device address as an int, default 1.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int SetupProtocolDeviceAddress
        {
            get { return (int)this["SetupProtocolDeviceAddress"]; }
            set { this["SetupProtocolDeviceAddress"] = value; }
        }

        /// <summary>
        /// Response timeout as text, default "3000", so it must be parsed before use.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("3000")]
        public string SetupProtocolResponseTimeout
        {
            get { return (string)this["SetupProtocolResponseTimeout"]; }
            set { this["SetupProtocolResponseTimeout"] = value; }
        }

        /// <summary>
        /// Data file paths, all empty by default. After a save, VDRDataBlockViewModel writes
        /// SetupMasterSendDataFile or SetupSlaveResponseReadoutFile, and VDRHeaderViewModel writes
        /// SetupSlaveResponseHeaderFile.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SetupSlaveSelectionDataFile
        {
            get { return (string)this["SetupSlaveSelectionDataFile"]; }
            set { this["SetupSlaveSelectionDataFile"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SetupMasterSendDataFile
        {
            get { return (string)this["SetupMasterSendDataFile"]; }
            set { this["SetupMasterSendDataFile"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SetupSlaveResponseHeaderFile
        {
            get { return (string)this["SetupSlaveResponseHeaderFile"]; }
            set { this["SetupSlaveResponseHeaderFile"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SetupSlaveResponseReadoutFile
        {
            get { return (string)this["SetupSlaveResponseReadoutFile"]; }
            set { this["SetupSlaveResponseReadoutFile"] = value; }
        }

        /// <summary>
        /// Folder, name, and full path of the configuration last loaded, each empty by default.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SetupConfigFilePath
        {
            get { return (string)this["SetupConfigFilePath"]; }
            set { this["SetupConfigFilePath"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SetupConfigFileName
        {
            get { return (string)this["SetupConfigFileName"]; }
            set { this["SetupConfigFileName"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SetupConfigFilePathNameLoaded
        {
            get { return (string)this["SetupConfigFilePathNameLoaded"]; }
            set { this["SetupConfigFilePathNameLoaded"] = value; }
        }

        /// <summary>
        /// Device toolbar visibility, shown by default.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ViewToolBarDevice
        {
            get { return (bool)this["ViewToolBarDevice"]; }
            set { this["ViewToolBarDevice"] = value; }
        }
    }
}
