/*
 * Builds the frequency-related register set for the selected chip, sends it to the scan boards,
 * and picks the XBit grayscale magnitude data that matches the selected frame rate.
 * SendFrequencyData checks the card and chip, then runs a fixed sequence of SendPackage calls
 * whose content and order depend on the chip plugin's VsFreqVersion. That sequence covers decode
 * and scramble toggles, RAM tables, sliced 0x0200 register blocks, gamma, reset and low-gray
 * commands, and the OE table. It then merges the collected packages into one bin for file
 * connections or sends them one by one. Both 0x0200 writers call GetXBitMagnitude to patch
 * magnitude bytes, a switch byte and a Y-scan byte before slicing. isSaveFile and binPackAge are
 * shared instance state and are put back to their prior values only when an exception occurs.
 */
using Common.Log;
using ThirdGenProtocolLib;
using BRARARIO.ControllerMode;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.ChipManager;
using ChipCommon.Enums;
using ChipCommon.Model;
using Nova.SampleFrameWork.Common;
using Nova.SILayer.HardwareWrapper;
using ChipCommon.Interfaces;
using Nova.SILayer.InternalObject;
using ProtocalLibComomon;
using ScanBoardAccessor.Opration;
using BRARARIO.ControllerMode.Equipment;
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Public;
using Nova.DMLayer.Object;
using PDLayer.Bin;
using Nova.DMLayer.Object.ScanBoard;
using Nova.DMLayer.Object.TemperatureCalibration;
using Common.Public.Enums;
using Common.Params;
using Common.ImageQuality.Helper;

namespace ScanBoardAccessor
{
    public partial class ProtocolLibV3Command : IParamCommand
    {
        #region 替换频率数据

        /// <summary>
        /// 获取当前选择XBit
        /// </summary>
        private Tuple<byte[], byte[],byte, byte> GetXBitMagnitude(IChipCommon chip)
        {
            ReceiverCard card = CommonConstValue.Instance.ReceiverCardInstance;
            // The XBit data is looked up by the driver chip type of the first module only, and the
            // mode coefficients by the name of the mode at SelectChipModelIndex; either lookup can
            // end up null, which the checks below turn into an empty result.
            ChipXBitData chipXBitData = NormalSingleton<ChipManager>.Instance.GetChipXBitData((Nova.DMLayer.Common.ModuleChipType)card.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType);
            OneMutiModePreciseGrayscaleCoef modeGrayscaleCoef = card.MutiModeCalibrationInfo?.PreciseGrayscaleCoefsList.Find(item => item.ModeName == card.Modes[card.SelectChipModelIndex]);

            // The coefficient set used is the first whose fixed value or range equals the chip's
            // selected frequency entry, as decided by IsMatchCurrentFre.
            PreciseGrayscaleCoef grayscaleCoefs = modeGrayscaleCoef?.PreciseGrayscaleCoefsList?.Find(item => IsMatchCurrentFre(item, chip));//获取扫描板当前关联帧频画质引擎数据
            // Both failure returns carry 0 as the Y-scan byte, which Send02000800AdressData treats
            // as leave offset 546 unchanged, since it writes only values above zero.
            if (grayscaleCoefs == null)
            {
                LogHelper.WriteLog(new MsgInfo() { Caption = "ReplaceXBitMagnitude", Content = "未获取到当前帧频画质引擎数据", ErrLevel = ErrLevel.Error });
                return new Tuple<byte[],byte[], byte, byte>(null, null, 0,0);
            }
            if (chipXBitData == null)
            {
                LogHelper.WriteLog(new MsgInfo() { Caption = "ReplaceXBitMagnitude", Content = "未获取到当前芯片的XBit信息", ErrLevel = ErrLevel.Error });
                return new Tuple<byte[], byte[], byte, byte>(null, null, 0,0);
            }
            // Result layout: Item1 magnitude bytes patched at offset 474, Item2 extension bytes
            // sent to 0x02000537, Item3 the switch byte for offset 482, Item4 the Y-scan byte for
            // offset 546 of the 0x02000800 block.
            byte[] magnitude = null;
            byte[] magnitude24bit = null;
            byte lowGrayCorrectAdress0200 = 0;
            int grayExtendBit = grayscaleCoefs?.GrayExtendBit ?? 0;
            int grayDepth = (int)(card.ConstData.CapabilityParam.GrayDepth);
            // Gray depth, plus 128 when XBitHighValidEn is set, plus the extend bits, truncated to
            // a byte; e.g. depth 14 with high-valid on and extend 2 gives 14 + 128 + 2 = 144,
            // while a sum above 255 wraps.
            byte chipReg02_YScanLine = (byte)((chipXBitData.XBitHighValidEn > 0? grayDepth + 128 :grayDepth) + grayExtendBit);
            // grayscaleCoefs is non-null here, so this always takes the image-engine link value;
            // it survives only when Magnitude is reported all zero and no nonzero GGray24bit entry
            // is found below.
            int xbitValue = grayscaleCoefs == null ? 0 : ImageEngineHelper.GetCurrentImageLinkFromCard(null);

            // The mode is chosen by which coefficient array IsAreAllZero reports, tested in this
            // order: Magnitude24bit, then BGrayCoefData, then Magnitude; the first hit decides.
            // Mode 0 sends no magnitude, 1 a 9-byte magnitude, 2 and 3 a switch byte with an 8 + 1
            // split, and 4 a 9 + 12 split.
            if (IsAreAllZero(grayscaleCoefs.Magnitude24bit))
            {
                if (grayscaleCoefs.BGrayCoefData == null)
                {
                    xbitValue = 0;
                }
                else
                {
                    xbitValue = 4;
                }


            }
            else if (IsAreAllZero(grayscaleCoefs.BGrayCoefData))
            {
                xbitValue = 1;

            }
            else if (IsAreAllZero(grayscaleCoefs.Magnitude))
            {
                if (grayscaleCoefs.GGray24bitCoefData != null)
                {
                    // Entry i occupies bytes 2i and 2i+1, 2048 entries in all, so the array must
                    // hold at least 4096 bytes; scanning from the top finds the highest nonzero
                    // entry.
                    for (int i = 2047; i >= 0; i--)
                    {
                        // The high byte is shifted by 4, not 8; e.g. bytes 0x03, 0x01 give 3 + 16
                        // = 19.
                        if (grayscaleCoefs.GGray24bitCoefData[i * 2] + (grayscaleCoefs.GGray24bitCoefData[i * 2 + 1] << 4) > 0)
                        {
                            // The highest nonzero entry above 1117 selects mode 3, otherwise mode
                            // 2; e.g. a last nonzero entry at 1200 gives 3, at 900 gives 2.
                            xbitValue = i > 1117 ? 3 : 2;
                            break;
                        }
                    }
                }
            }
            else
            {
                xbitValue = 0;
            }


            // Mode 0 and any value outside 1–4 (possible from the image-engine link) end with no
            // magnitude arrays and a switch byte of 0, keeping only the Y-scan byte.
            if (xbitValue == 0)
            {
                return new Tuple<byte[], byte[], byte, byte>(null, null, 0, chipReg02_YScanLine);
            }
            if (xbitValue == 1)
            {

                // At least 9 bytes are needed and only the first 9 are taken; Item2 stays null, so
                // nothing goes to 0x02000537 in this mode.
                if (grayscaleCoefs.Magnitude == null || grayscaleCoefs.Magnitude.Length < 9)
                {
                    LogHelper.WriteLog(new MsgInfo() { Caption = "ReplaceXBitMagnitude", Content = "精细灰度系数长度不符合预期", ErrLevel = ErrLevel.Error });
                    return new Tuple<byte[], byte[],byte, byte>(null, null, 0, chipReg02_YScanLine);
                }
                magnitude = new byte[9];
               
                Array.Copy(grayscaleCoefs.Magnitude, magnitude, magnitude.Length);

            }
            else if (xbitValue == 4)
            {
                if (grayscaleCoefs.Magnitude24bit == null || grayscaleCoefs.Magnitude24bit.Length < 21)
                {
                    LogHelper.WriteLog(new MsgInfo() { Caption = "ReplaceXBitMagnitude", Content = "精细灰度系数长度不符合预期", ErrLevel = ErrLevel.Error });
                    return new Tuple<byte[], byte[], byte, byte>(null, null, 0, chipReg02_YScanLine);
                }
                // Magnitude24bit holds both parts back to back: bytes 0–8 become the base
                // magnitude and bytes 9–20 the 12 extension bytes, hence the minimum length of 21.
                magnitude = new byte[9];
                magnitude24bit = new byte[12];
                
                Array.Copy(grayscaleCoefs.Magnitude24bit, 0, magnitude, 0, 9);
                Array.Copy(grayscaleCoefs.Magnitude24bit, 9, magnitude24bit, 0, 12);


            }
            else if (xbitValue == 2 || xbitValue == 3)
            {
                // Mode 2 writes 7 and mode 3 writes 23 into byte 482; this value is returned even
                // when Magnitude is too short, so the switch still reaches the device.
                lowGrayCorrectAdress0200 = (byte)(xbitValue == 2 ? 7 : 23);
                if (grayscaleCoefs.Magnitude == null || grayscaleCoefs.Magnitude.Length < 9)
                {
                    return new Tuple<byte[], byte[], byte, byte>(null, null, lowGrayCorrectAdress0200, chipReg02_YScanLine);
                }
                // Bytes 0–7 patch offsets 474–481 and byte 8 goes out alone to 0x02000537, so
                // offset 482 keeps the switch value in these modes.
                magnitude = new byte[8];
                magnitude24bit = new byte[1];
                Array.Copy(grayscaleCoefs.Magnitude, 0, magnitude, 0, magnitude.Length);
                Array.Copy(grayscaleCoefs.Magnitude, 8, magnitude24bit, 0, 1);
            }
            return new Tuple<byte[], byte[], byte, byte>(magnitude, magnitude24bit, lowGrayCorrectAdress0200, chipReg02_YScanLine);
        }
        /// <summary>
        /// 判断是否匹配当前的帧频
        /// </summary>
        private bool IsMatchCurrentFre(PreciseGrayscaleCoef grayscaleCoefs, IChipCommon chip)
        {
            FreVerionEnum freVerion = chip.ChipPlugin.VsFreqVersion;

            // FrequencyType 0 means a single fixed rate compared with FixedValue; any other type
            // needs both range ends to be equal.
            AddFrequencyModel selModel = chip.FrequencyDefaults[chip.SelectIndex];
            if (selModel.FrequencyType == 0)
            {
                return selModel.FixedValue == grayscaleCoefs.FixedValue;
            }
            else
            {
                return selModel.RangeValueMin == grayscaleCoefs.RangeValueMin && selModel.RangeValueMax == grayscaleCoefs.RangeValueMax;
            }
        }

        #endregion 替换频率数据

        #region 发送频率
        /// <summary>
        /// Returns AllError on an invalid card or chip before any shared state changes, Disconnect
        /// when the link is down, the first non-OK send result, the bin send result for file
        /// connections, or ProtocolError after an exception.
        /// </summary>
        public PackageResult SendFrequencyData(bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            // The flag and a copy of the list are taken first so the finally block can put them
            // back after an exception; a normal return leaves binPackAge holding this call's
            // packages and isSaveFile false.
            bool originalIsSaveFile = isSaveFile;
            var originalBinPackAge = new List<PackageRequestV3>(binPackAge);
            PackageResult result = PackageResult.LocalError;
            bool hasException = false;

            #region 基础参数校验
            if (card == null)
            {
                LogHelper.WriteLog(new MsgInfo { Caption = nameof(SendFrequencyData), Content = "card对象为null", ErrLevel = ErrLevel.Error });
                return PackageResult.AllError;
            }

            if (card.ChipList == null || card.SelectChipModelIndex < 0 || card.SelectChipModelIndex >= card.ChipList.Count)
            {
                LogHelper.WriteLog(new MsgInfo { Caption = nameof(SendFrequencyData), Content = "ChipList无效或索引越界", ErrLevel = ErrLevel.Error });
                return PackageResult.AllError;
            }
            var chip = card.ChipList[card.SelectChipModelIndex] as IChipCommon;
            if (chip == null)
            {
                LogHelper.WriteLog(new MsgInfo { Caption = nameof(SendFrequencyData), Content = "芯片对象转换失败", ErrLevel = ErrLevel.Error });
                return PackageResult.AllError;
            }
            if (chip.ChipPlugin == null)
            {
            LogHelper.WriteLog(new MsgInfo { Caption = nameof(SendFrequencyData), Content = "ChipPlugin对象为null", ErrLevel = ErrLevel.Error });
            return PackageResult.AllError;
            }
            // Any of these casts may yield null; the helpers receive them as they are.
            var ICommunication = card.ChipList[card.SelectChipModelIndex] as ICommunication2;
            var bpCommunication = card.ChipList[card.SelectChipModelIndex] as ChipCommon.Interfaces.IChipBPExtendCommunication;
            var icSpecialPackages = card.ChipList[card.SelectChipModelIndex] as ChipCommon.Interfaces.IGetICSpecialPackages;
            var cbbInterface = card.ChipList[card.SelectChipModelIndex] as ICommonCbbInterface;
            var decodeChipCommunication = card.ChipList[card.SelectChipModelIndex] as ChipCommon.Interfaces.IDecodeChipCommunication;
            bool isSupportScanCbbOrP615 = ConstFunctionList.Instance.IsSupportScanCbb || ConstFunctionList.Instance.IsSupportScanP615;
            IDecodeCbbInterface decodeCbbInterface = null;
            // Keys 2, 3, 4 and 5 are sent below, and keys 9, 15 and 21 are overwritten for PT6539
            // and PT8207.
            Dictionary<int, byte[]> RamTabledatas = NormalSingleton<ScanBoardOperate>.Instance.GetRamTable(card);
            #endregion
            try
            {
                // The decode interface comes from the code chip at chip.SelectIndex; when it is
                // absent, no RAM table decoding happens.
                if (chip.CodeChipList != null && chip.CodeChipList.Count > 0 && chip.SelectIndex >= 0 && chip.SelectIndex < chip.CodeChipList.Count && chip.CodeChipList[chip.SelectIndex] is IDecodeCbbInterface)
                    decodeCbbInterface = chip.CodeChipList[chip.SelectIndex] as IDecodeCbbInterface;

                #region 原来的频率发送逻辑
                // The send phase further down works only from binPackAge, so the list is emptied
                // here to hold just the packages of this call.
                isSaveFile = true;
                binPackAge.Clear();
                //下发解扰码任务包
                SendPackage(GetPackage(new byte[] { 0xFF }, 0x02000102u, 0, 0, 0, 0), isPublicD, listEquip, isBroad, 3000 * 10);
                //下发解码任务包
                SendPackage(GetPackage(new byte[] { 0x20 }, 0x02000101u, 0, 0, 0, 0), isPublicD, listEquip, isBroad, 3000 * 10);
                // Only PT6539 and PT8207 send RAM tables here; other versions send none of them.
                if (chip.ChipPlugin.VsFreqVersion == FreVerionEnum.PT6539 || chip.ChipPlugin.VsFreqVersion == FreVerionEnum.PT8207)
                {
                    //通信国产代更新使用新的RAM解码
                    //存储卡在数据保存时已处理过解码
                    byte[] decodeRamTable = null;
                    // The decoded key 3 table is stored back into the map returned by GetRamTable.
                    if (decodeCbbInterface != null && RamTabledatas != null && RamTabledatas.ContainsKey(3))
                    {
                        decodeRamTable = decodeCbbInterface.GetDecodeRamTable(RamTabledatas[3], false);
                        RamTabledatas[3] = decodeRamTable;
                    }
                    // With at least SCANCBB_RAMTABLE_COUNT tables, keys 9, 15 and 21 receive the
                    // same decoded array instance as key 3, not copies.
                    if (decodeRamTable != null && RamTabledatas?.Count >= SCANCBB_RAMTABLE_COUNT)
                    {
                        if (RamTabledatas.ContainsKey(9))
                            RamTabledatas[9] = decodeRamTable;
                        if (RamTabledatas.ContainsKey(15))
                            RamTabledatas[15] = decodeRamTable;
                        if (RamTabledatas.ContainsKey(21))
                            RamTabledatas[21] = decodeRamTable;
                    }
                    if (cbbInterface != null)
                        cbbInterface.SetRegisterBadPoint(false);

                    // The non-short-circuit & evaluates both operands; the block runs only when
                    // display data exists and scan CBB or P615 support is on.
                    if (card.Scanboard02Info?.SendDataDisplay != null & isSupportScanCbbOrP615)
                    {
                        Send02000800AdressData(chip, card.Scanboard02Info.SendDataDisplay, isPublicD, listEquip, isBroad);
                    }
                    // Key 3 goes out twice, to 0x37200280 and 0x10000800; keys 4, 5 and 2 follow
                    // in that order, each skipped when absent.
                    if (RamTabledatas != null && RamTabledatas.ContainsKey(3))
                    {
                        SendPackage(GetPackage(RamTabledatas[3], 0x37200280u, 0, 0, 0, 0), isPublicD, listEquip, isBroad, 3000 * 10);
                        SendPackage(GetPackage(RamTabledatas[3], 0x10000800u, 0, 0, 0, 0), isPublicD, listEquip, isBroad, 3000 * 10);
                    }
                    if (RamTabledatas != null && RamTabledatas.ContainsKey(4))
                    {
                        SendPackage(GetPackage(RamTabledatas[4], 0x0E000000u, 0, 0, 0, 0), isPublicD, listEquip, isBroad, 3000 * 10);
                    }
                    if (RamTabledatas != null && RamTabledatas.ContainsKey(5))
                    {
                        SendPackage(GetPackage(RamTabledatas[5], 0x0F000000u, 0, 0, 0, 0), isPublicD, listEquip, isBroad, 3000 * 10);
                    }
                    if (RamTabledatas != null && RamTabledatas.ContainsKey(2))
                    {
                        SendPackage(GetPackage(RamTabledatas[2], 0x10000000u, 0, 0, 0, 0), isPublicD, listEquip, isBroad, 3000 * 10);
                    }

                }
                // Both branches share most steps but order them differently: Pt40 sends step1, BP
                // extension, step2, reset and low-gray before gamma, while other versions send
                // gamma, the 0x1B register groups and reset first, then step1 and decode
                // parameters, auto refresh only for PWM, and step2 only for PT8207.
                if (chip.ChipPlugin.VsFreqVersion == FreVerionEnum.Pt40)
                {
                    Send02AdressDataIgnoreAutoAdjustAdress(chip, isPublicD, listEquip, isBroad);
                    SetSetp1WithoutImageEngineboot(chip, ICommunication, true);
                    SetSetpBPDataGroupExtend(bpCommunication, true);
                    SetSetp2(chip);
                    SetResetCommandOnReset(card, ICommunication, isPublicD, listEquip, isBroad);
                    SendLowGraySwitchWidthApplyCmd(isPublicD, listEquip, isBroad);
                    // ExecuteWithSaveFile keeps isSaveFile true while gamma is built and puts the
                    // prior value back afterwards.
                    ExecuteWithSaveFile(() =>
                    {
                        SendGamma(SendScanBoardParameters.Instance.GammaValue, SendScanBoardParameters.Instance.HaveCabinet);
                    });
                }
                else
                {
                    Send02AdressDataIgnoreAutoAdjustAdress(chip, isPublicD, listEquip, isBroad);
                    ExecuteWithSaveFile(() =>
                    {
                        SendGamma(SendScanBoardParameters.Instance.GammaValue, SendScanBoardParameters.Instance.HaveCabinet);
                    });
                    Send1bAdressData(isPublicD, listEquip, isBroad);
                    SetResetCommandOnReset(card, ICommunication, isPublicD, listEquip, isBroad);
                    SendLowGraySwitchWidthApplyCmd(isPublicD, listEquip, isBroad);
                    SetSetp1WithoutImageEngineboot(chip, ICommunication, true);
                    SetDecodeParam(chip, decodeChipCommunication, true);
                    if (chip.ChipPlugin.VsFreqVersion == FreVerionEnum.PWM)
                    {
                        SendAutoRefreshData(isPublicD, listEquip, isBroad);
                    }
                    SetSetpBPDataGroupExtend(bpCommunication, true);
                    if (chip.ChipPlugin.VsFreqVersion == FreVerionEnum.PT8207)
                    {
                        SetSetp2(chip);
                    }
                }
                // These steps run for every frequency version, after the branch.
                Send22bitPlus(chip, isPublicD, listEquip, isBroad);
                //下发OE调用矩阵
                byte[] oeTableData = NormalSingleton<ScanBoardOperate>.Instance.GetOETable(card);
                // A null or empty OE table sends nothing.
                if (oeTableData != null && oeTableData.Length > 0)
                {
                    SendPackage(GetPackage(oeTableData, 0x06000000u, 0, 0, 0, 0), isPublicD, listEquip, isBroad, 3000 * 10);
                }
                chip.InitParam(TransferState.SendFreMsg);

                SetICSpecialPackage(icSpecialPackages, true);

                //发送扰码 + 画质引擎数据
                SendPackage(GetPackage(new byte[1], 0x02000101u, 0, 0, 0, 0), isPublicD, listEquip, isBroad, 3000 * 10);
                // Single zero bytes go to the decode and scramble addresses, in the reverse order
                // of the 0xFF and 0x20 packets sent at the start.
                SendPackage(GetPackage(new byte[1], 0x02000102u, 0, 0, 0, 0), isPublicD, listEquip, isBroad, 3000 * 10);

                SaveCommand("Freq_Three.txt");
                #endregion

                // For a file connection, BinOperate merges the whole list into one bin page, which
                // is sent as a single package; isSaveFile is cleared before that package is built.
                if (Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentConnectionMode == EquipmentConnectionMode.File)
                {
                    // 保存到同个文件
                    byte[] binArray = new BinOperate().GetBinPage(binPackAge);
                    isSaveFile = false;

                    PackageRequestV3 package = GetPackage(binArray);
                    result = dataAccessor.SendBinData(package, isPublicD, listEquip, isBroad);
                    SaveMergeCommand(package, "Freq_RealSendThree.txt");
                    return result;
                }
                else
                {
                    isSaveFile = false;
                    if (!IsConnected(isPublicD, listEquip, ref result))
                    {
                        return PackageResult.Disconnect;
                    }
                    else
                    {
                        // Packages go out in list order; the first non-OK result stops the loop
                        // and is returned, and the remaining packages are not sent.
                        foreach (PackageRequestV3 package in binPackAge)
                        {
                            result = dataAccessor.SendData(package, isPublicD, listEquip, isBroad);
                            if (result != PackageResult.OK)
                            {
                                isSaveFile = false;
                                return result;
                            }
                        }

                        SaveCommand("Freq_RealSendThree.txt");
                        // The connection is checked again after the last package, so a drop at
                        // this point turns an all-OK run into Disconnect.
                        if (!IsConnected(isPublicD, listEquip, ref result))
                        {
                            return PackageResult.Disconnect;
                        }

                        return PackageResult.OK;
                    }
                }
            }
            catch (Exception ex)
            {
                hasException = true;
                LogHelper.WriteLog(new MsgInfo
                {
                    Caption = nameof(SendFrequencyData),
                    Content = $"执行异常: {ex.Message}\n堆栈跟踪: {ex.StackTrace}", ErrLevel = ErrLevel.Error
                });
                result = PackageResult.ProtocolError;
            }
            finally
            {
                // Only the exception path restores state; early returns inside the try keep the
                // rebuilt list and the cleared flag.
                if (hasException)
                {
                    isSaveFile = originalIsSaveFile;
                    binPackAge.Clear();
                    binPackAge.AddRange(originalBinPackAge);
                }
            }

            return result;
        }
        /// <summary>
        /// Runs the action with isSaveFile forced true and restores the previous value afterwards,
        /// also when the action throws; a null action does nothing.
        /// </summary>
        private void ExecuteWithSaveFile(Action action)
        {
            if (action == null) return;
            bool original = isSaveFile;
            try
            {
                isSaveFile = true;
                action();
            }
            finally
            {
                isSaveFile = original;
            }
        }
        private void SendLowGraySwitchWidthApplyCmd(bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            ProtocolLibV3Command accessor = this;
            // Skipped when the first module's driver chip is MBI5756; otherwise the same byte, 5
            // with low-gray correction on and 0 with it off, goes to 0x0200049E (33555614) and
            // then to the apply command 0x010000C7 (16777415).
            if (card.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType != (int)Nova.DMLayer.Common.ModuleChipType.Chip_MBI5756)
            {
                bool lowGrayCorrectEn = card?.ConstData?.CabinetConstructionInfo?.PropertySet?.FourthCorrectParameter?.LowGrayCorrectEn ?? false;

                accessor.SendPackage(accessor.GetPackage(new byte[1] { (byte)(lowGrayCorrectEn ? 5 : 0) },
                    (uint)(33555614), 0, 0, 0, 0), isPublicD, listEquip, isBroad, 3000 * 10);//0x0200049E开关命令
                //下发应用命令
                accessor.SendPackage(accessor.GetPackage(new byte[1] { (byte)(lowGrayCorrectEn ? 5 : 0) },
                    (uint)(16777415), 0, 2000, 100, 0), isPublicD, listEquip, isBroad, 3000 * 10);//0x010000C7
            }
        }
       
        #region 自动调整时点亮寄存器组
        /// <summary>
        /// 发送1B地址的数据
        /// </summary>
        private void Send1bAdressData(bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            // The register groups from ScanBoardOperate go out as a single block at 0x1B000000.
            SendPackage(GetPackage(NormalSingleton<ScanBoardOperate>.Instance.GetRegGoups(card), 0x1B000000u, 0, 0, 0, 0), isPublicD, listEquip, isBroad, 3000 * 10);
        }
        #endregion
        /// <summary>
        /// 发送0200800地址的数据
        /// </summary>
        private void Send02000800AdressData(IChipCommon chip, byte[] sendData, bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            // At least 1024 bytes are required, although only offsets 0–524 and 546 are read.
            if (sendData == null||sendData.Length<1024)
            {
                LogHelper.WriteLog(new MsgInfo() { Caption = nameof(Send02000800AdressData), Content = "0200800地址的数据异常", ErrLevel = ErrLevel.Error });
                return;
            }
            var temp = GetXBitMagnitude(chip);
            // The write lands in the caller's array, so card.Scanboard02Info.SendDataDisplay keeps
            // the new byte after this call; a zero Y-scan byte leaves offset 546 unchanged.
            if(temp!=null && temp.Item4 >0)
            {
                sendData[546] = temp.Item4;
            }
            // Each slice goes to 0x02000800 plus its offset: 0–512 to 0x02000800, 522–524 to
            // 0x02000A0A (0x800 + 522 = 0xA0A), and 546 to 0x02000A22 (0x800 + 546 = 0xA22); the
            // bytes between are not sent.
            byte[] bytes = new byte[513];
            byte[] bytes2 = new byte[3];
            byte[] bytes3 = new byte[1];
            Array.Copy(sendData, 0, bytes, 0, bytes.Length);
            Array.Copy(sendData, 522, bytes2, 0, bytes2.Length);
            Array.Copy(sendData, 546, bytes3, 0, bytes3.Length);
            SendPackage(GetPackage(bytes, 0x02000800u, 0, 0, 0, 0), isPublicD, listEquip, isBroad, 3000 * 10);
            SendPackage(GetPackage(bytes2, 0x02000A0Au, 0, 0, 0, 0), isPublicD, listEquip, isBroad, 3000 * 10);
            SendPackage(GetPackage(bytes3, 0x02000A22u, 0, 0, 0, 0), isPublicD, listEquip, isBroad, 3000 * 10);
        }
        /// <summary>
        /// Only the first group's data is used; it is patched in place, four slices of it are sent
        /// at 0x02000000 plus their offsets, and the XBit extension bytes follow when present.
        /// </summary>
        private void Send02AdressDataIgnoreAutoAdjustAdress(IChipCommon chip, bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            List<GroupData> listGroupData = NormalSingleton<ScanBoardOperate>.Instance.GetGroupDataList(card, true, false, true );
            if (listGroupData == null || listGroupData.Count <= 0)
            {
                return;
            }
            // 1. 提取 thermaCalEn 的计算逻辑脚本
            byte thermaCalEn = 0;
            // The three steps below run in order, and each later step that applies overrides
            // thermaCalEn; in every step bit1 follows the low-gray correction flag, and if no step
            // applies the value stays 0.
            if (card.TempCalibrationInfo != null && card.TempCalibrationInfo.Data != null
            && card.TempCalibrationInfo.Data.Length != 0 
            && !string.IsNullOrEmpty(card.TempCalibrationInfo.FileName))
            {
                thermaCalEn = card.TempCalibrationInfo.ThermaCalEn;
                bool lowGrayCorrectEn = card?.ConstData?.CabinetConstructionInfo?.PropertySet?.FourthCorrectParameter?.LowGrayCorrectEn == true;
                if (lowGrayCorrectEn)
                {
                    thermaCalEn |= 0x02;  // 设置 bit1
                }
                else
                {
                    thermaCalEn &= 0xfd;  // 清除 bit1
                }
            }
            //2.是否开启新温补
            if (card.TemperatureCalibrationInfoNew != null && card.TemperatureCalibrationInfoNew.CalcSuccess)
            {
                var newInfo = card.TemperatureCalibrationInfoNew;
                // With the switch off, bit0 is cleared from the step 1 value; e.g. 0x03 becomes
                // 0x02, then 0x00 once bit1 is cleared with low-gray correction off.
                byte thermaCalEnNew = newInfo.IsSwitch ? (byte)thermaCalEn: (byte)(thermaCalEn & 0xfe);

                bool lowGrayCorrectEn = card?.ConstData?.CabinetConstructionInfo?.PropertySet?.FourthCorrectParameter?.LowGrayCorrectEn == true;
                if (lowGrayCorrectEn)
                {
                    thermaCalEnNew |= 0x02;  // 设置 bit1
                }
                else
                {
                    thermaCalEnNew &= 0xfd;  // 清除 bit1
                }

                thermaCalEn = thermaCalEnNew;
            }
            //3.温补数据为空时，关闭常温系数和新温补开关
            if (card.TempCalibrationInfo != null && card.TempCalibrationInfo.Data == null
                && card?.TemperatureCalibrationInfoNew != null && card.TemperatureCalibrationInfoNew.Data == null)
            {
                // 关闭常温系数温补开关
                int closeThermaNewSwitch = (!card.TempCalibrationInfo.IsThermaCalEn && !card.TemperatureCalibrationInfoNew.IsSwitch)
                        ? 81 : 80;// 置1 bit0 和bit4
                //处理bit1 地线开关
                byte value=(byte)closeThermaNewSwitch;
                // With both calibration data sets missing, the base value is 81 (0x51) when both
                // switches are off and 80 (0x50) otherwise; e.g. 81 with low-gray correction on
                // becomes 0x53.
                bool lowGrayCorrectEn = card?.ConstData?.CabinetConstructionInfo?.PropertySet?.FourthCorrectParameter?.LowGrayCorrectEn == true;
                if (lowGrayCorrectEn)
                {
                    value |= 0x02;  // 设置 bit1
                }
                else
                {
                    value &= 0xfd;  // 清除 bit1
                }


                thermaCalEn = value;
            }



            List<Block> packages = new List<Block>();

            // Overlay blocks come from the code chip at chip.SelectIndex when it implements
            // ICommunication2; a null package list becomes an empty one.
            if (chip?.CodeChipList?.Count > 0 && chip.SelectIndex >= 0 && chip.SelectIndex < chip.CodeChipList.Count)
            {
                // 尝试从 chip.CodeChipList 中查找 ICommunication2 类型实例并配置初始数据包集合
                if (chip.CodeChipList[chip.SelectIndex] is ICommunication2 zzzCommunication2)
                {
                    packages = zzzCommunication2.GetPackages<Block>();
                    packages = packages ?? new List<Block>();
                }
            }


            GroupData listGroupDataItem = listGroupData[0];

            //更新无控现存储卡频率版本
            //处理chip对象
            ReplaceFrequencyVersion(chip, listGroupDataItem.Data);
            //配置初始数据项
            listGroupDataItem.Data[257] = 0x20;
            // Bytes 257, 258 and 505 are set before the overlay, so any 0x0200 block that covers
            // those offsets replaces them.
            listGroupDataItem.Data[258] = 0xff;//  0x12值
            listGroupDataItem.Data[505] = thermaCalEn;

            //处理配置数据
            foreach (Block package in packages)
            {
                byte[] reg_data = package.Data;
                // The offset is the low 12 bits of the address; e.g. block 0x020001F9 lands at
                // 0x1F9 = 505, the thermaCalEn byte, and a block longer than the space left in
                // Data makes Array.Copy throw.
                int reg_addr = (int)package.RegisterAddr & 0xFFF;
                int reg_len = reg_data?.Length ?? 0;

                // 0x0200 判断
                if (!IsAddrStartWith0200(package.RegisterAddr)) continue;

                // overlay reg_data → list_group0_data[reg_addr : reg_addr + reg_len]
                Array.Copy(reg_data, 0, listGroupDataItem.Data, reg_addr, reg_len);
            }
            // MCU/SOC 替换 XBitSwtich
            ReplaceXbitSwtich(listGroupDataItem.Data);
            #region 替换频率数据

            var t = GetXBitMagnitude(chip);
            // Item3 is 0 outside modes 2 and 3, which clears byte 482.
            listGroupDataItem.Data[482] = t.Item3;
            if (t.Item1 != null)
            {
                // The magnitude bytes land at offset 474, inside the fourth slice (458..511), so
                // they go out with it; byte 482 is written before this copy, so a ninth magnitude
                // byte (modes 1 and 4) wins over the switch value.
                Array.Copy(t.Item1, 0, listGroupDataItem.Data, 474, t.Item1.Length);
            }
          
            #endregion
            // Slice offsets equal the register offsets: 0–312 to 0x02000000, 330–332 to 0x0200014A
            // (330 = 0x14A), 335–425 to 0x0200014F (335 = 0x14F), and 458–511 to 0x020001CA (458 =
            // 0x1CA); bytes 313–329, 333–334 and 426–457 are not sent.
            byte[] bytes = new byte[313];
            byte[] bytes2 = new byte[3];
            byte[] bytes3 = new byte[91];
            byte[] bytes4 = new byte[54];
            Array.Copy(listGroupDataItem.Data, 0, bytes, 0, bytes.Length);
            Array.Copy(listGroupDataItem.Data, 330, bytes2, 0, bytes2.Length);
            Array.Copy(listGroupDataItem.Data, 335, bytes3, 0, bytes3.Length);
            Array.Copy(listGroupDataItem.Data, 458, bytes4, 0, bytes4.Length);

            SendPackage(GetPackage(bytes, 0x02000000u, 50, 0, 0, 0), isPublicD, listEquip, isBroad, 3000 * 10);
            SendPackage(GetPackage(bytes2, 0x0200014Au, 50, 0, 0, 0), isPublicD, listEquip, isBroad, 3000 * 10);
            SendPackage(GetPackage(bytes3, 0x0200014Fu, 50, 0, 0, 0), isPublicD, listEquip, isBroad, 3000 * 10);
            SendPackage(GetPackage(bytes4, 0x020001CAu, 50, 0, 0, 0), isPublicD, listEquip, isBroad, 3000 * 10);
            // Item2 is set only in modes 2, 3 and 4.
            if (t.Item2 != null)
            {
                SendPackage(GetPackage(t.Item2, 0x02000537u, 50, 0, 0, 0), isPublicD, listEquip, isBroad, 3000 * 10);
            }
        }
        /// <summary>
        /// 替换模组版本号
        /// </summary>
        /// <param name="chip"></param>
        /// <param name="datas"></param>

        private void ReplaceFrequencyVersion(IChipCommon chip, byte[] datas)
        {
            // Data must reach offset 0x82 (130); a frequency version missing from the map leaves
            // that byte as it is.
            if (chip == null || datas == null || datas.Length < 0x83)
            {
                return;
            }
            // 建立帧频到模组版本的映射
            var fre2Mouldeversion = new Dictionary<FreVerionEnum, byte>
            {
                [FreVerionEnum.PWM] = 0x02,          // 3840
                [FreVerionEnum.Normal] = 0x01,       //7680
                [FreVerionEnum.Pt40] = 0x03,       //15360
                [FreVerionEnum.PT6539] = 0x05,       //3840
                [FreVerionEnum.PT8207] = 0x06       //7680
            };

            if (fre2Mouldeversion.ContainsKey(chip.ChipPlugin.VsFreqVersion))
            {
                datas[0x82] = fre2Mouldeversion[chip.ChipPlugin.VsFreqVersion];
            }
        }

        /// <summary>
        /// 判断地址是否为 0200 开头（高16位=0x0200）
        /// </summary>
        private bool IsAddrStartWith0200(long addr)
        {
            // Compares bits 16–31 with 0x0200; e.g. 0x0200014A gives true and 0x1B000000 gives
            // false.
            return ((addr >> 16) & 0xFFFF) == 0x0200;
        }

        #endregion
    }
}
