/*
 * Builds per-application folder paths of the form special folder\company\product\version under the
 * common application data, local application data and personal folders, and creates any that are
 * missing. An InitFolders overload must run first: it stores the company, product and version in
 * static properties, and createSpecialFolder reads them to build each path. The resulting paths
 * sit in static fields exposed through read-only properties, which return "" until initialization
 * succeeds. Exceptions raised inside the four-argument InitFolders are caught, their message is
 * stored in ErrorMessage, and the call returns false.
 */
using System;
using System.Reflection;
using System.IO;

namespace Ralvenor.Library
{
	/// <summary>
	/// Interface for application folders.
	/// Root folders are:
	/// CommonApplicationData = C:\Documents and Settings\All Users\Application Data\[CompanyName]\[ProductName]\[ProductVersion]
	/// LocalApplicationData = C:\Documents and Settings\[User]\Local Settings\Application Data\[CompanyName]\[ProductName]\[ProductVersion]
	/// UserApplicationData = C:\Documents and Settings\[User]\Personal\[CompanyName]\[ProductName]\[ProductVersion]
	/// </summary>
	/// <remarks>
	/// Call once the method InitFoldersDefault() 
	/// to initialize the application source tree
	/// get company- and product name from entry assembly and
	/// major / minor part of assembly version
	/// </remarks>
	public class RalvenorApplicationFolders
	{
		#region Public string -------------------------------------------------

		public static string CompanyName { get; set; }

		public static string ProductName { get; set; }

		public static string ProductVersion { get; set; }

		public static string ErrorMessage { get; set; }

		public static bool InitFoldersDefault()
		{
			Assembly assembly = Assembly.GetEntryAssembly();
			Version v = assembly.GetName().Version;
			AssemblyProductAttribute apa =
				(AssemblyProductAttribute)
				Attribute.GetCustomAttribute(assembly, typeof(AssemblyProductAttribute));

			AssemblyCompanyAttribute aca =
				(AssemblyCompanyAttribute)
				Attribute.GetCustomAttribute(assembly, typeof(AssemblyCompanyAttribute));

			return InitFolders(
				aca.Company,
				apa.Product,
				String.Format("{0}.{1}.0.0", v.Major, v.Minor));
		}

		public static bool InitFolders(string company, string productName, string productVersion)
		{
			return InitFolders(company, productName, productVersion, true);
		}

		/// <summary>
		/// Same as the three-argument overload, but with a fixed company name.
		/// </summary>
		public static bool InitFolders(string productName, string productVersion)
		{
			return InitFolders("Example Vendor Ltd", productName, productVersion, true);
		}

		public static bool InitFolders(string companyName, string productName, string productVersion, bool createCommonApplicationData)
		{
			bool retVal = false;
			try
			{
				// The name properties are assigned before any folder is built because
				// createSpecialFolder reads them to form each path.
				ErrorMessage = "";
				CompanyName = companyName;
				ProductName = productName;
				ProductVersion = productVersion;

				// C:\Documents and Settings\All Users\Application Data\[CompanyName]\[ProductName]\[ProductVersion]
				if (createCommonApplicationData)
				{
					// When createCommonApplicationData is false, this field keeps its previous
					// value, which is "" on the first call.
					folderCommonApplicationData = createFolderCommonApplicationData();
				}

				// C:\Documents and Settings\[User]\Local Settings\Application Data\[CompanyName]\[ProductName]\[ProductVersion]
				folderLocalApplicationData = createFolderLocalApplicationData();

				// C:\Documents and Settings\[User]\Personal\[CompanyName]\[ProductName]\[ProductVersion]
				folderUserApplicationData = createFolderUserApplicationData();

				// This is the folder of the assembly that contains this class, which is not
				// necessarily the entry assembly.
				folderExecutable = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				// Reached only when every step succeeded; if a later step throws, folders assigned
				// earlier keep their new paths.
				retVal = true;
			}
			catch (Exception e)
			{
				ErrorMessage = e.Message;
			}
			return retVal;
		}


		/// <summary>
		/// Only a file name with no folder. Before initialization ProductName is null, so the
		/// result is ".log".
		/// </summary>
		public static string LogFileName { get { return ProductName + ".log"; } }

		#endregion Public string

		#region Public path string --------------------------------------------

		// variables for paths
		private static string folderCommonApplicationData = "";
		private static string folderLocalApplicationData = "";
		private static string folderUserApplicationData = "";
		private static string folderExecutable = "";

		/// <summary>
		/// Return folder-path of "CommonApplicationData" directory.
		/// C:\Documents and Settings\All Users\Application Data\[CompanyName]\[ProductName]\[ProductVersion]
		/// </summary>
		public static string CommonApplicationData
		{
			get { return folderCommonApplicationData; }
		}

		/// <summary>
		/// Return folder-path of "LocalApplicationData" directory.
		/// C:\Documents and Settings\[User]\Local Settings\Application Data\[CompanyName]\[ProductName]\[ProductVersion]
		/// </summary>
		public static string LocalApplicationData
		{
			get { return folderLocalApplicationData; }
		}

		/// <summary>
		/// Return folder-path of "MyDocuments" directory.
		/// C:\Documents and Settings\[User]\Personal\[CompanyName]\[ProductName]\[ProductVersion]
		/// </summary>
		public static string UserApplicationData
		{
			get { return folderUserApplicationData; }
		}

		public static string Executable
		{
			get { return folderExecutable; }
		}
		#endregion Public path string

		#region Creation of and access to path strings ------------------------

		private static string createFolderCommonApplicationData()
		{
			return createSpecialFolder(Environment.SpecialFolder.CommonApplicationData);
		}

		private static string createFolderLocalApplicationData()
		{
			return createSpecialFolder(Environment.SpecialFolder.LocalApplicationData);
		}

		private static string createFolderUserApplicationData()
		{
			return createSpecialFolder(Environment.SpecialFolder.Personal);
		}

		private static string createSpecialFolder(Environment.SpecialFolder folder)
		{
			string specialFolderPath = Environment.GetFolderPath(folder);
			string appFolderPath = string.Format("{0}\\{1}\\{2}\\{3}", specialFolderPath, CompanyName, ProductName, ProductVersion);
			if (!Directory.Exists(appFolderPath))
			{
				Directory.CreateDirectory(appFolderPath);
			}
			return appFolderPath;
		}

		#endregion Creation of and access to path strings
	}
}
