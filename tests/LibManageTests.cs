/*
 * Tests the on-disk libraries through their static providers: cabinets (CabinetLibProvider)
 * including NCF packages, modules (ModuleLibProvider), name rules (NameRuleProvider), receiver
 * programs (Operation), and the rebuild of the cabinet index. The providers keep in-memory lists
 * (CFileInfo.LibList, ScanFiles, NcpNameRules) that LoadFileConfig or Reload refresh from the
 * library folders under LibCommon, and the tests write real files into those folders. The class
 * sits in the "Libraries" xUnit collection, so it does not run in parallel with other classes of
 * that collection. Cabinet and Save build and store a card, Scratch gives a private temp folder,
 * and Program writes a small program pair.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Common.ImageQuality.CommonData;
using Newtonsoft.Json;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.CabinetConstruction;
using Nova.DMLayer.Object.Helper;
using Nova.DMLayer.Object.Module;
using Nova.DMLayer.Object.ScanBoard;
using Nova.SampleFrameWork.Utilities;
using PDLayer.LibManage;
using PDLayer.LibManage.Models;
using PDLayer.LibManage.Provider;
using PDLayer.LibManage.ScanProvider;
using Xunit;

namespace Tests
{
    /// <summary>
    /// 017 PDLayerLibManage: the cabinet, module, name-rule and program libraries on disk.
    /// </summary>
    [Collection("Libraries")]
    public class LibManageTests
    {
        /// <summary>
        /// Every call makes a new empty folder named by a GUID under the temp path, so export and
        /// package paths never collide between tests; nothing here deletes them.
        /// </summary>
        private static string Scratch()
        {
            var folder = Path.Combine(Path.GetTempPath(), "lib-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Builds a 320x160 cabinet with one module (chip 7, scan 16), a "V4.2" program whose paths
        /// point into the program library folder, and the given model, which defaults to A5s. The
        /// empty ChipListImageQuality is what SetCabFileState inspects.
        /// </summary>
        private static ReceiverCard Cabinet(string name, string model = "A5s")
        {
            var card = new ReceiverCard();
            card.ConstData.CabinetConstructionInfo.Width = 320;
            card.ConstData.CabinetConstructionInfo.Height = 160;
            card.ConstData.CabinetConstructionInfo.ModuleInfos = new[] { new ModuleInfo { DriverChipType = 7, ScanType = 16 } };
            card.ConstData.CabinetConstructionInfo.FilePropertySet.Name = name;
            card.ConstData.FactoryInfo.Manufacture = "Maker";
            card.Program.Version = "V4.2";
            card.Program.ProgramFilePath = Path.Combine(LibCommon.ScanFilePath, "RCV_1.zip");
            card.Program.ProgramIniFilePath = Path.Combine(LibCommon.ScanFilePath, "RCV_1.ini");
            card.Program.FileModel = model;
            card.ChipListImageQuality = new Dictionary<object, object>();
            // Assigns the file id (CabinetConfigGuid); its hex string is the key the tests use to
            // find, edit, export and delete the saved file. Calling this again on the same card
            // gives it a different id.
            FileIdHelper.SetCabinetFileId(ref card, true);
            return card;
        }

        /// <summary>
        /// Stores the list entry built by CabFileToCabinetLibInfo together with the card; with
        /// overWrite false, saving an id that already exists returns false.
        /// </summary>
        private static bool Save(ReceiverCard card, bool overWrite = false)
        {
            return CabinetLibProvider.SaveLib(card.CabFileToCabinetLibInfo(), card, overWrite);
        }

        [Fact]
        public void CabinetLibrary_SavesListsEditsExportsImportsAndDeletes()
        {
            // The list is loaded before the first save so that later reloads and checks start from
            // what is already on disk.
            CabinetLibProvider.LoadFileConfig();
            var card = Cabinet("Cab-A");
            var id = card.CabinetConfigGuid.ToHexStrFromByte();
            Assert.True(Save(card));
            // GetFullFileNameByCabinetId derives the path from the id, so this confirms the card
            // was written to its id-named file.
            Assert.True(File.Exists(CabinetLibProvider.GetFullFileNameByCabinetId(id)));
            // The same file id again is refused unless it overwrites.
            Assert.False(Save(card));

            // The list is loaded again before it is read back, so the assertions below check the
            // entry that came from the saved library, not the card in memory.
            CabinetLibProvider.LoadFileConfig();
            var listed = CabinetLibProvider.CFileInfo.LibList.Single(c => c.FileID == id);
            Assert.Equal("Cab-A", listed.CabinetName);
            // The program version "V4.2" is listed as "4.2", without its leading V.
            Assert.Equal("4.2", listed.Version);
            Assert.Equal("Maker", listed.Manufacturer);
            Assert.Equal(320, listed.Width);

            card.ConstData.CabinetConstructionInfo.Width = 640;
            // EditLib is keyed by the existing id, so the same file is rewritten; reading it back
            // with GetCabinetObject shows the new width of 640.
            Assert.True(CabinetLibProvider.EditLib(card.CabFileToCabinetLibInfo(), id, card));
            ReceiverCard read = null;
            Assert.True(CabinetLibProvider.GetCabinetObject(id, ref read));
            Assert.Equal(640, read.ConstData.CabinetConstructionInfo.Width);

            // Saved by id, exported from the id folder, imported again as a copy.
            var folder = Scratch();
            var export = Path.Combine(folder, "cabinets.zip");
            // ExportLib zips one entry per id, named id + ".rcfgx2"; the bytes of that entry are
            // then imported again.
            Assert.True(CabinetLibProvider.ExportLib(new List<string> { id }, export));
            var exported = ZipFile.OpenRead(export).Entries.Single();
            Assert.Equal(id + ".rcfgx2", exported.Name);
            byte[] bytes;
            using (var stream = exported.Open())
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                bytes = memory.ToArray();
            }
            // ImportCabinetFiles takes (name, bytes, null) tuples and returns the failed ones. The
            // exported bytes import without failure as a copy, so two entries named "Cab-A" are
            // listed afterwards.
            var failed = CabinetLibProvider.ImportCabinetFiles(new List<Tuple<string, byte[], byte[]>> { Tuple.Create("copy", bytes, (byte[])null) }, false);
            Assert.Empty(failed);
            Assert.Equal(2, CabinetLibProvider.CFileInfo.LibList.Count(c => c.CabinetName == "Cab-A"));
            // Malformed JSON and an empty JSON object are each returned as one failure.
            Assert.Single(CabinetLibProvider.ImportCabinetFiles(new List<Tuple<string, byte[], byte[]>> { Tuple.Create("bad", Encoding.UTF8.GetBytes("{not json"), (byte[])null) }, false));
            Assert.Single(CabinetLibProvider.ImportCabinetFiles(new List<Tuple<string, byte[], byte[]>> { Tuple.Create("empty", Encoding.UTF8.GetBytes("{}"), (byte[])null) }, false));

            // After deletion, both the file and the list entry are gone, and a second delete or an
            // export of the same id returns false.
            Assert.True(CabinetLibProvider.DeleteLib(new List<string> { id }));
            Assert.False(File.Exists(CabinetLibProvider.GetFullFileNameByCabinetId(id)));
            Assert.DoesNotContain(CabinetLibProvider.CFileInfo.LibList, c => c.FileID == id);
            Assert.False(CabinetLibProvider.DeleteLib(new List<string> { id }));
            Assert.False(CabinetLibProvider.ExportLib(new List<string> { id }, export));

            // Saved again under a new file id, with its report image: the list follows the new id.
            var moved = Cabinet("Cab-M");
            // A one-byte image is placed in the cabinet library folder and named as the card's
            // report, so the cabinet saved next has a report file beside it.
            File.WriteAllBytes(Path.Combine(LibCommon.DefaultCabinetLibpath, "m.jpg"), new byte[1]);
            moved.ConstData.CabinetConstructionInfo.FilePropertySet.CabinetReportName = "m.jpg";
            Assert.True(Save(moved));
            var oldId = moved.CabinetConfigGuid.ToHexStrFromByte();
            // A new id is assigned after saving; EditLib is called with the old id and the card
            // that carries the new one, and the list drops the old id and lists the new one.
            FileIdHelper.SetCabinetFileId(ref moved, true);
            Assert.True(CabinetLibProvider.EditLib(moved.CabFileToCabinetLibInfo(), oldId, moved));
            Assert.Contains(CabinetLibProvider.CFileInfo.LibList, c => c.FileID == moved.CabinetConfigGuid.ToHexStrFromByte());
            Assert.DoesNotContain(CabinetLibProvider.CFileInfo.LibList, c => c.FileID == oldId);
        }

        [Fact]
        public void CabinetLibrary_MarksCardsThatNeedImageQualityData()
        {
            var card = Cabinet("Cab-IQ", "A8s");
            // This key is a JSON-serialised CollectModelParent without IsComplete; on an A8s card,
            // SetCabFileState returns a non-null state message and marks the file New.
            card.ChipListImageQuality[JsonConvert.SerializeObject(new CollectModelParent { ModeName = "Day", CollectHz = 60 })] = "{}";
            CabinetLibProvider.SetCabFileState(card, out var state);
            Assert.Equal("画质信息不完整", state);
            Assert.Equal(NcfPackageUtils.CabinetFileStatusNew.New, card.ConstData.CabinetConstructionInfo.FilePropertySet.NewState);

            card.ChipListImageQuality.Clear();
            // Here the key is the CollectModelParent object itself, with IsComplete true, and the
            // state comes back null.
            card.ChipListImageQuality[new CollectModelParent { ModeName = "Day", CollectHz = 60, IsComplete = true }] = "{}";
            CabinetLibProvider.SetCabFileState(card, out state);
            Assert.Null(state);
            // A card model that needs no image-quality data is always complete.
            CabinetLibProvider.SetCabFileState(Cabinet("Cab-Other", "A5s"), out state);
            Assert.Null(state);
        }

        [Fact]
        public void CabinetPackage_ExportsAndImportsThroughNcf()
        {
            // Loads the list, then saves one cabinet of chip 7 and exports it to a single .ncf.
            // GetNcfFilesNum reports one file, with Note "2".
            CabinetLibProvider.LoadFileConfig();
            var card = Cabinet("Cab-N");
            card.ConstData.CabinetConstructionInfo.ModuleDriverChipType = 7;
            Assert.True(Save(card));
            var id = card.CabinetConfigGuid.ToHexStrFromByte();
            var package = Path.Combine(Scratch(), "pack.ncf");
            Assert.True(CabinetLibProvider.ExportNcf(new List<string> { id }, package));
            var info = CabinetLibProvider.GetNcfFilesNum(package, false);
            Assert.Equal(1, info.FileNum);
            Assert.Equal("2", info.Note);

            // The package's cabinet is already in the library, and its chip is not loaded.
            var result = CabinetLibProvider.ImportNcfFiles(package, false, out var same, out _);
            // The cabinet is already in the library and chip 7 is not registered, so Item1 of the
            // result is 0 and Item3 is 1.
            Assert.Equal(0, result.Item1);
            Assert.Equal(1, result.Item3);

            // Of two new cabinets of a loaded chip, the library takes the named one; the unnamed is not counted.
            ChipCommon.Factory.ChipFactoryHelper.RegisterChip(40, 0);
            var ids = new List<string>();
            foreach (var name in new[] { "Cab-P", "" })
            {
                var fresh = Cabinet(name);
                fresh.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType = 40;
                ids.Add(fresh.CabinetConfigGuid.ToHexStrFromByte());
                // These two cards are written straight to their id files with JsonFileOperation,
                // bypassing SaveLib, and are deleted after the export, so the import below sees
                // both as new.
                Assert.True(JsonFileOperation.SaveConfigFile(CabinetLibProvider.GetFullFileNameByCabinetId(ids.Last()), fresh));
            }
            Assert.True(CabinetLibProvider.ExportNcf(ids, package));
            ids.ForEach(i => File.Delete(CabinetLibProvider.GetFullFileNameByCabinetId(i)));
            // Only the named cabinet is counted: Item1 is 1, and the file for the first id exists
            // again.
            Assert.Equal(1, CabinetLibProvider.ImportNcfFiles(package, false, out _, out _).Item1);
            Assert.True(File.Exists(CabinetLibProvider.GetFullFileNameByCabinetId(ids[0])));

            // A damaged package holds nothing.
            var damaged = Path.Combine(Scratch(), "damaged.ncf");
            // A plain text file is not a package: GetNcfFilesNum returns null and ImportNcf
            // returns false.
            File.WriteAllText(damaged, "no package");
            Assert.Null(CabinetLibProvider.GetNcfFilesNum(damaged, false));
            Assert.False(CabinetLibProvider.ImportNcf(damaged, false, out _, out _));
        }

        [Fact]
        public void ModuleLibrary_NewAndLegacyFormats()
        {
            // A second SaveLib of the same module returns false. ExistSameNameCheck matches
            // "mod-1" against "Mod-1", so the name check ignores case.
            Assert.True(ModuleLibProvider.LoadFileConfig());
            var module = new LEDModuleObject { Name = "Mod-1", FolderID = "F1", DriverChipType = new ModuleChipType(9), DriverTypePro = 2 };
            Assert.True(ModuleLibProvider.SaveLib(module));
            Assert.False(ModuleLibProvider.SaveLib(module));
            LEDModuleObject read = null;
            Assert.True(ModuleLibProvider.GetLEDModuleInfo("Mod-1", ref read));
            Assert.Equal(9, read.DriverChipType.ChipCode);
            Assert.False(ModuleLibProvider.ExistSameNameCheck("Mod-2", out _));
            Assert.True(ModuleLibProvider.ExistSameNameCheck("mod-1", out _));

            // A legacy module (XML) is taken only when its chip's plug-in is loaded.
            var legacy = Path.Combine(Scratch(), "old.module");
            // The XML module uses chip 11. Before chip 11 is registered, the import takes nothing
            // and reports one error; after RegisterChip(11, 1), it imports one module with chip
            // code 11.
            File.WriteAllText(legacy, "<LEDModuleObject><Name>Mod-Old</Name><DriverChipType><ChipCode>11</ChipCode></DriverChipType><DriverTypePro>1</DriverTypePro></LEDModuleObject>");
            Assert.Equal(0, ModuleLibProvider.ImportLib(legacy, out List<LEDModuleObject> same, out int errors));
            Assert.Equal(1, errors);
            ChipCommon.Factory.ChipFactoryHelper.RegisterChip(11, 1);
            Assert.Equal(1, ModuleLibProvider.ImportLib(legacy, out same, out errors));
            Assert.True(ModuleLibProvider.GetLEDModuleInfo("Mod-Old", ref read));
            Assert.Equal(11, read.DriverChipType.ChipCode);

            var export = Path.Combine(Scratch(), "modules.zip");
            // Export, delete, then import of the zip: the module is unavailable between delete and
            // import, and the import's out list holds the one restored module.
            Assert.True(ModuleLibProvider.ExportLib(new List<string> { "Mod-1" }, export));
            Assert.True(ModuleLibProvider.DeleteLib(new List<string> { "Mod-1" }));
            Assert.False(ModuleLibProvider.GetLEDModuleInfo("Mod-1", ref read));
            Assert.True(ModuleLibProvider.ImportLib(export, out var imported, out _));
            Assert.Equal("Mod-1", Assert.Single(imported).Name);
        }

        [Fact]
        public void NameRules_SaveLoadAndNameAnExport()
        {
            var rule = new NcpNameRuleDetail
            {
                Id = "rule-" + Guid.NewGuid().ToString("N"),
                RuleName = "Mine",
                AddDate = DateTime.Now,
                Rules = new List<NcpNameRuleItem> { new NcpNameRuleItem { Number = 1, ItemType = NcpNameRuleItemType.CabinetName }, new NcpNameRuleItem { Number = 2, ItemType = NcpNameRuleItemType.ResolutionRatio } },
            };
            // The saved rule is returned by LoadNcpNameRuleItems. The first entry of NcpNameRules
            // has id "1", and saving the rule from InitDefaultRule returns false.
            Assert.True(NameRuleProvider.SaveNcpRuleNameItem(rule));
            Assert.Contains(NameRuleProvider.LoadNcpNameRuleItems(), r => r.Id == rule.Id);
            Assert.Equal("1", NameRuleProvider.NcpNameRules.First().Id);
            Assert.False(NameRuleProvider.SaveNcpRuleNameItem(NameRuleProvider.InitDefaultRule()));

            var card = Cabinet("Cab-R");
            // GetName formats the resolution as width "x" height from the cabinet (320x160), and
            // GetScanCount returns the module's scan type of 16 as text.
            Assert.Equal("Cab-R", NameRuleProvider.GetName(NcpNameRuleItemType.CabinetName, card));
            Assert.Equal("320x160", NameRuleProvider.GetName(NcpNameRuleItemType.ResolutionRatio, card));
            Assert.Equal("16", NameRuleProvider.GetScanCount(card));
            // No licence is loaded, so the author part is empty.
            Assert.Equal("", NameRuleProvider.GetAuthorName(card));

            // Removing the rule drops it from the loaded list, so the name-rule library is left
            // without the test's rule.
            Assert.True(NameRuleProvider.RemoveNcpRuleNameItems(new List<NcpNameRuleDetail> { rule }));
            Assert.DoesNotContain(NameRuleProvider.LoadNcpNameRuleItems(), r => r.Id == rule.Id);
        }

        /// <summary>
        /// Writes name.ini as JSON with type "A5s" and the given version, and name.zip holding a
        /// Config.xml whose MCU entry has version "2.0.1". The import reads FileModel and
        /// MCUVersion from these two files. The path is returned without an extension.
        /// </summary>
        private static string Program(string folder, string name, string version)
        {
            var ini = JsonConvert.SerializeObject(new { basicInfo = new { type = "A5s" }, data = new { dataVersion = version }, version = version, functions = new object[0] });
            File.WriteAllText(Path.Combine(folder, name + ".ini"), ini);
            var config = "<?xml version=\"1.0\"?><DataPackage><FileConfigInfoList><FileConfigInfo><FileLabel>MCU</FileLabel><Version>2.0.1</Version><Remark>m</Remark></FileConfigInfo></FileConfigInfoList></DataPackage>";
            File.WriteAllBytes(Path.Combine(folder, name + ".zip"), ZipUtils.CompressionData(new Dictionary<string, byte[]> { { "Config.xml", Encoding.UTF8.GetBytes(config) } }));
            return Path.Combine(folder, name);
        }

        [Fact]
        public void ProgramLibrary_ImportsImageAndZipPackagesExportsAndDeletes()
        {
            var operation = Operation.GetInstance();
            // Reload refreshes ScanFiles from the program folder before anything is imported.
            operation.Reload();
            var folder = Scratch();
            var program = Program(folder, "RCV_1", "4.6.1.0");
            var image = Path.Combine(folder, "RCV_1.image");
            // An .image package here is a zip of the program's .ini and .zip files.
            File.WriteAllBytes(image, ZipUtils.CompressionData(new Dictionary<string, byte[]> { { "RCV_1.ini", File.ReadAllBytes(program + ".ini") }, { "RCV_1.zip", File.ReadAllBytes(program + ".zip") } }));

            // The import copies the program zip into LibCommon.ScanFilePath and lists it with the
            // values from its .ini and Config.xml; a second import of the same image returns
            // false.
            Assert.True(operation.Improt(new[] { image }, out var message));
            var file = operation.fileOp.ScanFiles.Single(f => f.FileName == "RCV_1");
            Assert.Equal("2.0.1", file.MCUVersion);
            Assert.Equal("A5s", file.FileModel);
            Assert.True(File.Exists(Path.Combine(LibCommon.ScanFilePath, "RCV_1.zip")));
            // Importing it again is refused as a repeat.
            Assert.False(operation.Improt(new[] { image }, out message));

            // A zip of a folder holding the program's .ini and .zip.
            var inner = Scratch();
            Program(inner, "RCV_2", "4.7.0.0");
            var zip = Path.Combine(folder, "RCV_2.zip");
            File.WriteAllBytes(zip, ZipUtils.CompressionData(new Dictionary<string, byte[]> { { "RCV_2.ini", File.ReadAllBytes(Path.Combine(inner, "RCV_2.ini")) }, { "RCV_2.zip", File.ReadAllBytes(Path.Combine(inner, "RCV_2.zip")) }, { "doc/readme.txt", new byte[1] } }));
            // ImportProgram unpacks the zip and returns the found program paths in normal,
            // possibly with null entries, which are filtered out before Improt. This zip also
            // carries an extra doc entry.
            operation.ImportProgram(new[] { zip }, out var normal);
            Assert.True(operation.Improt(normal.Where(n => n != null).ToArray(), out message));
            Assert.Contains(operation.fileOp.ScanFiles, f => f.FileName == "RCV_2");
            // A zip holding only the program's .ini and .zip, no folder.
            Program(inner, "RCV_3", "4.7.0.0");
            // Same program pair, but zipped with no extra entry.
            zip = Path.Combine(folder, "RCV_3.zip");
            File.WriteAllBytes(zip, ZipUtils.CompressionData(new Dictionary<string, byte[]> { { "RCV_3.ini", File.ReadAllBytes(Path.Combine(inner, "RCV_3.ini")) }, { "RCV_3.zip", File.ReadAllBytes(Path.Combine(inner, "RCV_3.zip")) } }));
            operation.ImportProgram(new[] { zip }, out normal);
            Assert.True(operation.Improt(normal.Where(n => n != null).ToArray(), out message));
            Assert.Contains(operation.fileOp.ScanFiles, f => f.FileName == "RCV_3");

            var export = Path.Combine(folder, "out.image");
            // ExportFile writes an .image that holds exactly the two files RCV_1.ini and
            // RCV_1.zip.
            Assert.True(operation.ExportFile(file, export));
            Assert.Equal(new[] { "RCV_1.ini", "RCV_1.zip" }, ZipUtils.DecompressionData(File.ReadAllBytes(export)).Keys.OrderBy(k => k).ToArray());

            // DeleteFile takes both paths. The entry stays gone after Reload, so the files were
            // removed from disk, while RCV_2 remains listed.
            Assert.True(operation.DeleteFile(new List<string> { file.FilePath, file.FileIniPath }));
            Assert.DoesNotContain(operation.fileOp.ScanFiles, f => f.FileName == "RCV_1");
            operation.Reload();
            Assert.DoesNotContain(operation.fileOp.ScanFiles, f => f.FileName == "RCV_1");
            Assert.Contains(operation.fileOp.ScanFiles, f => f.FileName == "RCV_2");

            // A damaged image is not imported.
            var damaged = Path.Combine(folder, "bad.image");
            // A text file given as an .image is refused.
            File.WriteAllText(damaged, "not a package");
            Assert.False(operation.Improt(new[] { damaged }, out message));
        }

        [Fact]
        public void LibraryIndex_IsRewrittenFromTheFilesWhenItCannotBeRead()
        {
            CabinetLibProvider.LoadFileConfig();
            var card = Cabinet("Cab-X");
            Assert.True(Save(card));
            // The index file path comes from LibFileConfig. Overwriting it with broken XML makes
            // the following LoadFileConfig return false.
            var index = LibFileConfig.GetInstance().GetFileConfig().CabinetByIdXMLConfig;
            File.WriteAllText(index, "<broken");
            // The index no longer matches the files, so it is built again from them.
            Assert.False(CabinetLibProvider.LoadFileConfig());
            // LoadFileConfigAddFileName rebuilds the index from the cabinet files. After it,
            // LoadFileConfig succeeds, the saved card is listed, and the index text contains
            // "CabinetLibInfos".
            CabinetLibProvider.LoadFileConfigAddFileName();
            Assert.True(CabinetLibProvider.LoadFileConfig());
            Assert.Contains(CabinetLibProvider.CFileInfo.LibList, c => c.FileID == card.CabinetConfigGuid.ToHexStrFromByte());
            Assert.Contains("CabinetLibInfos", File.ReadAllText(index));
        }
    }
}
