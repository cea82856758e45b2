/*
 * Backs the version check dialog. The sign of VersionCompareResult decides whether updating is
 * allowed, and a non-negative value also replaces ChangedText with a fixed message. UpdateExecute
 * and CancelExecute close the dialog with true or false, which becomes the result of the updater's
 * ShowDialog call.
 */
namespace Ralvenor.Std.Libraries.Providers.Updator.ViewModels
{
    using System.ComponentModel;
    using Caliburn.Micro;
    using StringTables;
    
    /// <summary>Simple class for UI binding.</summary>
    public class VersionCheckViewModel : Screen
    {
        /// <summary>
        /// Negative only when the running version is older than the offered one.
        /// </summary>
        private int versionCompareResult;
        private string currentVersionInfo;
        private string newVersionInfo;
        private string changedText;

        /// <summary>Initializes a new instance of the VersionCheckViewModel class.</summary>
        public VersionCheckViewModel()
        {
            // The GetString115 text becomes the dialog's window title.
            this.DisplayName = StringTable.GetString115();
        }

        /// <summary>Gets or sets the version comparison result.</summary>
        /// <value>Value to determine whether a new version is available.</value>
        public int VersionCompareResult
        {
            get
            {
                return this.versionCompareResult;
            }

            set
            {
                this.versionCompareResult = value;
                // After notifying, a result of 0 or more overwrites ChangedText, so any history
                // text must be assigned before this property.
                this.NotifyOfPropertyChange(StringTable.GetString116());

                // update the text for UI
                if (this.VersionCompareResult >= 0)
                {
                    this.ChangedText = StringTable.GetString117();
                }
            }
        }

        /// <summary>Gets or sets the current version information.</summary>
        /// <value>What the current version description.</value>
        public string CurrentVersionInfo
        {
            get
            {
                return this.currentVersionInfo;
            }

            set
            {
                this.currentVersionInfo = value;
                this.NotifyOfPropertyChange(StringTable.GetString118());
            }
        }

        /// <summary>Gets or sets the new version information.</summary>
        /// <value>What the current version description.</value>
        public string NewVersionInfo
        {
            get
            {
                return this.newVersionInfo;
            }

            set
            {
                this.newVersionInfo = value;
                this.NotifyOfPropertyChange(StringTable.GetString119());
            }
        }

        /// <summary>Gets or sets the changed text that contains the update information.</summary>
        /// <value>Blurb on (hopefully) what is new in this update.</value>
        public string ChangedText
        {
            get
            {
                return this.changedText;
            }

            set
            {
                this.changedText = value;
                this.NotifyOfPropertyChange(StringTable.GetString120());
            }
        }

        /// <summary>Updates an execute.</summary>
        public void UpdateExecute()
        {
            // Closing with true makes ShowDialog in CompareToNewVersion return true.
            this.TryClose(true);
        }

        /// <summary>Gets a value indicating whether the can update execute.</summary>
        /// <value>True if can update execute, false if not.</value>
        public bool CanUpdateExecute
        {
            get
            {
                // True only when the current version is older. Caliburn.Micro treats a
                // Can-prefixed property as the guard for the method of the same name.
                return this.VersionCompareResult < 0;
            }
        }

        /// <summary>Cancels the execute.</summary>
        public void CancelExecute()
        {
            // Closing with false makes ShowDialog return false.
            this.TryClose(false);
        }
    }
}
