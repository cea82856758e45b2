/*
 * Exposes the data blocks of a user data message to the view, together with the lookup tables used
 * to show their DIB and VIB fields. The data blocks come from a VDRDataBlockResponseRepository,
 * built either empty or from a given MBusDataRSPUD. Most lookup lists are fetched from their
 * static repositories on each read. The combinable VIB table alone is loaded once in the
 * constructor and kept in a field, so it can be replaced with a change notification.
 */
using System.Collections.Generic;
using MBusTerminal.ModelAccess;
using MBusTerminal.Models;
using Ralvenor.Drivers.DriverMBus.Models.MBus;
using Ralvenor.Library;
using Ralvenor.Library.MVVM;


namespace MBusTerminal.ViewModels.MasterRequests
{
    public class SNDUDViewModel : ViewModelBase
    {

        VDRDataBlockResponseRepository repoVDRDatablock;
        List<NameCodeItem> vibTableCombinable;

        public SNDUDViewModel()
        {
        
            repoVDRDatablock = new VDRDataBlockResponseRepository();
            vibTableCombinable = DataVIBCombinableErrorRepository.GetVIBCombinableList();
        }

        public SNDUDViewModel(MBusDataRSPUD mbusRSPUD)
        {
       
            repoVDRDatablock = new VDRDataBlockResponseRepository(mbusRSPUD);
            vibTableCombinable = DataVIBCombinableErrorRepository.GetVIBCombinableList();
        }

        /// <summary>
        /// Asks the repository on every read; no list is cached in this class.
        /// </summary>
        public List<VDRDataBlock> VDRDataBlockList => repoVDRDatablock.GetVDRDataBlockList();

        public List<NameCodeItem> VdrDIBFunctionFieldList => DataDIBFunctionFieldRepository.GetDataDIBFunctionFieldList();
        public List<NameCodeItem> VdrDIBDataTypeList => DataDIBDataTypeRepository.GetDataDIBDataTypeList();
        public List<NameCodeItem> VdrDIBDataVarLengthTypeList => DataDIBVarLengthTypeRepository.GetDataDIBVarLengthTypeList();

        public List<NameCodeItem> VIBTablePrimary => DataVIBPrimaryRepository.GetVIBPrimaryList();
        public List<NameCodeItem> VIBTablePrimaryNonMetric => DataVIBPrimaryNonMetricRepository.GetVIBPrimaryNonMetricList();
        public List<NameCodeItem> VIBTableMain => DataVIBMainExtRepository.GetVIBMainExtensionList();
        public List<NameCodeItem> VIBTableAlternate => DataVIBAlternateExtRepository.GetVIBAlternateExtensionList();
        public List<NameCodeItem> VIBTableAlternateNonMetric => DataVIBAlternateNonMetricRepository.GetVIBAlternateExtensionNonMetricList();
        public List<NameCodeItem> VIBTableCombinable
        {
            get => vibTableCombinable;
            set
            {
                // Assigning the same instance does nothing, while a different list raises the
                // change even if its contents are equal.
                if (vibTableCombinable == value)
                    return;

                vibTableCombinable = value;
                RaisePropertyChangedEvent("VIBTableCombinable");
            }
        }
        public List<NameCodeItem> VIBTableHex8 => DataVIBHex8Repository.GetVIBHex8List();
        /// <summary>
        /// Each read returns a separate empty list, so a caller that adds to it changes nothing
        /// here.
        /// </summary>
        public List<NameCodeItem> VIBTableEmpty => new List<NameCodeItem>();

    }
}
