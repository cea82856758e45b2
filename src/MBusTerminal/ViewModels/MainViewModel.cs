/*
 * Main window view model that wires up licensing, settings, the M-Bus driver and the child view
 * models, and exposes the commands and layout properties the main window binds to. The constructor
 * does the setup in a fixed order. It checks the license and fills the splash screen, loads
 * settings and the trace level, creates the shared dialog service and status view model used by
 * the master, slave, setup and config view models, and finally closes the splash. One DriverMBus
 * instance lives for the whole window lifetime: the open and close commands reset and reopen it,
 * and broadcast it (or null) through the messenger under the "MBusInterface" token. Dispose resets
 * the driver and saves settings to the default profile file.
 */
using System;
using System.Linq;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Windows.Threading;
using System.Windows.Shell;

using MBusTerminal.ViewModels;
using Ralvenor.Std.Libraries.Providers.License;
using Ralvenor.Std.Libraries.Providers.UpdatorMvvmLight;

using Ralvenor.Library;
using Ralvenor.Library.MVVM;
using static Ralvenor.Library.MVVM.WindowMessage;
using Ralvenor.Library.MVVM.Messaging;
using Ralvenor.Drivers;
using Ralvenor.Drivers.DriverMBus;
using Ralvenor.Drivers.DriverMBus.Interfaces;
using Ralvenor.Drivers.DriverMBus.Protocol.Stack;


namespace MBusTerminal.ViewModels {
#region MainViewModel
  /// <summary>
  /// Also serves as the IApplicationTitle that the setup and config view models receive, so they
  /// can update the title bar through SetApplicationTitle.
  /// </summary>
  public class MainViewModel : ViewModelBase, IDisposable, IApplicationTitle
  {
    #region Member

    /// <summary>
    /// Opened by HelpRalvenorOnWebExecute through Process.Start, which hands it to the system's
    /// default handler.
    /// </summary>
    public  const  string ConstWebInfoUrl          = "http:/"+"/www.example-devices.example";

    /// <summary>
    /// Last title parts shown; SetApplicationTitle reuses them whenever it is passed an empty
    /// string for that part.
    /// </summary>
    private        string channelSet               = "unknown";
    private        string portSet                  = "unknown";
    private        string configSet                = "unknown";
    private        string companySet               = "unregistered";
    private        string applicationTitle         = "MBusTerminal";

    private        RelayCommand mbusOpenCommand; 
    private        RelayCommand mbusCloseCommand;
    private        RelayCommand viewToolBarDeviceCommand;
    private        RelayCommand gotoSetupPageCommand;
    private        RelayCommand gotoMasterPageCommand;
    private        RelayCommand gotoSlavePageCommand;
    private        RelayCommand toolDateTimeCommand;
    private        RelayCommand toolProtocolTestCommand;

    private        MasterViewModel masterViewModel;
    private        SlaveViewModel  slaveViewModel;
    private        SetupViewModel  setupViewModel;
    private        ConfigViewModel configViewModel;
    private        StatusViewModel statusViewModel;
    private        TraceViewModel  traceViewModel;
    
    private        RelayCommand appCloseCommand;
    private        RelayCommand helpRalvenorOnWebCommand; 
    private        RelayCommand helpCheckForUpdateCommand; 
    private        RelayCommand helpAboutCommand;

    /// <summary>
    /// Index of the selected main tab; the three GoTo page commands all write it.
    /// </summary>
    private        int selectedTabItemIndex;

    private        DialogService dlgService;

    private        MBusTerminal.Properties.Settings settings;
    private        ConfProfileProvider confProvider;
    
    /// <summary>
    /// Created once in the constructor and never replaced; open and close only Reset, InitStack and
    /// Open this same instance.
    /// </summary>
    private        DriverMBus driverMbus;

    /// <summary>
    /// Same object as statusViewModel, seen through the status interface used by the open and close
    /// commands.
    /// </summary>
    private        IUserApplicationStatus applicationStatus;

    /// <summary>
    /// Row height of the trace panel: 140 px when tracing goes to the window, 0 px otherwise.
    /// </summary>
    private        GridLength traceControlGridHeight;

    private        Visibility toolBarDeviceVisibility;
    /// <summary>
    /// NaN lets WPF size the toolbar tray automatically; 0.0 collapses it.
    /// </summary>
    private        double     dockPannelToolBarTrayHeight;

    #endregion


    #region Construction and Initialization

    // ------------------
    // on constructing...
    // ------------------
    public MainViewModel()
    {
      // License checks run first so that UpdateApplicationWithLicenseInformation can fill the
      // splash screen and title before anything else is built.
      IsApplicationLicenseOK   = AppLicense.Instance.CheckLicense();
      UpdateApplicationWithLicenseInformation(AppLicense.Instance.License);
      IsApplicationRegistrated = AppLicense.Instance.CheckIsRegistrated();

      settings     = MBusTerminal.Properties.Settings.Default;
      // The application data folder is set on the provider class before the provider instance is
      // taken from the settings' Providers collection.
      ConfProfileProvider.SetFolderLocalApplicationData(RalvenorApplicationFolders.LocalApplicationData);
      confProvider = (ConfProfileProvider) settings.Providers["ConfProfileProvider"];

      DriverBase4.UseTraceQueue   = true;
      // The driver trace level is one above the stored setup value, so a stored 0 gives level 1.
      DriverBase4.DriverTraceLevel= settings.SetupTraceLevel + 1;

      dlgService = new DialogService();
      
      // Registered before the child view models exist, so a later "SettingsTraceOnOff" message
      // from the setup page resizes the trace panel.
      Messenger.Instance.Register<bool>(this, "SettingsTraceOnOff", settingsTraceOnOffHandler );

      traceViewModel    = TraceViewModel.Instance;
      statusViewModel   = StatusViewModel.Instance;
      // All child view models share the one dialog service and status view model; setup and config
      // also get this instance for title updates.
      masterViewModel   = new MasterViewModel(dlgService, statusViewModel);
      slaveViewModel    = new SlaveViewModel(dlgService , statusViewModel );
      setupViewModel    = new SetupViewModel(dlgService , statusViewModel, this );
      configViewModel   = new ConfigViewModel(dlgService, statusViewModel, this );
      applicationStatus = statusViewModel;

      // Applies the stored trace destination at startup: a value of 2 or more shows the 140 px
      // trace panel, while 0 or 1 hides it.
      settingsTraceOnOffHandler(settings.SetupTraceDestination > 1);

      driverMbus = new DriverMBus();

      // Applies the persisted toolbar choice directly, because the ViewToolBarDevice setter only
      // acts when the value changes.
      ToolBarDeviceVisibility = ViewToolBarDevice ? Visibility.Visible : Visibility.Hidden;
      DockPannelToolBarTrayHeight = ViewToolBarDevice ? Double.NaN : 0.0;

      // close RalvenorSplashScreen
      RalvenorSplasher.Instance.SetInfo(100);
      // The splash is closed last, after it is set to 100, so it stays up for the whole
      // construction.
      RalvenorSplasher.Close();

    } // MainViewModel


    // ------------------
    // licensing stuff
    // ------------------
    private void UpdateApplicationWithLicenseInformation(RalvenorLicenseRunTime applicationLicense)
    {
      // Trial licenses get the trial text and an extra splash flag; all other license types only
      // show company and functionality.
      if (applicationLicense.LicenseValue.LicType == RalvenorLicenseProvider.LicenseTypes.Trial)
      {
        string trialText = string.Format("This is a fully featured trial version.\nNo features have been disabled. The only limitation is that the application will expire after {0} days.\nAfter this time you have to purchase a valid license from Example Devices Ltd.",
                                         applicationLicense.LicenseValue.ExpirationValue);
        // A RemainingValue of zero still counts as valid and shows the will-expire text; only
        // negative values show the expired message.
        if (applicationLicense.LicenseValue.RemainingValue >= 0)
        {
          RalvenorSplasher.Instance.SetLicenseTrialText(trialText, RalvenorLicenseRunTime.WillExpireText(applicationLicense.LicenseValue.RemainingValue));
          RalvenorSplasher.Instance.SetInfo(applicationLicense.LicenseValue.Company, applicationLicense.LicenseValue.Functionality.ToString(), 20, true);
        }
        else
        {
          RalvenorSplasher.Instance.SetLicenseTrialText(trialText, "This trial license is expired! Contact us for a valid license!");
          RalvenorSplasher.Instance.SetInfo(applicationLicense.LicenseValue.Company, applicationLicense.LicenseValue.Functionality.ToString(), 20, true);
        }
      }
      else
      {
        RalvenorSplasher.Instance.SetInfo(applicationLicense.LicenseValue.Company, applicationLicense.LicenseValue.Functionality.ToString(), 20, false);
      }

      // Empty strings keep the current channel, port and config, which are "unknown" at startup,
      // so only the company part changes.
      SetApplicationTitle("", "", "", applicationLicense.LicenseValue.Company);
    }
    
    
    // ------------------------
    // trace stuff on off
    // ------------------------
    // handling the driver trace on off
    private void settingsTraceOnOffHandler(bool traceIsOn)
    {
      // True gives a 140 px trace row and false gives 0 px; the trace view model itself is never
      // removed.
      if (traceIsOn)
      {
        TraceControlGridHeight = new GridLength(140, GridUnitType.Pixel);
      }
      else
      {
        TraceControlGridHeight = new GridLength(0, GridUnitType.Pixel);
      }

    } // settingsTraceOnOffHandler



    // ------------------
    // members public
    // ------------------
    public  GridLength TraceControlGridHeight
    {
      get 
        {
        return traceControlGridHeight; 
        }
      set   
        {
        // Equal values return early, so bindings are only notified on a real change; the other
        // setters in this class use the same pattern.
        if (traceControlGridHeight == value) return; 
        traceControlGridHeight = value;
        RaisePropertyChangedEvent("TraceControlGridHeight");
        }
    }

    /// <summary>
    /// The child view models are read-only and created once in the constructor, so bindings to them
    /// never see a new instance.
    /// </summary>
    public MasterViewModel MasterViewModel
    {
      get {return masterViewModel;}
    }

    public SlaveViewModel SlaveViewModel
    {
      get {return slaveViewModel;}
    }

    public SetupViewModel SetupViewModel
    {
      get {return setupViewModel;}
    }

    public ConfigViewModel ConfigViewModel
    {
      get {return configViewModel;}
    }
    
    public StatusViewModel StatusViewModel
    {
      get {return statusViewModel;}
    }
    
    public TraceViewModel TraceViewModel
    {
      get {return traceViewModel;}
    }

    public event EventHandler RequestClose;

    /// <summary>
    /// Copies the delegate to a local first, so a handler removed between the null check and the
    /// call does not cause a null call.
    /// </summary>
    private void OnRequestClose()
    {
      // raise the event.
      EventHandler handler = RequestClose;
      if (handler != null)
      {
        handler(this, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Runs the same managed cleanup as Dispose, by calling OnDispose(true) directly.
    /// </summary>
    public void Close()
    {
      OnDispose(true);
    }

    protected override void OnDispose(bool disposing)
    {
      // The disposed flag makes a second call a no-op, so Close and AppCloseExecute can both run
      // without resetting or saving twice.
      if (!disposed)
      {
        if (disposing)
        {
          // close the driver !!
          try
          {
            // Driver reset errors are swallowed so that the settings below are still saved.
            if (driverMbus != null)
            {
              driverMbus.Reset();
            }
          }
          catch (Exception) {}  
          // Dispose managed resources.
          if (confProvider != null)
          {
            // Points the provider at the default configuration file before saving, so settings are
            // always written there, whichever profile was loaded.
            confProvider.SetConfigurationFile(ConfProfileProvider.GetFullDefaultConfFileName());
            settings.Save();
          }
        }
      }
      // Set even when disposing is false, so a later call with true skips all cleanup.
      disposed = true;
    }


    #endregion


    #region State Properties

    

    // ------------------------
    // title bar handling
    // ------------------------
    public void SetApplicationTitle(string channel, string port, string config, string company)
    {
      // Each part follows the same rule: null resets it to a fixed default ("unknown", or
      // "unregistered" for company), an empty string keeps the cached value, and any other value
      // replaces it.
      string chan , por, conf, comp;

      if (channel == null)
      {
        chan = "unknown";
      }
      else
      {
        if (channel == "")
        {
          chan = channelSet;
        }
        else
        {
          chan = channel;
        }
      }

      if (port == null)
      {
        por  = "unknown";
      }
      else
      {
        if (port == "")
        {
          por = portSet;
        }
        else
        {
          por = port;
        }
      }

      if (config == null)
      {
        conf = "unknown";
      }
      else
      {
        if (config == "")
        {
          conf = configSet;
        }
        else
        {
          conf = config; 
        }
      }

      if (company == null)
      {
        comp = "unregistered";
      }
      else
      {
        if (company == "")
        {
          comp = companySet;
        }
        else
        {
          comp = company;
        }
      }


      // For example, a channel of "1" and a port of "COM3", with the config and company already
      // set, fill the bracket with Ch:1 Port:COM3 and keep the rest.
      string title = string.Format("Example Devices Ltd - MBusTerminal21 [Ch:{0} Port:{1} Conf:{2}] ({3})", chan, por, conf, comp);
      this.ApplicationTitle = title;

      // The resolved parts are cached after the title is set, so the next call with empty strings
      // reproduces them.
      channelSet   = chan;
      portSet      = por;
      configSet    = conf;
      companySet   = comp;


    } // SetApplicationTitle


    public  string ApplicationTitle
    {
        get { return applicationTitle; }
        set 
        {
            if (applicationTitle == value) return; 
            applicationTitle = value; 
            RaisePropertyChangedEvent("ApplicationTitle"); 
        }
    }

    #endregion


    #region Commands

    // ------------------
    // AppClose
    // ------------------
    public ICommand AppCloseCommand
    {
      get 
      {
        if (appCloseCommand == null) 
        {
          appCloseCommand = new RelayCommand(AppCloseExecute, AppCloseCanExecute);
        }
        return appCloseCommand;
      }
    }

    /// <summary>
    /// Disposal runs before RequestClose is raised, so the driver is reset and settings saved
    /// before the window reacts to the close request.
    /// </summary>
    public void AppCloseExecute(object parameter)
    {
      Dispose();
      if (RequestClose != null)
        RequestClose(this, EventArgs.Empty);
    }

    public bool AppCloseCanExecute(object parameter)
    {
        return true;
    }  


    // Mbus open / close
    // ------------------
    // MbusOpenCommand
    // ------------------
    public ICommand MbusOpenCommand
    {
      get 
      {
        if (mbusOpenCommand == null) 
        {
          mbusOpenCommand = new RelayCommand(MbusOpenExecute, MbusOpenCanExecute);
        }
        return mbusOpenCommand;
      }
    }

    public void MbusOpenExecute(object parameter)
    {
      try
      {
        // An empty port switches to tab index 2 and then throws, so the catch below reports the
        // missing port in the status bar.
        if (string.IsNullOrEmpty(settings.SetupCommPort))
        {
          GoToSetupPageExecute("2");
          throw new ApplicationException("No communication port given!");
        }

        // The driver is reset before the stack is initialized and opened, so reopening after an
        // earlier open starts from a reset state.
        driverMbus.Reset();
        driverMbus.InitStack(ProtocolStack.StackTypes.Standard);  // using the standard stack
        // The baud rate setting is converted with Convert.ToInt32; a non-numeric value throws and
        // ends in the Error status below.
        driverMbus.Open(settings.SetupCommPort, Convert.ToInt32(settings.SetupCommBaudrate), 
                                                settings.SetupCommParity, 
                                                settings.SetupCommEcho);
        // Subscribers to "MBusInterface" receive the opened driver here, and receive null from
        // MbusCloseExecute.
        Messenger.Instance.Send<IMbusDriver>(driverMbus, "MBusInterface");  
        applicationStatus.SetApplicationStatus(UserApplicationStatus.Idle, "");
      }
      catch (Exception ex) 
      {
        // Any failure in reset, init, open or the conversion is shown as an Error status with the
        // exception message; nothing is rethrown.
        applicationStatus.SetApplicationStatus(UserApplicationStatus.Error, ex.Message);
      }
    }

    /// <summary>
    /// Open is available only while a driver exists and is not open; MbusCloseCanExecute is the
    /// exact opposite, so only one of the two is enabled at a time.
    /// </summary>
    public bool MbusOpenCanExecute(object parameter)
    {
      if (driverMbus == null)
      {
        return false;
      }
      else
      {
        return !driverMbus.IsOpen;
      }
    }  
  
    // ------------------
    // MbusCloseCommand
    // ------------------
    public ICommand MbusCloseCommand
    {
      get 
      {
        if (mbusCloseCommand == null) 
        {
          mbusCloseCommand = new RelayCommand(MbusCloseExecute, MbusCloseCanExecute);
        }
        return mbusCloseCommand;
      }
    }

    public void MbusCloseExecute(object parameter)
    {
      // Status is set to Idle before the reset; a null driver is then sent so subscribers stop
      // using the closed interface.
      applicationStatus.SetApplicationStatus(UserApplicationStatus.Idle, "");
      driverMbus.Reset();
      Messenger.Instance.Send<IMbusDriver>(null, "MBusInterface");  
    }

    public bool MbusCloseCanExecute(object parameter)
    {
      if (driverMbus == null)
      {
        return false;
      }
      else
      {
        return driverMbus.IsOpen;
      }
    }  

    // ------------------
    // ViewToolBarDeviceCommand
    // ------------------
    public ICommand ViewToolBarDeviceCommand
    {
      get 
      {
        if (viewToolBarDeviceCommand == null) 
        {
          viewToolBarDeviceCommand = new RelayCommand(ViewToolBarDeviceExecute, ViewToolBarDeviceCanExecute);
        }
        return viewToolBarDeviceCommand;
      }
    }

    public void ViewToolBarDeviceExecute(object parameter)
    {
      // The setter persists the flipped value in settings and already updates visibility and tray
      // height.
      ViewToolBarDevice = !ViewToolBarDevice;
      ToolBarDeviceVisibility = ViewToolBarDevice ? Visibility.Visible : Visibility.Hidden;
    }

    public bool ViewToolBarDeviceCanExecute(object parameter)
    {
        return true;
    }  



    // ------------------
    // ViewToolBarDevice Property
    // ------------------
    public  bool ViewToolBarDevice
    {
	    get 
      {
        // Backed directly by the settings object, so the value is saved with settings on dispose.
        return settings.ViewToolBarDevice;
      }
	    set 
      {
        if (settings.ViewToolBarDevice == value) return; 
        settings.ViewToolBarDevice = value; 
        RaisePropertyChangedEvent("ViewToolBarDevice");
        ToolBarDeviceVisibility = ViewToolBarDevice ? Visibility.Visible : Visibility.Hidden;
        // Hiding the toolbar uses Hidden, which still reserves space, so the tray height is also
        // forced to 0.0; NaN restores auto sizing.
        DockPannelToolBarTrayHeight = ViewToolBarDevice ? Double.NaN : 0.0;
      }
    }

    // ------------------
    // ToolBarDeviceVisibility Property
    // ------------------
    public  Visibility ToolBarDeviceVisibility
    {
	    get 
      {
        return toolBarDeviceVisibility;
      }
	    set 
      {
        if (toolBarDeviceVisibility == value) return; 
        toolBarDeviceVisibility = value; 
        RaisePropertyChangedEvent("ToolBarDeviceVisibility");
      }
    }

    // ------------------
    // DockPannelToolBarTrayHeight Property
    // ------------------
    public  double DockPannelToolBarTrayHeight
    {
	    get 
      {
        return dockPannelToolBarTrayHeight;
      }
	    set 
      {
        if (dockPannelToolBarTrayHeight == value) return; 
        dockPannelToolBarTrayHeight = value; 
        RaisePropertyChangedEvent("DockPannelToolBarTrayHeight");
      }
    }
   


    // ------------------
    // GotoSelupTabPageCommand
    // ------------------
    public ICommand GotoSetupPageCommand
    {
      get 
      {
        if (gotoSetupPageCommand == null) 
        {
          gotoSetupPageCommand = new RelayCommand(GoToSetupPageExecute, GoToSetupPageCanExecute);
        }
        return gotoSetupPageCommand;
      }
    }
    
    /// <summary>
    /// The parameter is the target tab index, usually a string such as "2" from XAML; null is
    /// ignored.
    /// </summary>
    public void GoToSetupPageExecute(object parameter)
    {
      if (parameter == null)
      {
        return;
      }
      // Convert.ToInt32 turns "2" into index 2; a non-numeric string throws FormatException, which
      // is not caught here.
      SelectedTabItemIndex = Convert.ToInt32(parameter);
    }

    public bool GoToSetupPageCanExecute(object parameter)
    {
      return true;
    }  


    // ------------------
    // GotoSlaveTabPageCommand
    // ------------------
    public ICommand GotoSlavePageCommand
    {
      get 
      {
        if (gotoSlavePageCommand == null) 
        {
          gotoSlavePageCommand = new RelayCommand(GoToSlavePageExecute, GoToSlavePageCanExecute);
        }
        return gotoSlavePageCommand;
      }
    }
    
    /// <summary>
    /// Works exactly like GoToSetupPageExecute; the page it selects depends only on the parameter.
    /// </summary>
    public void GoToSlavePageExecute(object parameter)
    {
      if (parameter == null)
      {
        return;
      }
      SelectedTabItemIndex = Convert.ToInt32(parameter);
    }

    public bool GoToSlavePageCanExecute(object parameter)
    {
      return true;
    }  


    // ------------------
    // GotoMasterTabPageCommand
    // ------------------
    public ICommand GotoMasterPageCommand
    {
      get 
      {
        if (gotoMasterPageCommand == null) 
        {
          gotoMasterPageCommand = new RelayCommand(GoToMasterPageExecute, GoToMasterPageCanExecute);
        }
        return gotoMasterPageCommand;
      }
    }
    
    /// <summary>
    /// Works exactly like GoToSetupPageExecute; the page it selects depends only on the parameter.
    /// </summary>
    public void GoToMasterPageExecute(object parameter)
    {
      if (parameter == null)
      {
        return;
      }
      SelectedTabItemIndex = Convert.ToInt32(parameter);
    }
    public bool GoToMasterPageCanExecute(object parameter)
    {
      return true;
    }  

    // ------------------
    // HelpRalvenorOnWebCommand
    // ------------------
    public ICommand HelpRalvenorOnWebCommand
    {
      get 
      {
        if (helpRalvenorOnWebCommand == null) 
        {
          helpRalvenorOnWebCommand = new RelayCommand(HelpRalvenorOnWebExecute, HelpRalvenorOnWebCanExecute);
        }
        return helpRalvenorOnWebCommand;
      }
    }

    public void HelpRalvenorOnWebExecute(object parameter)
    {
      // Opens the ConstWebInfoUrl address with the system's default handler.
      Process.Start(ConstWebInfoUrl);
    }

    public bool HelpRalvenorOnWebCanExecute(object parameter)
    {
      return true;
    }  


    // ------------------
    // HelpCheckForUpdateCommand
    // ------------------
    public ICommand HelpCheckForUpdateCommand
    {
      get 
      {
        if (helpCheckForUpdateCommand == null) 
        {
          helpCheckForUpdateCommand = new RelayCommand(HelpCheckForUpdateExecute, HelpCheckForUpdateCanExecute);
        }
        return helpCheckForUpdateCommand;
      }
    }

    public void HelpCheckForUpdateExecute(object parameter)
    {
      try
      {
        // Product name and file version come from the running assembly's attributes; if either
        // attribute is missing, the access throws and the catch shows the message.
        string appProduct = (Attribute.GetCustomAttribute(System.Reflection.Assembly.GetExecutingAssembly(), typeof
                                    (System.Reflection.AssemblyProductAttribute)) as System.Reflection.AssemblyProductAttribute).Product;
        string appVersion = (Attribute.GetCustomAttribute(System.Reflection.Assembly.GetExecutingAssembly(), typeof
                                    (System.Reflection.AssemblyFileVersionAttribute)) as System.Reflection.AssemblyFileVersionAttribute).Version;
        RalvenorLicenseRunTime appLicense = AppLicense.Instance.License;
        // A missing license gives "undef" for functionality instead of null.
        string appFunctionality = appLicense == null ? null : appLicense.LicenseValue.Functionality.ToString();
        appFunctionality        = appFunctionality ?? "undef";

        RalvenorAppUpdatorMvvmLight ralvenorUpdator = new RalvenorAppUpdatorMvvmLight();
        // The update check runs before the dialog is built, so the version check control can show
        // its result.
        ralvenorUpdator.Checker.CheckForUpdates(appProduct, appVersion, appFunctionality, "");
        UserControl usc = ralvenorUpdator.UI.GetVersionCheckUserControl();
        // Only an explicit true from the version check dialog leads to the download dialog; false
        // or null keeps the running application.
        bool? dialogresult = ShowUserDialog(usc, "Update application?", 450, 250);
        if (dialogresult == true)
        {
          usc = ralvenorUpdator.UI.GetDownloadProgressUserControl(ralvenorUpdator.Downloader);
          dialogresult = ShowUserDialog(usc, "Download...", 300, 250);
          // Any result other than false, including null, goes on to the install path, but only if
          // the downloader data shows the download was not cancelled.
          if (dialogresult == false)
          {
            // download cancelled, keep file in destination dir
          }
          else
          {
            // update file downloaded, start it
            if (!ralvenorUpdator.Data.DownloadWasCancelled)
            {
              // start new app install before closing this
              Process.Start(ralvenorUpdator.Data.DownloadFilePath);
              // The installer is started before shutdown so it keeps running after this
              // application exits.
              Application.Current.Shutdown();
            }
          }
        }
        else
        {
          // keep old app alive
        }
      }
      catch (Exception ex)
      {
        // Any failure during the update check, download or installer start is reported in an error
        // message dialog.
        dlgService.GetMessageDialog(ex.Message, "MBusTerminal", MessageButtons.Ok, 0, MessageImages.Error);
      }
    } // HelpCheckForUpdateExecute

    /// <summary>
    /// Hosts the control in a centered modal window that grows to fit its content between the given
    /// minimums and 800 by 450 at most.
    /// </summary>
    private bool? ShowUserDialog(UserControl usc, string title, int minwidth = 450, int minheight = 250)
    {
      // wrap the usercontrol in a Window
      Window wnd = new Window
      {
        Title = title,
        Content = usc,
        WindowStartupLocation = WindowStartupLocation.CenterScreen,
        SizeToContent = SizeToContent.WidthAndHeight,
        MinWidth = minwidth,
        MaxWidth = 800,
        MinHeight = minheight,
        MaxHeight = 450
      };
      // ShowDialog blocks until the window closes and returns its DialogResult, which is null if
      // it was closed without setting one.
      return wnd.ShowDialog();
    }// ShowUserDialog



    public bool HelpCheckForUpdateCanExecute(object parameter)
    {
      return true;
    }  


    // ------------------------
    // date time explorer command
    // ------------------------
    public ICommand ToolDateTimeCommand
      {
      get 
        {
        if (toolDateTimeCommand == null) 
        {
          toolDateTimeCommand = new RelayCommand(ToolDateTimeExecute, ToolDateTimeCanExecute);
        }
        return toolDateTimeCommand;
      }
    }

    // ------------------
    public void ToolDateTimeExecute(object parameter)
    {
      // prepare data for interface
      DateTimeExplorerViewModel viewModel = new DateTimeExplorerViewModel();
      // The dialog service shows the window for this view model and blocks until it is closed.
      viewModel.WindowTitle  = "MBus-Terminal date time explorer"; 
      // show dialog
      dlgService.ShowWindowDialog(viewModel);

    }

    // ------------------
    public bool ToolDateTimeCanExecute(object parameter)
    {
      return true;
    }  


    // protocol test
    // ------------------
    public ICommand ToolProtocolTestCommand
    {
      get 
      {
        // Passes through the master view model's command instead of keeping a local one.
        return masterViewModel.ToolProtocolTestCommand;
      }
    }



    public ICommand HelpAboutCommand
    {
      get 
      {
        if (helpAboutCommand == null) 
        {
          helpAboutCommand = new RelayCommand(HelpAboutExecute, HelpAboutCanExecute);
        }
        return helpAboutCommand;
      }
    }


    // ------------------
    public void HelpAboutExecute(object parameter)
    {
      // prepare data for interface
      AboutViewModel viewModel = new AboutViewModel();
      // Reads the current license directly, so a license must be loaded before About is used.
      viewModel.Registered     = AppLicense.Instance.License.LicenseValue.Company;
      viewModel.Functionality  = AppLicense.Instance.License.LicenseValue.Functionality.ToString();
      viewModel.WindowTitle    = "MBus-Terminal About"; 
      // show dialog
      dlgService.ShowWindowDialog(viewModel);
    }

    // ------------------
    public bool HelpAboutCanExecute(object parameter)
    {
      return true;
    } 

    private void ralvenorUpdator_ApplicationCloser()
    {
      AppCloseExecute(null);
    }


    // ------------------------
    // master view model propagation
    // ------------------------
    #region  Master command propagation

    public ICommand MbusInitSlaveCommand
    {
      // The region below passes the master view model's commands through, so main window menus and
      // toolbars can bind to them on this view model.
      get {return masterViewModel.MbusInitSlaveCommand;}
    }

    public ICommand MbusSynchronizeCommand
    {
      get {return masterViewModel.MbusSynchronizeCommand;}
    }

    public ICommand MbusApplicationResetCommand
    {
      get {return masterViewModel.MbusApplicationResetCommand;}
    }

    public ICommand MbusSetBaudrateCommand
    {
      get {return masterViewModel.MbusSetBaudrateCommand;}
    }

    public ICommand MbusRequestClassData1Command
    {
      get {return masterViewModel.MbusRequestClassData1Command;}
    }

    public ICommand MbusRequestClassData2Command
    {
      get {return masterViewModel.MbusRequestClassData2Command;}
    }

    public ICommand MbusSendDataCommand
    {
      get {return masterViewModel.MbusSendDataCommand;}
    }

    #endregion

    #endregion

    #region Selected Content

    /// <summary>
    /// Two-way target for the main tab control; the setter notifies only when the index really
    /// changes.
    /// </summary>
    public  int SelectedTabItemIndex
    {
      get 
        {
        return selectedTabItemIndex; 
        }
      set   
        {
          if (selectedTabItemIndex == value) return; 
          selectedTabItemIndex = value;
          RaisePropertyChangedEvent("SelectedTabItemIndex");
        }
    }
   
    #endregion

  } // MainViewModel

#endregion // MainViewModel

#region end of Namespace
}
#endregion // end of Namespace
