/*
 * Keeps an in-memory list of VDR data block definitions read from an XML file, lets callers query
 * it by set, add and delete entries, and writes the list back to XML. The constructor reads the
 * file once; Add and Delete change only memory until Save is called with a path, which need not be
 * the one loaded. When the file is absent or cannot be read, the list starts with exactly one
 * built-in default block instead of failing. Save first copies the existing file to a backup, then
 * rewrites it with blocks sorted by set and block identifier.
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
	/// Repository class to handle MBus access for slave VDR data block data
	/// </summary>
	public class VDRDataBlockDefinitionRepository
	{
		/// <summary>
		/// Relative paths, so they are resolved against the process's current directory when
		/// opened.
		/// </summary>
		public const string ConstSlaveReadoutDataFilename = @".\data\slave_readout_data.xml";
		public const string ConstMasterSendDataFilename = @".\data\master_send_data.xml";

		/// <summary>
		/// The list behind every query; assigned once in the constructor and changed afterwards
		/// only by Add and Delete.
		/// </summary>
		private readonly System.Collections.Generic.List<VDRDataBlock> vdrDataBlockList;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="vdrDataBlockDefinitionFilePathName">data file</param>
		public VDRDataBlockDefinitionRepository(string vdrDataBlockDefinitionFilePathName)
		{
			// Construction does synchronous file I/O; a missing or malformed file does not throw
			// here but yields the single default block.
			this.vdrDataBlockList = loadVDRDataBlock(vdrDataBlockDefinitionFilePathName);
		}

		/// <summary>
		/// Returns a list of existing VDR data blocks
		/// </summary>
		/// <returns>list of existing VDR data blocks</returns>
		public List<VDRDataBlock> GetVDRDataBlockList()
		{
			// Returns a new list, so adding to or removing from the result leaves the repository's
			// own list unchanged.
			return new List<VDRDataBlock>(vdrDataBlockList);
		}

		/// <summary>
		/// Returns the VDR data blocks corresponding to identifier
		/// </summary>
		/// <param name="setNumber">set identifier</param>
		/// <returns>list of existing VDR data blocks</returns>
		public VDRDataBlock[] FindVDRDataBlocks(string setNumber)
		{
			if (this.vdrDataBlockList == null) { return null; }

			// Matching is exact ordinal string equality, so "01" does not match a block whose
			// SetID is "1". The query is deferred and is enumerated twice below.
			var foundDataBlocks = this.vdrDataBlockList.Where(o => o.SetID == setNumber);
			if (foundDataBlocks.ToList().Count > 0)
			{
				return foundDataBlocks.ToArray();
			}
			else
			{
				// No match gives an empty array rather than null, so callers can iterate the
				// result directly.
				return (new VDRDataBlock[] { });
			}
		}

		#region Support Operations

		/// <summary>
		/// Add identity to database
		/// </summary>
		/// <param name="item">vdr data block identity</param>
		public void Add(VDRDataBlock item)
		{
			if (this.vdrDataBlockList == null) { return; }

			// There is no duplicate check: a second block with the same SetID and BlockID is kept,
			// and Delete later removes only the first one found.
			this.vdrDataBlockList.Add(item);
		}

		/// <summary>
		/// Delete an item from the database
		/// </summary>
		/// <param name="item">item to delete</param>
		public void Delete(VDRDataBlock item)
		{
			if (this.vdrDataBlockList == null) { return; }

			foreach(VDRDataBlock vdrDatablock in this.vdrDataBlockList)
			{
				// Identity is the SetID and BlockID pair; all other fields of item are ignored,
				// and an item with no match leaves the list unchanged.
				if ((vdrDatablock.SetID == item.SetID) && vdrDatablock.BlockID == item.BlockID)
				{
					this.vdrDataBlockList.Remove(vdrDatablock);
					// Leaving the loop right after Remove is required, because continuing a
					// foreach over a List after changing it throws InvalidOperationException.
					break;
				}
			}
		}

		/// <summary>
		/// Save the definition file
		/// </summary>
		/// <param name="vdrDataBlockDefinitionFilePathName">file to save to</param>
		public void Save(string vdrDataBlockDefinitionFilePathName)
		{
			// Writes whatever the in-memory list holds at this moment; neither Add nor Delete
			// persists anything by itself.
			saveVDRDataBlock(vdrDataBlockDefinitionFilePathName, vdrDataBlockList);
		}

		#endregion
		#region File Operations

		private static List<VDRDataBlock> loadVDRDataBlock(string vdrDataBlockDefinitionFilePathName)
		{
			List<VDRDataBlock> resultVDRDataBlockList = new List<VDRDataBlock>();

			if (File.Exists(vdrDataBlockDefinitionFilePathName))
			{

				Stream resourceStream = null;
				XmlReader xmlReader = null;

				try
				{
					resourceStream = getResourceStreamRead(vdrDataBlockDefinitionFilePathName);
					// DTD content is skipped and no external resources are resolved while parsing.
					xmlReader = new XmlTextReader(resourceStream) { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };

					// Expects a root element vdrdatablocks with vdrdatablock children. Each
					// attribute is read with a (string) cast, which yields null for an absent
					// attribute instead of throwing. If the root is missing, Element returns null
					// and the Elements call throws, which lands in the catch below.
					resultVDRDataBlockList = (from dataBlockElement in XDocument.Load(xmlReader).Element("vdrdatablocks").Elements("vdrdatablock")
   					select VDRDataBlock.CreateVDRDataBlock(
							(string)dataBlockElement.Attribute("set_id"),
							(string)dataBlockElement.Attribute("block_id"),
							(string)dataBlockElement.Attribute("unit_no"),
							(string)dataBlockElement.Attribute("storage_no"),
							(string)dataBlockElement.Attribute("tariff"),
							(string)dataBlockElement.Attribute("data_value"),
							(string)dataBlockElement.Attribute("data_func"),
							(string)dataBlockElement.Attribute("data_type"),
							(string)dataBlockElement.Attribute("var_length_type"),
							(string)dataBlockElement.Attribute("vif"),
							(string)dataBlockElement.Attribute("vife0"),
							(string)dataBlockElement.Attribute("vife1"),
							(string)dataBlockElement.Attribute("vife2"),
							(string)dataBlockElement.Attribute("vife3"),
							(string)dataBlockElement.Attribute("vife4"),
							(string)dataBlockElement.Attribute("vife5"),
							(string)dataBlockElement.Attribute("vife6"),
							(string)dataBlockElement.Attribute("vife7"),
							(string)dataBlockElement.Attribute("vife8"),
							(string)dataBlockElement.Attribute("vife9"),
							(string)dataBlockElement.Attribute("vife_plaintext")
						)).ToList<VDRDataBlock>();
				}
				catch
				{
					// Reached on any failure while opening or parsing. The assignment above never
					// completed, so the list is still empty here and ends up holding only this
					// default block: set 1, block 1, data value 99.
					resultVDRDataBlockList.Add(VDRDataBlock.CreateVDRDataBlock(	"1",								// = set id
					 "1",																// = block id
					 "0",																// = unit no
					 "0",																// = storage no
					 "0",																// = tariff
					 "99",																// = data value
					 "InstantaneousValue",												// = data func
					 "Integer32",														// = data type 
					 "Undefined",														// = var length type
					 "0",																// = VIF
					 "",																// = VIFE0
					 "",																// = VIFE1
					 "",																// = VIFE2
					 "",																// = VIFE3
					 "",																// = VIFE4
					 "",																// = VIFE5
					 "",																// = VIFE6
					 "",																// = VIFE7
					 "",																// = VIFE8
					 "",																// = VIFE9
					 ""));
				}
				finally
				{
					// The reader is closed before the stream it wraps; both are null-checked
					// because the failure may happen before either one was created.
					if (xmlReader != null) { xmlReader.Close(); }
					if (resourceStream != null) { resourceStream.Close(); }
				}

				return resultVDRDataBlockList;
			}
			else
			{
				// Same default block as the parse-failure path, used when the file does not exist;
				// the two must be kept identical.
				resultVDRDataBlockList.Add(VDRDataBlock.CreateVDRDataBlock("1",								// = set id
					 "1",																// = block id
					 "0",																// = unit no
					 "0",																// = storage no
					 "0",																// = tariff
					 "99",																// = data value
					 "InstantaneousValue",												// = data func
					 "Integer32",														// = data type 
					 "Undefined",														// = var length type
					 "0",																// = VIF
					 "",																// = VIFE0
					 "",																// = VIFE1
					 "",																// = VIFE2
					 "",																// = VIFE3
					 "",																// = VIFE4
					 "",																// = VIFE5
					 "",																// = VIFE6
					 "",																// = VIFE7
					 "",																// = VIFE8
					 "",																// = VIFE9
					 ""));

				return resultVDRDataBlockList;
			}
		}

		private static void saveVDRDataBlock(string vdrDataBlockDefinitionFilePathName, List<VDRDataBlock> list)
		{
			XmlWriter writer = null;

			try
			{
				// Make backup file before updating the file
				string path = Path.GetDirectoryName(vdrDataBlockDefinitionFilePathName);
				// For .\data\slave_readout_data.xml the directory is .\data and the backup name is
				// slave_readout_data.xml_back; GetFullPath then resolves the combined path against
				// the current directory.
				string backupFilename = Path.GetFileNameWithoutExtension(vdrDataBlockDefinitionFilePathName) + ".xml_back";
				string backupFilePathName = Path.GetFullPath(Path.Combine(path, backupFilename));
				if (File.Exists(vdrDataBlockDefinitionFilePathName))
				{
					// Passing true overwrites any earlier backup, so only the file as it was
					// before the latest save is kept. The copy has to happen before the write
					// stream is opened, because opening that stream truncates the file.
					File.Copy(vdrDataBlockDefinitionFilePathName, backupFilePathName, true);
				}

				// FileMode.Create truncates an existing file or creates a new one.
				Stream resourceStream = getResourceStreamWrite(vdrDataBlockDefinitionFilePathName);

				XmlWriterSettings settings = new XmlWriterSettings();
				settings.Indent = true;
				settings.IndentChars = "  ";
				// CloseOutput makes closing the writer also close the FileStream, so the finally
				// block only has to close the writer.
				settings.CloseOutput = true;
				settings.Encoding = System.Text.Encoding.UTF8;

				writer = XmlWriter.Create(resourceStream, settings);

				// Passing true writes standalone="yes" in the XML declaration.
				writer.WriteStartDocument(true);
				writer.WriteStartElement("vdrdatablocks");

				// Sorted by SetID and then BlockID as strings, so block "10" is written before
				// block "2"; the order of the in-memory list itself is not changed.
				foreach (VDRDataBlock vdrDataBlock in list.OrderBy(datablock => datablock.SetID).ThenBy(datablock=>datablock.BlockID).ToList())
				{
					writer.WriteStartElement("vdrdatablock");

					// These attribute names must match the ones read in loadVDRDataBlock, or a
					// saved file will load back with null fields.
					writer.WriteAttributeString("set_id", vdrDataBlock.SetID);
					writer.WriteAttributeString("block_id", vdrDataBlock.BlockID);
					writer.WriteAttributeString("unit_no", vdrDataBlock.UnitNumber);
					writer.WriteAttributeString("storage_no", vdrDataBlock.StorageNumber);
					writer.WriteAttributeString("tariff", vdrDataBlock.Tariff);
					writer.WriteAttributeString("data_value", vdrDataBlock.DataValue);
					writer.WriteAttributeString("data_func", vdrDataBlock.DataFunction);
					writer.WriteAttributeString("data_type", vdrDataBlock.DataType);
					writer.WriteAttributeString("var_length_type", vdrDataBlock.VarLengthType);
					writer.WriteAttributeString("vif", vdrDataBlock.VIF);
					writer.WriteAttributeString("vife0", vdrDataBlock.VIFE0);
					writer.WriteAttributeString("vife1", vdrDataBlock.VIFE1);
					writer.WriteAttributeString("vife2", vdrDataBlock.VIFE2);
					writer.WriteAttributeString("vife3", vdrDataBlock.VIFE3);
					writer.WriteAttributeString("vife4", vdrDataBlock.VIFE4);
					writer.WriteAttributeString("vife5", vdrDataBlock.VIFE5);
					writer.WriteAttributeString("vife6", vdrDataBlock.VIFE6);
					writer.WriteAttributeString("vife7", vdrDataBlock.VIFE7);
					writer.WriteAttributeString("vife8", vdrDataBlock.VIFE8);
					writer.WriteAttributeString("vife9", vdrDataBlock.VIFE9);
					writer.WriteAttributeString("vife_plaintext", vdrDataBlock.VIFEPlaintext);

					writer.WriteEndElement();
				}

				writer.WriteEndElement();
			}
			catch (Exception)
			{}
			finally
			{
				if (writer != null) { writer.Close(); }
			}
		}

		/// <summary>
		/// Read
		/// </summary>
		/// <param name="vdrDataBlockDefinitionFilePathName">VDR Data Block Definition filename</param>
		/// <returns>stream</returns>
		private static Stream getResourceStreamRead(string vdrDataBlockDefinitionFilePathName)
		{
			// FileMode.Open throws if the file was removed after the existence check; the caller
			// catches this and falls back to the default block.
			return new FileStream(vdrDataBlockDefinitionFilePathName, FileMode.Open, FileAccess.Read);
		}

		/// <summary>
		/// Write
		/// </summary>
		/// <param name="vdrDataBlockDefinitionFilePathName">VDR Data Block Definition filename</param>
		/// <returns>stream</returns>
		private static Stream getResourceStreamWrite(string vdrDataBlockDefinitionFilePathName)
		{
			return new FileStream(vdrDataBlockDefinitionFilePathName, FileMode.Create, FileAccess.Write);
		}

		#endregion
	}
}
