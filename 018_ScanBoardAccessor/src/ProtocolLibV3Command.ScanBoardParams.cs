/*
 * Builds and sends the full scan-board parameter set for the currently selected receiver card,
 * either straight to the devices or as a saved command set when isNCP is true. SendScanBord first
 * resolves the selected chip through several optional interfaces, fetches and packages the card's
 * send data, and may substitute a decoded RAM table. It then sends an ordered series of register,
 * table, calibration and flash packets through SendPackage and helper methods. Finally it delivers
 * what is held in binPackAge, as one bin page or packet by packet, depending on the connection
 * mode. The field isSaveFile and the list binPackAge are shared with those helpers across the
 * call.
 */
using Nova.SILayer.CommunicationProtocol;
using ProtocalLibComomon;
using System;
using System.Collections.Generic;
using System.Linq;
using ThirdGenProtocolLib;
namespace ScanBoardAccessor
{
    public partial class ProtocolLibV3Command : IParamCommand
    {
        /// <summary>
        /// Returns ERROR_PARAM when the chip lookup throws, a nonzero result when the first three
        /// direct sends fail or the later send fails, ERROR_SERIAL_CLOSE when the connection check
        /// fails, ERROR_EX on an exception in the final send, and ERROR_NO_ERROR for the NCP path.
        /// </summary>
        public PackageResult SendScanBord(bool isNCP = false, bool isPublicD = true, List<BRARARIO.ControllerMode.Equipment.AbstractEquipment> listEquip = null, bool isBroad = false)
        {

            Common.Log.LogHelper.WriteLog(new Common.Log.MsgInfo() { Caption = "大发送", Content = "开始时间", ErrLevel = Common.Log.ErrLevel.cInfo });

            // isSaveFile is a field. It is set here at the start, and the shown code clears it
            // again on every exit path, including the early returns.
            isSaveFile = true;

            // The list is emptied first so that the final send, which walks or packs binPackAge,
            // only covers this call's content.
            binPackAge.Clear();

            //获取芯片对象
            ChipCommon.Interfaces.IChipCommon selChipCommon = null;
            Nova.SILayer.HardwareWrapper.ICommunication2 selCommunication = null;
            ChipCommon.Interfaces.IChipBPExtendCommunication selBPChipCommunication = null;
            Nova.SILayer.HardwareWrapper.ICommonCbbInterface selCbbChip = null;
            ChipCommon.Interfaces.IGetICSpecialPackages icChipCommunication = null;
            ChipCommon.Interfaces.IDecodeChipCommunication decodeChipCommunication = null;
            Nova.DMLayer.Object.ChipManager.ChipBaseProp drivechip = null;
            try
            {
                // Each `as` cast gives null when the selected chip lacks that interface, without
                // throwing. An out-of-range SelectChipModelIndex, or an empty ModuleInfos, throws
                // instead and is caught below.
                selChipCommon = card.ChipList[card.SelectChipModelIndex] as ChipCommon.Interfaces.IChipCommon;
                selCommunication = card.ChipList[card.SelectChipModelIndex] as Nova.SILayer.HardwareWrapper.ICommunication2;
                selBPChipCommunication = card.ChipList[card.SelectChipModelIndex] as ChipCommon.Interfaces.IChipBPExtendCommunication;
                selCbbChip = card.ChipList[card.SelectChipModelIndex] as Nova.SILayer.HardwareWrapper.ICommonCbbInterface;
                icChipCommunication = card.ChipList[card.SelectChipModelIndex] as ChipCommon.Interfaces.IGetICSpecialPackages;
                decodeChipCommunication = card.ChipList[card.SelectChipModelIndex] as ChipCommon.Interfaces.IDecodeChipCommunication;
                // The driver-chip properties come only from the first module info's
                // DriverChipType.
                drivechip = Nova.SampleFrameWork.Common.NormalSingleton<Nova.DMLayer.Object.ChipManager.ChipManager>.Instance.GetChipBaseProp((Nova.DMLayer.Common.ModuleChipType)card.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType);

            }
            catch (Exception ex)
            {
                // Logs the exception message, clears isSaveFile and exits before anything is sent.
                Common.Log.LogHelper.WriteLog("大发送", "获取芯片对象失败" + ex.Message, Common.Log.ErrLevel.cNone);
                isSaveFile = false;
                return PackageResult.ERROR_PARAM;
            }

            //解码芯片
            Nova.SILayer.HardwareWrapper.IDecodeCbbInterface selDecodechip = null;

            // A CBB-style driver chip needs both a chip flag and the matching global function
            // flag. For example, SupportCbb true with IsSupportScanCbb false, and SupportP615
            // false, gives false.
            bool isCbbChip = (drivechip != null && ((drivechip.SupportCbb && Common.Params.ConstFunctionList.Instance.IsSupportScanCbb) || (drivechip.SupportP615 && Common.Params.ConstFunctionList.Instance.IsSupportScanP615)));
            // The decode chip is used only when SelectIndex points inside CodeChipList and that
            // entry implements IDecodeCbbInterface. Otherwise selDecodechip stays null and the
            // RAM-table decoding step further down is skipped.
            if (selChipCommon.CodeChipList != null && selChipCommon.CodeChipList.Count > 0 && selChipCommon.SelectIndex >= 0 && selChipCommon.SelectIndex < selChipCommon.CodeChipList.Count && selChipCommon.CodeChipList[selChipCommon.SelectIndex] is Nova.SILayer.HardwareWrapper.IDecodeCbbInterface)
            {
                selDecodechip = selChipCommon.CodeChipList[selChipCommon.SelectIndex] as Nova.SILayer.HardwareWrapper.IDecodeCbbInterface;
            }
            // Runs only when both IniInfo and its FunctionBytes are present.
            if (card.Program.IniInfo != null && card.Program.IniInfo.FunctionBytes != null)
            {
                Commom.Helper.FunctionHelper.ConvertToFunctionByByte(card.Program.IniInfo.FunctionBytes);
            }

            if (isCbbChip)
            {
                // Sent only to CBB-style chips, and before the send data is gathered.
                selCbbChip.SetRegisterBadPoint(false);
            }

            //获取数据
            Common.Log.LogHelper.WriteLog("大发送", "获取组包数据Start");
            // The result's RamTable is read and may be changed below, before ScanDBSendPackageList
            // packages it.
            Nova.SILayer.InternalObject.AllScanBoardObjectSendParam allScanBoardObjectSendParam = Nova.SampleFrameWork.Common.NormalSingleton<ScanBoardAccessor.Opration.ScanBoardOperate>.Instance.GetAllScanDBSendData(card, isNCP, false, true, false);
            Common.Log.LogHelper.WriteLog("大发送", "获取组包数据End");

            //初始化参数（补充结构参数）
            if (card.FreqVersion == Common.Public.Enums.FreVerionEnum.SinglePonit)
            {
                Common.Log.LogHelper.WriteLog("大发送", "场频V1.0初始芯片参数");
                // Chip parameters are re-initialised only for the SinglePonit frequency version,
                // and this happens before packaging.
                selChipCommon.InitParam(ChipCommon.Enums.TransferState.setpF);
            }

            //解密数据
            if (selDecodechip != null && allScanBoardObjectSendParam.RamTable != null && allScanBoardObjectSendParam.RamTable.Count >= SCANCBB_RAMTABLE_COUNT)
            {
                // The table at index 3 is decoded once. That same array object then replaces
                // entries 3, 9, 15 and 21, so all four point at one shared array. The count check
                // guarantees index 21 exists.
                byte[] bytes = selDecodechip.GetDecodeRamTable(allScanBoardObjectSendParam.RamTable[3], false);
                allScanBoardObjectSendParam.RamTable[3] = bytes;
                allScanBoardObjectSendParam.RamTable[9] = bytes;
                allScanBoardObjectSendParam.RamTable[15] = bytes;
                allScanBoardObjectSendParam.RamTable[21] = bytes;
            }

            //组包
            Nova.SampleFrameWork.Common.NormalSingleton<ScanBoardAccessor.Opration.ScanBoardOperate>.Instance.ScanDBSendPackageList(allScanBoardObjectSendParam, card, false, false, false, isNCP);

            // This starting value is kept on the NCP path, where the three sends below are not
            // checked. It is reset again before the final send.
            PackageResult rsP = PackageResult.ERROR_POST_DATA;
            if (isNCP)
            {
                //开读
                SendPackage(GetPackage(new byte[1], 0x010000C6, 50), isPublicD, listEquip, isBroad);
                // On the NCP path these go through SendPackage, so their outcome does not stop the
                // method.
                SendPackage(GetPackage(new byte[1], 0x02000001), isPublicD, listEquip, isBroad);
                SendPackage(GetPackage(new byte[1], 0x020001E6), isPublicD, listEquip, isBroad);
            }
            else
            {

                //开读
                rsP = dataAccessor.SendData(GetPackage(new byte[1], 0x010000C6, delay: 50), isPublicD, listEquip, isBroad);
                // Results are OR-ed together, so any failing send leaves rsP nonzero. A failure
                // here clears isSaveFile and returns before anything else is built.
                rsP = rsP | dataAccessor.SendData(GetPackage(new byte[1], 0x02000001), isPublicD, listEquip, isBroad);
                rsP = rsP | dataAccessor.SendData(GetPackage(new byte[1], 0x020001E6), isPublicD, listEquip, isBroad);
                if (rsP != 0) { isSaveFile = false; return rsP; }
            }

            //总开关
            SendPackage(GetPackage(new byte[] { 0x20 }, 0x02000101), isPublicD, listEquip, isBroad);

            // The display data that follows for CBB chips is always sent with isPublicD true and
            // without the equipment list or broadcast flag.
            SetFreqDataErasure(selChipCommon, isPublicD, listEquip, isBroad);
            //显示色彩增益宽度数据
            if (isCbbChip)
                SendPackage(GetPackage(card.Scanboard02Info.SendDataDisplay, 0x02000800), true);

            //电流
            SendPackage(GetPackage(new byte[] { 0x00, 0x40 }, 0x020004A2), isPublicD, listEquip, isBroad);



            //CTRL_OTHER.0
            Nova.SampleFrameWork.Utilities.Function functionSub = card.Program?.IniInfo?.functions?.FirstOrDefault(w => w.Byte == "0x02000230" && w.Bit == 5);
            // No matching function entry (null) counts as disabled.
            if (functionSub?.Enable ?? false)
            {
                SendPackage(GetPackage(new byte[] { 0xf0, 0xff }, 0x020004FC), isPublicD, listEquip, isBroad);
            }

            // With only IsSupportLowGrayCard set, the switch byte stays 0x00. With soft threshold
            // support, the low-gray data goes out first, and the byte becomes 0x25 when
            // CorrectionThreshold is enabled.
            if (Common.Params.ConstFunctionList.Instance.IsSupportLowGrayCard || Common.Params.ConstFunctionList.Instance.IsSupportSoftThreshold)
            {
                byte bBuf = 0x00;
                if (Common.Params.ConstFunctionList.Instance.IsSupportSoftThreshold)
                {
                    SendCardLowGaryData(card, isPublicD, listEquip, isBroad);
                    bBuf = (byte)(card.ConstData.CabinetConstructionInfo.PropertySet.FourthCorrectParameter.CorrectionThreshold.Enable ? 0x25 : 0x00);
                }
                //低灰开关
                SendPackage(GetPackage(new byte[] { bBuf }, 0x020004F4, 50), isPublicD, listEquip, isBroad);
            }


            //电源管理       
            if (card != null && card.ConstData != null && card.ConstData.CabinetConstructionInfo != null && card.ConstData.CabinetConstructionInfo.PropertySet != null && card.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet != null)
            {
                // The null checks above guard only FunctionFlagPropertySet and its parents. Both
                // branches write fan/power values from that set.
                if (card.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet.IsXinYaSheng == true)
                {
                    // SwitchState 0, 1 and 2 map to bytes 0x05, 0x01 and 0x08 at the same address.
                    // Any other value sends nothing.
                    switch (card.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet.SwitchState)
                    {
                        case 0: SendPackage(GetPackage(new byte[] { 0x05 }, 0x0200018F), isPublicD, listEquip, isBroad); break;
                        case 1: SendPackage(GetPackage(new byte[] { 0x01 }, 0x0200018F), isPublicD, listEquip, isBroad); break;
                        case 2: SendPackage(GetPackage(new byte[] { 0x08 }, 0x0200018F), isPublicD, listEquip, isBroad); break;
                        default: break;
                    }
                    // The byte casts truncate. For example, StartFan 40 sends 80, but StartFan 130
                    // gives 260, which wraps to 4.
                    SendPackage(GetPackage(new byte[] { (byte)card.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet.SpeedLevel }, 0x02000105), isPublicD, listEquip, isBroad);
                    SendPackage(GetPackage(new byte[] { (byte)(card.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet.StartFan * 2) }, 0x0200019E), isPublicD, listEquip, isBroad);
                    SendPackage(GetPackage(new byte[] { (byte)(card.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet.StopFan * 2) }, 0x0200019F), isPublicD, listEquip, isBroad);
                }
                else
                {
                    // Two bytes go out here: StopFan cast to byte, then the byte that
                    // FloatHelper.DecimalToByte produces from StopFan.
                    SendPackage(GetPackage(new byte[] { (byte)card.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet.StopFan, (byte)Commom.Helper.FloatHelper.DecimalToByte(card.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet.StopFan) }, 0x0200049F), isPublicD, listEquip, isBroad);
                }
            }

            //gamma过渡带
            if (card?.ConstData?.CabinetConstructionInfo?.PropertySet?.FourthCorrectParameter?.CorrectionThreshold?.Enable == true && Nova.DMLayer.Object.ScanBoard.Mode.FunctionConfigHelper.ControlParam.IsTransitionRangeEnable)
            {
                var ct1 = card.ConstData.CabinetConstructionInfo.PropertySet.FourthCorrectParameter.CorrectionThreshold;
                // Each transition value is cast to byte and sent in R, G, B order as three
                // consecutive bytes.
                SendPackage(GetPackage(new byte[] { (byte)ct1.TransitionR, ((byte)ct1.TransitionG), ((byte)ct1.TransitionB) }, 0x020004C1), isPublicD, listEquip, isBroad);
            }

            // ShutterFitMode 1 sends 0x5. Every other value sends 0x0.
            byte bReal = (byte)(card?.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet.ShutterFitMode == 1 ? 0x5 : 0x0);
            SendPackage(GetPackage(new byte[] { bReal }, 0x020004C7), isPublicD, listEquip, isBroad);


            //W行定义 W4_W5_W6_W7_W8_W9_W10_W11_W12_W13_W14_W15_W16_W17_W18_W19_W20_W21_W22_W23_W24_W25_W26
            for (int i = 0; i < Nova.SampleFrameWork.Common.NormalSingleton<CommonMode.ThirdGenerationScanBoardAccessorNew>.Instance.ScanBoardRecordNoSendParamsList?.Count; i++)
            {
                // Each record supplies its own data, address, delay and timeouts. If the list is
                // null, `i < null` is false and the loop does not run.
                SendPackage(GetPackage(Nova.SampleFrameWork.Common.NormalSingleton<CommonMode.ThirdGenerationScanBoardAccessorNew>.Instance.ScanBoardRecordNoSendParamsList[i].ParamsData, Nova.SampleFrameWork.Common.NormalSingleton<CommonMode.ThirdGenerationScanBoardAccessorNew>.Instance.ScanBoardRecordNoSendParamsList[i].ScanBdAddr, Nova.SampleFrameWork.Common.NormalSingleton<CommonMode.ThirdGenerationScanBoardAccessorNew>.Instance.ScanBoardRecordNoSendParamsList[i].DelayMillisecond, Nova.SampleFrameWork.Common.NormalSingleton<CommonMode.ThirdGenerationScanBoardAccessorNew>.Instance.ScanBoardRecordNoSendParamsList[i].OverMillisecond, Nova.SampleFrameWork.Common.NormalSingleton<CommonMode.ThirdGenerationScanBoardAccessorNew>.Instance.ScanBoardRecordNoSendParamsList[i].AfterOverMillisecond), isPublicD, listEquip, isBroad);
            }
            //扫描宽度色域config
            SetColorGamutInfo();

            //TBS多模高位深gamma表
            if (Common.Params.ConstFunctionList.Instance.IsSupportHighBitDepth)
            {
                // These defaults (1/16 and zero) are kept when no model entry matches the name at
                // SelectChipModelIndex in card.Modes.
                double grayCoefficient = 1 / 16.0;//12bit
                int grayNumber = 0;
                List<Tuple<string, Common.ImageQuality.CommonData.ModelCommonParam>> list = new List<Tuple<string, Common.ImageQuality.CommonData.ModelCommonParam>>();
                try
                {
                    Opration.ImageQuiltyHelper.GetModelCommonParams(card, ref list);
                    // ElementAtOrDefault returns null for an index out of range instead of
                    // throwing.
                    var tempto = list.FirstOrDefault(f => f.Item1 == card.Modes.ElementAtOrDefault(card.SelectChipModelIndex));
                    if (tempto != null)
                    {
                        grayCoefficient = tempto.Item2.GrayCoefficient;
                        grayNumber = tempto.Item2.GrayNumber;
                    }

                    Dictionary<TBSGamma.GammaSource, List<Dictionary<bool, int[]>>> dic = TBSGamma.GammaCommon.Instance.GetGammaTable(grayCoefficient, grayNumber);
                    // The gamma tables are turned into packets, and each one is sent with only the
                    // isPublicD argument set true.
                    List<PackageRequestV3> packages = FormateVonversion(dic);
                    if (packages != null)
                    {
                        foreach (var item in packages)
                        {
                            SendPackage(item, true);
                        }

                    }
                }
                catch (Exception ex)
                {
                    // A failure here is only logged. The rest of the send sequence still runs.
                    Common.Log.LogHelper.WriteLog("大发送", "获取TBS多模高位深gamma失败" + ex.Message, Common.Log.ErrLevel.cNone);
                }
            }
            //FLASH
            SetFlashPackage(isPublicD, listEquip, isBroad);


            //P615 flash 设置
            if (Common.Params.ConstFunctionList.Instance.IsSupportScanP615)
            {

                //当该接收卡 flash 过多，按总线数来设置
                if (card.ConstData.ModuleFlashInfo.FlashMessages != null && card.ConstData.ModuleFlashInfo.FlashMessages.Any())
                {
                    // Only flash messages whose BusIndex is not 0xFF are counted. For example, bus
                    // indexes 0, 1 and 0xFF give a count of 2.
                    int flashBusCount = 0;
                    foreach (var item in card.ConstData.ModuleFlashInfo.FlashMessages)
                    {
                        if (item.BusIndex != 0xFF)
                        {
                            flashBusCount += 1;
                        }
                    }

                    card.ConstData.P615Info.P615Regs[238] = (byte)flashBusCount;

                    // Max is safe because Any() has already confirmed the list is not empty. The
                    // largest GroupNum goes into register 242.
                    var max = card.ConstData.ModuleFlashInfo.FlashMessages.Max(item => item.GroupNum);
                    card.ConstData.P615Info.P615Regs[242] = max;
                }

                // The P615 register block is sent even when no flash messages changed it.
                SendPackage(GetPackage(card.ConstData.P615Info.P615Regs, 0x2D030000, 50), isPublicD, listEquip, isBroad);
            }
            //NCP配置
            SetNcpSpace(isPublicD, listEquip, isBroad);


            //Setp1
            SetSetp1(selChipCommon, selCommunication, isPublicD, listEquip, isBroad);

            //解码        
            SetDecodeParam(selChipCommon, decodeChipCommunication);
            //ICTRL_DATA_26_50设置
            SetSetpBPDataGroupExtend(selBPChipCommunication, isPublicD, listEquip, isBroad);

            //ICTRL_REG_V1_V20,ICTRL_REG_V21_V50,ICTRL_REG_V51_V64,ICTRL_REG_V65_V80 
            SetICSpecialPackage(icChipCommunication);

            List<byte> phsyList;
            // The physical group list is filled through the out parameter and sent as one packet,
            // before the Setp2 settings.
            Nova.SampleFrameWork.Common.NormalSingleton<ReceiverCardOperate>.Instance.GetRealPhysicalGroup(out phsyList, card.ConstData.CabinetConstructionInfo);
            SendPackage(GetPackage(phsyList.ToArray(), 0x24000000), isPublicD, listEquip, isBroad);
            SetSetp2(selChipCommon, isPublicD, listEquip, isBroad);

            //关读 EMC_CTRL.0=0
            SendPackage(GetPackage(new byte[] { 0x00 }, 0x02000101), isPublicD, listEquip, isBroad);

            // The big tables are sent only when one of the three global flags is set.
            if (Common.Params.ConstValue.IsFirstSendBigTable || Common.Params.ConstValue.IsSendBigTable || Common.Params.ConstValue.IsPointTableDataChange)
            {
                for (int i = 0; i < Nova.SampleFrameWork.Common.NormalSingleton<CommonMode.ThirdGenerationScanBoardAccessorNew>.Instance.BigDataNoSendParamsList?.Count; i++)
                {
                    if (Nova.SampleFrameWork.Common.NormalSingleton<CommonMode.ThirdGenerationScanBoardAccessorNew>.Instance.BigDataNoSendParamsList[i].ScanBdAddr == 0x04000000)
                    {
                        // This sets the timeout on the shared singleton's list entry itself, so
                        // the 10000 value stays for later calls too.
                        Nova.SampleFrameWork.Common.NormalSingleton<CommonMode.ThirdGenerationScanBoardAccessorNew>.Instance.BigDataNoSendParamsList[i].OverMillisecond = 10000;
                    }

                    SendPackage(GetPackage(Nova.SampleFrameWork.Common.NormalSingleton<CommonMode.ThirdGenerationScanBoardAccessorNew>.Instance.BigDataNoSendParamsList[i].ParamsData, Nova.SampleFrameWork.Common.NormalSingleton<CommonMode.ThirdGenerationScanBoardAccessorNew>.Instance.BigDataNoSendParamsList[i].ScanBdAddr, Nova.SampleFrameWork.Common.NormalSingleton<CommonMode.ThirdGenerationScanBoardAccessorNew>.Instance.BigDataNoSendParamsList[i].DelayMillisecond, Nova.SampleFrameWork.Common.NormalSingleton<CommonMode.ThirdGenerationScanBoardAccessorNew>.Instance.BigDataNoSendParamsList[i].OverMillisecond, Nova.SampleFrameWork.Common.NormalSingleton<CommonMode.ThirdGenerationScanBoardAccessorNew>.Instance.BigDataNoSendParamsList[i].AfterOverMillisecond), isPublicD, listEquip, isBroad);
                }
            }

            // The conditional operator binds more loosely than ||, so either calibration flag
            // being true gives 0x51, otherwise 0x50.
            int byteGlobalSwitch = card.TempCalibrationInfo?.IsThermaCalEn == true || card.TemperatureCalibrationInfoNew?.IsSwitch == true ? 0x51 : 0x50;
            byte bGSwitch = (byte)byteGlobalSwitch;
            // Bit 1 carries low-gray correction. For example, 0x51 becomes 0x53 when enabled and
            // stays 0x51 when disabled.
            if (card?.ConstData?.CabinetConstructionInfo?.PropertySet?.FourthCorrectParameter?.LowGrayCorrectEn == true)
            {
                bGSwitch = (byte)(0x02 | bGSwitch);
            }
            else
            {
                bGSwitch = (byte)(0xFD & bGSwitch);
            }

            // The temperature block needs non-empty data and a file name. If either is missing,
            // the combined switch is sent only by the global-switch check further down.
            if (card.TempCalibrationInfo != null && card.TempCalibrationInfo.Data != null && card.TempCalibrationInfo.Data.Length > 0 && string.IsNullOrEmpty(card.TempCalibrationInfo.FileName) == false)
            {
                //温度校正
                var tempTemp = card.TempCalibrationInfo;
                // Only the first entry of the decompressed dictionary is used below. When the
                // dictionary is empty, nothing in this block is sent except the NCP flash save.
                Dictionary<string, byte[]> dicData = Nova.SampleFrameWork.Utilities.ZipUtils.DecompressionData(tempTemp.Data);
                if (dicData.Count > 0)
                {
                    // The global switch is sent together with the blend parameter as a two-byte
                    // packet.
                    SendPackage(GetPackage(new byte[] { bGSwitch, tempTemp.ThermaCalBlendPara }, 0x020001F9, 100), isPublicD, listEquip, isBroad);

                    //30bit使用内部校正，写入数据
                    bool isSame = Helper.ByteArraysEqual(dicData.ElementAt(0).Value, Common.Params.ConstValue.TempCalibrationData);
                    if (isSame == false)
                    {
                        Common.Params.ConstValue.TempCalibrationData = dicData.ElementAt(0).Value;
                    }

                    if (Common.Params.ConstValue.IsFirstSendBigTable || Common.Params.ConstValue.IsSendBigTable || isSame == false)
                    {
                        // The four packets must stay in this order: a control byte, the table
                        // data, a command with a longer timeout, then the control byte cleared.
                        SendPackage(GetPackage(new byte[] { 0x05 }, 0x01000075, 100), isPublicD, listEquip, isBroad);
                        SendPackage(GetPackage(dicData.ElementAt(0).Value, 0x2C000000, 100), isPublicD, listEquip, isBroad);
                        SendPackage(GetPackage(new byte[] { 0x00 }, 0x010000F0, 300, 1700, 1000), isPublicD, listEquip, isBroad);
                        SendPackage(GetPackage(new byte[] { 0x00 }, 0x01000075, 100), isPublicD, listEquip, isBroad);
                    }

                    //分液晶屏模组温度校正
                    SendPackage(GetPackage(new byte[] { 0xc0 }, ThirdGenerationAddressMappingScanBoard.TemperatureCalibrationInfoNewAddr, 100), isPublicD, listEquip, isBroad);

                    SendPackage(GetPackage(new byte[] { 0x05 }, 0x0600034E), isPublicD, listEquip, isBroad);
                    SendPackage(GetPackage(new byte[] { 0x00 }, 0x06000353), isPublicD, listEquip, isBroad);
                }

                //FLASH保存RAM表

                if (isSaveFile & isNCP)
                {
                    // Used only on the NCP path. The delay comes from GetSolidTime and the timeout
                    // is fixed at 3000.
                    int saveSolidTime = GetSolidTime(card);
                    SendPackage(GetPackage(new byte[] { 0x00 }, 0x010000A8, saveSolidTime, 3000), isPublicD, listEquip, isBroad);
                }
            }

            // 温度矫正(新)
            SendThermal(isPublicD, listEquip, isBroad, true);

            //全局开关
            if (card.TempCalibrationInfo != null && card.TempCalibrationInfo.Data == null && card.TemperatureCalibrationInfoNew != null && card.TemperatureCalibrationInfoNew.Data == null)
            {
                // Sent only when both calibration objects exist and both have null Data. If either
                // object is null, this packet is skipped.
                SendPackage(GetPackage(new byte[] { bGSwitch }, 0x020001F9, 100), isPublicD, listEquip, isBroad);
            }
            //配置
            Send22bitPlus(selChipCommon, isPublicD, listEquip, isBroad);

            // Called with the NCP flag and true for the image-quality switch packets.
            SetImageQulitySwitch(isNCP, true);

            //复位指令设置
            SetResetCommandOnReset(card, selCommunication, isPublicD, listEquip, isBroad);

            //低灰开关宽度应用
            SendLowGraySwitchWidthApplyCmd(isPublicD, listEquip, isBroad);

            //亮度
            SendNomalBright(card.VarData.DisplayParam.BrightPercent);

            // isSaveFile is still true here in the shown flow, because it is cleared only on
            // exits.
            if (isSaveFile)
            {
                if (isNCP)
                {
                    //关工厂区
                    SendPackage(GetPackage(new byte[] { 0x03 }, 0x01000011, 0, 10000, 300), isPublicD, listEquip, isBroad);
                }
                // Outside this branch, including every non-NCP call, SolidToFactory is set to
                // false on the card.
                if (isNCP && Common.Params.ConstFunctionList.Instance.RestoreFactorySetting)
                {
                    // The factory-restore steps run in a fixed order: a flag byte, a command with
                    // a 262144 timeout, then two solidify commands (0xAA then 0x04) timed by the
                    // calibration helpers.
                    SendPackage(GetPackage(new byte[] { 0x51 }, 0x060003E2, delay: 0), isPublicD, listEquip, isBroad);
                    SendPackage(GetPackage(new byte[] { 0x00 }, 0x01000095, 0, 262144, 4096), isPublicD, listEquip, isBroad);
                    SendPackage(GetPackage(new byte[] { 0xAA }, 0x010000A8, GetCalibrationSolidTime(card), GetCalibrationSolidOverTime(card), 1000), isPublicD, listEquip, isBroad);
                    SendPackage(GetPackage(new byte[] { 0x04 }, 0x010000A8, GetCalibrationSolidTime(card), GetCalibrationSolidOverTime(card), 1000), isPublicD, listEquip, isBroad);
                }
                else
                {
                    card.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet.SolidToFactory = false;
                }
                if (isNCP)
                {
                    // A final solidify command with value 0x00 is sent only on the NCP path.
                    SendPackage(GetPackage(new byte[] { 0x00 }, 0x010000A8, GetCalibrationSolidTime(card), GetCalibrationSolidOverTime(card), 1000), isPublicD, listEquip, isBroad);
                }
            }
            // On the NCP path the factory area is opened, and then the brightness blocks are
            // copied to flash.
            if (isNCP)
            {
                //打开工厂区
                SendPackage(GetPackage(new byte[] { 0x05 }, 0x01000011, 0, GetFactoryAreaOverTime(card), 200), isPublicD, listEquip, isBroad);
                //发送完亮度数据后拷贝块亮度到FLASH
                SendPackage(GetPackage(new byte[] { 0x00 }, 0x01000011, GetFactoryAreaTheoryTime(card), GetFactoryAreaOverTime(card), 1000), isPublicD, listEquip, isBroad);
            }

            //开终极开关
            SendPackage(GetPackage(new byte[] { 0x01 }, 0x010000C6), isPublicD, listEquip, isBroad);

            // Reset so that the final outcome reflects only the delivery step below.
            rsP = PackageResult.ERROR_POST_DATA;
            if (isNCP)
            {
                // For NCP, the commands are only saved and nothing is sent through dataAccessor,
                // so the result is always ERROR_NO_ERROR.
                SaveCommand();
                isSaveFile = false;
                rsP = PackageResult.ERROR_NO_ERROR;
            }
            else
            {
                try
                {
                    // Usb_Network packs every queued package into one bin page. Other connection
                    // modes send the packages one at a time.
                    if (Singleton.NormalSingleton<BRARARIO.ControllerMode.Equipment.SelectedEquipmentManager>.Instance.SelectedEquipmentConnectionMode == BRARARIO.ControllerMode.EquipmentConnectionMode.Usb_Network)
                    {
                        //发送bin文件
                        byte[] intp_array = new ScanBoardAccessor.Opration.BinOperate().GetBinPage(binPackAge);

                        //发送
                        isSaveFile = false;
                        // The whole bin page is sent as one package at address 0.
                        PackageRequestV3 pageV3 = GetPackage(intp_array, 0);
                        rsP = dataAccessor.SendBinData(pageV3, isPublicD, listEquip, isBroad);

                        // The commands are saved before the result is checked, so they are kept
                        // even when the send fails.
                        SaveCommand();
                        SaveMergeCommand(pageV3);

                        if (rsP != 0)
                        {
                            return rsP;
                        }

                        // State is updated only after a successful send. The gamma is then
                        // refreshed with argument 3 unless a custom gamma is active.
                        UpdateState();

                        if (Nova.DMLayer.Object.CommonConstValue.Instance.ReceiverCardInstance.VarData.DisplayParam.Gamma.IsCustomGamma == false)
                        {
                            UpdateGamma(SendScanBoardParameters.Instance.GammaValue, 3);
                        }
                    }
                    else
                    {
                        isSaveFile = false;
                        // The connection is checked both before and after the packet loop. Either
                        // failed check returns ERROR_SERIAL_CLOSE.
                        if (IsConnected(isPublicD, listEquip, ref rsP) == false)
                        {
                            return PackageResult.ERROR_SERIAL_CLOSE;
                        }
                        //发送パッケージ
                        foreach (PackageRequestV3 item in binPackAge)
                        {
                            // The loop stops at the first failing packet. That failure code is
                            // kept in rsP and returned after the gray-depth step.
                            rsP = dataAccessor.SendData(item, isPublicD, listEquip, isBroad);
                            if (rsP != 0)
                            {
                                break;
                            }
                        }
                        SaveCommand();
                        if (IsConnected(isPublicD, listEquip, ref rsP) == false)
                        {
                            return PackageResult.ERROR_SERIAL_CLOSE;
                        }
                    }

                    // The gray depth goes out after either delivery mode, as long as neither
                    // returned early.
                    SendGrayDepth(isCbbChip, isPublicD, listEquip, isBroad);//显示灰阶

                    Common.Log.LogHelper.WriteLog(new Common.Log.MsgInfo() { Caption = "大发送", Content = "结束时间", ErrLevel = Common.Log.ErrLevel.cInfo });
                }
                catch (Exception ex)
                {
                    // Any exception during delivery is logged to the debug path and reported as
                    // ERROR_EX.
                    Common.Log.LogHelper.WriteLog("SendScanBord.senddataError", ex, Common.Log.ErrLevel.cNone, Common.Log.PathEnum.Debug);
                    return PackageResult.ERROR_EX;
                }

                return rsP;
            }
            return rsP;
        }

    }
}
