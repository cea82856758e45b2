/*
 * Drives the download progress window. The constructor subscribes to the given WebClient's
 * progress and completion events. Progress percentages go into ProgressValue for the view, and the
 * completion event records whether the transfer was cancelled. StartDownloadAsync awaits the file
 * transfer and closes the window before rethrowing any error, and CancelExecute asks the same
 * client to cancel.
 */
namespace Ralvenor.Std.Libraries.Providers.Updator.ViewModels
{
    using System;
    using System.ComponentModel;
    using System.Net;
    using System.Threading.Tasks;
    using Caliburn.Micro;
    using StringTables;

    /// <summary> Extremely simple view model for download results...</summary>
    public class DownloadProgressViewModel : Screen
    {
        /// <summary>
        /// The same client the updater created, so cancelling here or through CancelUpdater affects
        /// one transfer.
        /// </summary>
        private WebClient webClient;

        /// <summary>
        /// Written by the completion event and read by RalvenorAppUpdator.Download after the await.
        /// </summary>
        public bool IsCancelled;
        private string copyUrl;
        private double progressValue;

        /// <summary>Initializes a new instance of the DownloadProgressViewModel class.</summary>
        /// <param name="webClient">The web client to use.</param>
        /// <param name="copyUrl">The URL for copying (source URL basically described what is to be done).</param>
        public DownloadProgressViewModel(WebClient webClient, string copyUrl)
        {
            this.webClient = webClient;
            this.webClient.DownloadProgressChanged += this.DownloadProgressChanged;
            this.webClient.DownloadFileCompleted += this.webClient_DownloadFileCompleted;
            // The updater passes the target file name here, which is what the window displays.
            this.CopyUrl = copyUrl;
            this.ProgressValue = 0;
        }

        private void webClient_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
             // Cancelled is true when CancelAsync stopped the transfer.
             this.IsCancelled = e.Cancelled;
        }

        /// <summary> Function called from the <see cref="WebClient"/>.</summary>
        /// <param name="sender">The invoker of the call.</param>
        /// <param name="e">Event arguments.</param>
        public void DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // ProgressPercentage is an integer from 0 to 100, stored as a double for binding.
            this.ProgressValue = e.ProgressPercentage;
        }

        /// <summary>Gets or sets the status copy URL.</summary>
        /// <value>Describes the copy URL.</value>
        public string CopyUrl
        {
            get
            {
                return this.copyUrl;
            }

            set
            {
                this.copyUrl = value;
                // Raises a change notification so bound controls refresh; the property name passed
                // comes from GetString113.
                this.NotifyOfPropertyChange(StringTable.GetString113());
            }
        }

        /// <summary>Gets or sets the value of the progress.</summary>
        /// <value>Progress is the same as new version of the file loaded can be modified.</value>
        public double ProgressValue
        {
            get
            {
                return this.progressValue;
            }

            set
            {
                this.progressValue = value;
                // Notifies under the GetString114 name on every progress event.
                this.NotifyOfPropertyChange(StringTable.GetString114());
            }
        }

        /// <summary>Start downloading functions.</summary>
        /// <param name="address">The address (URL) of the download target.</param>
        /// <param name="filename">Filename to be cpopied.</param>
        /// <returns>Task of the procedure.</returns>
        public async Task StartDownloadAsync(Uri address, string filename)
        {
            try
            {
                // The task ends when the file is written or faults on an error.
                await this.webClient.DownloadFileTaskAsync(address, filename);
            }
            catch
            {
                // close view...
                this.TryClose();
                // The window is already closed, so the rethrown error reaches Download without the
                // window left open.
                throw;
            }
        }

        /// <summary>Cancels the execute.</summary>
        public void CancelExecute()
        {
            // Makes the client finish with Cancelled set, which the completion handler copies into
            // IsCancelled.
            this.webClient.CancelAsync();
        }
    }
}
