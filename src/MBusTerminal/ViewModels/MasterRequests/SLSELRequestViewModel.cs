/*
 * Wraps the driver's MBusDataSLSEL record and a secondary selection flag for binding. The
 * DataSLSEL setter notifies on every assignment, even of the same instance, while the flag
 * notifies only when it changes.
 */
using Ralvenor.Drivers.DriverMBus.Models.MBus;
using Ralvenor.Library.MVVM;

namespace MBusTerminal.ViewModels.MasterRequests
{
    public class SLSELRequestViewModel : ViewModelBase
    {
        MBusDataSLSEL dataSlSel;
        

        bool secondarySelectionState;

        public SLSELRequestViewModel()
        {
            
        }

        public MBusDataSLSEL DataSLSEL { get => dataSlSel; set { dataSlSel = value; RaisePropertyChangedEvent("DataSLSEL"); } }

        public bool SecondarySelectionState { get => secondarySelectionState; set { if (secondarySelectionState == value) return; secondarySelectionState = value; RaisePropertyChangedEvent("SecondarySelectionState"); } }



    }
}
