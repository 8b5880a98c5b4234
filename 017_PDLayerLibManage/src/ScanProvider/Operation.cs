/*
 * Serves as the single entry point for managing a library of scan programs. Construction prepares
 * the program file path, loads the folder tree, then loads the files of the first folder. Import,
 * export and delete calls each build a fresh ImportOperation, ExportOperation or DeleteOperation
 * over the shared fileOp.ScanFiles collection and pass the work on to it. ImportProgram unpacks
 * .zip/.rar archives into the program import folder and reports which inputs are usable.
 * SaveProgramData writes received byte blobs only when their target path stays inside the given
 * folder.
 */
using Common.Log;
using Common.Params;
using Common.Public.Models;
using Common.Public.Operation;
using Nova.DMLayer.Object.ScanBoard;
using Nova.SampleFrameWork.Utilities;
using ProgramInfo;
using ProgramInfo.Entity;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace PDLayer.LibManage.ScanProvider
{
    public class Operation
    {
        /// <summary>
        /// 单例的对象
        /// </summary>
        private static Operation instance;
        //线程锁  
        private static readonly object syncRoot = new object();
        /// <summary>
        /// 获取单例
        /// </summary>
        /// <returns>扫描服务对象</returns>
        public static Operation GetInstance()
        {
            // Double-checked locking: the outer test skips the lock once the instance exists, and
            // the inner test stops a second thread that waited on the lock from building another
            // instance.
            if (instance == null)
            {
                lock (syncRoot)
                {
                    if (instance == null)
                    {
                        instance = new Operation();
                    }
                }
            }

            return instance;
        }

        /// <summary>
        /// Every operation wrapper below is built over this object's ScanFiles, so replacing it
        /// changes the collection that later calls work on.
        /// </summary>
        public FileOperation fileOp { get; set; } = new FileOperation();

        public FolderOperation FolderOp { get; private set; } = new FolderOperation();

        /// <summary>
        /// The order matters: the path set up here is needed before loading, and the folders must
        /// load first because the files are loaded for the first folder's Id. If there are no
        /// folders, that Id is null.
        /// </summary>
        private Operation()
        {
            LibCommon.InitProgaramFilePath();
            FolderOp.Load();
            fileOp.Load(FolderOp.Folders.Children.ElementAtOrDefault(0)?.Id);
        }

        public bool Improt(string[] fileName, out string error,  bool canExsit = true, bool isCheckRepeat = true, string folderId = null)
        {
            ImportOperation importOperation = new ImportOperation(fileOp.ScanFiles);
            return importOperation.Improt(fileName, out error,  canExsit, isCheckRepeat, folderId);
        }

        /// <summary>
        /// Makes the same call as Improt with the same arguments.
        /// </summary>
        public bool ImprotMultiFiles(string[] fileName, out string error, bool canExsit = true, bool isCheckRepeat = true, string folderId = null)
        {
            ImportOperation importOperation = new ImportOperation(fileOp.ScanFiles);

            return importOperation.Improt(fileName, out error, canExsit, isCheckRepeat, folderId);
        }

        public void ImportProgram(string[] fileNames,out string[] filesNormal)
        {
            LogHelper.WriteLog(new MsgInfo { Caption = "箱体编辑-ImportProgram start", ErrLevel = ErrLevel.Debug });

            // k counts the accepted entries. Slots in filesNormal past k stay null, so callers get
            // an array as long as the input with unused slots at the end.
            int k = 0;
            filesNormal = new string[fileNames.Length];

            for (int i = 0; i < fileNames.Length; i++)
            {
                // The archive is extracted into a subfolder named after the archive without its
                // extension, e.g. "D:\a\prog.zip" goes to PROGRAM_IMPORT_FOLDER\prog.
                string addtionPath = Path.Combine(Nova.DMLayer.Common.ApplicationConstants.PROGRAM_IMPORT_FOLDER, Path.GetFileNameWithoutExtension(fileNames[i]));
                // The extension test is case-sensitive, so a name like "prog.ZIP" falls to the
                // else branch and is passed through unchanged.
                if (fileNames[i].EndsWith(".rar"))
                {
                    RarUtils.UnRar(fileNames[i], addtionPath);
                }
                else if (fileNames[i].EndsWith(".zip"))
                {
                    ZipUtils.UnZip(fileNames[i], addtionPath);
                }
                if (fileNames[i].EndsWith(".zip") || fileNames[i].EndsWith(".rar"))
                {
                    string[] files = Directory.GetFiles(addtionPath);
                    string[] directories = Directory.GetDirectories(addtionPath);

                    if (files.Length == 0 && (directories == null || directories.Length == 0))
                    {
                        LogHelper.WriteLog(new MsgInfo { Content = "导入程序库files为空" });
                        continue;
                    }
                    // When the archive holds only folders, only the first subfolder's top-level
                    // files are checked for an .ini.
                    if (files.Length == 0 && directories.Length != 0)
                    {                        
                        //如果是文件夹，那么获取文件夹下的所有文件
                        files = Directory.GetFiles( directories[0]);
                    }
                    string iniFile = null;
                    iniFile = files.FirstOrDefault(r => r.EndsWith(".ini"));

                    // Without an .ini, the usable entry becomes the first .image file found
                    // anywhere under the extracted folder, rather than the archive name. If none
                    // is found, nothing is added for this archive.
                    if (iniFile == null)
                        //inifile查找失败可能是由于压缩格式不同，导入的文件是子目录需要进行深度查找
                    {
                        var file = FindImageFilesRecursively(addtionPath);
                        if (file != null)
                        {
                            filesNormal[k++] = file;
                        }
                        continue;
                    }
                    //导入正常
                    filesNormal[k++] = fileNames[i];
                }
                else
                {
                    filesNormal[k++] = fileNames[i];
                }
            }
            LogHelper.WriteLog(new MsgInfo { Caption = "箱体编辑-ImportProgram end", ErrLevel = ErrLevel.Debug });

        }

        /// <summary>
        /// Depth-first search: it returns the first .image file in the current folder before going
        /// into subfolders in the order Directory.GetDirectories gives them. It returns null when
        /// nothing matches.
        /// </summary>
        string FindImageFilesRecursively(string directoryPath)
        {
            try
            {
                // 获取当前目录下所有的image文件
                string[] files = Directory.GetFiles(directoryPath, "*.image");

                // 如果找到image文件，返回第一个
                if (files.Length > 0)
                {
                    return files[0];
                }

                // 递归搜索子目录
                string[] subdirectories = Directory.GetDirectories(directoryPath);
                foreach (string subdirectory in subdirectories)
                {
                    var str = FindImageFilesRecursively(subdirectory);
                    if (!string.IsNullOrEmpty(str))
                    {
                        return str;
                    }
                }
            }
            catch(Exception ex)
            {
                // Any I/O error in any level of the search shows a warning and is logged here.
                // Null is then returned to the caller, which treats it as not found.
                Controls.MessageBox.NovaMessageBox.Show(LangStrResource.ModeBase.GetResource("Import_Fail", "导入失败:"), Controls.MessageBox.NovaMessageBoxImage.Warning);
                LogHelper.WriteLog(new MsgInfo { Content = "导入失败+" + ex.Message + " + "+ex.StackTrace });
                return null;
            }
            return null;
        }

        public ObservableCollection<Program> GetPrograms(List<ProgramFile> filesInfo)
        {

            ImportOperation importOperation = new ImportOperation(fileOp.ScanFiles);
            return importOperation.GetPrograms(filesInfo);

        }

        public string GetMarkProgram()
        {
            return fileOp.MarkProgram;
        }

        /// <summary>
        /// Repeats the constructor's loading steps in the same order, without setting up the
        /// program file path again.
        /// </summary>
        public void Reload()
        {
            FolderOp.Load();
            fileOp.Load(FolderOp.Folders.Children.ElementAtOrDefault(0)?.Id);
        }

        public bool JudgeImportFile(string file, out string imageRealName)
        {
            ImportOperation importOperation = new ImportOperation(fileOp.ScanFiles);
            return importOperation.JudgeImportFile(file, out imageRealName);
        }

        public void SaveProgramData(Dictionary<string, byte[]> dic, HashSet<string> hsFile, string dirFullName, out List<string> listImportSuccess, out List<string> listImportFaild)
        {
            listImportSuccess = new List<string>();
            listImportFaild = new List<string>();

            // Only names present both in hsFile and as keys in dic are written. Names found in
            // only one of them are skipped without a report.
            foreach (var value in hsFile.Where(p => dic.ContainsKey(p)))
            {
                var filePath = Path.Combine(dirFullName, value);
                // If a name such as "..\x.ini" resolves outside dirFullName, it goes to the failed
                // list and nothing is written for it.
                if (!IsInsideFolder(dirFullName, filePath))
                {
                    listImportFaild.Add(value);
                    continue;
                }
                File.WriteAllBytes(filePath, dic[value]);
                listImportSuccess.Add(value);

                // The companion archive shares the base name, e.g. "sub\a.ini" gives "a.zip". The
                // directory part is dropped, so the archive lands directly in dirFullName.
                string zipFileName = Path.GetFileNameWithoutExtension(value)+".zip";
                var zipPath = Path.Combine(dirFullName, zipFileName);

                // The ini file must already be written above, because GetIniInfo reads it from
                // filePath to register the archive.
                if (dic.ContainsKey(zipFileName))
                {

                    File.WriteAllBytes(zipPath, dic[zipFileName]);
                    var import = new ImportOperation(fileOp.ScanFiles);
                    import.AddProgramFile(zipPath, IniOperation.GetIniInfo(filePath),null);
                }
                
            }

        }

        /// <summary>
        /// An empty or null baseDir means the current directory.
        /// </summary>
        private static bool IsInsideFolder(string baseDir, string path)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            // The trailing separator stops a sibling such as "C:\library\x" from matching the root
            // "C:\lib".
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            // Both paths are made absolute, so ".." parts are resolved before the case-insensitive
            // prefix check.
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        public bool ExportFile(ProgramFile programFile, string outFilePath)
        {
            ExportOperation exportOperation = new ExportOperation(fileOp.ScanFiles);
            return exportOperation.ExportFile(programFile, outFilePath);
        }

        public bool DeleteFile(List<string> filesPath)
        {
            DeleteOperation deleteOperation = new DeleteOperation(fileOp.ScanFiles);
            return deleteOperation.DeleteFile(filesPath);
        }

        public void UpdateScanFileConfigFile()
        {
        }
    }
}
