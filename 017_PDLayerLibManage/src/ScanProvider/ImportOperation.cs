/*
 * Imports receive-card program packages into an in-memory list of ProgramFile records, and turns
 * that list into display Program objects. Improt can refuse the whole batch when any file's .ini
 * already exists in the library folder. ImportFile then sorts each path into one of two kinds: a
 * program-extension package must hold one .zip and one .ini with the same base name, and a zip or
 * rar file is read from its already-extracted folder under the import folder. Each name that
 * passes the duplicate checks goes to GetScanBoardIni, which stages the pair in the temp folder,
 * copies it into the scan file path and calls AddProgramFile to replace or append the record in
 * ScanFiles, the list every step reads and changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Collections.ObjectModel;
using Nova.DMLayer.Object.ScanBoard;
using Nova.DMLayer.Common;
using Nova.SampleFrameWork.Utilities;
using PDLayer.License;
using ProgramInfo.Entity;
using Common.Public.Models;
using Controls.MessageBox;
using Common.Log;
using Common.Params;
using LangStrResource;
using Nova.LCT.GigabitSystem.HardwareUpdate;
using System.Threading;

namespace PDLayer.LibManage.ScanProvider
{
    public class ImportOperation
    {
        /// <summary>
        /// Lookups by FileName in this list decide what counts as a duplicate and which record is
        /// replaced. Its Count sets the Number of each new record.
        /// </summary>
        private List<ProgramFile> ScanFiles;
        public ImportOperation(List<ProgramFile> scanFiles) => ScanFiles = scanFiles;

        /// <summary>
        /// Rows are numbered 1, 2, 3 by position, not from each entry's own Number. A null list
        /// yields an empty collection, because the null-conditional Count makes the loop condition
        /// false on the first test.
        /// </summary>
        public ObservableCollection<Program> GetPrograms(List<ProgramFile> filesInfo)
        {
            var listPrograms = new ObservableCollection<Program>();
            for (int i = 0; i < filesInfo?.Count; i++)
            {
                Program scanProgram = new Program
                {
                    ProgramName = filesInfo[i].FileName,
                    ProgramFilePath = filesInfo[i].FilePath,
                    ProgramIniFilePath = filesInfo[i].FileIniPath,
                    ProgramNameWithExtension = Path.GetFileName(filesInfo[i].FilePath),
                    FileTypeStr = ModeBase.GetLangStrEx(filesInfo[i].FileTypeStr, "CabinetStr_ReceiveCarePro"),
                    FileModel = filesInfo[i].FileModel,
                    Version = filesInfo[i].Version,
                    Number = i + 1,
                    MCUVersion=filesInfo[i].MCUVersion,
                    FPGAVersion=filesInfo[i].FPGAVersion,
                    MCUNote=filesInfo[i].MCUNote,
                    FPGANote=filesInfo[i].FPGANote
                };
                listPrograms.Add(scanProgram);
            }
            return listPrograms;
        }
        /// <summary>
        /// Returns true when at least one file was added. With canExsit false, the batch is refused
        /// before anything is staged as soon as one file's .ini is already in the library folder,
        /// and error then holds only that message. Otherwise error carries the success and failure
        /// counts that ImportFile builds, even when it returns false.
        /// </summary>
        public bool Improt(string[] fileName, out string error, bool canExsit = true, bool isCheckRepeat = true, string folderId = null)
        {
            error = string.Empty;
            if (!canExsit)
            {
                string imageRealName;
                bool flag = false;
                foreach (string file in fileName)
                {
                    // Only the existence verdict is used here; the out name is discarded.
                    if (JudgeImportFile(file, out imageRealName))
                    {
                        error = ModeBase.GetLangStrEx("导入文件在程序库中已存在", "ImportProgramTip");
                        flag = true;
                        break;
                    }
                }
                if (flag)
                    return false;
            }

            if (ImportFile(fileName, out error, isCheckRepeat, folderId))
            {
                // ToList builds a new list, so from here on ScanFiles no longer refers to the list
                // handed to the constructor. Later additions are not visible through the caller's
                // reference.
                ScanFiles = ScanFiles.OrderBy(c => c.Number).ToList();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Works in three passes. First, each path is classified and unique inner base names are
        /// collected in dicNoRepeat. Second, when isCheckRepeat is set, names already in ScanFiles
        /// are dropped. Third, each remaining entry is loaded. Returns true only when at least one
        /// load succeeded.
        /// </summary>
        private bool ImportFile(string[] files, out string error, bool isCheckRepeat = true, string folderId = null)
        {
            error = string.Empty;
            // The key is the inner .zip/.ini base name, not the outer file name, so two
            // differently named packages that hold the same inner pair collide. The value is the
            // outer path passed to the loader.
            var dicNoRepeat = new Dictionary<string, string>();
            var listRepeat = new List<string>();
            var listExist = new List<string>();
            var listFailed = new List<string>();
            var listSuccess = new List<string>();

            //依次添加节目
            for (var i = 0; i < files.Length; i++)
            {
                // The extension test is an exact, case-sensitive string comparison. A file
                // matching neither branch is skipped and does not appear in any count.
                if (Path.GetExtension(files[i]) == LibCommon.ProgramExtension)
                {
                    var isValidImage = false;
                    // The whole package is read into memory so that its entry names can be listed.
                    var imageBytes = File.ReadAllBytes(files[i]);
                    var innerFileList = ZipUtils.DecompressionData(imageBytes).Keys.ToList();
                    if (innerFileList.Count > 1)
                    {
                        // Entries other than .ini and .zip are ignored. Exactly two must then
                        // remain, sharing a base name. Example: {a.zip, a.ini, readme.txt} passes
                        // as "a", while {a.zip, b.ini} and {a.zip, a.ini, b.ini} fail.
                        innerFileList = innerFileList.FindAll(c => Path.GetExtension(c) == ".ini" || Path.GetExtension(c) == ".zip");
                        if (innerFileList.Count == 2 &&
                            Path.GetFileNameWithoutExtension(innerFileList[0]) == Path.GetFileNameWithoutExtension(innerFileList[1]))
                        {
                            var filenameWithoutEx = Path.GetFileNameWithoutExtension(innerFileList[0]);
                            var ext1 = Path.GetExtension(innerFileList[0]);
                            var ext2 = Path.GetExtension(innerFileList[1]);

                            if ((ext1 == ".zip" && ext2 == ".ini") || ext2 == ".zip" && ext1 == ".ini")
                            {
                                // A name seen earlier in this batch goes to listRepeat. Because
                                // isValidImage stays false, it is also counted in listFailed
                                // below.
                                if (dicNoRepeat.ContainsKey(filenameWithoutEx))
                                    listRepeat.Add(files[i]);
                                else
                                {
                                    isValidImage = true;
                                    dicNoRepeat.Add(filenameWithoutEx, files[i]);
                                }
                            }
                        }
                    }
                    if (!isValidImage)
                    {
                        listFailed.Add(files[i]);
                    }
                }
                else if(Path.GetExtension(files[i])== LibCommon.ZipExtension||Path.GetExtension(files[i])==LibCommon.RarExtension)//添加文件夹数据
                {
                    // The archive itself is not opened here. It must already be extracted into a
                    // folder named after it under PROGRAM_IMPORT_FOLDER, and Directory.GetFiles
                    // throws if that folder does not exist.
                    var decompressFolder = Path.Combine(ApplicationConstants.PROGRAM_IMPORT_FOLDER, Path.GetFileNameWithoutExtension(files[i]));
                    var innerFileList = GetExtractedFiles(decompressFolder);
                    // If no .ini is present, inifile becomes null and ImportZip counts the file
                    // as failed.
                    var inifile = Path.GetFileNameWithoutExtension(innerFileList.AsEnumerable().FirstOrDefault(r => r.EndsWith(".ini")));
                    var isValidImage = false;

                    // isValidImage goes in as false and the returned value is not read again.
                    // ImportZip records the outcome directly in the shared collections.
                    isValidImage=ImportZip(files, dicNoRepeat, listRepeat, listFailed, i, inifile, isValidImage);
                }
            }

            // listExist holds inner base names, while the other lists hold outer paths. The pass
            // below therefore adds names into listRepeat and listFailed.
            listExist.AddRange(dicNoRepeat.Keys);

            if (isCheckRepeat)
            {
                //异常处理
                foreach (var item in listExist)
                {
                    // FileName in ScanFiles comes from the copied .zip's base name, which is the
                    // same inner name used as the dictionary key. The two sides are therefore
                    // comparable.
                    if (ScanFiles.Find(c => c.FileName == item) != null)
                    {
                        listRepeat.Add(item);
                        // Removing entries works during this loop because the loop walks
                        // listExist, a separate copy of the keys. A name found here counts in both
                        // the repeat total and the failure total.
                        dicNoRepeat.Remove(item);
                        listFailed.Add(item);
                    }
                }

            }

            foreach (var item in dicNoRepeat)
            {
                // Every load clears and reuses the same temp folder, so entries are staged one at
                // a time in this loop.
                if (!AddMemoryByFilePath(item.Value, folderId))
                    listFailed.Add(item.Value);
                else
                {
                    listSuccess.Add(item.Value);
                }
            }
            bool isImportOk = false;
            if (listSuccess.Count > 0)
            {
                // error is overwritten here. The failure part below is appended after a leading
                // space, so with no successes the message starts with that space.
                error = $"{ModeBase.GetLangStrEx("导入成功数量：", "CabinetStr_ImportSucessNum")}{listSuccess.Count}";
                isImportOk = true;
            }
            if (listFailed.Count > 0)
            {
                error += $@" {ModeBase.GetLangStrEx("导入失败数量：", "CabinetStr_ImportFailNum")}{listFailed.Count},{ModeBase.GetLangStrEx("其中重复数量：", "CabinetStr_ImportRepeatNum")}{listRepeat.Count}";
            }

            return isImportOk;
        }

        /// <summary>
        /// The files of an extracted folder, or of its first subfolder when the folder itself holds
        /// none.
        /// </summary>
        private static string[] GetExtractedFiles(string decompressFolder)
        {
            // Only the first subfolder is searched, and only one level deep. With neither files
            // nor subfolders, the empty array is returned.
            var innerFileList = Directory.GetFiles(decompressFolder);
            var directoryList = Directory.GetDirectories(decompressFolder);
            if (innerFileList.Length == 0 && directoryList.Length > 0)
                innerFileList = Directory.GetFiles(directoryList[0]);
            return innerFileList;
        }

        /// <summary>
        /// 添加文件夹节目
        /// </summary>
        /// <param name="files"></param>
        /// <param name="dicNoRepeat"></param>
        /// <param name="listRepeat"></param>
        /// <param name="listFailed"></param>
        /// <param name="i"></param>
        /// <param name="inifile"></param>
        /// <param name="isValidImage"></param>
        private static bool ImportZip(string[] files, Dictionary<string, string> dicNoRepeat, List<string> listRepeat, List<string> listFailed, int i, string inifile, bool isValidImage)
        {
            // The name pair is built from the .ini name alone, so the name and extension checks
            // below always pass. A missing .ini name or the duplicate check can reject the file.
            var   list = new List<string>() { inifile + ".zip", inifile + ".ini" };
            list = list.FindAll(c => Path.GetExtension(c) == ".ini" || Path.GetExtension(c) == ".zip");
            if (!string.IsNullOrEmpty(inifile) && list.Count == 2 &&
                Path.GetFileNameWithoutExtension(list[0]) == Path.GetFileNameWithoutExtension(list[1]))
            {
                var filenameWithoutEx = Path.GetFileNameWithoutExtension(list[0]);
                var ext1 = Path.GetExtension(list[0]);
                var ext2 = Path.GetExtension(list[1]);

                if ((ext1 == ".zip" && ext2 == ".ini") || ext2 == ".zip" && ext1 == ".ini")
                {
                    // The same batch-duplicate rule as for program-extension packages applies,
                    // keyed by the .ini base name.
                    if (dicNoRepeat.ContainsKey(filenameWithoutEx))
                        listRepeat.Add(files[i]);
                    else
                    {
                        isValidImage = true;
                        dicNoRepeat.Add(filenameWithoutEx, files[i]);
                    }
                }
            }
            if (!isValidImage)
            {
                listFailed.Add(files[i]);
            }

            return isValidImage;
        }

        /// <summary>
        /// 由于外部导入文件更改（如程序库界面更换导出节目文件为带文件名前缀，如：”A0405-2000-USBB-0M2-P_V02.03.56.45.image“），所以话filePath可能已不是加载时保存的路径，因此暂不使用perfpath的文件缓存处理，直接使用filepath路径，不做缓存判断
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="folderId"></param>
        /// <returns></returns>
        private bool AddMemoryByFilePath(string filePath, string folderId = null) => GetScanBoardIni(filePath, folderId);//直接装入图片，不判断缓存

        /// <summary>
        /// 装入图片
        /// </summary>
        /// <param name="imageFilePath">图片文件路径，可为.image，或者文件夹形式程序</param>
        /// <returns></returns>
        private bool GetScanBoardIni(string imageFilePath, string folderId = null)
        {
            //因非image扩展名的程序是压缩时候设置扩展名，使用前必须先经解压拷贝到临时文件夹，如果中途取消操作，同时缓存中也不能存在有该文件，因此需要删除节目文件
            LibCommon.ClearTempFile();

            var unziped = false;
            // A path ending in .image is decompressed with the current UI culture's OEM code page
            // for entry names. Any other path is the folder form, whose outer archive is copied in
            // as the .zip.
            if (imageFilePath.EndsWith(".image"))
                unziped = ZipOpreration.DecompressFile(imageFilePath, LibCommon.TempFolder, Thread.CurrentThread.CurrentUICulture.TextInfo.OEMCodePage);
            else//使用表面缓存文件解压后直接生成临时文件
            {
                var decompressFolder = Path.Combine(ApplicationConstants.PROGRAM_IMPORT_FOLDER, Path.GetFileNameWithoutExtension(imageFilePath));//解压文件夹
                var innerFileList = GetExtractedFiles(decompressFolder);
                var inifile = innerFileList.FirstOrDefault(r => r.EndsWith(".ini"));
                // inifile is not null here, because ImportFile only queues a folder archive when
                // its extracted folder held an .ini. TempFolder is joined by plain concatenation,
                // so it has to end with a path separator.
                File.Copy(inifile, LibCommon.TempFolder + Path.GetFileName(inifile), true);
                // This copy does not overwrite, unlike the .ini copy, so it depends on
                // ClearTempFile having emptied the temp folder. The .zip is renamed to the .ini's
                // base name so that both halves of the pair match.
                File.Copy(imageFilePath, LibCommon.TempFolder + Path.GetFileNameWithoutExtension(inifile) + ".zip");
                unziped = true;
            }

            if (unziped == false) return false;
            var scanFileName = Path.GetFileNameWithoutExtension(imageFilePath);
            // Only the first .ini and the first .zip found among the staged files are used.
            var localFiles = Directory.GetFiles(LibCommon.TempFolder + "/", ".", SearchOption.AllDirectories);
            // If no .ini is staged, the .zip is still added with this empty ScanCardIni.
            ScanCardIni iniInfo = new ScanCardIni();
            for (int j = 0; j < localFiles.Length; j++)
            {
                if (Path.GetExtension(localFiles[j]) == LibCommon.IniExtension)
                {
                    // The .ini loop runs before the .zip loop because AddMemory needs the parsed
                    // iniInfo.
                    iniInfo = IniOperation.GetIniInfo(localFiles[j]);
                    File.Copy(localFiles[j], LibCommon.ScanFilePath + Path.GetFileName(localFiles[j]), true);
                    break;
                }
            }
            for (int j = 0; j < localFiles.Length; j++)
            {
                if (Path.GetExtension(localFiles[j]) == LibCommon.ZipExtension)
                {
                    File.Copy(localFiles[j], LibCommon.ScanFilePath + Path.GetFileName(localFiles[j]), true);
                    AddMemory(LibCommon.ScanFilePath + Path.GetFileName(localFiles[j]), Path.GetFileNameWithoutExtension(localFiles[j]), iniInfo, folderId);
                    break;
                }
            }
            // Returns true once staging succeeded, even when no .zip was found and nothing was
            // added.
            return true;
        }
        private void AddMemory(string filePath, string fileName, ScanCardIni scanIni, string folderId = null)
        {
            AddProgramFile(filePath, scanIni, folderId);
        }
        /// <summary>
        /// Builds a record for a .zip already copied into the library folder and replaces any entry
        /// with the same base name. It then reads the MCU and FPGA versions and notes from the
        /// Config.xml inside the zip, and appends the record to ScanFiles.
        /// </summary>
        public void AddProgramFile(string filePath, ScanCardIni scanIni, string folderId = null)
        {
            string fileName = Path.GetFileNameWithoutExtension(filePath);
            // The existing entry is looked up before it is removed below, so its FolderId and
            // Remark can carry over to the new record.
            var programTemporary = ScanFiles.FirstOrDefault(f => f.FileName == fileName);
            // Number is taken before a replaced entry is removed. Example: with entries numbered
            // 1, 2 and 3, replacing entry 2 gives the new record 4, and the list ends as 1, 3, 4.
            ProgramFile program = new ProgramFile
            {
                Number = ScanFiles.Count + 1,
                FileName = fileName,
                FileTypeStr = LangStrResource.ModeBase.GetLangStrEx("接收卡程序", "CabinetStr_ReceiveCarePro"),
                FileType = ProgramFileType.ReceiveCard,
                FilePath = filePath,
                FileIniPath = Path.GetDirectoryName(filePath) + "/" + fileName + LibCommon.IniExtension,
                IniInfo = scanIni,
                FileModel = scanIni.basicInfo.type,
                Version = scanIni.data.dataVersion,
                ModifyTime = string.IsNullOrWhiteSpace(scanIni.time) ? Directory.GetLastWriteTime(filePath).ToString("yyyy-MM-dd HH:mm:ss") : scanIni.time,
                ChipSupports = new List<IniChipInfo>()
            };
            // Folder order of preference: the caller's folderId, then the replaced entry's folder,
            // then the first child folder's Id. If none of these exists, the result is null.
            if (string.IsNullOrEmpty(folderId))
                folderId = programTemporary?.FolderId ?? Operation.GetInstance().FolderOp.Folders.Children.ElementAtOrDefault(0)?.Id;

            program.Remark = programTemporary?.Remark;//旧版本图库节目库数据导入，要备注保留
            program.FolderId = folderId;

            // The null-conditional Count skips the loop when IniInfo or ChipSupports is null. Each
            // FieldFreqAdaps is copied into a new dictionary, so the record does not share that
            // dictionary with IniInfo.
            for (var i = 0; i < program.IniInfo?.ChipSupports?.Count; i++)
            {
                var itemIniChip = new IniChipInfo
                {
                    ChipCode = program.IniInfo.ChipSupports[i].ChipCode,
                    ChipName = program.IniInfo.ChipSupports[i].ChipName,
                    ChipType = program.IniInfo.ChipSupports[i].ChipType,
                    FieldFreqAdaps = new Dictionary<string, bool>(),
                    ChipVersion = program.IniInfo.ChipSupports[i].ChipVersion
                };
                foreach (var item in program.IniInfo.ChipSupports[i].FieldFreqAdaps)
                {
                    itemIniChip.FieldFreqAdaps.Add(item.Key, item.Value);
                }
                program.ChipSupports.Add(itemIniChip);
            }
            ProgramFile tempProgramFile = ScanFiles.Find(c => c.FileName == program.FileName);
            if (tempProgramFile != null)
                ScanFiles?.Remove(tempProgramFile);
            //此处需要解压节目，读取信息
            if (Directory.Exists(ApplicationConstants.TEMP_CONFIG_FILE))
                Directory.Delete(ApplicationConstants.TEMP_CONFIG_FILE, true);
            // TEMP_CONFIG_FILE is deleted first so that leftovers from an earlier package are not
            // read as this one's Config.xml. If UnZip fails, the record is still added, without
            // MCU or FPGA fields.
            if (ZipUtils.UnZip(program.FilePath, ApplicationConstants.TEMP_CONFIG_FILE))
            {
                string configFilDir = ApplicationConstants.TEMP_CONFIG_FILE + "/Config.xml";
                string[] directorys = Directory.GetDirectories(ApplicationConstants.TEMP_CONFIG_FILE);
                // When the zip unpacks into a folder, Config.xml is read from the first
                // subdirectory instead of the root.
                if (directorys != null && Enumerable.Any(directorys))
                {
                    configFilDir = directorys[0] + "/Config.xml";
                }
                DataPackage dataPackage = new DataPackage();
                Commom.Helper.XmlHelper.DeSerializeData(configFilDir, ref dataPackage);

                // Labels are matched case-sensitively. A later entry with the same label
                // overwrites an earlier one.
                foreach (FileConfigInfo fileConfigInfo in dataPackage.FileConfigInfoList)
                {
                    if (fileConfigInfo.FileLabel.Equals("MCU"))//MCU文件
                    {
                        program.MCUVersion = fileConfigInfo.Version;
                        program.MCUNote = fileConfigInfo.Remark;
                    }
                    if (fileConfigInfo.FileLabel.Equals("FPGA"))//FPGA文件
                    {
                        program.FPGAVersion = fileConfigInfo.Version;
                        program.FPGANote = fileConfigInfo.Remark;
                    }
                }
            }

            // The record is appended at the end of the list. Improt restores Number order
            // afterwards.
            ScanFiles?.Add(program);
        }

        /// <summary>
        /// 判断该文件是否可以导入
        /// </summary>
        public bool JudgeImportFile(string file, out string imageRealName)
        {
            imageRealName = "";
            if (Path.GetExtension(file) == LibCommon.ProgramExtension)
            {
                var imageBytes = File.ReadAllBytes(file);
                var innerFileList = ZipUtils.DecompressionData(imageBytes).Keys.ToList();
                // Unlike ImportFile, there is no filtering here: the package must contain exactly
                // two entries.
                if (innerFileList.Count == 2 && Path.GetFileNameWithoutExtension(innerFileList[0]) == Path.GetFileNameWithoutExtension(innerFileList[1]))
                {
                    var filenameWithoutEx = Path.GetFileNameWithoutExtension(innerFileList[0]);
                    var ext1 = Path.GetExtension(innerFileList[0]);
                    var ext2 = Path.GetExtension(innerFileList[1]);

                    if ((ext1 == ".zip" && ext2 == ".ini") || ext2 == ".zip" && ext1 == ".ini")
                    {
                        imageRealName = filenameWithoutEx;
                    }
                }
            }
            if (Path.GetExtension(file) == LibCommon.ZipExtension || Path.GetExtension(file) == LibCommon.RarExtension)
            {
                var decompressFolder = Path.Combine(ApplicationConstants.PROGRAM_IMPORT_FOLDER, Path.GetFileNameWithoutExtension(file));//解压文件夹
                var innerFileList = GetExtractedFiles(decompressFolder);
                var inifile = Path.GetFileNameWithoutExtension(innerFileList.AsEnumerable().FirstOrDefault(r => r.EndsWith("ini")));
                imageRealName = inifile;
            }
            // The whole test is whether the .ini exists in ScanFilePath under the inner name. The
            // .zip is not checked.
            var imageFileName = Path.Combine(LibCommon.ScanFilePath, imageRealName + ".ini");

            return File.Exists(imageFileName);
        }
    }
}
