/*
 * Main runs the jobs once, in a fixed order, and each step depends on the ones before it. The
 * cabinet id comes from the card after SetCabinetFileId, and it is reused to edit, to export and
 * to find the saved file that is imported again as a copy. The cabinet list is loaded again after
 * the save, so the new cabinet shows in it. The program package is built here as a zip holding an
 * ini and an inner zip. It is imported, then found by its file name so that it can be exported and
 * deleted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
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

namespace LibManage
{
    /// <summary>
    /// The library jobs of 017 on files this program makes: a cabinet saved, listed, edited,
    /// exported, imported and deleted; a module; a name rule; a program package imported,
    /// exported and deleted. The libraries live under the user's application-data folder.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            // The export and the program image go to this folder under the temp path.
            // CreateDirectory does nothing when the folder is already there.
            var work = Path.Combine(Path.GetTempPath(), "libmanage-example");
            Directory.CreateDirectory(work);

            CabinetLibProvider.LoadFileConfig();
            var card = new ReceiverCard();
            card.ConstData.CabinetConstructionInfo.Width = 320;
            card.ConstData.CabinetConstructionInfo.Height = 160;
            // One 16-scan module of chip code 7; the module saved below has the same chip code.
            card.ConstData.CabinetConstructionInfo.ModuleInfos = new[] { new ModuleInfo { DriverChipType = 7, ScanType = 16 } };
            card.ConstData.CabinetConstructionInfo.FilePropertySet.Name = "Example cabinet";
            card.Program.Version = "V4.2";
            card.Program.ProgramFilePath = Path.Combine(LibCommon.ScanFilePath, "RCV.zip");
            card.Program.ProgramIniFilePath = Path.Combine(LibCommon.ScanFilePath, "RCV.ini");
            card.ChipListImageQuality = new Dictionary<object, object>();
            // The id is set through ref on the card, then read back as hex text from
            // CabinetConfigGuid.
            FileIdHelper.SetCabinetFileId(ref card, true);
            var id = card.CabinetConfigGuid.ToHexStrFromByte();
            Console.WriteLine($"cabinet saved: {CabinetLibProvider.SaveLib(card.CabFileToCabinetLibInfo(), card)} ({id})");
            // Loaded again so that CFileInfo.LibList holds the cabinet just saved.
            CabinetLibProvider.LoadFileConfig();
            Console.WriteLine("cabinets: " + string.Join(", ", CabinetLibProvider.CFileInfo.LibList.Select(c => $"{c.CabinetName} {c.Width}x{c.Height}")));
            // The width goes from 320 to 640, so the edit under the same id stores a changed
            // cabinet.
            card.ConstData.CabinetConstructionInfo.Width = 640;
            Console.WriteLine($"cabinet edited: {CabinetLibProvider.EditLib(card.CabFileToCabinetLibInfo(), id, card)}");
            var export = Path.Combine(work, "cabinets.ncf");
            // GetNcfFilesNum can give null; the ?. then prints an empty count.
            Console.WriteLine($"cabinet exported: {CabinetLibProvider.ExportNcf(new List<string> { id }, export)}, package holds {CabinetLibProvider.GetNcfFilesNum(export, false)?.FileNum} cabinet(s)");
            var data = File.ReadAllBytes(CabinetLibProvider.GetFullFileNameByCabinetId(id));
            // Each tuple holds a name, the cabinet bytes and null. The list it returns holds the
            // failures, so an empty list means the import worked.
            var failed = CabinetLibProvider.ImportCabinetFiles(new List<Tuple<string, byte[], byte[]>> { Tuple.Create("copy", data, (byte[])null) }, false);
            Console.WriteLine($"cabinet imported as a copy: {failed.Count == 0}");
            // Deletes every cabinet in LibList by its FileID, not only the one this program made.
            Console.WriteLine($"cabinets deleted: {CabinetLibProvider.DeleteLib(CabinetLibProvider.CFileInfo.LibList.Select(c => c.FileID).ToList())}");

            ModuleLibProvider.LoadFileConfig();
            var module = new LEDModuleObject { Name = "Example module", DriverChipType = new ModuleChipType(7) };
            Console.WriteLine($"module saved: {ModuleLibProvider.SaveLib(module, true)}");

            var rule = new NcpNameRuleDetail { Id = "example", RuleName = "Example", AddDate = DateTime.Now, Rules = { new NcpNameRuleItem { Number = 1, ItemType = NcpNameRuleItemType.CabinetName }, new NcpNameRuleItem { Number = 2, ItemType = NcpNameRuleItemType.ResolutionRatio } } };
            // The file name joins each rule item's value for this card, in rule order, with
            // underscores.
            Console.WriteLine($"name rule saved: {NameRuleProvider.SaveNcpRuleNameItem(rule)}; a file name: " + string.Join("_", rule.Rules.Select(r => NameRuleProvider.GetName(r.ItemType, card))));

            var ini = JsonConvert.SerializeObject(new { basicInfo = new { type = "A5s" }, data = new { dataVersion = "4.6.1.0" }, version = "4.6.1.0" });
            var image = Path.Combine(work, "RCV.image");
            // The .image is a zip of RCV.ini and RCV.zip; the inner zip holds a 16-byte fpga.bin.
            File.WriteAllBytes(image, ZipUtils.CompressionData(new Dictionary<string, byte[]> { { "RCV.ini", Encoding.UTF8.GetBytes(ini) }, { "RCV.zip", ZipUtils.CompressionData(new Dictionary<string, byte[]> { { "fpga.bin", new byte[16] } }) } }));
            var programs = Operation.GetInstance();
            programs.Reload();
            Console.WriteLine($"program imported: {programs.Improt(new[] { image }, out var message)} ({message.Trim()})");
            // First throws if no library file named RCV exists after the import.
            var program = programs.fileOp.ScanFiles.First(f => f.FileName == "RCV");
            Console.WriteLine($"program exported: {programs.ExportFile(program, Path.Combine(work, "RCV-export.image"))}");
            // Both the package and its ini are deleted, by their paths.
            Console.WriteLine($"program deleted: {programs.DeleteFile(new List<string> { program.FilePath, program.FileIniPath })}");
        }
    }
}
