using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ChipCommon.Helper;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using Nova.DMLayer.Object.Helper;
using Nova.DMLayer.Object.Module;
using Nova.DMLayer.Object.ScanBoard;
using Nova.SampleFrameWork.Utilities;
using ProgramInfo.Entity;

namespace PDLayer.LibManage
{
    /// <summary>
    /// Library files kept as JSON (cabinets .rcfgx2, modules .module2, program .ini).
    /// </summary>
    public static class JsonFileOperation
    {
        /// <summary>
        /// Reads the JSON file into config; false when it is missing or not valid JSON.
        /// </summary>
        public static bool LoadConfigFile<T>(string path, ref T config)
        {
            try
            {
                if (!File.Exists(path))
                {
                    return false;
                }
                config = JsonConvert.DeserializeObject<T>(File.ReadAllText(path, Encoding.UTF8));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads UTF-8 JSON bytes into config; false when they are not valid JSON.
        /// </summary>
        public static bool LoadConfigFile<T>(byte[] data, ref T config)
        {
            try
            {
                config = JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(data));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes config as JSON, replacing the file; false when it cannot be written.
        /// </summary>
        public static bool SaveConfigFile<T>(string path, T config)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, JsonConvert.SerializeObject(config), new UTF8Encoding(false));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The file's text; null when there is no such file.
        /// </summary>
        public static string GetJsonFile(string path)
        {
            return !string.IsNullOrEmpty(path) && File.Exists(path) ? File.ReadAllText(path, Encoding.UTF8) : null;
        }

        public static string GetJsonFromFile(string path)
        {
            return GetJsonFile(path);
        }
    }

    /// <summary>
    /// Zip files of library entries (SharpZipLib).
    /// </summary>
    public static class ZipOpreration
    {
        /// <summary>
        /// Zips the files, named by their paths below baseDir.
        /// </summary>
        public static bool CompressFile(string[] files, string baseDir, string outFilePath, int level)
        {
            try
            {
                using (var zip = new ZipOutputStream(File.Create(outFilePath), StringCodec.FromEncoding(Encoding.UTF8)))
                {
                    zip.SetLevel(level);
                    foreach (var file in files)
                    {
                        var data = File.ReadAllBytes(file);
                        zip.PutNextEntry(new ZipEntry(Path.GetRelativePath(baseDir, file).Replace('\\', '/')) { DateTime = DateTime.Now, Size = data.Length });
                        zip.Write(data, 0, data.Length);
                        zip.CloseEntry();
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Extracts a zip file into destDir; the code page names the entries (UTF-8 unless given).
        /// </summary>
        public static bool DecompressFile(string zipPath, string destDir, int? codePage)
        {
            try
            {
                return DecompressFileBytes(File.ReadAllBytes(zipPath), zipPath, destDir, codePage);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Extracts zip data (read from fileName) into destDir; entries that would land outside
        /// it are skipped.
        /// </summary>
        public static bool DecompressFileBytes(byte[] data, string fileName, string destDir, int? codePage)
        {
            try
            {
                var codec = codePage.HasValue ? StringCodec.FromCodePage(codePage.Value) : StringCodec.FromEncoding(Encoding.UTF8);
                var root = Path.GetFullPath(destDir);
                using (var zip = new ZipFile(new MemoryStream(data), false, codec))
                {
                    foreach (ZipEntry entry in zip)
                    {
                        var target = Path.GetFullPath(Path.Combine(root, entry.Name));
                        if (!target.StartsWith(root, StringComparison.Ordinal))
                        {
                            continue;
                        }
                        if (entry.IsDirectory)
                        {
                            Directory.CreateDirectory(target);
                            continue;
                        }
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        using (var input = zip.GetInputStream(entry))
                        using (var output = File.Create(target))
                        {
                            input.CopyTo(output);
                        }
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// The library index entries of library files.
    /// </summary>
    public static class FileConvert
    {
        /// <summary>
        /// The cabinet library entry of a cabinet file; null for a card without a cabinet.
        /// </summary>
        public static CabinetLibInfo CabFileToCabinetLibInfo(this ReceiverCard card)
        {
            var construction = card?.ConstData?.CabinetConstructionInfo;
            if (construction == null)
            {
                return null;
            }
            var module = construction.ModuleInfos != null && construction.ModuleInfos.Length > 0 ? construction.ModuleInfos[0] : null;
            var fileProperty = construction.FilePropertySet;
            return new CabinetLibInfo
            {
                FileID = card.CabinetConfigGuid.ToHexStrFromByte(),
                CabinetName = fileProperty?.Name,
                Width = construction.Width,
                Height = construction.Height,
                DriverChip = construction.ModuleDriverChipType.ToString(),
                DriverChipVersion = ChipVersionHelper.GetCurrentChipMainVersionByCodeAndPro(construction.ModuleDriverChipType, construction.ModuleDriverTypePro).ToString(),
                ScanCount = module?.ScanType ?? 0,
                CabinetReport = fileProperty?.CabinetReportName,
                Manufacturer = fileProperty?.Manufacturer,
                AmendmentNum = fileProperty?.AmendmentNum ?? 0,
                NewState = fileProperty?.NewState ?? default(NcfPackageUtils.CabinetFileStatusNew),
                IsIrRegular = card.Scanboard02Info?.IsIrRegularNew ?? false,
                ProgramName = card.Program?.ProgramName,
                Version = card.Program?.Version,
                MCUVersion = card.Program?.MCUVersion,
                MCUNote = card.Program?.MCUNote,
                FPGAVersion = card.Program?.FPGAVersion,
                FPGANote = card.Program?.FPGANote,
                ModifyTime = DateTime.Now,
            };
        }

        /// <summary>
        /// The module library entry of a module; null for none.
        /// </summary>
        public static ModuleLibInfo ModFileToModuleLibInfo(LEDModuleObject module)
        {
            if (module == null)
            {
                return null;
            }
            return new ModuleLibInfo
            {
                ModuleName = module.Name,
                FolderID = module.FolderID ?? string.Empty,
                DriverChipType = module.DriverChipType,
                DriverTypePro = module.DriverTypePro,
                DriverChip = ((int)module.DriverChipType).ToString(),
                ModifyTime = DateTime.Now,
            };
        }

        /// <summary>
        /// The object a JSON text describes; default(T) for empty or invalid text.
        /// </summary>
        public static T ToObject<T>(this string json)
        {
            try
            {
                return Commom.Helper.JsonHelper.FromJson<T>(json);
            }
            catch (JsonException)
            {
                return default(T);
            }
        }
    }

    /// <summary>
    /// The descriptions (.ini) of programs in the program library.
    /// </summary>
    public static class ScanCardIniHelper
    {
        /// <summary>
        /// For a program built on a base program (IsScanCBBMaster), whether the library holds the
        /// base program's description (its data version is ScanCBBVersion); newScanCBBVersion is
        /// that version.
        /// </summary>
        public static bool ExsitIniInfoByScanVersion(ScanCardIni ini, out string newScanCBBVersion)
        {
            newScanCBBVersion = ini?.ScanCBBVersion;
            return ini != null && ini.IsScanCBBMaster && FindBasicIni(ini.ScanCBBVersion) != null;
        }

        /// <summary>
        /// Adds to ini the driver chips its base program supports and it does not list yet.
        /// </summary>
        public static List<IniChipInfo> GetChipSupportsFromBasicIniFile(ScanCardIni ini)
        {
            var basic = FindBasicIni(ini?.ScanCBBVersion);
            if (basic == null)
            {
                return ini?.ChipSupports;
            }
            foreach (var chip in basic.ChipSupports)
            {
                if (!ini.ChipSupports.Exists(c => c.ChipCode == chip.ChipCode))
                {
                    ini.ChipSupports.Add(chip);
                }
            }
            return ini.ChipSupports;
        }

        private static ScanCardIni FindBasicIni(string dataVersion)
        {
            if (string.IsNullOrEmpty(dataVersion) || !Directory.Exists(LibCommon.ScanFilePath))
            {
                return null;
            }
            foreach (var file in Directory.GetFiles(LibCommon.ScanFilePath, "*" + LibCommon.IniExtension))
            {
                var ini = JsonFileOperation.GetJsonFile(file).ToObject<ScanCardIni>();
                if (ini?.data?.dataVersion == dataVersion && !ini.IsScanCBBMaster)
                {
                    return ini;
                }
            }
            return null;
        }
    }
}
