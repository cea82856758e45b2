/*
 * Backs a setup screen for a serial M-Bus terminal, exposing serial port, trace and data-file
 * settings that read and write straight through to the application's Settings.Default object. The
 * constructor builds the port list, replaces missing paths with defaults, and subscribes to three
 * messenger tokens. Through these tokens, other parts of the program can force a full refresh,
 * disable the controls while a driver is active, or re-announce data-file properties. Changing a
 * setting writes it to the settings object and raises a property change. Some setters also check
 * the file system, notify other listeners over the messenger, or push a value into the driver
 * layer. While the constructor runs, file checks are suspended so that defaults can be assigned
 * even if the files do not yet exist.
 */
namespace MBusTerminal.ViewModels {
    using MBusTerminal.Models;
    using MBusTerminal.ModelAccess;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using Ralvenor.Drivers.DriverMBus.Interfaces;
    using static Ralvenor.Drivers.DriverSerialIOCDyn;
    using Ralvenor.Library;
    using Ralvenor.Library.MVVM;
    using Ralvenor.Library.MVVM.Messaging;

    /// <summary>
    /// SetupViewModel
    /// </summary>
    public class SetupViewModel : ViewModelBase {
        #region private fields

        /// <summary>
        /// Open-file dialog filter string in description|pattern pairs: the first pair shows only
        /// .xml files, the second shows everything; shared by all four data-file pickers.
        /// </summary>
        public const string DefaultDataFileFilter = "Data files (*.xml)|*.xml|All files (*.*)|*.*";

        /// <summary>
        /// Command fields stay null until their property getter is first read, which creates the
        /// RelayCommand once and returns the same instance afterwards.
        /// </summary>
        private RelayCommand portReloadCommand;
        private RelayCommand defaultTracePathCommand;
        private RelayCommand userTracePathCommand;
        private RelayCommand defaultDataFileCommand;
        private RelayCommand userSlaveSelectionFileCommand;
        private RelayCommand userMasterDataFileCommand;
        private RelayCommand userSlaveHeaderFileCommand;
        private RelayCommand userSlaveReadoutFileCommand;

        /// <summary>
        /// Commands that change the ratio between the two panes through SplitLeftGridWidth and
        /// SplitRightGridWidth.
        /// </summary>
        private RelayCommand splitLeftCommand;
        private RelayCommand splitRightCommand;
        private RelayCommand splitLeftRightCommand;

        /// <summary>
        /// Backing store for the port ComboBox items; each reload assigns a new instance rather
        /// than refilling this one.
        /// </summary>
        private CommunicationPortCollection commPortCollection;

        /// <summary>
        /// Dependencies supplied by the constructor: dialogs for choosing paths, and sinks for the
        /// status line and the window title.
        /// </summary>
        private IDialogService dialogService;
        private MBusTerminal.Properties.Settings settings;
        private IUserApplicationStatus applicationStatus;
        private IApplicationTitle applicationTitle;

        /// <summary>
        /// Backs IsControlEnabled; false while a non-null driver has been reported on the
        /// "MBusInterface" token.
        /// </summary>
        private bool isControlEnabled;
        /// <summary>
        /// Serial-number prefixes that IsFtdiDeviceRalvenorInterface accepts when the licence
        /// restricts which devices may be listed.
        /// </summary>
        private List<string> _ralvenorInterfaceIdentifiers = new List<string> {
           "ZE" };

        #endregion private fields

        #region constructing and initializing

        /// <summary>
        /// The order of steps matters: the port list and defaults must exist before the messenger
        /// handlers can fire, and the title is set last so it shows the port settled by the earlier
        /// steps.
        /// </summary>
        public SetupViewModel(IDialogService dialogService, IUserApplicationStatus applicationStatus, IApplicationTitle applicationTitle) {
            // Raised first so that checkFile lets setupDefaultValues assign default data-file
            // paths that may not exist on disk yet; it is cleared again at the very end.
            this.isConstructorActive = true;

            this.settings = MBusTerminal.Properties.Settings.Default;
            this.dialogService = dialogService;
            this.applicationStatus = applicationStatus;
            this.applicationTitle = applicationTitle;

            // reload: true rebuilds the driver's device list rather than reusing a cached one.
            this.initializeCommPortCollection(reload: true);
            this.setupDefaultValues();
            // Tokens route the messages: "DataFileNameChanged" re-raises the data-file properties,
            // "SettingsMessage" carries the scheduler for a full refresh, and "MBusInterface"
            // carries the active driver, or null when there is none.
            Messenger.Instance.Register<string>(this, "DataFileNameChanged", this.dataFileNameChangedHandler);
            Messenger.Instance.Register<TaskScheduler>(this, "SettingsMessage", this.settingsMessageHandler);
            Messenger.Instance.Register<IMbusDriver>(this, "MBusInterface", this.mbusInterfaceHandler);
            // Gives the two panes an equal 1:1 starting split.
            this.SplitLeftRightExecute(null);
            this.initializeApplicationTitle();

            // Set through the field rather than the property, so no change event is raised during
            // construction.
            this.isControlEnabled = true;
            this.isConstructorActive = false;
        }

        /// <summary>
        /// A non-null driver disables the setup controls; null re-enables them, so settings cannot
        /// be edited while a driver is in use.
        /// </summary>
        private void mbusInterfaceHandler(IMbusDriver parameter) {
            this.IsControlEnabled = parameter == null;
        }

        /// <summary>
        /// The message payload is ignored; every data-file property is re-announced so that
        /// bindings re-read the current settings values.
        /// </summary>
        private void dataFileNameChangedHandler(string parameter) {
            this.reloadSettingsDataFiles();
        }

        /// <summary>
        /// The parameter is the scheduler that the continuation runs on, typically the UI one, so
        /// the port list, title and cursor changes happen there while the first task only raises
        /// change events.
        /// </summary>
        private void settingsMessageHandler(TaskScheduler parameter) {
            this.SetCursorWait();
            // Background step: raises change notifications for every settings-backed property so
            // that bound controls pick up values that were changed elsewhere.
            Task.Factory.StartNew(() => {
                this.updateAllSettingProperties();
            }).ContinueWith(
                (t) => {
                    // After the refresh, the ports are re-enumerated, missing paths are defaulted,
                    // and the trace switch and driver trace level are resent, because the settings
                    // may now hold different values.
                    this.initializeCommPortCollection(reload: true);
                    this.setupDefaultValues();
                    Messenger.Instance.Send<bool>(this.SetupTraceDestination > 1, "SettingsTraceOnOff");
                    Ralvenor.Drivers.DriverBase4.DriverTraceLevel = this.SetupTraceLevel + 1;
                    this.initializeApplicationTitle();
                    // Holds the continuation for one second before resetting the status line to
                    // Idle and the cursor to default.
                    Thread.Sleep(1000);
                    this.applicationStatus.SetApplicationStatus(UserApplicationStatus.Idle, string.Empty);
                    this.SetCursorDefault();
                }, parameter);
        }

        /// <summary>
        /// The title is always built with the mode text "Direct", the current port, and two empty
        /// fields; it is refreshed whenever SetupCommPort changes.
        /// </summary>
        private void initializeApplicationTitle() {
            this.applicationTitle.SetApplicationTitle("Direct", this.settings.SetupCommPort, string.Empty, string.Empty);
        }

        #endregion constructing and initializing

        #region setup

        /// <summary>
        /// Replaces each path that is empty or missing on disk with its default under the user
        /// application-data folder. Each assignment goes through its property setter, so the usual
        /// checks and messenger notifications run.
        /// </summary>
        private void setupDefaultValues() {
            // The trace path needs an existing directory, because the SetupTraceFilePath setter
            // throws DirectoryNotFoundException otherwise.
            if (string.IsNullOrEmpty(this.SetupTraceFilePath)) {
                this.SetupTraceFilePath = RalvenorApplicationFolders.UserApplicationData;
            } else {
                if (!Directory.Exists(this.SetupTraceFilePath)) {
                    this.SetupTraceFilePath = RalvenorApplicationFolders.UserApplicationData;
                }
            }
            // Data files default to <user app data>\data\<name>.xml; GetFullPath collapses the
            // ".\" segment left by Combine.
            if (string.IsNullOrEmpty(this.SetupSlaveSelectionDataFile)) {
                this.SetupSlaveSelectionDataFile = Path.GetFullPath(Path.Combine(RalvenorApplicationFolders.UserApplicationData, @".\data\master_selection_data.xml"));
            } else {
                if (!File.Exists(this.SetupSlaveSelectionDataFile)) {
                    this.SetupSlaveSelectionDataFile = Path.GetFullPath(Path.Combine(RalvenorApplicationFolders.UserApplicationData, @".\data\master_selection_data.xml"));
                }
            }
            if (string.IsNullOrEmpty(this.SetupMasterSendDataFile)) {
                this.SetupMasterSendDataFile = Path.GetFullPath(Path.Combine(RalvenorApplicationFolders.UserApplicationData, @".\data\master_send_data.xml"));
            } else {
                if (!File.Exists(this.SetupMasterSendDataFile)) {
                    this.SetupMasterSendDataFile = Path.GetFullPath(Path.Combine(RalvenorApplicationFolders.UserApplicationData, @".\data\master_send_data.xml"));
                }
            }
            if (string.IsNullOrEmpty(this.SetupSlaveResponseHeaderFile)) {
                this.SetupSlaveResponseHeaderFile = Path.GetFullPath(Path.Combine(RalvenorApplicationFolders.UserApplicationData, @".\data\slave_header_data.xml"));
            } else {
                if (!File.Exists(this.SetupSlaveResponseHeaderFile)) {
                    this.SetupSlaveResponseHeaderFile = Path.GetFullPath(Path.Combine(RalvenorApplicationFolders.UserApplicationData, @".\data\slave_header_data.xml"));
                }
            }
            if (string.IsNullOrEmpty(this.SetupSlaveResponseReadoutFile)) {
                this.SetupSlaveResponseReadoutFile = Path.GetFullPath(Path.Combine(RalvenorApplicationFolders.UserApplicationData, @".\data\slave_readout_data.xml"));
            } else {
                if (!File.Exists(this.SetupSlaveResponseReadoutFile)) {
                    this.SetupSlaveResponseReadoutFile = Path.GetFullPath(Path.Combine(RalvenorApplicationFolders.UserApplicationData, @".\data\slave_readout_data.xml"));
                }
            }
        }

        #endregion setup

        #region port collection

        /// <summary>
        /// Rebuilds the port list from the driver's device list, keeps the chosen port across the
        /// rebuild, and fills in parity and baud rate if they are missing.
        /// </summary>
        private void initializeCommPortCollection(bool reload) {
            // The port ComboBox writes null back when its list is replaced; the chosen port stays.
            string port = this.SetupCommPort;
            if (this.CommPortCollection != null) {
                this.CommPortCollection.Clear();
            }
            this.CommPortCollection = new CommunicationPortCollection();
            // Uses a non-short-circuit OR: the list is reloaded when it is empty or when reload is
            // true, and every call in this class passes true.
            if (DeviceInfoList.Count == 0 | reload) {
                ReloadDeviceInfoList();
            }
            foreach (DeviceListInfo device_info in DeviceInfoList) {
                // With an unrestricted licence every device is listed; otherwise only devices that
                // pass the serial-number prefix check are added.
                if (!AppLicense.Instance.IsRegistredForRalvenorInterfacesOnly || this.IsFtdiDeviceRalvenorInterface(device_info)) {
                    this.CommPortCollection.Add(device_info);
                }
            }
            // Restores the port read before the rebuild; if the binding nulled it in between, this
            // setter call writes the old value back and refreshes the title.
            this.SetupCommPort = port;
            // Parity "EVEN" and baud rate "4800" are applied only when the stored value is null or
            // empty, so a saved choice is never overwritten.
            if (string.IsNullOrEmpty(this.SetupCommParity)) {
                this.SetupCommParity = "EVEN";
            }
            if (string.IsNullOrEmpty(this.SetupCommBaudrate)) {
                this.SetupCommBaudrate = "4800";
            }
        }

        /// <summary>
        /// Returns true when the device serial number begins with any listed prefix. With the
        /// single prefix "ZE", a serial number "ZE01" matches, while "AB01" returns false.
        /// </summary>
        private bool IsFtdiDeviceRalvenorInterface(DeviceListInfo device_info) {
            foreach (string id in this._ralvenorInterfaceIdentifiers) {
                if (device_info.SerialNumber.StartsWith(id)) return true;
            }
            return false;
        }

        #endregion port collection

        #region properties

        /// <summary>
        /// CommPortCollection
        /// </summary>
        public CommunicationPortCollection CommPortCollection {
            get {
                return this.commPortCollection;
            }

            set {
                // The reference comparison means assigning the same instance raises nothing, but
                // each rebuild passes a new instance and always notifies.
                if (this.commPortCollection != value) {
                    this.commPortCollection = value;
                    this.RaisePropertyChangedEvent("CommPortCollection");
                }
            }
        }

        /// <summary>
        /// SplitLeftCommand
        /// </summary>
        public ICommand SplitLeftCommand {
            // Created lazily on first access; CanExecute always returns true, so the command is
            // never disabled.
            get {
                if (this.splitLeftCommand == null) {
                    this.splitLeftCommand = new RelayCommand(this.SplitLeftExecute, this.SplitLeftCanExecute);
                }

                return this.splitLeftCommand;
            }
        }


        /// <summary>
        /// SplitLeftExecute
        /// </summary>
        /// <param name="parameter"></param>
        public void SplitLeftExecute(object parameter) {
            // Star sizing of 2:8 gives the left pane 2/10 of the width and the right pane 8/10.
            this.SplitLeftGridWidth = new GridLength(2, GridUnitType.Star);
            this.SplitRightGridWidth = new GridLength(8, GridUnitType.Star);
        }

        /// <summary>
        /// SplitLeftCanExecute
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public bool SplitLeftCanExecute(object parameter) {
            return true;
        }

        /// <summary>
        /// SplitRightCommand
        /// </summary>
        public ICommand SplitRightCommand {
            get {
                if (this.splitRightCommand == null) {
                    this.splitRightCommand = new RelayCommand(this.SplitRightExecute, this.SplitRightCanExecute);
                }

                return this.splitRightCommand;
            }
        }

        /// <summary>
        /// SplitRightExecute
        /// </summary>
        /// <param name="parameter"></param>
        public void SplitRightExecute(object parameter) {
            // Mirror of the left split: 8:2 gives the left pane 8/10 of the width and the right
            // pane 2/10.
            this.SplitLeftGridWidth = new GridLength(8, GridUnitType.Star);
            this.SplitRightGridWidth = new GridLength(2, GridUnitType.Star);
        }

        /// <summary>
        /// SplitRightCanExecute
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public bool SplitRightCanExecute(object parameter) {
            return true;
        }

        /// <summary>
        /// SplitLeftRightCommand
        /// </summary>
        public ICommand SplitLeftRightCommand {
            get {
                if (this.splitLeftRightCommand == null) {
                    this.splitLeftRightCommand = new RelayCommand(this.SplitLeftRightExecute, this.SplitLeftRightCanExecute);
                }

                return this.splitLeftRightCommand;
            }
        }


        /// <summary>
        /// SplitLeftRightExecute
        /// </summary>
        /// <param name="parameter"></param>
        public void SplitLeftRightExecute(object parameter) {
            // A 1:1 star ratio splits the width evenly; the constructor also uses this split as
            // the initial layout.
            this.SplitLeftGridWidth = new GridLength(1, GridUnitType.Star);
            this.SplitRightGridWidth = new GridLength(1, GridUnitType.Star);
        }

        /// <summary>
        /// SplitLeftRightCanExecute
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public bool SplitLeftRightCanExecute(object parameter) {
            return true;
        }

        /// <summary>
        /// Column widths bound by the view; GridLength equality compares both the value and the
        /// unit type, so changing 2* to 2 pixels still raises a change.
        /// </summary>
        private GridLength splitLeftGridWidth;
        private GridLength splitRightGridWidth;

        /// <summary>
        /// SplitLeftGridWidth
        /// </summary>
        public GridLength SplitLeftGridWidth {
            get {
                return this.splitLeftGridWidth;
            }

            set {
                if (this.splitLeftGridWidth != value) {
                    this.splitLeftGridWidth = value;
                    this.RaisePropertyChangedEvent("SplitLeftGridWidth");
                }
            }
        }

        /// <summary>
        /// SplitRightGridWidth
        /// </summary>
        public GridLength SplitRightGridWidth {
            get {
                return this.splitRightGridWidth;
            }

            set {
                if (this.splitRightGridWidth != value) {
                    this.splitRightGridWidth = value;
                    this.RaisePropertyChangedEvent("SplitRightGridWidth");
                }
            }
        }

        /// <summary>
        /// Lets the user re-enumerate the serial devices on demand, for example after plugging in
        /// an adapter.
        /// </summary>
        public ICommand PortReloadCommand {
            get {
                if (this.portReloadCommand == null) {
                    this.portReloadCommand = new RelayCommand(this.PortReloadExecute, this.PortReloadCanExecute);
                }

                return this.portReloadCommand;
            }
        }

        /// <summary>
        /// PortReloadExecute
        /// </summary>
        /// <param name="parameter"></param>
        public void PortReloadExecute(object parameter) {
            // Goes through the same rebuild as the constructor, so the current port, parity and
            // baud rate are preserved.
            this.initializeCommPortCollection(reload: true);
        }

        /// <summary>
        /// PortReloadCanExecute
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public bool PortReloadCanExecute(object parameter) {
            return true;
        }

        public ICommand DefaultTracePathCommand {
            get {
                if (this.defaultTracePathCommand == null) {
                    this.defaultTracePathCommand = new RelayCommand(this.DefaultTracePathExecute, this.DefaultTracePathCanExecute);
                }

                return this.defaultTracePathCommand;
            }
        }

        /// <summary>
        /// DefaultTracePathExecute
        /// </summary>
        /// <param name="parameter"></param>
        public void DefaultTracePathExecute(object parameter) {
            // Resets the trace directory to the user application-data folder; the setter throws if
            // that directory does not exist.
            this.SetupTraceFilePath = RalvenorApplicationFolders.UserApplicationData;
        }

        /// <summary>
        /// DefaultTracePathCanExecute
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public bool DefaultTracePathCanExecute(object parameter) {
            return true;
        }

        public ICommand UserTracePathCommand {
            get {
                if (this.userTracePathCommand == null) {
                    this.userTracePathCommand = new RelayCommand(this.UserTracePathExecute, this.UserTracePathCanExecute);
                }

                return this.userTracePathCommand;
            }
        }

        /// <summary>
        /// UserTracePathExecute
        /// </summary>
        /// <param name="parameter"></param>
        public void UserTracePathExecute(object parameter) {
            // The dialog opens at the current trace path and returns the chosen directory.
            string directory = this.dialogService.GetDirectoryDialog("Trace file path", this.SetupTraceFilePath);
            // A null or empty result is treated as a cancel and leaves the setting unchanged.
            if (string.IsNullOrEmpty(directory)) {
                return;
            }
            this.SetupTraceFilePath = directory;
        }

        /// <summary>
        /// UserTracePathCanExecute
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public bool UserTracePathCanExecute(object parameter) {
            return true;
        }

        #endregion properties

        #region data files

        /// <summary>
        /// Restores all four data files to their default paths in one step.
        /// </summary>
        public ICommand DefaultDataFileCommand {
            get {
                if (this.defaultDataFileCommand == null) {
                    this.defaultDataFileCommand = new RelayCommand(this.DefaultDataFileExecute, this.DefaultDataFileCanExecute);
                }

                return this.defaultDataFileCommand;
            }
        }

        /// <summary>
        /// DefaultDataFileExecute
        /// </summary>
        /// <param name="parameter"></param>
        public void DefaultDataFileExecute(object parameter) {
            // The assignments run in order, and each setter calls checkFile, so a missing default
            // file throws and leaves the earlier paths already changed.
            this.SetupSlaveSelectionDataFile = Path.GetFullPath(Path.Combine(RalvenorApplicationFolders.UserApplicationData, @".\data\master_selection_data.xml"));
            this.SetupMasterSendDataFile = Path.GetFullPath(Path.Combine(RalvenorApplicationFolders.UserApplicationData, @".\data\master_send_data.xml"));
            this.SetupSlaveResponseHeaderFile = Path.GetFullPath(Path.Combine(RalvenorApplicationFolders.UserApplicationData, @".\data\slave_header_data.xml"));
            this.SetupSlaveResponseReadoutFile = Path.GetFullPath(Path.Combine(RalvenorApplicationFolders.UserApplicationData, @".\data\slave_readout_data.xml"));
        }

        /// <summary>
        /// DefaultDataFileCanExecute
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public bool DefaultDataFileCanExecute(object parameter) {
            return true;
        }

        public ICommand UserSlaveSelectionFileCommand {
            get {
                if (this.userSlaveSelectionFileCommand == null) {
                    this.userSlaveSelectionFileCommand = new RelayCommand(this.UserSlaveSelectionFileExecute, this.UserSlaveSelectionFileCanExecute);
                }

                return this.userSlaveSelectionFileCommand;
            }
        }

        /// <summary>
        /// UserSlaveSelectionFileExecute
        /// </summary>
        /// <param name="parameter"></param>
        public void UserSlaveSelectionFileExecute(object parameter) {
            // The dialog is seeded with the current file; its result is an array of chosen paths.
            string[] paths_name = this.dialogService.GetOpenFileDialog("Select slave selectiondata file", this.SetupSlaveSelectionDataFile, DefaultDataFileFilter);
            // An empty array means the user cancelled; otherwise only the first path is used, even
            // if several were picked.
            if (paths_name.Length == 0) return;
            this.SetupSlaveSelectionDataFile = paths_name[0];
        }

        /// <summary>
        /// UserSlaveSelectionFileCanExecute
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public bool UserSlaveSelectionFileCanExecute(object parameter) {
            return true;
        }

        public ICommand UserMasterDataFileCommand {
            get {
                if (this.userMasterDataFileCommand == null) {
                    this.userMasterDataFileCommand = new RelayCommand(this.UserMasterDataFileExecute, this.UserMasterDataFileCanExecute);
                }

                return this.userMasterDataFileCommand;
            }
        }

        /// <summary>
        /// UserMasterDataFileExecute
        /// </summary>
        /// <param name="parameter"></param>
        public void UserMasterDataFileExecute(object parameter) {
            // Same pattern as the selection file: open at the current path, treat an empty result
            // as cancel, and take the first entry.
            string[] paths_name = this.dialogService.GetOpenFileDialog("Select master send data file", this.SetupMasterSendDataFile, DefaultDataFileFilter);
            if (paths_name.Length == 0) return;
            this.SetupMasterSendDataFile = paths_name[0];
        }

        /// <summary>
        /// UserMasterDataFileCanExecute
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public bool UserMasterDataFileCanExecute(object parameter) {
            return true;
        }


        public ICommand UserSlaveHeaderFileCommand {
            get {
                if (this.userSlaveHeaderFileCommand == null) {
                    this.userSlaveHeaderFileCommand = new RelayCommand(this.UserSlaveHeaderFileExecute, this.UserSlaveHeaderFileCanExecute);
                }

                return this.userSlaveHeaderFileCommand;
            }
        }

        /// <summary>
        /// UserSlaveHeaderFileExecute
        /// </summary>
        /// <param name="parameter"></param>
        public void UserSlaveHeaderFileExecute(object parameter) {
            // Same pattern for the slave header file; the setter validates the path and notifies
            // listeners with the "SHDF" tag.
            string[] paths_name = this.dialogService.GetOpenFileDialog("Select slave header data file", this.SetupSlaveResponseHeaderFile, DefaultDataFileFilter);
            if (paths_name.Length == 0) return;
            this.SetupSlaveResponseHeaderFile = paths_name[0];
        }

        /// <summary>
        /// UserSlaveHeaderFileCanExecute
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public bool UserSlaveHeaderFileCanExecute(object parameter) {
            return true;
        }

        public ICommand UserSlaveReadoutFileCommand {
            get {
                if (this.userSlaveReadoutFileCommand == null) {
                    this.userSlaveReadoutFileCommand = new RelayCommand(this.UserSlaveReadoutFileExecute, this.UserSlaveReadoutFileCanExecute);
                }

                return this.userSlaveReadoutFileCommand;
            }
        }

        /// <summary>
        /// UserSlaveReadoutFileExecute
        /// </summary>
        /// <param name="parameter"></param>
        public void UserSlaveReadoutFileExecute(object parameter) {
            // Same pattern for the slave readout file; its setter sends the "SRDF" tag.
            string[] paths_name = this.dialogService.GetOpenFileDialog("Select slave readout data file", this.SetupSlaveResponseReadoutFile, DefaultDataFileFilter);
            if (paths_name.Length == 0) return;
            this.SetupSlaveResponseReadoutFile = paths_name[0];
        }

        /// <summary>
        /// UserSlaveReadoutFileCanExecute
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public bool UserSlaveReadoutFileCanExecute(object parameter) {
            return true;
        }
        #endregion data files


        #region settings

        /// <summary>
        /// Runs on a worker thread from settingsMessageHandler; it only raises property change
        /// events and never writes a setting.
        /// </summary>
        private void updateAllSettingProperties() {
            this.relaodSettings();
            this.reloadSettingsDataFiles();
        }

        /// <summary>
        /// Lists every non-file setting by name; a new settings-backed property must be added here,
        /// or an external refresh will not update its control.
        /// </summary>
        private void relaodSettings() {
            this.RaisePropertyChangedEvent("SetupCommEcho");
            this.RaisePropertyChangedEvent("SetupCommInterfacePower");
            this.RaisePropertyChangedEvent("SetupCommPort");
            this.RaisePropertyChangedEvent("SetupCommParity");
            this.RaisePropertyChangedEvent("SetupCommBaudrate");
            this.RaisePropertyChangedEvent("SetupTraceFilePath");
            this.RaisePropertyChangedEvent("SetupTraceDestination");
            this.RaisePropertyChangedEvent("SetupTraceLevel");
            this.RaisePropertyChangedEvent("SetupProtocolDeviceAddress");
            this.RaisePropertyChangedEvent("SetupProtocolResponseTimeout");
        }


        #endregion settings

        #region settings

        /// <summary>
        /// Each settings property below reads and writes Settings.Default directly, so the view
        /// model stores no copy of its own. A change is raised only when the new value differs from
        /// the stored one.
        /// </summary>
        public bool SetupCommEcho {
            get {
                return this.settings.SetupCommEcho;
            }
            set {
                if (this.settings.SetupCommEcho != value) {
                    this.settings.SetupCommEcho = value;
                    this.RaisePropertyChangedEvent("SetupCommEcho");
                }
            }
        }

        public bool SetupCommInterfacePower {
            get {
                return this.settings.SetupCommInterfacePower;
            }
            set {
                if (this.settings.SetupCommInterfacePower != value) {
                    this.settings.SetupCommInterfacePower = value;
                    this.RaisePropertyChangedEvent("SetupCommInterfacePower");
                }
            }
        }

        /// <summary>
        /// Changing the port also rebuilds the window title, which shows the port.
        /// </summary>
        public string SetupCommPort {
            get {
                return this.settings.SetupCommPort;
            }
            set {
                if (this.settings.SetupCommPort != value) {
                    this.settings.SetupCommPort = value;
                    this.RaisePropertyChangedEvent("SetupCommPort");
                    // The title is rebuilt only on an actual change, so reassigning the same port,
                    // as happens after a port-list rebuild, does nothing.
                    this.initializeApplicationTitle();
                }
            }
        }

        public string SetupCommParity {
            get {
                return this.settings.SetupCommParity;
            }
            set {
                if (this.settings.SetupCommParity != value) {
                    this.settings.SetupCommParity = value;
                    this.RaisePropertyChangedEvent("SetupCommParity");
                }
            }
        }

        public string SetupCommBaudrate {
            get {
                return this.settings.SetupCommBaudrate;
            }
            set {
                if (this.settings.SetupCommBaudrate != value) {
                    this.settings.SetupCommBaudrate = value;
                    this.RaisePropertyChangedEvent("SetupCommBaudrate");
                }
            }
        }

        /// <summary>
        /// The directory check runs before the store, so a path that does not exist throws and the
        /// old setting is kept.
        /// </summary>
        public string SetupTraceFilePath {
            get {
                return this.settings.SetupTraceFilePath;
            }
            set {
                if (this.settings.SetupTraceFilePath != value) {
                    this.checkDirectory(value);
                    this.settings.SetupTraceFilePath = value;
                    this.RaisePropertyChangedEvent("SetupTraceFilePath");
                }
            }
        }

        /// <summary>
        /// Throws DirectoryNotFoundException with no message when the path is missing; unlike
        /// checkFile, it is not suspended during construction.
        /// </summary>
        private void checkDirectory(string directory) {
            if (!Directory.Exists(directory)) {
                throw new DirectoryNotFoundException();
            }
        }

        /// <summary>
        /// Every change sends a bool on "SettingsTraceOnOff" that is true only for values above 1;
        /// for example, 2 sends true and 1 sends false.
        /// </summary>
        public int SetupTraceDestination {
            get {
                return this.settings.SetupTraceDestination;
            }
            set {
                if (this.settings.SetupTraceDestination != value) {
                    this.settings.SetupTraceDestination = value;
                    this.RaisePropertyChangedEvent("SetupTraceDestination");
                    Messenger.Instance.Send<bool>(this.SetupTraceDestination > 1, "SettingsTraceOnOff");
                }
            }
        }

        /// <summary>
        /// The driver trace level is kept one above the stored level: a stored 0 sets the driver to
        /// 1, and a stored 3 sets it to 4.
        /// </summary>
        public int SetupTraceLevel {
            get {
                return this.settings.SetupTraceLevel;
            }
            set {
                if (this.settings.SetupTraceLevel != value) {
                    this.settings.SetupTraceLevel = value;
                    this.RaisePropertyChangedEvent("SetupTraceLevel");
                    Ralvenor.Drivers.DriverBase4.DriverTraceLevel = this.SetupTraceLevel + 1;
                }
            }
        }

        /// <summary>
        /// Asks the repository for the list on every read, so nothing is cached here.
        /// </summary>
        public List<MBusAddress> AddressList {
            get {
                return MBusAddressRepository.GetAddressList();
            }
        }

        public int SetupProtocolDeviceAddress {
            get {
                return this.settings.SetupProtocolDeviceAddress;
            }
            set {
                if (this.settings.SetupProtocolDeviceAddress != value) {
                    this.settings.SetupProtocolDeviceAddress = value;
                    this.RaisePropertyChangedEvent("SetupProtocolDeviceAddress");
                }
            }
        }

        public string SetupProtocolResponseTimeout {
            get {
                return this.settings.SetupProtocolResponseTimeout;
            }
            set {
                if (this.settings.SetupProtocolResponseTimeout != value) {
                    this.settings.SetupProtocolResponseTimeout = value;
                    this.RaisePropertyChangedEvent("SetupProtocolResponseTimeout");
                }
            }
        }

        /// <summary>
        /// Raises change events for the four data-file properties, making bindings re-read them
        /// from settings without running checkFile or sending messages.
        /// </summary>
        private void reloadSettingsDataFiles() {
            this.RaisePropertyChangedEvent("SetupMasterSendDataFile");
            this.RaisePropertyChangedEvent("SetupSlaveResponseHeaderFile");
            this.RaisePropertyChangedEvent("SetupSlaveResponseReadoutFile");
            this.RaisePropertyChangedEvent("SetupSlaveSelectionDataFile");
        }



        /// <summary>
        /// The four data-file setters share one order: check that the file exists, store it, raise
        /// the change, then send a tag on "DataFileChanged" naming which file changed.
        /// </summary>
        public string SetupSlaveSelectionDataFile {
            get {
                return this.settings.SetupSlaveSelectionDataFile;
            }
            set {
                if (this.settings.SetupSlaveSelectionDataFile != value) {
                    this.checkFile(value);
                    this.settings.SetupSlaveSelectionDataFile = value;
                    this.RaisePropertyChangedEvent("SetupSlaveSelectionDataFile");
                    // The token "DataFileChanged" differs from "DataFileNameChanged", which this
                    // class listens on, so its own broadcast does not come back to it.
                    Messenger.Instance.Send("SSDF", "DataFileChanged");
                }
            }
        }

        /// <summary>
        /// Same order as the selection file; listeners receive the "MSDF" tag.
        /// </summary>
        public string SetupMasterSendDataFile {
            get {
                return this.settings.SetupMasterSendDataFile;
            }
            set {
                if (this.settings.SetupMasterSendDataFile != value) {
                    this.checkFile(value);
                    this.settings.SetupMasterSendDataFile = value;
                    this.RaisePropertyChangedEvent("SetupMasterSendDataFile");
                    Messenger.Instance.Send("MSDF", "DataFileChanged");
                }
            }
        }

        /// <summary>
        /// Same order; listeners receive the "SHDF" tag.
        /// </summary>
        public string SetupSlaveResponseHeaderFile {
            get {
                return this.settings.SetupSlaveResponseHeaderFile;
            }
            set {
                if (this.settings.SetupSlaveResponseHeaderFile != value) {
                    this.checkFile(value);
                    this.settings.SetupSlaveResponseHeaderFile = value;
                    this.RaisePropertyChangedEvent("SetupSlaveResponseHeaderFile");
                    Messenger.Instance.Send("SHDF", "DataFileChanged");
                }
            }
        }

        /// <summary>
        /// Same order; listeners receive the "SRDF" tag.
        /// </summary>
        public string SetupSlaveResponseReadoutFile {
            get {
                return this.settings.SetupSlaveResponseReadoutFile;
            }
            set {
                if (this.settings.SetupSlaveResponseReadoutFile != value) {
                    this.checkFile(value);
                    this.settings.SetupSlaveResponseReadoutFile = value;
                    this.RaisePropertyChangedEvent("SetupSlaveResponseReadoutFile");
                    Messenger.Instance.Send("SRDF", "DataFileChanged");
                }
            }
        }

        #endregion settings

        #region IsControlEnabled

        /// <summary>
        /// IsControlEnabled
        /// </summary>
        public bool IsControlEnabled {
            get {
                return this.isControlEnabled;
            }

            // Set by mbusInterfaceHandler; a change event is raised only when the value actually
            // flips.
            set {
                if (this.isControlEnabled != value) {
                    this.isControlEnabled = value;
                    this.RaisePropertyChangedEvent("IsControlEnabled");
                }
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// True only between the start and end of the constructor; checkFile reads it to suspend
        /// its existence test.
        /// </summary>
        private bool isConstructorActive;

        /// <summary>
        /// check
        /// </summary>
        /// <param name="filePathName"></param>
        private void checkFile(string filePathName) {
            // During construction missing files are allowed, so setupDefaultValues can assign
            // default paths before the files exist.
            if (this.isConstructorActive) {
                return;
            }
            // After construction, a path that does not exist throws FileNotFoundException before
            // the setting is stored.
            if (!File.Exists(filePathName)) {
                throw new FileNotFoundException();
            }
        }

        #endregion private methods

        #region ComboBox collections

        /// <summary>
        /// Named ObservableCollection types give the ComboBox bindings concrete item types; the
        /// port collection holds the driver's device entries.
        /// </summary>
        public class CommunicationPortCollection : ObservableCollection<DeviceListInfo> {
        }

        /// <summary>
        /// Holds NameCodeItem entries for a ComboBox.
        /// </summary>
        public class CommunicationChannelCollection : ObservableCollection<NameCodeItem> {
        }

        #endregion ComboBox collections
    }
}
