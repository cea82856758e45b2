/*
 * Holds the slave address for the UD2 request view; it starts as "unknown" and notifies only when
 * the text changes.
 */
namespace MBusTerminal.ViewModels.MasterRequests
{
    public class UD2RequestViewModel: Ralvenor.Library.MVVM.ViewModelBase
    {
        string slaveAddress;
        public string SlaveAddress { get => slaveAddress; set { if (slaveAddress == value) return; slaveAddress = value; RaisePropertyChangedEvent("SlaveAddress"); } }



        public UD2RequestViewModel()
        {
            SlaveAddress = "unknown";
        }
    }
}
