/*
 * Holds the slave address and acknowledgement code text for an ACK response. The address starts as
 * "unknown" and the code as "$E5".
 */
namespace MBusTerminal.ViewModels.SlaveResponses
{
    public class ACKViewModel : Ralvenor.Library.MVVM.ViewModelBase
    {
        string slaveAddress;
        public string SlaveAddress { get => slaveAddress; set { if (slaveAddress == value) return; slaveAddress = value; RaisePropertyChangedEvent("SlaveAddress"); } }

        string ackCode;
        public string ACKCode {get => ackCode; set { if (ackCode == value) return;ackCode = value; RaisePropertyChangedEvent("ACKCode");} }

        public ACKViewModel()
        {
            SlaveAddress = "unknown";
            // The field is set directly, bypassing the setter, so construction raises no change
            // event for ACKCode.
            ackCode = "$E5";
        }

     }
}
