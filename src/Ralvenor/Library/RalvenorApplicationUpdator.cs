/*
 * Checks an online update list for the running application and installs a newer version. One of
 * the ProcessUpdateInfo methods first sets the list address and the entry name, then reads the XML
 * list and fills UpdateUri, NewVersion, ChangeHistFile and the change text. CompareToNewVersion
 * and DownloadAndInstall rely on those values, so they come after a successful check.
 * DownloadAndInstall downloads in the background with a progress form, and its completion handler
 * starts the installer and raises ApplicationCloser.
 */
using System;
using System.Linq;
using System.Xml;
using System.Net;
using System.Reflection;
using System.IO;
using System.Diagnostics;
using System.ComponentModel;
using System.Windows.Forms;
using Ralvenor.Std.Libraries.Providers.License;

namespace Ralvenor.Library
{
	public class RalvenorApplicationUpdator
	{
		public const string ConstWebInfoUrl = "http://www.vendor.example";
		public const string ConstUpdateInfoUrl = "http://vendor.example/uploads/media/vendor-app-update-info.xml";
		public const string ConstProductUpdateInfoUrl = "http://vendor.example/uploads/media/updates/";

		#region Events --------------------------------------------------------

		public enum AppEnvironment { Forms, Wpf }

		public delegate void ApplicationCloseDelegate();
		/// <summary>
		/// Raised after the installer process has started, so the host can shut the application
		/// down.
		/// </summary>
		public event ApplicationCloseDelegate ApplicationCloser;

		#endregion Events

		#region Private Fields ------------------------------------------------
		private string applicationName = "";
		private string applicationXmlUrl = "";
		private string updateFileName = "";
		private string updateSavePath = "";
		private RalvenorApplicationUpdatorProgressForm formProgress;
		/// <summary>
		/// Set while an asynchronous download runs; DownloadAndInstall starts nothing new while it
		/// is set.
		/// </summary>
		private bool downloadRunning;
		/// <summary>
		/// Holds the change text shown by CompareToNewVersion; it stays empty when no change file
		/// could be read.
		/// </summary>
		private string changeInfoTxt = "";
		/// <summary>
		/// Holds the most recent client, either from the change-file download or from the update
		/// download, for CancelUpdater.
		/// </summary>
		private WebClient webClient;
		#endregion Private Fields

		#region Public Properties ---------------------------------------------
		public Version NewVersion { 
			get; 
			set; 
		}

		public Uri UpdateUri { 
			get; 
			set; 
		}

		public string ChangeHistFile { 
			get; 
			set;
		}

		public string ErrorMessage { 
			get; 
			set; 
		}
		#endregion Public Properties

		#region Public void---------------------------------------------------

		public void OpenWeb()
		{
			Process.Start(ConstWebInfoUrl);
		}

		/// <summary>
		/// Builds the application name from product name and version
		/// of the entry assembly and the license, including the company name,
		/// and looks for update information
		/// </summary>
		/// <param name="license">RalvenorLicenseRunTime license object to get the functionality</param>
		/// <returns>True if an update information was found</returns>
		public bool ProcessUpdateInfoDefault(RalvenorLicenseRunTime license)
		{
			return ProcessUpdateInfoDefault(license, true);
		}
			
		/// <summary>
		/// Builds the application name from product name and version
		/// of the entry assembly and the license,
		/// and looks for update information
		/// </summary>
		/// <param name="license">RalvenorLicenseRunTime license object to get the functionality</param>
		/// <param name="includeCompanyName">Include the company name in the search string</param>
		/// <returns>True if an update information was found</returns>
		public bool ProcessUpdateInfoDefault(RalvenorLicenseRunTime license, bool includeCompanyName)
		{

			Assembly assembly = Assembly.GetEntryAssembly();
			Version v = assembly.GetName().Version;
			AssemblyProductAttribute apa =
				(AssemblyProductAttribute)
				Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute));

			// The product name with spaces replaced by hyphens and lower-cased names the list
			// file, e.g. product "M Bus Terminal" gives "m-bus-terminal.xml".
			applicationXmlUrl = ConstProductUpdateInfoUrl + apa.Product.Replace(" ", "-").ToLower() + ".xml";

			if (includeCompanyName)
			{
				applicationName = String.Format("ralvenor-{0}-{1}-{2}({3})", apa.Product, v.ToString(), license.LicenseValue.Functionality, license.LicenseValue.Company).ToLower();
			}
			else
			{
				applicationName = String.Format("ralvenor-{0}-{1}-{2}", apa.Product, v.ToString(), license.LicenseValue.Functionality).ToLower();
			}
			return ProcessUpdateInfo();
		}

		public bool ProcessUpdateInfo(string appName)
		{
			applicationXmlUrl = ConstUpdateInfoUrl;
			// Unlike the default names, this one is not lower-cased, and the list lookup compares
			// names case-sensitively.
			applicationName = "RALVENOR-" + appName;
			return ProcessUpdateInfo();
		}

		/// <summary>
		/// Reads the update information list and looks for this application
		/// </summary>
		/// <returns>True if an update information was found</returns>
		public bool ProcessUpdateInfo()
		{
			bool retVal = false;
			HttpWebResponse httpWebResponse = null;
			XmlTextReader xmlTextReader = null;
			HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(applicationXmlUrl);
			// The timeout is in milliseconds, so each request waits at most 5 seconds for a
			// response.
			httpWebRequest.Timeout = 5000;

			try
			{
				httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
				xmlTextReader = new XmlTextReader(httpWebResponse.GetResponseStream());
				xmlTextReader.XmlResolver = null;
				xmlTextReader.MoveToContent();

				// The list must have a root element named applications; entries are app elements
				// with name, url, version and an optional hist attribute.
				if (xmlTextReader.NodeType == XmlNodeType.Element && xmlTextReader.Name == "applications")
				{
					// Stops at the first app whose name equals applicationName exactly; a match
					// without url or version makes the Uri or Version constructor throw, which
					// ends the method.
					while (xmlTextReader.Read() && !retVal)
					{
						if (xmlTextReader.NodeType == XmlNodeType.Element && xmlTextReader.Name == "app" && xmlTextReader.GetAttribute("name") == applicationName)
						{
							retVal = true;
							UpdateUri = new Uri(xmlTextReader.GetAttribute("url"));
							NewVersion = new Version(xmlTextReader.GetAttribute("version"));
							ChangeHistFile = xmlTextReader.GetAttribute("hist");
						}
					}
					if (!retVal)
					{
						string appNameWithoutCompany = this.remmoveCompanyNameFromApplicationName(applicationName);
						if (appNameWithoutCompany != applicationName)
						{
							applicationName = appNameWithoutCompany;
							if (xmlTextReader != null)
							{
								xmlTextReader.Close();
							}
							if (httpWebResponse != null)
							{
								httpWebResponse.Close();
							}
							// The reader is forward-only and already at the end of the list, so
							// the second search fetches the list again.
							httpWebRequest = (HttpWebRequest)WebRequest.Create(applicationXmlUrl);
							httpWebRequest.Timeout = 5000;
							httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
							xmlTextReader = new XmlTextReader(httpWebResponse.GetResponseStream());
							xmlTextReader.XmlResolver = null;
							xmlTextReader.MoveToContent();
							while (xmlTextReader.Read() && !retVal)
							{
								if (xmlTextReader.NodeType == XmlNodeType.Element && xmlTextReader.Name == "app" && xmlTextReader.GetAttribute("name") == applicationName)
								{
									retVal = true;
									UpdateUri = new Uri(xmlTextReader.GetAttribute("url"));
									NewVersion = new Version(xmlTextReader.GetAttribute("version"));
									ChangeHistFile = xmlTextReader.GetAttribute("hist");
								}
							}
						}
					}
					if (retVal)
					{
						string changeHistUrl = "";
						// The change text comes from hist relative to the product update folder,
						// or else from the update address with its last four characters replaced
						// by ".txt".
						if (ChangeHistFile != null)
						{
							try
							{
								changeHistUrl = ConstProductUpdateInfoUrl + ChangeHistFile;
								webClient = new WebClient();
								// The file goes to a fixed temporary name, is read whole and
								// deleted; any failure is swallowed and changeInfoTxt keeps its
								// previous value.
								string tempFileLocation = Path.Combine(getDefaultDownloadPath(), "vendor-app-update-info.txt");
								webClient.DownloadFile(changeHistUrl, tempFileLocation);
								using (TextReader tr = new StreamReader(tempFileLocation))
								{
									changeInfoTxt = tr.ReadToEnd();
								}
								System.IO.File.Delete(tempFileLocation);
							}
							catch
							{
								/* do not show an error message here */
							}
						}
						else
						{
							if (UpdateUri.AbsoluteUri.Length > 23)
							{
								try
								{
									// E.g. an update address ending in "setup.exe" gives one
									// ending in "setup.txt".
									changeHistUrl = UpdateUri.AbsoluteUri.Substring(0, UpdateUri.AbsoluteUri.Length - 4) + ".txt";
									webClient = new WebClient();
									string tempFileLocation = Path.Combine(getDefaultDownloadPath(), "vendor-app-update-info.txt");
									webClient.DownloadFile(changeHistUrl, tempFileLocation);
									using (TextReader tr = new StreamReader(tempFileLocation))
									{
										changeInfoTxt = tr.ReadToEnd();
									}
									System.IO.File.Delete(tempFileLocation);
								}
								catch
								{
									/* do not show an error message here */
								}
							}
						}
					}
					else
					{
						// After this message the method returns false.
						MessageBox.Show(String.Format("No update information found for application {0}", this.applicationName), "Check for update", MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
				}
				else
				{
					MessageBox.Show(String.Format("No update information found for application {0}", this.applicationName), "Check for update", MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				// Closing here covers success, exceptions and the reader and response of the
				// retry.
				if (xmlTextReader != null)
				{
					xmlTextReader.Close();
				}
				if (httpWebResponse != null)
				{
					httpWebResponse.Close();
				}
			}
			return retVal;
		}

		private string remmoveCompanyNameFromApplicationName(string appName)
		{
			// Only a name ending in ")" with exactly two non-empty parts around the parentheses is
			// shortened; anything else, such as a second pair of parentheses, comes back unchanged
			// and so skips the retry.
			if (!appName.EndsWith(")")) { return appName; }
			string[] split = appName.Split(new char[] { '(', ')' }, StringSplitOptions.RemoveEmptyEntries);
			if (split.Length != 2) return appName;
			return split[0];
		}

		/// <summary>
		/// Asks whether to update when the given assembly's version is lower than NewVersion and
		/// returns true only for Yes; otherwise it shows an up-to-date message and returns false.
		/// With NewVersion null, Version.CompareTo returns a positive value, so the up-to-date
		/// message appears.
		/// </summary>
		public bool CompareToNewVersion(Assembly currentAssembly)
		{
			Version CurrentVersion = currentAssembly.GetName().Version;
			if (CurrentVersion.CompareTo(NewVersion) < 0)
			{
				string newVersionInfo = String.Format("New version '{0}' detected for application '{1}'.", this.NewVersion.ToString(), this.applicationName);
				RalvenorApplicationUpdatorNewVersionForm updatedForm = new RalvenorApplicationUpdatorNewVersionForm();
				updatedForm.NewVersionInfo = newVersionInfo;
				updatedForm.NewChangeInfo = this.changeInfoTxt;
				return (DialogResult.Yes == updatedForm.ShowDialog());
			}

			MessageBox.Show(String.Format("This {0} version '{1}' is up to date.\nNo action required.",
				applicationName, CurrentVersion.ToString()), "Check for update",
				MessageBoxButtons.OK, MessageBoxIcon.Information);

			return false;
		}

		public void CancelUpdater()
		{
			// Only an asynchronous transfer reports IsBusy; the change-file download is
			// synchronous.
			if (webClient != null && webClient.IsBusy)
				webClient.CancelAsync();
		}

		/// <summary>
		/// Downloads the update file and asks to install it when the download is complete.
		/// The default download path is "%LocalApplicationData%\Temp"
		/// (<see cref="Environment.SpecialFolder">.LocalApplicationData</see>)
		/// </summary>
		/// <param name="downloadDestinationPath">If empty, "%LocalApplicationData%\Temp" is used</param>
		/// <param name="appEnvironment">The environment using this method</param>
		public void DownloadAndInstall(
			String downloadDestinationPath,
			AppEnvironment appEnvironment
			)
		{
			if (String.IsNullOrEmpty(downloadDestinationPath))
			{
				updateSavePath = getDefaultDownloadPath();
			}
			else
			{
				updateSavePath = downloadDestinationPath;
			}
			// The target folder is created if needed, even when a download is already running.
			if (!Directory.Exists(updateSavePath))
			{
				Directory.CreateDirectory(updateSavePath);
			}

			if (!this.downloadRunning)
			{
				this.downloadRunning = true;
				// Takes the last path segment of the update address, e.g. ".../updates/setup.exe"
				// gives "setup.exe".
				string fileNameFromURI = Path.GetFileName(this.UpdateUri.AbsolutePath);
				this.updateFileName = Path.Combine(updateSavePath, fileNameFromURI);
				formProgress = new RalvenorApplicationUpdatorProgressForm();
				formProgress.PercentProgress = 0;
				formProgress.FileNameInfo = fileNameFromURI;

				webClient = new WebClient();
				webClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(wc_DownloadProgressChanged);
				webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(wc_DownloadFileCompleted);

				formProgress.Show();
				// appEnvironment travels as the user token and comes back as e.UserState in the
				// completion handler. WebClient raises its progress and completion events through
				// the synchronization context of the calling thread, so starting from the UI
				// thread lets the handlers update the form.
				webClient.DownloadFileAsync(this.UpdateUri, updateFileName, appEnvironment);
			}
		}

		/// <summary>
		/// Returns the Temp folder under the user's local application data and creates it if it is
		/// missing.
		/// </summary>
		private string getDefaultDownloadPath()
		{
			string defaultDownloadPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Temp");
			if (!Directory.Exists(defaultDownloadPath))
			{
				Directory.CreateDirectory(defaultDownloadPath);
			}
			return defaultDownloadPath;
		}

		private void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
		{
			// Cleared first, so another download can start even when this one failed.
			this.downloadRunning = false;
			this.formProgress.Close();
			formProgress = null;
			AppEnvironment environment = (AppEnvironment)e.UserState;

			if (e.Error != null)
			{
				MessageBox.Show(String.Format("Error downloading file: {0}", e.Error.Message), "Check for update", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			string downloadQuestion = String.Format("Update is ready for installation\nIf you choose 'Yes', this application will be closed.\nInstall the new version ({0})?", this.NewVersion.ToString());

			if (DialogResult.Yes == MessageBox.Show(downloadQuestion, "Check for update", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
			{

				System.Diagnostics.Process prc = new System.Diagnostics.Process();
				prc.StartInfo = new System.Diagnostics.ProcessStartInfo();

				prc.StartInfo.FileName = this.updateFileName;
				// The runas verb starts the installer with a request for elevated rights.
				prc.StartInfo.Verb = "runas";
				prc.Start();

				// Raised only after Start returns; without a handler the application stays open.
				if (this.ApplicationCloser != null)
				{
					this.ApplicationCloser();
				}
			}
		}

		private void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
		{
			formProgress.PercentProgress = e.ProgressPercentage;
		}
		#endregion Public void ------------------------------------------------
	}
}
