using System;
using System.Windows.Input;
using Ralvenor.Drivers.DriverMBus.Interfaces;
using Ralvenor.Library.MVVM;

namespace MBusTerminal.ViewModels
{
    /// <summary>
    /// Runs a telegram that the user types in hex up the driver's stack, as if the port had
    /// received it, and shows whether the stack took it as a whole frame.
    /// </summary>
    public class ProtocolTestViewModel : ViewModelBase
    {
        readonly IMbusDriver driver;
        RelayCommand parseTelegramCommand;

        string windowTitle;
        string telegram = "";
        string result = "";

        public ProtocolTestViewModel(IMbusDriver driver)
        {
            this.driver = driver;
        }

        public string WindowTitle
        {
            get => windowTitle;
            set { windowTitle = value; RaisePropertyChangedEvent("WindowTitle"); }
        }

        /// <summary>
        /// The telegram in hex, e.g. "10 40 05 45 16"; white space is ignored.
        /// </summary>
        public string Telegram
        {
            get => telegram;
            set { telegram = value; RaisePropertyChangedEvent("Telegram"); }
        }

        public string Result
        {
            get => result;
            set { result = value; RaisePropertyChangedEvent("Result"); }
        }

        public ICommand ParseTelegramCommand => parseTelegramCommand ?? (parseTelegramCommand = new RelayCommand(p => parseTelegram()));

        void parseTelegram()
        {
            try
            {
                IMBusPhysicalTest physicalTest = (IMBusPhysicalTest)driver.Stack.BottomLayer;
                string hex = string.Concat((Telegram ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
                Result = physicalTest.ParseTelegram(hex) ? "Telegram accepted" : "Telegram is not a complete frame";
            }
            catch (Exception ex)
            {
                Result = "Error: " + ex.Message;
            }
        }
    }
}
