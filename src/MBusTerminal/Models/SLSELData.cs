/*
 * Holds one selection entry and gives it an edit transaction through IEditableObject. BeginEdit
 * takes a snapshot of the fields, CancelEdit copies them back from it, and EndEdit drops it.
 * EndEdit also raises ItemEndEdit, so a listener can act on the committed row.
 */
using System.ComponentModel;

namespace MBusTerminal.Models
{
    public delegate void ItemEndEditEventHandler(IEditableObject sender);

    /// <summary>
    /// One selection of slave data set (secondary address): identification number, manufacturer,
    /// version, device type code and, when enhanced, the fabrication number.
    /// </summary>
    public class SLSELData : IEditableObject
    {
        /// <summary>
        /// Snapshot from the first BeginEdit of an open edit; null means no edit is open.
        /// MemberwiseClone copies the string references, which is enough because strings are
        /// immutable.
        /// </summary>
        private SLSELData backup;

        /// <summary>
        /// Raised by every EndEdit call, even when no edit was open.
        /// </summary>
        public event ItemEndEditEventHandler ItemEndEdit;

        public string SOSID { get; set; }
        public string DeviceNumber { get; set; }
        public string Manufacturer { get; set; }
        public string Version { get; set; }
        public string DeviceType { get; set; }
        public bool Enhanced { get; set; }
        public string FabricationNumber { get; set; }

        public static SLSELData CreateSLSELData(string sosId, string deviceNumber, string manufacturer, string version,
            string deviceType, bool enhanced, string fabricationNumber)
        {
            return new SLSELData
            {
                SOSID = sosId,
                DeviceNumber = deviceNumber,
                Manufacturer = manufacturer,
                Version = version,
                DeviceType = deviceType,
                Enhanced = enhanced,
                FabricationNumber = fabricationNumber
            };
        }

        public void BeginEdit()
        {
            // Repeated BeginEdit calls keep the first snapshot, so a cancel returns to the state
            // before the whole edit.
            if (backup == null)
                backup = (SLSELData)MemberwiseClone();
        }

        public void CancelEdit()
        {
            // Cancelling without an open edit leaves the fields as they are.
            if (backup == null)
                return;
            SOSID = backup.SOSID;
            DeviceNumber = backup.DeviceNumber;
            Manufacturer = backup.Manufacturer;
            Version = backup.Version;
            DeviceType = backup.DeviceType;
            Enhanced = backup.Enhanced;
            FabricationNumber = backup.FabricationNumber;
            backup = null;
        }

        public void EndEdit()
        {
            // The snapshot is cleared before the event fires, so a handler that starts a new edit
            // gets a fresh snapshot.
            backup = null;
            ItemEndEdit?.Invoke(this);
        }
    }
}
