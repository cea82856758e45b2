/*
 * Drives an M-Bus master from a WPF view. Each command button is a lazily created RelayCommand
 * whose execute method marks the application busy, shows the wait cursor and hands the driver, a
 * target address from the settings and a result callback to the MBusIORepository. The callbacks
 * read the slave's answer, choose the response view model shown on the right and restore the
 * cursor and status. Commands stay disabled until a driver arrives through the messenger, which
 * also triggers reloading of the data-file view models that supply the slave-selection and
 * send-data contents.
 */
using MBusTerminal.Models;
using MBusTerminal.ModelAccess;
using MBusTerminal.ViewModels.Data;
using MBusTerminal.ViewModels.SlaveResponses;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Ralvenor.Drivers.DriverMBus.Interfaces;
using Ralvenor.Drivers.DriverMBus.Models;
using Ralvenor.Drivers.DriverMBus.Models.MBus;
using Ralvenor.Drivers.DriverMBus.Models.Telegrams;
using Ralvenor.Library.MVVM;
using Ralvenor.Library.MVVM.Messaging;


namespace MBusTerminal.ViewModels
{
    public class MasterViewModel : ViewModelBase
    {

        #region Member fields

        /// <summary>
        /// Header texts. setResponseViewModel switches the right header between the two right-side
        /// constants, depending on whether the info view is shown.
        /// </summary>
        private const string constLeftSideHeader = "Commands to Slave";
        private const string constRightSideHeaderInfo = "Master information";
        private const string constRightSideHeaderResponse = "Responses from Slave";

        /// <summary>
        /// Response view models are created once in the constructor and reused, with their
        /// SlaveAddress overwritten before they are shown. The exception is vdrViewModel, which
        /// resultRSPUDMethod replaces with a new instance for each normal response.
        /// </summary>
        private VDRViewModel vdrViewModel;
        private ACKViewModel ackViewModel;
        private InfoViewModel infoViewModel;
        private TimeoutViewModel timeoutViewModel;
        private AlarmViewModel alarmViewModel;

        /// <summary>
        /// Each command field stays null until its property is first read, and the instance is
        /// cached from then on.
        /// </summary>
        private RelayCommand mbusInitSlaveCommand;
        private RelayCommand mbusSelectSlaveNoDataCommand;
        private RelayCommand mbusSelectSlaveWithDataCommand;
        private RelayCommand mbusSynchronizeCommand;
        private RelayCommand mbusApplicationResetCommand;
        private RelayCommand mbusSetBaudrateCommand;

        private RelayCommand mbusRequestClassData1Command;
        private RelayCommand mbusRequestClassData2Command;
        private RelayCommand mbusSendDataCommand;

        // Left Right splitter
        private RelayCommand splitLeftCommand;
        private RelayCommand splitRightCommand;
        private RelayCommand splitLeftRightCommand;

        // tools
        private RelayCommand toolProtocolTestCommand;

        // M-bus IO repository
        private MBusIORepository repoMBusIO;
        /// <summary>
        /// Captured in the constructor from the creating thread's synchronization context and
        /// passed to every repository call together with its result callback.
        /// </summary>
        private TaskScheduler userInterfaceTaskScheduler;

        // M-bus driver
        private IMbusDriver mbusInterface;

        /// <summary>
        /// Gate for every M-Bus command. CanExecute asks it whether commands may run, and each
        /// execute path sets it to ProcessingCommand and later to Idle or Error.
        /// </summary>
        private IUserApplicationStatus applicationStatus;
        /// <summary>
        /// These two are replaced rather than updated by initializeDataViewModels whenever a data
        /// file is reloaded. getMBusDataRSPUD and getMBusDataSlaveSelection read whichever instance
        /// is current at send time.
        /// </summary>
        private VDRDataBlockViewModel dataBlockViewModel;
        private SLSELDataViewModel sosViewModel;

        /// <summary>
        /// Holds Settings.Default. The MasterCommandAddress properties read and write it directly,
        /// so an address edited in the view is the one the execute methods read on the next
        /// command.
        /// </summary>
        private MBusTerminal.Properties.Settings settings;
        private IDialogService dialogService;

        /// <summary>
        /// Content of the right pane. Command paths set it through setResponseViewModel, which also
        /// updates the header. The constructor sets it and the header separately.
        /// </summary>
        private ViewModelBase responseViewModel;
        /// <summary>
        /// Star widths bound to the two pane columns. Only the three split commands and the
        /// constructor change them.
        /// </summary>
        private GridLength splitLeftGridWidth;
        private GridLength splitRightGridWidth;


        /// <summary>
        /// Text typed for the target rate. It is parsed only when Set Baudrate runs, so any text is
        /// accepted until then.
        /// </summary>
        private string mbusSetBaudrateBaud;
        /// <summary>
        /// OldBaudrate and NewBaudrate both start at the configured rate. Each Set Baudrate run
        /// shifts the previous target into OldBaudrate.
        /// </summary>
        private int oldBaudrate;
        private int newBaudrate;

        /// <summary>
        /// Selected reset code kept as an enum name string. It is converted back to the enum only
        /// when a reset is sent.
        /// </summary>
        private string applicationResetCode;

        private string leftSideHeader;
        private string rightSideHeader;

        #endregion

        #region Public constructor

        public MasterViewModel(IDialogService dialogService, IUserApplicationStatus applicationStatus)
        {
            this.settings = MBusTerminal.Properties.Settings.Default;
            this.dialogService = dialogService;

            this.applicationStatus = applicationStatus;

            // Stays null until a driver arrives on the "MBusInterface" message. Until then every
            // M-Bus CanExecute returns false.
            this.mbusInterface = null;

            // Three messenger subscriptions keyed by token: a driver instance, a settings-change
            // notification, and a changed data file identified by a code string.
            Messenger.Instance.Register<IMbusDriver>(this, "MBusInterface", mbusInterfaceHandler);
            Messenger.Instance.Register<TaskScheduler>(this, "SettingsMessage", settingsMessageHandler);
            Messenger.Instance.Register<String>(this, "DataFileChanged", dataFileChangedHandler);


            // The settings rate string seeds the editable text and, further down, OldBaudrate and
            // NewBaudrate. Convert.ToInt32 throws FormatException during construction if that
            // string is not a number.
            MbusSetBaudrateBaud = this.settings.SetupCommBaudrate;
            // Starts at the All name, so a reset sent without choosing a code targets All.
            ApplicationResetCode = ApplicationResetCodes.All.ToString();


            // Loads both data-file view models before anything can read them.
            initializeDataViewModels("ALL");

            vdrViewModel = new VDRViewModel();
            ackViewModel = new ACKViewModel();
            infoViewModel = new InfoViewModel();
            infoViewModel.Baudrate = this.settings.SetupCommBaudrate;
            timeoutViewModel = new TimeoutViewModel();
            alarmViewModel = new AlarmViewModel();

            // Set directly rather than through setResponseViewModel. The matching info header is
            // assigned a few lines below.
            ResponseViewModel = infoViewModel;

            // Must run on the UI thread: FromCurrentSynchronizationContext throws
            // InvalidOperationException when the current thread has no synchronization context.
            userInterfaceTaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            // One repository instance serves every asynchronous command. The synchronize command
            // calls the driver directly instead.
            repoMBusIO = new MBusIORepository();

            LeftSideHeader = constLeftSideHeader;
            RightSideHeader = constRightSideHeaderInfo;

            OldBaudrate = Convert.ToInt32(MbusSetBaudrateBaud);
            NewBaudrate = Convert.ToInt32(MbusSetBaudrateBaud);

            // Starts with an even 1:1 split of the two panes.
            SplitLeftRightExecute(null);
        }

        /// <summary>
        /// Receiving a driver enables the commands whose CanExecute checks for it and resets the
        /// right pane to master information. A null payload disables them again.
        /// </summary>
        private void mbusInterfaceHandler(IMbusDriver parameter)
        {
            this.mbusInterface = parameter;
            setResponseViewModel(infoViewModel);
        }

        /// <summary>
        /// Rereads both data files and refreshes the displayed baud rate from settings.
        /// OldBaudrate, NewBaudrate and the typed rate are left unchanged.
        /// </summary>
        private void settingsMessageHandler(TaskScheduler parameter)
        {
            this.initializeDataViewModels("ALL");
            infoViewModel.Baudrate = this.settings.SetupCommBaudrate;
        }

        /// <summary>
        /// Passes the message text on as the reload code. Only "ALL", "SSDF" and "MSDF" have any
        /// effect in initializeDataViewModels.
        /// </summary>
        private void dataFileChangedHandler(String parameter)
        {
            this.initializeDataViewModels(parameter);
        }
        #endregion


        #region Commands
        /// <summary>
        /// Created on first read and cached, so every binding shares one command instance.
        /// </summary>
        public ICommand SplitLeftCommand
        {
            get
            {
                if (splitLeftCommand == null)
                {
                    splitLeftCommand = new RelayCommand(SplitLeftExecute,
                                                            SplitLeftCanExecute);
                }
                return splitLeftCommand;
            }
        }

        public void SplitLeftExecute(object parameter)
        {
            // Star widths 2:8 give the left pane 20% and the right pane 80% of the available
            // width. SplitRightExecute reverses this with 8:2, and SplitLeftRightExecute uses 1:1
            // for 50% each.
            this.SplitLeftGridWidth = new GridLength(2, GridUnitType.Star);
            this.SplitRightGridWidth = new GridLength(8, GridUnitType.Star);
        }

        public bool SplitLeftCanExecute(object parameter)
        {
            return true;
        }

        public ICommand SplitRightCommand
        {
            get
            {
                if (splitRightCommand == null)
                {
                    splitRightCommand = new RelayCommand(SplitRightExecute,
                                                            SplitRightCanExecute);
                }
                return splitRightCommand;
            }
        }

        public void SplitRightExecute(object parameter)
        {
            this.SplitLeftGridWidth = new GridLength(8, GridUnitType.Star);
            this.SplitRightGridWidth = new GridLength(2, GridUnitType.Star);
        }

        public bool SplitRightCanExecute(object parameter)
        {
            return true;
        }

        public ICommand SplitLeftRightCommand
        {
            get
            {
                if (splitLeftRightCommand == null)
                {
                    splitLeftRightCommand = new RelayCommand(SplitLeftRightExecute,
                                                            SplitLeftRightCanExecute);
                }
                return splitLeftRightCommand;
            }
        }

        public void SplitLeftRightExecute(object parameter)
        {
            this.SplitLeftGridWidth = new GridLength(1, GridUnitType.Star);
            this.SplitRightGridWidth = new GridLength(1, GridUnitType.Star);
        }

        public bool SplitLeftRightCanExecute(object parameter)
        {
            return true;
        }

        public GridLength SplitLeftGridWidth
        {
            get => splitLeftGridWidth;
            set
            {
                // GridLength equality compares value and unit type, so choosing the split already
                // in place raises no change notification.
                if (splitLeftGridWidth == value) { return; }
                splitLeftGridWidth = value;
                RaisePropertyChangedEvent(nameof(SplitLeftGridWidth));
            }
        }

        public GridLength SplitRightGridWidth
        {
            get => splitRightGridWidth;
            set
            {
                if (splitRightGridWidth == value) { return; }
                splitRightGridWidth = value;
                RaisePropertyChangedEvent(nameof(SplitRightGridWidth));
            }
        }


        public ICommand MbusInitSlaveCommand
        {
            get
            {
                if (mbusInitSlaveCommand == null)
                {
                    mbusInitSlaveCommand = new RelayCommand(MBusInitSlaveExecute,
                                                            MBusInitSlaveCanExecute);
                }
                return mbusInitSlaveCommand;
            }
        }

        public void MBusInitSlaveExecute(object parameter)
        {
            this.executeInitSlave();
        }

        public bool MBusInitSlaveCanExecute(object parameter)
        {
            // Enabled only while the application status allows commands and a driver has been
            // received. Every other M-Bus command except the protocol test uses the same check.
            return this.applicationStatus.ApplicationCanExecute() && this.mbusInterface != null;
        }

        public ICommand ToolProtocolTestCommand
        {
            get
            {
                if (toolProtocolTestCommand == null)
                {
                    toolProtocolTestCommand = new RelayCommand(ToolProtocolTestExecute,
                                                            ToolProtocolTestCanExecute);
                }
                return toolProtocolTestCommand;
            }
        }

        public void ToolProtocolTestExecute(object parameter)
        {
            // The dialog gets the current driver. It opens whatever the application status is,
            // because its CanExecute checks only that a driver exists.
            ProtocolTestViewModel viewModel = new ProtocolTestViewModel(this.mbusInterface);
            viewModel.WindowTitle = "MBus-Terminal telegram test";
            this.dialogService.ShowWindowDialog(viewModel);
        }

        public bool ToolProtocolTestCanExecute(object parameter)
        {
            return this.mbusInterface != null;
        }


        public ICommand MbusSelectSlaveNoDataCommand
        {
            get
            {
                if (mbusSelectSlaveNoDataCommand == null)
                {
                    mbusSelectSlaveNoDataCommand = new RelayCommand(MbusSelectSlaveNoDataExecute,
                                                            MbusSelectSlaveNoDataCanExecute);
                }
                return mbusSelectSlaveNoDataCommand;
            }
        }

        public void MbusSelectSlaveNoDataExecute(object parameter)
        {
            this.executeSelectSlaveNoData();
        }

        public bool MbusSelectSlaveNoDataCanExecute(object parameter)
        {
            return this.applicationStatus.ApplicationCanExecute() && this.mbusInterface != null;
        }

        public ICommand MbusSelectSlaveWithDataCommand
        {
            get
            {
                if (mbusSelectSlaveWithDataCommand == null)
                {
                    mbusSelectSlaveWithDataCommand = new RelayCommand(MbusSelectSlaveWithDataExecute,
                                                            MbusSelectSlaveWithDataCanExecute);
                }
                return mbusSelectSlaveWithDataCommand;
            }
        }

        public void MbusSelectSlaveWithDataExecute(object parameter)
        {
            this.executeSelectSlaveWithData();
        }

        public bool MbusSelectSlaveWithDataCanExecute(object parameter)
        {
            return this.applicationStatus.ApplicationCanExecute() && this.mbusInterface != null;
        }

        public ICommand MbusSynchronizeCommand
        {
            get
            {
                if (mbusSynchronizeCommand == null)
                {
                    mbusSynchronizeCommand = new RelayCommand(MbusSynchronizeExecute,
                                                            MbusSynchronizeCanExecute);
                }
                return mbusSynchronizeCommand;
            }
        }

        public void MbusSynchronizeExecute(object parameter)
        {
            this.executeSynchronizeSlave();
        }

        public bool MbusSynchronizeCanExecute(object parameter)
        {
            return this.applicationStatus.ApplicationCanExecute() && this.mbusInterface != null;
        }

        public ICommand MbusApplicationResetCommand
        {
            get
            {
                if (mbusApplicationResetCommand == null)
                {
                    mbusApplicationResetCommand = new RelayCommand(MbusApplicationResetExecute,
                                                            MbusApplicationResetCanExecute);
                }
                return mbusApplicationResetCommand;
            }
        }

        public void MbusApplicationResetExecute(object parameter)
        {
            // Passes the selected code name. executeApplicationReset falls back to All when the
            // name does not parse.
            this.executeApplicationReset(this.ApplicationResetCode);
        }

        public bool MbusApplicationResetCanExecute(object parameter)
        {
            return this.applicationStatus.ApplicationCanExecute() && this.mbusInterface != null;
        }

        public ICommand MbusSetBaudrateCommand
        {
            get
            {
                if (mbusSetBaudrateCommand == null)
                {
                    mbusSetBaudrateCommand = new RelayCommand(MbusSetBaudrateExecute,
                                                            MbusSetBaudrateCanExecute);
                }
                return mbusSetBaudrateCommand;
            }
        }

        /// <summary>
        /// The previous target rate becomes OldBaudrate before the text box is parsed. For example
        /// with NewBaudrate 2400 and 9600 entered, OldBaudrate becomes 2400 and NewBaudrate 9600.
        /// Non-numeric text is reported as an error, before any telegram is sent.
        /// </summary>
        public void MbusSetBaudrateExecute(object parameter)
        {
            this.excuteSetBaudrate();
        }

        public bool MbusSetBaudrateCanExecute(object parameter)
        {
            return this.applicationStatus.ApplicationCanExecute() && this.mbusInterface != null;
        }

        public ICommand MbusRequestClassData1Command
        {
            get
            {
                if (mbusRequestClassData1Command == null)
                {
                    mbusRequestClassData1Command = new RelayCommand(MbusRequestClassData1Execute,
                                                            MbusRequestClassData1CanExecute);
                }
                return mbusRequestClassData1Command;
            }
        }

        public void MbusRequestClassData1Execute(object parameter)
        {
            this.executeRequestClassData1();
        }

        public bool MbusRequestClassData1CanExecute(object parameter)
        {
            return this.applicationStatus.ApplicationCanExecute() && this.mbusInterface != null;
        }


        public ICommand MbusRequestClassData2Command
        {
            get
            {
                if (mbusRequestClassData2Command == null)
                {
                    mbusRequestClassData2Command = new RelayCommand(MbusRequestClassData2Execute,
                                                            MbusRequestClassData2CanExecute);
                }
                return mbusRequestClassData2Command;
            }
        }

        public void MbusRequestClassData2Execute(object parameter)
        {
            this.executeRequestClassData2();
        }

        public bool MbusRequestClassData2CanExecute(object parameter)
        {
            return this.applicationStatus.ApplicationCanExecute() && this.mbusInterface != null;
        }

        public ICommand MbusSendDataCommand
        {
            get
            {
                if (mbusSendDataCommand == null)
                {
                    mbusSendDataCommand = new RelayCommand(MbusSendDataExecute,
                                                            MbusSendDataCanExecute);
                }
                return mbusSendDataCommand;
            }
        }

        public void MbusSendDataExecute(object parameter)
        {
            this.executeSendData();
        }

        public bool MbusSendDataCanExecute(object parameter)
        {
            return this.applicationStatus.ApplicationCanExecute() && this.mbusInterface != null;
        }
        #endregion


        #region Public Properties
        public List<MBusAddress> AddressList
        {
            // Fetched anew from the repository on each read, so the view receives a new list every
            // time it asks.
            get { return MBusAddressRepository.GetAddressList(); }
        }


        public int MasterCommandAddress
        {
            // Each address property reads and writes the settings object directly and notifies
            // only when the value differs. The execute methods read settings, not these
            // properties, so both always agree.
            get => this.settings.MasterCommandAddress;
            set
            {
                if (this.settings.MasterCommandAddress == value) { return; }
                this.settings.MasterCommandAddress = value;
                RaisePropertyChangedEvent(nameof(this.MasterCommandAddress));
            }
        }

        public int MasterCommandAddressSlaveInitialization
        {
            get => this.settings.MasterCommandAddressSlaveInitialization;
            set
            {
                if (this.settings.MasterCommandAddressSlaveInitialization == value) { return; }
                this.settings.MasterCommandAddressSlaveInitialization = value;
                RaisePropertyChangedEvent(nameof(this.MasterCommandAddressSlaveInitialization));
            }
        }

        public int MasterCommandAddressSynchronize
        {
            get => this.settings.MasterCommandAddressSynchronize;
            set
            {
                if (this.settings.MasterCommandAddressSynchronize == value) { return; }
                this.settings.MasterCommandAddressSynchronize = value;
                RaisePropertyChangedEvent(nameof(this.MasterCommandAddressSynchronize));
            }
        }

        public int MasterCommandAddressApplicationReset
        {
            get => this.settings.MasterCommandAddressApplicationReset;
            set
            {
                if (this.settings.MasterCommandAddressApplicationReset == value) { return; }
                this.settings.MasterCommandAddressApplicationReset = value;
                RaisePropertyChangedEvent(nameof(this.MasterCommandAddressApplicationReset));
            }
        }

        public int MasterCommandAddressSetBaudrate
        {
            get => this.settings.MasterCommandAddressSetBaudrate;
            set
            {
                if (this.settings.MasterCommandAddressSetBaudrate == value) { return; }
                this.settings.MasterCommandAddressSetBaudrate = value;
                RaisePropertyChangedEvent(nameof(this.MasterCommandAddressSetBaudrate));
            }
        }

        public int MasterCommandAddressDataRequest1
        {
            get => this.settings.MasterCommandAddressDataRequest1;
            set
            {
                if (this.settings.MasterCommandAddressDataRequest1 == value) { return; }
                this.settings.MasterCommandAddressDataRequest1 = value;
                RaisePropertyChangedEvent(nameof(this.MasterCommandAddressDataRequest1));
            }
        }

        public int MasterCommandAddressDataRequest2
        {
            get => this.settings.MasterCommandAddressDataRequest2;
            set
            {
                if (this.settings.MasterCommandAddressDataRequest2 == value) { return; }
                this.settings.MasterCommandAddressDataRequest2 = value;
                RaisePropertyChangedEvent(nameof(this.MasterCommandAddressDataRequest2));
            }
        }

        public int MasterCommandAddressDataSend
        {
            get => this.settings.MasterCommandAddressDataSend;
            set
            {
                if (this.settings.MasterCommandAddressDataSend == value) { return; }
                this.settings.MasterCommandAddressDataSend = value;
                RaisePropertyChangedEvent(nameof(this.MasterCommandAddressDataSend));
            }
        }


        public string MbusSetBaudrateBaud
        {
            get => this.mbusSetBaudrateBaud;
            set
            {
                if (this.mbusSetBaudrateBaud == value) { return; }
                this.mbusSetBaudrateBaud = value;
                RaisePropertyChangedEvent(nameof(this.MbusSetBaudrateBaud));
            }
        }

        /// <summary>
        /// Display values. Only the constructor and excuteSetBaudrate change them.
        /// </summary>
        public int OldBaudrate
        {
            get => this.oldBaudrate;
            set
            {
                if (this.oldBaudrate == value) { return; }
                this.oldBaudrate = value;
                RaisePropertyChangedEvent(nameof(this.OldBaudrate));
            }
        }

        public int NewBaudrate
        {
            get => this.newBaudrate;
            set
            {
                if (this.newBaudrate == value) { return; }
                this.newBaudrate = value;
                RaisePropertyChangedEvent(nameof(this.NewBaudrate));
            }
        }

        public string[] ApplicationResetCodeList
        {
            // Names of the reset-code enum, ordered by their underlying values as Enum.GetNames
            // returns them.
            get => Enum.GetNames(typeof(ApplicationResetCodes));
        }

        public string ApplicationResetCode
        {
            get => this.applicationResetCode;
            set
            {
                if (this.applicationResetCode == value) { return; }
                this.applicationResetCode = value;
                RaisePropertyChangedEvent(nameof(this.ApplicationResetCode));
            }
        }

        /// <summary>
        /// Interact with MBusIO repository
        /// </summary>
        private  void executeSynchronizeSlave()
        {
            // Unlike the other commands, this calls the driver synchronously on the calling
            // thread, with no repository task or callback. For that reason Idle is set right after
            // the call and the finally block restores the cursor. The right pane is not switched.
            this.SetCursorWait();
            this.applicationStatus.SetApplicationStatus(UserApplicationStatus.ProcessingCommand);

            try
            {
                this.mbusInterface.SlaveSynchronization(settings.MasterCommandAddressSynchronize);
                this.applicationStatus.SetApplicationStatus(UserApplicationStatus.Idle);
            }
            catch (Exception ex)
            {
                // On failure the calling thread is blocked for one second before Error is
                // reported. Every execute method does the same.
                System.Threading.Thread.Sleep(1000);
                this.applicationStatus.SetApplicationStatus(UserApplicationStatus.Error, ex.Message);
                return;
            }
            finally
            {
                this.SetCursorDefault();
            }
        }

        private void executeInitSlave()
        {
            // Switching to the info pane first clears an earlier slave answer while the new
            // request runs. On success, the cursor and status stay busy until resultACKMethod
            // restores them, which is why only the catch resets the cursor here.
            this.setResponseViewModel(infoViewModel);
            this.SetCursorWait();
            this.applicationStatus.SetApplicationStatus(UserApplicationStatus.ProcessingCommand);
            
            try
            {
                this.repoMBusIO.TaskSlaveInitialization(this.mbusInterface, this.settings.MasterCommandAddressSlaveInitialization, this.resultACKMethod, this.userInterfaceTaskScheduler);
            }
            catch (Exception ex)
            {
                System.Threading.Thread.Sleep(1000);
                this.applicationStatus.SetApplicationStatus(UserApplicationStatus.Error, ex.Message);
                this.SetCursorDefault();
            }
        }

        private void executeApplicationReset(String resetCode)
        {
            this.setResponseViewModel(infoViewModel);
            this.SetCursorWait();
            this.applicationStatus.SetApplicationStatus(UserApplicationStatus.ProcessingCommand);

            try
            {
                ApplicationResetCodes resetCodeParsed;

                // The parse ignores case, so "all" matches All. Any name that fails to parse falls
                // back to All instead of aborting the reset.
                if (!(Enum.TryParse<ApplicationResetCodes>(resetCode, true, out resetCodeParsed)))
                {
                    resetCodeParsed = ApplicationResetCodes.All;
                }
                this.repoMBusIO.TaskApplicationReset(this.mbusInterface, this.settings.MasterCommandAddressApplicationReset, resetCodeParsed, this.resultACKMethod, this.userInterfaceTaskScheduler);
            }
            catch (Exception ex)
            {
                System.Threading.Thread.Sleep(1000);
                this.applicationStatus.SetApplicationStatus(UserApplicationStatus.Error, ex.Message);
                this.SetCursorDefault();
            }
        }

        /// <summary>
        /// Uses resultACKBaudrate instead of resultACKMethod, so the local port follows the slave
        /// only after the slave acknowledges.
        /// </summary>
        private void excuteSetBaudrate()
        {
            this.setResponseViewModel(infoViewModel);
            this.SetCursorWait();
            this.applicationStatus.SetApplicationStatus(UserApplicationStatus.ProcessingCommand);

            try
            {
                // The shift happens before parsing. With NewBaudrate 2400 and the text "abc",
                // OldBaudrate becomes 2400, NewBaudrate stays 2400, and the FormatException is
                // handled in the catch.
                this.OldBaudrate = this.NewBaudrate;
                this.NewBaudrate = Convert.ToInt32(this.MbusSetBaudrateBaud);
                this.repoMBusIO.TaskSetBaudrate(this.mbusInterface, this.settings.MasterCommandAddressSetBaudrate, this.NewBaudrate, resultACKBaudrate, this.userInterfaceTaskScheduler);
            }
            catch (Exception ex)
            {
                System.Threading.Thread.Sleep(1000);
                this.applicationStatus.SetApplicationStatus(UserApplicationStatus.Error, ex.Message);
                this.SetCursorDefault();
            }
        }


        /// <summary>
        /// Handles outcomes the same way as resultACKMethod and also switches the serial port. Only
        /// a NormalResponse moves the port to NewBaudrate. On timeout or error the port keeps its
        /// current rate, while NewBaudrate still holds the requested value.
        /// </summary>
        private void resultACKBaudrate(Task<MBusResponse_ACK> task)
        {
            if (task.Exception == null)
            {
                if (task.Result.ResponseKind == MBusResponse.ResponseKinds.NormalResponse)
                {
                    this.ackViewModel.SlaveAddress = task.Result.DeviceAddress.ToString();
                    this.setResponseViewModel(this.ackViewModel);
                    // The acknowledgement has already been read at the previous rate, so the port
                    // changes only after that exchange is complete.
                    this.mbusInterface.SerialPort.SetBaudrateSerialPort(this.NewBaudrate);
                    this.applicationStatus.SetApplicationStatus(UserApplicationStatus.Idle);
                }
                else if (task.Result.ResponseKind == MBusResponse.ResponseKinds.Timeout)
                {
                    this.timeoutViewModel.SlaveAddress = task.Result.DeviceAddress.ToString();
                    this.setResponseViewModel(this.timeoutViewModel);
                    this.applicationStatus.SetApplicationStatus(UserApplicationStatus.Idle);
                }
                else if (task.Result.ResponseKind == MBusResponse.ResponseKinds.Error)
                {
                    if (task.Result.DriverException != null)
                    {
                        this.applicationStatus.SetApplicationStatus(UserApplicationStatus.Error, task.Result.DriverException.Message);
                    }
                    else
                    {
                        this.applicationStatus.SetApplicationStatus(UserApplicationStatus.Error);
                    }
                }
                else
                {
                    this.applicationStatus.SetApplicationStatus(UserApplicationStatus.Idle);
                }
            }
            else
            {
                // A faulted task wraps its error in an AggregateException, and the first inner
                // exception supplies the message shown.
                this.applicationStatus.SetApplicationStatus(UserApplicationStatus.Error, task.Exception.InnerException.Message);
            }
            this.SetCursorDefault();
        }


        /// <summary>
        /// Shared result callback for init, reset, both selections and send-data. A NormalResponse
        /// or Timeout shows the matching view with the device address and returns to Idle. An Error
        /// keeps the current pane and reports the driver's message when one is attached. Any other
        /// kind counts as Idle, and the cursor is restored in every branch.
        /// </summary>
        private void resultACKMethod(Task<MBusResponse_ACK> task)
        {
            if (task.Exception == null)
            {
                if (task.Result.ResponseKind == MBusResponse.ResponseKinds.NormalResponse)
                {
                    this.ackViewModel.SlaveAddress = task.Result.DeviceAddress.ToString();
                    this.setResponseViewModel(this.ackViewModel);
                    this.applicationStatus.SetApplicationStatus(UserApplicationStatus.Idle);
                }
                else if (task.Result.ResponseKind == MBusResponse.ResponseKinds.Timeout)
                {
                    this.timeoutViewModel.SlaveAddress = task.Result.DeviceAddress.ToString();
                    this.setResponseViewModel(this.timeoutViewModel);
                    this.applicationStatus.SetApplicationStatus(UserApplicationStatus.Idle);
                }
                else if (task.Result.ResponseKind == MBusResponse.ResponseKinds.Error)
                {
                    if (task.Result.DriverException != null)
                    {
                        this.applicationStatus.SetApplicationStatus(UserApplicationStatus.Error, task.Result.DriverException.Message);
                    }
                    else
                    {
                        this.applicationStatus.SetApplicationStatus(UserApplicationStatus.Error);
                    }
                }
                else
                {
                    this.applicationStatus.SetApplicationStatus(UserApplicationStatus.Idle);
                }
            }
            else
            {
                this.applicationStatus.SetApplicationStatus(UserApplicationStatus.Error, task.Exception.InnerException.Message);
            }
            this.SetCursorDefault();
        }



        /// <summary>
        /// Class 1 requests are answered through resultALARMMethode, which expects an alarm
        /// response rather than user data.
        /// </summary>
        private void executeRequestClassData1()
        {
            this.setResponseViewModel(infoViewModel);
            this.SetCursorWait();
            this.applicationStatus.SetApplicationStatus(UserApplicationStatus.ProcessingCommand);
            try
            {
                this.repoMBusIO.TaskRequestUserData1(this.mbusInterface, this.settings.MasterCommandAddressDataRequest1, this.resultALARMMethode, this.userInterfaceTaskScheduler);
            }
            catch (Exception ex)
            {
                System.Threading.Thread.Sleep(1000);
                this.applicationStatus.SetApplicationStatus(UserApplicationStatus.Error, ex.Message);
                this.SetCursorDefault();
            }
        }

        private void resultALARMMethode(Task<MBusResponse_ALARM> task)
        {
            if (task.Exception == null)
            {
                if (task.Result.ResponseKind == MBusResponse.ResponseKinds.NormalResponse)
                { 
                    this.alarmViewModel.SlaveAddress = task.Result.DeviceAddress.ToString();
                    // Formatted with X2 as two upper-case hex digits, so an integral alarm value
                    // of 10 shows as "0A" and 255 as "FF".
                    this.alarmViewModel.AlarmValue = string.Format("{0:X2}", task.Result.Alarm);
                    this.setResponseViewModel(this.alarmViewModel); 
                    this.applicationStatus.SetApplicationStatus(UserApplicationStatus.Idle);
                }
                else if (task.Result.ResponseKind == MBusResponse.ResponseKinds.Timeout)
                {
                    this.timeoutViewModel.SlaveAddress = task.Result.DeviceAddress.ToString();
                    this.setResponseViewModel(this.timeoutViewModel);
                    this.applicationStatus.SetApplicationStatus(UserApplicationStatus.Idle);
                }
                else if (task.Result.ResponseKind == MBusResponse.ResponseKinds.Error)
                {
                    if (task.Result.DriverException != null)
                    {
                        this.applicationStatus.SetApplicationStatus(UserApplicationStatus.Error, task.Result.DriverException.Message);
                    }
                    else
                    {
                        this.applicationStatus.SetApplicationStatus(UserApplicationStatus.Error);
                    }
                }
                else
                {
                    this.applicationStatus.SetApplicationStatus(UserApplicationStatus.Idle);
                }
            }
            else
            {
                this.applicationStatus.SetApplicationStatus(UserApplicationStatus.Error, task.Exception.InnerException.Message);
            }
            this.SetCursorDefault();
        }


        /// <summary>
        /// Class 2 requests return user data, which resultRSPUDMethod turns into a fresh
        /// VDRViewModel.
        /// </summary>
        private void executeRequestClassData2()
        {
            this.setResponseViewModel(infoViewModel);
            this.SetCursorWait();
            this.applicationStatus.SetApplicationStatus(UserApplicationStatus.ProcessingCommand);
            try
            {
                this.repoMBusIO.TaskRequestUserData2(this.mbusInterface, this.settings.MasterCommandAddressDataRequest2, this.resultRSPUDMethod, this.userInterfaceTaskScheduler);
            }
            catch (Exception ex)
            {
                System.Threading.Thread.Sleep(1000);
                this.applicationStatus.SetApplicationStatus(UserApplicationStatus.Error, ex.Message);
                this.SetCursorDefault();
            }
        }

        private void resultRSPUDMethod(Task<MBusResponse_RSPUD> task)
        {
            if (task.Exception == null)
            {
                if (task.Result.ResponseKind == MBusResponse.ResponseKinds.NormalResponse)
                {
                    // A new view model is built for each answer, so the instance created in the
                    // constructor is discarded after the first normal response.
                    this.vdrViewModel = new VDRViewModel(task.Result.DataRSPUD);
                    this.setResponseViewModel(this.vdrViewModel);
                    this.applicationStatus.SetApplicationStatus(UserApplicationStatus.Idle);
                }
                else if (task.Result.ResponseKind == MBusResponse.ResponseKinds.Timeout)
                {
                    this.timeoutViewModel.SlaveAddress = task.Result.DeviceAddress.ToString();
                    this.setResponseViewModel(this.timeoutViewModel);
                    this.applicationStatus.SetApplicationStatus(UserApplicationStatus.Idle);
                }
                else if (task.Result.ResponseKind == MBusResponse.ResponseKinds.Error)
                {
                    if (task.Result.DriverException != null)
                    {
                        this.applicationStatus.SetApplicationStatus(UserApplicationStatus.Error, task.Result.DriverException.Message);
                    }
                    else
                    {
                        this.applicationStatus.SetApplicationStatus(UserApplicationStatus.Error);
                    }
                }
                else
                {
                    this.applicationStatus.SetApplicationStatus(UserApplicationStatus.Idle);
                }
            }
            else
            {
                this.applicationStatus.SetApplicationStatus(UserApplicationStatus.Error, task.Exception.InnerException.Message);
            }
            this.SetCursorDefault();
        }

        /// <summary>
        /// Sends a selection to the secondary-selection address with a newly constructed
        /// MBusDataSLSEL whose fields are not set here.
        /// </summary>
        private void executeSelectSlaveNoData()
        {
            this.setResponseViewModel(infoViewModel);
            this.SetCursorWait();
            this.applicationStatus.SetApplicationStatus(UserApplicationStatus.ProcessingCommand);

            try
            {
                this.repoMBusIO.TaskSlaveSelection(this.mbusInterface, (byte)MBusAddresses.SecondarySelection, new MBusDataSLSEL(), this.resultACKMethod, this.userInterfaceTaskScheduler);
            }
            catch (Exception ex)
            {
                System.Threading.Thread.Sleep(1000);
                this.applicationStatus.SetApplicationStatus(UserApplicationStatus.Error, ex.Message);
                this.SetCursorDefault();
            }
        }

        private void executeSelectSlaveWithData()
        {
            this.setResponseViewModel(infoViewModel);
            this.SetCursorWait();
            this.applicationStatus.SetApplicationStatus(UserApplicationStatus.ProcessingCommand);
            try
            {
                // Built inside the try, so lookup or conversion failures in
                // getMBusDataSlaveSelection end as an Error status instead of escaping the
                // command.
                MBusDataSLSEL data = this.getMBusDataSlaveSelection();
                this.repoMBusIO.TaskSlaveSelection(this.mbusInterface, (byte)MBusAddresses.SecondarySelection, data, this.resultACKMethod, this.userInterfaceTaskScheduler);
            }
            catch (Exception ex)
            {
                System.Threading.Thread.Sleep(1000);
                this.applicationStatus.SetApplicationStatus(UserApplicationStatus.Error, ex.Message);
                this.SetCursorDefault();
            }
        }

        /// <summary>
        /// Uses the first row whose SOSID equals the selection chosen in the slave-selection view.
        /// If no row matches, the empty MBusDataSLSEL is returned and sent as is.
        /// </summary>
        private MBusDataSLSEL getMBusDataSlaveSelection()
        {
            MBusDataSLSEL data = new MBusDataSLSEL();

            string sos_id = this.sosViewModel.MasterDefinitionSelectionOfSlaveDataID;

            var query_sos = from sos_data in this.sosViewModel.SelectionOfSlaveDataCollection
                            where sos_data.SOSID == sos_id
                            select sos_data;

            var selectedData = query_sos.ToList();

            if (selectedData.Count > 0)
            {
                // DeviceType is converted to int and looked up in the device table. Column 0 of
                // the found row becomes Device.
                DataRow row = Telegram_DHTable.FindRecord(Convert.ToInt32(selectedData[0].DeviceType));

                data.IdentificationNumber = selectedData[0].DeviceNumber.Trim();
                data.ManufacturerIdentification = selectedData[0].Manufacturer.Trim();
                // Convert.ToByte throws OverflowException for a version above 255, such as 300,
                // which ends the command in its catch.
                data.Generation = Convert.ToByte(selectedData[0].Version);
                data.Device = row[0].ToString();

                // The fabrication number is set only for enhanced entries whose text is non-blank
                // after trimming. Otherwise the field keeps its default.
                if (selectedData[0].Enhanced && String.IsNullOrEmpty(selectedData[0].FabricationNumber.Trim()) == false)
                {
                    data.FabricationNumber = selectedData[0].FabricationNumber.Trim();
                }
            }

            return data;
        }


        private void executeSendData()
        {
            this.setResponseViewModel(infoViewModel);
            this.SetCursorWait();
            this.applicationStatus.SetApplicationStatus(UserApplicationStatus.ProcessingCommand);

            try
            {
                // The cast keeps only the low byte, so an address of 300 would become 44 in the
                // telegram body. The repository call receives the int address.
                MBusDataRSPUD data = this.getMBusDataRSPUD((byte)this.settings.MasterCommandAddressDataSend);
                repoMBusIO.TaskMasterSendToSlave(this.mbusInterface, this.settings.MasterCommandAddressDataSend, data, this.resultACKMethod, this.userInterfaceTaskScheduler);
            }
            catch (Exception ex)
            {
                System.Threading.Thread.Sleep(1000);
                this.applicationStatus.SetApplicationStatus(UserApplicationStatus.Error, ex.Message);
                this.SetCursorDefault();
            }
        }

        /// <summary>
        /// Converts every row whose SetID equals the mapped set ID into one variable data block, in
        /// collection order. An unmatched ID yields a telegram with no blocks. Header stays null.
        /// </summary>
        private MBusDataRSPUD getMBusDataRSPUD(byte deviceAddress)
        {
            string set_id = this.dataBlockViewModel.MappedDefinitionDataBlockSetID;

            var query_set = from vdr in this.dataBlockViewModel.VdrDataBlockCollection
                            where vdr.SetID == set_id
                            select vdr;

            var selectedData = query_set.ToList();


            MBusDataRSPUD data = new MBusDataRSPUD();
            data.DeviceAddress = deviceAddress;
            data.Command = MBusCommands.MasterDataSend;
            data.Header = null;


            foreach (VDRDataBlock vdr in selectedData)
            {
                MBusData_VDB dataBlock = new MBusData_VDB();

                dataBlock.DIB = new MBusData_DIB();
                dataBlock.DIB.StorageNumber = Convert.ToUInt64(vdr.StorageNumber);
                dataBlock.DIB.Tariff = Convert.ToUInt32(vdr.Tariff);
                dataBlock.DIB.DeviceUnit = Convert.ToUInt32(vdr.UnitNumber);
                // Enum.Parse ignores case here and throws ArgumentException for an unknown name,
                // which stops the whole send in executeSendData's catch.
                dataBlock.DIB.FunctionFieldType = (Telegram_DIB.FunctionFieldTypes)Enum.Parse(typeof(Telegram_DIB.FunctionFieldTypes), vdr.DataFunction, true);
                dataBlock.DIB.DataType = (Telegram_DIB.DataTypes)Enum.Parse(typeof(Telegram_DIB.DataTypes), vdr.DataType, true);

                // The variable-length subtype is parsed only for VariableLength data. Other types
                // get Undefined, so any subtype text in the row is not used.
                if (dataBlock.DIB.DataType == Telegram_DIB.DataTypes.VariableLength)
                {
                    dataBlock.DIB.VarLengthType = (Telegram_DIB.VarLengthTypes)Enum.Parse(typeof(Telegram_DIB.VarLengthTypes), vdr.VarLengthType, true);
                }
                else
                {
                    dataBlock.DIB.VarLengthType = Telegram_DIB.VarLengthTypes.Undefined;
                }

                dataBlock.VIB = new MBusData_VIB();
                dataBlock.VIB.VIF = vdr.VIF;
                dataBlock.VIB.VIFPlainText = vdr.VIFEPlaintext;
                // Counts the leading VIFE entries up to the first null or empty one. For entries
                // e1, e2, empty, e4, the count is 2 and e4 is not copied.
                int vifeCount = 0;

                foreach (String vife in vdr.VIFEs)
                {
                    if (String.IsNullOrEmpty(vife))
                    {
                        break;
                    }
                    vifeCount++;
                }

                // Sized to the count, so the VIB holds exactly the copied extensions and no empty
                // slots.
                dataBlock.VIB.VIFEs = new String[vifeCount];

                for (int i = 0; i < vifeCount; i++)
                {
                    dataBlock.VIB.VIFEs[i] = vdr.VIFEs[i];
                }

                dataBlock.UD_DataValue = vdr.DataValue;

                data.DataBlocks.Add(dataBlock);
            }

            return data;
        }


        /// <summary>
        /// InitializeViewModels 
        /// </summary>
        private void initializeDataViewModels(String parameter)
        {
            // ALL reloads both view models, SSDF only the slave-selection one and MSDF only the
            // master-send one. Any other value changes nothing. Each reload builds a new instance
            // from the file path in settings, which replaces the property and notifies the view.
            if (parameter == "ALL")
            {
                this.VdrDataBlockViewModel = new VDRDataBlockViewModel(this.dialogService, VDRDataBlockViewModel.DataDirections.MasterToSlave, this.settings.SetupMasterSendDataFile);
                this.SelectionOfSlaveDataViewModel = new SLSELDataViewModel(this.dialogService, this.settings.SetupSlaveSelectionDataFile);
            }
            else if (parameter == "SSDF")
            {
                this.SelectionOfSlaveDataViewModel = new SLSELDataViewModel(this.dialogService, this.settings.SetupSlaveSelectionDataFile);
            }
            else if (parameter == "MSDF")
            {
                this.VdrDataBlockViewModel = new VDRDataBlockViewModel(this.dialogService, VDRDataBlockViewModel.DataDirections.MasterToSlave, this.settings.SetupMasterSendDataFile);
            }

        }

        public VDRDataBlockViewModel VdrDataBlockViewModel
        {
            get => this.dataBlockViewModel;
            set
            {
                if (this.dataBlockViewModel == value) { return; }
                this.dataBlockViewModel = value;
                RaisePropertyChangedEvent(nameof(this.VdrDataBlockViewModel));
            }
        }

        public SLSELDataViewModel SelectionOfSlaveDataViewModel
        {
            get => this.sosViewModel;
            set
            {
                if (this.sosViewModel == value) { return; }
                this.sosViewModel = value;
                RaisePropertyChangedEvent(nameof(this.SelectionOfSlaveDataViewModel));
            }
        }

        public String LeftSideHeader
        {
            get => this.leftSideHeader;
            set
            {
                if (this.leftSideHeader == value) { return; }
                this.leftSideHeader = value;
                RaisePropertyChangedEvent(nameof(this.LeftSideHeader));
            }
        }

        public String RightSideHeader
        {
            get => this.rightSideHeader;
            set
            {
                if (this.rightSideHeader == value) { return; }
                this.rightSideHeader = value;
                RaisePropertyChangedEvent(nameof(this.RightSideHeader));
            }
        }

        public ViewModelBase ResponseViewModel
        {
            get => this.responseViewModel;
            set
            {
                if (this.responseViewModel == value) { return; }
                this.responseViewModel = value;
                RaisePropertyChangedEvent(nameof(this.ResponseViewModel));
            }
        }
        #endregion

        #region Private methods
        private void setResponseViewModel(ViewModelBase viewModel)
        {
            // Exact type comparison: only an InfoViewModel itself gets the master-information
            // header, and every other view model gets the slave-response header.
            if (viewModel.GetType() == typeof(InfoViewModel))
            {
                this.RightSideHeader = constRightSideHeaderInfo;
            }
            else
            {
                this.RightSideHeader = constRightSideHeaderResponse;
            }
            this.ResponseViewModel = viewModel;
        }
        #endregion
    }
}
