/*
 * Loads and saves application settings as plain "key=value" lines in a .conf file, acting as a
 * .NET settings provider. Before Initialize runs, SetFolderLocalApplicationData must be called,
 * because Initialize builds the default file path from that shared static folder;
 * SetConfigurationFile can then replace the path. GetPropertyValues reads the whole file into a
 * dictionary that stays with the instance and adds defaults for missing settings.
 * SetPropertyValues merges the changed values into that same dictionary and rewrites the file, so
 * it depends on a load having run first. Both are locked on the instance, so a load and a save
 * never overlap.
 */
using System.Configuration;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System;

namespace Ralvenor.Library
{
	/// <summary>
	/// Changes to the settings are written to a file when they are saved.
	/// The file is stored in the folder set by <see cref="SetFolderLocalApplicationData"/>
	/// or in the file set by <see cref="SetConfigurationFile"/>.
	/// 
	/// For every setting there is a simple String with Format "Key=Value".
	/// </summary>
	[SettingsProvider(typeof(ConfProfileProvider))]
	public sealed class ConfProfileProvider : SettingsProvider
	{
		/// <summary>
		/// The extension is added by SetConfigurationFile and used in both default file names.
		/// </summary>
		public const string ConstExtension = ".conf";
		/// <summary>
		/// Holds every key read from the file plus defaults added during a load; it is null until
		/// GetPropertyValues first runs.
		/// </summary>
		Dictionary<string, string> confFileDictionary;
		string configFile;
		string applicationName;

		/// <summary>
		/// Gets default conf file name with path ( path format ".\" + name + ".conf")
		/// </summary>
		/// <returns>File name</returns>
		public static string GetDefaultConfFileName()
		{
			// Splitting on quotes takes the program path from a quoted command line:
			// "C:\x\Tool.exe" -v becomes an empty string, C:\x\Tool.exe and " -v", so element 1
			// yields ".\Tool.exe.conf"; without quotes the fallback name is kept.
			string[] stCommandLine = Environment.CommandLine.Split('"');
			string fileName = ".\\Unknown.conf";
			if (stCommandLine.Length > 1)
			{
				fileName = ".\\" + Path.GetFileName(stCommandLine[1]) + ConstExtension;
			}
			return fileName;
		}
		
		/// <summary>
		/// Static and shared by all instances; GetFullDefaultConfFileName combines it with a fixed
		/// file name, so it has to be set before Initialize.
		/// </summary>
		static string folderLocalApplicationData;
		public static string GetFullDefaultConfFileName()
		{
			string fileName = "Unknown.conf";
			return Path.GetFullPath(Path.Combine(folderLocalApplicationData, fileName));
		}

		/// <summary>
		/// Change folder-name for finding the right configuration-file.
		/// </summary>
		/// <param name="folder">Folder-Name.</param>
		public static void SetFolderLocalApplicationData(string folder)
		{
			folderLocalApplicationData = folder;
		}

		/// <summary>
		/// Gets file name of current conf.file with full path
		/// </summary>
		public string CurrentConfFilePathName
		{
			get { return configFile; }
		}

		#region Initialize

		/// <summary>
		/// Initialize the settings-provider with the default configuration-file ( see <see cref="GetFullDefaultConfFileName"/> )
		/// </summary>
		/// <param name="name">Name</param>
		/// <param name="config">param is not used</param>
		public override void Initialize(string name, NameValueCollection config)
		{
			// A null or empty name is replaced so the base initializer always receives a usable
			// provider name.
			if (name == null || name.Length == 0) { name = "ConfProfileProvider"; }
			base.Initialize(name, config);
			configFile = GetFullDefaultConfFileName();
		}


		/// <summary>
		/// Change conf file name
		/// </summary>
		/// <param name="configFileName">File name</param>
		public void SetConfigurationFile(string configFileName)
		{
			if (String.IsNullOrEmpty(configFileName)) return;
			// The comparison is case-sensitive: "user" becomes "user.conf", "a.conf" is kept as it
			// is, and "a.CONF" becomes "a.CONF.conf".
			if (Path.GetExtension(configFileName) != ConstExtension)
			{
				this.configFile = configFileName + ConstExtension;
			}
			else
			{
				this.configFile = configFileName;
			}
		}

		#endregion Initialize

		#region ApplicationName

		/// <summary>
		/// This method uses no functionality.
		/// </summary>
		public override string ApplicationName
		{
			get
			{
				return applicationName;
			}
			set
			{
				applicationName = value;
			}
		}
		#endregion ApplicationName

		#region GetPropertyValues

		/// <summary>
		/// Get all values from proper conf-file
		/// </summary>
		/// <param name="context">param is not used</param>
		/// <param name="collection">sall properties</param>
		/// <returns>SettingsPropertyValueCollection with values</returns>
		public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection)
		{
			lock (this)
			{
				// fill configuration-dictionary from file
				confFileDictionary = new Dictionary<string, string>();

				StreamReader sr = null;
				try
				{
					// Creates an empty file when none exists so the reader below can open it. If
					// creating it fails, the error is ignored here and the StreamReader
					// constructor throws instead.
					if (!File.Exists(configFile))
					{
						FileStream f = new FileStream(configFile, FileMode.Create, FileAccess.Write, FileShare.None);
						f.Close();
					}
				}
				catch
				{
					// do nothing, still no configfile is found...
				}

				sr = new StreamReader(configFile);
				string line = string.Empty;
				while (line != null)
				{
					line = sr.ReadLine();
					if (line == null) break;
					// Requiring pos > 0 skips lines without '=' and lines that start with '='.
					// Only the first '=' splits the line, so "a=b=c" gives key "a" with value
					// "b=c", and "a=" gives an empty value. A repeated key makes Add throw, and
					// that exception is not caught.
					int pos = line.IndexOf('=', 0);
					if (pos > 0)
					{
						string key = line.Substring(0, pos);
						string value = "";
						if (line.Length > pos + 1) value = line.Substring(pos + 1);
						confFileDictionary.Add(key, value);
					}
				}
				sr.Close();

				// go through each property...
				SettingsPropertyValueCollection propertyValues = new SettingsPropertyValueCollection();
				foreach (SettingsProperty setting in collection)
				{
					SettingsPropertyValue value = new SettingsPropertyValue(setting);
					value.IsDirty = false;
					// The dictionary indexer throws for a missing key, and the catch uses that to
					// add the setting's default value as a string, or null when there is no
					// default. The added entry is then written back by the next save.
					try
					{
						// if found in ini-file
						value.SerializedValue = confFileDictionary[setting.Name];
					}
					catch (Exception)
					{
						// if not found in ini-file, set default value...
						confFileDictionary.Add(setting.Name, setting.DefaultValue?.ToString());
						try
						{
							// if found in ini-file
							value.SerializedValue = confFileDictionary[setting.Name];
						}
						catch (Exception e)
						{
							throw new ConfigurationErrorsException("Key not found!", e);
						}
					}
					propertyValues.Add(value);
				}
				return propertyValues;
			}
		}
		#endregion GetPropertyValues

		#region SetPropertyValues

		/// <summary>
		/// This is used for saving settings to the ini-file
		/// </summary>
		/// <param name="context">param is not used</param>
		/// <param name="collection">Properties</param>
		public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection)
		{
			// Reuses the dictionary filled by the last GetPropertyValues; the indexer adds new
			// keys and replaces existing ones. A value whose SerializedValue is not a string, or a
			// save before any load, throws, and that exception is rethrown as
			// ConfigurationErrorsException.
			lock (this)
			{
				foreach (SettingsPropertyValue value in collection)
				{
					try
					{
						confFileDictionary[value.Name] = (string)value.SerializedValue;
					}
					catch (Exception e)
					{
						throw new ConfigurationErrorsException("Key not found!", e);
					}
				}

				StreamWriter sw = null;
				try
				{
					// The file is truncated and rewritten from the whole dictionary, so keys read
					// from the file but absent from this collection are kept. Write errors are
					// ignored, and the finally block still closes the writer.
					sw = new StreamWriter(configFile);
					foreach (KeyValuePair<string, string> entry in confFileDictionary)
					{
						sw.WriteLine("{0}={1}", entry.Key, entry.Value);
					}
				}
				catch
				{
					// do nothing
				}
				finally
				{
					if (sw != null)
						sw.Close();
				}
			}
		}
		#endregion SetPropertyValues

	} // class
}
