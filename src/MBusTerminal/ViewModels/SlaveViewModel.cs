/*
 * Acts as the slave side of an M-Bus link. It takes each master request that the driver reports,
 * uses the address and the secondary selection state to decide whether the request concerns this
 * slave, and sends the reply that the command needs. It then publishes a view model describing the
 * request through RequestViewModel. The driver arrives by messenger, as do notices that reload the
 * header and data block view models from files named in Settings.Default. Class 2 replies are
 * built from those view models. IsSlaveSelectedSecondary carries selection state from one request
 * to the next.
 */
using MBusTerminal.Models;
using MBusTerminal.ModelAccess;
using MBusTerminal.Properties;
using MBusTerminal.ViewModels.Data;
using MBusTerminal.ViewModels.MasterRequests;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Ralvenor.Drivers.DriverMBus.Interfaces;
using Ralvenor.Drivers.DriverMBus.Models;
using Ralvenor.Drivers.DriverMBus.Models.MBus;
using Ralvenor.Drivers.DriverMBus.Models.Telegrams;
using Ralvenor.Library;
using Ralvenor.Library.MVVM;
using Ralvenor.Library.MVVM.Messaging;

namespace MBusTerminal.ViewModels
{
    public class SlaveViewModel : ViewModelBase
    {
        #region consts
        /// <summary>
        /// Fixed captions that the constructor copies into LeftSideHeader and RightSideHeader.
        /// </summary>
        private const string constLeftSideHeader = "Slave definitions";
        private const string constRightSideHeader = "Command received from master";
        #endregion

        #region members
        /// <summary>
        /// Created on first read of MbusSendAckCommand and reused after that.
        /// </summary>
        private RelayCommand mbusSendAckCommand;
        private IUserApplicationStatus applicationStatus;
        private VDRHeaderViewModel headerViewModel;
        private VDRDataBlockViewModel dataBlockViewModel;
        /// <summary>
        /// There is one view model per request kind. Each handler fills its own instance and
        /// publishes it through RequestViewModel, so repeats of a request reuse the same object.
        /// The exception is sndudViewModel, which is replaced on every data send that is handled.
        /// </summary>
        private SlaveInitViewModel slaveInitViewModel;
        private AppResetViewModel appResetViewModel;
        private UD1RequestViewModel ud1RequestViewModel;
        private UD2RequestViewModel ud2RequestViewModel;
        private SNDUDViewModel sndudViewModel;
        private BaudRequestViewModel baudViewModel;
        private SLSELRequestViewModel slselViewModel;
        private SynchActionViewModel synchViewModel;
        private RelayCommand splitLeftCommand;
        private RelayCommand splitRightCommand;
        private RelayCommand splitLeftRightCommand;
        /// <summary>
        /// Driver received through the messenger. It stays null until a driver message arrives, and
        /// the request handlers and the send-ACK command call it directly.
        /// </summary>
        private IMbusDriver mbusInterface;
        /// <summary>
        /// Settings.Default supplies the file names, the protocol device address and the alarm
        /// code. SlaveDefinitionAlarmCode also writes the alarm code back into it.
        /// </summary>
        private Settings settings;
        private IDialogService dialogService;
        #endregion

        /// <summary>
        /// Loads both data view models before registering for messages. It then creates the request
        /// view models, sets the pane captions and starts with both panes at equal width.
        /// </summary>
        public SlaveViewModel(IDialogService dialogService, IUserApplicationStatus applicationStatus)
        {
            this.dialogService = dialogService;
            this.applicationStatus = applicationStatus;

            settings = Settings.Default;

            //init view models
            initializeDataViewModels("ALL");

            //register messages
            Messenger.Instance.Register<IMbusDriver>(this, "MBusInterface", mbusInterfaceHandler);
            Messenger.Instance.Register<TaskScheduler>(this, "SettingsMessage", settingsMessageHandler);
            Messenger.Instance.Register<string>(this, "DataFileChanged", dataFileChangedHandler);

            slaveInitViewModel = new SlaveInitViewModel();
            appResetViewModel = new AppResetViewModel();
            ud1RequestViewModel = new UD1RequestViewModel();
            ud2RequestViewModel = new UD2RequestViewModel();
            sndudViewModel = new SNDUDViewModel();
            baudViewModel = new BaudRequestViewModel();
            slselViewModel = new SLSELRequestViewModel();
            synchViewModel = new SynchActionViewModel();


            this.LeftSideHeader = constLeftSideHeader;
            this.RightSideHeader = constRightSideHeader;

            SplitLeftRightExecute(null);
        }

        /// <summary>
        /// Any settings message reloads both the header and the data block view models from the
        /// file names currently in settings. The scheduler argument is ignored.
        /// </summary>
        private void settingsMessageHandler(TaskScheduler parameter)
        {
            initializeDataViewModels("ALL");
        }
        /// <summary>
        /// The message text picks what to reload: SHDF reloads the header file, SRDF reloads the
        /// readout file and ALL reloads both. Any other text changes nothing.
        /// </summary>
        private void dataFileChangedHandler(string parameter)
        {
            initializeDataViewModels(parameter);
        }
        /// <summary>
        /// The handler is detached from the old driver only when null arrives. Any non-null driver
        /// gets the handler attached and becomes the one that replies are sent through.
        /// </summary>
        private void mbusInterfaceHandler(IMbusDriver parameter)
        {
            if ((parameter == null) && (mbusInterface != null))
            {
                this.mbusInterface.MBusRequestHandler -= mbusInterface_MBusRequestHandler;
            }
            this.mbusInterface = parameter;

            if (this.mbusInterface != null)
            {
                this.mbusInterface.MBusRequestHandler += mbusInterface_MBusRequestHandler;
            }
        }

        /// <summary>
        /// Frames sent to the secondary selection address go through the selection logic, and
        /// broadcast frames are always handled. Any other frame is handled only when its address
        /// equals the configured device address and is not the reserved address; everything else is
        /// ignored without a reply.
        /// </summary>
        private void mbusInterface_MBusRequestHandler(object sender, MBusRequestEventArgs e)
        {
            MBusData cmd = e.Request.Data;

            if (cmd.DeviceAddress == (Byte)MBusAddresses.SecondarySelection)
            {
                MBusDataSLSEL selection = cmd as MBusDataSLSEL;
                // A frame at the selection address that is not parsed as a selection request is
                // passed on only while this slave is already selected. In that case the selection
                // view is not updated.
                if (selection == null)
                {
                    //cant interpret command
                    //just forward the package to lower layer, no response
                    if (IsSlaveSelectedSecondary == true)
                    {
                        processSelected(cmd);
                    }
                    return;
                }

                // With no user data there is nothing to compare, so the slave simply becomes
                // selected.
                if (selection.UserData.Length == 0)
                {
                    //Is secondary already selected? 
                    //No expected answer got to state "selected"
                    IsSlaveSelectedSecondary = true;
                }
                else if (String.IsNullOrEmpty(selection.FabricationNumber) == true)
                {
                    //FabricatuionNumber is * (masked)
                    var records = VdrHeaderViewModel.VdrHeaderCollection.Where(vdr => vdr.HeaderID == VdrHeaderViewModel.SlaveDefinitionHeaderID).ToList();
                    // The masked case compares identification number, manufacturer, generation and
                    // device name, but not the fabrication number. records[0] throws if no header
                    // carries the slave definition ID.
                    VDRHeader headerVDR = records[0];

                    // The header's device type is converted to int and looked up in
                    // Telegram_DHTable, and the Name column of that record is compared with
                    // selection.Device. The header version must also convert to a byte.
                    string deviceType = Telegram_DHTable.FindRecord(Convert.ToInt32(headerVDR.DeviceType))["Name"].ToString();
                    if ((headerVDR.DeviceNumber == selection.IdentificationNumber) &&
                        (headerVDR.Manufacturer == selection.ManufacturerIdentification) &&
                        (Convert.ToByte(headerVDR.Version) == selection.Generation) &&
                        (deviceType == selection.Device))
                    {
                        IsSlaveSelectedSecondary = true;
                    }
                    else
                    {
                        IsSlaveSelectedSecondary = false;
                    }
                    //no response expected for selection request
                    //if case of selection an ACK will be send to master
                }
                else
                {
                    //FabricationNumber is given
                    VDRHeader headerVDR = VdrHeaderViewModel.VdrHeaderCollection.Where(vdr => vdr.HeaderID == VdrHeaderViewModel.SlaveDefinitionHeaderID).First();
                    // Uses the same four checks as the masked case plus the fabrication number, so
                    // all five must match. First throws if no header carries the slave definition
                    // ID.
                    if ((headerVDR.DeviceNumber == selection.IdentificationNumber) &&
                        (headerVDR.Manufacturer == selection.ManufacturerIdentification) &&
                        (Convert.ToByte(headerVDR.Version) == selection.Generation) &&
                        (Telegram_DHTable.FindRecord(Convert.ToInt32(headerVDR.DeviceType))["Name"].ToString() == selection.Device) &&
                        (headerVDR.FabricationNumber == selection.FabricationNumber))
                    {
                        IsSlaveSelectedSecondary = true;
                    }
                    else
                    {
                        IsSlaveSelectedSecondary = false;
                    }
                    //no response expected for selection request
                    //if case of selection an ACK will be send to master
                }
                // Only a match is acknowledged; a failed selection sends nothing to the master.
                if (IsSlaveSelectedSecondary == true)
                {
                    mbusInterface.SendACK();
                }
                // The selection view is updated whichever way the selection went, showing the
                // request and whether it selected this slave.
                this.slselViewModel.DataSLSEL = selection;
                this.slselViewModel.SecondarySelectionState = IsSlaveSelectedSecondary;
                this.RequestViewModel = slselViewModel;
            }
            else if (cmd.DeviceAddress == (Byte)MBusAddresses.Broadcast)
            {
                // Broadcast frames are handled without checking the secondary selection state.
                processSelected(cmd);
            }
            else if (
                (cmd.DeviceAddress != (Byte)MBusAddresses.Reserved) &&
                (Convert.ToByte(settings.SetupProtocolDeviceAddress) == cmd.DeviceAddress)
                )
            {
                // Primary addressing: the configured address is converted to a byte, so a setting
                // of 5 means frames addressed to 5 are handled.
                processSelected(cmd);
            }
        }

        /// <summary>
        /// Sends the reply each command needs and shows the matching request view. Commands not
        /// listed here get no reply and leave RequestViewModel unchanged.
        /// </summary>
        private void processSelected(MBusData data)
        {
            if (data.Command == MBusCommands.ApplicationReset)
            {
                mbusInterface.SendACK();
                this.appResetViewModel.SlaveAddress = data.DeviceAddress.ToString();
                // The first user data byte is taken as the reset code; a reset without one resets
                // all. If it is not a defined ApplicationResetCodes value, GetName returns null.
                this.appResetViewModel.ResetCode = Enum.GetName(typeof(ApplicationResetCodes), data.UserData.Length > 0 ? data.UserData[0] : (byte)ApplicationResetCodes.All);

                this.RequestViewModel = appResetViewModel;
            }
            else if (data.Command == MBusCommands.MasterSlaveInitialization)
            {
                //no sec select after init
                IsSlaveSelectedSecondary = false;
                // Initialization ends any secondary selection, and the selection view is updated
                // so it does not keep showing the old state.
                this.slselViewModel.SecondarySelectionState = IsSlaveSelectedSecondary;

                //send response
                mbusInterface.SendACK();
                this.slaveInitViewModel.SlaveAddress = data.DeviceAddress.ToString();

                this.RequestViewModel = slaveInitViewModel;
            }
            else if (data.Command == MBusCommands.SynchronizeAction)
            {
                //no response
                this.synchViewModel.SlaveAddress = data.DeviceAddress.ToString();
                // A synchronize action gets no reply; only the view is updated.
                this.RequestViewModel = synchViewModel;
            }
            else if (data.Command == MBusCommands.MasterDataSend)
            {
                // The ACK is sent before the type check. A data send that is not an MBusDataRSPUD
                // is therefore acknowledged but leaves the view unchanged.
                mbusInterface.SendACK();
                //slave may execute some write actions form master
                MBusDataRSPUD slaveDataResponse = data as MBusDataRSPUD;
                if (slaveDataResponse != null)
                {
                    // Each data send builds a new view model, which replaces the previous one in
                    // the field.
                    sndudViewModel = new SNDUDViewModel(slaveDataResponse);
                    this.RequestViewModel = sndudViewModel;
                }
            }
            else if (data.Command == MBusCommands.MasterRequestForClass1Data)
            {
                // A class 1 request is answered by the driver's alarm report, carrying the
                // configured alarm code cast to a byte.
                mbusInterface.ReportAlarm(data.DeviceAddress, (Byte)settings.SlaveDefinitionAlarmCode);
                this.ud1RequestViewModel.SlaveAddress = data.DeviceAddress.ToString();
                // The code is shown as two uppercase hex digits, for example 10 becomes 0A and 255
                // becomes FF. In the default unchecked context a setting of 300 is cast to 44 and
                // shown as 2C.
                this.ud1RequestViewModel.AlarmCode = String.Format("{0:X2}", (Byte)settings.SlaveDefinitionAlarmCode);

                this.RequestViewModel = ud1RequestViewModel;
            }
            else if (data.Command == MBusCommands.MasterRequestForClass2Data)
            {
                //send response
                MBusDataRSPUD response = getMBusDataRSPUD(data.DeviceAddress);
                // The class 2 reply is rebuilt from the current header and data block view models
                // on every request, so edits made there appear in the next reply.
                mbusInterface.ResponseUserData2(response);
                this.ud2RequestViewModel.SlaveAddress = data.DeviceAddress.ToString();

                this.RequestViewModel = ud2RequestViewModel;
            }
            else if (
                (data.Command == MBusCommands.SetBaud300) ||
                (data.Command == MBusCommands.SetBaud600) ||
                (data.Command == MBusCommands.SetBaud1200) ||
                (data.Command == MBusCommands.SetBaud2400) ||
                (data.Command == MBusCommands.SetBaud4800) ||
                (data.Command == MBusCommands.SetBaud9600) ||
                (data.Command == MBusCommands.SetBaud19200) ||
                (data.Command == MBusCommands.SetBaud38400)
                )
            {
                //command is: change protocol to another baudrate

                int baud = 300; 
                // The starting value of 300 is always overwritten, because the enclosing condition
                // admits only the eight commands handled here.
                switch (data.Command)
                {
                    case MBusCommands.SetBaud300:
                        baud = 300;
                        break;
                    case MBusCommands.SetBaud600:
                        baud = 600;
                        break;
                    case MBusCommands.SetBaud1200:
                        baud = 1200;
                        break;
                    case MBusCommands.SetBaud2400:
                        baud = 2400;
                        break;
                    case MBusCommands.SetBaud4800:
                        baud = 4800;
                        break;
                    case MBusCommands.SetBaud9600:
                        baud = 9600;
                        break;
                    case MBusCommands.SetBaud19200:
                        baud = 19200;
                        break;
                    case MBusCommands.SetBaud38400:
                        baud = 38400;
                        break;
                }
                //1. first send ACK as a master response, nothing happend till now
                mbusInterface.SendACK();

                //2. baudswitch
                //hardware dependend realization for every converter
                this.baudViewModel.SlaveAddress = data.DeviceAddress.ToString();
                this.baudViewModel.Baudrate = baud.ToString();

                this.RequestViewModel = this.baudViewModel;

                // Blocks the thread that raised the request for one second. This lets the ACK
                // leave at the old rate before the serial port switches to the new one.
                Thread.Sleep(1000);

                //set new baudrate after 1 sec since ACK has been sent
                mbusInterface.SerialPort.SetBaudrateSerialPort(baud);
            }
        }
        /// <summary>
        /// Builds the reply to a class 2 request. Header fields come from the record with
        /// SlaveDefinitionHeaderID, and data blocks come from every record whose SetID equals
        /// MappedDefinitionDataBlockSetID, kept in collection order. Text fields go through Convert
        /// and Enum.Parse, so a bad value throws before ResponseUserData2 is called and no reply is
        /// sent.
        /// </summary>
        private MBusDataRSPUD getMBusDataRSPUD(byte deviceAddress)
        {
            //use datablocks related to sheme D/H
            string id = dataBlockViewModel.MappedDefinitionDataBlockSetID;
            //get related header information from setup

            //filter datablocks related to slave definition (SDB)
            var dataBlocks = dataBlockViewModel.VdrDataBlockCollection.Where(vdr => vdr.SetID == id).ToList();

            string headerID = headerViewModel.SlaveDefinitionHeaderID;

            // First throws if no header carries the slave definition ID.
            var header = headerViewModel.VdrHeaderCollection.Where(hdr => hdr.HeaderID == headerID).First();
            // DeviceType is inserted unquoted into a DataTable filter expression; for example 7
            // gives Code = 7. The first column of the first matching row becomes the device type
            // text, and indexing throws if no row matches.
            string deviceTypeCode = DeviceTypeRepository.DeviceTypeTable.Select("Code = " + header.DeviceType)[0][0].ToString();

            MBusDataRSPUD response = new MBusDataRSPUD();
            response.DeviceAddress = deviceAddress;
            response.Command = MBusCommands.SlaveVarDataRspH12;
            response.Header = new MBusData_HD();
            response.Header.IdentificationNumber = header.DeviceNumber;
            response.Header.ManufacturerIdentification = header.Manufacturer;
            response.Header.DeviceType = deviceTypeCode;
            response.Header.Version = Convert.ToByte(header.Version);
            // Status and Signature hold enum member names. Enum.Parse with ignoreCase set to true
            // accepts any casing but throws for a name that is not a member.
            response.Header.Status = (Telegram_DH.DHStates)Enum.Parse(typeof(Telegram_DH.DHStates), header.Status, true);
            response.Header.Signature = (Telegram_DH.Signatures)Enum.Parse(typeof(Telegram_DH.Signatures), header.Signature, true);
            foreach (VDRDataBlock vdb in dataBlocks)
            {
                MBusData_VDB vdbModel = new MBusData_VDB();
                //DIB

                vdbModel.DIB = new MBusData_DIB();
                // Storage number, tariff and unit are converted to unsigned numbers, so negative
                // or non-numeric text throws.
                vdbModel.DIB.StorageNumber = Convert.ToUInt64(vdb.StorageNumber);
                vdbModel.DIB.Tariff = Convert.ToUInt32(vdb.Tariff);
                vdbModel.DIB.DeviceUnit = Convert.ToUInt32(vdb.UnitNumber);
                vdbModel.DIB.FunctionFieldType = (Telegram_DIB.FunctionFieldTypes)Enum.Parse(typeof(Telegram_DIB.FunctionFieldTypes), vdb.DataFunction, true);
                vdbModel.DIB.DataType = (Telegram_DIB.DataTypes)Enum.Parse(typeof(Telegram_DIB.DataTypes), vdb.DataType, true);
                // Only variable-length data carries a length type to parse. Every other data type
                // gets Undefined, and its VarLengthType text is never read.
                if (vdbModel.DIB.DataType == Telegram_DIB.DataTypes.VariableLength)
                {
                    vdbModel.DIB.VarLengthType = (Telegram_DIB.VarLengthTypes)Enum.Parse(typeof(Telegram_DIB.VarLengthTypes), vdb.VarLengthType, true);
                }
                else
                {
                    vdbModel.DIB.VarLengthType = Telegram_DIB.VarLengthTypes.Undefined;
                }

                //VIB's               
                vdbModel.VIB = new MBusData_VIB();
                vdbModel.VIB.VIF = vdb.VIF;
                vdbModel.VIB.VIFPlainText = vdb.VIFEPlaintext;
                // Counts the leading non-empty VIFE entries and stops at the first null or empty
                // one, so entries after a gap are dropped. For example, with VIFEs a, b, empty, c,
                // only two are copied.
                int vifeFilled = 0;
                foreach (String vifeString in vdb.VIFEs)
                {
                    if (String.IsNullOrEmpty(vifeString) == true)
                    {
                        break;
                    }
                    vifeFilled += 1;
                }
                // The array is sized to the counted entries, so it is empty when the first VIFE is
                // empty.
                vdbModel.VIB.VIFEs = new String[vifeFilled];
                for (int i = 0; i < vifeFilled; i++)
                {
                    vdbModel.VIB.VIFEs[i] = vdb.VIFEs[i];
                }
                // The data value text is passed on unchanged for the data block to encode.
                vdbModel.UD_DataValue = vdb.DataValue;

                response.DataBlocks.Add(vdbModel);
            }

            return response;
        }

        #region mbus command ui
        //sends an ACK to the master, internal only
        public ICommand MbusSendAckCommand
        {
            // Creates the command once and returns the same instance on every read.
            get
            {
                if (mbusSendAckCommand == null)
                {
                    mbusSendAckCommand = new RelayCommand(MbusSendAckExecute, MbusSendAckCanExecute);
                }
                return mbusSendAckCommand;
            }
        }
        public void MbusSendAckExecute(object parameter)
        {
            executeACK();
        }
        public bool MbusSendAckCanExecute(object parameter)
        {
            // The button is enabled only when the application status allows commands and a driver
            // has been received.
            return applicationStatus.ApplicationCanExecute() && (mbusInterface != null);
        }
        /// <summary>
        /// Sets the wait cursor and processing status for the duration of the send. The finally
        /// block always restores the default cursor.
        /// </summary>
        private void executeACK()
        {
            SetCursorWait();
            applicationStatus.SetApplicationStatus(UserApplicationStatus.ProcessingCommand, "");

            try
            {
                // The configured device address is converted first. An address that
                // Convert.ToInt32 rejects therefore ends in the error status instead of an ACK.
                Convert.ToInt32(settings.SetupProtocolDeviceAddress);
                mbusInterface.SendACK();
                applicationStatus.SetApplicationStatus(UserApplicationStatus.Idle, "");
            }
            catch (Exception e)
            {
                // The pause comes before the error status.
                Thread.Sleep(1000);
                // The exception message becomes the status text shown to the user.
                applicationStatus.SetApplicationStatus(UserApplicationStatus.Error, e.Message);
            }
            finally
            {
                SetCursorDefault();
            }
        }
        #endregion

        #region split view commands
        public ICommand SplitLeftCommand
        {
            get
            {
                if (splitLeftCommand == null)
                {
                    splitLeftCommand = new RelayCommand(SplitLeftExecute, SplitLeftCanExecute);
                }
                return splitLeftCommand;
            }
        }
        public void SplitLeftExecute(object parameter)
        {
            // A 2* width against an 8* width gives the left pane 20 percent of the width and the
            // right pane 80 percent.
            SplitLeftGridWidth = new System.Windows.GridLength(2, System.Windows.GridUnitType.Star);
            SplitRightGridWidth = new System.Windows.GridLength(8, System.Windows.GridUnitType.Star);
        }
        public bool SplitLeftCanExecute(object parameter)
        {
            return (true);
        }

        public ICommand SplitRightCommand
        {
            get
            {
                if (splitRightCommand == null)
                {
                    splitRightCommand = new RelayCommand(SplitRightExecute, SplitRightCanExecute);
                }
                return splitRightCommand;
            }
        }
        public void SplitRightExecute(object parameter)
        {
            // The mirror of SplitLeftExecute: the left pane gets 80 percent and the right pane 20
            // percent.
            SplitLeftGridWidth = new System.Windows.GridLength(8, System.Windows.GridUnitType.Star);
            SplitRightGridWidth = new System.Windows.GridLength(2, System.Windows.GridUnitType.Star);
        }
        public bool SplitRightCanExecute(object parameter)
        {
            return (true);
        }

        public ICommand SplitLeftRightCommand
        {
            get
            {
                if (splitLeftRightCommand == null)
                {
                    splitLeftRightCommand = new RelayCommand(SplitLeftRightExecute, SplitLeftRightCanExecute);
                }
                return splitLeftRightCommand;
            }
        }
        public void SplitLeftRightExecute(object parameter)
        {
            // Equal star widths give each pane half of the width; the constructor uses this as the
            // starting layout.
            SplitLeftGridWidth = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star);
            SplitRightGridWidth = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star);
        }
        public bool SplitLeftRightCanExecute(object parameter)
        {
            return (true);
        }
        #endregion

        #region split view
        private System.Windows.GridLength splitLeftGridWidth;
        public System.Windows.GridLength SplitLeftGridWidth
        {
            get { return (splitLeftGridWidth); }
            set
            {
                // GridLength equality compares both the value and the unit type, so setting the
                // same width again raises no notification.
                if (splitLeftGridWidth == value)
                {
                    return;
                }
                splitLeftGridWidth = value;
                this.RaisePropertyChangedEvent("SplitLeftGridWidth");
            }
        }

        private System.Windows.GridLength splitRightGridWidth;
        public System.Windows.GridLength SplitRightGridWidth
        {
            get { return (splitRightGridWidth); }
            set
            {
                if (splitRightGridWidth == value)
                {
                    return;
                }
                splitRightGridWidth = value;
                this.RaisePropertyChangedEvent("SplitRightGridWidth");
            }
        }

        #endregion

        /// <summary>
        /// Assigning through the properties raises change notifications, so bound views and later
        /// requests see the newly loaded files. Once assigned, the fields refer only to the new
        /// instances.
        /// </summary>
        private void initializeDataViewModels(string parameter)
        {
            if (parameter == "ALL")
            {
                VdrHeaderViewModel = new VDRHeaderViewModel(dialogService, settings.SetupSlaveResponseHeaderFile);
                VdrDataBlockViewModel = new VDRDataBlockViewModel(dialogService,
                    VDRDataBlockViewModel.DataDirections.SlaveToMaster,
                    settings.SetupSlaveResponseReadoutFile);
            }
            else if (parameter == "SHDF")
            {
                VdrHeaderViewModel = new VDRHeaderViewModel(dialogService, settings.SetupSlaveResponseHeaderFile);
            }
            else if (parameter == "SRDF")
            {
                VdrDataBlockViewModel = new VDRDataBlockViewModel(dialogService,
                    VDRDataBlockViewModel.DataDirections.SlaveToMaster,
                    settings.SetupSlaveResponseReadoutFile);
            }
        }
        /// <summary>
        /// Shares its field with getMBusDataRSPUD and the selection checks, so a reload changes
        /// both the replies and the matching.
        /// </summary>
        public VDRHeaderViewModel VdrHeaderViewModel
        {
            get
            {
                return (headerViewModel);
            }
            set
            {
                if (headerViewModel == value)
                {
                    return; //No next
                }
                headerViewModel = value;
                RaisePropertyChangedEvent("VdrHeaderViewModel");
            }
        }
        public VDRDataBlockViewModel VdrDataBlockViewModel
        {
            get
            {
                return (dataBlockViewModel);
            }
            set
            {
                if (dataBlockViewModel == value)
                {
                    return; //No next
                }
                dataBlockViewModel = value;
                RaisePropertyChangedEvent("VdrDataBlockViewModel");
            }
        }

        /// <summary>
        /// Raises change notifications for the six slave definition header names so that bindings
        /// on them read their values again.
        /// </summary>
        private void relaodSettings()
        {
            //Info
            RaisePropertyChangedEvent("SlaveDefHDDeviceType");
            RaisePropertyChangedEvent("SlaveDefHDDeviceState");
            RaisePropertyChangedEvent("SlaveDefHDDeviceSignature");
            RaisePropertyChangedEvent("SlaveDefHDIdentificationNumber");
            RaisePropertyChangedEvent("SlaveDefHDManufacturer");
            RaisePropertyChangedEvent("SlaveDefHDVersion");
        }

        /// <summary>
        /// Reads through to whichever data block view model is current at the time of the get.
        /// </summary>
        public List<NameCodeItem> VIBTableHex8
        {
            get { return (VdrDataBlockViewModel.VIBTableHex8); }
        }

        /// <summary>
        /// Backed directly by Settings.Default. The class 1 handler reads the same setting, so a
        /// change applies to the next alarm report.
        /// </summary>
        public int SlaveDefinitionAlarmCode
        {
            get
            {
                return (settings.SlaveDefinitionAlarmCode);
            }
            set
            {
                if (settings.SlaveDefinitionAlarmCode == value) { return; }
                settings.SlaveDefinitionAlarmCode = value;
                RaisePropertyChangedEvent("SlaveDefinitionAlarmCode");
            }
        }
        #region RequestViewModel
        private ViewModelBase requestViewModel;
        /// <summary>
        /// The right-hand pane binds to this property. Setting the instance already held raises no
        /// notification here.
        /// </summary>
        public ViewModelBase RequestViewModel
        {
            get
            {
                return (requestViewModel);
            }
            set
            {
                if (requestViewModel == value)
                {
                    return; //No next
                }
                requestViewModel = value;
                RaisePropertyChangedEvent("RequestViewModel");
            }
        }
        #endregion

        #region headers
        /// <summary>
        /// Caption above the left pane, set once by the constructor from constLeftSideHeader.
        /// </summary>
        private string leftSideHeader;
        public string LeftSideHeader
        {
            get
            {
                return (leftSideHeader);
            }
            set
            {
                if (leftSideHeader == value)
                {
                    return; //No next
                }
                leftSideHeader = value;
                RaisePropertyChangedEvent("LeftSideHeader");
            }
        }
        private string rightSideHeader;
        public string RightSideHeader
        {
            get
            {
                return (rightSideHeader);
            }
            set
            {
                if (rightSideHeader == value)
                {
                    return; //No next
                }
                rightSideHeader = value;
                RaisePropertyChangedEvent("RightSideHeader");
            }
        }
        #endregion

        private bool isSlaveSelected;
        /// <summary>
        /// Secondary selection state shared by the handlers. Selection requests set or clear it and
        /// initialization clears it. It is also checked for frames at the selection address that
        /// are not selection requests.
        /// </summary>
        public bool IsSlaveSelectedSecondary
        {
            get
            {
                return (isSlaveSelected);
            }
            set
            {
                if (isSlaveSelected == value)
                {
                    return; //No next
                }
                isSlaveSelected = value;
                RaisePropertyChangedEvent("IsSlaveSelectedSecondary");
            }
        }
    }
}
