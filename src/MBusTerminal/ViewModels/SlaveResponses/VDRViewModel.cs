/*
 * Exposes a variable data response to the view: header fields from a VDRHeaderResponseRepository,
 * data blocks from a VDRDataBlockResponseRepository, and the lookup tables used to show DIB and
 * VIB codes. The parameterless constructor builds both repositories empty, and the other builds
 * both from the same MBusDataRSPUD. Lookup lists are fetched from their static repositories on
 * each read. The exception is the combinable VIB table, which is loaded once at construction and
 * can be replaced through its setter.
 */
using System.Collections.Generic;
using MBusTerminal.ModelAccess;
using MBusTerminal.Models;
using Ralvenor.Drivers.DriverMBus.Models.MBus;
using Ralvenor.Library;
using Ralvenor.Library.MVVM;



namespace MBusTerminal.ViewModels.SlaveResponses
{

     

    public class VDRViewModel : ViewModelBase
    {

        VDRHeaderResponseRepository repoVDRHeader;
        VDRDataBlockResponseRepository repoVDRDatablock;
        List<NameCodeItem> vibTableCombinable;

        public VDRViewModel()
        {

            repoVDRHeader = new VDRHeaderResponseRepository();
            repoVDRDatablock = new VDRDataBlockResponseRepository();
            vibTableCombinable = DataVIBCombinableErrorRepository.GetVIBCombinableList();
        }

        /// <summary>
        /// Header and data blocks are both taken from the one response passed in.
        /// </summary>
        public VDRViewModel(MBusDataRSPUD mbusRSPUD)
        {
            repoVDRHeader = new VDRHeaderResponseRepository(mbusRSPUD);
            repoVDRDatablock = new VDRDataBlockResponseRepository(mbusRSPUD);
            vibTableCombinable = DataVIBCombinableErrorRepository.GetVIBCombinableList();
        }

        /// <summary>
        /// Both lists are read through their repositories on every access; nothing is cached in
        /// this class.
        /// </summary>
        public List<VDRHeader> VDRHeaderList => repoVDRHeader.GetVDRHeaderList();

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
