/*
 * Keeps a bound collection of header definitions in step with a VDRHeaderDefinitionRepository
 * opened on the header file. The collection's change handler passes every added or removed row to
 * the repository, and it numbers and fills new empty rows first. Saving asks for a target file,
 * writes the repository there, stores it as the slave response header file, reloads and broadcasts
 * the new name. The selected header ID lives in the shared settings, not in this object.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Data;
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
    /// Edits the slave's header definitions: loads them from the header file, passes additions and
    /// removals to the repository, saves to a chosen file and records which header the slave
    /// answers with.
    /// </summary>
    public class VDRHeaderViewModel : ViewModelBase
    {
        RelayCommand reloadDataFromStoreCommand;
        RelayCommand saveDataToStoreCommand;
        RelayCommand selectHeaderCommand;

        /// <summary>
        /// Replaced by a new repository on every load, which drops unsaved changes from this view
        /// model.
        /// </summary>
        VDRHeaderDefinitionRepository repoHeaderDefinition;
        ObservableCollection<VDRHeader> vdrHeaderCollection;
        VDRHeader vdrHeaderSelectedItem;

        Settings settings;
        IDialogService dialogService;
        string dataFilePathName;

        /// <summary>
        /// The header file path; save treats a null path as empty.
        /// </summary>
        public VDRHeaderViewModel(IDialogService dialogService, string dataFilePathName)
        {
            this.dialogService = dialogService;
            this.dataFilePathName = dataFilePathName;
            settings = Settings.Default;
            initializeHeaderCollection();
        }

        /// <summary>
        /// The device type list comes from a static table, while state and signature lists are made
        /// by a new repository object on each read.
        /// </summary>
        public DataTable DeviceTypeList => DeviceTypeRepository.DeviceTypeTable;
        public List<string> DeviceStateList => new DeviceHDStateRepository().GetDeviceHDStateList();
        public List<string> DeviceSignatureList => new DeviceSignatureRepository().GetDeviceHDSignatureList();

        void initializeHeaderCollection()
        {
            repoHeaderDefinition = new VDRHeaderDefinitionRepository(dataFilePathName);

            // The collection is filled from the loaded list before the handler is attached, so
            // loaded rows are not added to the repository again.
            var collection = new ObservableCollection<VDRHeader>(repoHeaderDefinition.GetVDRHeaderList());
            collection.CollectionChanged += vdrHeaderCollection_CollectionChanged;
            VdrHeaderCollection = collection;

            // An empty stored header ID falls back to "1".
            if (string.IsNullOrEmpty(SlaveDefinitionHeaderID))
                SlaveDefinitionHeaderID = "1";
        }

        /// <summary>
        /// A new row gets the next free identifier and the default header values; added and removed
        /// rows go straight to the repository.
        /// </summary>
        void vdrHeaderCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (VDRHeader header in e.NewItems)
                {
                    // Only rows with an empty HeaderID are filled in. Rows that arrive with an ID
                    // keep their values.
                    if (string.IsNullOrEmpty(header.HeaderID))
                    {
                        int id;
                        // Unlike block IDs, the next ID is counted over all headers: one more than
                        // the highest numeric HeaderID, with non-numeric or empty IDs counting as
                        // 0. For example, IDs 1, 2 and 4 give 5. The new row is already in the
                        // collection, so Max never sees an empty sequence.
                        header.HeaderID = (VdrHeaderCollection.Select(h => int.TryParse(h.HeaderID, out id) ? id : 0).Max() + 1).ToString();
                        // New rows get fixed default values.
                        header.DeviceNumber = "12345678";
                        header.FabricationNumber = "00000000";
                        header.Manufacturer = "TST";
                        header.Version = "1";
                        header.DeviceType = "0";
                        header.AccessNumber = "-1";
                        header.Status = "StatusNoError";
                        header.Signature = "NoEncryption";
                    }
                    // Every added row reaches the repository, whether it was filled in or not.
                    repoHeaderDefinition.Add(header);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // Only Add and Remove are passed on. Other actions change the collection alone.
                foreach (VDRHeader header in e.OldItems)
                    repoHeaderDefinition.Delete(header);
            }
        }

        void saveHeaderCollection()
        {
            // The dialog opens in the current file's folder, or in the data folder under the user
            // application data when that folder does not exist.
            string dirName = Path.GetDirectoryName(dataFilePathName ?? "");
            if (!Directory.Exists(dirName))
                dirName = Path.Combine(RalvenorApplicationFolders.UserApplicationData, "data");

            string selectedFileName = dialogService.GetSaveFileDialog("Save slave header data to store", dirName, "Data files (*.xml)|*.xml|All files (*.*)|*.*");

            // An empty or null result leaves the file, the settings and the collection unchanged.
            if (!string.IsNullOrEmpty(selectedFileName))
            {
                // The repository is written first, so the reload that follows reads back exactly
                // what was saved.
                repoHeaderDefinition.Save(selectedFileName);
                dataFilePathName = selectedFileName;
                settings.SetupSlaveResponseHeaderFile = selectedFileName;
                initializeHeaderCollection();
                // Sends the new file name through the messenger under the DataFileNameChanged
                // token.
                Messenger.Instance.Send(selectedFileName, "DataFileNameChanged");
            }
        }

        public ObservableCollection<VDRHeader> VdrHeaderCollection
        {
            get => vdrHeaderCollection;
            set
            {
                // The same reference skips the notification. A reload always supplies a new
                // collection, so it always notifies.
                if (vdrHeaderCollection == value)
                    return;

                vdrHeaderCollection = value;
                RaisePropertyChangedEvent("VdrHeaderCollection");
            }
        }

        public VDRHeader VdrHeaderSelectedItem
        {
            get => vdrHeaderSelectedItem;
            set
            {
                if (vdrHeaderSelectedItem == value)
                    return;

                vdrHeaderSelectedItem = value;
                RaisePropertyChangedEvent("VdrHeaderSelectedItem");
            }
        }

        /// <summary>
        /// The header the slave answers with, kept in the settings.
        /// </summary>
        public string SlaveDefinitionHeaderID
        {
            // Reads straight from the shared settings, so any other change to that entry is seen
            // here too. Only changes made through this setter raise a notification.
            get => settings.SlaveDefinitionHeaderID;
            set
            {
                if (settings.SlaveDefinitionHeaderID == value)
                    return;

                settings.SlaveDefinitionHeaderID = value;
                RaisePropertyChangedEvent("SlaveDefinitionHeaderID");
            }
        }

        public ICommand ReloadDataFromStoreCommand =>
            reloadDataFromStoreCommand ?? (reloadDataFromStoreCommand = new RelayCommand(p => initializeHeaderCollection()));

        public ICommand SaveDataToStoreCommand =>
            saveDataToStoreCommand ?? (saveDataToStoreCommand = new RelayCommand(p => saveHeaderCollection()));

        public ICommand SelectHeaderCommand =>
            selectHeaderCommand ?? (selectHeaderCommand = new RelayCommand(p => { if (p is VDRHeader header) SlaveDefinitionHeaderID = header.HeaderID; }));
    }
}
