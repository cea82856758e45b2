/*
 * Checks a web-hosted XML update listing for an entry that matches the running product. If one is
 * found, it records that entry's download URI, version and change history, can show a version
 * comparison dialog, and can download the file with a progress window. The ProcessUpdateInfo
 * overloads first set updateAppSource (the listing URL) and updateAppName (the entry name to
 * match), then call the parameterless ProcessUpdateInfo. That method fills NewVersion, UpdateUri,
 * ChangeHistFile and changeHistText. CompareToNewVersion and Download read those results, so a
 * successful ProcessUpdateInfo must come first; Download dereferences UpdateUri. The webClient
 * field is shared by the history fetches, Download, CancelUpdater and Dispose, which always act on
 * the most recently created client.
 */
namespace Ralvenor.Std.Libraries.Providers.Updator
{
    using System;
    using System.IO;
    using System.Net;
    using System.Reflection;
    using System.Threading.Tasks;
    using System.Xml;
    using Caliburn.Micro;
    using StringTables;
    using Ralvenor.Std.Libraries.Providers.License;
    using Ralvenor.Std.Libraries.Providers.Updator.ViewModels;

    /// <summary> Ralvenor Updator: manages updates to applications. </summary>
    public class RalvenorAppUpdator : IDisposable
    {
        /// <summary> The web info URL. </summary>
        public const string ConstWebInfoUrl = "http://www.vendor.example";

        /// <summary> URL of the update information. </summary>
        public const string ConstUpdateInfoUrl = "http://vendor.example/uploads/media/vendor-app-update-info.xml";

        /// <summary> URL of the product update information. </summary>
        public const string ConstProductUpdateInfoUrl = "http://vendor.example/uploads/media/updates/";

        // general downloading
        private Version newVersion;

        /// <summary>
        /// Taken from the matched listing entry; Download derives the local file name from its
        /// path.
        /// </summary>
        private Uri updateUri;

        /// <summary>
        /// Null when the matched entry has no such attribute, which switches ProcessUpdateInfo to
        /// deriving the history URL from UpdateUri.
        /// </summary>
        private string changeHistFile;

        /// <summary>
        /// Set while Download awaits a transfer, so a second call returns an empty string instead
        /// of starting another download.
        /// </summary>
        private bool isDownloadRunning;

        /// <summary>
        /// Replaced by every history fetch and every Download; CancelUpdater and Dispose only reach
        /// whichever client the field holds at that moment.
        /// </summary>
        private WebClient webClient;

        private string errorMessage;

        /// <summary>
        /// Used to show the version check dialog modally and the download progress window without
        /// blocking.
        /// </summary>
        private IWindowManager windowManager;

        private bool disposed;

        // product file and paths (for downloading on this basis)
        private string updateAppName = StringTable.GetString2();

        /// <summary>
        /// URL of the XML listing; one of the ProcessUpdateInfo overloads must set it before the
        /// parameterless one runs.
        /// </summary>
        private string updateAppSource = StringTable.GetString2();

        /// <summary>
        /// Full local path of the file being downloaded; Download returns it unless the download
        /// was cancelled.
        /// </summary>
        private string updateAppTarget = StringTable.GetString2();

        private string updateAppTargetDirectory = StringTable.GetString2();

        /// <summary>
        /// Text of the downloaded change history; it keeps its previous value when no history could
        /// be loaded.
        /// </summary>
        private string changeHistText = StringTable.GetString2();

        /// <summary> </summary>
        /// <value> The update version. </value>
        public Version NewVersion
        {
            get { return this.newVersion; }
            set { this.newVersion = value; }
        }

        /// <summary> </summary>
        /// <value> URI of the update. </value>
        public Uri UpdateUri
        {
            get { return this.updateUri; }
            set { this.updateUri = value; }
        }

        /// <summary> </summary>
        /// <value> The change hist file. </value>
        public string ChangeHistFile
        {
            get { return this.changeHistFile; }
            set { this.changeHistFile = value; }
        }

        /// <summary> </summary>
        /// <value> Message describing the error. </value>
        public string ErrorMessage
        {
            get { return this.errorMessage; }
            set { this.errorMessage = value; }
        }

        /// <summary> Initializes a new instance of the RalvenorAppUpdator class. </summary>
        /// <param name="windowManager"> The main window.</param>
        public RalvenorAppUpdator(IWindowManager windowManager)
        {
           this.windowManager = windowManager;
        }

        /// <summary> The delegate to close the related application instance.</summary>
        public delegate void ApplicationCloseDelegate();

        /// <summary> Opens the web to the company web-site. </summary>
        public void OpenWeb()
        {
            // open web
            System.Diagnostics.Process.Start(StringTable.GetString91());
        }

        /// <summary> Process the update info in default mode.</summary>
        /// <param name="license"> The license.</param>
        /// <returns> True if update present.</returns>
        public bool ProcessUpdateInfoDefault(RalvenorLicenseRunTime license)
        {
            // The default includes the company name in the entry name being matched.
            return this.ProcessUpdateInfoDefault(license, true);
        }

        /// <summary> Process the update info in default mode. </summary>
        /// <param name="license"> The license.</param>
        /// <param name="includeCompanyName"> True to include, false to exclude the company name.</param>
        /// <returns> True if update present.</returns>
        public bool ProcessUpdateInfoDefault(RalvenorLicenseRunTime license, bool includeCompanyName)
        {
            // get product name from running assembly.
            Assembly asm = Assembly.GetEntryAssembly();
            AssemblyName an = asm.GetName();

            // get version number from running assembly
            AssemblyFileVersionAttribute fileVersion = (AssemblyFileVersionAttribute)Attribute.GetCustomAttribute(asm, typeof(AssemblyFileVersionAttribute));

            // get product name from running assembly.
            AssemblyProductAttribute product = (AssemblyProductAttribute)Attribute.GetCustomAttribute(asm, typeof(AssemblyProductAttribute));

            // Product name and file version come from the entry assembly's attributes, and
            // functionality is the enum member name from ToString. The company is passed only when
            // requested; null selects the shorter name pattern.
            return this.ProcessUpdateInfo(product.Product, fileVersion.Version.ToString(), license.LicenseValue.Functionality.ToString(), includeCompanyName ? license.LicenseValue.Company : null);
        }

        /// <summary> Process the update info of a product version. </summary>
        /// <param name="product"> The product name.</param>
        /// <param name="fileVersion"> The file version.</param>
        /// <param name="functionality"> The licensed functionality.</param>
        /// <param name="company"> The company name; null or empty to exclude it.</param>
        /// <returns> True if update present.</returns>
        public bool ProcessUpdateInfo(string product, string fileVersion, string functionality, string company)
        {
            // remove stright away in string property
            this.updateAppSource = StringTable.GetString92() + product.Replace(StringTable.GetString93(), StringTable.GetString94()).ToLower() + StringTable.GetString95();
            if (!string.IsNullOrEmpty(company))
            {
                // With a company, four values fill the GetString96 pattern; without one,
                // GetString97 takes three. Both results are lowercased, so the listing's name
                // attributes must be lowercase to match the exact comparison.
                this.updateAppName = string.Format(StringTable.GetString96(), product, fileVersion, functionality, company).ToLower();
            }
            else
            {
                this.updateAppName = string.Format(StringTable.GetString97(), product, fileVersion, functionality).ToLower();
            }

            return this.ProcessUpdateInfo();

        }

        /// <summary> Process the update information. </summary>
        /// <param name="appName"> Name of the application.</param>
        /// <returns> True if update present.</returns>
        public bool ProcessUpdateInfo(string appName)
        {
            // Unlike the other overload, this one uses a fixed listing URL and does not lowercase
            // the name it builds.
            this.updateAppSource = StringTable.GetString98();
            this.updateAppName = StringTable.GetString99() + appName;
            return this.ProcessUpdateInfo();
        }

        /// <summary> Process the update information located on the web. </summary>
        /// <returns> True if update present.</returns>
        public bool ProcessUpdateInfo()
        {            
            // Relies on updateAppSource and updateAppName having already been set by one of the
            // overloads.
            bool isUpdatorAvailable = false;

            // create web request
            HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(this.updateAppSource);
            // The 5000 ms limit applies to getting the response.
            req.Timeout = 5000;
            
            // located version file
            HttpWebResponse res = null;
            XmlTextReader reader = null;
            
            try
            {
                // does the response
                res = (HttpWebResponse)req.GetResponse();

                // create XmlTextreader
                reader = new XmlTextReader(res.GetResponseStream());
                // With no resolver, the reader resolves no external resources referenced by the
                // listing.
                reader.XmlResolver = null;
                reader.MoveToContent();
                // Only a root element named by GetString100 is searched; any other root makes the
                // method return false.
                if (reader.NodeType == XmlNodeType.Element && reader.Name == StringTable.GetString100())
                {
                    // The loop stops after the first entry whose name matches, so later duplicates
                    // are ignored.
                    while (reader.Read() && !isUpdatorAvailable)
                    {
                        if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == StringTable.GetString101()))
                        {
                            if (reader.GetAttribute(StringTable.GetString102()) == this.updateAppName)
                            {
                                isUpdatorAvailable = true;
                                // The Uri and Version constructors throw on a missing or malformed
                                // attribute, and that exception reaches the caller through the
                                // rethrow below.
                                this.UpdateUri = new Uri(reader.GetAttribute(StringTable.GetString103()));
                                this.NewVersion = new Version(reader.GetAttribute(StringTable.GetString104()));
                                this.ChangeHistFile = reader.GetAttribute(StringTable.GetString105());
                            }
                        }
                    }

                    if (!isUpdatorAvailable)
                    {
                        // try again with the base (without brackets) - very cheap...
                        var updateAppNameAlternative = this.RemoveLicenseSpecifics(this.updateAppName);

                        if (updateAppNameAlternative != this.updateAppName)
                        {
                            // updateAppName keeps the shortened name after this point.
                            this.updateAppName = updateAppNameAlternative;

                            // The first reader and response are closed here because the finally
                            // block only closes the ones held when it runs.
                            if (reader != null)
                            {
                                reader.Close();
                            }

                            if (res != null)
                            {
                                res.Close();
                            }

                            // create web request
                            req = (HttpWebRequest)HttpWebRequest.Create(this.updateAppSource);
                            req.Timeout = 5000;

                            // located version file
                            res = (HttpWebResponse)req.GetResponse();

                            // create XmlTextreader
                            reader = new XmlTextReader(res.GetResponseStream());
                            reader.XmlResolver = null;
                            reader.MoveToContent();

                            while (reader.Read() && !isUpdatorAvailable)
                            {
                                if ((reader.NodeType == XmlNodeType.Element) && (reader.Name == StringTable.GetString101()))
                                {
                                    if (reader.GetAttribute(StringTable.GetString102()) == this.updateAppName)
                                    {
                                        isUpdatorAvailable = true;
                                        this.UpdateUri = new Uri(reader.GetAttribute(StringTable.GetString103()));
                                        this.NewVersion = new Version(reader.GetAttribute(StringTable.GetString104()));
                                        this.ChangeHistFile = reader.GetAttribute(StringTable.GetString105());
                                    }
                                }
                            }
                        }
                    }
                    
                    if (isUpdatorAvailable)
                    {
                        // load history information
                        string tempChangeHistUrl = StringTable.GetString2();
                        // When the entry names a history file, the URL is that name appended to
                        // the GetString92 prefix. The file is saved to a temporary GetString106
                        // file in the local update directory, read and deleted, and any error
                        // leaves changeHistText unchanged.
                        if (this.ChangeHistFile != null)
                        {
                            try
                            {
                                // load from file
                                tempChangeHistUrl = StringTable.GetString92() + this.ChangeHistFile;
                                this.webClient = new WebClient();
                                string histFile = Path.Combine(this.GetLocalUpdateDirName(), StringTable.GetString106());
                                this.webClient.DownloadFile(tempChangeHistUrl, histFile);
                                using (TextReader tr = new StreamReader(histFile))
                                {
                                    this.changeHistText = tr.ReadToEnd();
                                }

                                // delete temp file
                                File.Delete(histFile);
                            }
                            catch
                            {
                                // ignore errors whilst locating the history file
                            }
                        }
                        else
                        {
                            // alt: in the uploaded case history is help in the same server dir: create file and load it
                            if (this.UpdateUri.AbsoluteUri.Length > 23)
                            {
                                try
                                {
                                    // Cuts the last four characters from the update URI and
                                    // appends GetString107. Example: ".../pkg.zip" loses ".zip"
                                    // and becomes ".../pkg" plus that suffix.
                                    tempChangeHistUrl = this.UpdateUri.AbsoluteUri.Substring(0, this.UpdateUri.AbsoluteUri.Length - 4) + StringTable.GetString107();
                                    this.webClient = new WebClient();
                                    string histFile = Path.Combine(this.GetLocalUpdateDirName(), StringTable.GetString106());
                                    this.webClient.DownloadFile(tempChangeHistUrl, histFile);
                                    using (TextReader tr = new StreamReader(histFile))
                                    {
                                        this.changeHistText = tr.ReadToEnd();
                                    }

                                    // delete temp file
                                    File.Delete(histFile);
                                }
                                catch
                                {
                                    // ignore errors whilst locating the history file
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // Request, XML or parsing errors propagate to the caller, while the finally block
                // still closes the reader and response.
                throw;
            }
            finally
            {
                // clean up
                if (reader != null)
                {
                    reader.Close();
                }

                if (res != null)
                {
                    res.Close();
                }
            }

            return isUpdatorAvailable;
        }

        /// <summary>
        /// If the name passes the GetString108 suffix check, it is split on both brackets. Example:
        /// "tool 1.2(full)" splits into "tool 1.2" and "full", and the first part is returned. Any
        /// name giving other than two pieces comes back unchanged. A space before "(" stays at the
        /// end of the result.
        /// </summary>
        private string RemoveLicenseSpecifics(string productName)
        {
            if (!productName.EndsWith(StringTable.GetString108()))
            {
                return productName;
            }

            string[] split = productName.Split(new char[] { '(', ')' }, StringSplitOptions.RemoveEmptyEntries);

            if (split.Length != 2)
            {
                return productName;
            }

            return split[0];
        }
        
        /// <summary> Compare to new software version. </summary>
        /// <param name="currentAssembly"> The current assembly.</param>
        /// <returns> The compare to new version.</returns>
        public bool? CompareToNewVersion(Assembly currentAssembly)
        {
            Version currentApplication = new Version(((AssemblyFileVersionAttribute)Attribute.GetCustomAttribute(currentAssembly, typeof(System.Reflection.AssemblyFileVersionAttribute))).Version);
            return this.windowManager.ShowDialog(this.GetVersionCheck(currentApplication));
        }

        /// <summary> Gets the view model comparing a version to the new software version. </summary>
        /// <param name="currentApplication"> The current version.</param>
        /// <returns> The version check view model.</returns>
        public VersionCheckViewModel GetVersionCheck(Version currentApplication)
        {
            VersionCheckViewModel result = new VersionCheckViewModel();
            result.CurrentVersionInfo = currentApplication.ToString();
            // NewVersion is null when no matching entry was found, and the GetString109 text is
            // shown instead.
            if (this.NewVersion != null)
            {
                result.NewVersionInfo = this.NewVersion.ToString();
            }
            else
            {
                result.NewVersionInfo = StringTable.GetString109();
            }

            // Must come before the VersionCompareResult assignment, whose setter replaces
            // ChangedText whenever the current version is not older.
            result.ChangedText = this.changeHistText;

            result.VersionCompareResult = currentApplication.CompareTo(this.NewVersion);

            return result;
        }

        /// <summary> Cancels the updater. </summary>
        public void CancelUpdater()
        {
            // Only a client that is currently busy is cancelled; otherwise nothing happens.
            if (this.webClient != null)
            {
                if (this.webClient.IsBusy)
                {
                    this.webClient.CancelAsync();
                }
            }
        }

        /// <summary> Download the update. </summary>
        /// <param name="downloadDestinationPath"> Full pathname of the download destination file.</param>
        /// <returns> String of pathname of file. Empty if cancelled (at least no file created).</returns>
        public async Task<string> Download(string downloadDestinationPath)
        {
            string result = string.Empty;

            // --- Download new version...
            // resolve directory
            if (String.IsNullOrEmpty(downloadDestinationPath))
            {
                // An empty or null path falls back to the per-user update directory.
                this.updateAppTargetDirectory = this.GetLocalUpdateDirName();
            }
            else
            {
                this.updateAppTargetDirectory = downloadDestinationPath;
            }

            if (!Directory.Exists(this.updateAppTargetDirectory))
            {
                Directory.CreateDirectory(this.updateAppTargetDirectory);
            }

            //start downloading
            if (!this.isDownloadRunning)
            {
                // A call made while another download is running skips this whole block and returns
                // an empty string.
                this.isDownloadRunning = true;

                // populate filename (last part of URL)
                string filename = Path.GetFileName(this.UpdateUri.AbsolutePath);

                // set the fully qualified filename
                this.updateAppTarget = Path.Combine(this.updateAppTargetDirectory, filename);

                //pass the address of the file to the local file where we want to save the file
                this.webClient = new WebClient();

                // handle download
                DownloadProgressViewModel downloadProgress = new DownloadProgressViewModel(this.webClient, filename);
                // The window is shown without blocking; the view model subscribed to this client's
                // progress and completion events in its constructor.
                this.windowManager.ShowWindow(downloadProgress);

                // this call waits until the file is downloaded
                try
                {
                    // Completes once the file is written. A failure is rethrown here after the
                    // progress window has closed itself, and the finally block still clears the
                    // running flag so a later call can download again.
                    await downloadProgress.StartDownloadAsync(this.UpdateUri, this.updateAppTarget);
                }
                finally
                {
                    // ended, cancelled or failed: a later call may download again
                    this.isDownloadRunning = false;
                }

                // IsCancelled is set from the client's completion event, and only a download that
                // was not cancelled returns its path.
                if (!downloadProgress.IsCancelled)
                {
                    result = this.updateAppTarget;
                }
                
                // done...
                downloadProgress.TryClose();
                downloadProgress = null;
            }

            return result;
        }

        /// <summary>Gets local update directory name.</summary>
        /// <returns>The local update directory name.</returns>
        private string GetLocalUpdateDirName()
        {
            // local user app data ...
            string updateDirName = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            // add extra path...
            updateDirName = Path.Combine(updateDirName, StringTable.GetString110());

            // create if necessary...
            if (!Directory.Exists(updateDirName))
            {
                // Created on demand, so callers can write into the returned path straight away.
                Directory.CreateDirectory(updateDirName);
            }

            // Serves both as the default download directory and as the location of the temporary
            // change history file.
            return updateDirName;
        }

        /// <summary> Releases the unmanaged resources used by the FileDownloader and
        /// optionally releases the managed resources. </summary>
        /// <param name="disposing"> true to release both managed and unmanaged resources;
        ///  false to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // Only the client currently held in the field is disposed.
                    if (this.webClient != null)
                    {
                        this.webClient.Dispose();
                    }
                }
            }

            // The flag is set on every call, so repeated Dispose calls do nothing further.
            this.disposed = true;
        }

        /// <summary> Releases the unmanaged resources used by the FileDownloader and 
        /// optionally releases the managed resources (dispose).</summary>
        public void Dispose()
        {
            // Dispose of unmanaged resources.
            this.Dispose(true);

            // Suppress finalization.
            GC.SuppressFinalize(this);
        }
    }
}
