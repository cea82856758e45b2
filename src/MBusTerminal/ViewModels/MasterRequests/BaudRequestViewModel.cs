/*
 * Holds the slave address and baud rate text for a baud rate request. The setters notify only on a
 * changed value; the address starts as "unknown" and the baud rate stays null until set.
 */
namespace MBusTerminal.ViewModels.MasterRequests
{
    public class BaudRequestViewModel : Ralvenor.Library.MVVM.ViewModelBase
    {
        string slaveAddress;
        public string SlaveAddress { get => slaveAddress; set { if (slaveAddress == value) return; slaveAddress = value; RaisePropertyChangedEvent("SlaveAddress"); } }

        string baudrate;
        public string Baudrate { get => baudrate; set { if (baudrate == value) return; baudrate = value; RaisePropertyChangedEvent("Baudrate"); } }


        public BaudRequestViewModel()
        {
            SlaveAddress = "unknown";
        }
    }
}
