/*
 * Holds the slave address and alarm code text for the UD1 request view. The address starts as
 * "unknown", the alarm code stays null until set, and each setter notifies only on a change.
 */
namespace MBusTerminal.ViewModels.MasterRequests
{
    public class UD1RequestViewModel : Ralvenor.Library.MVVM.ViewModelBase
    {
        string slaveAddress;
        public string SlaveAddress { get => slaveAddress; set { if (slaveAddress == value) return; slaveAddress = value; RaisePropertyChangedEvent("SlaveAddress"); } }

        string alarmCode;
        public string AlarmCode { get => alarmCode; set { if (alarmCode == value) return; alarmCode = value; RaisePropertyChangedEvent("AlarmCode"); } }

        public UD1RequestViewModel()
        {
            SlaveAddress = "unknown";
        }
    }
}
