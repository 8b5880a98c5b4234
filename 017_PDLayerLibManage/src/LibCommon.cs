
/*
 * Holds the path and extension constants for the cabinet, module, program-file, temp and NCP
 * folders, most of them under the user's roaming application-data folder, plus helpers that empty
 * temp folders and create the program-file directories. LibFileConfig is a lazily created
 * singleton. Its constructor loads the top-level library XML config into a LibraryInfo, then makes
 * sure the cabinet-by-id, cabinet and module library XML files exist, writing empty collections
 * where they are missing or were deleted after failing to parse. All XML reading and writing goes
 * through XmlOperation, which uses XmlSerializer and creates parent folders first. The data
 * classes are the serialized shapes, and their CopyTo methods overwrite another instance of the
 * same type property by property.
 */
using System;
using System.IO;
using Common.Log;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using Nova.DMLayer.Object.Module;
using Nova.DMLayer.Object;
using Nova.DMLayer.Common;
using ProgramInfo.Entity;
using Commom.Helper;

namespace PDLayer.LibManage
{
    /// <summary>
    /// Static field initializers run in textual order, so every path built from another field must
    /// stay below that field; if ScanFilePath were declared above ProgramFilePath, it would be
    /// built from null and end up as just "Scan/".
    /// </summary>
    public class LibCommon
    {
        /// <summary>
        /// cabinet file extension
        /// </summary>
        public static readonly string CabinetExtension = ".rcfgx2";

        /// <summary>
        /// module file extension
        /// </summary>
        public static readonly string ModuleExtension = ".module2";

        /// <summary>
        /// program file extension
        /// </summary>
        public static readonly string ProgramExtension = ".image";

        /// <summary>
        /// program ini file extension
        /// </summary>
        public static readonly string IniExtension = ".ini";

        /// <summary>
        /// zip file extension
        /// </summary>
        public static readonly string ZipExtension = ".zip";

        /// <summary>
        /// rar file extension
        /// </summary>
        public static readonly string RarExtension = ".rar";

        /// <summary>
        /// xml file extension
        /// </summary>
        public static readonly string XMLExtension = ".xml";

        /// <summary>
        /// txt file extension
        /// </summary>
        public static readonly string TxtExtension = ".txt";

        /// <summary>
        /// softpath
        /// </summary>

        public static readonly string SoftPath =
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        /// <summary>
        /// defaultpath
        /// </summary>
        public static readonly string Defaultpath = SoftPath + "/NovaLCT 2022/CabinetToolLibConfig";

        /// <summary>
        /// default Lib path
        /// </summary>
        public static readonly string DefaultLibpath = SoftPath + "/NovaLCT 2022/CabinetToolLibConfig/Lib/";
        /// <summary>
        /// Joined to DefaultLibpath, this gives the top-level config path used by both
        /// LibraryInfo.LibPath and LibFileConfig.
        /// </summary>
        public static readonly string DefaultLibFile = "libConfig.xml";

        /// <summary>
        ///  default cabinet lib path
        /// </summary>
        public static string DefaultCabinetLibpath = SoftPath + "/NovaLCT 2022/CabinetToolLibConfig/CabinetLib/";
        /// <summary>
        /// The by-id cabinet library uses the same XML file name, DefaultCabinetLibFile, as the
        /// regular cabinet library, but keeps it in this separate folder, so the two never
        /// overwrite each other.
        /// </summary>
        public static string CabinetLibByIdPath = SoftPath + "/NovaLCT 2022/CabinetToolLibConfig/CabinetLibById/";
        public static string DefaultCabinetLibHispath = SoftPath + "/NovaLCT 2022/CabinetToolLibConfig/CabinetHisLib/";

        /// <summary>
        /// File and node names are kept apart from the folder paths and joined by plain
        /// concatenation, which relies on each folder path ending in "/".
        /// </summary>
        public static string DefaultCabinetLibHisFile = "CabinetlibHisConfig.xml";
        public static string DefaultCabinetLibFile = "CabinetlibConfig.xml";
        /// <summary>
        /// The default for LibraryInfo.CabinetXMLName, just as ModuleXMLName below is the default
        /// for LibraryInfo.ModuleXMLName.
        /// </summary>
        public static string CabinetXMLName = "CabinetlibConfig";

        /// <summary>
        /// default module lib path
        /// </summary>
        public static string ModuleXMLName = "ModuleLibConfig";
        public static string DefaultModuleLibpath = SoftPath + "/NovaLCT 2022/CabinetToolLibConfig/ModuleLib/";
        public static string DefaultModuleLibFile = "ModuleLibConfig.xml";

        /// <summary>
        /// License storage path
        /// </summary>
        public static readonly string DefaultLicenseFilePath = SoftPath + "/NovaLCT 2022/CabinetToolLisence/NovaCabinetLic/LicenseConfig.lic";


        //for mapping core
        public static readonly string DefaultCoexVMPVerFilePath = @"C:\Program Files (x86)\TalreRex\Coex VMP\Bin\Ver.ini";

        /// <summary>
        /// default correction file lib path
        /// </summary>
        public static string DefaultCorrFileLibDir = SoftPath + "/NovaLCT 2022/CabinetToolLibConfig/CorrFileLib/";
        public static string DefaultCorrFileLibFile = "CorrFileLibConfig.xml";


        //package lib
        public static string DefaultPackageLibDir = SoftPath + "/NovaLCT 2022/CabinetToolLibConfig/PackageLib/";
        public static string DefaultPackagebFile = "PackageConfig.xml";

        /// <summary>
        /// default temp folder
        /// </summary>
        public static readonly string TempFolder = SoftPath + "/NovaLCT 2022/CabToolTemp/";

        /// <summary>
        /// 暂存NCP相关文件的文件夹
        /// </summary>
        public static readonly string NcpTempFolder = SoftPath + "/NovaLCT 2022/NcpTemp/";

        /// <summary>
        /// 暂存NCP机柜库信息的文件夹
        /// </summary>
        public static readonly string NcpCabInfoTempFolder = SoftPath + "/NovaLCT 2022/NcpCabInfoTemp/";

        #region 库存放目录
        /// <summary>
        /// ScanFilePath, MCUFilePath, ScanFileConfigPath, ScanFileFolderConfigPath and
        /// UpdateCfgXMLFile are computed from this value once, when the type is initialized;
        /// assigning ProgramFilePath later does not change them.
        /// </summary>
        public static string ProgramFilePath = SoftPath + "/NovaLCT 2022/CabinetToolLibConfig/ProgramFile/";
        /// <summary>
        /// The trailing "/" lets later names be appended directly, as UpdateCfgXMLFile does with
        /// ScanFilePath + "cfg.xml".
        /// </summary>
        public static string ScanFilePath = ProgramFilePath + "Scan/";
        public static string MCUFilePath = ProgramFilePath + "MCU/";

        public static string ScanFileConfigFile = "ProgramFileConfig.xml";
        public static string ScanFileConfigName = "ProgramFileConfig";
        public static string ScanFileConfigPathTemp = SoftPath + "/NovaLCT 2022/Temp/";
        public static string ScanFileFolderConfigFile = "ProgramFileFolderConfig.txt";
        public static string ScanFileFolderConfigName = "ProgramFileFolderConfig";
        /// <summary>
        /// Path.Combine sees that ProgramFilePath already ends in a separator, so it adds none and
        /// yields ".../ProgramFile/ProgramFileConfig.xml".
        /// </summary>
        public static string ScanFileConfigPath = System.IO.Path.Combine(ProgramFilePath, ScanFileConfigFile);
        public static string ScanFileFolderConfigPath = System.IO.Path.Combine(ProgramFilePath, ScanFileFolderConfigFile);

        public static readonly string UpdateCfgXMLFile = ScanFilePath + "cfg.xml";
        #endregion

        /// <summary>
        /// BaseDirectory is the executable's folder and normally ends in a separator, so DemoFiles
        /// appends its relative part without adding one.
        /// </summary>
        public static readonly string AppProgram = AppDomain.CurrentDomain.BaseDirectory;
        public static readonly string DemoFiles = AppProgram + @"Resource\CabinetToolLibConfig";

        //程序文件临时解密目录
        public static readonly string EncryTempFolder = SoftPath + "/NovaLCT 2022/EncryTemp/";
        public static readonly string TemConfigpath = SoftPath + "/NovaLCT 2022/TemConfig/NCPDescription/description.xml";  //temp
        public static readonly bool EnableEncry = true;

        /// <summary>
        /// Environment.CurrentDirectory is the process working directory, which can differ from the
        /// BaseDirectory used by the neighbouring paths, for example when the program is started
        /// from a shortcut with another start folder.
        /// </summary>
        public static readonly string ManufacturerPath = System.IO.Path.Combine(Environment.CurrentDirectory, "manufacturer.json");


        /// <summary>
        /// 调试文档配置信息Xml
        /// </summary>
        public static readonly string DebugDocConfigFile = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Resource\Config\DebugDocConfig.xml");
        /// <summary>
        /// "{lang}" and "{DebugDoc_DebugDocFile}" are literal tokens in the stored path;
        /// Path.Combine leaves them as they are and nothing in this class replaces them.
        /// </summary>
        public static readonly string DebugDoc_BoxPdfFile = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Resource\Help\{lang}\Cabinet\{DebugDoc_DebugDocFile}.pdf");


        #region NCP过滤规则相关的文件路径

        /// <summary>
        /// NCP名称规则文件保存路径
        /// </summary>
        public static readonly string NCP_NAMERULE_PATH = SoftPath + "/NovaLCT 2022/CabinetToolLibConfig/NCPNameRule/";

        /// <summary>
        /// NCP名称规则设置文件保存路径
        /// </summary>
        public static readonly string NCP_NAMERULE_SETTINGFILE = NCP_NAMERULE_PATH + "NCPNameRuleSetting.json";

        /// <summary>
        /// 当前采用的名称规则文件
        /// </summary>
        public static readonly string NcpNameRuleFile = SoftPath + "/NovaLCT 2022/TemConfig/NCPDescription/NcpNameRule.xml";
        #endregion

        /// <summary>
        /// clear the files of the temp folder
        /// </summary>
        public static void ClearTempFile()
        {
            // Creating the folder first means GetFiles does not throw DirectoryNotFoundException
            // on a first run.
            if (!Directory.Exists(TempFolder))
            {
                Directory.CreateDirectory(TempFolder);
            }
            // AllDirectories makes the search go into subfolders, such as the per-program folder
            // ExportOperation creates; only files are deleted, and the subfolders remain.
            string[] files = Directory.GetFiles(TempFolder + "/", ".", SearchOption.AllDirectories);
            if (files?.Length > 0)
            {
                foreach (string file in files)
                {
                    // File.Delete throws on a locked or read-only file, which ends the loop and
                    // leaves the remaining files in place.
                    File.Delete(file);
                }
            }
        }

        /// <summary>
        /// clear the files of the NCP temp folder
        /// </summary>
        public static void ClearNCPTempFile()
        {
            if (!Directory.Exists(NcpTempFolder))
            {
                Directory.CreateDirectory(NcpTempFolder);
            }
            // Unlike ClearTempFile, this lists only the top level, so files in subfolders of the
            // NCP temp folder survive.
            string[] files = Directory.GetFiles(NcpTempFolder);
            if (files?.Length > 0)
            {
                foreach (string file in files)
                {
                    File.Delete(file);
                }
            }
        }

        /// <summary>
        /// split the given paths into file information
        /// </summary>
        public static List<FileInformation> GetFileInfo(string[] files)
        {
            // Null and empty input both return null rather than an empty list, so callers must
            // check for null.
            if (files == null || files.Length == 0)
            {
                return null;
            }
            List<FileInformation> infos = new List<FileInformation>();
            for (int i = 0; i < files.Length; i++)
            {
                FileInformation info = new FileInformation();
                info.FileSuffix = System.IO.Path.GetExtension(files[i]);
                // On Windows, GetDirectoryName returns a backslash path and a "/" is appended, so
                // "C:\a\b.zip" gives FolderStr "C:\a/", FileName "b" and FileSuffix ".zip", which
                // keeps its dot.
                info.FolderStr = System.IO.Path.GetDirectoryName(files[i]) + "/";
                info.FileName = System.IO.Path.GetFileNameWithoutExtension(files[i]);
                info.FullPath = files[i];
                infos.Add(info);
            }
            return infos;
        }

        /// <summary>
        /// create the program file folders
        /// </summary>
        public static void InitProgaramFilePath()
        {
            // CreateDirectory builds every missing parent, so creating ScanFilePath also creates
            // ProgramFilePath.
            if (!Directory.Exists(ScanFilePath))
            {
                Directory.CreateDirectory(ScanFilePath);
            }
            if (!Directory.Exists(MCUFilePath))
            {
                Directory.CreateDirectory(MCUFilePath);
            }
        }

        /// <summary>
        /// clear the files of the NCP cabinet info temp folder
        /// </summary>
        public static void ClearNCPCabInfoTempFile()
        {
            if (!Directory.Exists(NcpCabInfoTempFolder))
            {
                Directory.CreateDirectory(NcpCabInfoTempFolder);
            }
            // Top-level files only, the same as ClearNCPTempFile.
            string[] files = Directory.GetFiles(NcpCabInfoTempFolder);
            if (files?.Length > 0)
            {
                foreach (string file in files)
                {
                    File.Delete(file);
                }
            }
        }

    }

    /// <summary>
    /// Serialized as the top-level library config. Property initializers run when an instance is
    /// constructed, and XmlSerializer constructs before it assigns, so any element missing from a
    /// loaded file keeps its default path.
    /// </summary>
    public class LibraryInfo : ICopy
    {
        /// <summary>
        /// 软件版本
        /// </summary>
        public string Vision { set; get; } = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

        /// <summary>
        /// Lib下配置文件
        /// </summary>
        public string LibPath { set; get; } = LibCommon.DefaultLibpath + LibCommon.DefaultLibFile;
        /// <summary>
        /// 机柜路径
        /// </summary>
        public string CabinetFilePath { set; get; } = LibCommon.DefaultCabinetLibpath;
        /// <summary>
        /// 机柜路径
        /// </summary>
        public string CabinetFileByIdPath { get; set; } = LibCommon.CabinetLibByIdPath;
        /// <summary>
        /// 模组路径
        /// </summary>
        public string ModuleFilePath { set; get; } = LibCommon.DefaultModuleLibpath;
        /// <summary>
        /// 机柜库XML文件名
        /// </summary>
        public string CabinetXMLConfig { set; get; } = LibCommon.DefaultCabinetLibpath + LibCommon.DefaultCabinetLibFile;
        /// <summary>
        /// 机柜库XML文件名
        /// </summary>
        public string CabinetByIdXMLConfig { set; get; } = LibCommon.CabinetLibByIdPath + LibCommon.DefaultCabinetLibFile;
        /// <summary>
        /// JSON数据中对应XML参数的节点
        /// </summary>
        public string CabinetXMLName { set; get; } = LibCommon.CabinetXMLName;
        /// <summary>
        /// 模组库XML文件名
        /// </summary>
        public string ModuleXMLConfig { set; get; } = LibCommon.DefaultModuleLibpath + LibCommon.DefaultModuleLibFile;
        /// <summary>
        /// JSON数据中对应XML参数的节点
        /// </summary>
        public string ModuleXMLName { set; get; } = LibCommon.ModuleXMLName;
        /// <summary>
        /// 扫描卡文件路径
        /// </summary>
        public string ProgramFilePath { set; get; } = LibCommon.ProgramFilePath;

        /// <summary>
        /// Returns false for a null target or one of another type; otherwise it copies the nine
        /// properties below onto the target and returns true.
        /// </summary>
        public bool CopyTo(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (obj is LibraryInfo)
            {
                LibraryInfo info = (LibraryInfo)obj;
                info.Vision = Vision;
                info.LibPath = LibPath;
                info.CabinetFilePath = CabinetFilePath;
                info.ModuleFilePath = ModuleFilePath;
                info.CabinetXMLConfig = CabinetXMLConfig;
                info.ModuleXMLConfig = ModuleXMLConfig;
                info.CabinetXMLName = CabinetXMLName;
                info.ModuleXMLName = ModuleXMLName;
                info.ProgramFilePath = ProgramFilePath;
                return true;
            }
            return false;
        }
    }
    /// <summary>
    /// 机柜库信息集合
    /// </summary>
    public class CabinetLibInfos
    {
        /// <summary>
        /// 机柜库版本
        /// </summary>
        public string LibVision { set; get; } = "1.0.0.0";
        /// <summary>
        /// 企业名称
        /// </summary>
        public string CompanyName { set; get; }
        /// <summary>
        /// 库中机柜型号数量
        /// </summary>
        public int LibCount { set; get; }
        /// <summary>
        /// 库类型
        /// </summary>
        public LibraryType libraryType { set; get; } = LibraryType.Cabinet;
        /// <summary>
        /// 库中机柜型号集合
        /// </summary>
        public List<CabinetLibInfo> LibList { set; get; }
    }

    /// <summary>
    /// 机柜库信息
    /// </summary>
    public class CabinetLibInfo
    {
        public string FileID { set; get; }
        /// <summary>
        /// 机柜名
        /// </summary>
        public string CabinetName { set; get; }
        /// <summary>
        /// 机柜类型步进数据机柜之类的
        /// </summary>
        public string CabinetType { set; get; }
        /// <summary>
        /// 接收卡类型
        /// </summary>
        public string ReceiveCardType { set; get; }
        /// <summary>
        /// 当前扫描卡程序名称
        /// </summary>
        public string ProgramName { set; get; }
        /// <summary>
        /// 主控程序版本号
        /// </summary>
        public string MCUVersion { set; get; }
        /// <summary>
        /// 主控程序说明备注备用没有
        /// </summary>
        public string MCUNote { set; get; }
        /// <summary>
        /// FPGA版本
        /// </summary>
        public string FPGAVersion { set; get; }
        /// <summary>
        /// fpga备注说明备用没有
        /// </summary>
        public string FPGANote { set; get; }
        /// <summary>
        /// 机柜宽
        /// </summary>
        public int Width { set; get; }
        /// <summary>
        /// 机柜高
        /// </summary>
        public int Height { set; get; }
        /// <summary>
        /// 机柜id编码，保存linux下的文件名文件夹名
        /// </summary>
        public string FolderId { set; get; }
        /// <summary>
        /// 机柜检测数据报告
        /// </summary>
        public string CabinetReport { set; get; }
        /// <summary>
        /// 机柜厂商
        /// </summary>
        public string Manufacturer { set; get; }
        /// <summary>
        /// 机柜或模组规范的版本号
        /// </summary>
        public string Version { set; get; }
        /// <summary>
        /// 驱动芯片
        /// </summary>
        public string DriverChip { set; get; }
        /// <summary>
        /// 驱动芯片版本号
        /// </summary>
        public string DriverChipVersion { set; get; }
        /// <summary>
        /// 译码芯片
        /// </summary>
        public string DecodeChip { set; get; }
        /// <summary>
        /// 扫描数
        /// </summary>
        public byte ScanCount { set; get; }
        /// <summary>
        /// 机柜修改时间
        /// </summary>
        public DateTime ModifyTime { set; get; }
        /// <summary>
        /// 库文件状态
        /// </summary>
        public CabinetPropertySet.CabinetFileStatus State { set; get; }
        /// <summary>
        /// 库文件状态
        /// </summary>
        public Nova.SampleFrameWork.Utilities.NcfPackageUtils.CabinetFileStatusNew NewState { set; get; }
        public string StateInfo { set; get; }
        /// <summary>
        /// 机柜json库的数据归档
        /// </summary>
        public string LibJsonStr { set; get; }
        /// <summary>
        /// 修订号默认0
        /// </summary>
        public int AmendmentNum { set; get; }

        /// <summary>
        /// NCP版本号
        /// </summary>
        public string NCPPublishNum { get; set; }

        /// <summary>
        /// 单点单色：Not-IR,单点三色：Single-IR
        /// 多点单色：Not-IRMP,多点三色：IRMP
        /// 机柜类型：不规则
        /// </summary>
        public bool IsIrRegular { get; set; } = false;

        /// <summary>
        /// Same contract as LibraryInfo.CopyTo: false for null or another type, otherwise every
        /// property is overwritten on the target. This class does not declare ICopy, so the method
        /// is reached only through a CabinetLibInfo reference.
        /// </summary>
        public bool CopyTo(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (obj is CabinetLibInfo)
            {
                CabinetLibInfo info = (CabinetLibInfo)obj;
                info.CabinetName = CabinetName;
                info.CabinetType = CabinetType;
                info.ReceiveCardType = ReceiveCardType;
                info.ProgramName = ProgramName;
                info.DecodeChip = DecodeChip;
                info.DriverChip = DriverChip;
                info.DriverChipVersion = DriverChipVersion;
                info.Height = Height;
                info.FolderId = FolderId;
                info.LibJsonStr = LibJsonStr;
                info.ModifyTime = ModifyTime;
                info.ScanCount = ScanCount;
                info.State = State;
                info.NewState = NewState;
                info.Width = Width;
                info.AmendmentNum = AmendmentNum;
                info.Version = Version;
                info.CabinetReport = CabinetReport;
                info.Manufacturer = Manufacturer;
                info.FolderId = FolderId;
                info.StateInfo = StateInfo;
                info.MCUVersion = MCUVersion;
                info.MCUNote = MCUNote;
                info.FPGAVersion = FPGAVersion;
                info.FPGANote = FPGANote;
                info.NCPPublishNum = NCPPublishNum;
                info.FileID = FileID;
                info.IsIrRegular = IsIrRegular;

                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns CabinetName, so a default-constructed item gives null.
        /// </summary>
        public override string ToString()
        {
            return CabinetName;
        }
    }
    /// <summary>
    /// 模组库信息集合
    /// </summary>
    public class ModuleLibInfos
    {
        /// <summary>
        /// 模组库版本
        /// </summary>
        public string LibVision { set; get; } = "1.0.0.0";
        /// <summary>
        /// 企业名称
        /// </summary>
        public string CompanyName { set; get; }
        /// <summary>
        /// 库类型
        /// </summary>
        public LibraryType libraryType { set; get; } = LibraryType.Module;
        /// <summary>
        /// 库中模组列表
        /// </summary>
        public List<ModuleLibInfo> LibList { set; get; }
    }

    /// <summary>
    /// 单一模组信息
    /// </summary>
    public class ModuleLibInfo
    {
        /// <summary>
        /// ID
        /// </summary>
        public string FolderID { set; get; } = "";
        /// <summary>
        /// 上一次用于显示的模组名字，考虑到现场的问题，备用字段
        /// </summary>
        public string LastName { get; set; } = "";
        /// <summary>
        /// 名字
        /// </summary>
        public string ModuleName { set; get; }
        /// <summary>
        /// 宽
        /// </summary>
        public int Width { set; get; }
        /// <summary>
        /// 高
        /// </summary>
        public int Height { set; get; }
        /// <summary>
        /// 驱动芯片
        /// </summary>
        public string DriverChip { set; get; }
        /// <summary>
        /// 译码芯片
        /// </summary>
        public string DecodeChip { set; get; }
        /// <summary>
        /// 扫描数
        /// </summary>
        public byte ScanCount { set; get; }
        /// <summary>
        /// 上一次的修改时间
        /// </summary>
        public DateTime ModifyTime { set; get; }
        /// <summary>
        /// 模组库文件状态
        /// </summary>
        public ModuleStatusType State { set; get; }
        /// <summary>
        /// 模组json库的数据归档
        /// </summary>
        public string LibJsonStr { set; get; }
        /* 根据新的模组协议增加的参数 */
        /// <summary>
        /// 模组屏驱动类型
        /// </summary>
        public string ModuleScreenDriverType { get; set; }
        /// <summary>
        /// 数据组个数
        /// </summary>
        public string DataGroupCount { get; set; }

        /// <summary>
        /// These driver and decode fields have no XML doc but are serialized and copied in the same
        /// way as the documented ones.
        /// </summary>
        public ModuleChipType DriverChipType { get; set; }
        public string DriverChipVersion { get; set; }
        public byte DriverTypePro { get; set; }
        public ModuleDecodeType DecodeChipType { get; set; }

        public byte DecodeTypePro { get; set; }
        /// <summary>
        /// 模组屏驱动类型PRO
        /// </summary>
        public ModuleScreenDriverType ScreenDriverType { get; set; }
        /// <summary>
        /// 串行点阵的一串有几个颜色
        /// </summary>
        public byte SerialColorNum { get; set; }
        /// <summary>
        /// 一个色一串点有几颗灯
        /// </summary>
        public byte SerialDotsNumPerColor { get; set; }
        /// <summary>
        /// tbs5312组数配置; 9 - 64组, 3 -48组
        /// </summary>
        public byte Tbs5312ScanNum { get; set; }

        /// <summary>
        /// Copies every property of the module, including FolderID and LastName, onto another
        /// ModuleLibInfo; returns false for null or another type.
        /// </summary>
        public bool CopyTo(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (obj is ModuleLibInfo)
            {
                ModuleLibInfo info = (ModuleLibInfo)obj;
                info.DecodeChip = DecodeChip;
                info.DriverChip = DriverChip;
                info.Height = Height;
                info.LibJsonStr = LibJsonStr;
                info.ModifyTime = ModifyTime;
                info.ScanCount = ScanCount;
                info.State = State;
                info.Width = Width;
                info.ModuleName = ModuleName;
                info.ModuleScreenDriverType = ModuleScreenDriverType;
                info.DataGroupCount = DataGroupCount;
                info.DriverChipType = DriverChipType;
                info.DriverChipVersion = DriverChipVersion;
                info.DriverTypePro = DriverTypePro;
                info.DecodeChipType = DecodeChipType;
                info.DecodeTypePro = DecodeTypePro;
                info.ScreenDriverType = ScreenDriverType;
                info.SerialColorNum = SerialColorNum;
                info.FolderID = FolderID;
                info.LastName = LastName;
                info.SerialDotsNumPerColor = SerialDotsNumPerColor;
                info.Tbs5312ScanNum = Tbs5312ScanNum;
                return true;
            }
            return false;
        }
    }



    /// <summary>
    /// 文件具体的信息
    /// </summary>
    public class FileInformation
    {
        /// <summary>
        /// 文件所在文件夹完整路径：‘\’结尾
        /// </summary>
        public string FolderStr { get; set; }
        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// 文件所属文件格式
        /// </summary>
        public string FileSuffix { get; set; }
        /// <summary>
        /// 文件所在完整路径
        /// </summary>
        public string FullPath { get; set; }
    }

    /// <summary>
    /// The null-conditional chain makes each clear do nothing when a provider's file info or list
    /// has not been loaded yet; the library files on disk are not touched.
    /// </summary>
    public class LibListOperate
    {
        /// <summary>
        /// 清除缓存的库文件列表
        /// </summary>
        /// <param name="cabinet">清除机柜库缓存</param>
        /// <param name="module">清除模组库缓存</param>
        public static void ClearCache(bool cabinet = true, bool module = true)
        {
            if (cabinet)
            {
                Provider.CabinetLibProvider.CFileInfo?.LibList?.Clear();
            }

            if(module)
            {
                Provider.ModuleLibProvider.MFileInfo?.LibList?.Clear();
            }
        }
    }

    /// <summary>
    /// Holds the single LibraryInfo loaded from the top-level config. The first GetInstance call
    /// performs all the loading and default-file creation, so that is the moment the disk side
    /// effects happen.
    /// </summary>
    public class LibFileConfig
    {
        private static readonly object syncRoot = new object();
        private static LibFileConfig instance;
        private LibraryInfo libInfo;
        /// <summary>
        /// SaveLibConfigFile always writes to this fixed path, whatever libInfo.LibPath holds.
        /// </summary>
        private static string _libFilePath = LibCommon.DefaultLibpath + LibCommon.DefaultLibFile;

        /// <summary>
        /// Double-checked locking: the outer test skips the lock once the instance exists, and the
        /// inner test stops two threads that both saw null from each constructing an instance.
        /// </summary>
        public static LibFileConfig GetInstance()
        {
            if (instance == null)
            {
                lock (syncRoot)
                {
                    if (instance == null)
                    {
                        instance = new LibFileConfig();
                    }
                }
            }
            return instance;
        }

        /// <summary>
        /// If loading throws, the exception leaves GetInstance before instance is assigned, so
        /// instance stays null and the next call tries again.
        /// </summary>
        private LibFileConfig()
        {
            GetLibConfig();
        }
        /// <summary>
        /// Starts libInfo from defaults, so the default paths stay in force whenever the config
        /// cannot be read. For each of the three library XML files it then writes an empty
        /// collection if the file is absent and loads it. The collections read here are not kept;
        /// the method's effect is on disk and in libInfo. It returns true in every case.
        /// </summary>
        private bool GetLibConfig()
        {
            libInfo = new LibraryInfo();
            string configpath = _libFilePath;
            /*RCFGX机柜库信息*/
            CabinetLibInfos RCFGXCabinetInfos = new CabinetLibInfos();
            /*NewCabinet机柜库信息*/
            CabinetLibInfos NewCabinetInof = new CabinetLibInfos();
            //定义模组信息集合
            ModuleLibInfos ModuleInfos = new ModuleLibInfos();
            #region 读取Lib下面的配置文件
            // First run: write the default config and create the program-file folders before
            // loading.
            if (!File.Exists(configpath))
            {
                XmlOperation.SaveConfigFile<LibraryInfo>(configpath, libInfo);
                LibCommon.InitProgaramFilePath();
            }
            // The second test holds only when loading failed and the file is gone, which is the
            // state GetConfig leaves after deleting an unparsable file; the defaults are then
            // written again and reloaded. If loading failed for an IO reason, the file remains,
            // this branch is skipped, and libInfo keeps its defaults.
            if (!XmlOperation.LoadConfigFile<LibraryInfo>(configpath, ref libInfo) && !File.Exists(configpath))
            {
                XmlOperation.SaveConfigFile<LibraryInfo>(configpath, libInfo);
                LibCommon.InitProgaramFilePath();
                XmlOperation.LoadConfigFile<LibraryInfo>(configpath, ref libInfo);
            }
            #endregion

            #region 读取机柜库集合

            // These paths come from the loaded libInfo, so a config that names other locations
            // changes where the files are checked and created.
            if (!File.Exists(libInfo.CabinetByIdXMLConfig))
            {

                XmlOperation.SaveConfigFile<CabinetLibInfos>(libInfo.CabinetByIdXMLConfig, RCFGXCabinetInfos);
            }
            if (!XmlOperation.LoadConfigFile<CabinetLibInfos>(libInfo.CabinetByIdXMLConfig, ref RCFGXCabinetInfos) && !File.Exists(libInfo.CabinetByIdXMLConfig))
            {
                XmlOperation.SaveConfigFile<CabinetLibInfos>(libInfo.CabinetByIdXMLConfig, RCFGXCabinetInfos);
            }


            if (!File.Exists(libInfo.CabinetXMLConfig))
            {

                XmlOperation.SaveConfigFile<CabinetLibInfos>(libInfo.CabinetXMLConfig, NewCabinetInof);
            }
            if (!XmlOperation.LoadConfigFile<CabinetLibInfos>(libInfo.CabinetXMLConfig, ref NewCabinetInof) && !File.Exists(libInfo.CabinetXMLConfig))
            {
                XmlOperation.SaveConfigFile<CabinetLibInfos>(libInfo.CabinetXMLConfig, NewCabinetInof);
            }
            #endregion
            #region 读取模组库集合


            if (!File.Exists(libInfo.ModuleXMLConfig))
            {
                XmlOperation.SaveConfigFile<ModuleLibInfos>(libInfo.ModuleXMLConfig, ModuleInfos);
            }
            if (!XmlOperation.LoadConfigFile<ModuleLibInfos>(libInfo.ModuleXMLConfig, ref ModuleInfos) && !File.Exists(libInfo.ModuleXMLConfig))
            {
                XmlOperation.SaveConfigFile<ModuleLibInfos>(libInfo.ModuleXMLConfig, ModuleInfos);
            }
            #endregion
            return true;
        }

        /// <summary>
        /// Resets the libraries: saves the given LibraryInfo, then runs InitLib for the by-id
        /// cabinet, cabinet and module XML files in that order. The &amp;&amp; chain stops at the
        /// first failure, and the program-file folders are created only when all three succeed.
        /// </summary>
        private bool InitLibInfo(string path, LibraryInfo libInfo)
        {
            if (XmlOperation.SaveConfigFile<LibraryInfo>(path, libInfo))
            {
                if (InitLib<CabinetLibInfos>(libInfo.CabinetByIdXMLConfig, new CabinetLibInfos()) &&
                InitLib<CabinetLibInfos>(libInfo.CabinetXMLConfig, new CabinetLibInfos()) &&
                InitLib<ModuleLibInfos>(libInfo.ModuleXMLConfig, new ModuleLibInfos()))
                {
                    LibCommon.InitProgaramFilePath();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Moves every top-level file of the XML file's folder into a "temp" subfolder, then writes
        /// lib as a fresh library. For example, CabinetLib/CabinetlibConfig.xml goes to
        /// CabinetLib/temp/CabinetlibConfig.xml before a new empty file is written. A file whose
        /// name already exists in temp stays in place, and the save then overwrites it if it is the
        /// XML file.
        /// </summary>
        private bool InitLib<T>(string xmlpath, T lib)
        {
            try
            {
                //librarypath
                string lpath = System.IO.Path.GetDirectoryName(xmlpath) + "/";
                //backuppath
                string bpath = lpath + "temp";
                if (!Directory.Exists(bpath))
                {
                    Directory.CreateDirectory(bpath);
                }
                // GetFiles lists files only, so the temp subfolder and its contents are never
                // moved into themselves.
                string[] names = Directory.GetFiles(lpath);
                for (int i = 0; i < names?.Length; i++)
                {
                    if (File.Exists(bpath + "/" + Path.GetFileName(names[i])))
                    {
                        LogHelper.WriteLog("初始化库文件：" + xmlpath, "文件已存在于temp文件夹，跳过：" + names[i], ErrLevel.DEBUG);
                        continue;
                    }
                    LogHelper.WriteLog("初始化库文件：" + xmlpath, "文件移动至temp文件夹：" + names[i], ErrLevel.DEBUG);
                    File.Move(names[i], bpath + "/" + Path.GetFileName(names[i]));
                }
            }
            catch (Exception e)
            {
                // A failed move is logged and not rethrown, so the empty library is still written
                // below.
                LogHelper.WriteLog("初始化库文件：" + xmlpath, e.Message, ErrLevel.ERROR);
            }

            return XmlOperation.SaveConfigFile<T>(xmlpath, lib);
        }

        /// <summary>
        /// Returns the held instance itself, so changes made through it alter the singleton's
        /// state.
        /// </summary>
        public LibraryInfo GetFileConfig()
        {
            return libInfo;
        }

        /// <summary>
        /// Replaces the held config in memory only; call SaveLibConfigFile to write it to disk.
        /// </summary>
        public void SetFileConfig(LibraryInfo info)
        {
            libInfo = info;

        }

        public bool SaveLibConfigFile()
        {
            return XmlOperation.SaveConfigFile<LibraryInfo>(_libFilePath, libInfo);
        }
    }

    public class XmlOperation
    {
        /// <summary>
        /// Ensures the parent folder exists, then reads; config is assigned only when true is
        /// returned. A path with no folder part gives an empty directory name, and CreateDirectory
        /// then throws ArgumentException.
        /// </summary>
        public static bool LoadConfigFile<T>(string openFilePath, ref T config)
        {
            if (!System.IO.Directory.Exists(Path.GetDirectoryName(openFilePath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(openFilePath));
            }
            return GetConfig<T>(openFilePath, ref config);
        }
        /// <summary>
        /// 获取配置文件
        /// </summary>
        /// <param name="openFilePath">配置文件路径</param>
        /// <param name="config">入参输出参数</param>
        /// <returns></returns>
        private static bool GetConfig<T>(string openFilePath, ref T config)
        {
            // Both early returns close the readers by hand, because no using blocks are used here.
            StreamReader sr = null;
            XmlReader reader = null;
            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(T));
                // A missing or locked file throws an IOException type here, and the catch keeps
                // such a file.
                sr = new StreamReader(openFilePath);
                reader = XmlReader.Create(sr);
                // CanDeserialize checks that the root element matches what T serializes to; a
                // mismatch returns false and, unlike a parse error, does not delete the file.
                if (!ser.CanDeserialize(reader))
                {
                    sr.Close();
                    sr.Dispose();
                    reader.Close();
                    return false;
                }
                // Malformed or mistyped content makes Deserialize throw InvalidOperationException
                // with a non-IO inner exception, so the catch deletes the file.
                object obj = ser.Deserialize(reader);
                config = (T)obj;
                sr?.Close();
                sr?.Dispose();
                reader?.Close();
                return true;
            }
            catch (Exception ex)
            {
                sr?.Close();
                sr?.Dispose();
                reader?.Close();
                // A parse error deletes the file, which lets the caller write a fresh default in
                // its place; a file access error keeps the file.
                if (!(ex is IOException || ex is UnauthorizedAccessException || ex.InnerException is IOException))
                {
                    System.IO.File.Delete(openFilePath);
                }
                return false;
            }
        }
        /// <summary>
        /// 储存配置文件
        /// </summary>
        /// <param name="saveFilePath">保存文件路径</param>
        /// <param name="config">配置对象</param>
        /// <returns></returns>
        public static bool SaveConfigFile<T>(string saveFilePath, T config)
        {
            // Same folder preparation as LoadConfigFile, so a save into a folder that does not
            // exist yet creates it.
            if (!System.IO.Directory.Exists(Path.GetDirectoryName(saveFilePath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(saveFilePath));
            }
            return SetConfig<T>(saveFilePath, ref config);
        }
        /// <summary>
        /// StreamWriter(path) truncates an existing file, so a failure during serialization would
        /// leave partial XML; the catch therefore deletes the file, and a failed save leaves no
        /// file at all, including the previous content. The next load then finds the file missing
        /// and writes defaults.
        /// </summary>
        private static bool SetConfig<T>(string saveFilePath, ref T config)
        {
            StreamWriter sw = null;
            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(T));
                if (!File.Exists(saveFilePath))
                {
                    // The StreamWriter takes over the FileStream from File.Create, and closing the
                    // writer closes the stream too.
                    FileStream file_obj = File.Create(saveFilePath);
                    sw = new StreamWriter(file_obj);
                }
                else
                {
                    sw = new StreamWriter(saveFilePath);
                }
                ser.Serialize(sw, config);
                sw.Close();
                sw?.Dispose();
                return true;
            }
            catch (Exception ex)
            {
                // Logs the full exception text, including the stack trace, before cleaning up.
                Common.Log.LogHelper.WriteLog(new Common.Log.MsgInfo() { Caption = "XmlOperation.SetConfig", Content = ex.ToString() });
                sw?.Close();
                sw?.Dispose();
                if (File.Exists(saveFilePath))
                {
                    File.Delete(saveFilePath);
                }
            }
            return false;
        }
    }
}
