/*
 * Holds VDR header definitions read from an XML file, supports lookup by device number, adding,
 * deleting by header ID, and saving back to XML. The file is read once in the constructor; a
 * missing or unreadable file yields a single header built from the default constants below.
 * Changes stay in memory until Save, which copies the old file to a backup before rewriting it
 * with headers sorted by header ID.
 */
using MBusTerminal.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace MBusTerminal.ModelAccess
{
	/// <summary>
	/// Repository class to handle MBus access for slave VDR header data
	/// </summary>
	public class VDRHeaderDefinitionRepository
	{
		/// <summary>
		/// Relative path, resolved against the process's current directory when the file is opened.
		/// </summary>
		public const string ConstSlaveHeaderDataFilename = @".\data\slave_header_data.xml";

		/// <summary>
		/// Field values for the fallback header built by getDefaultHeader when the definition file
		/// is missing or cannot be parsed.
		/// </summary>
		private const string defaultIdentNumber = "12345678";
		private const string defaultFabNumber = "00000000";
		private const string defaultManufacturer = "TST";
		private const string defaultVersion = "1";
		private const string defaultAccessNo = "-1";
		private const string defaultDeviceType = "0";

		private const string defaultDeviceState = "StatusNoError";
		private const string defaultDeviceSignature = "NoEncryption";

		/// <summary>
		/// The list behind every query; assigned once in the constructor and changed afterwards
		/// only by Add and Delete.
		/// </summary>
		private readonly System.Collections.Generic.List<VDRHeader> vdrHeaderList;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="vdrHeaderDefinitionFilePathName">VDR header definition data file</param>
		public VDRHeaderDefinitionRepository(string vdrHeaderDefinitionFilePathName)
		{
			// Construction does synchronous file I/O; a missing or malformed file does not throw
			// but yields the one default header.
			this.vdrHeaderList = loadVDRHeader(vdrHeaderDefinitionFilePathName);
		}

		/// <summary>
		/// Returns a list of existing VDR headers
		/// </summary>
		/// <returns>list of existing headers</returns>
		public List<VDRHeader> GetVDRHeaderList()
		{
			// Returns a new list, so adding to or removing from the result leaves the repository's
			// own list unchanged.
			return new List<VDRHeader>(vdrHeaderList);
		}

		/// <summary>
		/// Returns the first VDR header with the given device number
		/// </summary>
		/// <returns>found header or null</returns>
		public VDRHeader FindVDRHeader(string id)
		{
			if (this.vdrHeaderList == null) { return null; }

			// Looks up by DeviceNumber with exact string equality, whereas Delete matches on
			// HeaderID; the two keys are independent.
			var foundHeaders = this.vdrHeaderList.Where(o => o.DeviceNumber == id);
			if (foundHeaders.ToList().Count > 0)
			{
				// When several headers share a device number, the first in list order is returned.
				return foundHeaders.ToList()[0];
			}
			else
			{
				// null when nothing matches, so callers must check the result before using it.
				return null;
			}
		}

		#region Support Operations

		/// <summary>
		/// Add identity to database
		/// </summary>
		/// <param name="item">vdr header identity</param>
		public void Add(VDRHeader item)
		{
			if (this.vdrHeaderList == null) { return; }

			// There is no duplicate check; a header with an existing HeaderID is added again, and
			// Delete removes only the first match.
			this.vdrHeaderList.Add(item);
		}

		/// <summary>
		/// Delete an item from the database
		/// </summary>
		/// <param name="item">item to delete</param>
		public void Delete(VDRHeader item)
		{
			if (this.vdrHeaderList == null) { return; }

			foreach(VDRHeader vdrHeader in this.vdrHeaderList)
			{
				if (vdrHeader.HeaderID == item.HeaderID)
				{
					// Leaving the loop right after Remove is required, because continuing a
					// foreach over a List after changing it throws InvalidOperationException.
					this.vdrHeaderList.Remove(vdrHeader);
					break;
				}
			}
		}

		/// <summary>
		/// Save the definition file
		/// </summary>
		/// <param name="vdrHeaderDefinitionFilePathName">file to save to</param>
		public void Save(string vdrHeaderDefinitionFilePathName)
		{
			saveVDRHeader(vdrHeaderDefinitionFilePathName, vdrHeaderList);
		}

		#endregion
		#region File Operations

		private static List<VDRHeader> loadVDRHeader(string vdrHeaderDefinitionFilePathName)
		{
			List<VDRHeader> resultVDRHeaderList = new List<VDRHeader>();

			if (File.Exists(vdrHeaderDefinitionFilePathName))
			{

				Stream resourceStream = null;
				XmlReader xmlReader = null;

				try
				{
					resourceStream = getResourceStreamRead(vdrHeaderDefinitionFilePathName);
					// DTD content is skipped and no external resources are resolved while parsing.
					xmlReader = new XmlTextReader(resourceStream) { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
        

					// Expects a root element vdrheaders with vdrheader children; an absent
					// attribute casts to null, and a missing root makes the Elements call throw
					// into the catch. The attribute names here and in saveVDRHeader must stay
					// identical, including fabircation_no.
					resultVDRHeaderList = (from headerElement in XDocument.Load(xmlReader).Element("vdrheaders").Elements("vdrheader")
																		select VDRHeader.CreateVDRHeader(
																			(string)headerElement.Attribute("header_id"),
																			(string)headerElement.Attribute("device_no"),
																			(string)headerElement.Attribute("fabircation_no"),
																			(string)headerElement.Attribute("manufacturer"),
																			(string)headerElement.Attribute("version"),
																			(string)headerElement.Attribute("type"),
																			(string)headerElement.Attribute("access_no"),
																			(string)headerElement.Attribute("state"),
																			(string)headerElement.Attribute("signature")
																		)).ToList<VDRHeader>();
				}
				catch
				{
					// The assignment above never completed, so the list is still empty here and
					// ends up holding only the default header.
					resultVDRHeaderList.Add(getDefaultHeader());
				}
				finally
				{
					if (xmlReader != null) { xmlReader.Close(); }
					if (resourceStream != null) { resourceStream.Close(); }
				}

				return resultVDRHeaderList;
			}
			else
			{
				resultVDRHeaderList.Add(getDefaultHeader());
				return resultVDRHeaderList;
			}
		}

		private static VDRHeader getDefaultHeader()
		{
			// The default header always gets HeaderID "1", device number 12345678 and manufacturer
			// TST.
			return VDRHeader.CreateVDRHeader("1",
				defaultIdentNumber,
				defaultFabNumber,
				defaultManufacturer,
				defaultVersion,
				defaultDeviceType,
				defaultAccessNo,
				defaultDeviceState,
				defaultDeviceSignature);
		}

		private static void saveVDRHeader(string vdrHeaderDefinitionFilePathName, List<VDRHeader> list)
		{
			XmlWriter writer = null;

			try
			{
				// Make backup file before updating the file
				string path = Path.GetDirectoryName(vdrHeaderDefinitionFilePathName);
				string backupFilename = Path.GetFileNameWithoutExtension(vdrHeaderDefinitionFilePathName) + ".xml_back";
				string backupFilePathName = Path.GetFullPath(Path.Combine(path, backupFilename));
				// For .\data\slave_header_data.xml the backup is
				// .\data\slave_header_data.xml_back; it must be copied before the write stream
				// truncates the file.
				if (File.Exists(vdrHeaderDefinitionFilePathName))
				{
					File.Copy(vdrHeaderDefinitionFilePathName, backupFilePathName, true);
				}

				// FileMode.Create truncates an existing file or creates a new one; with
				// CloseOutput set, closing the writer also closes this stream.
				Stream resourceStream = getResourceStreamWrite(vdrHeaderDefinitionFilePathName);

				XmlWriterSettings settings = new XmlWriterSettings();
				settings.Indent = true;
				settings.IndentChars = "  ";
				settings.CloseOutput = true;
				settings.Encoding = System.Text.Encoding.UTF8;

				writer = XmlWriter.Create(resourceStream, settings);

				writer.WriteStartDocument(true);
				writer.WriteStartElement("vdrheaders");

				// Sorted by HeaderID as a string, so "10" is written before "2"; the in-memory
				// order is left as it is.
				foreach (VDRHeader vdrHeader in list.OrderBy(header => header.HeaderID).ToList())
				{
					writer.WriteStartElement("vdrheader");

					writer.WriteAttributeString("header_id", vdrHeader.HeaderID);
					writer.WriteAttributeString("device_no", vdrHeader.DeviceNumber);
					writer.WriteAttributeString("fabircation_no", vdrHeader.FabricationNumber);
					writer.WriteAttributeString("manufacturer", vdrHeader.Manufacturer);
					writer.WriteAttributeString("version", vdrHeader.Version);
					writer.WriteAttributeString("type", vdrHeader.DeviceType);
					writer.WriteAttributeString("access_no", defaultAccessNo);
					writer.WriteAttributeString("state", vdrHeader.Status);
					writer.WriteAttributeString("signature", vdrHeader.Signature);

					writer.WriteEndElement();
				}

				writer.WriteEndElement();
			}
			catch (Exception)
			{ }
			finally
			{
				if (writer != null) { writer.Close(); }
			}
		}

		/// <summary>
		/// Read
		/// </summary>
		/// <param name="vdrHeaderDefinitionFilePathName">VDR Header Definition filename</param>
		/// <returns>stream</returns>
		private static Stream getResourceStreamRead(string vdrHeaderDefinitionFilePathName)
		{
			// FileMode.Open throws if the file was removed after the existence check;
			// loadVDRHeader catches this and uses the default header.
			return new FileStream(vdrHeaderDefinitionFilePathName, FileMode.Open, FileAccess.Read);
		}

		/// <summary>
		/// Write
		/// </summary>
		/// <param name="vdrHeaderDefinitionFilePathName">VDR Header Definition filename</param>
		/// <returns>stream</returns>
		private static Stream getResourceStreamWrite(string vdrHeaderDefinitionFilePathName)
		{
			return new FileStream(vdrHeaderDefinitionFilePathName, FileMode.Create, FileAccess.Write);
		}

		#endregion
	}
}
