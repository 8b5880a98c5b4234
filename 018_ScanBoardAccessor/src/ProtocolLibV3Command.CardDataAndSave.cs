/*
 * Builds and sends command packages for the selected receiver card: dark-field thresholds, a
 * colour-gamut matrix, reset, bit-width switches and 18-bit gamma tables, each made with
 * GetPackage and passed to SendPackage. SetMutiModeData is the main path. It clears the shared
 * binPackAge list and sets isSaveFile, patches the scan-board data block through
 * ReplaceXbitSwtich, and issues a fixed sequence of packages that opens with 0 and closes with 1
 * at the same address. It then writes binPackAge to a text log through SaveCommand and sends it.
 * Over a TCP bin server it goes as one bin page; otherwise it goes package by package, with
 * connection checks before and after.
 */
using Common.ImageQuality.CommonData;
using Common.ImageQuality.Helper;
using Common.Log;
using Common.Params;
using ChipCommon.Interfaces;
using Commom.Helper;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ChipManager;
using Nova.DMLayer.Object.ScanBoard;
using Nova.LCT.GigabitSystem.Common;
using Nova.SampleFrameWork.Common;
using Nova.SampleFrameWork.Utilities;
using Nova.SILayer.HardwareWrapper;
using Nova.SILayer.InternalObject;
using ProtocalLibComomon;
using ProtocalLibComomon.Logic;
using ScanBoardAccessor.CommonMode;
using ScanBoardAccessor.Opration;
using BRARARIO.ControllerMode;
using BRARARIO.ControllerMode.Equipment;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ThirdGenProtocolLib;

namespace ScanBoardAccessor
{
    public partial class ProtocolLibV3Command : IParamCommand
    {
        /// <summary>
        /// 设置暗场黑准值
        /// 取IGammaNorSetQLow：例如：IGammaNorSetQLow[0,1,2] -》不含透随Q值
        /// </summary>
        private void SendCardLowGaryData(ReceiverCard card, bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            // The threshold object is read once here; the Enable flag below chooses between the
            // cabinet's own high values and a fixed eight-byte default, both sent to the same
            // address.
            CabinetCorrectionThreshold cabinetCorrectionThreshold = card.ConstData.CabinetConstructionInfo.PropertySet.FourthCorrectParameter.CorrectionThreshold;
            if (card.ConstData.CabinetConstructionInfo.PropertySet.FourthCorrectParameter.CorrectionThreshold.Enable)
            {
                // Each of the four high values is split low byte first, then high byte, so a
                // YRHigh of 0x1234 becomes 0x34, 0x12; only the low 16 bits of each value reach
                // the board.
                byte[] datas = new byte[8]
                {
                          (byte)cabinetCorrectionThreshold.YRHigh,
                          (byte)((int)cabinetCorrectionThreshold.YRHigh >> 8),
                          (byte)cabinetCorrectionThreshold.YGHigh,
                          (byte)((int)cabinetCorrectionThreshold.YGHigh >> 8),
                          (byte)cabinetCorrectionThreshold.YBHigh,
                          (byte)((int)cabinetCorrectionThreshold.YBHigh >> 8),
                          (byte)cabinetCorrectionThreshold.YVHigh,
                          (byte)((int)cabinetCorrectionThreshold.YVHigh >> 8)
                };
                // Uses the same target, broadcast flag and 30000 expire as the disabled branch, so
                // only the payload differs between the two cases.
                SendPackage(datas: GetPackage(datas, 33555713u), isPublicD: isPublicD, listEquip: listEquip, isBroad: isBroad, expire: 30000);
            }
            else
            {
                // A fixed payload used whenever the cabinet threshold is disabled; it keeps the
                // same eight-byte, four-pair layout as the enabled branch.
                byte[] datas = new byte[8]
                {
                         136,
                          19,
                          136,
                          19,
                          136,
                         19,
                          136,
                          18
                };
                // Same address as the enabled branch, but GetPackage also receives the extra
                // argument 50 here.
                SendPackage(datas: GetPackage(datas, 33555713u, 50), isPublicD: isPublicD, listEquip: listEquip, isBroad: isBroad, expire: 30000);
            }
        }

        /// <summary>
        /// 设置色彩管理信息
        /// </summary>
        /// <returns></returns>
        private void SetColorGamutInfo()
        {
            // Any exception from the lookup, matrix conversion or sending is logged and swallowed,
            // so SetMutiModeData continues its sequence even when colour management fails.
            try
            {
                // Works on the card field, not on a parameter, so the caller must have selected
                // the card beforehand.
                var imageQuality = Helper.GetImageQualityList(this.card);

                // Both the target and the LED gamut must be present; otherwise nothing is sent,
                // not even the Colorindex package further down.
                if (imageQuality.Value?.ColorGamutInfo?.TargetColorGamnut != null &&
               imageQuality.Value?.ColorGamutInfo?.LEDColorGamnut != null)
                {
                    Tuple<short[], double> iccValue = ColorManagerCoefConvert.GetICCMatrixCoef(imageQuality.Value.ColorGamutInfo);
                    // A null or empty coefficient array ends the method silently, before any of
                    // the three packages is sent.
                    if (iccValue == null || iccValue.Item1 == null || iccValue.Item1.Length == 0)
                        return;

                    // The low-byte array is one longer because slot 0 carries a mode flag, so
                    // coefficient i lands at index i + 1, while the high-byte array stays aligned
                    // with the coefficients.
                    byte[] ICCDatasLow = new byte[iccValue.Item1.Length + 1];
                    byte[] ICCDatasHigh = new byte[iccValue.Item1.Length];
                    for (int i = 0; i < iccValue.Item1.Length; i++)
                    {
                        ICCDatasLow[i + 1] = (byte)iccValue.Item1[i];
                        // The ushort cast keeps negative coefficients in two's complement: -2
                        // (0xFFFE) gives low byte 0xFE and high byte 0xFF.
                        ICCDatasHigh[i] = (byte)((ushort)iccValue.Item1[i] >> 8);
                    }
                    // True when the global ColorIndex state is 0, which selects flag 0; any other
                    // ColorIndex selects flag 4.
                    bool oldColorIndex = ON_OFF_State.Instance.ColorIndex == 0;
                    // 发送报文，设置色彩管理所有参数，参数可见图像通路合集文档
                    ICCDatasLow[0] = (byte)(oldColorIndex ? 0 : 4);
                    // The low bytes with the flag byte are sent first and the high bytes second,
                    // each with expire 2000 and always to the public device.
                    SendPackage(GetPackage(ICCDatasLow, 33554736u), isPublicD: true, listEquip: null, isBroad: false, 2000);
                    SendPackage(GetPackage(ICCDatasHigh, 33554813u), isPublicD: true, listEquip: null, isBroad: false, 2000);

                    // Sends the configured Colorindex as a single byte, or 0 when the
                    // image-quality config or its Colorindex is missing.
                    SendPackage(GetPackage(new byte[1] { (byte)(imageQuality.Value?.ImageQualityConfig?.Colorindex ?? 0) }, 33554919u), isPublicD: true, listEquip: null, isBroad: false, 2000);
                }

            }
            catch (Exception ex1)
            {
                LogHelper.WriteLog("SetColorGamutInfo", ex1);
            }

        }


        /// <summary>
        /// 设置复位指令
        /// </summary>
        /// <param name="receiverCard"></param>
        /// <param name="chip"></param>
        /// <param name="isPublicD"></param>
        /// <param name="listEquip"></param>
        /// <param name="isBroad"></param>
        private void SetResetCommandOnReset(ReceiverCard receiverCard, ICommunication2 chip, bool isPublicD, List<AbstractEquipment> listEquip, bool isBroad)
        {
            // Chip properties come from the driver chip type of the first module in the card's
            // cabinet info.
            var chipProp = NormalSingleton<ChipManager>.Instance.GetChipBaseProp((ModuleChipType)card.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType);
            if (chipProp.SupportReset)
            {
                // Only chips that report SupportReset receive the single-byte value 1; GetPackage
                // also receives the extra arguments 100 and 60.
                SendPackage(GetPackage(new byte[] { 1 }, 16777360, 100, 60), isPublicD, listEquip, isBroad, 30000);
            }
        }
        /// <summary>
        /// 发送22bit
        /// </summary>
        /// <param name="chip"></param>
        /// <param name="isPublicD"></param>
        /// <param name="listEquip"></param>
        /// <param name="isBroad"></param>
        private void Send22bitPlus(IChipCommon chip, bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false, bool ismode = false)
        {
            //22bit修改蓝屏问题
            //获取集合
            if (!(card.ChipListImageQuality?.Count > 0) || !ConstFunctionList.Instance.IsSupportNew22bit)
            {
                // Nothing is sent unless the card has image-quality chips and the new 22-bit
                // function is enabled.
                return;
            }
            // The config dictionary is keyed by mode objects; the filter below reads each key's
            // ModeName property by reflection and keeps those matching the currently selected mode
            // name.
            Dictionary<CollectModelParent, ImageEngineCollectInfo> configByJson = ImageQuiltyHelper.GetConfigByJson(card);
            var imageTemp = configByJson.Where(x => x.Key.GetType().GetProperty("ModeName")?.GetValue(x.Key).ToString() == card.Modes[card.SelectChipModelIndex]);
            List<Tuple<string, ModelCommonParam>> modelCommonParams = new List<Tuple<string, ModelCommonParam>>();
            // The list is filled through the ref argument; an empty result ends the method with
            // nothing sent.
            ImageQuiltyHelper.GetModelCommonParams(card, ref modelCommonParams);
            if (modelCommonParams == null || !modelCommonParams.Any())
            {
                return;
            }
            // Matches on the ModeName of the first matching config. If no config matched, the
            // default pair has a null Key, so the lookup searches for a null name.
            var info = modelCommonParams?.FirstOrDefault(x => x.Item1 == imageTemp.FirstOrDefault().Key?.ModeName);
            if (info?.Item2 != null)
            {
                // Each flag is sent as 0x55 when set and 0 when clear, in the order air-space
                // check, then phase jitter.
                SendPackage(GetPackage(new byte[2] { (byte)(info.Item2.IsCheckAirspace ? 0x55 : 0), (byte)(info.Item2.PhaseJitter ? 0x55 : 0) }, 33555651), isPublicD, listEquip, isBroad, 30000);
                // Reads the card's current scan-board data block; byte 412 of it supplies the low
                // bits kept below.
                byte[] data5c = NormalSingleton<ReceiverCardOperate>.Instance.Scanboard02Data(card);

                // Falls back to a width of 6 when the matching config or its SelectBitWide is
                // missing.
                int selectBitWidth = imageTemp?.FirstOrDefault().Value?.ImageQualityConfig?.SelectBitWide ?? 6;
                // Keeps the low three bits of byte 412 and puts the width in the upper nibble:
                // 0x0D with width 6 gives 0x05 | 0x60 = 0x65; bit 3 is always cleared.
                byte chipData = (byte)((data5c[412] & 0x7) | (selectBitWidth << 4));
                SendPackage(GetPackage(new byte[] { chipData }, 33554844), isPublicD, listEquip, isBroad, 30000);
            }
        }

        /// <summary>
        /// 设置18bit伽马表
        /// </summary>
        public PackageResult Set18BitGammaTable(Tuple<byte[], byte[], byte[], byte[], byte[], byte[]> gammaTable, bool isPublicDevice = true, List<AbstractEquipment> listEquipment = null, bool isBroadcast = false, int clientTimeout = 30000)
        {
            // A null tuple is rejected before anything is sent.
            if (gammaTable == null)
            {
                return PackageResult.ParamError;
            }
            // Each of the six tables is optional; null or empty items are skipped, and the rest
            // are sent in item order, each to its own address.
            if (gammaTable.Item1 != null && gammaTable.Item1.Length != 0)
            {
                SendPackage(GetPackage(gammaTable.Item1, 704643072u), isPublicD: true, listEquip: listEquipment, isBroad: isBroadcast, 2000);
            }
            if (gammaTable.Item2 != null && gammaTable.Item2.Length != 0)
            {
                SendPackage(GetPackage(gammaTable.Item2, 704643584u), isPublicD: true, listEquip: listEquipment, isBroad: isBroadcast, 2000);
            }
            if (gammaTable.Item3 != null && gammaTable.Item3.Length != 0)
            {
                SendPackage(GetPackage(gammaTable.Item3, 704644096u), isPublicD: true, listEquip: listEquipment, isBroad: isBroadcast, 2000);
            }
            if (gammaTable.Item4 != null && gammaTable.Item4.Length != 0)
            {
                SendPackage(GetPackage(gammaTable.Item4, 704645120u), isPublicD: true, listEquip: listEquipment, isBroad: isBroadcast, 2000);
            }
            if (gammaTable.Item5 != null && gammaTable.Item5.Length != 0)
            {
                SendPackage(GetPackage(gammaTable.Item5, 704645632u), isPublicD: true, listEquip: listEquipment, isBroad: isBroadcast, 2000);
            }
            if (gammaTable.Item6 != null && gammaTable.Item6.Length != 0)
            {
                SendPackage(GetPackage(gammaTable.Item6, 704646144u), isPublicD: true, listEquip: listEquipment, isBroad: isBroadcast, 2000);
            }
            // The result reflects only the null check above; the SendPackage outcomes are not
            // consulted.
            return PackageResult.Success;
        }

        /// <summary>
        /// 当前是否连接正常
        /// </summary>
        /// <param name="isPublicD">说明是否目标是一个连接上的一个发送卡</param>
        /// <param name="listEquip"></param>
        /// <returns>连接状态是否正常</returns>
        private static bool IsConnected(bool isPublicD, List<AbstractEquipment> listEquip, ref PackageResult res)
        {
            // The general scanner check is always made first; the equipment-specific check below
            // replaces its result when the target is not the public device.
            bool isConnectState = NormalSingleton<PollingScannerLogic>.Instance.CheckOneScannerState(50, 100);
            if (!isPublicD)
            {
                // Uses the first entry of listEquip; a null list passes null as the equipment.
                isConnectState = NormalSingleton<PollingScannerLogic>.Instance.CheckOneScannerState(50, 100, 0, listEquip?[0]);
            }
            // res is written only on failure, so on success the caller's earlier result is kept
            // unchanged.
            if (!isConnectState)
            {
                res = PackageResult.Failed;
            }
            return isConnectState;
        }

        /// <summary>
        /// 保存翻页指令
        /// </summary>
        public void SaveCommand(string filename = "")
        {
            // Writes nothing unless IsSaveCMD is set; all failures inside are logged rather than
            // thrown.
            if (IsSaveCMD)
            {
                try
                {
                    // A blank name falls back to CommandThree.txt; any other name is joined to
                    // CommandFile with a forward slash.
                    if (string.IsNullOrWhiteSpace(filename))
                    {
                        filename = CommandFile + "/" + "CommandThree.txt";
                    }
                    else
                    {
                        filename = CommandFile + "/" + filename;
                    }
                    if (!Directory.Exists(CommandFile))
                    {
                        Directory.CreateDirectory(CommandFile);
                    }
                    if (!File.Exists(filename))
                    {
                        // File.Create returns an open stream, which is closed immediately so that
                        // AppendAllText can open the file.
                        File.Create(filename).Close();
                    }
                    // The header records the current time and the number of queued requests in
                    // binPackAge.
                    File.AppendAllText(filename, string.Format("时间：{0}，指令总数：{1}\r\n\r\n", DateTime.Now.ToString(), binPackAge.Count));
                    string data = "";
                    foreach (PackageRequestV3 item2 in binPackAge)
                    {
                        data = "";
                        // Payloads longer than CommandDataLength are logged with an empty Data
                        // field, although their length is still written.
                        if (item2.DataThree.Length <= CommandDataLength)
                        {
                            // Bytes are written as lowercase two-digit hex separated by spaces, so
                            // { 0x0A, 0xFF } becomes "0a ff".
                            data = string.Join(" ", item2.DataThree.Select((byte r) => r.ToString("x2")).ToList());
                        }
                        // The address and the length are written as uppercase hex without padding,
                        // so a length of 255 appears as FF.
                        File.AppendAllText(filename,
                            "Addr:" + item2.ScanboardAddr.ToString("x").ToUpper() + "\tData.length:" + item2.DataThree.Length.ToString("x").ToUpper() +
                            $"\tSleepTime:{item2.SleepTime}" +
                            $"\tOverTime:{item2.Timeout}" +
                            $"\tAfterOverTime:{item2.AfterTimeout}" +
                            $"\tSpendTime:{item2.SpendTime}" +
                            "\tData:" + data + "\n");
                    }
                    File.AppendAllText(filename, "时间：" + DateTime.Now.ToString() + "，指令完结\r\n");
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog(new MsgInfo
                    {
                        Caption = "SaveCommand",
                        Content = "保存指令出现异常，异常信息为" + ex.Message,
                        ErrLevel = ErrLevel.Error
                    });
                }
            }
        }

        /// <summary>
        /// 保存翻页指令
        /// </summary>
        public void SaveMergeCommand(PackageRequestV3 package = null, string filename = "")
        {
            // A null package writes nothing, even when saving is enabled.
            if (package == null)
            {
                return;
            }
            if (IsSaveCMD)
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(filename))
                    {
                        filename = CommandFile + "/" + "CommandThree.txt";
                    }
                    else
                    {
                        filename = CommandFile + "/" + filename;
                    }
                    if (!Directory.Exists(CommandFile))
                    {
                        Directory.CreateDirectory(CommandFile);
                    }
                    if (!File.Exists(filename))
                    {
                        File.Create(filename).Close();
                    }
                    // Logs a single merged request, so the count in the header is fixed at 1.
                    File.AppendAllText(filename, "时间：" + DateTime.Now.ToString() + "，Merge指令总数：1\r\n\r\n");
                    string data = "";
                    data = "";
                    if (package.DataThree.Length <= CommandDataLength)
                    {
                        data = string.Join(" ", package.DataThree.Select((byte r) => r.ToString("x2")).ToList());
                    }
                    // Uses the same line format as SaveCommand, with the length labelled
                    // MergeData.length.
                    File.AppendAllText(filename,
                       "Addr:" + package.ScanboardAddr.ToString("x").ToUpper() + "\tMergeData.length:" + package.DataThree.Length.ToString("x").ToUpper() +
                       $"\tSleepTime:{package.SleepTime}" +
                       $"\tOverTime:{package.Timeout}" +
                       $"\tAfterOverTime:{package.AfterTimeout}" +
                       $"\tSpendTime:{package.SpendTime}" +
                       "\tData:" + data + "\n");
                    // Unlike SaveCommand, the closing line carries no timestamp.
                    File.AppendAllText(filename, "指令完结\r\n");
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog(new MsgInfo
                    {
                        Caption = "SaveMergeCommand",
                        Content = "保存指令出现异常，异常信息为" + ex.Message,
                        ErrLevel = ErrLevel.Error
                    });
                }
            }
        }
        #region 厂测
        /// <summary>
        /// 下发数据
        /// </summary>
        /// <param name="isPublicD">发往共有设备</param>
        /// <param name="listEquip">特定设备</param>
        /// <param name="isBroad">是否广播</param>
        public PackageResult SetMutiModeData(bool isNCP = false, bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            // Sets isSaveFile and empties the shared binPackAge list before any package is issued;
            // the queue is later written to the log and sent.
            isSaveFile = true;
            binPackAge.Clear();
            // The same chip-list entry is cast to several interfaces; each 'as' yields null when
            // that interface is not implemented, and the helpers below receive these values.
            var chip = this.card.ChipList[this.card.SelectChipModelIndex] as IChipCommon;
            var chip2 = this.card.ChipList[this.card.SelectChipModelIndex] as ICommunication2;
            var chipExtends = this.card.ChipList[this.card.SelectChipModelIndex] as IChipBPExtendCommunication;
            var chipSpecialPackages = this.card.ChipList[this.card.SelectChipModelIndex] as IGetICSpecialPackages;
            var decoeChip = this.card.ChipList[this.card.SelectChipModelIndex] as IDecodeChipCommunication;
            var scanCbb = this.card.ChipList[this.card.SelectChipModelIndex] as ICommonCbbInterface;
            IDecodeCbbInterface scanCbbDecode = null;
            ChipBaseProp chipProps = NormalSingleton<ChipManager>.Instance.GetChipBaseProp((ModuleChipType)card.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType);
            // Both the SupportCbb and the SupportP615 cases require the matching global function
            // switch; this flag later decides whether display data is sent and how gray depth is
            // sent.
            bool ist3Scancbb = chipProps != null && ((chipProps.SupportCbb && ConstFunctionList.Instance.IsSupportScanCbb) || (chipProps.SupportP615 && ConstFunctionList.Instance.IsSupportScanP615));
            // The decode interface is taken only when SelectIndex lies inside CodeChipList and
            // that entry implements IDecodeCbbInterface.
            if ((chip.CodeChipList != null) && (chip.CodeChipList.Count > 0) && (chip.SelectIndex >= 0) && (chip.SelectIndex < chip.CodeChipList.Count) && (chip.CodeChipList[chip.SelectIndex] is IDecodeCbbInterface))
            {
                scanCbbDecode = chip.CodeChipList[chip.SelectIndex] as IDecodeCbbInterface;
            }

            //保存当前矫正模式 为了同步芯片bit数是否 SetStep3的时候会用到， 需要最先设置
            if (this.card.Program.IniInfo != null && this.card.Program.IniInfo.FunctionBytes != null)
            {
                // According to the comment above, this has to run before everything else because
                // SetSetp1 reads the correction mode it sets.
                FunctionHelper.ConvertToFunctionByByte(this.card.Program.IniInfo.FunctionBytes);
            }
            if (scanCbb != null)
            {
                // Bad-point registration is turned off on CBB scan chips before the send data is
                // built.
                scanCbb.SetRegisterBadPoint(false);
            }
            AllScanBoardObjectSendParam data = NormalSingleton<ScanBoardOperate>.Instance.GetAllScanDBSendData(this.card, isNCP);
            // The first group's data block is patched in place with the bit-width and gray
            // switches before it is queued below.
            ReplaceXbitSwtich(data.GroupDataList[0].Data);

            // When the RAM table is large enough, entries 3, 9, 15 and 21 (every sixth, starting
            // at 3) all receive the decoded copy of entry 3.
            if (scanCbbDecode != null && data.RamTable != null && data.RamTable.Count >= SCANCBB_RAMTABLE_COUNT)
            {
                byte[] data3 = scanCbbDecode.GetDecodeRamTable(data.RamTable[3]);
                data.RamTable[3] = data3;
                data.RamTable[9] = data3;
                data.RamTable[15] = data3;
                data.RamTable[21] = data3;
            }
            NormalSingleton<ScanBoardOperate>.Instance.ScanDBSendPackageList(data, this.card, isNCP: isNCP);


            // The sequence opens by sending 0 to this address and closes by sending 1 to the same
            // address further down.
            PackageResult resT = SendPackage(GetPackage(new byte[1] { 0 }, 16777414u, 50), isPublicD: isPublicD, listEquip: listEquip, isBroad: isBroad, expire: 30000);
            // The early return applies only if isSaveFile has been cleared by this point;
            // otherwise a failed opening package does not stop the sequence.
            if (!isSaveFile && resT != PackageResult.Success)
            {
                return resT;
            }
            // These two packages are skipped in NCP mode.
            if (!isNCP)
            {
                SendPackage(GetPackage(new byte[1] { 0 }, 33554433), isPublicD: isPublicD, listEquip: listEquip, isBroad: isBroad, expire: 30000);
                SendPackage(GetPackage(new byte[1] { 0 }, 33554918), isPublicD: isPublicD, listEquip: listEquip, isBroad: isBroad, expire: 30000);
            }
            SetFreqDataErasure(chip);
            //设置启动画面亮度标识符
            SendPackage(GetPackage(new byte[1] { 0x20 }, 33554689), isPublicD: isPublicD, listEquip: listEquip, isBroad: isBroad, expire: 30000);
            if (ist3Scancbb)
            {
                // Display data goes to the public device with the fixed target, whatever target
                // the caller passed.
                SendPackage(GetPackage(card.Scanboard02Info.SendDataDisplay, 33556480), isPublicD: true, listEquip: null, isBroad: false, expire: 30000);
            }
            SetColorGamutInfo();
            // Each recorded entry is sent with its own address, delay and overtime values; a null
            // list sends nothing.
            for (int z = 0; z < (NormalSingleton<ThirdGenerationScanBoardAccessorNew>.Instance.ScanBoardRecordNoSendParamsList?.Count ?? 0); z++)
            {
                SendPackage(GetPackage(NormalSingleton<ThirdGenerationScanBoardAccessorNew>.Instance.ScanBoardRecordNoSendParamsList[z].ParamsData,
                    NormalSingleton<ThirdGenerationScanBoardAccessorNew>.Instance.ScanBoardRecordNoSendParamsList[z].ScanBdAddr,
                    NormalSingleton<ThirdGenerationScanBoardAccessorNew>.Instance.ScanBoardRecordNoSendParamsList[z].DelayMillisecond,
                    NormalSingleton<ThirdGenerationScanBoardAccessorNew>.Instance.ScanBoardRecordNoSendParamsList[z].OverMillisecond), isPublicD: isPublicD, listEquip: listEquip, isBroad: isBroad, expire: 30000);
            }
            SetNcpSpace();
            //3.1发送芯片bit数据
            SetSetp1(chip, chip2);
            SetDecodeParam(chip, decoeChip);

            SetSetpBPDataGroupExtend(chipExtends);
            SetICSpecialPackage(chipSpecialPackages);
            SendThermal(isPublicD, listEquip, isBroad);
            Send22bitPlus(chip, true, null, false, true);
            SetImageQulitySwitch(isNCP, true, null, false, true);


            //耐高温切换模块，需要先发送复位指令，然后发送这个指令
            //因为切换到新的高温模块时，必然需要亮度校正因子的重新计算，而计算结果则存储到了相应的数据寄存器。
            //这个时候需要同时切换芯片特征参数PWM刷新参数和分频比参数，从而确保逐点亮度校正因子数据生效的环境。

            //果如计算得到的芯片寄存器内部的14bit亮度校正因子全部小于4091, (24bit 芯片是16383) 右移予刷新PWM刷新时间如果该时间为2000 显示闪烁
            //常见情况，未上电前的白屏问题
            if (chipProps.SupportReset)
            {
                // As the comments above explain, the reset is sent before SetSetp2 so that the
                // chip parameters sent after it take effect; only chips with SupportReset get it.
                SendPackage(GetPackage(new byte[1] { 0x01 }, 16777360, 100, 2000, 100), isPublicD: isPublicD, listEquip: listEquip, isBroad: isBroad, expire: 30000);
            }
            SetSetp2(chip);
            SendPackage(GetPackage(new byte[1] { 0 }, 33554689u, 50), isPublicD: isPublicD, listEquip: listEquip, isBroad: isBroad, expire: 30000);
            if (!isNCP)
            {
                // Normal brightness is sent only outside NCP mode, using the card's current
                // brightness percentage.
                SendNomalBright(card.VarData.DisplayParam.BrightPercent, false);
            }
            if (isNCP)
            {
                // In NCP mode, 5 and then 0 are sent to the same address, with timing taken from
                // the card's factory-area values.
                SendPackage(GetPackage(new byte[1] { 5 }, 16777233, 0, GetFactoryAreaOverTime(card), 200), isPublicD: isPublicD, listEquip: listEquip, isBroad: isBroad, expire: 30000);
                //发送刷新指令
                SendPackage(GetPackage(new byte[1] { 0 }, 16777233u, GetFactoryAreaTheoryTime(card), GetFactoryAreaOverTime(card), 1000), isPublicD: isPublicD, listEquip: listEquip, isBroad: isBroad, expire: 30000);
            }
            //发送修正指令
            SendPackage(GetPackage(new byte[1] { 0x01 }, 16777414, 50), isPublicD: isPublicD, listEquip: listEquip, isBroad: isBroad, expire: 30000);
            // The queue is written to Mode_Three.txt before transmission; this happens only when
            // IsSaveCMD is set.
            SaveCommand("Mode_Three.txt");
            // NCP mode stops after saving the queue; this method does not transmit it.
            if (isNCP)
            {
                isSaveFile = false;
                return PackageResult.Success;
            }
            if (Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentConnectionMode == EquipmentConnectionMode.TCPBinServer)
            {
                // Over a TCP bin server, the whole queue is packed into one bin page and sent in a
                // single call, followed by a two-second wait and a state update.
                byte[] data3 = new BinOperate().GetBinPage(binPackAge);
                isSaveFile = false;
                resT = dataAccessor.SendBinData(GetPackage(data3), isPublicD, listEquip, isBroad);
                Thread.Sleep(2000);
                UpdateState();
            }
            else
            {
                // isSaveFile is cleared before the direct sends.
                isSaveFile = false;
                // A failed connection check aborts before anything in the queue is sent.
                if (!IsConnected(isPublicD, listEquip, ref resT))
                {
                    return PackageResult.Failed;
                }

                // Requests are sent in queue order; the first failure stops the loop, and resT
                // keeps that failure.
                foreach (PackageRequestV3 item3 in binPackAge)
                {
                    resT = dataAccessor.SendData(item3, isPublicD, listEquip, isBroad, 30000, false);
                    if (resT != PackageResult.Success)
                    {
                        break;
                    }
                }
                // A failed second check overrides the loop result with Failed; otherwise the loop
                // result is returned after gray depth is sent.
                if (!IsConnected(isPublicD, listEquip, ref resT))
                {
                    return PackageResult.Failed;
                }
            }

            // Gray depth is sent after the queue on the TCP bin server path and on the direct path
            // alike, using the ist3Scancbb flag.
            SendGrayDepth(ist3Scancbb, isPublicD, listEquip, isBroad);
            return resT;
        }

        /// <summary>
        /// 替换binData中芯片bit数
        /// </summary>
        private void ReplaceXbitSwtich(byte[] datas)
        {
            // Returns without patching when module info or image-quality chips are missing,
            // leaving the data block as built.
            if (card?.ConstData?.CabinetConstructionInfo.ModuleInfos == null || card?.ChipListImageQuality == null || card?.ChipListImageQuality?.Count == 0)
            {
                return;
            }
            //优化key查找
            var imageTemp = ImageQuiltyHelper.GetConfigByJson(card).FirstOrDefault(x => x.Key.GetType().GetProperty("ModeName")?.GetValue(x.Key).ToString() == card.Modes[card.SelectChipModelIndex]);
            List<Tuple<string, ModelCommonParam>> modelCommonParams = new List<Tuple<string, ModelCommonParam>>();
            ImageQuiltyHelper.GetModelCommonParams(card, ref modelCommonParams);
            if (imageTemp.Value == null)
            {
                return;
            }
            var imageCfg = imageTemp.Value;


            //替换芯片bit数据-R6117故障	DES/TTV显示黑色色块 只支持24bitV4以及之前的芯片
            if (ON_OFF_State.Instance.IsXbitEN)
            {
                //细灰彩分向编码判断
                var info = ImageEngineHelper.GetFirstImageInfoFromCard();
                // Fine-gray encoding is switched only when the collect link is above the 18-bit
                // link.
                bool switchDecode = info?.FineGrayInfo != null && info.FineGrayInfo.CollectLink > Common.ImageQuality.Enum.ImageLink.Image18bitLink;
                // Inside this branch IsXbitEN is already true, so the width is the card's gray
                // depth plus the extend bit when encoding is switched, and 18 otherwise.
                int bit = switchDecode && ON_OFF_State.Instance.IsXbitEN
                    ? (int)card.ConstData.CapabilityParam.GrayDepth + GammaOperate.GetGrayExtendBit(switchDecode)
                    : 18;
                datas[37] = (byte)bit;                
            }

            //是否修改陀螺仪232合计矩阵指数
            if (ON_OFF_State.Instance.IsGrayCoefficientEN)
            {
                // Byte 370 is overwritten with 3 only when the gray-coefficient switch is on;
                // otherwise it keeps its built value.
                datas[370] = 0x03;
            }

            var chipXBit = NormalSingleton<ChipManager>.Instance.GetChipXBitData((ModuleChipType)card.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType);

            // The 18-bit V2 case takes precedence over the 22-bit case and replaces the whole of
            // byte 412 with 5 or 0.
            if (chipXBit != null && ConstFunctionList.Instance.IsSupport18BitV2)
            {
                //只支持芯片sdk芯片 屏幕数据第412位替换为5表示18bit
                datas[412] = (byte)(ON_OFF_State.Instance.Bit18Switch ? 5 : 0);
            }
            else if (card.ChipListImageQuality?.Count > 0 && ConstFunctionList.Instance.IsSupportNew22bit)
            {
                //22bit只支持数据库芯片 屏幕数据第412位替换为位宽0x6 表示22bit
                int selectBitWidth = imageCfg?.ImageQualityConfig?.SelectBitWide ?? 6;
                // The low nibble is 5 with IsXbitEN and 4 without, and the width goes in the upper
                // nibble: width 6 gives 0x65 or 0x64. Unlike Send22bitPlus, no bits of the
                // existing byte are kept.
                datas[412] = (byte)(((ON_OFF_State.Instance.IsXbitEN ? 5 : 4)) | (selectBitWidth << 4));
            }
            // The collect link is read as an integer, and 0 when it is unavailable; values of 1 or
            // less set byte 413 to 0, and any higher value sets it to 88.
            int decodeGrayCode = (int)(ImageEngineHelper.GetFirstImageInfoFromCard()?.FineGrayInfo?.CollectLink ?? 0);
            if (decodeGrayCode <= 1)
            {
                datas[413] = 0;
            }
            else
            {
                datas[413] = 88;
            }
        }

        #endregion
    }
}
