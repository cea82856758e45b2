/*
 * Holds the slave address for a slave initialisation request; it starts as "unknown" and notifies
 * only when the text changes.
 */
namespace MBusTerminal.ViewModels.MasterRequests
{
    public class SlaveInitViewModel: Ralvenor.Library.MVVM.ViewModelBase
    {
        string slaveAddress;
        public string SlaveAddress { get => slaveAddress; set { if (slaveAddress == value) return; slaveAddress = value; RaisePropertyChangedEvent("SlaveAddress"); } }



        public SlaveInitViewModel()
        {
            SlaveAddress = "unknown";
        }


    }
}
