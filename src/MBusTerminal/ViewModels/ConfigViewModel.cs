/*
 * Lets the user list, load, reset and save application settings files with the .conf extension,
 * using a chosen folder. Every Setup* property reads and writes the shared
 * Properties.Settings.Default instance. Loading points the ConfProfileProvider at a file and calls
 * Reload, and saving points it at a file and calls Save. Default and user loads run on a worker
 * task, then a continuation on the UI scheduler reports errors, restores the cursor, sets the
 * application title and rebuilds the file list. Selecting a list entry builds the full path that
 * the load command needs, and an MBus driver message turns the controls off while an interface is
 * open.
 */
using Ralvenor.Library.MVVM;
using Ralvenor.Library.MVVM.Messaging;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Input;
using System.Threading;
using System.Threading.Tasks;
using Ralvenor.Drivers.DriverMBus.Interfaces;

namespace MBusTerminal.ViewModels
{
	public class ConfigViewModel : ViewModelBase
    {
        // Default definitions
        public const string DefaultConfigFileExt = ".conf";
        /// <summary>
        /// Search pattern used for listing; the listing strips the extension again, and
        /// DefaultConfigFileExt adds it back when a selected name is turned into a path.
        /// </summary>
        public const string DefaultConfigFileMask = "*.conf";
        /// <summary>
        /// Dialog filter in description|pattern pairs: the first pair shows .conf files and the
        /// second shows all files, so a save may pick any extension, though only .conf files appear
        /// in the list.
        /// </summary>
        public const string DefaultConfigFileFilter = "Config files (*.conf)|*.conf|All files (*.*)|*.*";
        
        /// <summary>
        /// Holds bare file names, without folder or extension, as they are shown in the list.
        /// </summary>
        public class ConfigFileCollection : ObservableCollection<string> { }

        // RelayCommands
        private RelayCommand defaultConfigCommand;
        private RelayCommand userConfigCommand;
        private RelayCommand saveConfigCommand;
        private RelayCommand getConfigFilesCommand;
        private RelayCommand defaultConfigPathCommand;
        private RelayCommand userConfigPathCommand;

        // Members
        private ConfigFileCollection configFileCollection;
        private IDialogService dialogService;
        private IUserApplicationStatus applicationStatus;
        private IApplicationTitle applicationTitle;
        /// <summary>
        /// Shared settings instance; reloading or saving it through the provider changes what every
        /// Setup* property returns.
        /// </summary>
        private Properties.Settings settings;
        private bool isControlEnabled;
        /// <summary>
        /// Kept only in the view model, not in settings, so a Reload does not change it.
        /// </summary>
        private string selectedConfigFile;
        
        public ConfigViewModel(IDialogService dialogService, IUserApplicationStatus applicationStatus, IApplicationTitle applicationTitle)
        {
            settings = Properties.Settings.Default;
            this.dialogService = dialogService;
            this.applicationStatus = applicationStatus;
            this.applicationTitle = applicationTitle;

            // Disable the controls while an MBus interface is open
	        Messenger.Instance.Register<IMbusDriver>(this, "MBusInterface", mbusInterfaceHandler);
            // Set through the field, so no change notification is raised during construction.
            isControlEnabled = true;

            initializeConfigFileCollection();
        }

        private void mbusInterfaceHandler(IMbusDriver parameter)
        {
            // A null driver means no interface is open, so the controls are enabled; any driver
            // instance disables them.
            IsControlEnabled = (parameter == null);
        }

        public bool IsControlEnabled
        {
            get { return isControlEnabled; }
            set
            {
                if (isControlEnabled == value) return;
                isControlEnabled = value;
                RaisePropertyChangedEvent("IsControlEnabled");
            }
        }

        private void initializeConfigFileCollection()
        {
            var tmpConfigFileCollection = new ConfigFileCollection();
            // When the stored folder is missing, falls back to the user application data folder;
            // that setter throws DirectoryNotFoundException if that folder does not exist either.
            if (!Directory.Exists(SetupConfigFilePath))
            {
                DefaultConfigPathExecute(null);
            }
            // Checked again because, if the stored path already equals the fallback, the setter
            // returns early and the folder can still be missing, which leaves the list empty.
            if (Directory.Exists(SetupConfigFilePath))
            {
                string[] configFiles = Directory.GetFiles(SetupConfigFilePath, DefaultConfigFileMask, SearchOption.TopDirectoryOnly);
                foreach (string configFile in configFiles)
                {
                    // Example: D:\Cfg\meter.conf is listed as meter.
                    tmpConfigFileCollection.Add(Path.GetFileNameWithoutExtension(configFile));
                }
            }
            
            // A new collection replaces the old one, so the reference check in the setter always
            // passes and bindings are notified.
            ConfigFileList = tmpConfigFileCollection;
            // Clearing the selection leaves SetupConfigFileName as it was, since that setter only
            // rebuilds the path for a non-empty name.
            SelectedConfigFile = null;
        }

        public ConfigFileCollection ConfigFileList
        {
            get { return configFileCollection; }
            set
            {
                if (configFileCollection == value) return;
                configFileCollection = value;
                RaisePropertyChangedEvent("ConfigFileList");
            }
        }

        #region DefaultConfigCommand

        public ICommand DefaultConfigCommand
        {
            get
            {
                if (defaultConfigCommand == null)
                {
                    defaultConfigCommand = new RelayCommand(DefaultConfigExecute, DefaultConfigCanExecute);
                }

                return defaultConfigCommand;
            }
        }

        public void DefaultConfigExecute(object parameter)
        {
            loadDefaultConfiguration();
        }

        public bool DefaultConfigCanExecute(object parameter)
        {
            return applicationStatus.ApplicationCanExecute();
        }

        private void loadDefaultConfiguration()
        {
            SetCursorWait();
            // Shows the busy state before work leaves the UI thread; Setup's settings handler
            // resets it, or the continuation sets Error when the load failed.
            applicationStatus.SetApplicationStatus(UserApplicationStatus.ProcessingCommand, "");
            // Captured here on the UI thread, because the worker has no synchronization context;
            // the continuation runs on it and it is sent with SettingsMessage.
            TaskScheduler uiSched = TaskScheduler.FromCurrentSynchronizationContext();
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(300);

                var cfgProvider = (Ralvenor.Library.ConfProfileProvider)settings.Providers["ConfProfileProvider"];
                string defaultConfigName = Ralvenor.Library.ConfProfileProvider.GetFullDefaultConfFileName();
                // Any stored default file is deleted before the provider is pointed at it, so
                // Reload cannot pick up values saved in it earlier.
                if (File.Exists(defaultConfigName))
                {
                    File.Delete(defaultConfigName);
                }
                cfgProvider.SetConfigurationFile(defaultConfigName);
                settings.Reload();

                // Reload changes values without going through the property setters, so bindings
                // are told here; this runs on the worker thread.
                updateAllSettingProperties();
                // An empty loaded path marks that no user file is loaded, which makes
                // tryLoadUserConfiguration return early.
                SetupConfigFilePathNameLoaded = "";

                Messenger.Instance.Send<TaskScheduler>(uiSched, "SettingsMessage");
            }).ContinueWith(t =>
            {
                // The continuation runs whether or not the task failed; a fault shows the first
                // inner exception's message as an error status.
                if (t.IsFaulted) applicationStatus.SetApplicationStatus(UserApplicationStatus.Error, t.Exception.InnerException.Message);
                initializeConfigFileCollection();
                SetCursorDefault();
                // The title names the default configuration only after a successful load.
                if (!t.IsFaulted) applicationTitle.SetApplicationTitle("", "", "default", "");
            }, uiSched);
        }

        #endregion

        #region UserConfigCommand

        public ICommand UserConfigCommand
        {
            get
            {
                if (userConfigCommand == null)
                {
                    userConfigCommand = new RelayCommand(UserConfigExecute, UserConfigCanExecute);
                }

                return userConfigCommand;
            }
        }

        public void UserConfigExecute(object parameter)
        {
            loadUserConfigurationTask();
        }

        public bool UserConfigCanExecute(object parameter)
        {
            // Needs a target file, which a list selection sets through SelectedConfigFile.
            return (applicationStatus.ApplicationCanExecute() && !string.IsNullOrEmpty(SetupConfigFileName));
        }

        /// <summary>
        /// Reloads the last loaded user file synchronously on the calling thread, which must have a
        /// synchronization context for the scheduler captured below.
        /// </summary>
        private void tryLoadUserConfiguration()
        {
            // Available?
            if (string.IsNullOrEmpty(settings.SetupConfigFilePathNameLoaded)) return;
            // Together with the check above, returns early when no user file was loaded before or
            // that file no longer exists.
            if (!File.Exists(SetupConfigFilePathNameLoaded)) return;

            // loadUserConfiguration reads its path from SetupConfigFileName, so the loaded path is
            // copied there first.
            SetupConfigFileName = SetupConfigFilePathNameLoaded;
            // Any exception is swallowed by the empty catch, so the title and list are only
            // updated when the load succeeds.
            try
            {
                loadUserConfiguration(TaskScheduler.FromCurrentSynchronizationContext());

                applicationTitle.SetApplicationTitle("", "", Path.GetFileNameWithoutExtension(settings.SetupConfigFilePathNameLoaded), "");
                initializeConfigFileCollection();
            }
            catch { }
        }

        private void loadUserConfiguration(TaskScheduler uiSched)
        {
            // The path is read before Reload, which replaces SetupConfigFileName with the value
            // stored in the file.
            string configFilePathName = SetupConfigFileName;

            var cfgProvider = (Ralvenor.Library.ConfProfileProvider)settings.Providers["ConfProfileProvider"];
            cfgProvider.SetConfigurationFile(configFilePathName);
            settings.Reload();

            // Assigned on settings directly, so no event is raised until
            // updateAllSettingProperties below; the empty name disables UserConfigCommand until a
            // new selection is made.
            settings.SetupConfigFileName = "";
            settings.SetupConfigFilePathNameLoaded = configFilePathName;

            updateAllSettingProperties();

            // When called from the worker task, this send runs off the UI thread and passes along
            // the UI scheduler.
            Messenger.Instance.Send<TaskScheduler>(uiSched, "SettingsMessage");
        }

        private void loadUserConfigurationTask()
        {
            // Existence is checked on the UI thread before any busy state is shown; a missing file
            // only sets an error status.
            if (File.Exists(SetupConfigFileName))
            {
                SetCursorWait();
                applicationStatus.SetApplicationStatus(UserApplicationStatus.ProcessingCommand, "");
                TaskScheduler uiSched = TaskScheduler.FromCurrentSynchronizationContext();
                Task.Factory.StartNew(() =>
                {
                    loadUserConfiguration(uiSched);
                }).ContinueWith(t =>
                {
                    if (t.IsFaulted) applicationStatus.SetApplicationStatus(UserApplicationStatus.Error, t.Exception.InnerException.Message);
                    initializeConfigFileCollection();
                    SetCursorDefault();
                    // Runs on success and failure alike, taking the title from whatever loaded
                    // path the settings now hold.
                    applicationTitle.SetApplicationTitle("", "", Path.GetFileNameWithoutExtension(settings.SetupConfigFilePathNameLoaded), "");
                }, uiSched);
            }
            else
            {
                applicationStatus.SetApplicationStatus(UserApplicationStatus.Error, "Configuration file not found");
            }
        }

        #endregion

        #region SaveConfigCommand

        public ICommand SaveConfigCommand
        {
            get
            {
                if (saveConfigCommand == null)
                {
                    saveConfigCommand = new RelayCommand(SaveConfigExecute, SaveConfigCanExecute);
                }

                return saveConfigCommand;
            }
        }

        public void SaveConfigExecute(object parameter)
        {
            saveUserConfiguration();
        }

        public bool SaveConfigCanExecute(object parameter)
        {
            return applicationStatus.ApplicationCanExecute();
        }

        private void saveUserConfiguration()
        {
            // An empty result is treated as a cancelled dialog.
            string configFilePathName = dialogService.GetSaveFileDialog("Save configuration file", SetupConfigFilePath, DefaultConfigFileFilter);
            if (string.IsNullOrEmpty(configFilePathName)) return;
			
            var cfgProvider = (Ralvenor.Library.ConfProfileProvider)settings.Providers["ConfProfileProvider"];
            cfgProvider.SetConfigurationFile(configFilePathName);

            // Cleared before Save so an empty SetupConfigFileName is what gets written, and
            // UserConfigCommand stays disabled until a new selection is made.
            SetupConfigFileName = "";
            settings.Save();

            // The refresh shows the new file only if it was saved as .conf in the listed folder.
            initializeConfigFileCollection();
        }

        #endregion

        #region GetConfigFilesCommand

        public ICommand GetConfigFilesCommand
        {
            get
            {
                if (getConfigFilesCommand == null)
                {
                    getConfigFilesCommand = new RelayCommand(GetConfigFilesExecute, GetConfigFilesCanExecute);
                }

                return getConfigFilesCommand;
            }
        }

        public void GetConfigFilesExecute(object parameter)
        {
            initializeConfigFileCollection();
        }

        public bool GetConfigFilesCanExecute(object parameter)
        {
            // Always executable, unlike the other commands, which ask applicationStatus.
            return true;
        }

        #endregion

        #region DefaultConfigPathCommand

        public ICommand DefaultConfigPathCommand
        {
            get
            {
                if (defaultConfigPathCommand == null)
                {
                    // The list is refreshed here, not in DefaultConfigPathExecute, which the listing itself calls.
                    defaultConfigPathCommand = new RelayCommand(p => { DefaultConfigPathExecute(p); initializeConfigFileCollection(); }, DefaultConfigPathCanExecute);
                }

                return defaultConfigPathCommand;
            }
        }

        public void DefaultConfigPathExecute(object parameter)
        {
            // Goes through the setter, which does nothing if the path is unchanged and throws
            // DirectoryNotFoundException if the folder is missing.
            SetupConfigFilePath = Ralvenor.Library.RalvenorApplicationFolders.UserApplicationData;
        }

        public bool DefaultConfigPathCanExecute(object parameter)
        {
            return applicationStatus.ApplicationCanExecute();
        }

        #endregion

        #region UserConfigPathCommand

        public ICommand UserConfigPathCommand
        {
            get
            {
                if (userConfigPathCommand == null)
                {
                    userConfigPathCommand = new RelayCommand(UserConfigPathExecute, UserConfigPathCanExecute);
                }

                return userConfigPathCommand;
            }
        }

        public void UserConfigPathExecute(object parameter)
        {
            // An empty result is treated as a cancelled dialog; otherwise the setter checks the
            // chosen folder before the list is rebuilt.
            string newConfigFileDir = dialogService.GetDirectoryDialog("Configuration file path", SetupConfigFilePath);
            if (string.IsNullOrEmpty(newConfigFileDir)) return;

            SetupConfigFilePath = newConfigFileDir;
            initializeConfigFileCollection();
        }

        public bool UserConfigPathCanExecute(object parameter)
        {
            return applicationStatus.ApplicationCanExecute();
        }

        #endregion

        /// <summary>
        /// Used after Reload, which changes settings values without the setters' notifications.
        /// </summary>
        private void updateAllSettingProperties()
        {
            RaisePropertyChangedEvent("SetupConfigFilePath");
            RaisePropertyChangedEvent("SetupConfigFileName");
            RaisePropertyChangedEvent("SelectedConfigFile");
            RaisePropertyChangedEvent("SetupConfigFilePathNameLoaded");
        }

        public string SetupConfigFilePath
        {
            set
            {
                // An unchanged path returns before the directory check, so a missing path that is
                // already stored is not rejected here.
                if (settings.SetupConfigFilePath == value) return;
                checkDirectory(value);

                // Written only to the in-memory settings; it reaches a file when settings.Save
                // runs.
                settings.SetupConfigFilePath = value;
                RaisePropertyChangedEvent("SetupConfigFilePath");
            }
            get { return settings.SetupConfigFilePath; }
        }

        public string SetupConfigFileName
        {
            set
            {
                if (settings.SetupConfigFileName == value) return;
                settings.SetupConfigFileName = value;
                RaisePropertyChangedEvent("SetupConfigFileName");
            }
            get { return settings.SetupConfigFileName; }
        }

        public string SelectedConfigFile
        {
            set
            {
                if (selectedConfigFile == value) return;
                selectedConfigFile = value;

                // Set new config file name for save button
                if (!string.IsNullOrEmpty(selectedConfigFile))
                {
                    // Example: folder D:\Cfg and selection meter give D:\Cfg\meter.conf;
                    // GetFullPath also resolves a relative folder against the current directory.
                    SetupConfigFileName = Path.GetFullPath(Path.Combine(SetupConfigFilePath, selectedConfigFile + DefaultConfigFileExt));
                }
                RaisePropertyChangedEvent("SelectedConfigFile");
            }
            get { return selectedConfigFile; }
        }

        public string SetupConfigFilePathNameLoaded
        {
            set
            {
                if (settings.SetupConfigFilePathNameLoaded == value) return;
                settings.SetupConfigFilePathNameLoaded = value;
                RaisePropertyChangedEvent("SetupConfigFilePathNameLoaded");
            }
            get { return settings.SetupConfigFilePathNameLoaded; }
        }

        private void checkDirectory(string directory)
        {
            // Throws before settings are changed, so a rejected path leaves the stored one in
            // place.
            if (!Directory.Exists(directory)) throw new DirectoryNotFoundException();
        }
    }
}
