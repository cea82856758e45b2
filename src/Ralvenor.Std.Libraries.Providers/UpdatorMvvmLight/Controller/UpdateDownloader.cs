namespace Ralvenor.Std.Libraries.Providers.UpdatorMvvmLight.Controller
{
    using System;
    using System.Net;
    using System.Threading.Tasks;

    /// <summary> Downloads the update found by the checker. </summary>
    public class UpdateDownloader
    {
        private UpdateData data;

        /// <summary> Initializes a new instance of the UpdateDownloader class. </summary>
        /// <param name="data"> The state of the update run.</param>
        public UpdateDownloader(UpdateData data)
        {
            this.data = data;
        }

        /// <summary> Downloads the update to the local update folder. </summary>
        /// <returns> True if downloaded, false if cancelled.</returns>
        public async Task<bool> Download()
        {
            try
            {
                this.data.DownloadFilePath = await this.data.Updator.Download(null);
            }
            catch (Exception ex) when (ex is OperationCanceledException || (ex as WebException)?.Status == WebExceptionStatus.RequestCanceled)
            {
                // cancelled by the user
                this.data.DownloadFilePath = string.Empty;
            }

            this.data.DownloadWasCancelled = string.IsNullOrEmpty(this.data.DownloadFilePath);
            return !this.data.DownloadWasCancelled;
        }
    }
}
