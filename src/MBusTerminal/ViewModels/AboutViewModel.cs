using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Ralvenor.Drivers;
using Ralvenor.Library.MVVM;

namespace MBusTerminal.ViewModels
{
    /// <summary>
    /// ViewModel für das AboutDialog-Fenster.
    /// </summary>
    public class AboutViewModel : ViewModelBase, IDialogServiceWindowHost
    {
        #region Private Properties

        /// <summary>
        /// Created by CloseCommand on its first read and reused on every later read.
        /// </summary>
        private RelayCommand closeCommand;

        /// <summary>
        /// Can only be written from outside, through CurrentWindow; CloseExecute is its only
        /// reader.
        /// </summary>
        private Window currentWindow;

        #endregion Private Properties

        #region ctor

        /// <summary>
        /// Default-Konstruktor.
        /// </summary>
        public AboutViewModel()
        {
            // Each lookup reads one attribute type from the executing assembly; the cast yields
            // that attribute, or null when the assembly does not declare it.
            AssemblyCopyrightAttribute copyright =
                (AssemblyCopyrightAttribute) Attribute.GetCustomAttribute(
                    System.Reflection.Assembly.GetExecutingAssembly(),
                    typeof(AssemblyCopyrightAttribute));

            AssemblyCompanyAttribute company =
                (AssemblyCompanyAttribute) Attribute.GetCustomAttribute(
                    System.Reflection.Assembly.GetExecutingAssembly(),
                    typeof(AssemblyCompanyAttribute));

            AssemblyProductAttribute product =
                (AssemblyProductAttribute) Attribute.GetCustomAttribute(
                    System.Reflection.Assembly.GetExecutingAssembly(),
                    typeof(AssemblyProductAttribute));

            AssemblyDescriptionAttribute description =
                (AssemblyDescriptionAttribute) Attribute.GetCustomAttribute(
                    System.Reflection.Assembly.GetExecutingAssembly(),
                    typeof(AssemblyDescriptionAttribute));

            AssemblyFileVersionAttribute version =
                (AssemblyFileVersionAttribute) Attribute.GetCustomAttribute(
                    System.Reflection.Assembly.GetExecutingAssembly(),
                    typeof(AssemblyFileVersionAttribute));

            // Keeps this text unless the wrapper reports that its library is loaded.
            string libraryVersion = "not available";
            if (DriverFTD2XXDynWrapper.IsLibraryLoaded == true)
            {
                uint dwVersion = DriverFTD2XXDynWrapper.GetLibraryVersion();

                // The low three bytes become two-digit hex fields, most significant first, and the
                // top byte is dropped; for example 0x00021234 gives v0 = 0x34, v1 = 0x12, v2 =
                // 0x02 and the text "02.12.34".
                byte v0 = (byte) (dwVersion & 0xFF);
                byte v1 = (byte) ((dwVersion >> 8) & 0xFF);
                byte v2 = (byte) ((dwVersion >> 16) & 0xFF);
                libraryVersion = $"{v2:X2}.{v1:X2}.{v0:X2}";
            }

            // Assigning through the properties, not the fields, raises PropertyChanged for each
            // value; Version gets a fixed "Version " prefix before the file version string.
            this.Company = company.Company;
            this.Product = product.Product;
            this.Description = description.Description;
            this.Version = "Version " + version.Version;
            this.Copyright = copyright.Copyright;
            this.LibraryVersion = libraryVersion;
        }

        #endregion ctor

        #region Public Properties

        /// <summary>
        /// Every read returns the same RelayCommand instance, so all bindings share one command.
        /// </summary>
        public ICommand CloseCommand
        {
            get
            {
                if (closeCommand == null)
                {
                    closeCommand = new RelayCommand(CloseExecute, CloseCanExecute);
                }

                return closeCommand;
            }
        }

        public void CloseExecute(object parameter)
        {
            // Closes whichever window was last assigned through CurrentWindow.
            this.currentWindow.Close();
        }

        public bool CloseCanExecute(object parameter)
        {
            // Closing is always permitted, so a bound button never gets disabled.
            return (true);
        }

        /// <summary>
        /// Has no getter; the dialog host injects the window it created so that the view model can
        /// close it.
        /// </summary>
        public Window CurrentWindow
        {
            set => this.currentWindow = value;
        }

        #endregion Public Properties

        #region Public Data Bound Properties

        private string company;

        public string Company
        {
            get => company;
            // The equality check skips the event when the value is unchanged; the string passed to
            // RaisePropertyChangedEvent must match the property name, or bound controls won't
            // refresh.
            set
            {
                if (company == value)
                {
                    return;
                }

                company = value;
                RaisePropertyChangedEvent("Company");
            }
        }

        private string product;

        public string Product
        {
            get => product;
            set
            {
                if (product == value)
                {
                    return;
                }

                product = value;
                RaisePropertyChangedEvent("Product");
            }
        }

        private string description;

        public string Description
        {
            get => description;
            set
            {
                if (description == value)
                {
                    return;
                }

                description = value;
                RaisePropertyChangedEvent("Description");
            }
        }

        private string version;

        public string Version
        {
            get => version;
            set
            {
                if (version == value)
                {
                    return;
                }

                version = value;
                RaisePropertyChangedEvent("Version");
            }
        }

        /// <summary>
        /// The constructor does not set Registered, Functionality or WindowTitle, so they stay null
        /// until some other code assigns them.
        /// </summary>
        private string registered;

        public string Registered
        {
            get => registered;
            set
            {
                if (registered == value)
                {
                    return;
                }

                registered = value;
                RaisePropertyChangedEvent("Registered");
            }
        }

        private string functionality;

        public string Functionality
        {
            get => functionality;
            set
            {
                if (functionality == value)
                {
                    return;
                }

                functionality = value;
                RaisePropertyChangedEvent("Functionality");
            }
        }

        private string libraryVersion;

        /// <summary>
        /// Holds either "not available" or the hex-formatted text built in the constructor, never a
        /// raw number.
        /// </summary>
        public string LibraryVersion
        {
            get => libraryVersion;
            set
            {
                if (libraryVersion == value)
                {
                    return;
                }

                libraryVersion = value;
                RaisePropertyChangedEvent("LibraryVersion");
            }
        }

        private string copyright;

        public string Copyright
        {
            get => copyright;
            set
            {
                if (copyright == value)
                {
                    return;
                }

                copyright = value;
                RaisePropertyChangedEvent("Copyright");
            }
        }

        private string windowTitle;

        /// <summary>
        /// Setting this from outside raises PropertyChanged, so a window title bound to it updates
        /// as soon as a new value is assigned.
        /// </summary>
        public string WindowTitle
        {
            get => windowTitle;
            set
            {
                if (windowTitle == value)
                {
                    return;
                }

                windowTitle = value;
                RaisePropertyChangedEvent("WindowTitle");
            }
        }

        #endregion Public Data Bound Properties
    }
}
