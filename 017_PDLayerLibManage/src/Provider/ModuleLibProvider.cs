using System;
using System.Collections.Generic;
using System.IO;

using Nova.SampleFrameWork.Utilities;
using Nova.DMLayer.Object.Module;
using Nova.DMLayer.Common;
using PDLayer.ModuleInfo;
using Common.Log;
using Common.Public;
using PDLayer.License;
using LangStrResource;
using System.Text.RegularExpressions;
using Controls.MessageBox;
namespace PDLayer.LibManage.Provider
{
    public static class ModuleLibProvider
    {
        private static ModuleLibInfos _mfileInfo = new ModuleLibInfos();

        private static string _folderPath { get; set; } = LibCommon.DefaultModuleLibpath;
        private static string _xmlConfigPath { get; set; } = LibCommon.DefaultModuleLibpath + LibCommon.DefaultModuleLibFile;
        private static string _xmlName { get; set; } = LibCommon.DefaultModuleLibFile;
        private static string _xmlSuffix { get; set; } = LibCommon.XMLExtension;
        private static string _suffix { get; set; }

        public static List<string> ImportFileNames { get; set; } = new List<string>();

        public static List<LEDModuleObject> ImportFileNamesAdd { get; set; } = new List<LEDModuleObject>();

        public static List<LEDModuleObject> ImportFileNamesEdit { get; set; } = new List<LEDModuleObject>();
        public static List<string> listname { get; set; } = new List<string>();
        public static ModuleLibInfos MFileInfo
        {
            get
            {
                return _mfileInfo;
            } set { _mfileInfo = value; }
        }
        
        public static bool LoadFileConfig()
        {
            InitFilePath();
            if (!Directory.Exists(Path.Combine(LibCommon.DefaultModuleLibpath, "temp")))
            {
                Directory.CreateDirectory(Path.Combine(LibCommon.DefaultModuleLibpath, "temp"));
            }
           
            bool flag = true;
            List<string> fileList = new List<string>();

            string[] files = Directory.GetFiles(_folderPath);
            foreach(string file in files)
            {
                string object_Suffix = Path.GetExtension(file);
                if((object_Suffix == _xmlSuffix) && (_xmlConfigPath == file))
                {
                    flag = XmlOperation.LoadConfigFile(_xmlConfigPath, ref _mfileInfo);                                       //加载XML文件
                }
                else if(object_Suffix == LibCommon.ModuleExtension) //过滤出配置文件列表
                {
                    fileList.Add(System.IO.Path.GetFileNameWithoutExtension(file));
                }                
            }

            if (!flag)
            {
                return flag;
            }

            if ((fileList == null) || (fileList.Count < 1))
            {
                _mfileInfo.LibList?.Clear();
                return true;
            }

            if (fileList.Count != _mfileInfo.LibList?.Count)                   //列表数量不相等
            {
                return Update(fileList);
            }
            else                                                   //列表数量相等
            {
                flag = false;
                foreach (string name in fileList)
                {
                    if(null == _mfileInfo.LibList.Find(info => info?.ModuleName == name))
                    {
                        flag = true;
                        break;
                    }

                    if (null != _mfileInfo.LibList.Find(info => StringUtils.IsNullOrWhiteSpace(info?.DriverChip)))
                    {
                        flag = true;
                        break;
                    }
                }
                if (flag)
                {
                    return Update(fileList);
                }
                else
                {
                    return flag;
                }
            }
        }
        
        private static void InitFilePath()
        {
            _folderPath = LibFileConfig.GetInstance().GetFileConfig().ModuleFilePath;
            _xmlConfigPath = LibFileConfig.GetInstance().GetFileConfig().ModuleXMLConfig;
            _xmlName = LibFileConfig.GetInstance().GetFileConfig().ModuleXMLName;
            _suffix = LibCommon.ModuleExtension;
        }
        private static bool Update(List<string> filesName)
        {
            _mfileInfo?.LibList?.Clear();
            foreach (string file in filesName)
            {
                LEDModuleObject data = null;

                if (JsonFileOperation.LoadConfigFile(GetFullFileName(file), ref data))
                {
                    if( (data == null) || (data == null))
                    {
                        LogHelper.WriteLog("删除灯板文件","灯板文件解析错误"+GetFullFileName(file), ErrLevel.Error);
                        string File_Suffix = file + _suffix;
                        string temp_Path = Path.Combine(LibCommon.DefaultModuleLibpath, "temp");
                        File.Move(GetFullFileName(file), Path.Combine(temp_Path, File_Suffix));
                        continue;
                    }
                    ModuleLibInfo mLibFile = FileConvert.ModFileToModuleLibInfo(data);
                    if (_mfileInfo.LibList == null)
                    {
                        _mfileInfo.LibList = new List<ModuleLibInfo>();
                    }
                    _mfileInfo.LibList.Add(mLibFile);
                }
                else
                {
                    return false;
                }

            }
            UpdateXML();                                                       //更新XML文件
            return true;
        }

     
        public static bool DeleteLib(List<string> filesName)
        {
            bool flag = true;
            if (_mfileInfo.LibList == null) { return false; }
            foreach (string file in filesName)
            {
                if (File.Exists(GetFullFileName(file)))
                {
                    File.Delete(GetFullFileName(file));
                }
                ModuleLibInfo temp = _mfileInfo.LibList.Find(info => info.ModuleName == file);
                if (temp != null)
                {
                    _mfileInfo.LibList.Remove(temp);
                }
                else
                {
                    flag = false;
                }
            }

            if (flag)
            {
                UpdateXML();
            }
            return flag;
        }

        public static bool ImportLib(string filePath, out List<LEDModuleObject> libFiles, out string error)
        {
            libFiles = new List<LEDModuleObject>();
            error = string.Empty;
            LibCommon.ClearTempFile();

            if (ZipOpreration.DecompressFile(filePath, LibCommon.TempFolder, null))
            {
                string[] fileNames = Directory.GetFiles(LibCommon.TempFolder);
                if (_mfileInfo.LibList == null)
                {
                    _mfileInfo.LibList = new List<ModuleLibInfo>();
                }

                List<FileInformation> fileInformation = LibCommon.GetFileInfo(fileNames);
                List<FileInformation> exitList = new List<FileInformation>();
                ImportFileNames.Clear();
                for (int i = 0;i< fileInformation.Count;i++)
                {
                    if(fileInformation[i].FileSuffix == _suffix)
                    {
                        if(_mfileInfo.LibList.Find(info => info.ModuleName == fileInformation[i].FileName) != null)
                        {
                            exitList.Add(fileInformation[i]);
                            ImportFileNames.Clear();
                            error = "已经存在重名的灯板文件:"+Path.GetFileNameWithoutExtension(fileInformation[i].FullPath);
                            return false;
                        }
                        else
                        {
                            ImportFileNames.Add(fileInformation[i].FileName);
                        }
                    }
                }

                for (int i = 0; i < fileInformation.Count; i++)
                {
                    if(exitList.Contains(fileInformation[i]))
                    {
                        continue;
                    }
                    if(fileInformation[i].FileSuffix == _suffix)
                    {
                        LEDModuleObject libFile = new LEDModuleObject();
                        if (JsonFileOperation.LoadConfigFile(fileInformation[i].FullPath, ref libFile))
                        {
                            ModuleLibInfo mLibFile = FileConvert.ModFileToModuleLibInfo(libFile);
                            _mfileInfo.LibList.Add(mLibFile);
                            File.Copy(fileNames[i], GetFullFileName(fileInformation[i].FileName));


                            libFiles.Add(libFile);
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                UpdateXML();
                return true;
            }
            error = "文件解压失败";
            return false;
        }

      
      

        public static int ImportLib(string filePath, out List<LEDModuleObject> libSameFiles, out int numError,string folderID = null)
        {
            libSameFiles = new List<LEDModuleObject>();
            numError = 0;
            int success = 0;
            LibCommon.ClearTempFile();

            if (Path.GetExtension(filePath) == ".module")//单个文件导入
            {
                List<FileInformation> fileInformation = LibCommon.GetFileInfo(new[] { filePath });
                List<FileInformation> exitList = new List<FileInformation>();
                ImportFileNames.Clear();
                for (int i = 0; i < fileInformation.Count; i++)
                {
                    if (fileInformation[i].FileSuffix == ".module")
                    {
                        var libFile = new LEDModuleObject();

                        if (ModuleXml.DeserializeXml(filePath, ref libFile))
                        {
                            
                            int convertGFromChipId;
                            byte type;
                            ModuleChipType.ConvertGroupChipId((int)libFile.DriverChipType, libFile.DriverTypePro,out convertGFromChipId, out type);
                            libFile.DriverChipType = (ModuleChipType)convertGFromChipId;
                            libFile.DriverTypePro = type;
                            if (!ModuleHelper.IsSupportCurrentChip(libFile.DriverChipType, libFile.DriverTypePro))
                            {
                                numError++;
                                continue;
                            }

                            libFile = ModuleUtil.ConvertRegularModuleToIrRegularModule(libFile);
                            if (_mfileInfo.LibList?.Find(info => info.ModuleName.ToUpper() == libFile.Name.ToUpper()) != null)
                            {
                                libSameFiles.Add(libFile);
                                listname.Add(libFile.Name);
                                continue;
                            }
                          
                            if (libFile.Name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                            {
                                NovaMessageBox.Show(string.Format(ModeBase.GetResource("Module_NameInValid_Str", "文件中的灯板名称:{0}中含有非法字符，请修改之后重新导入！"), libFile.Name),
                                  NovaMessageBoxImage.Warning);

                                numError++;
                                return success;
                            }

                            if (SaveLib(libFile))
                            {
                                ImportFileNamesAdd.Add(libFile);
                                success++;
                                listname.Add(libFile.Name);
                                continue;
                            }
                            else
                            {
                                numError++;
                                listname.Add(libFile.Name);
                                continue;
                            }
                        }
                        else
                        {
                            numError++;
                        }
                    }

                  
                }

            }
            else
            {

                if (ZipOpreration.DecompressFile(filePath, LibCommon.TempFolder, null))
                {
                    string[] fileNames = Directory.GetFiles(LibCommon.TempFolder);
                    if (_mfileInfo.LibList == null)
                    {
                        _mfileInfo.LibList = new List<ModuleLibInfo>();
                    }

                    List<FileInformation> fileInformation = LibCommon.GetFileInfo(fileNames);
                    List<FileInformation> exitList = new List<FileInformation>();
                    ImportFileNames.Clear();
                    for (int i = 0; i < fileInformation.Count; i++)
                    {
                        if (fileInformation[i].FileSuffix == _suffix)
                        {
                            LEDModuleObject libFile = null;
                            if (JsonFileOperation.LoadConfigFile(fileInformation[i].FullPath, ref libFile))
                            {
                                if (_mfileInfo.LibList.Find(info => info.ModuleName.ToUpper() == fileInformation[i].FileName.ToUpper()) != null)
                                {
                                    libSameFiles.Add(libFile);
                                    continue;
                                }

                                libFile.FolderID = folderID;
                                if (SaveLib(libFile))
                                {
                                    ImportFileNamesAdd.Add(libFile);
                                    success++;
                                    listname.Add(fileInformation[i].FileName.ToUpper());
                                    continue;
                                }
                                else
                                {
                                    numError++;
                                    listname.Add(fileInformation[i].FileName.ToUpper());
                                    continue;
                                }
                            }
                        }
                    }
                }
            }
            System.GC.Collect();
            return success;
        }

      

        public static int ImportLib(string filePath, byte[] buffer, out List<LEDModuleObject> libSameFiles, out int numError,string folderID = null)
        {
            libSameFiles = new List<LEDModuleObject>();
            numError = 0;
            int success = 0;
            LibCommon.ClearTempFile();

            if (Path.GetExtension(filePath) == ".module")//单个文件导入
            {
                List<FileInformation> fileInformation = LibCommon.GetFileInfo(new[] { filePath });
                ImportFileNames.Clear();
                for (int i = 0; i < fileInformation.Count; i++)
                {
                    if (fileInformation[i].FileSuffix == ".module")
                    {
                        var libFile = new LEDModuleObject();

                        if (ModuleXml.DeserializeXml(buffer, ref libFile))
                        {
                            if (!ModuleHelper.IsSupportCurrentChip(libFile.DriverChipType, libFile.DriverTypePro))
                            {
                                numError++;
                                continue;
                            }

                            libFile = ModuleUtil.ConvertRegularModuleToIrRegularModule(libFile);
                            if (_mfileInfo.LibList?.Find(info => info.ModuleName.ToUpper() == libFile.Name.ToUpper()) != null)
                            {
                                libSameFiles.Add(libFile);
                                listname.Add(libFile.Name);
                                continue;
                            }
                           
                            if(libFile.Name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                            {
                                NovaMessageBox.Show(string.Format(ModeBase.GetResource("Module_NameInValid_Str", "文件中的灯板名称:{0}中含有非法字符，请修改之后重新导入！"), libFile.Name),
                                   NovaMessageBoxImage.Warning);

                                numError++;
                                return success;
                            }

                            if (SaveLib(libFile))
                            {
                                ImportFileNamesAdd.Add(libFile);
                                success++;
                                listname.Add(libFile.Name);
                                continue;
                            }
                            else
                            {
                                numError++;
                                listname.Add(libFile.Name);
                                continue;
                            }
                        }
                    }
                    else
                    {
                        numError++;
                    }

                  
                }

            }
            else
            {

                if (ZipOpreration.DecompressFileBytes(buffer, filePath, LibCommon.TempFolder, null))
                {
                    string[] fileNames = Directory.GetFiles(LibCommon.TempFolder);
                    if (_mfileInfo.LibList == null)
                    {
                        _mfileInfo.LibList = new List<ModuleLibInfo>();
                    }

                    List<FileInformation> fileInformation = LibCommon.GetFileInfo(fileNames);
                    ImportFileNames.Clear();
                    for (int i = 0; i < fileInformation.Count; i++)
                    {
                        if (fileInformation[i].FileSuffix == _suffix)
                        {
                            LEDModuleObject libFile = null;
                            if (JsonFileOperation.LoadConfigFile(fileInformation[i].FullPath, ref libFile))
                            {
                                if (_mfileInfo.LibList.Find(info => info.ModuleName.ToUpper() == fileInformation[i].FileName.ToUpper()) != null)
                                {
                                    libSameFiles.Add(libFile);
                                    continue;
                                }

                                libFile.FolderID = folderID;
                                if (SaveLib(libFile))
                                {
                                    ImportFileNamesAdd.Add(libFile);
                                    success++;
                                    listname.Add(fileInformation[i].FileName.ToUpper());
                                    continue;
                                }
                                else
                                {
                                    numError++;
                                    listname.Add(fileInformation[i].FileName.ToUpper());
                                    continue;
                                }
                            }
                        }
                    }
                }
            }

            return success;
        }
        public static bool ExportLib(List<string> fileNames, string outFilePath)
        {
            LibCommon.ClearTempFile();
            foreach (string name in fileNames)
            {
                if (File.Exists(GetFullFileName(name)))
                {
                    File.Copy(GetFullFileName(name), LibCommon.TempFolder + name + _suffix, true);
                }
                else
                {
                    return false;
                }
            }

            string[] files = Directory.GetFiles(LibCommon.TempFolder);
            if ((files != null) && (files.Length != 0))
            {
                ZipOpreration.CompressFile(files, LibCommon.TempFolder, outFilePath, 0);
                LibCommon.ClearTempFile();
                return true;
            }
            return false;
        }

        public static bool SaveLib<T, B>(T info, B fileInfo)
        {
            if (!(info is ModuleLibInfo) || !(fileInfo is LEDModuleObject))
            {
                MsgInfo message = new MsgInfo();
                message.Caption = "ModuleLibProvider";
                message.Content = $"SaveLib info =  {info}{info is ModuleLibInfo}, fileInfo = {fileInfo} {fileInfo is LEDModuleObject}";
                message.ErrLevel = ErrLevel.Error;
                LogHelper.WriteLog(message);
                return false;
            }

            ModuleLibInfo moduleLibInfo = info as ModuleLibInfo;
            if ((info == null) || (string.IsNullOrEmpty(moduleLibInfo.ModuleName))
                || (moduleLibInfo.ModuleName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0))
            {
                LogHelper.WriteLog(new MsgInfo()
                {
                    Caption = "ModuleLibProvider",
                    Content = $"SaveLib info = {info}, moduleLibInfo.ModuleName = {moduleLibInfo.ModuleName}",
                    ErrLevel = ErrLevel.Error
                });

                return false;
            }
            if (File.Exists(GetFullFileName(moduleLibInfo.ModuleName)))
            {
                LogHelper.WriteLog(new MsgInfo()
                {
                    Caption = "ModuleLibProvider",
                    Content = "SaveLib GetFullFileName(moduleLibInfo.ModuleName) = " + GetFullFileName(moduleLibInfo.ModuleName),
                    ErrLevel = ErrLevel.Error
                });
                return false;
            }
            if (JsonFileOperation.SaveConfigFile<B>(GetFullFileName(moduleLibInfo.ModuleName), fileInfo))
            {
                if (_mfileInfo.LibList == null)
                {
                    _mfileInfo.LibList = new List<ModuleLibInfo>();
                }

                ModuleLibInfo temp = new ModuleLibInfo();
                moduleLibInfo.CopyTo(temp);
                _mfileInfo.LibList.Add(temp);
                UpdateXML();
                return true;
            }

            LogHelper.WriteLog(new MsgInfo()
            {
                Caption = "ModuleLibProvider",
                Content = $"SaveLib fileInfo = {fileInfo}",
                ErrLevel = ErrLevel.Error
            });
            return false;       
        }

        public static List<String> SaveLibAndReturnFailed(List<LEDModuleObject> listfileInfo,bool OverWriteOrSaveAs)
        {
            List<String> Failedname = new List<string>();
            foreach(LEDModuleObject moduleObject in listfileInfo)
            {
                if(!OverWriteOrSaveAs)
                {
                    int num = 1;//连续重复时的'_1' '_2'
                    for (; ;)
                    {
                        string iFileName = string.Format("{0}_{1}", moduleObject.Name, num);
                        string fileName = GetFullFileName(iFileName);
                        if (!File.Exists(fileName))
                        {
                            moduleObject.Name = iFileName;
                            break;
                        }
                        num++;
                    }
                    listname.Add(moduleObject.Name);
                }               
                bool result = SaveLib(moduleObject, OverWriteOrSaveAs);
                if(!result)
                {
                    Failedname.Add(moduleObject.Name);
                }
                else 
                {
                    if(OverWriteOrSaveAs)
                    {
                        ImportFileNamesEdit.Add(moduleObject);
                    }
                    else
                    {
                        ImportFileNamesAdd.Add(moduleObject);
                    }     
                    listname.Add(moduleObject.Name);
                }
            }
            return Failedname;
        }
        public static bool SaveLib(LEDModuleObject fileInfo, bool OverWriteOrSaveAs = false)
        {
            ModuleLibInfo moduleLibInfo = FileConvert.ModFileToModuleLibInfo(fileInfo);
            if ((moduleLibInfo == null) || (string.IsNullOrEmpty(moduleLibInfo.ModuleName)))
            {
                return false;
            }
            if (moduleLibInfo.ModuleName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                return false;
            }
            if (!OverWriteOrSaveAs && File.Exists(GetFullFileName(moduleLibInfo.ModuleName)))
            {
                return false;
            }
            if(JsonFileOperation.SaveConfigFile<LEDModuleObject>(GetFullFileName(moduleLibInfo.ModuleName), fileInfo))
            {
                if (_mfileInfo.LibList == null)
                {
                    _mfileInfo.LibList = new List<ModuleLibInfo>();
                }
                if (OverWriteOrSaveAs)
                {
                    for (int i = 0; i < _mfileInfo.LibList.Count; i++)
                    {
                        ModuleLibInfo info11 = _mfileInfo.LibList[i];
                        if (info11.ModuleName.ToUpper() == fileInfo.Name.ToUpper())
                        {
                            _mfileInfo.LibList[i] = moduleLibInfo;
                            break;
                        }
                    }
                }
                else
                {
                    ModuleLibInfo temp = new ModuleLibInfo();
                    moduleLibInfo.CopyTo(temp);
                    _mfileInfo.LibList.Add(temp);
                }
                UpdateXML();
                return true;
            }
            return false;
        }
        public static bool SaveLib(string fileSrcPath, bool OverWriteOrSaveAs = false)
        {
            LEDModuleObject data = null;
            var isSuccess = GetLEDModuleInfo(fileSrcPath, ref data);
            if (isSuccess)
            {
                return SaveLib(data, OverWriteOrSaveAs);
            }
            return false;
        }
        public static bool EditLib<T,B>(T info, string fileName, B file)
        {
            if (!(info is ModuleLibInfo))
            {
                return false;
            }

            ModuleLibInfo libInfo = info as ModuleLibInfo;
            if ((info == null) || (string.IsNullOrEmpty(libInfo.ModuleName)))
            {
                return false;
            }

            string fullFileName = GetFullFileName(libInfo.ModuleName);         //设置新的名称
            if (fileName == libInfo.ModuleName)
            {
                if (!File.Exists(fullFileName))//要编辑的灯板在保存目录中找不到。名称没有改变
                {
                    return false;
                }

                if (JsonFileOperation.SaveConfigFile(fullFileName, file))
                {
                    libInfo.CopyTo(_mfileInfo.LibList.Find(c => c.ModuleName == libInfo.ModuleName));          //更新
                    UpdateXML();
                    return true;
                }
                return false;
            }
            else
            {
                if (JsonFileOperation.SaveConfigFile(fullFileName, file))
                {
                    if (fileName.ToUpper() == Path.GetFileNameWithoutExtension(fullFileName).ToUpper())//名称改变为不区分大小写的前提下，删除原文件
                    {
                        File.Move(GetFullFileName(fileName), fullFileName);
                    }
                    else
                    {
                        File.Delete(GetFullFileName(fileName));
                    }

                    libInfo.CopyTo(_mfileInfo.LibList.Find(c => c.ModuleName == fileName));                    //更新
                    UpdateXML();
                    return true;
                }
                return false;
            }
        }

        public static bool ExistSameNameCheck(ModuleLibInfo info,out string strError, string removeFile = null)
        {
            return ExistSameNameCheck(info?.ModuleName, out strError, removeFile);
        }

        public static bool ExistSameNameCheck(string ModuleName,out string strError, string removeFile = null)
        {
            strError = string.Empty;
            if (string.IsNullOrWhiteSpace(ModuleName))
            {
                strError = ModeBase.GetLangStrEx("灯板名为空,请填写灯板名称", "Module_setModuleName_Str");
                return true;
            }
            Regex reg = new Regex(@"^[^\\/:*\?""<>|]+$");
            var m = reg.Match(ModuleName);
            if (!m.Success)
            {
                strError = ModeBase.GetLangStrEx("灯板名请勿包含字符：", "Module_moduleNameNotInclude_Str") + "\\/:*\\?\"<>|";
                return true;
            }
           
            ModuleLibInfo temp = _mfileInfo?.LibList?.Find(c => c.ModuleName.ToUpper() == ModuleName.ToUpper());
            if ((temp != null) && (temp.ModuleName != removeFile))
            {
                strError = ModeBase.GetLangStrEx("灯板名已存在！", "Module_moduleNameExist_Str");
                return true;
            }
            return false;
        }
        public static bool GetLEDModuleInfo(string fileName, ref LEDModuleObject libFile)
        {
            try
            {
                if (JsonFileOperation.LoadConfigFile(GetFullFileName(fileName), ref libFile))
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }            
        }
        private static void UpdateXML()
        {
            XmlOperation.SaveConfigFile<ModuleLibInfos>(_xmlConfigPath, _mfileInfo);
        }
        private static string GetFullFileName(string name)
        {
            return _folderPath + name + _suffix;
        }
      
    }
}
