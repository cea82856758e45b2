/*
 * Holds an alarm value and a slave address for an alarm response. The value starts as "00", and
 * the address stays null until set.
 */
namespace MBusTerminal.ViewModels.SlaveResponses
{
    public class AlarmViewModel : Ralvenor.Library.MVVM.ViewModelBase
    {
        string alarmValue;
        public string AlarmValue {get => alarmValue; set { if (alarmValue == value) return; alarmValue = value; RaisePropertyChangedEvent("AlarmValue");} }

        string slaveAddress;
        public string SlaveAddress { get => slaveAddress; set { if (slaveAddress == value) return; slaveAddress = value; RaisePropertyChangedEvent("SlaveAddress"); } }


        public AlarmViewModel()
        {
            AlarmValue = "00";
        }

        

}
}
