/*
 * Shows the application's file version and the current M-Bus connection state and baud rate. The
 * version is read once from the executing assembly's AssemblyFileVersionAttribute. The connection
 * fields change only when a driver instance, or null, is sent through the messenger under the
 * "MBusInterface" token, which the constructor registers for.
 */
using Ralvenor.Drivers.DriverMBus.Interfaces;
using Ralvenor.Library.MVVM.Messaging;

namespace MBusTerminal.ViewModels.SlaveResponses
{
    
    public class InfoViewModel : Ralvenor.Library.MVVM.ViewModelBase
    {
        string connectionState;
        const string constConnected = "Connected";
        const string constDisconnected = "Disconnected";

        /// <summary>
        /// Keeps the last driver received, including null.
        /// </summary>
        IMbusDriver mbusInterface;

        string baudrate;
        string applicationVersion;



        

        public string ApplicationVersion
        {
            get => applicationVersion;
            set
            {
                if (applicationVersion == value)
                    return;
                applicationVersion = value;
                RaisePropertyChangedEvent("ApplicationVersion");
            }
        }

        public string ConnectionsState
        {
            get => connectionState;
            set
            {
                if (connectionState == value)
                    return;
                connectionState = value;
                RaisePropertyChangedEvent("ConnectionsState");
            }
        }

        public string Baudrate
        {
            get => baudrate;
            set
            {
                if (baudrate == value)
                    return;
                baudrate = value;
                RaisePropertyChangedEvent("Baudrate");
            }
        }

       public InfoViewModel()
        {
            Messenger.Instance.Register<IMbusDriver>(this, "MBusInterface", mbusInterfaceHandler);

            var fileVersion = (System.Reflection.AssemblyFileVersionAttribute)System.Attribute.GetCustomAttribute(
                System.Reflection.Assembly.GetExecutingAssembly(), typeof(System.Reflection.AssemblyFileVersionAttribute));
            ApplicationVersion = fileVersion.Version;
            ConnectionsState = "disconnected";
        }

        /// <summary>
        /// A null driver means disconnected and clears the baud rate. Otherwise the state becomes
        /// "Connected", and the baud rate is shown only when the serial port reports a positive
        /// value; for example 2400 gives "2400", while 0 leaves the text empty.
        /// </summary>
        private void mbusInterfaceHandler(IMbusDriver parameter)
        {
            mbusInterface = parameter;
            if (mbusInterface == null)
            {
                ConnectionsState = constDisconnected;
                Baudrate = "";
                return;
            }
            
            ConnectionsState = constConnected;

            if(mbusInterface.SerialPort.GetBaudrateSerialPort() > 0)
            {
                Baudrate = mbusInterface.SerialPort.GetBaudrateSerialPort().ToString();
                return;
            }
            Baudrate = "";
        }
    }
}
