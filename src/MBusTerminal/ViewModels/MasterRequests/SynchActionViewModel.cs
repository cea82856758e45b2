/*
 * Holds the slave address for a synchronise action request; it starts as "unknown" and notifies
 * only when the text changes.
 */
namespace MBusTerminal.ViewModels.MasterRequests
{
    public class SynchActionViewModel : Ralvenor.Library.MVVM.ViewModelBase
    {
        string slaveAddress;
        public string SlaveAddress { get => slaveAddress; set { if (slaveAddress == value) return; slaveAddress = value; RaisePropertyChangedEvent("SlaveAddress"); } }


        public SynchActionViewModel()
        {
            SlaveAddress = "unknown";
        }
    }
}
