/*
 * Tests persistence: the conf-file settings provider, round trips of the XML repositories, the
 * editable selection collection and the license state when no license file exists. Each test gets
 * a new class instance, whose constructor makes a unique temp folder that Dispose deletes with all
 * contents after the test. Sample files are read from a data folder beside the test assembly, and
 * every file a test writes goes to the temp folder, so shipped samples are never changed.
 */
using System;
using System.IO;
using System.Linq;
using MBusTerminal.ModelAccess;
using MBusTerminal.Models;
using MBusTerminal.Properties;
using Ralvenor.Library;
using Xunit;

namespace MBusTerminal.Tests
{
    public class AppDataTests : IDisposable
    {
        /// <summary>
        /// A new GUID per class instance, and xUnit builds one instance per test, so no two tests
        /// share this folder.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "mbusterminal-tests-" + Guid.NewGuid().ToString("N"));

        public AppDataTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        static string shipped(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name);
        }

        [Fact]
        public void ProfileSavedToOneFileAndLoadedFromAnotherHasThatFilesValues()
        {
            // Settings.Default is one shared object, so the provider is pointed at the temp folder
            // and at a known file before any value is touched.
            ConfProfileProvider.SetFolderLocalApplicationData(folder);
            Settings settings = Settings.Default;
            ConfProfileProvider provider = (ConfProfileProvider)settings.Providers["ConfProfileProvider"];

            settings.SetupCommPort = "C.COM7";
            settings.SetupTraceLevel = 2;
            string saved = Path.Combine(folder, "saved");
            provider.SetConfigurationFile(saved);
            settings.Save();
            // Given a name without extension, the provider writes name plus .conf with one
            // key=value line per setting.
            Assert.Contains("SetupCommPort=C.COM7", File.ReadAllLines(saved + ".conf"));
            Assert.Contains("SetupTraceLevel=2", File.ReadAllLines(saved + ".conf"));

            string other = Path.Combine(folder, "other.conf");
            File.WriteAllLines(other, new[] { "SetupCommPort=S.FT4711", "SetupTraceLevel=1" });
            // This name already ends in .conf and is read as named; Reload replaces the in-memory
            // values with this file's values.
            provider.SetConfigurationFile(other);
            settings.Reload();

            Assert.Equal("S.FT4711", settings.SetupCommPort);
            Assert.Equal(1, settings.SetupTraceLevel);
            // a key the file lacks takes its default
            Assert.Equal("2400", settings.SetupCommBaudrate);
        }

        [Fact]
        public void SelectionRepositoryLoadsShippedFileAndSavedFileLoadsBackEqual()
        {
            // The shipped file holds two rows in this order, and only the second has Enhanced set.
            var loaded = new SLSELDataDefinitionRepository(shipped("master_selection_data.xml")).GetSelectionOfSlaveDataList();
            Assert.Equal(new[] { "12345678", "87654321" }, loaded.Select(d => d.DeviceNumber));
            Assert.True(loaded[1].Enhanced);

            var repository = new SLSELDataDefinitionRepository(shipped("master_selection_data.xml"));
            repository.Add(SLSELData.CreateSLSELData("3", "11223344", "ABC", "2", "4", false, "0"));
            string file = Path.Combine(folder, "selection.xml");
            repository.Save(file);

            // Rows are compared as joined field text, so the round trip checks exactly these seven
            // fields, their order and the added row.
            Func<SLSELData, string> text = d => string.Join("|", d.SOSID, d.DeviceNumber, d.Manufacturer, d.Version, d.DeviceType, d.Enhanced, d.FabricationNumber);
            Assert.Equal(repository.GetSelectionOfSlaveDataList().Select(text),
                new SLSELDataDefinitionRepository(file).GetSelectionOfSlaveDataList().Select(text));
        }

        [Fact]
        public void SelectionRowAddedAndCancelledLeavesNoNewData()
        {
            var collection = new SLSELDataCollectionEditable { SLSELData.CreateSLSELData("1", "12345678", "TST", "1", "0", false, "0") };
            var row = new SLSELData();
            // Adding and then removing the same blank row copies a grid that adds a new row and
            // cancels it; Remove must clear HasNewData.
            collection.Add(row);
            // the selection view model marks an added row as new until its first edit ends
            collection.HasNewData = true;
            // the grid cancels the new row
            collection.Remove(row);
            Assert.False(collection.HasNewData);
        }

        [Fact]
        public void HeaderRepositoryLoadsShippedFileAndSavedFileLoadsBackEqual()
        {
            var repository = new VDRHeaderDefinitionRepository(shipped("slave_header_data.xml"));
            // Single fails unless the shipped file holds exactly one header.
            VDRHeader header = repository.GetVDRHeaderList().Single();
            Assert.Equal("87654321", header.DeviceNumber);
            Assert.Equal("00000001", header.FabricationNumber);
            Assert.Equal("7", header.DeviceType);

            repository.Add(VDRHeader.CreateVDRHeader("2", "11223344", "00000002", "ABC", "3", "4", "-1", "StatusBusy", "NoEncryption"));
            string file = Path.Combine(folder, "header.xml");
            repository.Save(file);

            Func<VDRHeader, string> text = h => string.Join("|", h.HeaderID, h.DeviceNumber, h.FabricationNumber, h.Manufacturer, h.Version, h.DeviceType, h.Status, h.Signature);
            Assert.Equal(repository.GetVDRHeaderList().Select(text), new VDRHeaderDefinitionRepository(file).GetVDRHeaderList().Select(text));
        }

        /// <summary>
        /// Each shipped block file is checked for its DataValue column, then extended by one block,
        /// saved and reloaded.
        /// </summary>
        [Theory]
        [InlineData("slave_readout_data.xml", new[] { "12345", "21" })]
        [InlineData("master_send_data.xml", new[] { "100" })]
        public void DataBlockRepositoryLoadsShippedFileAndSavedFileLoadsBackEqual(string name, string[] values)
        {
            var repository = new VDRDataBlockDefinitionRepository(shipped(name));
            Assert.Equal(values, repository.GetVDRDataBlockList().Select(b => b.DataValue));

            repository.Add(VDRDataBlock.CreateVDRDataBlock("2", "1", "1", "3", "2", "abc", "MaximumValue", "VariableLength", "String",
                "253", "23", "", "", "", "", "", "", "", "", "", "text"));
            string file = Path.Combine(folder, "blocks.xml");
            repository.Save(file);

            // The VIFE list is appended after the fixed fields, so any block whose extension count
            // differs yields different text.
            Func<VDRDataBlock, string> text = b => string.Join("|", new[] { b.SetID, b.BlockID, b.UnitNumber, b.StorageNumber, b.Tariff,
                b.DataValue, b.DataFunction, b.DataType, b.VarLengthType, b.VIF, b.VIFEPlaintext }.Concat(b.VIFEs));
            Assert.Equal(repository.GetVDRDataBlockList().Select(text), new VDRDataBlockDefinitionRepository(file).GetVDRDataBlockList().Select(text));
        }

        [Fact]
        public void WithoutLicenceFileCheckLicenseIsFalseAndLicenseIsUnlicensed()
        {
            RalvenorApplicationFolders.InitFolders("Example Devices Ltd", "MBusTerminalTests", "1.0.0.0");
            // InitFolders fixes where LicenseFilePathName points; File.Delete does not throw when
            // the file is already absent, so this always leaves the no-file state.
            File.Delete(AppLicense.LicenseFilePathName);

            Assert.False(AppLicense.Instance.CheckLicense());
            // Even without a file a License object exists, yet it counts as neither registered nor
            // limited to interfaces.
            Assert.NotNull(AppLicense.Instance.License);
            Assert.False(AppLicense.Instance.CheckIsRegistrated());
            Assert.False(AppLicense.Instance.IsRegistredForRalvenorInterfacesOnly);
        }
    }
}
