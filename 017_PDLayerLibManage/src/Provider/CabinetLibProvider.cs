/*
 * Keeps an in-memory index of cabinet library files across two folders, each file being a
 * JSON-serialised ReceiverCard. In the old folder, files are named by cabinet name; in the id
 * folder, they are named by the hex form of the cabinet's config GUID, and each folder has its own
 * XML list. LoadFileConfig must run first, because InitFilePath sets the XML paths and the suffix
 * that every path helper appends. Loading scans both folders, reconciles the lists with the files
 * found and rewrites both XML files; SaveLib, EditLib and DeleteLib then change files and lists
 * together and resave the XML after each change. Package import reads a manifest, unpacks each
 * listed nested archive, separates new cabinets from ones already present and saves the new ones
 * through ImportCabinetFiles, SaveData2Lib and SaveLib, while export copies chosen files to a
 * temporary folder and packs it.
 */
using ChipCommon.Helper;
using Commom.Helper;
using Common.ImageQuality.CommonData;
using Common.Log;
using Controls.MessageBox;
using Newtonsoft.Json;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.CabinetConstruction;
using Nova.DMLayer.Object.Helper;
using Nova.DMLayer.Object.ScanBoard;
using Nova.SampleFrameWork.Utilities;
using PDLayer.License;
using PDLayer.LibManage.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace PDLayer.LibManage.Provider
{
    public class CabinetLibProvider
    {
        /// <summary>
        /// Card model names for which HaveImagequalityInfo demands complete image quality data;
        /// NeedImagequality matches them together with _5Gcards using a case-insensitive
        /// comparison, so "a8s pro" and "A8S PRO" both count as "A8s Pro".
        /// </summary>
        private static List<string> _cardsWhichNeedImagequality = new List<string>() { "A8s", "A8sPro","A8s Pro", "A10sPro", "A10s Pro", "A10sPlus", "A10s Plus" };

        /// <summary>
        ///     5G系列异形屏配置PP的ID值
        /// </summary>
        private static List<string> _5Gcards = new List<string>() { "XA10-N", "XA10_N", "XA10", "ROE-N1", "ROE_N1", "X900-1", "X900_1", "RX300", "CA50E", "CA50C", "XA50", "XA50Pro", "XA50 Pro", "MA50", "MA50-HX", "MA50_HX", "MA50-H", "MA50_H", "MA50-X", "MA50_X", "LSA5GE", "LSA5G", "BOE-N50", "BOE_N50", "BOE-N50-HF", "BOE_N50_HF", "YSXA50", "RV10SPro", "RV10S Pro" };

        /// <summary>
        ///     箱体库文件列表
        /// </summary>
        private static CabinetLibInfos _cFileInfo = new CabinetLibInfos();

        /// <summary>
        ///     老版本保存方式
        /// </summary>
        private static CabinetLibInfos _oldFiles = new CabinetLibInfos();
        /// <summary>
        ///     箱体库配置文件路径
        /// </summary>
        private static string _xmlConfigPath { get; set; } = LibCommon.DefaultCabinetLibpath + LibCommon.DefaultCabinetLibFile;

        /// <summary>
        ///     XML配置路径(guid)
        /// </summary>
        private static string _xmlConfigByIdPath { get; set; } = LibCommon.CabinetLibByIdPath + LibCommon.DefaultCabinetLibFile;

        /// <summary>
        ///     XML文件名字
        /// </summary>
        private static string _xmlName { get; set; } = LibCommon.DefaultCabinetLibFile;

        /// <summary>
        ///     XML。后缀
        /// </summary>
        private static string _xmlSuffix { get; set; } = LibCommon.XMLExtension;


        /// <summary>
        ///     箱体文件后缀
        /// </summary>
        private static string _suffix { get; set; }

        /// <summary>
        /// Receives the FileID of every cabinet saved through SaveData2Lib, in save order; this
        /// class only appends to it, so a caller reads or clears it to learn which cabinets an
        /// import added.
        /// </summary>
        public static List<string> listname = new List<string>();

        /// <summary>
        /// Exposes the newer-format index directly; assigning it swaps the whole in-memory list
        /// without writing any XML, so the new list is persisted only when a later call rewrites
        /// the by-id XML.
        /// </summary>
        public static CabinetLibInfos CFileInfo
        {
            get
            {
                return _cFileInfo;
            }
            set
            {
                _cFileInfo = value;
            }
        }

        /// <summary>
        /// 装载箱体库文件
        /// </summary>
        /// <returns></returns>
        public static bool LoadFileConfig()
        {
            // The stopwatch and the two log lines bracket the load so its elapsed milliseconds
            // appear in the log; the closing line is written only when the consistency check in
            // GetCabinetFiles passes.
            LogHelper.WriteLog("箱体库加载耗时.Star", "", ErrLevel.Info);
            Stopwatch watcherCcModuleFile = Stopwatch.StartNew();
            // InitFilePath has to run before any scan, since it reads the configured XML paths and
            // sets _suffix, which GetFullFileName and GetFullFileNameByCabinetId append to every
            // cabinet name.
            InitFilePath();
            // 获取文件列表
            bool result = true;
            // GetCabinetFiles rebuilds both indexes and returns false when the number of cabinet
            // files in the id folder disagrees with the number of entries loaded from that
            // folder's XML list.
            result = GetCabinetFiles();
            // 更新Xml 文件
            UpdateXMLFile();
            // Both XML lists are rewritten even when the check failed, so the files on disk
            // reflect what the scan found; UpdateOldXMLFile is called with no name, so it deletes
            // nothing and only saves _oldFiles.
            UpdateOldXMLFile();
            if (!result)
            {
                return result;
            }

            LogHelper.WriteLog("箱体库加载耗时.End", watcherCcModuleFile.ElapsedMilliseconds.ToString(), ErrLevel.Info);
            return true;
        }

        /// <summary>
        /// Variant of LoadFileConfig that rebuilds the newer index from the id-folder cabinet files
        /// themselves through UpdateWithFileId instead of keeping the entries read from the XML
        /// list, and logs any exception instead of throwing it. It does not call InitFilePath, so
        /// it relies on paths and the suffix set by an earlier LoadFileConfig.
        /// </summary>
        public static void LoadFileConfigAddFileName()
        {
            try
            {

                List<string> oldFilesName = new List<string>();
                CabinetLibInfos oldCabinets = new CabinetLibInfos();
                // 获取文件列表
                bool result = GetCabinetFilesOld(oldFilesName, ref oldCabinets);
                if (result)
                {
                    UpdateOld(oldFilesName, ref oldCabinets);
                }

                // GetCabinetFilesOld hands back a non-null list through ref, so _oldFiles ends up
                // holding the reconciled old-format entries that UpdateOldXMLFile later saves and
                // prunes.
                _oldFiles = oldCabinets ?? new CabinetLibInfos() { LibList = new List<CabinetLibInfo>() };

                List<string> newFilesName = new List<string>();
                CabinetLibInfos newCabinets = new CabinetLibInfos();
                GetCabinetFilesNew(newFilesName, ref newCabinets);
                newCabinets.LibList.AddRange(oldCabinets.LibList);
                // UpdateWithFileId clears the list before reading the files, so the newer entries
                // come purely from the id-folder files; the old-format entries are appended after
                // it so both kinds appear in one index.
                UpdateWithFileId(newFilesName, ref newCabinets);
                newCabinets.LibList.AddRange(oldCabinets.LibList);
                _cFileInfo = newCabinets;
                // 更新Xml 文件
                UpdateXMLFile();
                UpdateOldXMLFile();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(new MsgInfo() { Content = ex.ToString(), Caption = "后台线程添加箱体文件报错" });
            }

        }




        /// <summary>
        /// 获取实例
        /// </summary>
        public static bool GetCabinetFiles()
        {
            // Old-format files are handled first so _oldFiles is ready before the newer index is
            // built; UpdateOld runs only when the old XML list loaded without error or was absent.
            List<string> oldFilesName = new List<string>();
            CabinetLibInfos oldCabinets = new CabinetLibInfos();
            // 获取文件列表
            bool result = GetCabinetFilesOld(oldFilesName, ref oldCabinets);
            if (result)
            {
                UpdateOld(oldFilesName, ref oldCabinets);
            }

            _oldFiles = oldCabinets ?? new CabinetLibInfos() { LibList = new List<CabinetLibInfo>() };

            List<string> newFilesName = new List<string>();
            CabinetLibInfos newCabinets = new CabinetLibInfos();
            GetCabinetFilesNew(newFilesName, ref newCabinets);
            // The newer index ends up with the id-folder XML entries followed by every old-format
            // entry, so lookups elsewhere in this class see both kinds through _cFileInfo.
            newCabinets.LibList.AddRange(oldCabinets.LibList);
            _cFileInfo = newCabinets;
            // Subtracting the old-format count leaves the number of entries that came from the
            // id-folder XML, which must equal the number of cabinet files found there. Example: 4
            // files, 4 XML entries and 2 old entries give 6 - 2 = 4, so true; a fifth file missing
            // from the XML gives 5 against 4, so false.
            if (newFilesName.Count != (newCabinets.LibList.Count - _oldFiles.LibList.Count))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Scans only the top level of the id folder: the XML whose full path equals the configured
        /// by-id XML path is loaded as the index, every file with the cabinet extension is
        /// collected into filesName, and all other files are ignored.
        /// </summary>
        private static bool GetCabinetFilesNew(List<string> filesName, ref CabinetLibInfos cabinetLibInfos)
        {
            bool result = true;

            string[] files = Directory.GetFiles(LibCommon.CabinetLibByIdPath, "*", SearchOption.TopDirectoryOnly);
            for (int i = 0; i < files.Length; i++)
            {
                var str = Path.GetExtension(files[i]);
                // Comparing the full path as well as the extension keeps any other XML file in the
                // folder from being loaded as the index; the match is an exact, case-sensitive
                // string comparison.
                if (str == _xmlSuffix && _xmlConfigByIdPath == files[i])
                {
                    result = XmlOperation.LoadConfigFile<CabinetLibInfos>(_xmlConfigByIdPath, ref cabinetLibInfos);
                }
                else if (str == LibCommon.CabinetExtension)
                {
                    filesName.Add(files[i]);
                }
            }

            // A missing, unreadable or empty XML list all end in a fresh empty list, so callers
            // can add to LibList without checking for null.
            if (cabinetLibInfos == null || cabinetLibInfos.LibList?.Any() != true)
            {
                cabinetLibInfos = new CabinetLibInfos { LibList = new List<CabinetLibInfo>() };
            }

            // 旧版本文件存储修改
            cabinetLibInfos.LibVision = "1.1.3.0";

            // result stays true when the folder holds no XML list; it is false only when the list
            // was found but failed to load.
            return result;
        }

        /// <summary>
        /// Rebuilds the index from the given files alone: the list is cleared, each file is read as
        /// a ReceiverCard and converted, and any file that fails to read, reads as null, carries no
        /// config GUID or does not convert is deleted from disk and skipped. Unlike UpdateOld, a
        /// file that fails to load is deleted rather than left in place.
        /// </summary>
        public static void UpdateWithFileId(List<string> filesName, ref CabinetLibInfos cabinetLibInfos)
        {
            if (cabinetLibInfos.LibList?.Any() != true)
            {
                cabinetLibInfos.LibList = new List<CabinetLibInfo>();
            }
            List<string> tmpFiles = new List<string>();
            // Iterating over a copy leaves the caller's list of names untouched while the loop
            // runs.
            tmpFiles.AddRange(filesName);
            
            cabinetLibInfos.LibList.Clear();

            

            foreach (string file in tmpFiles)
            {
                string fileName = Path.GetFileNameWithoutExtension(file);

                ReceiverCard libFile = null;
                if (!JsonFileOperation.LoadConfigFile(file, ref libFile))
                {
                    // These RemoveAll calls compare each entry's FileID with the file name without
                    // extension, dropping any entry already added under that name before the file
                    // is skipped.
                    cabinetLibInfos.LibList.RemoveAll(r => r.FileID == fileName);
                    File.Delete(file);
                    continue;
                }

                if (libFile == null)
                {
                    var isExist = File.Exists(file);
                    LogHelper.WriteLog("CabinetLibProvider.Update", "ErrorFile Delete" + file + " " + isExist, ErrLevel.Warn);
                    if (isExist)
                    {
                        File.Delete(file);
                    }

                    cabinetLibInfos.LibList.RemoveAll(r => r.FileID == fileName);
                    continue;
                }

                // UpdateReceiveCardType derives FileID from this GUID, so a card without one could
                // not be indexed in the id folder and its file is removed.
                if (libFile.CabinetConfigGuid?.Any() != true)
                {
                    var isExist = File.Exists(file);
                    LogHelper.WriteLog("CabinetLibProvider.Update", "ErrorFile no FileID" + file + " " + isExist, ErrLevel.Warn);
                    if (isExist)
                    {
                        File.Delete(file);
                    }

                    cabinetLibInfos.LibList.RemoveAll(r => r.FileID == fileName);
                    continue;
                }

                CabinetLibInfo info = FileConvert.CabFileToCabinetLibInfo(libFile);

                if (info == null)
                {
                    var isExist = File.Exists(file);
                    LogHelper.WriteLog("CabinetLibProvider.Update", "ErrorFile Delete" + file + " " + isExist, ErrLevel.Warn);
                    LogHelper.WriteLog("CabinetLibProvider.Update", JsonFileOperation.GetJsonFile(file), ErrLevel.Warn);
                    if (isExist)
                    {
                        File.Delete(file);
                    }

                    cabinetLibInfos.LibList.RemoveAll(r => r.FileID == fileName);
                    continue;
                }


                // When two files convert to the same non-empty FileID, the earlier entry is
                // removed and the later one kept, so the last file in directory order wins while
                // both files remain on disk.
                CabinetLibInfo oldInfo = cabinetLibInfos.LibList.FirstOrDefault(f => !string.IsNullOrEmpty(f.FileID) && f.FileID == info.FileID);
                if (oldInfo != null)
                {
                    LogHelper.WriteLog("CabinetLibProvider.Update", "SameFile Delete" + file, ErrLevel.Warn);
                    cabinetLibInfos.LibList.Remove(oldInfo);
                }

                cabinetLibInfos.LibList.Add(info);
            }
        }


        /// <summary>
        /// Same scan as GetCabinetFilesNew but over the old-format folder: Directory.GetFiles
        /// without a pattern lists only the top level, the configured old XML list is loaded, and
        /// cabinet-extension files are collected by full path.
        /// </summary>
        private static bool GetCabinetFilesOld(List<string> filesName, ref CabinetLibInfos cabinetLibInfos)
        {
            bool result = true;

            string[] files = Directory.GetFiles(LibCommon.DefaultCabinetLibpath);
            for (int i = 0; i < files.Length; i++)
            {
                var str = Path.GetExtension(files[i]);
                if (str == _xmlSuffix && _xmlConfigPath == files[i])
                {
                    result = XmlOperation.LoadConfigFile<CabinetLibInfos>(_xmlConfigPath, ref cabinetLibInfos);
                }
                else if (str == LibCommon.CabinetExtension)
                {
                    filesName.Add(files[i]);
                }
            }

            // Guarantees a non-null, possibly empty LibList for UpdateOld; unlike the newer scan,
            // no LibVision is stamped here.
            if (cabinetLibInfos == null || cabinetLibInfos.LibList?.Any() != true)
            {
                cabinetLibInfos = new CabinetLibInfos { LibList = new List<CabinetLibInfo>() };
            }


            return result;
        }


        /// <summary>
        /// Brings the old-format index in line with the old folder. When the file count differs
        /// from the entry count, every file is reread; when they match, only files whose name has
        /// no entry and entries with an empty ReceiveCardType are reread. Example: 3 files and 3
        /// entries with one entry lacking ReceiveCardType reread one file, while 4 files and 3
        /// entries reread all 4.
        /// </summary>
        public static bool UpdateOld(List<string> filesName, ref CabinetLibInfos cabinetLibInfos)
        {
            if (cabinetLibInfos.LibList?.Any() != true)
            {
                cabinetLibInfos.LibList = new List<CabinetLibInfo>();
            }
            List<string> tmpFiles = new List<string>();

            if (filesName.Count!=cabinetLibInfos.LibList.Count)
            {
                tmpFiles.AddRange(filesName);

                cabinetLibInfos.LibList.Clear();
            }
            else
            {
                var list = cabinetLibInfos.LibList;
                // Entries lacking ReceiveCardType are mapped back to a file path built from the
                // old folder, the cabinet name and the cabinet extension, so they are reread and
                // refilled even though their name is already listed.
                var filesNameOld = cabinetLibInfos.LibList.Where(w => string.IsNullOrEmpty(w.ReceiveCardType)).Select(s => Path.Combine(LibCommon.DefaultCabinetLibpath, s.CabinetName + LibCommon.CabinetExtension)).ToList();
                tmpFiles = filesName.Where(w => !list.Exists(e => Path.GetFileNameWithoutExtension(w) == e.CabinetName)).ToList();
                tmpFiles.AddRange(filesNameOld.Where(w => !tmpFiles.Exists(e => e == w)));
                // 如果数量一致 则不需要重新加载
            }

            // An empty queue means the XML list already matches the folder, so the entries are
            // kept exactly as loaded.
            if (tmpFiles?.Any() != true)
            {
                return true;
            }

            foreach (string file in tmpFiles)
            {
                ReceiverCard libFile = null;
                // A file that fails to load is skipped and left on disk, whereas a null card or a
                // failed conversion leads to the file being deleted.
                if (!JsonFileOperation.LoadConfigFile(file, ref libFile))
                {
                    continue;
                }

                if (libFile == null)
                {
                    LogHelper.WriteLog("CabinetLibProvider.UpdateOld", "ErrorFile Delete" + file, ErrLevel.Warn);
                    File.Delete(file);
                    continue;
                }

                CabinetLibInfo info = FileConvert.CabFileToCabinetLibInfo(libFile);

                if (info == null)
                {
                    LogHelper.WriteLog("CabinetLibProvider.UpdateOld", "ErrorFile Delete" + file, ErrLevel.Warn);
                    LogHelper.WriteLog("CabinetLibProvider.UpdateOld", JsonFileOperation.GetJsonFile(file), ErrLevel.Warn);
                    File.Delete(file);
                    continue;
                }

                // Old-folder entries are keyed by cabinet name, so a reread file replaces the
                // existing entry of the same name.
                CabinetLibInfo oldInfo = cabinetLibInfos.LibList.FirstOrDefault(f => f.CabinetName == info.CabinetName);
                if (oldInfo != null)
                {
                    LogHelper.WriteLog("CabinetLibProvider.UpdateOld", "SameFile Delete" + file, ErrLevel.Warn);
                    cabinetLibInfos.LibList.Remove(oldInfo);
                }

                cabinetLibInfos.LibList.Add(info);
            }
            // Final pass keeps the first entry for each cabinet name, dropping any duplicate names
            // that came in from the XML list.
            cabinetLibInfos.LibList = cabinetLibInfos.LibList.DistinctBy(d => d.CabinetName).ToList();
            return true;
        }


        /// <summary>
        /// 初始化文件路径
        /// </summary>
        private static void InitFilePath()
        {
            // Each path is read from LibFileConfig's singleton, so the LibCommon defaults given in
            // the field initialisers apply only until this runs.
            _xmlConfigPath = LibFileConfig.GetInstance().GetFileConfig().CabinetXMLConfig;

            _xmlConfigByIdPath = LibFileConfig.GetInstance().GetFileConfig().CabinetByIdXMLConfig;

            _xmlName = LibFileConfig.GetInstance().GetFileConfig().CabinetXMLName;
            // _suffix has no initialiser; until this line runs, name plus a null suffix is just
            // the name, so path helpers would build names without an extension.
            _suffix = LibCommon.CabinetExtension;
        }

        /// <summary>
        /// 更新箱体列表
        /// </summary>
        /// <param name="filesName">箱体文件名</param>
        /// <returns></returns>
        public static bool Update(List<string> filesName)
        {
            // Adds or replaces entries in the newer index from the given files without writing
            // either XML list, so persisting the result needs a later UpdateXMLFile call through
            // another member.
            if (_cFileInfo.LibList == null)
            {
                _cFileInfo.LibList = new List<CabinetLibInfo>();
            }

            foreach (string file in filesName)
            {
                ReceiverCard libFile = null;
                // Read failures are skipped and the file kept, while a null card or a failed
                // conversion deletes the file.
                if (!JsonFileOperation.LoadConfigFile(file, ref libFile))
                {
                    continue;
                }

                if (libFile == null)
                {
                    LogHelper.WriteLog("CabinetLibProvider.Update", "ErrorFile Delete" + file, ErrLevel.Warn);
                    File.Delete(file);
                    continue;
                }

                CabinetLibInfo info = FileConvert.CabFileToCabinetLibInfo(libFile);

                if (info == null)
                {
                    LogHelper.WriteLog("CabinetLibProvider.Update", "ErrorFile Delete" + file, ErrLevel.Warn);
                    LogHelper.WriteLog("CabinetLibProvider.Update", JsonFileOperation.GetJsonFile(file), ErrLevel.Warn);
                    File.Delete(file);
                    continue;
                }

                // An entry without a FileID is matched by cabinet name and one with a FileID is
                // matched by FileID; a matched entry is removed and the newly read entry is
                // appended at the end.
                CabinetLibInfo oldInfo =
                    _cFileInfo.LibList.FirstOrDefault(f => (string.IsNullOrEmpty(f.FileID) && f.CabinetName == info.CabinetName) || (!string.IsNullOrEmpty(f.FileID)) && f.FileID == info.FileID);
                if (oldInfo != null)
                {
                    LogHelper.WriteLog("CabinetLibProvider.Update", "SameFile Delete" + file, ErrLevel.Warn);
                    LogHelper.WriteLog("CabinetLibProvider.Update", JsonFileOperation.GetJsonFile(file), ErrLevel.Warn);
                    File.Delete(file);
                    _cFileInfo.LibList.Remove(oldInfo);
                }

                _cFileInfo.LibList.Add(info);
            }

            return true;
        }

        /// <summary>
        /// 删除箱体
        /// </summary>
        /// <param name="filesName">箱体名称列表</param>
        /// <returns></returns>
        public static bool DeleteLib(List<string> filesName)
        {
            // Each name may be a FileID or, for old-format entries, a cabinet name; files are
            // deleted from both folders before the index is searched, so a name with files but no
            // entry still loses its files while turning the result false.
            bool allOk = true;
            if (_cFileInfo.LibList == null)
            {
                return false;
            }
            // 开始两条路径，一条是从文件进入一个是从列表进入
            // 兼容原来的软件
            //文件预先保留
            foreach (string file in filesName)
            {
                // 删除清单
                try
                {
                    // The deletions are wrapped in a try so a failure on one name is logged with
                    // that name and the index entry is still looked up and removed.
                    LogHelper.WriteLog(new MsgInfo
                    {
                        Caption = "CabinetLibProvider.DeleteLib",
                        Content = "file delete" + file,
                        ErrLevel = ErrLevel.Info
                    });
                    // 原路径
                    File.Delete(GetFullFileName(file));
                    // 新路径
                    string[] files = Directory.GetFiles(LibCommon.CabinetLibByIdPath, file + ".*", SearchOption.TopDirectoryOnly);

                    foreach (var f in files)
                    {
                        File.Delete(f);
                    }
                    // In the old folder, files named with the name followed by "file" and any
                    // extension are removed here; the plain old-format file was already deleted
                    // through GetFullFileName.
                    files = Directory.GetFiles(LibCommon.DefaultCabinetLibpath, file + "file.*", SearchOption.TopDirectoryOnly);

                    foreach (var f in files)
                    {
                        File.Delete(f);
                    }
                }
                catch (Exception exception)
                {
                    LogHelper.WriteLog("DeleteLib", exception.ToString() + Environment.NewLine + file, ErrLevel.Warn);
                }

                // Same matching rule as Update: cabinet name for entries without a FileID, FileID
                // otherwise; only the first match is removed.
                CabinetLibInfo cabinetLibInfo = _cFileInfo.LibList.FirstOrDefault(c => (string.IsNullOrEmpty(c.FileID)&& file == c.CabinetName) ||
                (!string.IsNullOrEmpty(c.FileID) && c.FileID == file));
                if (cabinetLibInfo != null)
                {
                    _cFileInfo.LibList.Remove(cabinetLibInfo);
                    // Both XML lists are rewritten for every removed entry, and passing the
                    // cabinet name makes UpdateOldXMLFile also delete that name's old-folder files
                    // and drop it from _oldFiles.
                    UpdateXMLFile();
                    UpdateOldXMLFile(cabinetLibInfo.CabinetName);
                }
                else
                {
                    // A name with no entry marks the whole call as failed, but the loop carries on
                    // with the remaining names.
                    allOk = false;
                    continue;
                }
            }
            return allOk;
        }

        #region 导入Ncf

        /// <summary>
        /// 导入箱体文件
        /// </summary>
        /// <param name="dicSameName">待导入的箱体数据（文件名，箱体数据，报备图片）</param>
        /// <param name="overWriteOrSaveAs">是否覆盖同名文件，否则保存副本</param>
        /// <returns>导入失败的文件名列表</returns>
        public static List<string> ImportCabinetFiles(List<Tuple<string, byte[], byte[]>> dicSameName, bool overWriteOrSaveAs)
        {
            // Each tuple holds a file name, the serialised cabinet bytes and an optional report
            // image; the returned list collects the names that failed to parse, failed to save or
            // threw an exception.
            List<string> listfaild = new List<string>();
            foreach (var item in dicSameName)
            {
                byte[] data = item.Item2;
                try
                {
                    ReceiverCard receiverCard = null;

                    if (!GetCabinetObject(data, ref receiverCard))
                    {
                        listfaild.Add(item.Item1);
                        continue;
                    }

                    // For an M3 chip whose cabinet header already says M3UPro, that value is
                    // pushed down to every module's DriverTypePro so the modules agree with the
                    // header.
                    if (receiverCard.ConstData.CabinetConstructionInfo.ModuleDriverChipType == (byte)EnumChipSeries.M3 && receiverCard.ConstData.CabinetConstructionInfo.ModuleDriverTypePro == (byte)EnumProM3.M3UPro)
                    {
                        receiverCard.ConstData.CabinetConstructionInfo.ModuleDriverTypePro = (byte)EnumProM3.M3UPro;
                        foreach (var module in receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos)
                        {
                            module.DriverTypePro = (byte)EnumProM3.M3UPro;
                        }

                    }

                    // Cabinets without a config GUID get one from FileIdHelper before saving,
                    // because both the saved file and its index entry are named by that id.
                    if (receiverCard.CabinetConfigGuid?.Any() != true)
                    {
                        FileIdHelper.SetCabinetFileId(ref receiverCard, false);
                    }

                    // With overwrite, SaveLib may replace an existing file with the same id.
                    // Without it, FileIdHelper is called again with true before saving, and
                    // SaveLib refuses to write when a file with that id already exists.
                    if (overWriteOrSaveAs)
                    {
                        if (!SaveData2Lib(receiverCard, overWriteOrSaveAs))
                        {
                            listfaild.Add(item.Item1);
                        }
                    }
                    else
                    {
                        FileIdHelper.SetCabinetFileId(ref receiverCard, true);
                        if (!SaveData2Lib(receiverCard))
                        {
                            listfaild.Add(item.Item1);
                        }
                    }
                }
                catch (Exception)
                {
                    listfaild.Add(item.Item1);
                }
            }
            return listfaild;
        }

        /// <summary>
        /// Sets the cabinet's NewState to New and res to the description of
        /// SateInfoAll.TonePropertyIncomplete when required image quality data is missing;
        /// otherwise res is null and NewState stays as it was. The null checks only guard the path
        /// to FilePropertySet.
        /// </summary>
        public static void SetCabFileState(ReceiverCard ReceiverCard, out string res)
        {
            if (ReceiverCard != null &&
                ReceiverCard.ConstData != null &&
                ReceiverCard.ConstData.CabinetConstructionInfo != null &&
                ReceiverCard.ConstData.CabinetConstructionInfo.FilePropertySet != null &&
                !HaveImagequalityInfo(ReceiverCard))
            {
                ReceiverCard.ConstData.CabinetConstructionInfo.FilePropertySet.NewState = NcfPackageUtils.CabinetFileStatusNew.New;
                res = SateInfoAll.TonePropertyIncomplete.Description();
            }
            else
            {
                res = null;
            }
        }

        /// <summary>
        /// Tests membership in both name lists with OrdinalIgnoreCase, so "ma50-hx" matches
        /// "MA50-HX"; a null or unlisted name returns false.
        /// </summary>
        public static bool NeedImagequality(string cardName)
        {
            // Building a fresh list on every call keeps the two static lists themselves unchanged.
            List<string> cards = new List<string>(); ;

            // 非异形屏的条件
            cards.AddRange(_cardsWhichNeedImagequality);
            // 异形屏的条件
            cards.AddRange(_5Gcards);

            return cards.Any(s => s.Equals(cardName, StringComparison.OrdinalIgnoreCase));
        }
        /// <summary>
        /// Same case-insensitive test as NeedImagequality but against _5Gcards only, so "A8s"
        /// returns false here although NeedImagequality accepts it.
        /// </summary>
        public static bool NeedTempCorr(string cardName)
        {
            List<string> cards = new List<string>(); ;

            cards.AddRange(_5Gcards);

            return cards.Any(s => s.Equals(cardName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// 判断ReceiverCard中是否拥有画质数据
        /// </summary>
        /// <param name="card"></param>
        /// <returns></returns>
        static private bool HaveImagequalityInfo(ReceiverCard card)
        {
            // Starts as true, so a model that needs quality data but has an empty
            // ChipListImageQuality still counts as having it; the first failing entry turns it
            // false and ends the loop.
            bool haveImagequality = true; //设置标志位 true=拥有画质数据 false=未拥有画质数据
            string fileModel = card.Program.FileModel;
            //1. 检查是否为不需要画质设计的模组
            if (!NeedImagequality(fileModel))
            {
                return true; //不需要画质数据的情况返回true
            }

            //2. 如果模型类型需要画质数据
            foreach (var kvp in card.ChipListImageQuality)
            {
                CollectModelParent temp = null;
                if (kvp.Value == null)
                {
                    haveImagequality = false;
                    break;
                }
                // A key that is already a CollectModelParent is used as is; any other key object
                // is turned into text with ToString and parsed as JSON before IsComplete is read.
                var t = kvp.Key.GetType();
                if (t == typeof(CollectModelParent))
                {
                    temp = kvp.Key as CollectModelParent;
                }
                else
                {
                    temp = JsonHelper.FromJson<CollectModelParent>(kvp.Key.ToString());
                }

                if (temp == null)
                {
                    haveImagequality = false;
                    break;
                }

                // Only an explicit IsComplete of true passes; a null value and false both fail.
                if (temp.IsComplete.HasValue == false || temp.IsComplete.Value == false)
                {
                    haveImagequality = false;
                    break;
                }
            }
            return haveImagequality;
        }

        /// <summary>
        /// 保存箱体文件
        /// </summary>
        /// <param name="cabinetObject">箱体数据</param>
        /// <param name="overWrite">是否覆盖同名文件，否则保存副本</param>
        /// <returns>true-保存成功，false-保存失败</returns>
        private static bool SaveData2Lib(ReceiverCard cabinetObject, bool overWrite = false)
        {
            // 更新NcfState和Description
            CabinetLibInfo cabinetInfo = cabinetObject.CabFileToCabinetLibInfo();
            // The state is computed on the card first so its NewState and message can be copied
            // onto the index entry before saving.
            string res = string.Empty;
            SetCabFileState(cabinetObject, out res);
            cabinetInfo.NewState = cabinetObject.ConstData.CabinetConstructionInfo.FilePropertySet.NewState;
            cabinetInfo.StateInfo = res;

            if (cabinetInfo != null)
            {
                // The file property name is set from the converted cabinet name so the saved JSON
                // and the index entry carry the same name.
                cabinetObject.ConstData.CabinetConstructionInfo.FilePropertySet.Name = cabinetInfo.CabinetName;

                //路径改变
                ChangeProgramFilePath(cabinetObject);

                // overWrite is passed through to SaveLib's existing-file check; on success the
                // FileID is appended to listname.
                if (SaveLib<CabinetLibInfo, ReceiverCard>(cabinetInfo, cabinetObject, overWrite))
                {
                    listname.Add(cabinetInfo.FileID);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 修改程序文件箱体二级目录的路径和文件名
        /// </summary>
        /// <param name="cabinetObject"></param>
        private static void ChangeProgramFilePath(ReceiverCard cabinetObject)
        {
            // Keeps only the last folder name and the file names of the program and ini paths and
            // re-roots them under LibCommon.ProgramFilePath. Example: D:\pkg\A1\fw.bin becomes
            // ProgramFilePath\A1\fw.bin, and the ini goes into that same A1 folder under its own
            // file name.
            string programFilePath = Path.GetDirectoryName(cabinetObject.Program.ProgramFilePath);
            string filePath = Path.GetFileName(cabinetObject.Program.ProgramFilePath);
            string originSecondDirName = Path.GetFileName(programFilePath);
            string iniName = Path.GetFileName(cabinetObject.Program.ProgramIniFilePath);
            cabinetObject.Program.ProgramFilePath = Path.Combine(LibCommon.ProgramFilePath, originSecondDirName, filePath);
            // 将箱体对象中程序文件的实际路径
            cabinetObject.Program.ProgramIniFilePath = Path.Combine(LibCommon.ProgramFilePath, originSecondDirName, iniName);


        }

        /// <summary>
        /// Convenience overload that reads the whole package into memory and uses its file name as
        /// the package name.
        /// </summary>
        public static Models.CabinetLibFile GetNcfFilesNum(string ncfFilePath, bool isNcp)
        {
            return GetNcfFilesNum(Path.GetFileName(ncfFilePath), File.ReadAllBytes(ncfFilePath), isNcp);
        }

        /// <summary>
        /// Reads package details for display: the manifest supplies version, date, issue and
        /// organisation, and FileNum counts every .rcfgx2 entry inside each nested archive listed
        /// as "cabinetConfig". Returns null when the package decompresses to nothing; without a
        /// manifest, the result carries only FileNum, which is then 0.
        /// </summary>
        public static Models.CabinetLibFile GetNcfFilesNum(string ncfFileName, byte[] fileData, bool isNcp)
        {
            Models.CabinetLibFile libFile = null;
            int fileNum = 0;


            // 获取数据
            Dictionary<string, byte[]> dicTemp;

            dicTemp = NcfPackageUtils.DecompressionData(fileData, isNcp);

            if (dicTemp.Count > 0)
            {
                libFile = new Models.CabinetLibFile();
                string manifest = "manifest.json";
                List<string> nc4FileNames = new List<string>();
                if (dicTemp.ContainsKey(manifest))
                {
                    // 获取列表中可导入信息
                    NcfPackageUtils.NcfPackageRoot ncfPackageRoot = JsonUtils.ToObject<NcfPackageUtils.NcfPackageRoot>(Encoding.UTF8.GetString(dicTemp[manifest]));
                    if (ncfPackageRoot != null && ncfPackageRoot.cabinetPackage != null && ncfPackageRoot.cabinetPackage.files != null)
                    {
                        // Only manifest files typed "cabinetConfig" are counted; listed names that
                        // are absent from the package are skipped in the loop below.
                        nc4FileNames.AddRange(ncfPackageRoot.cabinetPackage.files.Where(t => t.type == "cabinetConfig").Select(t => t.file)); //获取包中所有需要导入的4.0文件名
                    }
                    //PackageFullName   PackageName     Note            Version             PublishingTime  Issue          CompanyName     FileNum    
                    libFile.PackageFullName = ncfFileName;
                    libFile.PackageName = Path.GetFileNameWithoutExtension(ncfFileName);
                    if (ncfPackageRoot != null)
                    {
                        libFile.Note = ncfPackageRoot.formatVersion.ToString();
                        libFile.Version = ncfPackageRoot.cabinetPackage.description.version;
                        libFile.PublishingTime = ncfPackageRoot.cabinetPackage.description.date;
                        libFile.Issue = ncfPackageRoot.cabinetPackage.description.issue;
                        libFile.CompanyName = ncfPackageRoot.cabinetPackage.description.organization;
                    }
                    // isNcp decides the recorded publishing type: SdkPackage for true,
                    // EngineerPackage for false.
                    libFile.PublishingType = (isNcp) ? (int)NcfPackageUtils.PackageType.SdkPackage : (int)NcfPackageUtils.PackageType.EngineerPackage;//批次来源发布类型
                }
                if (nc4FileNames.Count() > 0)
                {
                    foreach (var fileName in nc4FileNames)
                    {
                        if (dicTemp.ContainsKey(fileName))
                        {
                            Dictionary<string, byte[]> nc4FileData = ZipUtils.DecompressionData(dicTemp[fileName]);
                            if (nc4FileData != null)
                            {
                                foreach (var f in nc4FileData)
                                {
                                    // Example: a nested archive holding a.rcfgx2, b.rcfgx2 and
                                    // a.jpg adds 2 to FileNum; the extension comparison is
                                    // case-sensitive.
                                    if (Path.GetExtension(f.Key) == ".rcfgx2")
                                    {
                                        fileNum++;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (libFile != null)
            {
                libFile.FileNum = fileNum;
            }
            return libFile;
        }

        /// <summary>
        /// Wrapper that reads and decompresses the package, runs the import and returns the
        /// imported count, the IsIrRegularNew count and the unsupported-chip count; both out values
        /// are taken from importParams before Dispose is called on it.
        /// </summary>
        public static Tuple<int, int, int> ImportNcfFiles(string ncfFileName, bool isNcp, out List<Tuple<string, byte[], byte[]>> dicSameName, out List<string> listImportScanSuccess)
        {
            CabinetImportParams importParams = new CabinetImportParams();
            byte[] fileData = File.ReadAllBytes(ncfFileName);
            Dictionary<string, byte[]> dicTemp = NcfPackageUtils.DecompressionData(fileData, isNcp);
            int irRegularCount = 0;//异形屏计数
            int chipNotExistNum = 0;//不存在的芯片收集

            var importFine = ImportNcfFiles(dicTemp, isNcp, ref importParams, ref irRegularCount, ref chipNotExistNum);
            dicSameName = importParams.CloneName(importParams.DicSameName);
            listImportScanSuccess = importParams.ListImportScanSuccess.ToList();
            importParams.Dispose();
            return new Tuple<int, int, int>(importFine, irRegularCount, chipNotExistNum);
        }

        /// <summary>
        /// 导入Ncf
        /// </summary>
        /// <param name="dic">包中解压出的文件数据</param>
        /// <param name="isNcp"></param>
        /// <param name="importParams">导入结果</param>
        /// <param name="irRegularCount">异形箱体数量</param>
        /// <param name="chipNotExistNum">芯片不存在的箱体数量</param>
        /// <returns>成功导入数量</returns>
        public static int ImportNcfFiles(Dictionary<string, byte[]> dic, bool isNcp, ref CabinetImportParams importParams, ref int irRegularCount, ref int chipNotExistNum)
        {
            int successChildNum = 0;//成功导入数量
            // 从NCF文件中分离出Scan和Cabinet文件（数据）

            HashSet<string> cabParaNames = new HashSet<string>();
            HashSet<string> scanParaNames = new HashSet<string>();

            // .ini entries whose text contains "ReceiveCard" are treated as scan card parameters
            // and handed to SaveProgramData together with the package data; the others go into
            // cabParaNames.
            List<KeyValuePair<string, byte[]>> paraFiles = dic.Where(item => Path.GetExtension(item.Key) == ".ini").ToList();
            foreach (KeyValuePair<string, byte[]> pair in paraFiles)
            {
                string content = Encoding.UTF8.GetString(pair.Value);
                if (content.Contains("ReceiveCard"))
                {
                    scanParaNames.Add(pair.Key);
                }
                else
                {
                    cabParaNames.Add(pair.Key);
                }
            }


            string manifest = "manifest.json";
            List<string> nc4FileNames = new List<string>();
            NcfPackageUtils.NcfPackageRoot ncfPackageRoot = null;
            if (dic.ContainsKey(manifest))
            {
                // 获取列表中可导入信息
                ncfPackageRoot = JsonUtils.ToObject<NcfPackageUtils.NcfPackageRoot>(Encoding.UTF8.GetString(dic[manifest]));
                if (ncfPackageRoot != null && ncfPackageRoot.cabinetPackage != null && ncfPackageRoot.cabinetPackage.files != null)
                {
                    nc4FileNames.AddRange(ncfPackageRoot.cabinetPackage.files.Where(t => t.type == "cabinetConfig").Select(t => t.file));//获取包中所有需要导入的4.0文件名
                }
            }
            //清空临时目录下所有接收卡 参数和程序
            List<string> program;
            List<string> paraList;
            // Program and parameter data are stored under LibCommon.ScanFilePath before any
            // cabinet is examined, so they are in place when the cabinets below are saved.
            LibManage.ScanProvider.Operation.GetInstance().SaveProgramData(dic, scanParaNames, LibCommon.ScanFilePath, out program, out paraList);

            // The counters are reset only when a manifest lists cabinet files; otherwise the
            // caller's values pass through unchanged and no cabinet is examined.
            if (ncfPackageRoot != null && nc4FileNames.Any())
            {

                irRegularCount = 0;
                chipNotExistNum = 0;

                foreach (string nc4FileName in nc4FileNames)
                {
                    if (dic.ContainsKey(nc4FileName))
                    {

                        Dictionary<string, byte[]> dicZip = null;
                        // Format version 2 archives are decompressed with UTF-8 text encoding,
                        // while any other version uses the GBK code page.
                        if (ncfPackageRoot.formatVersion == 2)
                            dicZip = ZipUtils.DecompressionData(dic[nc4FileName], null, Encoding.UTF8);
                        else
                            dicZip = ZipUtils.DecompressionData(dic[nc4FileName], null, Encoding.GetEncoding("GBK"));
                        if (dicZip != null)
                        {
                            //如果较旧则进行处理
                            var baseInfomation = GetBaseInfoFromCfgData(dicZip);

                            // The config JSON supplies the cabinet name and GUID; when no GUID is
                            // present, a freshly generated id is used so the duplicate check below
                            // still has an id to compare.
                            string cabinetName = baseInfomation?.baseInfo?.name?.Replace(LibCommon.CabinetExtension, "");

                            string guid = baseInfomation?.baseInfo?.CabinetConfigGuid?.ToHexStrFromByte();
                            // val is the first entry whose name contains the cabinet extension.
                            // tempFile is a companion entry whose name contains the cabinet's file
                            // name or GUID and that is neither a cabinet nor a .bin file, or empty
                            // when there is none.
                            var val = dicZip.FirstOrDefault(x => x.Key.Contains(LibCommon.CabinetExtension));
                            if (string.IsNullOrWhiteSpace(guid))
                            {
                                guid = FileIdHelper.GenerateFileIDBytes().ToHexStrFromByte();
                            }

                            string tempPath = val.Key;
                            string cab1 = guid + LibCommon.CabinetExtension;

                            string pathEnd = Path.Combine(LibCommon.CabinetLibByIdPath, tempPath);
                            string pathEndOld = Path.Combine(LibCommon.DefaultCabinetLibpath, cabinetName + LibCommon.CabinetExtension);
                            string guidPath = Path.Combine(LibCommon.CabinetLibByIdPath, cab1);

                            string tempName = Path.GetFileName(tempPath).Replace(LibCommon.CabinetExtension, "");
                            var tempFile = dicZip.Keys.FirstOrDefault(x => (x.Contains(tempName) || x.Contains(guid)) && Path.GetExtension(x) != LibCommon.CabinetExtension && Path.GetExtension(x) != ".bin") ?? string.Empty;

                            // 这里向异形屏中添加判断
                            ReceiverCard receiverCard = null;
                            GetCabinetObject(val.Value, ref receiverCard);
                            // Only the first module's chip type and series decide whether the chip
                            // is supported; a null card falls back to 0 for both.
                            var chipType = receiverCard?.ConstData?.CabinetConstructionInfo?.ModuleInfos[0]?.DriverChipType ?? 0;
                            var chipSerial = receiverCard?.ConstData?.CabinetConstructionInfo?.ModuleInfos[0]?.DriverTypePro ?? 0;
                            // Cabinets with an unsupported chip and those flagged IsIrRegularNew
                            // are only counted and logged; neither kind is imported or listed as a
                            // duplicate.
                            if (!ChipCommon.Factory.ChipFactoryHelper.IsChipExists(chipType, chipSerial))
                            {
                                LogHelper.WriteLog("ImportNcfFiles", $"不存在导入箱体的芯片,filename = {tempPath}, driverType = {chipType}, drivetChipPro = {chipSerial}", ErrLevel.Warn);
                                chipNotExistNum++;

                            }
                            else if (receiverCard.Scanboard02Info.IsIrRegularNew)
                            {
                                irRegularCount++;
                                LogHelper.WriteLog("ImportNcfFiles", $"导入异形箱体文件filename={tempPath}", ErrLevel.Warn);
                            }
                            else
                            {
                                LogHelper.WriteLog(new Common.Log.MsgInfo()
                                {
                                    Caption = "CabinetLibProvider.ImportNcfFiles",
                                    Content = "pathEnd-" + pathEnd + "\n guidPath-" + guidPath + "\n pathEndOld-" + pathEndOld +
                                              $"\n xml中是否包含-{CFileInfo.LibList.Count(c => c.FileID == guid || c.CabinetName == cabinetName) == 0}",
                                    ErrLevel = ErrLevel.Info
                                });
                                // A cabinet is new only when no file exists under the archive's
                                // name in the id folder, under its GUID in the id folder or under
                                // its cabinet name in the old folder, and no index entry has its
                                // GUID or name. Example: a GUID already indexed sends the cabinet
                                // to DicSameName even when all three files are absent.
                                if (!File.Exists(pathEnd) && !File.Exists(guidPath)
                                                          && !File.Exists(pathEndOld)
                                                          && CFileInfo.LibList.Count(c => c.FileID == guid || c.CabinetName == cabinetName) == 0)
                                {

                                    importParams.ListImportSuccess.Add(tempPath);
                                    importParams.DicNoSameName.Add(new Tuple<string, byte[], byte[]>(tempPath, val.Value, null));
                                    successChildNum++;

                                    if (!string.IsNullOrEmpty(tempFile))
                                    {
                                        var path = Path.Combine(LibCommon.DefaultCabinetLibpath, tempFile);
                                        // The companion file is written into the old folder only
                                        // when its resolved path stays inside that folder, so an
                                        // entry name containing ".." is logged and skipped.
                                        if (IsPathInsideFolder(LibCommon.DefaultCabinetLibpath, path))
                                        {
                                            File.WriteAllBytes(path, dicZip.FirstOrDefault(x => x.Key == tempFile).Value);
                                        }
                                        else
                                        {
                                            LogHelper.WriteLog("ImportNcfFiles", $"文件路径不在箱体库目录内,filename = {tempFile}", ErrLevel.Warn);
                                        }
                                    }


                                }
                                else
                                {
                                    // Duplicates keep their bytes and companion image in
                                    // DicSameName, so a caller can later pass them to
                                    // ImportCabinetFiles; for now they are listed as failed.
                                    byte[] image = dicZip.ContainsKey(tempFile) ? dicZip[tempFile] : null;

                                    importParams.DicSameName.Add(new Tuple<string, byte[], byte[]>(val.Key, val.Value, image));
                                    importParams.ListImportFiled.Add(val.Key);
                                }
                            }
                        }
                    }
                }
            }


            if (importParams.DicNoSameName.Count > 0)
            {
                // New cabinets are saved with overwrite; each failure lowers the success count and
                // moves its name from the success list to the failed list. Example: 5 queued and 1
                // failed save return 4.
                List<string> listFailed = ImportCabinetFiles(importParams.DicNoSameName, true);
                successChildNum -= listFailed.Count;
                importParams.ListImportSuccess.RemoveAll(listFailed.Contains);
                importParams.ListImportFiled.AddRange(listFailed);
            }

            return successChildNum;
        }

        /// <summary>
        /// Stages cabinets from a package into the NCP temp folder rather than the library. Each
        /// .rcfgx2 entry not already present there is parsed into a ReceiverCard returned under its
        /// name without extension, and its raw bytes are written to the folder. Returns true when
        /// at least one cabinet was staged; packName comes from the manifest and stays empty
        /// without one.
        /// </summary>
        public static bool ImportNcf(string ncfFileName, bool isNcp, out Dictionary<string, ReceiverCard> dicNoSameName, out string packName)
        {
            LibCommon.ClearNCPTempFile();
            dicNoSameName = new Dictionary<string, ReceiverCard>();
            packName = "";
            Dictionary<string, byte[]> dicSameName = new Dictionary<string, byte[]>();
            bool result = false;

            List<string> addNameList = new List<string>();
            // 获取数据
            byte[] fileData = File.ReadAllBytes(ncfFileName);
            Dictionary<string, byte[]> dicTemp = NcfPackageUtils.DecompressionData(fileData, isNcp);
            if (dicTemp.Count == 0)
            {
                return false;
            }

            string manifest = "manifest.json";
            List<string> nc4FileNames = new List<string>();
            if (dicTemp.ContainsKey(manifest))
            {
                // 获取列表中可导入信息
                NcfPackageUtils.NcfPackageRoot ncfPackageRoot = JsonUtils.ToObject<NcfPackageUtils.NcfPackageRoot>(Encoding.UTF8.GetString(dicTemp[manifest]));
                packName = ncfPackageRoot?.cabinetPackage?.description?.packName;
                if (ncfPackageRoot != null && ncfPackageRoot.cabinetPackage != null && ncfPackageRoot.cabinetPackage.files != null)
                {
                    nc4FileNames.AddRange(ncfPackageRoot.cabinetPackage.files.Where(t => t.type == "cabinetConfig").Select(t => t.file));//获取包中所有需要使用的4.0包名
                }
            }

            if (nc4FileNames.Count() > 0)
            {
                foreach (var nc4FileName in nc4FileNames)
                {
                    if (dicTemp.ContainsKey(nc4FileName))
                    {
                        Dictionary<string, byte[]> dicZip = ZipUtils.DecompressionData(dicTemp[nc4FileName]);
                        if (dicZip != null)
                        {
                            foreach (var item in dicZip)
                            {

                                if (Path.GetExtension(item.Key) == ".rcfgx2")
                                {
                                    string tempPath = Path.Combine(LibCommon.NcpTempFolder, item.Key);
                                    if (!File.Exists(tempPath))
                                    {
                                        addNameList.Add(item.Key);

                                        ReceiverCard rcfg = JsonUtils.ToObject<ReceiverCard>(Encoding.UTF8.GetString(item.Value));

                                        // Each module rebuilds its point data from its string form
                                        // before the card is returned.
                                        foreach (var modInfo in rcfg.ConstData.CabinetConstructionInfo.ModuleInfos)
                                        {
                                            modInfo.FromModulePointInfoStr();
                                        }

                                        // The first .bin or .tlvBin entry of the nested archive
                                        // becomes the card's Bin, and only then is Mode.zip
                                        // unpacked into dicModeBin; an archive with no bin file
                                        // leaves both unset.
                                        var binfile = dicZip.Where(t => Path.GetExtension(t.Key) == ".bin" || Path.GetExtension(t.Key) == ".tlvBin").Select(t => t.Value).ToList();
                                        if (binfile.Count > 0)
                                        {
                                            rcfg.Bin = binfile[0];
                                            if (dicZip.ContainsKey("Mode.zip"))
                                            {
                                                var dictionary = Nova.SampleFrameWork.Utilities.ZipUtils.DecompressionData(dicZip["Mode.zip"], null, Encoding.UTF8);
                                                rcfg.dicModeBin = dictionary;
                                            }
                                        }


                                        // The caller gets the card keyed without extension, while
                                        // the raw bytes keyed with the extension are the ones
                                        // written to disk.
                                        dicNoSameName.Add(Path.GetFileNameWithoutExtension(item.Key), rcfg);
                                        dicSameName.Add(item.Key, item.Value);
                                        result = true;
                                    }
                                }
                            }

                        }
                    }
                }
            }

            if (dicNoSameName.Count > 0)
            {
                ImportNCFCabinetFiles(dicSameName, true);
            }

            return result;
        }


        /// <summary>
        /// Writes each entry's bytes into the NCP temp folder under its key only when
        /// overWriteOrSaveAs is true. Keys resolving outside the folder are logged and skipped, and
        /// exceptions are logged per item so one failure does not stop the rest.
        /// </summary>
        public static void ImportNCFCabinetFiles(Dictionary<string, byte[]> dicSameName, bool overWriteOrSaveAs)
        {
            foreach (KeyValuePair<string, byte[]> item in dicSameName)
            {
                byte[] data = item.Value;
                try
                {
                    if (overWriteOrSaveAs)
                    {
                        string path = Path.Combine(LibCommon.NcpTempFolder, item.Key);
                        if (IsPathInsideFolder(LibCommon.NcpTempFolder, path))
                        {
                            File.WriteAllBytes(path, data);
                        }
                        else
                        {
                            LogHelper.WriteLog("CabinetLibProvider.ImportNCFCabinetFiles", "文件路径不在临时目录内, filename = " + item.Key, ErrLevel.Warn);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog(new Common.Log.MsgInfo()
                    {
                        Caption = "CabinetLibProvider.ImportNCFCabinetFiles",
                        Content = ex.ToString()
                    });
                }
            }
        }
        #endregion
        #region 导出
        /// <summary>
        /// 导出箱体文件
        /// </summary>
        /// <param name="fileNames">项目名称列表</param>
        /// <returns>true-成功，false-导出失败或文件不存在</returns>
        public static bool ExportLib(List<string> fileNames, string outFilePath)
        {
            // Each name is resolved through GetLibFileName, so an id-folder file wins over an old
            // one, and copied into the temp folder as the name plus suffix; the first missing file
            // ends the export with false.
            LibCommon.ClearTempFile();
            foreach (string f in fileNames)
            {
                if (File.Exists(GetLibFileName(f)))
                {
                    // 拷贝到临时目录
                    File.Copy(GetLibFileName(f), LibCommon.TempFolder + f + _suffix, true);
                }
                else
                {
                    return false;
                }
            }

            // 调整至临时目录下，查找是否有批次文件
            string[] files = Directory.GetFiles(LibCommon.TempFolder);
            // Everything in the temp folder is zipped into the output file and the folder is then
            // cleared; an empty folder gives false.
            if (files?.Length > 0)
            {
                ZipOpreration.CompressFile(files, LibCommon.TempFolder, outFilePath, 0);
                LibCommon.ClearTempFile();

                return true;
            }
            return false;
        }

        public static bool ExportNcf(List<string> fileNames, string outFilePath)
        {
            List<NcfFileUtils.FileListItem> ncf1FileList = new List<NcfFileUtils.FileListItem>(); //ncf1文件的filelist部分
            LibCommon.ClearTempFile();
            foreach (string f in fileNames)
            {
                if (File.Exists(GetLibFileName(f)))
                {
                    // 拷贝到临时目录
                    File.Copy(GetLibFileName(f), LibCommon.TempFolder + f + _suffix, true);

                    //复制tlv到temp临时目录
                    if (File.Exists(Path.Combine(Environment.CurrentDirectory, f + "-tlvBin.tlv")))
                    {
                        // A matching "-tlvBin.tlv" file in the process's current directory is
                        // moved, not copied, into the temp folder so it is packed with the
                        // cabinet.
                        File.Move(Path.Combine(Environment.CurrentDirectory, f + "-tlvBin.tlv"), Path.Combine(LibCommon.TempFolder, f + "-tlvBin.tlv"));
                    }
                }
                else
                {
                    return false;
                }
            }

            // 调整至临时目录下，查找是否有批次文件
            string[] files = Directory.GetFiles(LibCommon.TempFolder);
            if (files?.Length > 0)
            {
                // Every temp file becomes a list entry with its file name, full path, a fixed
                // source text and an empty version, and the list is written as the output package.
                foreach (var f in files)
                {
                    ncf1FileList.Add(new NcfFileUtils.FileListItem()
                    {
                        filename = Path.GetFileName(f),
                        fileFullName = f,
                        source = "箱体导出",
                        version = ""
                    });
                }

                NcfFileUtils.WriteToNcf(ncf1FileList, outFilePath);
                LibCommon.ClearTempFile();

                return true;
            }
            return false;
        }


        #endregion

        #region 管理

        /// <summary>
        /// 保存接口
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="B"></typeparam>
        /// <param name="info"></param>
        /// <param name="fileInfo"></param>
        /// <param name="overWrite">是否覆盖原有的，仅当save的时候保留，saveas时不覆盖</param>
        /// <returns></returns>
        public static bool SaveLib<T, B>(T info, B fileInfo, bool overWrite = false)
        {
            // At run time the type parameters must hold a CabinetLibInfo and a ReceiverCard; any
            // other pair returns false before anything is written.
            LogHelper.WriteLog(new MsgInfo() { Caption = "CabinetLibProvider.SaveLib start", ErrLevel = ErrLevel.Info });
            if (!(info is CabinetLibInfo) || !(fileInfo is ReceiverCard))
            {
                return false;
            }

            CabinetLibInfo cabInfo = info as CabinetLibInfo;
            if (info == null || string.IsNullOrEmpty(cabInfo.CabinetName))
            {
                return false;
            }

            string fileID = cabInfo.FileID;
            // Without overwrite, an existing id-folder file for this FileID blocks the save.
            if (!overWrite && File.Exists(GetFullFileNameByCabinetId(fileID)))
            {
                return false;
            }

            #region 修改报备图片名称
            ReceiverCard file = fileInfo as ReceiverCard;

            if (file != null)
            {
                // A report image named in the card is moved from the old folder to the id folder
                // and renamed to FileID plus its old extension before the card is saved, so the
                // JSON records the new name. Example: photo.jpg with FileID AB12 becomes AB12.jpg.
                if (!string.IsNullOrEmpty(file.ConstData.CabinetConstructionInfo.FilePropertySet.CabinetReportName))
                {
                    //修改guid。jpg
                    string previousImageName = file.ConstData.CabinetConstructionInfo.FilePropertySet.CabinetReportName;
                    string oldPath = Path.Combine(LibCommon.DefaultCabinetLibpath, previousImageName);
                    if (File.Exists(oldPath))
                    {
                        string previousExtension = Path.GetExtension(file.ConstData.CabinetConstructionInfo.FilePropertySet.CabinetReportName);
                       

                        file.ConstData.CabinetConstructionInfo.FilePropertySet.CabinetReportName = cabInfo.FileID + previousExtension;

                        File.Move(oldPath, Path.Combine(LibCommon.CabinetLibByIdPath, file.ConstData.CabinetConstructionInfo.FilePropertySet.CabinetReportName));
                    }
                }
            }

            #endregion

            // The card is written to the id-folder file named from cabInfo.FileID, and the index
            // changes only when that write succeeds.
            if (JsonFileOperation.SaveConfigFile(GetFullFileNameByCabinetId(fileID), fileInfo))
            {
                if (_cFileInfo.LibList == null)
                {
                    _cFileInfo.LibList = new List<CabinetLibInfo>();
                }

                // The index receives a separate CabinetLibInfo filled from cabInfo and then
                // refreshed by UpdateReceiveCardType, which also resets FileID from the card's
                // GUID when the card has a Program.
                CabinetLibInfo cabinet = new CabinetLibInfo();
                cabInfo.CopyTo(cabinet);
                UpdateReceiveCardType(cabinet, file);
                // Overwrite replaces the entry with the same FileID in place, keeping its
                // position, or appends when none matches; otherwise entries sharing the non-empty
                // FileID are removed and the new one is appended at the end.
                if (overWrite)
                {
                    // 这里应该更新一次
                    bool flag = FindItemToCabinetLibInfosUpdate(cabinet);
                    if (!flag)
                    {
                        _cFileInfo.LibList.Add(cabinet);
                    }
                }
                else
                {
                    _cFileInfo.LibList.RemoveAll(ra => !string.IsNullOrEmpty(ra.FileID) && !string.IsNullOrEmpty(cabinet.FileID) && ra.FileID == cabinet.FileID);
                    _cFileInfo.LibList.Add(cabinet);
                }

                UpdateXMLFile();
                // Rewriting the old XML with this cabinet name also deletes that name's old-folder
                // files and drops it from _oldFiles, so a cabinet is not listed in both formats.
                UpdateOldXMLFile(cabinet.CabinetName);
                LogHelper.WriteLog(new MsgInfo() { Caption = "CabinetLibProvider.SaveLib end", Content = "SaveLib success", ErrLevel = ErrLevel.Info });
                return true;
            }

            LogHelper.WriteLog(new MsgInfo() { Caption = "CabinetLibProvider.SaveLib end", Content = "SaveLib fail", ErrLevel = ErrLevel.Info });
            return false;
        }

        /// <summary>
        /// 编辑箱体库
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="B"></typeparam>
        /// <param name="info"></param>
        /// <param name="fileName"></param>
        /// <param name="file"></param>
        /// <returns></returns>
        public static bool EditLib<T, B>(T info, string fileName, B file)
        {
            // fileName is the id or name the cabinet was stored under. When it equals the current
            // FileID, the file is saved in place; otherwise the cabinet moves to the new id and
            // whatever was stored under the old id or name is removed.
            LogHelper.WriteLog(new MsgInfo() { Caption = "CabinetLibProvider.EditLib start", ErrLevel = ErrLevel.Info });
            if (!(info is CabinetLibInfo))
            {
                return false;
            }

            CabinetLibInfo cabinetLibInfo = info as CabinetLibInfo;
            ReceiverCard cabFile = file as ReceiverCard;
            string fileID = cabinetLibInfo.FileID;
            if (info == null || string.IsNullOrEmpty(fileID))
            {
                LogHelper.WriteLog(new MsgInfo() { Caption = "CabinetLibProvider.EditLib file is null", ErrLevel = ErrLevel.Info });
                return false;
            }

            string fullFileName = GetFullFileNameByCabinetId(fileID);
            if (fileName == fileID)
            {
                // Saving comes first; the index is changed only when the JSON write succeeds, so a
                // failed save leaves the list as it was.
                if (JsonFileOperation.SaveConfigFile(fullFileName, cabFile))
                {
                    // 修改fileId
                    UpdateReceiveCardType(cabinetLibInfo, cabFile);

                    // 检查列表中是否有fileid 相同的文件，如果有直接删除
                    CabinetLibInfo oldInfo = _cFileInfo.LibList.FirstOrDefault(c => (string.IsNullOrEmpty(c.FileID) && (c.CabinetName == cabinetLibInfo.CabinetName || fileName == c.CabinetName)) ||
                                                                                    (!string.IsNullOrEmpty(c.FileID) && c.FileID == fileID));
                    // The replaced entry is matched by FileID, or, for an entry without a FileID,
                    // by either name; its old-folder files and _oldFiles record are removed along
                    // with it.
                    if (oldInfo != null)
                    {
                        _cFileInfo.LibList.Remove(oldInfo);
                        UpdateOldXMLFile(oldInfo.CabinetName);
                        DeleteOldFile(oldInfo.CabinetName);

                    }

                    _cFileInfo.LibList.Add(cabinetLibInfo);
                    UpdateXMLFile();
                    LogHelper.WriteLog(new MsgInfo() { Caption = "CabinetLibProvider.EditLib file end", ErrLevel = ErrLevel.Info });
                    return true;
                }
                else
                {
                    LogHelper.WriteLog(new MsgInfo() { Caption = "CabinetLibProvider.EditLib SaveConfigFile fail , fileID is " + fileID, ErrLevel = ErrLevel.Info });
                    return false;
                }
            }
            else
            {
                // 如果保存了不同的名称，修改文件guid，删除旧文件
                LogHelper.WriteLog(new MsgInfo() { Caption = "CabinetLibProvider.EditLib  旧版本文件用新版本编辑 , fileID is " + fileID, ErrLevel = ErrLevel.Info });

                #region 修改报备图片名称

                // As in SaveLib, the report image is moved and renamed before saving so the saved
                // JSON names the moved image.
                if (cabFile != null)
                {
                    if (!string.IsNullOrEmpty(cabFile.ConstData.CabinetConstructionInfo.FilePropertySet.CabinetReportName)
                        && File.Exists(Path.Combine(LibCommon.DefaultCabinetLibpath, cabFile.ConstData.CabinetConstructionInfo.FilePropertySet.CabinetReportName)))
                    {
                        //修改guid。jpg
                        string previousImageName = cabFile.ConstData.CabinetConstructionInfo.FilePropertySet.CabinetReportName;

                        string previousExtension = Path.GetExtension(cabFile.ConstData.CabinetConstructionInfo.FilePropertySet.CabinetReportName);

                        cabFile.ConstData.CabinetConstructionInfo.FilePropertySet.CabinetReportName = cabinetLibInfo.FileID + previousExtension;

                        File.Move(Path.Combine(LibCommon.DefaultCabinetLibpath, previousImageName), Path.Combine(LibCommon.CabinetLibByIdPath, cabFile.ConstData.CabinetConstructionInfo.FilePropertySet.CabinetReportName));

                    }
                }


                #endregion


                if (fileID != fileName)
                {
                    LogHelper.WriteLog(new MsgInfo() { Caption = "CabinetLibProvider.EditLib file delete", Content = "fileName is " + fileName, ErrLevel = ErrLevel.Info });
                    File.Delete(GetFullFileNameByCabinetId(fileName));
                }
                if (JsonFileOperation.SaveConfigFile(fullFileName, cabFile))
                {
                    // An old-format file under the previous name is also removed, covering
                    // cabinets first stored by name. Example: a cabinet stored as Cab1 in the old
                    // folder and now saved with id AB12 loses Cab1 plus the cabinet extension from
                    // the old folder.
                    DeleteOldFile(fileName);

                    // 修改fileId
                    UpdateReceiveCardType(cabinetLibInfo, cabFile);

                    // 检查是否有名称重复的文件，如果有直接删除
                    _cFileInfo.LibList.RemoveAll(c => !string.IsNullOrEmpty(c.FileID) && c.FileID == fileName);
                    // Entries under the previous id are dropped first, then one more entry
                    // matching the new id, or matching either name when it lacks a FileID.
                    CabinetLibInfo oldInfo = _cFileInfo.LibList.FirstOrDefault(c => (string.IsNullOrEmpty(c.FileID) && (c.CabinetName == cabinetLibInfo.CabinetName || fileName == c.CabinetName)) ||
                                                                                    (!string.IsNullOrEmpty(c.FileID) && c.FileID == fileID));
                    if (oldInfo != null)
                    {
                        _cFileInfo.LibList.Remove(oldInfo);
                        DeleteOldFile(oldInfo.CabinetName);
                        UpdateOldXMLFile(oldInfo.CabinetName);
                    }

                    _cFileInfo.LibList.Add(cabinetLibInfo);
                    UpdateXMLFile();

                    LogHelper.WriteLog(new MsgInfo() { Caption = "CabinetLibProvider.EditLib end", Content = "EditLib success", ErrLevel = ErrLevel.Info });
                    return true;
                }
                else
                {
                    LogHelper.WriteLog(new MsgInfo() { Caption = "CabinetLibProvider.EditLib SaveConfigFile fail , fileID is " + fileID, ErrLevel = ErrLevel.Info });
                    return false;
                }
            }
        }

        /// <summary>
        /// 更新接收卡类型
        /// </summary>
        /// <param name="cabinet">List列表之后更新使用</param>
        /// <param name="receiverCard">箱体文件</param>
        private static bool UpdateReceiveCardType(CabinetLibInfo cabinet, ReceiverCard receiverCard)
        {
            // Fills index fields from the card; ReceiveCardType comes from the program's ini file
            // parsed as JSON and keeps its value when that parse yields null. Returns false and
            // changes nothing when the card or its Program is null.
            if (receiverCard?.Program != null)
            {
                ScanCardIni iniModel = JsonFileOperation.GetJsonFromFile(receiverCard.Program.ProgramIniFilePath).ToObject<ScanCardIni>();
                if (iniModel != null)
                {
                    cabinet.ReceiveCardType = iniModel.basicInfo.type;
                }
                cabinet.ProgramName = receiverCard.Program.ProgramName;
                cabinet.FileID = receiverCard.CabinetConfigGuid.ToHexStrFromByte();

                // Leading V or v characters are trimmed, so "V1.2.0" is stored as "1.2.0" and
                // "vV3" as "3".
                cabinet.Version = receiverCard.Program.Version.TrimStart(new char[] { 'V', 'v' });
                cabinet.Manufacturer = receiverCard.ConstData.FactoryInfo.Manufacture;
                cabinet.MCUNote = receiverCard.Program.MCUNote;
                cabinet.MCUVersion = receiverCard.Program.MCUVersion;
                cabinet.FPGANote = receiverCard.Program.FPGANote;
                cabinet.FPGAVersion = receiverCard.Program.FPGAVersion;

                // The driver chip version is looked up from the cabinet's chip type and series and
                // stored as text.
                cabinet.DriverChipVersion = ChipVersionHelper.GetCurrentChipMainVersionByCodeAndPro(receiverCard.ConstData.CabinetConstructionInfo.ModuleDriverChipType, receiverCard.ConstData.CabinetConstructionInfo.ModuleDriverTypePro).ToString();

                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断是否存在相同的名称
        /// </summary>
        /// <param name="info">箱体信息</param>
        /// <returns>true-重名</returns>
        public static bool ExistSameNameCheck(CabinetLibInfo info, bool added = false)
        {
            // With added, any entry sharing the FileID or the name counts. Without it, only
            // entries with the same name but another FileID count, so a cabinet being edited does
            // not clash with itself. A null index returns false, since a null count compared with
            // 0 is false.
            if (added)
            {
                return _cFileInfo?.LibList?.Count(w => w.FileID == info.FileID || w.CabinetName == info.CabinetName) > 0;
            }
            else
            {
                return _cFileInfo?.LibList?.Count(w => w.FileID != info.FileID && w.CabinetName == info.CabinetName) > 0;
            }
        }

        #endregion

        /// <summary>
        /// 根据名称获取对应的箱体文件
        /// </summary>
        /// <param name="fileName">箱体名称</param>
        /// <param name="libFile"></param>
        /// <returns></returns>
        public static bool GetCabinetObject(string fileName, ref ReceiverCard libFile)
        {

            // Prefers the id-folder file and falls back to the old folder by name, so a name that
            // is both a FileID and an old cabinet name loads the id-folder file.
            string fileGuid = GetFullFileNameByCabinetId(fileName);
            if (File.Exists(fileGuid))
            {
                fileName = fileGuid;
            }
            else
            {
                fileName = GetFullFileName(fileName);
            }

            bool iserro = JsonFileOperation.LoadConfigFile(fileName, ref libFile);
            LogHelper.WriteLog("CabinetLibProvider", $"GetCabinetObject:{iserro},{fileName}", ErrLevel.Info);
            return iserro;
        }
        /// <summary>
        /// 根据全路径获取对应的箱体文件
        /// </summary>
        /// <param name="fullName">箱体文件全路径</param>
        /// <param name="libFile"></param>
        /// <returns></returns>
        public static bool GetCabinetObject2(string fullName, ref ReceiverCard libFile)
        {
            // Loads from the given full path as is, with no folder lookup.
            if (JsonFileOperation.LoadConfigFile(fullName, ref libFile))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Parses raw cabinet bytes, as taken from a package archive, and returns the loader's
        /// success flag.
        /// </summary>
        public static bool GetCabinetObject(byte[] data, ref ReceiverCard libFile)
        {
            if (JsonFileOperation.LoadConfigFile(data, ref libFile))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取文件全名
        /// </summary>
        /// <param name="name">guid不含后缀名</param>
        /// <returns></returns>
        public static string GetFullFileName(string name)
        {
            // Joins the old folder, the name and _suffix; used for cabinets stored by cabinet
            // name.
            return Path.Combine(LibCommon.DefaultCabinetLibpath, name + _suffix);
        }

        /// <summary>
        /// Id-folder counterpart of GetFullFileName. Example: name AB12 gives CabinetLibByIdPath
        /// joined with AB12 followed by the cabinet extension.
        /// </summary>
        public static string GetFullFileNameByCabinetId(string name)
        {
            return Path.Combine(LibCommon.CabinetLibByIdPath, name + _suffix);
        }

        /// <summary>
        /// The library file of a cabinet: the one saved by its id, else the old one by its name.
        /// </summary>
        private static string GetLibFileName(string name)
        {
            return File.Exists(GetFullFileNameByCabinetId(name)) ? GetFullFileNameByCabinetId(name) : GetFullFileName(name);
        }

        /// <summary>
        /// 更新XMl文件
        /// </summary>
        private static void UpdateXMLFile()
        {
            // Writes the whole newer index, old-format entries included, to the by-id XML; callers
            // invoke it after each change so disk and memory stay in step.
            XmlOperation.SaveConfigFile(_xmlConfigByIdPath, _cFileInfo);
        }

        /// <summary>
        /// 更新XMl文件
        /// </summary>
        public static void UpdateOldXMLFile(string cabinetName = null)
        {
            // With a cabinet name, the old-format entries of that name are collected; with a null
            // or empty name nothing matches, and the method only resaves _oldFiles.
            List<CabinetLibInfo> tmpCabinets = _oldFiles.LibList.Where(ra => !string.IsNullOrEmpty(cabinetName) && ra.CabinetName == cabinetName)?.ToList();
            if (tmpCabinets != null)
            {
                foreach (var oldInfo in tmpCabinets)
                {
                    // Every old-folder file named after the cabinet with any extension is deleted,
                    // each in its own try so one failure does not stop the others; cabinet files
                    // are logged in full before deletion.
                    string[] files = Directory.GetFiles(LibCommon.DefaultCabinetLibpath, oldInfo.CabinetName + ".*", SearchOption.TopDirectoryOnly);

                    foreach (var f in files)
                    {
                        //防止保存原版箱体失败
                        try
                        {
                            LogHelper.WriteLog("CabinetLibProvider.UpdateOldXMLFile", "Delete old file " + f, ErrLevel.Warn);
                            if (f.EndsWith(LibCommon.CabinetExtension))
                            {
                                LogHelper.WriteLog("CabinetLibProvider.UpdateOldXMLFile", JsonFileOperation.GetJsonFile(f), ErrLevel.Warn);
                            }

                            File.Delete(f);
                        }
                        catch (Exception e)
                        {
                            LogHelper.WriteLog("UpdateOldXMLFile", e, ErrLevel.Warn, PathEnum.Log);
                        }
                    }
                }
            }



            // The matching entries leave _oldFiles before the old XML list is saved, so the saved
            // list no longer names them.
            _oldFiles.LibList.RemoveAll(ra => !string.IsNullOrEmpty(cabinetName) && ra.CabinetName == cabinetName);
            XmlOperation.SaveConfigFile(_xmlConfigPath, _oldFiles);
        }

        /// <summary>
        /// True only when an entry has exactly this FileID; a null index gives false.
        /// </summary>
        public static bool ExistSameFileIDCheck(CabinetLibInfo info)
        {
            return _cFileInfo?.LibList?.Any(c => c.FileID == info.FileID) == true;

        }

        /// <summary>
        /// 删除来源文件
        /// </summary>
        /// <param name="fileName"></param>
        private static void DeleteOldFile(string fileName)
        {
            // Deletes the old-folder file for this name when present; a missing file is ignored.
            if (File.Exists(GetFullFileName(fileName)))
            {
                File.Delete(GetFullFileName(fileName));
            }
        }

        /// <summary>
        /// Replaces the first entry with the same FileID in place and returns true, keeping its
        /// list position; returns false when the list is null or has no match.
        /// </summary>
        private static bool FindItemToCabinetLibInfosUpdate(CabinetLibInfo cabinet)
        {
            bool result = false;

            if (_cFileInfo.LibList == null)
            {
                return false;
            }

            for (int i = 0; i < _cFileInfo.LibList.Count; i++)
            {
                if (_cFileInfo.LibList[i].FileID == cabinet.FileID)
                {
                    _cFileInfo.LibList[i] = cabinet;
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Containment test run before package entries are written to disk. The base is made
        /// absolute and given a trailing separator, so C:\Lib does not accept C:\Library\a.jpg, and
        /// GetFullPath resolves "..", so C:\Lib\..\x fails. An empty base means the current
        /// directory, and the comparison ignores case.
        /// </summary>
        private static bool IsPathInsideFolder(string baseFolder, string path)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) && !root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            string full = Path.GetFullPath(path);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Takes the first .json entry whose name contains "config" and parses it as CfgRoot; a
        /// missing entry returns null, and a parse error is logged and also returns null.
        /// </summary>
        private static NcfPackageUtils.CfgRoot GetBaseInfoFromCfgData(Dictionary<string, byte[]> dicChild)
        {
            try
            {
                byte[] data = dicChild.Where(t => Path.GetExtension(t.Key) == ".json" && t.Key.Contains("config")).Select(t => t.Value).FirstOrDefault();
                if (data == null)
                {
                    return null;
                }
                string str = Encoding.UTF8.GetString(data);
                return JsonConvert.DeserializeObject<NcfPackageUtils.CfgRoot>(str);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("CabinetLibProvider.GetBaseInfoFromCfgData", ex, ErrLevel.Warn, PathEnum.Log);
            }

            return null;
        }
    }
}
