/*
 * Keeps the list of cabinet naming rules in memory and on disk, and turns each rule item type into
 * a piece of text taken from a receiver card. The list starts with a fixed default rule with Id
 * "1", followed by custom rules read from ".ncpr" files in the rule directory, newest first.
 * Saving or removing a rule changes its file and then rebuilds the list from disk under the shared
 * lock, which also rewrites a separate settings file of editable rules. GetName dispatches one
 * item type to its Get method, and those methods read card data through null-tolerant chains and
 * fall back to an empty string.
 */
using ChipCommon;
using ChipCommon.Attributes;
using ChipCommon.Interfaces;
using Commom.Helper;
using Common.Log;
using FrameWork.GlobalCommon.CommonConst;
using LangStrResource;
using Newtonsoft.Json;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.ScanBoard;
using Nova.SampleFrameWork.Utilities.Win;
using PDLayer.LibManage.Models;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace PDLayer.LibManage.Provider
{
    /// <summary>
    /// 命名规则类
    /// </summary>
    public static class NameRuleProvider
    {
        /// <summary>
        /// Guards loading and save-then-reload so only one thread rebuilds the list at a time;
        /// Monitor locks are re-entrant, so the getter can take it again while SaveAndReload
        /// already holds it.
        /// </summary>
        private static object _globalReadLock = new object();
        private static List<NcpNameRule> _ncpNameRules;
        /// <summary>
        /// 命名内容集合
        /// </summary>
        public static List<NcpNameRule> NcpNameRules
        {
            get 
            {
                // Double-checked: the outer test avoids locking on every read, and the inner one
                // stops a second thread from loading again after the first has finished. A load
                // always yields at least the default rule, so the list only becomes empty again if
                // a caller sets or clears it.
                if (_ncpNameRules == null || !_ncpNameRules.Any())
                {
                    lock (_globalReadLock)
                    {
                        if (_ncpNameRules == null || !_ncpNameRules.Any())
                        {
                            LoadConifg();
                        }
                    }
                }
                return _ncpNameRules; 
            }
            set
            {
                _ncpNameRules = value;
            }
        }

        /// <summary>
        /// 当前选中的命名规则
        /// </summary>
        public static NcpNameRuleDetail SelectedNcpNameRuleDetail { get; set; }

        /// <summary>
        /// Runs once, before the first use of the class: loads the rules if needed and then
        /// rewrites the settings file from them.
        /// </summary>
        static NameRuleProvider()
        {
            LoadConifgAsync();
        }

        /// <summary>
        /// 加载配置
        /// </summary>
        public static void LoadConifgAsync()
        {
            // Runs synchronously on the caller's thread; the load is skipped when the list already
            // has entries, but the save always runs.
            if (_ncpNameRules == null || !_ncpNameRules.Any())
            {
                LoadConifg();
            }
            SaveConifg();
        }

        private static void LoadConifg()
        {
            // Creating the directory first keeps Directory.GetFiles in LoadNcpNameRuleItems from
            // throwing on a missing folder.
            if (!Directory.Exists(LibCommon.NCP_NAMERULE_PATH))
            {
                Directory.CreateDirectory(LibCommon.NCP_NAMERULE_PATH);
            }

            // Goes through the property setter, replacing the whole list rather than merging into
            // it.
            NcpNameRules = LoadNcpNameRuleItems();
        }

        /// <summary>
        /// 获取保存的命名内容
        /// </summary>
        /// <returns></returns>
        public static List<NcpNameRule> LoadNcpNameRuleItems()
        {
            var files = Directory.GetFiles(LibCommon.NCP_NAMERULE_PATH, "*", SearchOption.TopDirectoryOnly);
            // The default rule is always the first entry, and custom rules are appended after it.
            var systemList = new List<NcpNameRule> { InitDefaultRule() };
            var customList = new List<NcpNameRuleDetail>();
            foreach (var strFile in files)
            {
                // ToUpper plus Contains accepts any extension holding "NCPR", such as ".ncpr" or
                // ".NCPR"; other files in the folder are ignored.
                if (!Path.GetExtension(strFile).ToUpper().Contains("NCPR"))
                {
                    continue;
                }

                try
                {
                    var json = File.ReadAllText(strFile);
                    if (string.IsNullOrEmpty(json))
                    {
                        // An empty file is removed and skipped rather than parsed.
                        File.Delete(strFile);
                        continue;
                    }
                    // Whitespace-only JSON can come back as null here. A null is skipped so the
                    // sort below never sees it.
                    var currentNcpNameRuleDetails = JsonConvert.DeserializeObject<NcpNameRuleDetail>(json);
                    if (currentNcpNameRuleDetails == null)
                    {
                        continue;
                    }
                    customList.Add(currentNcpNameRuleDetails);                    
                }
                catch (Exception ex)
                {
                    // A file that cannot be parsed is deleted for good. It is not kept
                    // around for a later fix.
                    if (ex is JsonException)
                    {
                        try
                        {
                            File.Delete(strFile);
                        }
                        catch (Exception deleteEx)
                        {
                            LogHelper.WriteLog("NameRuleProvider.LoadNcpNameRuleItems", deleteEx, ErrLevel.FATAL, PathEnum.Exception);
                        }
                    }
                    // Other failures, such as read errors, are logged too, but the file stays in
                    // place and is tried again on the next load.
                    LogHelper.WriteLog("NameRuleProvider.LoadNcpNameRuleItems", ex, ErrLevel.FATAL, PathEnum.Exception);
                }
            }

            // Newest first by AddDate, so the most recently added rule appears right after the
            // default rule.
            customList = customList.OrderByDescending(o => o.AddDate).ToList();
            foreach (var item in customList)
            {
                systemList.Add(item);
            }
            return systemList;
        }

        /// <summary>
        /// 初始化默认规则
        /// </summary>
        /// <returns></returns>
        public static NcpNameRuleDetail InitDefaultRule()
        {
            // Built fresh on each call and never written to disk; Id "1" and Editable false are
            // what the save and remove methods test to keep this rule from being written or
            // deleted.
            return new NcpNameRuleDetail
            {
                Id = "1",
                Editable = false,
                RuleName = "CabinetStr_DefaultRuleName".GetLangStrEx("CabinetStr_DefaultRuleName"),
                Rules = new List<NcpNameRuleItem>
                {
                    new NcpNameRuleItem(){Number = 1, ItemType = NcpNameRuleItemType.ExportNcpAuthor },
                    new NcpNameRuleItem(){Number = 2, ItemType = NcpNameRuleItemType.Manufacturer},
                    new NcpNameRuleItem(){Number = 3, ItemType = NcpNameRuleItemType.CabinetName},
                    new NcpNameRuleItem(){Number = 4, ItemType =NcpNameRuleItemType.CabinetSize},
                    new NcpNameRuleItem(){Number = 5, ItemType =NcpNameRuleItemType.ClientOrderNo},
                    new NcpNameRuleItem(){Number = 6, ItemType =NcpNameRuleItemType.ExportSoftwareVer},
                    new NcpNameRuleItem(){Number = 7, ItemType =NcpNameRuleItemType.RevisionNo },                                                                         
                }
            };
        }

        public static void SaveConifgAsync()
        {
            // Fire-and-forget: the task is not awaited and SaveConifg catches its own exceptions,
            // so the caller gets no signal of completion or failure.
            Task.Factory.StartNew(() =>
            {
                SaveConifg();
            });
        }

        private static void SaveConifg()
        {
            try
            {
                // Reading NcpNameRules here goes through the getter, which can trigger a load if
                // the list is empty.
                var sigleChipList = NcpNameRules?.OfType<NcpNameRule>().ToList();                
                // More than one entry means at least one rule besides the default exists; with
                // only the default, the settings file is deleted instead. If none of the extra
                // entries is editable, an empty JSON array is written.
                if (sigleChipList?.Count > 1)
                {
                    var signalChipconfig = (from w in sigleChipList where w.Editable && w.Id != "1" select w).ToList();
                    File.WriteAllText(LibCommon.NCP_NAMERULE_SETTINGFILE, JsonConvert.SerializeObject(signalChipconfig), Encoding.UTF8);

                }
                else
                {
                    // File.Delete does not throw for a missing file, but a missing directory
                    // throws, and that exception is logged below.
                    File.Delete(LibCommon.NCP_NAMERULE_SETTINGFILE);
                }                
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("NameRuleProvider.SaveConifg", ex, ErrLevel.FATAL, PathEnum.Exception);
            }
        }

        /// <summary>
        /// Saving first writes the settings file from the current in-memory list; the reload then
        /// rebuilds that list from the .ncpr files, so what is on disk decides the final list.
        /// </summary>
        public static void SaveAndReload()
        {
            lock (_globalReadLock)
            {
                SaveConifg();
                LoadConifg();
            }
        }

        /// <summary>
        /// 保存导出命名内容
        /// </summary>
        /// <param name="detail"></param>
        /// <returns></returns>
        public static bool SaveNcpRuleNameItem(NcpNameRuleDetail detail)
        {
            // Rejects null, non-editable and default-Id details; detail?.Editable != true is true
            // for both null and false.
            if (detail?.Editable != true || detail?.Id == "1")
            {
                return false;
            }

            try
            {
                if (!Directory.Exists(LibCommon.NCP_NAMERULE_PATH))
                {
                    Directory.CreateDirectory(LibCommon.NCP_NAMERULE_PATH);
                }

                if (detail.Id == "1")
                {
                    return false;
                }

                // One file per rule, named by its Id; for example Id "7" gives "7.ncpr", and
                // saving the same Id again overwrites that file.
                string fileName = Path.Combine(LibCommon.NCP_NAMERULE_PATH, detail.Id + ".ncpr");                               
                File.WriteAllText(fileName, JsonConvert.SerializeObject(detail));
                // This entry lasts only until SaveAndReload replaces the list with the rules read
                // back from disk, which now include the file just written.
                NcpNameRules.Add(detail);
                SaveAndReload();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("NameRuleProvider.SaveNcpRuleNameItem", ex, ErrLevel.FATAL, PathEnum.Exception);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 移除规则
        /// </summary>
        /// <param name="details"></param>
        /// <returns></returns>
        public static bool RemoveNcpRuleNameItems(List<NcpNameRuleDetail> details)
        {
            // Null or empty input returns false without touching the disk.
            if (details == null || !details.Any())
            {
                return false;
            }

            foreach (var detail in details)
            {
                try
                {
                    if (!Directory.Exists(LibCommon.NCP_NAMERULE_PATH))
                    {
                        Directory.CreateDirectory(LibCommon.NCP_NAMERULE_PATH);
                    }

                    // The default rule is skipped silently, so a list holding only it still
                    // returns true.
                    if (detail.Id == "1")
                    {
                        continue;
                    }

                    string fileName = Path.Combine(LibCommon.NCP_NAMERULE_PATH, detail.Id + ".ncpr");
                    // A file that is already gone does not make File.Delete throw.
                    File.Delete(fileName);
                    // Remove matches by Equals, which means by reference unless the type overrides
                    // it; the reload that follows rebuilds the list from disk either way.
                    NcpNameRules.Remove(detail);
                    // Save and reload run once for each removed rule, not once per call.
                    SaveAndReload();
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("NameRuleProvider.SaveNcpRuleNameItem", ex, ErrLevel.FATAL, PathEnum.Exception);
                    // Stops at the first failure: rules handled earlier stay deleted, and the rest
                    // are not tried.
                    return false;
                }
            }
            
            return true;
        }


        #region 规则命名方法

        /// <summary>
        /// 获取命名类型值
        /// </summary>
        /// <param name="itemType"></param>
        /// <returns></returns>
        public static string GetName(NcpNameRuleItemType itemType, ReceiverCard receiverCard)
        {
            try
            {
                // Each case delegates to one Get method; an unlisted type, or any exception from a
                // getter such as one caused by a null card, ends in an empty string.
                switch (itemType)
                {
                    //厂家
                    case NcpNameRuleItemType.Manufacturer:
                        return GetManufacturer(receiverCard);
                    //柜体类型
                    case NcpNameRuleItemType.CabinetName:
                        return GetCabinetName(receiverCard);
                    //柜体尺寸
                    case NcpNameRuleItemType.CabinetSize:
                        return GetCabinetSize(receiverCard);
                    //分辨率
                    case NcpNameRuleItemType.ResolutionRatio:
                        return GetResolutionRatio(receiverCard);
                    //客户订单号
                    case NcpNameRuleItemType.ClientOrderNo:
                        return GetClientOrderNo(receiverCard);
                    //修订号
                    case NcpNameRuleItemType.RevisionNo:
                        return GetRevisionNo(receiverCard);
                    //驱动芯片
                    case NcpNameRuleItemType.DriverIC:
                        return GetDriverIC(receiverCard);
                    //扫描速比
                    case NcpNameRuleItemType.ScanCount:
                        return GetScanCount(receiverCard);
                    //视频刷新率
                    case NcpNameRuleItemType.ViewRefreshRate:
                        return GetViewRefreshRate(receiverCard);
                    //灰度
                    case NcpNameRuleItemType.GrayScale:
                        return GetViewGrayScale(receiverCard);
                    //最大帧率
                    case NcpNameRuleItemType.MaxFrameRate:
                        return GetMaxFrameRate(receiverCard);
                    //峰值亮度
                    case NcpNameRuleItemType.PeakBrightness:
                        return GetPeakBrightness(receiverCard);
                    //修改日期，导出时间
                    case NcpNameRuleItemType.ExportNcpDate:
                        // Local time as a 14-digit year-to-second string, so the value changes
                        // from call to call.
                        return DateTime.Now.ToString("yyyyMMddHHmmss");
                    //作者
                    case NcpNameRuleItemType.ExportNcpAuthor:
                        return GetAuthorName(receiverCard);
                    //导出软件版本
                    case NcpNameRuleItemType.ExportSoftwareVer:
                        return GetSoftwareVer(receiverCard);

                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("NameRuleProvider.GetPeakBrightness", ex, ErrLevel.FATAL, PathEnum.Exception);
            }
            return "";

        }

        /// <summary>
        /// 峰值亮度
        /// </summary>
        /// <param name="receiverCard"></param>
        /// <returns></returns>
        public static string GetPeakBrightness(ReceiverCard receiverCard)
        {            

            return "";
        }

        /// <summary>
        /// 最大刷新率
        /// </summary>
        /// <param name="receiverCard"></param>
        /// <returns></returns>
        public static string GetMaxFrameRate(ReceiverCard receiverCard)
        {
            // Only the first chip is read, and with no chips the result is empty.
            var chip = receiverCard.ChipList.FirstOrDefault();
            if (chip == null) return "";
            var chipCommon = chip as IChipCommon;
            if (chipCommon != null)
            {
                // The last FrequencyDefaults entry is used, and the larger of its fixed value and
                // its range maximum is returned; for example 60 and 120 give "120". A null list or
                // entry gives "0", not an empty string.
                var maxModel = chipCommon.FrequencyDefaults?.LastOrDefault();                
                return Math.Max(maxModel?.FixedValue ?? 0, maxModel?.RangeValueMax ?? 0).ToString() ;
            }
            return "";
        }

        /// <summary>
        /// 灰度
        /// </summary>
        /// <param name="receiverCard"></param>
        /// <returns></returns>
        public static string GetViewGrayScale(ReceiverCard receiverCard)
        {
            // If any link in the chain is null the result is an empty string instead of the
            // formatted GrayDepth.
            return receiverCard?.ConstData?.CapabilityParam?.GrayDepth.ToString() ?? "";
        }

        /// <summary>
        /// 视频刷新率
        /// </summary>
        /// <param name="receiverCard"></param>
        /// <returns></returns>
        public static string GetViewRefreshRate(ReceiverCard receiverCard)
        {
            return "";
        }

        /// <summary>
        /// 扫描速比
        /// </summary>
        /// <param name="receiverCard"></param>
        /// <returns></returns>
        public static string GetScanCount(ReceiverCard receiverCard)
        {
           // Only the first module's ScanType is used, and missing data at any level gives an
           // empty string.
           var info = receiverCard?.ConstData?.CabinetConstructionInfo?.ModuleInfos?.FirstOrDefault();
            return info?.ScanType?.ToString() ?? "";
        }

        /// <summary>
        /// 驱动IC
        /// </summary>
        /// <param name="receiverCard"></param>
        /// <returns></returns>
        public static string GetDriverIC(ReceiverCard receiverCard)
        {
            //驱动芯片
            var moduleDriver = receiverCard.ConstData.CabinetConstructionInfo?.ModuleDriverTypePro;
            int? moduleType = moduleDriver;
            // A null driver type compares false against 0, so it takes the chip-attribute branch,
            // just as 0 or a negative value does.
            if (moduleType > 0)
            {
                // Slashes become underscores, so "A/B" turns into "A_B", and the card's own
                // DriverICName is overwritten with the changed value, not only the returned copy.
                if(!(receiverCard.NcpSpace.DriverICName.IndexOf("/")==-1))
                {
                    receiverCard.NcpSpace.DriverICName = receiverCard.NcpSpace.DriverICName.Replace("/", "_");
                }
                return receiverCard.NcpSpace.DriverICName;
            }
            else
            {
                // Reads ChipPluginAttribute from the first chip's runtime type, ignoring inherited
                // attributes; a chip type without the attribute, or no chip at all, gives an empty
                // string.
                var asm = receiverCard.ChipList?.FirstOrDefault()?.GetType()?.GetCustomAttributes(typeof(ChipPluginAttribute), false)?.FirstOrDefault();
                if (asm == null)
                {
                    return "";
                }
                return (asm as ChipPluginAttribute).ChipName;
            }
        }

        /// <summary>
        /// 修订号
        /// </summary>
        /// <param name="receiverCard"></param>
        /// <returns></returns>
        public static string GetRevisionNo(ReceiverCard receiverCard)
        {
            if (receiverCard.RevisionInfos?.Any() == true)
            {
                var revision = receiverCard.RevisionInfos.FirstOrDefault();
                // Only the first revision entry counts: pulishType 0 gives a "B" prefix and any
                // other value an "R", so revision 3 with pulishType 0 gives "B3".
                return revision.pulishType == 0 ? "B" + revision.revision : "R" + revision.revision;
            }
            //历史遗留功能
            var modifiedVerSion = receiverCard?.NcpSpace?.NcpModifiedVerSion ?? 0;
            // Without revision infos, the older modified-version counter is used instead; a value
            // of 0, or a missing NcpSpace, gives an empty string.
            return modifiedVerSion == 0 ? "" : modifiedVerSion.ToString();
        }

        /// <summary>
        /// 客服订单号
        /// </summary>
        /// <param name="receiverCard"></param>
        /// <returns></returns>
        public static string GetClientOrderNo(ReceiverCard receiverCard)
        {
            return receiverCard?.ConstData?.CabinetConstructionInfo?.FilePropertySet?.ClientOrderNo ?? "";
        }
        /// <summary>
        /// 厂商
        /// </summary>
        /// <param name="receiverCard"></param>
        /// <returns></returns>
        public static string GetManufacturer(ReceiverCard receiverCard)
        {
            return receiverCard?.ConstData?.CabinetConstructionInfo?.FilePropertySet?.Manufacturer ?? "";
        }
        /// <summary>
        /// 柜体类型
        /// </summary>
        /// <param name="receiverCard"></param>
        /// <returns></returns>
        public static string GetCabinetName(ReceiverCard receiverCard)
        {
            return receiverCard?.ConstData?.CabinetConstructionInfo?.FilePropertySet?.Name ?? "";
        }

        /// <summary>
        /// 柜体尺寸
        /// </summary>
        /// <param name="receiverCard"></param>
        /// <returns></returns>
        public static string GetCabinetSize(ReceiverCard receiverCard)
        {
            string widthSize = receiverCard?.ConstData?.CabinetConstructionInfo?.PropertySet?.WidthPhysicalSize?.ToString() ?? "";
            string heightSize = receiverCard?.ConstData?.CabinetConstructionInfo?.PropertySet?.HeightPhysicalSize?.ToString() ?? "";
            // Only when both sizes are missing is the result empty; if just one is missing the
            // pair is still built, so width 500 with no height gives "500x".
            if (string.IsNullOrEmpty(widthSize) && string.IsNullOrEmpty(heightSize))
            {
                return "";
            }
            return widthSize + "x" + heightSize;
        }

        /// <summary>
        /// 分辨率
        /// </summary>
        /// <param name="receiverCard"></param>
        /// <returns></returns>
        public static string GetResolutionRatio(ReceiverCard receiverCard)
        {
            // There are no null checks here, so missing construction info throws and GetName turns
            // that into an empty string; width 128 and height 256 give "128x256".
            return string.Format("{0}x{1}", receiverCard.ConstData.CabinetConstructionInfo.Width,
                receiverCard.ConstData.CabinetConstructionInfo.Height);
        }

        /// <summary>
        /// 作者
        /// </summary>
        /// <param name="receiverCard"></param>
        /// <returns></returns>
        public static string GetAuthorName(ReceiverCard receiverCard)
        {
            // The name comes from the license file, not from the card, which this method does not
            // read.
            string name = CommonConstValue.Instance.LicenseFile?.UserName;
            if (string.IsNullOrEmpty(name))
            {
                return "";
            }

            // A missing license or user name returns early, before the initials conversion is
            // called.
            var firstName = TextHelper.ConvertChineseNameToInitials(name);
            //解决一些特殊字符问题
            firstName = firstName.Replace("?", "");
            return firstName;
        }

        /// <summary>
        /// 导出软件版本
        /// </summary>
        /// <param name="receiverCard"></param>
        /// <returns></returns>
        public static string GetSoftwareVer(ReceiverCard receiverCard)
        {
            // Read from the appSettings key VersionReplenish; the card is not used, and a missing
            // key gives an empty string.
            string version = ConfigurationManager.AppSettings["VersionReplenish"]?.ToString();
            if(string.IsNullOrEmpty(version))
            {
                return "";
            }
            return version;
        }

        #endregion

    }
}
