/*
 * Builds register-write packages for the selected receiver card's scan boards and sends them, then
 * works out the timing values those writes need. SendPackage is the central path: while isSaveFile
 * is set it appends each package to binPackAge, and otherwise it sends the package straight
 * through dataAccessor. SendScanBordSmartParam switches caching on, queues a long ordered sequence
 * of writes, and then delivers the cached list. Under network control the list goes out as one bin
 * buffer; in other modes the packages go one by one. The single-register setters write one
 * register each, most with a 2000 ms expiry, and the Get*Time helpers derive clamped microsecond
 * durations from the card's width and height.
 */
using Common.Log;
using Common.Params;
using Common.SmartSetting.Interface;
using ControllerLib;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.ScanBoard;
using PDLayer.Bin;
using ProtocalLibComomon;
using ScanBoardAccessor.Opration;
using BRARARIO.ControllerMode;
using BRARARIO.ControllerMode.Equipment;
using BRARARIO.ControllerMode.XxController;
using BRARARIO.ControllerNetworkLayer;
using System;
using System.Collections.Generic;
using System.Linq;
using ThirdGenProtocolLib;
using ChipCommon.Interfaces;
using ChipCommon.Model;
using Nova.SampleFrameWork.Common;
using Nova.SILayer.HardwareWrapper;
using ScanBoardAccessor.CommonMode;

namespace ScanBoardAccessor
{
    public partial class ProtocolLibV3Command : IParamCommand
    {
        /// <summary>
        /// Collects the Id of each selected equipment and asks the cabinet controller to refresh
        /// those receiver cards, addressed through the IP of the first selected entry. Any
        /// exception from gathering the ids or from the call is logged and returned as
        /// PackageResult.Exception; otherwise the result is Success.
        /// </summary>
        public PackageResult UpdateState()
        {
            try
            {
                var receiverCardIdList = new List<ulong>();
                SelectedEquipmentManager.Instance.SelectedEquipmentList.ForEach(r => receiverCardIdList.Add(r.Id));
                ///刷卡状态
                XxControllerCabinetController.Instance.MxPutReceiverCardUpdate(SelectedEquipmentManager.Instance.SelectedEquipmentList[0].IpAddress, receiverCardIdList, 2);
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(new MsgInfo { Content = $"刷新指定接收卡异常：{e}" });
                return PackageResult.Exception;
            }
            return PackageResult.Success;
        }


        /// <summary>
        /// Sends the gamma for all selected equipment as a JSON request built by ControlBase to
        /// ControlBase's gamma URL. The result of SendURLData is returned as is, and there is no
        /// exception handling here, so failures propagate to the caller.
        /// </summary>
        public PackageResult UpdateGamma(float gamma = 2.35f, int gammatype = 3)
        {
            var idList = new List<ulong>();
            SelectedEquipmentManager.Instance.SelectedEquipmentList.ForEach(c => idList.Add(c.Id));

            //=> 发送请求
            var res = ControlBase.Instance.SendURLData(ControlBase.Instance.GetGamamJsonStr(idList, gamma, gammatype), ControlBase.Instance.GetGamamUrl());


            return res;
        }

        /// <summary>
        /// Changes only the in-memory card model, and no package is sent. A null card is a no-op,
        /// and any exception while reaching DisplayParam is swallowed.
        /// </summary>
        private void SetCardBrightness(float brightPercent)
        {
            try
            {
                if (card == null) return;
                card.VarData.DisplayParam.BrightPercent = brightPercent;
                

            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Narrows the value to float and stores it only in the R-channel gamma info of the card
        /// model. Null card and exceptions are handled as in SetCardBrightness.
        /// </summary>
        private void SetCardGammaValue(double gammaValue)
        {
            try
            {
                if (card == null) return;

                card.VarData.DisplayParam.Gamma.RGammaInfo.Value = (float)gammaValue;
            }
            catch
            {


            }
        }

        #region 对发送命令的封装

        /// <summary>
        /// 发送一个包，如果需要保存文件，则保存到缓存
        /// </summary>
        /// <param name="datas"></param>
        /// <returns></returns>
        private PackageResult SendPackage(IPackage datas, bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false, int expire = 30000)
        {
            // While caching, the package is cast to PackageRequestV3 and appended to binPackAge in
            // call order. The method then returns NoDefine, so callers cannot see a send result at
            // this point.
            if (isSaveFile)
            {
                binPackAge.Add((PackageRequestV3)datas);
                return PackageResult.NoDefine;
            }
            // Outside caching mode the package is sent immediately with the given routing and
            // expiry. A non-success result is logged together with the package's scan board
            // address and then returned.
            var res = dataAccessor.SendData(datas, isPublicD, listEquip, isBroad, expire);

            if (res != PackageResult.Success)
            {
                LogHelper.WriteLog("SendPackage参数下发失败", string.Format("失败结果{0}，下发地址{1}", res, ((PackageRequestV3)datas).ScanboardAddr));
            }
            return res;
        }

        /// <summary>
        /// 根据参数获取一个数据包
        /// </summary>
        /// <param name="data"></param>
        /// <param name="tag"></param>
        /// <returns></returns>
        public PackageRequestV3 GetPackage(byte[] data, uint tag = 0, int delay = 0, int timeout = 0, int afterTimeOut = 0, int scanboardindex = 0)
        {


            // A null payload becomes an empty array, so DataThree is never null. The tag becomes
            // the scan board register address, and delay is stored as SleepTime.
            return new PackageRequestV3
            {
                DataThree = data == null ? new byte[] { } : data,

                ScanboardAddr = tag,
                Timeout = timeout,
                SleepTime = delay,
                ScanBoardIndex = scanboardindex,
                AfterTimeout = afterTimeOut
            };


        }

        /// <summary>
        /// Lets callers pass timeout, after-timeout and index as uint, for example timing fields
        /// taken from record lists, and casts them to int for the main overload. Calls that pass
        /// only data and a tag, or data, a tag and an int delay, bind to the int overload because
        /// this one has no default for timeout.
        /// </summary>
        public PackageRequestV3 GetPackage(byte[] data, uint tag, int delay, uint timeout, uint afterTimeOut = 0, uint scanboardindex = 0)
        {
            return GetPackage(data, tag, delay, (int)timeout, (int)afterTimeOut, (int)scanboardindex);
        }
        #endregion


        /// <summary>
        /// Returns ParamError without sending anything when there is no card or its chip list is
        /// empty. Otherwise caching is switched on and the cache is cleared, so every SendPackage
        /// call in this class is queued, in order, until isSaveFile is reset further down.
        /// </summary>
        public PackageResult SendScanBordSmartParam(bool isSmart, bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            if (card == null || card.ChipList == null || card.ChipList.Count <= 0) return PackageResult.ParamError;
            isSaveFile = true;
            binPackAge.Clear();

            // Each `as` cast yields null when the selected chip object does not implement that
            // interface.
            var chip = card.ChipList[card.SelectChipModelIndex] as IChipCommon;
            var icSpecial = card.ChipList[card.SelectChipModelIndex] as IGetICSpecialPackages;
            var cbbInterface = card.ChipList[card.SelectChipModelIndex] as ICommonCbbInterface;
            var IcommunicationInterface = card.ChipList[card.SelectChipModelIndex] as ICommunication2;
            IDecodeCbbInterface codeInterface = null;
            // The decode interface is taken only when SelectIndex falls inside CodeChipList and
            // the entry at that index implements IDecodeCbbInterface.
            if (chip.CodeChipList.Any() && chip.SelectIndex >= 0 && chip.SelectIndex < chip.CodeChipList.Count && chip.CodeChipList[chip.SelectIndex] is IDecodeCbbInterface)
            {
                codeInterface = chip.CodeChipList[chip.SelectIndex] as IDecodeCbbInterface;
            }

            // The chip properties are looked up by the driver chip type of the first module info
            // only.
            var chipBaseProp = NormalSingleton<Nova.DMLayer.Object.ChipManager.ChipManager>.Instance.GetChipBaseProp((ModuleChipType)card.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType);

            // CBB mode requires chip properties to exist and either CBB support in both the chip
            // and the scan function list, or P615 support in both.
            var isCbb = chipBaseProp != null && ((chipBaseProp.SupportCbb && ConstFunctionList.Instance.IsSupportScanCbb
                || (chipBaseProp.SupportP615 && ConstFunctionList.Instance.IsSupportScanP615)));

            // The bad-point registers are configured before the scan data is collected on the next
            // lines.
            if (isCbb && cbbInterface != null)
            {
                cbbInterface.SetRegisterBadPoint(true); //配置坏点相关参数
            }
            var chipCbbData = ScanBoardOperate.Instance.GetAllScanDBSendData(card, false, isSmart, false, true);
            // Nothing is sent when the scan data yields no RAM tables; later sends go out again.
            if (chipCbbData.RamTable.Count == 0) { isSaveFile = false; return PackageResult.ParamError; }
            var decodeChip = ArrayChipMarker.Instance.GetDecodeChipInfo().FirstOrDefault(marker => marker.ChipCode == card.ConstData.CabinetConstructionInfo.ModuleDecodeChipType);
            // Stops with DecodeParamConflict when the decode chip's CBB flag disagrees with the
            // driver chip's SupportCbb, unless the decode chip code is 0. Caching is switched off
            // first, so later sends go out directly.
            if (chipBaseProp != null && decodeChip != null && chipBaseProp.SupportCbb != decodeChip.IsDecodeTypeCbb && decodeChip.ChipCode != 0)
            {
                isSaveFile = false;
                return PackageResult.DecodeParamConflict;
            }
            if (codeInterface != null)
            {
                // The decoded form of RAM table 3 replaces tables 3, 9, 15 and 21, a stride of 6.
                // All four slots end up referring to the same returned table.
                if (chipCbbData.RamTable.Count >= SCANCBB_RAMTABLE_COUNT)
                {
                    var b = codeInterface.GetDecodeRamTable(chipCbbData.RamTable[3], true);
                    chipCbbData.RamTable[3] = b;
                    chipCbbData.RamTable[9] = b;
                    chipCbbData.RamTable[15] = b;
                    chipCbbData.RamTable[21] = b;
                }
            }



            //设置初始化参数
            SendPackage(GetPackage(new byte[1], 0x10000c6, 50), isPublicD, listEquip, isBroad);
            // These initial writes are queued right after the first write, which carries a 50 ms
            // delay, and they keep this order in the cache.
            SendPackage(GetPackage(new byte[1], 0x2000001), isPublicD, listEquip, isBroad);
            SendPackage(GetPackage(new byte[1], 0x20001e6), isPublicD, listEquip, isBroad);


            // This write carries a two-byte payload instead of the single zero byte used by the
            // writes above it.
            SendPackage(GetPackage(new byte[] { 0x00, 0x40 }, 0x20004a2), isPublicD, listEquip, isBroad);


            //写缓存路数
            card.Scanboard02Info.SendDataDisplay = ReceiverCardOperate.Instance.ScanboardCbbData(card, isSmart);
            //扫描板参数下发
            ScanBoardOperate.Instance.ScanDBSendPackageList(chipCbbData, card, isSmart, false, true, false);

            // The display data is sent only in CBB mode, after the chip interface rewrites its
            // addresses. The send uses the default routing arguments rather than the caller's
            // isPublicD, listEquip and isBroad.
            if (card.Scanboard02Info.SendDataDisplay != null && isCbb && cbbInterface != null)
            {
                cbbInterface.IReplacecbbAddress(card.Scanboard02Info.SendDataDisplay, isSmart);
                SendPackage(GetPackage(card.Scanboard02Info.SendDataDisplay, 0x2000800));
            }


            var scanBoardAccessorNew = NormalSingleton<ThirdGenerationScanBoardAccessorNew>.Instance;
            // Because of `?.Count`, a null list makes the comparison false, so the loop is skipped
            // instead of throwing.
            for (var i = 0; i < scanBoardAccessorNew.ScanBoardRecordNoSendParamsList?.Count; i++)
            {
                // Records whose address lies in [0x37000000, 0x38000000) are skipped. For example,
                // 0x37000010 is not sent, while 0x38000000 is sent.
                if (scanBoardAccessorNew.ScanBoardRecordNoSendParamsList[i].ScanBdAddr >= 0x37000000 && scanBoardAccessorNew.ScanBoardRecordNoSendParamsList[i].ScanBdAddr < (0x37000000 + 0x01000000))
                {
                    continue;
                }
                SendPackage(GetPackage(scanBoardAccessorNew.ScanBoardRecordNoSendParamsList[i].ParamsData, scanBoardAccessorNew.ScanBoardRecordNoSendParamsList[i].ScanBdAddr, scanBoardAccessorNew.ScanBoardRecordNoSendParamsList[i].DelayMillisecond, scanBoardAccessorNew.ScanBoardRecordNoSendParamsList[i].OverMillisecond, scanBoardAccessorNew.ScanBoardRecordNoSendParamsList[i].AfterOverMillisecond), isPublicD, listEquip, isBroad);

            }




            // Decode parameters and IC-specific packages are added after the recorded parameters
            // and before the big-data records.
            SetDecodeParam(chip, null, true);
            SetICSpecialPackage(icSpecial, true);

            // isSendBig becomes true as soon as at least one big-data record has been queued.
            var isSendBig = false;
            for (var i = 0; i < scanBoardAccessorNew.BigDataNoSendParamsList?.Count; i++)
            {
                SendPackage(GetPackage(scanBoardAccessorNew.BigDataNoSendParamsList[i].ParamsData, scanBoardAccessorNew.BigDataNoSendParamsList[i].ScanBdAddr, scanBoardAccessorNew.BigDataNoSendParamsList[i].DelayMillisecond,
                    scanBoardAccessorNew.BigDataNoSendParamsList[i].OverMillisecond, scanBoardAccessorNew.BigDataNoSendParamsList[i].AfterOverMillisecond), isPublicD, listEquip, isBroad);
                isSendBig = true;
            }

            // The write to 0x1000012, with a 5000 ms delay, is added only in non-smart mode when
            // no big-data record was queued.
            if (!isSmart && !isSendBig)
            {
                SendPackage(GetPackage(new byte[1], 0x1000012, 5000), isPublicD, listEquip, isBroad);
            }
            // 标记命令列表

            SetResetCommandOnReset(card, IcommunicationInterface, isPublicD, listEquip, isBroad);
            
            // The brightness is taken from the card model, so SetCardBrightness must run before
            // this method if the new value is to be sent.
            SendNomalBright(card.VarData.DisplayParam.BrightPercent, false);
            SendPackage(GetPackage(new byte[] { 0x01 }, 0x10000c6, 0), isPublicD, listEquip, isBroad); //刷新复位帧数据，这个可有可无，避免DB有保存的含有错误的刷新帧数据
            SaveCommand(string.Empty);
            // NoDefine stays the result if nothing later assigns it.
            var result = PackageResult.NoDefine;
            //开始下载
            if (BRARARIO.ControllerMode.Equipment.SelectedEquipmentManager.Instance.SelectedEquipmentConnectionMode == EquipmentConnectionMode.NetworkControl)
            {
                var buffer = new BinOperate().GetBinPage(binPackAge);
                isSaveFile = false;
                result = dataAccessor.SendBinData(GetPackage(buffer, 0), isPublicD, listEquip, isBroad);
                // UpdateState runs only after the bin send succeeds, and its own result is
                // ignored; the method returns the bin send result.
                if (result != PackageResult.Success) return result;
                UpdateState();
            }
            else
            {
                // In the other modes the connection is checked before sending and again
                // afterwards. Each cached package is then sent in order, and sending stops at the
                // first failure, which is logged at debug level.
                isSaveFile = false;
                if (!IsConnected(isPublicD, listEquip, ref result)) return PackageResult.NotOpen;
                foreach (var package in binPackAge)
                {
                    result = dataAccessor.SendData(package, isPublicD, listEquip, isBroad);
                    if (result != PackageResult.Success)
                    {
                        LogHelper.WriteLog(new MsgInfo { ErrLevel = ErrLevel.Debug, AddTime = string.Format("res当前的值变成了{0},地址为：{1}", result, package.ScanboardAddr), FileNamePath = PathEnum.LogCSharpDebug });
                        break;
                    }
                }
                // Even after all packages were sent, a connection lost by now yields NotOpen
                // instead of the last send result.
                if (!IsConnected(isPublicD, listEquip, ref result)) return PackageResult.NotOpen;

            }

            return result;
        }

        /// <summary>
        /// 设置智能模式
        /// </summary>
        /// <param name="smartMode"></param>
        /// <returns></returns>
        public PackageResult SetSmartMode(SmartSetMode smartMode)
        {
            // Writes 0x00 for Smart mode and 0x02 for any other mode, sent on the public path,
            // without an equipment list or broadcast, and with a 2000 ms expiry.
            return SendPackage(GetPackage(new byte[] { smartMode == SmartSetMode.Smart ? (byte)0x00 : (byte)0x02 }, 0x2000104, 0, 0, 0), true, null, false, 2000);
        }

        /// <summary>
        /// 设置OE极性
        /// </summary>
        /// <param name="OEPority"></param>
        /// <returns></returns>
        public PackageResult SetOEPority(ModuleOEPolarityType OEPority)
        {
            // Writes 0x01 for High polarity and 0x00 for any other value.
            return SendPackage(GetPackage(new byte[] { OEPority == ModuleOEPolarityType.High ? ((byte)0x01) : ((byte)0x00) }, 0x200000e, 0, 0, 0), true, null, false, 2000); // OE 校位 写入OE通道
        }

        /// <summary>
        /// 设置杀点模式
        /// </summary>
        /// <param name="killMode"></param>
        /// <returns></returns>
        public PackageResult SetKillMode(KillMode killMode)
        {
            // Writes 0xff for KillSameColorPoint and 0x00 for any other kill mode.
            return SendPackage(GetPackage(new byte[] { killMode == KillMode.KillSameColorPoint ? (byte)0xff : (byte)0x00 }, 0x2000100, 0, 0, 0), true, null, false, 2000);
        }

        public PackageResult SetSerialRGBCode(byte data)
        {
            // The byte is written unchanged to register 0x20000df.
            return SendPackage(GetPackage(new byte[] { data }, 0x20000df, 0, 0, 0), true, null, false, 2000);

        }

        public PackageResult SetConcurrentRGBCode(byte data)
        {

            // The send is bracketed by an entry log and a stack trace log, both written whether or
            // not the send succeeds.
            LogHelper.WriteLog("SetConcurrentRGBCode", "进入智能设置发送0200005C，测试大发送卡死日志", ErrLevel.FileAndDebug);
            var ret = SendPackage(GetPackage(new byte[] { data }, 0x200005c, 0, 0, 0), true, null, false, 2000);
            LogHelper.LogStackTrace("SetConcurrentRGBCode");
            return ret;

        }


        public PackageResult SetScancbbRGBCode(byte data)
        {
            // The byte is written unchanged to register 0x200087e.
            return SendPackage(GetPackage(new byte[] { data }, 0x200087e, 0, 0, 0), true, null, false, 2000);
        }

        public PackageResult SetDataGroupInModule(byte dataGroup)
        {

            // The data group count goes unchanged into register 0x2000010.
            return SendPackage(GetPackage(new byte[] { dataGroup }, 0x2000010), true, null, false, 2000);

        }

        public PackageResult ReloadScanParamFromSpiFlash()
        {
            // The write uses a 1000 ms delay, a 1000 ms timeout and a 100 ms after-timeout.
            return SendPackage(GetPackage(new byte[1], 0x1000010, 1000, 1000, 100), true, null, false, 2000);
        }

        public PackageResult SetDataGroupSequenceInModule(byte[] dataGroupSequence)
        {
            // A null or empty sequence is rejected without sending anything.
            if (dataGroupSequence == null || dataGroupSequence.Length == 0)
            {
                return PackageResult.ParamError;
            }

            // The sequence is fitted to exactly 8 entries: entries past the eighth are dropped and
            // missing ones stay 0.
            var dataGroupSequenceArrary = new byte[8];
            if (dataGroupSequence.Length > 8)
            {
                Array.Copy(dataGroupSequence, dataGroupSequenceArrary, dataGroupSequenceArrary.Length);
            }
            else
            {
                Array.Copy(dataGroupSequence, dataGroupSequenceArrary,
                    dataGroupSequence.Length);
            }

            // Each pair is packed into one byte, with the even entry in the low nibble and the odd
            // entry in the high nibble. For example, {1,2,3} pads to {1,2,3,0,0,0,0,0} and is sent
            // as {0x21,0x03,0x00,0x00}. Entries must fit in four bits, because an even entry above
            // 15 overlaps its partner's nibble.
            var dataArry = new byte[dataGroupSequenceArrary.Length / 2];
            for (var i = 0; i < dataArry.Length; ++i)
            {
                dataArry[i] = (byte)(dataGroupSequenceArrary[i * 2] | (dataGroupSequenceArrary[i * 2 + 1] << 4));
            }

            return SendPackage(GetPackage(dataArry, 0x2000011), true, null, false, 2000);
        }

        public PackageResult SetRowsCtrlByDataGroupInModule(byte[] rowsCtrlByDataGroup)
        {
            if (rowsCtrlByDataGroup == null || rowsCtrlByDataGroup.Length == 0)
            {
                return PackageResult.ParamError;
            }

            // The input is fitted to exactly 8 bytes, truncated or zero-padded, and sent without
            // packing.
            var dataArry = new byte[8];
            if (rowsCtrlByDataGroup.Length > 8)
            {
                Array.Copy(rowsCtrlByDataGroup, dataArry, dataArry.Length);
            }
            else
            {
                Array.Copy(rowsCtrlByDataGroup, dataArry, rowsCtrlByDataGroup.Length);
            }

            return SendPackage(GetPackage(dataArry, 0x2000047), true, null, false, 2000);
        }

        public PackageResult SetStartPositionOfDataGroupInModule(byte[] startPositionOfDataGroup)
        {
            if (startPositionOfDataGroup == null || startPositionOfDataGroup.Length == 0)
            {
                return PackageResult.ParamError;
            }

            // The input is fitted to 8 bytes in the same way as the row-control table.
            var dataArry = new byte[8];
            if (startPositionOfDataGroup.Length > 8)
            {
                Array.Copy(startPositionOfDataGroup, dataArry, dataArry.Length);
            }
            else
            {
                Array.Copy(startPositionOfDataGroup, dataArry, startPositionOfDataGroup.Length);
            }

            return SendPackage(GetPackage(dataArry, 0x2000083), true, null, false, 2000);
        }

        public PackageResult SeModuleDataDirectionType(ModuleDataDirectionType dataDirectionType)
        {

            // Writes 0x00 for Left2Right and 0x01 for any other direction.
            return SendPackage(GetPackage(new byte[] { dataDirectionType == ModuleDataDirectionType.Left2Right ? (byte)0x00 : (byte)0x01 }, 0x2000009), true, null, false, 2000);

        }

        /// <summary>
        /// 设置连点表
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public PackageResult SetModulePointTable(byte[] data)
        {
            // A null or empty table is rejected, and otherwise the data is written as given.
            if (data == null || data.Length == 0) return PackageResult.ParamError;
            return SendPackage(GetPackage(data, 0x3000000), true, null, false, 2000);
        }


        /// <summary>
        /// 生成行过渡线
        /// </summary>
        /// <returns></returns>
        public PackageResult SetSmartModeGenerateLineTable()
        {
            // The payload is a single zero byte, sent with a 2000 ms package timeout.
            return SendPackage(GetPackage(new byte[1], 0x1000013, 0, 2000), true, null, false, 2000);
        }


        /// <summary>
        /// 智能向驱动发送配置参数前调整的参数
        /// </summary>
        /// <returns></returns>
        public PackageResult SendParamBeforeDistribute(bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            // The check and the blocks use ChipList[0], not the selected chip index. Individual
            // send results are ignored, and Success only means every block was issued, or queued
            // while caching is on.
            if (card == null || card.ChipList == null || card.ChipList.Count <= 0) return PackageResult.ParamError;
            if (card.ChipList[0] is IChipSmartSettingStepFactory)
            {
                List<Block> ls = ((IChipSmartSettingStepFactory)card.ChipList[0]).GetPackagesEnterDistributePoint<Block>();
                if (ls == null || ls.Count <= 0) return PackageResult.ParamError;
                for (int i = 0; i < ls.Count; i++)
                {
                    SendPackage(GetPackage(ls[i].Data, ls[i].RegisterAddr, ls[i].SleepTime, ls[i].OverTime, ls[i].AfterOverTime), isPublicD, listEquip, isBroad);

                }
                return PackageResult.Success;
            }

            return PackageResult.ParamError;
        }



        /// <summary>
        /// Without data, a single zero byte is sent with a 15000 ms package timeout; with data, the
        /// timeout is 2000 ms. The caller's routing arguments are not passed on: the send always
        /// uses the public path and a 15000 ms expiry.
        /// </summary>
        public PackageResult SolidParam(bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false, byte[] data = null)
        {
            int timeOut = 0;
            if (data == null)
            {
                data = new byte[1];
                timeOut = 15000;
            }
            else
            {
                timeOut = 2000;
            }
            return SendPackage(GetPackage(data, 0x1000011,1000, timeOut, 1000),true,null,false,15000);
        }

        /// <summary>
        /// 设置自定义Gamma值
        /// </summary>
        /// <param name="gammaValue"></param>
        /// <returns></returns>
        public PackageResult SendCustomGamma(int[] gammaValue)
        {
            // Each value becomes two little-endian bytes, and bits above 16 are dropped. For
            // example, 0x1234 is sent as 0x34, 0x12.
            byte[] gammabyte = new byte[gammaValue.Length * 2];
            for (int i = 0; i < gammaValue.Length; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    gammabyte[2 * i + j] = (byte)(gammaValue[i] >> (8 * j));
                }
            }
            return SendPackage(GetPackage(gammabyte, 0x5000000), true, null, false, 2000);
        }

        /// <summary>
        /// 芯片下发帧数据
        /// </summary>
        /// <param name="data">解码帧数据</param>
        /// <param name="offset">在所有寄存器中的偏移 0为4B寄存器</param>
        /// <returns></returns>
        public PackageResult SendChipRegisterData(byte[] data, uint offset)
        {
            // The offset is added to base 0x1b000000. For example, offset 0x10 writes register
            // 0x1b000010.
            return SendPackage(GetPackage(data, (0x1b000000 + offset)), true, null, false, 2000);
        }

        /// <summary>
        /// 是否开启去除杂色使能控制
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public PackageResult SendFailEliminationEn(byte[] data)
        {
            // The caller's bytes are written unchanged to register 0x20001a9.
            return SendPackage(GetPackage(data, 0x20001a9), true, null, false, 2000);
        }

        public PackageResult SendSmartDrawPoint(byte[] data)
        {
            // This write uses a 200 ms expiry rather than 2000.
            return SendPackage(GetPackage(data, 0x2000189), true, null, false, 200);
        }

        /// <summary>
        /// 对配置点的明暗点个数记录进行指令统计
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public PackageResult SendFailEliminationCommand(byte[] data)
        {
            // The caller's bytes are written unchanged to register 0x100009e.
            return SendPackage(GetPackage(data, 0x100009e), true, null, false, 2000);
        }

        /// <summary>
        /// 智能情况下发色偏参数
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public PackageResult SendSmartColorEn(byte[] data, uint tag)
        {
            //因为这个包是点亮发送的，非常频繁也就无所谓等待超时时间default是30000
            return SendPackage(GetPackage(data, tag), true, null, false, 20);
        }

        /// <summary>
        /// 复位命令
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public PackageResult SendRegisterResetCommand(byte[] data)
        {
            // The reset command bytes go to register 0x1000090.
            return SendPackage(GetPackage(data, 0x1000090), true, null, false, 2000);
        }

        /// <summary>
        /// 获取拓扑屏所有屏参数
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        public object GetDisplayParamsOfTopologicalScreen(string ip)
        {
            // An empty or null IP, or a UServer connection, logs and returns null. The logged flag
            // is true only for a null IP, not for an empty one.
            if (string.IsNullOrEmpty(ip) || SelectedEquipmentManager.Instance.IsUServer)
            {
                LogHelper.WriteLog(new MsgInfo { Content = string.Format("GetScreenInfo ip is null-{0}", ip == null) });
                return null;
            }
            // Only network control queries the device. Direct and Broadcast fall through to null.
            switch (SelectedEquipmentManager.Instance.SelectedEquipmentConnectionMode)
            {
                case EquipmentConnectionMode.Direct:
                    break;
                case EquipmentConnectionMode.Broadcast:
                    break;
                case EquipmentConnectionMode.NetworkControl:
                    return XxControllerCabinetController.Instance.RequestGet<List<XServerDisplayParams>>(ip, "/api/v1/device/cabinet/displayparams", 10);
            }
            return null;
        }
        /// <summary>
        /// 获取拓扑屏所有屏参数
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        public object GetScreenInfo(string ip)
        {
            // Follows the same rules as the display-parameter query, but reads the screen output
            // list.
            if (string.IsNullOrEmpty(ip) || SelectedEquipmentManager.Instance.IsUServer)
            {
                LogHelper.WriteLog(new MsgInfo { Content = string.Format("GetScreenInfo ip is null-{0}", ip == null) });
                return null;
            }
            switch (SelectedEquipmentManager.Instance.SelectedEquipmentConnectionMode)
            {
                case EquipmentConnectionMode.Direct:
                    break;
                case EquipmentConnectionMode.Broadcast:
                    break;
                case EquipmentConnectionMode.NetworkControl:
                    return XxControllerCabinetController.Instance.RequestGet<List<XServerScreenInfo>>(ip, "/api/v1/screen/output", 10);
            }
            return null;
        }

        /// <summary>
        /// 获取电源稳压值等待时间4000ms+扫描板boot预刷新总数据量。单位us，需要除1000
        /// </summary>
        /// <returns></returns>
        public int GetSolidTime(ReceiverCard card)
        {
            // A null card falls back to the SolidTime field. For a 256 x 256 card held as
            // integers, the first term is 65536*16/65535=16, times 380 = 6080. The second is
            // 1048576/255=4112, times 1.1 = 4523. The sum 10603 is divided by 4, giving 2650.
            if (card == null)
            {
                return SolidTime;
            }
            var solid = ((int)(card.VarData.Width * card.VarData.Height * 16 / 65535 * 380) + (int)(card.VarData.Width * card.VarData.Height * 16 / 255 * 1.1)) / 4;
            // Results are raised to at least 1000. Anything above 100000 is set to 10000, not to
            // 100000.
            if (solid < 1000 /*最小1000us*/)
            {
                solid = 1000;
            }

            if (solid > 100000) //truly max value ,下位机是32bit无符号整数，
            {
                solid = 10000;  //同下位机程序验证确认屏稳压大时建议客户采取不断电OE或者整体无缝拼接概念后来驱动该值设为10000，不然设大于等于10000值可能会出下参数异常。
            }

            return solid;
        }

        /// <summary>
        /// 获取校正数据完成后，分割时间,单位微秒
        /// </summary>
        /// <param name="card"></param>
        /// <returns></returns>
        public int GetCalibrationSolidTime(ReceiverCard card)
        {
            if (card == null)
            {
                return CalibrationSolidTime;
            }
            // The (n + 65535) / 65536 form rounds the size up to whole 64K units before scaling by
            // 380. For 256 x 256 held as integers, this gives 327679*380/65536 = 1899.
            var sdSolidTime = (float)(((card.VarData.Width * card.VarData.Height * 4) + 65535) *
                                      380 /*稳压时间us*/ / 65536); //单位除65535向上取整
            // For 256 x 256, 262144/256 = 1024 and halving gives 512, so the total is 2411 µs.
            var chipSolidTime = (float)(card.VarData.Width * card.VarData.Height * 4 / 256) / 2f;   //扫描板从参数ram转移数据到工作ram时间

            var allSolidTime = (int)(sdSolidTime + chipSolidTime);
            if (allSolidTime < 1000 /*最小1000us*/)
            {
                allSolidTime = 1000;
            }
            // Anything above 120000 is set to 10000, and anything below 1000 was already raised to
            // 1000.
            if (allSolidTime > 120000) //truly max value ,下位机是32bit无符号整数，
            {
                allSolidTime = 10000;
            }
            return allSolidTime;
        }

        /// <summary>
        /// 获取校正数据后获取RAM表相关状态码验证超时时间
        /// </summary>
        /// <param name="card"></param>
        /// <returns></returns>
        public int GetCalibrationSolidOverTime(ReceiverCard card)
        {
            if (card == null)
            {
                return CalibrationSolidOverTime;
            }
            // This uses the same round-up with a factor of 2000 instead of 380. For 256 x 256 it
            // gives 9999, and the chip term 1024*1.5 = 1536 brings the total to 11535.
            var sdSolidTime = (float)(((card.VarData.Width * card.VarData.Height * 4) + 65535) *
                                      2000 /*稳压时间us*/ / 65536); //单位除65535向上取整

            var chipSolidTime = (float)(card.VarData.Width * card.VarData.Height * 4 / 256) * 1.5f;   //扫描板从参数ram转移数据到工作ram时间

            var allSolidTime = (int)(sdSolidTime + chipSolidTime);

            if (allSolidTime < 1000 /*最小1000us*/)
            {
                allSolidTime = 1000;
            }

            // The cap here is 100000, again replaced by 10000.
            if (allSolidTime > 100000) //truly max value ,下位机是32bit无符号整数，
            {
                allSolidTime = 10000;
            }

            return allSolidTime;
        }

        /// <summary>
        /// 获取工厂区理论总时长,单位微秒
        /// </summary>
        /// <returns></returns>
        public int GetFactoryAreaTheoryTime(ReceiverCard card)
        {
            if (card == null)
            {
                return FactoryAreaTheoryTime;
            }
            // A null card falls back to FactoryAreaTheoryTime. For 256 x 256 with 3 bytes per
            // pixel, the round-up term is 262143*380/65536 = 1519 and the chip term is 768/2 =
            // 384. Adding the fixed 2300 gives 4203 µs.
            var initDriverChipSolidTime = 2300f/*驱动稳压后，加载完配置参数的时长us*/;
            var sdSolidTime = (float)(((card.VarData.Width * card.VarData.Height * 3) + 65535) *
                                      380 /*稳压时间us*/ / 65536); //单位除65535向上取整，分割套用稳压时间
            var chipSolidTime = (float)((card.VarData.Width * card.VarData.Height * 3) / 256 / 2);   //扫描板从参数ram转移数据到工作ram时间


            var allSolidTime = (int)(initDriverChipSolidTime + sdSolidTime + chipSolidTime);
            if (allSolidTime < 1000 /*最小1000us*/)
            {
                allSolidTime = 1000;
            }
            // The 1000 floor and the 120000 cap, replaced by 10000, apply here as they do in
            // GetCalibrationSolidTime.
            if (allSolidTime > 120000) //truly max value ,下位机是32bit无符号整数，
            {
                allSolidTime = 10000;
            }
            return allSolidTime;
        }
    }
}
