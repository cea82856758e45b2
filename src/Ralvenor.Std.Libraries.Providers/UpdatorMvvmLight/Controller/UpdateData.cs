namespace Ralvenor.Std.Libraries.Providers.UpdatorMvvmLight.Controller
{
    using System;
    using Ralvenor.Std.Libraries.Providers.Updator;

    /// <summary> The state of one update run, shared by checker, downloader and user interface. </summary>
    public class UpdateData
    {
        /// <summary> Initializes a new instance of the UpdateData class. </summary>
        public UpdateData()
        {
            this.Views = new ControlWindowManager();
            this.Updator = new RalvenorAppUpdator(this.Views);
        }

        /// <summary> Gets or sets a value indicating whether the download was cancelled. </summary>
        public bool DownloadWasCancelled { get; set; }

        /// <summary> Gets or sets the full path of the downloaded file. </summary>
        public string DownloadFilePath { get; set; }

        /// <summary> Gets the updator that checks and downloads. </summary>
        internal RalvenorAppUpdator Updator { get; private set; }

        /// <summary> Gets the window manager that shows the updator's views in the user interface's controls. </summary>
        internal ControlWindowManager Views { get; private set; }

        /// <summary> Gets or sets the version of the running product. </summary>
        internal Version CurrentVersion { get; set; }
    }
}
