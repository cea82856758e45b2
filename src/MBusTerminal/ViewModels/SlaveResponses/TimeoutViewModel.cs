/*
 * Holds the slave address for a timeout response; it starts as "unknown" and notifies only when
 * the text changes.
 */
namespace MBusTerminal.ViewModels.SlaveResponses
{
    public class TimeoutViewModel : Ralvenor.Library.MVVM.ViewModelBase
    {
        string slaveAddress;
        public string SlaveAddress { get => slaveAddress; set { if (slaveAddress == value) return; slaveAddress = value; RaisePropertyChangedEvent("SlaveAddress"); } }




        public TimeoutViewModel()
        {
            SlaveAddress = "unknown";
        }

        
    }
}
