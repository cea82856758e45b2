/*
 * Keeps a bound collection of data block definitions in step with a
 * VDRDataBlockDefinitionRepository opened on one file. The collection's change handler passes
 * every added or removed row to the repository, and it numbers and fills new empty rows before
 * they are added. Saving asks for a target file, writes the repository there, records the file in
 * this direction's settings entry, reloads from it and broadcasts the new name. The mapped set ID
 * is not stored here: it is read from and written to the settings entry for the direction, so it
 * survives reloads.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows.Input;
using MBusTerminal.ModelAccess;
using MBusTerminal.Models;
using MBusTerminal.Properties;
using Ralvenor.Library;
using Ralvenor.Library.MVVM;
using Ralvenor.Library.MVVM.Messaging;

namespace MBusTerminal.ViewModels.Data
{
    /// <summary>
    /// Edits the data block definitions of one direction (the master's send data or the slave's
    /// readout data): loads them from their file, passes additions and removals to the repository,
    /// saves to a chosen file and records which set of blocks is sent.
    /// </summary>
    public class VDRDataBlockViewModel : ViewModelBase
    {
        /// <summary>
        /// Chooses which settings entries are used: the master send data file and set, or the slave
        /// readout file and set.
        /// </summary>
        public enum DataDirections
        {
            MasterToSlave,
            SlaveToMaster
        }

        RelayCommand reloadDataFromStoreCommand;
        RelayCommand saveDataToStoreCommand;
        RelayCommand selectDataBlockSetCommand;

        VDRDataBlockDefinitionRepository repoDataBlockDefinition;
        ObservableCollection<VDRDataBlock> vdrDataBlockCollection;
        VDRDataBlock vdrDataBlockSelectedItem;

        Settings settings;
        IDialogService dialogService;
        DataDirections dataDirection;
        /// <summary>
        /// File the repository is opened on. A successful save replaces it with the chosen file.
        /// </summary>
        string dataFilePathName;

        public VDRDataBlockViewModel(IDialogService dialogService, DataDirections dataDirection, string dataFilePathName)
        {
            this.dialogService = dialogService;
            this.dataDirection = dataDirection;
            this.dataFilePathName = dataFilePathName;
            settings = Settings.Default;
            initializeDataBlockCollection();
        }

        /// <summary>
        /// Looked up on every read, but the repositories cache their lists, so bindings always get
        /// the same list instances.
        /// </summary>
        public List<NameCodeItem> VdrDIBFunctionFieldList => DataDIBFunctionFieldRepository.GetDataDIBFunctionFieldList();
        public List<NameCodeItem> VdrDIBDataTypeList => DataDIBDataTypeRepository.GetDataDIBDataTypeList();
        public List<NameCodeItem> VdrDIBDataVarLengthTypeList => DataDIBVarLengthTypeRepository.GetDataDIBVarLengthTypeList();
        public List<NameCodeItem> VIBTableHex8 => DataVIBHex8Repository.GetVIBHex8List();

        void initializeDataBlockCollection()
        {
            // Every load makes a new repository from the file. Rows added or removed since the
            // last save are dropped from this view model and exist only in the old repository.
            repoDataBlockDefinition = new VDRDataBlockDefinitionRepository(dataFilePathName);

            // The collection is filled from the loaded list before the handler is attached, so
            // loaded rows raise no Add events and are not added to the repository again.
            var collection = new ObservableCollection<VDRDataBlock>(repoDataBlockDefinition.GetVDRDataBlockList());
            collection.CollectionChanged += vdrDataBlockCollection_CollectionChanged;
            VdrDataBlockCollection = collection;

            // An empty stored set ID falls back to "1", so new rows always get a set.
            if (string.IsNullOrEmpty(MappedDefinitionDataBlockSetID))
                MappedDefinitionDataBlockSetID = "1";
        }

        /// <summary>
        /// A new row joins the mapped set as its next block, with the default block values; added
        /// and removed rows go straight to the repository.
        /// </summary>
        void vdrDataBlockCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (VDRDataBlock block in e.NewItems)
                {
                    // Only rows with an empty BlockID are filled in. Rows that arrive with an ID
                    // keep all their values.
                    if (string.IsNullOrEmpty(block.BlockID))
                    {
                        int id;
                        block.SetID = MappedDefinitionDataBlockSetID;
                        // The new ID is one more than the highest numeric BlockID in the mapped
                        // set, and non-numeric IDs count as 0. For example, set 1 with blocks 1, 2
                        // and 5 gives 6. The new row is already in the collection with its SetID
                        // set and an empty BlockID that counts as 0, so Max never sees an empty
                        // sequence and a set with only the new row gives 1.
                        block.BlockID = (VdrDataBlockCollection.Where(b => b.SetID == block.SetID)
                            .Select(b => int.TryParse(b.BlockID, out id) ? id : 0).Max() + 1).ToString();
                        block.UnitNumber = "0";
                        block.StorageNumber = "0";
                        block.Tariff = "0";
                        block.DataValue = "0";
                        block.DataFunction = "InstantaneousValue";
                        block.DataType = "Integer32";
                        block.VarLengthType = "Undefined";
                        block.VIF = "0";
                    }
                    // Every added row reaches the repository, whether it was filled in or not.
                    repoDataBlockDefinition.Add(block);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // Only Add and Remove are passed on. Other actions, such as Reset from Clear,
                // change the collection alone.
                foreach (VDRDataBlock block in e.OldItems)
                    repoDataBlockDefinition.Delete(block);
            }
        }

        void saveDataBlockCollection()
        {
            // The dialog opens in the current file's folder, or in the data folder under the user
            // application data when that folder does not exist.
            string dirName = Path.GetDirectoryName(dataFilePathName ?? "");
            if (!Directory.Exists(dirName))
                dirName = Path.Combine(RalvenorApplicationFolders.UserApplicationData, "data");

            string selectedFileName = dialogService.GetSaveFileDialog("Save data blocks to store", dirName, "Data files (*.xml)|*.xml|All files (*.*)|*.*");

            // An empty or null result leaves the file, the settings and the collection unchanged.
            if (!string.IsNullOrEmpty(selectedFileName))
            {
                // The repository is written to the new file before the reload reads that file
                // back, so the new collection and repository match what was saved.
                repoDataBlockDefinition.Save(selectedFileName);
                dataFilePathName = selectedFileName;
                if (dataDirection == DataDirections.MasterToSlave)
                    settings.SetupMasterSendDataFile = selectedFileName;
                else
                    settings.SetupSlaveResponseReadoutFile = selectedFileName;
                initializeDataBlockCollection();
                // Sends the new file name through the messenger under the DataFileNameChanged
                // token.
                Messenger.Instance.Send(selectedFileName, "DataFileNameChanged");
            }
        }

        public ObservableCollection<VDRDataBlock> VdrDataBlockCollection
        {
            get => vdrDataBlockCollection;
            set
            {
                // The same reference skips the notification. A reload always supplies a new
                // collection, so it always notifies.
                if (vdrDataBlockCollection == value)
                    return;

                vdrDataBlockCollection = value;
                RaisePropertyChangedEvent("VdrDataBlockCollection");
            }
        }

        public VDRDataBlock VdrDataBlockSelectedItem
        {
            get => vdrDataBlockSelectedItem;
            set
            {
                if (vdrDataBlockSelectedItem == value)
                    return;

                vdrDataBlockSelectedItem = value;
                RaisePropertyChangedEvent("VdrDataBlockSelectedItem");
            }
        }

        /// <summary>
        /// The set of blocks that is sent in this direction, kept in the settings.
        /// </summary>
        public string MappedDefinitionDataBlockSetID
        {
            // Reads and writes the settings entry for this direction, so two instances of the same
            // direction share one set ID.
            get => dataDirection == DataDirections.MasterToSlave ? settings.MasterDefinitionDataBlockSetID : settings.SlaveDefinitionDataBlockSetID;
            set
            {
                // Setting the current value again raises no notification.
                if (MappedDefinitionDataBlockSetID == value)
                    return;

                if (dataDirection == DataDirections.MasterToSlave)
                    settings.MasterDefinitionDataBlockSetID = value;
                else
                    settings.SlaveDefinitionDataBlockSetID = value;
                RaisePropertyChangedEvent("MappedDefinitionDataBlockSetID");
            }
        }

        public ICommand ReloadDataFromStoreCommand =>
            reloadDataFromStoreCommand ?? (reloadDataFromStoreCommand = new RelayCommand(p => initializeDataBlockCollection()));

        public ICommand SaveDataToStoreCommand =>
            saveDataToStoreCommand ?? (saveDataToStoreCommand = new RelayCommand(p => saveDataBlockCollection()));

        public ICommand SelectDataBlockSetCommand =>
            selectDataBlockSetCommand ?? (selectDataBlockSetCommand = new RelayCommand(p => { if (p is VDRDataBlock block) MappedDefinitionDataBlockSetID = block.SetID; }));
    }
}
