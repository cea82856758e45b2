/*
 * Backs an editor for the list of slave selection records (SLSELData) used by the master
 * definition. Records are read from the XML file named in the application settings into an
 * editable collection. The collection's add, remove and end-edit events pass changes back to the
 * definition repository, and the save command writes that repository to a file picked through the
 * dialog service. After a save, the settings point at the new file, the collection is rebuilt from
 * it and the path is broadcast under "DataFileNameChanged". The chosen record's SOSID is kept in
 * the settings as the master definition's selection ID.
 */
using System.Collections.Specialized;
using MBusTerminal.ModelAccess;
using MBusTerminal.Models;
using Ralvenor.Library;
using Ralvenor.Library.MVVM;
using Ralvenor.Library.MVVM.Messaging;
using System;
using Ralvenor.Drivers.DriverMBus.Protocol;
using Ralvenor.Drivers.DriverMBus.Models.MBus;
using System.Windows.Input;
using System.Data;
using System.ComponentModel;
using System.IO;
using MBusTerminal.Properties;

namespace MBusTerminal.ViewModels.Data
{  

    public class SLSELDataViewModel : Ralvenor.Library.MVVM.ViewModelBase
    {

        RelayCommand reloadDataFromStoreCommand;
        RelayCommand saveDataToStoreCommand;
        RelayCommand selectSelectionOfSlaveDataCommand;

        

        DeviceTypeRepository repoDeviceType;
        SLSELDataDefinitionRepository repoSelectionOfSlaveDefinition;
        /// <summary>
        /// Replaced by a new instance on every load; its HasNewData flag links an Add event to the
        /// end-edit that follows it.
        /// </summary>
        SLSELDataCollectionEditable selectionOfSlaveDataCollection;

        /// <summary>
        /// Holds Settings.Default; both the data file path and the chosen selection ID are read
        /// from it and written to it.
        /// </summary>
        Settings settings;
        IDialogService dialogService;

        SLSELData selectionOfSlaveDataSelectedItem;

        

        /// <summary>
        /// Queries the repository on every read, so each binding refresh gets the table the
        /// repository returns at that moment.
        /// </summary>
        public DataTable DeviceTypeList => repoDeviceType.GetDeviceTypeTable();


       

        /// <summary>
        /// Order matters: settings must be assigned before the collection is loaded, because the
        /// load reads the file path from them.
        /// </summary>
        public SLSELDataViewModel(IDialogService dialogService, string dataFilePathName)
        {
            this.dialogService = dialogService;
            settings = Settings.Default;
            repoDeviceType = new DeviceTypeRepository();
            initializeSelectionOfSlaveCollection();
        }

        void initializeSelectionOfSlaveCollection()
        {

            // A new repository is built on each load and reads whatever file the settings name at
            // that moment.
            repoSelectionOfSlaveDefinition = new SLSELDataDefinitionRepository(getSelectionOfSlaveFileName());

            SLSELDataCollectionEditable collectionSOS = new SLSELDataCollectionEditable();
            // The handlers are attached before the stored items are added, so each Add below also
            // runs the CollectionChanged handler. That handler flags HasNewData and gives any item
            // without an SOSID a new ID, version "1" and device type "0".
            collectionSOS.CollectionChanged += selectionOfSlaveDataCollection_CollectionChanged;
            collectionSOS.ItemEndEdit += selectionOfSlaveDataCollection_ItemEndEdit;

            foreach (SLSELData dataItem in repoSelectionOfSlaveDefinition.GetSelectionOfSlaveDataList())
            {
                collectionSOS.Add(dataItem);
            }

            SelectionOfSlaveDataCollection = collectionSOS;
            // Loading leaves HasNewData true after the last Add; clearing it stops the first
            // end-edit after a load from adding an already stored item to the repository again.
            SelectionOfSlaveDataCollection.HasNewData = false;

            // When no selection ID has been saved yet, "1" is chosen by default.
            if (string.IsNullOrEmpty(MasterDefinitionSelectionOfSlaveDataID))
                MasterDefinitionSelectionOfSlaveDataID = "1";


        }

        string getSelectionOfSlaveFileName()
        {
            return settings.SetupSlaveSelectionDataFile;
        }

        void saveSelectionOfSlaveDataCollection()
        {
            string dirName, selectedFileName;

            // The dialog opens in the directory of the current file. With no file set, or when
            // that directory no longer exists, it falls back to the "data" folder under the user
            // application data folder; the file name in the combined path only serves to take its
            // directory.
            if (string.IsNullOrEmpty(settings.SetupSlaveSelectionDataFile))
            {

                dirName = Path.GetDirectoryName(Path.GetFullPath(Path.Combine(RalvenorApplicationFolders.UserApplicationData, @".\data\master_selection_data.xml")));
            }
            else
            {
                dirName = Path.GetDirectoryName(settings.SetupSlaveSelectionDataFile);
            }

            if (!Directory.Exists(dirName))
                dirName = Path.GetDirectoryName(Path.GetFullPath(Path.Combine(RalvenorApplicationFolders.UserApplicationData, @".\data\master_selection_data.xml")));

            // An empty result means the dialog was cancelled, and then nothing is written or
            // changed.
            selectedFileName = dialogService.GetSaveFileDialog("Save selection of slave data to store", dirName, "Data files (*.xml)|*.xml|All files (*.*)|*.*");

            if (!string.IsNullOrEmpty(selectedFileName))
            {
                // The repository is written to the chosen file and the settings are pointed at it.
                // The collection is then rebuilt from that file, so the view shows what was
                // stored, and other listeners learn the new path through the messenger.
                repoSelectionOfSlaveDefinition.Save(selectedFileName);
                settings.SetupSlaveSelectionDataFile = selectedFileName;
                initializeSelectionOfSlaveCollection();
                Messenger.Instance.Send(selectedFileName, "DataFileNameChanged");

            }
        }


        /// <summary>
        /// Runs when an item commits an edit. Only the first commit after a single-item Add reaches
        /// the repository, because the flag set by that Add is cleared here; later commits add
        /// nothing until another item is added.
        /// </summary>
        private void selectionOfSlaveDataCollection_ItemEndEdit(IEditableObject sender)
        {
            if (SelectionOfSlaveDataCollection.HasNewData)
            {
                SelectionOfSlaveDataCollection.HasNewData = false;
                SLSELData data = sender as SLSELData;

                if (data != null)
                {
                    repoSelectionOfSlaveDefinition.Add(data);
                }
            }
        }

        /// <summary>
        /// A single-item Add marks the collection as holding a new, not yet stored item and fills
        /// in defaults. A single-item Remove deletes the item from the repository at once. Changes
        /// of several items at a time and all other actions are not handled here.
        /// </summary>
        private void selectionOfSlaveDataCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                if (e.NewItems.Count == 1)
                {
                    ((SLSELDataCollectionEditable)sender).HasNewData = true;
                    SLSELData data = e.NewItems[0] as SLSELData;
                    if (string.IsNullOrEmpty(data.SOSID))
                    {
                        // The new ID comes from the collection's NextSOSID. Items that already
                        // carry an SOSID, such as those read from the file, keep theirs.
                        data.SOSID = ((SLSELDataCollectionEditable)sender).NextSOSID.ToString();
                        data.Version = "1";
                        data.DeviceType = "0";
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                if (e.OldItems.Count == 1)
                {
                    SLSELData data = e.OldItems[0] as SLSELData;
                    if (data != null)
                    {
                        repoSelectionOfSlaveDefinition.Delete(data);
                    }
                }
            }
        }


        /// <summary>
        /// The change is raised only when a different instance is set; each load builds a new
        /// collection, so bound views are told every time.
        /// </summary>
        public SLSELDataCollectionEditable SelectionOfSlaveDataCollection
        {
            get => selectionOfSlaveDataCollection;
            set
            {
                if (selectionOfSlaveDataCollection == value)
                    return;

                selectionOfSlaveDataCollection = value;
                RaisePropertyChangedEvent("SelectionOfSlaveDataCollection");
            }
        }

        public SLSELData SelectionOfSlaveDataSelectedItem
        {
            get => selectionOfSlaveDataSelectedItem;
            set
            {
                if (selectionOfSlaveDataSelectedItem == value)
                    return;

                selectionOfSlaveDataSelectedItem = value;
                RaisePropertyChangedEvent("SelectionOfSlaveDataSelectedItem");
            }
        }

       /// <summary>
       /// The value is kept in the application settings rather than in a field, so reads return
       /// whatever the settings currently hold.
       /// </summary>
       public string MasterDefinitionSelectionOfSlaveDataID
        {
            get => settings.MasterDefinitionSelectionOfSlaveDataID;
            set
            {
                if (settings.MasterDefinitionSelectionOfSlaveDataID == value)
                    return;

                settings.MasterDefinitionSelectionOfSlaveDataID = value;
                RaisePropertyChangedEvent("MasterDefinitionSelectionOfSlaveDataID");
            }
        }


        #region del selection of slave data

        public ICommand ReloadDataFromStoreCommand
        {
            get
            {
                if (reloadDataFromStoreCommand == null)
                    reloadDataFromStoreCommand = new RelayCommand(ReloadDataFromStoreExecute, ReloadDataFromStoreCanExecute);

                return reloadDataFromStoreCommand;

            }
        }

        public void ReloadDataFromStoreExecute(object parameter)
        {
            initializeSelectionOfSlaveCollection();
        }

        /// <summary>
        /// Reload and save are enabled only while a collection exists and reports HasChanges.
        /// </summary>
        public bool ReloadDataFromStoreCanExecute(object parameter)
        {
            if (SelectionOfSlaveDataCollection == null)
                return false;
            else
                return SelectionOfSlaveDataCollection.HasChanges;
        }

        public ICommand SaveDataToStoreCommand
        {
            get
            {
                if (saveDataToStoreCommand == null)
                    saveDataToStoreCommand = new RelayCommand(SaveDataToStoreExecute, SaveDataToStoreCanExecute);

                return saveDataToStoreCommand;

            }
        }

        public void SaveDataToStoreExecute(object parameter)
        {
            saveSelectionOfSlaveDataCollection();
        }

        public bool SaveDataToStoreCanExecute(object parameter)
        {
            if (SelectionOfSlaveDataCollection == null)
                return false;
            else
                return SelectionOfSlaveDataCollection.HasChanges;
        }

        public ICommand SelectSelectionOfSlaveDataCommand
        {
            get
            {
                if (selectSelectionOfSlaveDataCommand == null)
                    selectSelectionOfSlaveDataCommand = new RelayCommand(SelectSelectionOfSlaveDataExecute, SelectSelectionOfSlaveDataCanExecute);

                return selectSelectionOfSlaveDataCommand;

            }
        }

        /// <summary>
        /// Makes the record passed from the view the master definition's selection by copying its
        /// SOSID into the settings; a parameter that is not an SLSELData is ignored.
        /// </summary>
        public void SelectSelectionOfSlaveDataExecute(object parameter)
        {
            
            SLSELData data = parameter as SLSELData;
            if (data == null)
                return;

            MasterDefinitionSelectionOfSlaveDataID = data.SOSID;
        }

        /// <summary>
        /// Enabled whenever a collection exists, whatever the parameter.
        /// </summary>
        public bool SelectSelectionOfSlaveDataCanExecute(object parameter)
        {
            
            if (SelectionOfSlaveDataCollection == null)
                return false;
            else
                return true;
            
        
        }


        #endregion
    }
}
