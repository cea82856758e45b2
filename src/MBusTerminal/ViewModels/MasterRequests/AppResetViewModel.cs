/*
 * Holds the slave address and reset code for an application reset request. Each setter notifies
 * only when the value differs, and the address starts as "unknown".
 */
namespace MBusTerminal.ViewModels.MasterRequests
{
    public class AppResetViewModel : Ralvenor.Library.MVVM.ViewModelBase
    {
        string slaveAddress;
        public string SlaveAddress { get => slaveAddress; set { if (slaveAddress == value) return; slaveAddress = value; RaisePropertyChangedEvent("SlaveAddress"); } }


        string resetCode;
        public string ResetCode { get => resetCode; set { if (resetCode == value) return; resetCode = value; RaisePropertyChangedEvent("ResetCode"); } }


        public AppResetViewModel()
        {
            SlaveAddress = "unknown";
        }
    }
}
