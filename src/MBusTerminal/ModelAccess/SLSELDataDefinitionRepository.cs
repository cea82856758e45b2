/*
 * Keeps a list of slave-selection records (SLSELData) in memory, loaded from an XML file at
 * construction and written back by Save. Loading never throws: a missing or unreadable file yields
 * a single built-in default record. Callers change the list through Add and Delete and must call
 * Save to keep the changes. Saving first copies the existing file to a backup beside it, then
 * rewrites the file sorted by SOSID, and swallows every error.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using MBusTerminal.Models;

namespace MBusTerminal.ModelAccess
{
    public class SLSELDataDefinitionRepository
    {
        /// <summary>
        /// The path is relative, so it resolves against the process's current directory, not
        /// necessarily the executable's folder.
        /// </summary>
        public const string ConstSlaveSelectionDataFilename = @".\data\master_selection_data.xml";
        private readonly List<SLSELData> selectionOfSlaveDataList;

        public SLSELDataDefinitionRepository(string selectionOfSlaveDataFilePathName)
        {
            selectionOfSlaveDataList = loadSelectionOfSlaveData(selectionOfSlaveDataFilePathName);
        }

        public List<SLSELData> GetSelectionOfSlaveDataList()
        {
            // Returns a new list holding the same item objects. Adding to or removing from the
            // copy leaves the repository unchanged, but edits to an item are shared.
            return new List<SLSELData>(selectionOfSlaveDataList);
        }

        public SLSELData FindSelectionOfSlaveData(string id)
        {
            if (selectionOfSlaveDataList == null)
                return null;

            // Matches on DeviceNumber only. When several entries share one, the first in list
            // order is returned, and null is returned when none match.
            var selectObjects = selectionOfSlaveDataList.Where(o => o.DeviceNumber == id);
            if (selectObjects.ToList().Count > 0)
                return selectObjects.ToList().First();

            return null;
        }

        public void Add(SLSELData item)
        {
            if (selectionOfSlaveDataList == null)
                return;

            selectionOfSlaveDataList.Add(item);
        }

        public void Delete(SLSELData item)
        {
            if (selectionOfSlaveDataList == null)
                return;

            // Removes the first entry whose SOSID equals the item's, comparing IDs rather than
            // references. Returning right after Remove is required, because continuing a foreach
            // over a list that has changed throws InvalidOperationException.
            foreach (var data in selectionOfSlaveDataList)
            {
                if (data.SOSID == item.SOSID)
                {
                    selectionOfSlaveDataList.Remove(data);
                    return;
                }
            }
        }

        public void Save(string selectionOfSlaveDataFilePathName)
        {
            saveSelectionOfSlaveData(selectionOfSlaveDataFilePathName, selectionOfSlaveDataList);
        }

        private static List<SLSELData> loadSelectionOfSlaveData(string selectionOfSlaveDataFilePathName)
        {
            var retList = new List<SLSELData>();

            if (File.Exists(selectionOfSlaveDataFilePathName))
            {
                Stream stream = null;
                XmlReader reader = null;

                try
                {
                    stream = getResourceStreamRead(selectionOfSlaveDataFilePathName);
                    // DTD processing is prohibited and no resolver is set, so a file that contains
                    // a DTD throws and lands in the catch below.
                    reader = new XmlTextReader(stream) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };

                    // Expects a root element sosdatas with sosdata children. Each attribute is
                    // read as a string, and a missing attribute yields null. The exception is
                    // enhanced, where bool.Parse throws on null or on any text other than true or
                    // false, in any letter case.
                    retList = XDocument.Load(reader).Element("sosdatas").Elements("sosdata")
                        .Select(sosDataElement => SLSELData.CreateSLSELData(
                            (string)sosDataElement.Attribute("sos_id"),
                            (string)sosDataElement.Attribute("device_no"),
                            (string)sosDataElement.Attribute("manufacturer"),
                            (string)sosDataElement.Attribute("version"),
                            (string)sosDataElement.Attribute("type"),
                            bool.Parse((string)sosDataElement.Attribute("enhanced")),
                            (string)sosDataElement.Attribute("fabrication_no"))).ToList();
                }
                catch
                {
                    // The assignment above never completed, so retList is still empty here. Any
                    // load error therefore leaves exactly one default record rather than partial
                    // data.
                    retList.Add(getDefaultData());
                }
                finally
                {
                    reader?.Close();
                    stream?.Close();
                }
            }
            else
            {
                retList.Add(getDefaultData());
            }

            return retList;
        }

        private static SLSELData getDefaultData()
        {
            // This record is used when no usable file exists; its fields follow the same
            // CreateSLSELData argument order as the loader.
            return SLSELData.CreateSLSELData("1", "12345678", "TST", "1", "0", false, "12345678");
        }

        private static void saveSelectionOfSlaveData(string selectionOfSlaveDataFilePathName,
            List<SLSELData> list)
        {
            XmlWriter xml = null;

            try
            {
                // create application data backup file
                var directory = Path.GetDirectoryName(selectionOfSlaveDataFilePathName);
                // For ".\data\master_selection_data.xml" the backup becomes
                // "master_selection_data.xml_back" in the same folder, turned into a full path; an
                // existing backup is overwritten.
                var filename = Path.GetFileNameWithoutExtension(selectionOfSlaveDataFilePathName) + ".xml_back";
                var filenameBackup = Path.GetFullPath(Path.Combine(directory, filename));

                if (File.Exists(selectionOfSlaveDataFilePathName))
                    File.Copy(selectionOfSlaveDataFilePathName, filenameBackup, true);

                // FileMode.Create truncates the file, so if writing fails partway, the backup copy
                // holds the only earlier content.
                var stream = getResourceStreamWrite(selectionOfSlaveDataFilePathName);
                var writer_settings = new XmlWriterSettings();
                writer_settings.Indent = true;
                writer_settings.IndentChars = "  ";
                // CloseOutput makes xml.Close in the finally block close the file stream as well.
                writer_settings.CloseOutput = true;
                writer_settings.Encoding = Encoding.UTF8;

                xml = XmlWriter.Create(stream, writer_settings);

                xml.WriteStartDocument(true);
                xml.WriteStartElement("sosdatas");

                // OrderBy on strings compares them as text, not numbers, so IDs "10" and "2" are
                // written with "10" first.
                foreach (var slseldata in list.OrderBy(slseldata => slseldata.SOSID).ToList())
                {
                    xml.WriteStartElement("sosdata");
                    xml.WriteAttributeString("sos_id", slseldata.SOSID);
                    xml.WriteAttributeString("device_no", slseldata.DeviceNumber);
                    xml.WriteAttributeString("manufacturer", slseldata.Manufacturer);
                    xml.WriteAttributeString("version", slseldata.Version);
                    xml.WriteAttributeString("type", slseldata.DeviceType);
                    // bool.ToString writes "True" or "False", which bool.Parse reads back when the
                    // file is loaded.
                    xml.WriteAttributeString("enhanced", slseldata.Enhanced.ToString());
                    xml.WriteAttributeString("fabrication_no", slseldata.FabricationNumber);

                    xml.WriteEndElement();
                }

                xml.WriteEndElement();
            }
            catch
            {
                // no exceptions are generated if saving fails
            }
            finally
            {
                // Closing the writer flushes the pending XML to the file, and it runs even after
                // an error.
                xml?.Close();
            }
        }

        private static Stream getResourceStreamRead(string selectionOfSlaveDataFilePathName)
        {
            return new FileStream(selectionOfSlaveDataFilePathName, FileMode.Open, FileAccess.Read);
        }

        private static Stream getResourceStreamWrite(string selectionOfSlaveDataFilePathName)
        {
            return new FileStream(selectionOfSlaveDataFilePathName, FileMode.Create, FileAccess.Write);
        }
    }
}
