/*
 * Builds the temperature-calibration data for the scan boards and sends it as register packages
 * through GetPackage and SendPackage. SendThermal is the entry point. It reads the IsSendBigTable
 * switch from app settings and decompresses the calibration table. It resends that table only when
 * a flag forces it or the table differs from the copy cached in ConstValue.TempCalibrationData. It
 * then encodes the parameter block with SendDataToTemp or SendDataToTempFor3_0, sends it with a
 * 16-bit RAM table, and finishes with enable or disable writes chosen by CalcSuccess. SetSetp1 is
 * separate: it sends the chip's own blocks, then version-specific image packages, then
 * image-engine blocks.
 */
using Common.Log;
using Common.Params;
using Common.Public.Enums;
using ChipCommon.Factory;
using ChipCommon.Interfaces;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ScanBoard;
using Nova.DMLayer.Object.TemperatureCalibration;
using Nova.SampleFrameWork.Utilities;
using Nova.SILayer.CommunicationProtocol;
using Nova.SILayer.HardwareWrapper;
using PDLayer.Bin;
using ProtocalLibComomon;
using BRARARIO.ControllerMode.Equipment;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ScanBoardAccessor
{
    /// <summary>
    /// 协议中T1协议封装
    /// </summary>
    public partial class ProtocolLibV3Command : IParamCommand
    {
        /// <summary>
        /// 温度校正数据下发（温度预测数据之前已下发）
        /// </summary>
        /// <param name="isPublicD"></param>
        /// <param name="listEquip"></param>
        /// <param name="isBroad"></param>
        /// <param name="isSendData"></param>
        private void SendThermal(bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false, bool isSendData = true)
        {

            // With no new-style calibration info or no data in it, the method returns without
            // sending anything, not even the disable writes of the final else branch.
            if (card.TemperatureCalibrationInfoNew != null && card.TemperatureCalibrationInfoNew.Data != null)
            {

                #region Setp 4 设置温度预测表
                // This local starts as the card's object but is swapped for a fresh instance below
                // when CalcSuccess is false. Later reads through tempCaliInfo can therefore see
                // default values, while reads through card still see the original.
                var tempCaliInfo = card.TemperatureCalibrationInfoNew;

                #region 温度预测表解密

                // Only the exact setting value "1" turns the flag on; a missing key or any other
                // text turns it off. The flag is global state and is re-read on every call, so a
                // config change takes effect on the next send.
                if (!string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["IsSendBigTable"])
                      && System.Configuration.ConfigurationManager.AppSettings["IsSendBigTable"] == "1")
                {
                    Common.Params.ConstValue.IsSendBigTable = true;
                }
                else
                {
                    Common.Params.ConstValue.IsSendBigTable = false;
                }


                #region 判断温度预测表跟上一次的数据是否一致，一致的话不再发送
                // Only the first entry of the decompressed collection is used anywhere below.
                var tempData = ZipUtils.DecompressionData(tempCaliInfo.Data, null, null);
                // isEvenEquals is true only when there is at least one entry and its bytes match
                // the cached table. An empty result therefore counts as "changed".
                var isEvenEquals = tempData.Count > 0 && Helper.ByteArraysEqual(tempData.ElementAt(0).Value, ConstValue.TempCalibrationData);
                if (tempData.Count > 0 && !isEvenEquals)
                {
                    // The cache is updated before sending, so a second call with the same table
                    // finds a match and can skip the large write.
                    ConstValue.TempCalibrationData = tempData.ElementAt(0).Value;
                }
                #endregion

                // The double negation reduces to IsFirstSendBigTable || IsSendBigTable ||
                // !isEvenEquals. The table goes out when either flag is set or the data changed.
                // IsFirstSendBigTable is only read here, never cleared. An empty table still
                // passes this test and sends just the two bracketing writes.
                if (!(!ConstValue.IsFirstSendBigTable && !ConstValue.IsSendBigTable) || !isEvenEquals)
                {
                    SendPackage(GetPackage(new byte[1] { 0x05 }, 0x01000075, 10), isPublicD, listEquip, isBroad);
                    if (tempData.Count > 0)
                    {
                        // The raw decompressed bytes go to address 0x2C000000 unchanged. The
                        // follow-up single-byte write uses its own timing arguments and is skipped
                        // together with the table when the collection is empty.
                        SendPackage(GetPackage(tempData.ElementAt(0).Value, 0x2C000000), isPublicD, listEquip, isBroad);
                        SendPackage(GetPackage(new byte[1], 0x010000F0, 300, 0x6A4, 0x3E8), isPublicD, listEquip, isBroad);

                    }
                    // new byte[1] is one zero byte; this closes the bracket opened with 0x05
                    // above.
                    SendPackage(GetPackage(new byte[1], 0x01000075, 10), isPublicD, listEquip, isBroad);
                }

                #endregion

                //下发完温度表之后再次下发校正参数
                if (!card.TemperatureCalibrationInfoNew.CalcSuccess)         //温度校正清空
                {
                    // When the calculation failed, a fresh object replaces the data, so the
                    // parameter block is built from default values rather than a failed result.
                    tempCaliInfo = new TemperatureCalibrationInfoNew();
                }
                // The cabinet-correct flags choose the layout. SendDataToTemp reads
                // correctionParm, while SendDataToTempFor3_0 reads fields on tempCaliInfo itself
                // and produces a fixed 81-byte block. The clear flag comes from the card's
                // original CalcSuccess, not from the replacement object.
                var tempInfoData = (tempCaliInfo.correctionParm.IsCabinetCorrect || tempCaliInfo.correctionParm.IsCabinetCorrect3_1FromFile)
                    ? SendDataToTemp(tempCaliInfo, !card.TemperatureCalibrationInfoNew.CalcSuccess)
                    : SendDataToTempFor3_0(tempCaliInfo, !card.TemperatureCalibrationInfoNew.CalcSuccess);

                // The base value is 0x51 or 0x50. Bit 1 is then set or cleared below: with
                // IsSwitch true and low-gray correction enabled the byte becomes 0x53. With
                // low-gray correction off it stays 0x51, because 0xFD only clears bit 1, which is
                // already zero here.
                var tempBalanceSwitch = (byte)(tempCaliInfo.IsSwitch ? 0x51 : 0x50);

                var cc = card;

                // The null-conditional chain yields null when any link is missing, and == true
                // maps that to the clearing branch.
                if (cc?.ConstData?.CabinetConstructionInfo?.PropertySet?.FourthCorrectParameter?.LowGrayCorrectEn == true)
                {
                    tempBalanceSwitch = (byte)(0x02 | tempBalanceSwitch); //添加开关低灰补偿校正
                }
                else
                {
                    // Masking with 0xFD keeps every bit except bit 1.
                    tempBalanceSwitch = (byte)(0xFD & tempBalanceSwitch);
                }
                byte[] tempRData = new byte[512];


                // The limit is 0x100 entries, and each entry becomes 2 bytes, so a valid table
                // fills at most 512 bytes. A longer table is only logged, and the zero buffer is
                // sent in its place.
                if (tempCaliInfo.correctionParm.InDivisionLutRdData.Length > 0x100)
                {
                    LogHelper.WriteLog(new MsgInfo() { Caption = "文件内容错误", Content = "校正传入的温度预测数据长度大于0x200", ErrLevel = ErrLevel.Exception });
                }
                else
                {
                    // Each entry keeps only its low 16 bits, so 0x12345 becomes 0x2345.
                    // Buffer.BlockCopy then copies the ushorts in the machine's native byte order;
                    // on a little-endian host that gives 0x45, 0x23.
                    ushort[] ushortArray = tempCaliInfo.correctionParm.InDivisionLutRdData.Select(x => (ushort)(x & 0xFFFF)).ToArray();
                    tempRData = new byte[tempCaliInfo.correctionParm.InDivisionLutRdData.Length * 2];
                    // The buffer is resized to exactly twice the entry count. An empty array
                    // therefore sends zero bytes rather than 512.
                    Buffer.BlockCopy(ushortArray, 0, tempRData, 0, tempRData.Length);
                }

                // The parameter block must go out before the enable writes below, which act on the
                // values it configures.
                SendPackage(GetPackage(tempInfoData, ThirdGenerationAddressMappingScanBoard.TemperatureCalibrationInfoNewAddr, 0, 0, 0), isPublicD, listEquip, isBroad);
                //下发温度预测数据
                SendPackage(GetPackage(tempRData, ThirdGenerationAddressMappingScanBoard.TemperatureCalibrationInfoNewRamAddr, 0, 0, 0), isPublicD, listEquip, isBroad);

                // The branch reads the card's original CalcSuccess, so a failed calculation always
                // ends in the else-if or else path, even though tempCaliInfo was replaced.
                if (card.TemperatureCalibrationInfoNew.CalcSuccess)
                {
                    SendPackage(GetPackage(new byte[] { (byte)tempCaliInfo.BlendMode }, 0x06000353, 0, 0, 0), isPublicD, listEquip, isBroad);
                    SendPackage(GetPackage(new byte[] { 0x05 }, 0x0600034E, 0, 0, 0), isPublicD, listEquip, isBroad);
                    if (isSendData)
                    {
                        // The second byte carries ThermaCalBlendPara only when IsPullRod is set;
                        // otherwise it is zero. This two-byte write is suppressed entirely when
                        // isSendData is false.
                        SendPackage(GetPackage(new byte[] { tempBalanceSwitch, tempCaliInfo.IsPullRod ? tempCaliInfo.ThermaCalBlendPara : (byte)0x00 }, 0x020001F9, 100), isPublicD, listEquip, isBroad);
                    }
                }

                else if (null != card.TempCalibrationInfo?.Data && card.TempCalibrationInfo.Data.Length > 0 && !string.IsNullOrEmpty(card.TempCalibrationInfo?.FileName))
                {
                    // This path needs the older TempCalibrationInfo to have both non-empty data
                    // and a file name. It writes 0x05 to the same register the success path uses,
                    // then overwrites the start of the parameter block address with the single
                    // byte 0xC0.
                    SendPackage(GetPackage(new byte[] { 0x05 }, 0x0600034E, 0, 0, 0), isPublicD, listEquip, isBroad);//开启温度预测表
                    SendPackage(GetPackage(new byte[] { 0xC0 }, ThirdGenerationAddressMappingScanBoard.TemperatureCalibrationInfoNewAddr, 0, 0, 0), isPublicD, listEquip, isBroad);//当数据为0xC0时，提示使用默认温度校准系数
                }
                else
                {
                    // Neither new nor old calibration data applies. Both registers set in the
                    // success path are zeroed, and the switch byte goes out with a zero second
                    // byte.
                    SendPackage(GetPackage(new byte[] { 0x00 }, 0x0600034E, 0, 0, 0), isPublicD, listEquip, isBroad);//关闭温度预测表
                    SendPackage(GetPackage(new byte[] { 0x00 }, 0x06000353, 0, 0, 0), isPublicD, listEquip, isBroad);
                    if (isSendData)
                    {
                        SendPackage(GetPackage(new byte[] { tempBalanceSwitch, 0x00 }, 0x020001F9, 100), isPublicD, listEquip, isBroad);
                    }
                }
                #endregion 
            }
        }
        /// <summary>
        /// 设置温度预测参数
        /// </summary>
        /// <param name="tempCaliInfo"></param>
        /// <param name="IsClear"></param>
        /// <returns></returns>
        private byte[] SendDataToTemp(TemperatureCalibrationInfoNew tempCaliInfo, bool IsClear = false)
        {
            // The receiver card is taken from the shared singleton. Its first chip must exist and
            // implement IChipCommon, or the cast below throws.
            ReceiverCard ReceivList = CommonConstValue.Instance.ReceiverCardInstance;
            //校正参数   一位序号+84  84        
            byte[] tempInfoData = new byte[ThirdGenerationAddressMappingScanBoard.TemperatureCalibrationInfoNewOccupancy];

            // Clearing forces mode byte 0xC8 whatever BlendMode is. Otherwise, a BlendMode other
            // than 0, 1 or 2 leaves byte 0 at zero.
            if (IsClear)
            {
                tempInfoData[0] = 0xC8;
            }
            else
            {
                if (tempCaliInfo.BlendMode == 0)
                {
                    //用8.8.8饱和截位 混合0 
                    tempInfoData[0] = 0xC8;
                }
                if (tempCaliInfo.BlendMode == 2)
                {
                    //用第四代截位方式12-12-10饱和截位+多点，混合2 与混合0功能是一样的，只是表格修改之后需要按此混合发送
                    tempInfoData[0] = 0x8A;
                }
                if (tempCaliInfo.BlendMode == 1)
                {
                    //16-16-16饱和截位+多点 混合1
                    tempInfoData[0] = 0x88;
                }
            }

            // Only the Default frequency version derives bytes 1–2 from the chip. Every other
            // version sends the fixed pair 0x78, 0x00. This uses FrequencyDefaults[0], whereas
            // SetSetp1 uses SelectIndex.
            if (((IChipCommon)ReceivList.ChipList[0]).ChipPlugin.VsFreqVersion == FreVerionEnum.Default)
            {
                var fixedValueVO = (((IChipCommon)ReceivList.ChipList[0]).FrequencyDefaults[0].FixedValue * 2);

                // The doubled value is cast to int, so any fraction is dropped, then stored
                // little-endian. For example, FixedValue 300 gives 600 = 0x0258, stored as 0x58,
                // 0x02.
                tempInfoData[1] = (byte)((int)fixedValueVO & 0xFF);
                tempInfoData[2] = (byte)((int)fixedValueVO >> 8 & 0xFF);
            }
            else
            {
                tempInfoData[1] = 0x78;
                tempInfoData[2] = 0x00;
            }



            // The width bits fill the low nibble and the height bits the high nibble: width 2 and
            // height 4 give 0x42. The width must fit in 4 bits or it spills into the height
            // nibble.
            tempInfoData[3] = (byte)(
                tempCaliInfo.correctionParm.InStaWidthBit  //比例区域缩放比特	3.13 如果按照新版后台 四位取值范围为1,2,4,0x8    按照老版本专业修正系数根据区域大小固定值判断 1.25为0.125，2.5为0.25，5为0.4，10为0.63，20为0.8 
            | tempCaliInfo.correctionParm.InStaHeightBit << 0X04  //比例区域缩放比特	3.13
            );
            // Every 16-bit field from here on is stored low byte first at the lower index. For
            // example, 0x0123 becomes 0x23 then 0x01.
            tempInfoData[4] = (byte)((uint)tempCaliInfo.correctionParm.InScaleRatio & 0xFF);
            tempInfoData[5] = (byte)((uint)tempCaliInfo.correctionParm.InScaleRatio >> 8 & 0xFF);
            tempInfoData[6] = (byte)tempCaliInfo.InMaxDiff; //整体分区缩放参数查表法应用：每个温度区域粗调中心矩阵的最大相差值

            //主动变色平衡PC下面计算好发下来，并且固定不变 -----新循环模式代码中计算
            tempInfoData[7] = (byte)((uint)tempCaliInfo.correctionParm.InHeatBalanceParaR & 0xFF);
            tempInfoData[8] = (byte)((uint)tempCaliInfo.correctionParm.InHeatBalanceParaR >> 8 & 0xFF);
            tempInfoData[9] = (byte)((uint)tempCaliInfo.correctionParm.InHeatBalanceParaG & 0xFF);
            tempInfoData[10] = (byte)((uint)tempCaliInfo.correctionParm.InHeatBalanceParaG >> 8 & 0xFF);
            tempInfoData[11] = (byte)((uint)tempCaliInfo.correctionParm.InHeatBalanceParaB & 0xFF);
            tempInfoData[12] = (byte)((uint)tempCaliInfo.correctionParm.InHeatBalanceParaB >> 8 & 0xFF);

            tempInfoData[13] = (byte)((uint)tempCaliInfo.correctionParm.InTempChangeRate0 & 0xFF); //当调节系数跳变值，状态0的温度变化所对应的乘的值
            tempInfoData[14] = (byte)((uint)tempCaliInfo.correctionParm.InTempChangeRate0 >> 8 & 0xFF);
            tempInfoData[15] = (byte)((uint)tempCaliInfo.correctionParm.InTempChangeRate1 & 0xFF); //当调节系数跳变值，状态1的温度变化所对应的乘的值
            tempInfoData[16] = (byte)((uint)tempCaliInfo.correctionParm.InTempChangeRate1 >> 8 & 0xFF);
            tempInfoData[17] = (byte)((uint)tempCaliInfo.correctionParm.InTempChangeRate2 & 0xFF); //当调节系数跳变值，状态2的温度变化所对应的乘的值
            tempInfoData[18] = (byte)((uint)tempCaliInfo.correctionParm.InTempChangeRate2 >> 8 & 0xFF);
            tempInfoData[19] = (byte)((uint)tempCaliInfo.correctionParm.InTempChangeRate3 & 0xFF); //当调节系数跳变值，状态3的温度变化所对应的乘的值
            tempInfoData[20] = (byte)((uint)tempCaliInfo.correctionParm.InTempChangeRate3 >> 8 & 0xFF);
            tempInfoData[21] = (byte)tempCaliInfo.correctionParm.InTempChangeRateBitbase;//变化率基本值呢是n次方比如2的4次方等于16

            tempInfoData[22] = (byte)((uint)tempCaliInfo.correctionParm.InDeltaTempPara & 0xFF);
            tempInfoData[23] = (byte)((uint)tempCaliInfo.correctionParm.InDeltaTempPara >> 8 & 0xFF);
            tempInfoData[24] = (byte)((uint)tempCaliInfo.correctionParm.InTempChangeRatePoit & 0xFF);
            tempInfoData[25] = (byte)((uint)tempCaliInfo.correctionParm.InTempChangeRatePoit >> 8 & 0xFF);
            // The index here is the constant SCANCBB_RAMTABLE_COUNT rather than a literal, so this
            // byte's position depends on that constant.
            tempInfoData[SCANCBB_RAMTABLE_COUNT] = (byte)tempCaliInfo.InAplVarMin;//APL最小变动量（小于这个变动量，就不再调节Trem）
            tempInfoData[27] = (byte)((uint)tempCaliInfo.InTempIncManualSet & 0xFF); //可调最大温度常数
            tempInfoData[28] = (byte)((uint)tempCaliInfo.InTempIncManualSet >> 8 & 0xFF);

            tempInfoData[29] = 0x08;//色温关闭，预留用于色温最大值

            tempInfoData[30] = (byte)((uint)tempCaliInfo.correctionParm.InHeatBalanceTempBase & 0xFF);
            tempInfoData[31] = (byte)((uint)tempCaliInfo.correctionParm.InHeatBalanceTempBase >> 8 & 0xFF);

            // Byte 43 is written ahead of bytes 32–39 but pairs with byte 44 below. Bytes 40–42
            // and 57–61 are never assigned and stay zero.
            tempInfoData[43] = (byte)(tempCaliInfo.correctionParm.InLumLossRatioByTempR & 0xFF);// apl和N1对应的衰减系数

            tempInfoData[32] = (byte)((uint)tempCaliInfo.correctionParm.InAmbTempCompCoefDataR & 0xFF); //环境温度补偿系数
            tempInfoData[33] = (byte)((uint)tempCaliInfo.correctionParm.InAmbTempCompCoefDataR >> 8 & 0xFF);
            tempInfoData[34] = (byte)((uint)tempCaliInfo.correctionParm.InAmbTempCompCoefDataG & 0xFF);
            tempInfoData[35] = (byte)((uint)tempCaliInfo.correctionParm.InAmbTempCompCoefDataG >> 8 & 0xFF);
            tempInfoData[36] = (byte)((uint)tempCaliInfo.correctionParm.InAmbTempCompCoefDataB & 0xFF);
            tempInfoData[37] = (byte)((uint)tempCaliInfo.correctionParm.InAmbTempCompCoefDataB >> 8 & 0xFF);
            tempInfoData[38] = (byte)((uint)tempCaliInfo.correctionParm.InAmbLossRatio & 0xFF);
            tempInfoData[39] = (byte)((uint)tempCaliInfo.correctionParm.InAmbLossRatio >> 8 & 0xFF);

            // The R, G and B luminance-loss-by-temperature values occupy consecutive pairs 43–48.
            tempInfoData[44] = (byte)((uint)tempCaliInfo.correctionParm.InLumLossRatioByTempR >> 8 & 0xFF);// apl和N1对应的衰减系数
            tempInfoData[45] = (byte)(tempCaliInfo.correctionParm.InLumLossRatioByTempG & 0xFF);
            tempInfoData[46] = (byte)((uint)tempCaliInfo.correctionParm.InLumLossRatioByTempG >> 8 & 0xFF);
            tempInfoData[47] = (byte)(tempCaliInfo.correctionParm.InLumLossRatioByTempB & 0xFF);
            tempInfoData[48] = (byte)((uint)tempCaliInfo.correctionParm.InLumLossRatioByTempB >> 8 & 0xFF);

            tempInfoData[49] = (byte)(tempCaliInfo.correctionParm.InLumColorCompCoefDataR & 0xFF); //一级衰减值
            tempInfoData[50] = (byte)((uint)tempCaliInfo.correctionParm.InLumColorCompCoefDataR >> 8 & 0xFF);
            tempInfoData[51] = (byte)(tempCaliInfo.correctionParm.InLumColorCompCoefDataG & 0xFF);
            tempInfoData[52] = (byte)((uint)tempCaliInfo.correctionParm.InLumColorCompCoefDataG >> 8 & 0xFF);
            tempInfoData[53] = (byte)(tempCaliInfo.correctionParm.InLumColorCompCoefDataB & 0xFF);
            tempInfoData[54] = (byte)((uint)tempCaliInfo.correctionParm.InLumColorCompCoefDataB >> 8 & 0xFF);
            tempInfoData[55] = (byte)(tempCaliInfo.correctionParm.InLumLossRatioR & 0xFF);  //二级衰减值
            tempInfoData[56] = (byte)((uint)tempCaliInfo.correctionParm.InLumLossRatioR >> 8 & 0xFF);


            tempInfoData[70] = (byte)(tempCaliInfo.correctionParm.InLumLossRatioG & 0xFF);    //三级衰减值
            tempInfoData[71] = (byte)((uint)tempCaliInfo.correctionParm.InLumLossRatioG >> 8 & 0xFF);
            tempInfoData[72] = (byte)(tempCaliInfo.correctionParm.InLumLossRatioB & 0xFF);
            tempInfoData[73] = (byte)((uint)tempCaliInfo.correctionParm.InLumLossRatioB >> 8 & 0xFF);

            tempInfoData[80] = 0x55;
            tempInfoData[81] = (byte)tempCaliInfo.correctionParm.InAmbTemp; //教学室内环境温度18-25°

            tempInfoData[82] = (byte)(tempCaliInfo.correctionParm.InHeatBalanceRecTemp & 0xFF);  //接收板温度
            tempInfoData[83] = (byte)((uint)tempCaliInfo.correctionParm.InHeatBalanceRecTemp >> 8 & 0xFF);
            tempInfoData[84] = (byte)(tempCaliInfo.correctionParm.InHeatBalanceCabinetTmp & 0xFF); //12-bit rgb 数据  4095    
            tempInfoData[85] = (byte)((uint)tempCaliInfo.correctionParm.InHeatBalanceCabinetTmp >> 8 & 0xFF);

            // Bytes 74–79 carry the per-channel correction values only when not clearing.
            if (!IsClear)
            {
                tempInfoData[74] = (byte)(tempCaliInfo.correctionParm.InCorrectParaR & 0xFF);
                tempInfoData[75] = (byte)((uint)tempCaliInfo.correctionParm.InCorrectParaR >> 8 & 0xFF);
                tempInfoData[76] = (byte)(tempCaliInfo.correctionParm.InCorrectParaG & 0xFF);
                tempInfoData[77] = (byte)((uint)tempCaliInfo.correctionParm.InCorrectParaG >> 8 & 0xFF);
                tempInfoData[78] = (byte)(tempCaliInfo.correctionParm.InCorrectParaB & 0xFF);
                tempInfoData[79] = (byte)((uint)tempCaliInfo.correctionParm.InCorrectParaB >> 8 & 0xFF);
            }
            else
            {
                // Each channel gets 0x00, 0x08, which read little-endian is 0x0800.
                tempInfoData[74] = 0x00;//5.3 R和5.3 G以及5.3 B至，必须全部写上8.8a
                tempInfoData[75] = 0x08;
                tempInfoData[76] = 0x00;
                tempInfoData[77] = 0x08;
                tempInfoData[78] = 0x00;
                tempInfoData[79] = 0x08;

            }

            //截位后的平衡系数再发一次
            tempInfoData[62] = tempInfoData[7];
            // These copies must stay after bytes 7–12 are filled; moving them earlier would copy
            // zeros.
            tempInfoData[63] = tempInfoData[8];
            tempInfoData[64] = tempInfoData[9];
            tempInfoData[65] = tempInfoData[10];
            tempInfoData[66] = tempInfoData[11];
            tempInfoData[67] = tempInfoData[12];



            // InCfgFixedTbase is shifted before masking, so only its bits 8–15 reach byte 69.
            tempInfoData[68] = (byte)(tempCaliInfo.correctionParm.InCfgFixedTbase & 0xFF);//平衡系数
            tempInfoData[69] = (byte)((tempCaliInfo.correctionParm.InCfgFixedTbase >> 8) & 0xFF);
            // The returned array has the length of TemperatureCalibrationInfoNewOccupancy, and any
            // byte not assigned above is zero.
            return tempInfoData;
        }

        /// <summary>
        /// 设置温度预测参数
        /// </summary>
        /// <param name="tempCaliInfo"></param>
        /// <param name="IsClear"></param>
        /// <returns></returns>
        private byte[] SendDataToTempFor3_0(TemperatureCalibrationInfoNew tempCaliInfo, bool IsClear = false)
        {
            // This layout is fixed at 81 bytes, indices 0–80. It has no ambient-temperature or
            // board-temperature bytes after 80, and bytes 32–39 stay zero.
            byte[] tempInfoData = new byte[81];

            // There is no clear override here: byte 0 depends only on BlendMode, and any value
            // other than 0, 1 or 2 leaves it zero.
            if (tempCaliInfo.BlendMode == 0)
            {
                //用8.8.8饱和截位 混合0 
                tempInfoData[0] = 0xC8;
            }
            if (tempCaliInfo.BlendMode == 2)
            {
                //用第四代截位方式12-12-10饱和截位+多点，混合2 与混合0功能是一样的，只是表格修改之后需要按此混合发送
                tempInfoData[0] = 0x8A;
            }
            if (tempCaliInfo.BlendMode == 1)
            {
                //16-16-16饱和截位+多点 混合1
                tempInfoData[0] = 0x88;
            }

            // Bytes 1–2 come from the instance field FixValue when it is positive; zero or
            // negative falls back to 0x78, 0x00.
            if (FixValue > 0)
            {
                tempInfoData[1] = (byte)((uint)FixValue & 0xFF);
                tempInfoData[2] = (byte)((uint)FixValue >> 8 & 0xFF);
            }
            else
            {
                tempInfoData[1] = 0x78;
                tempInfoData[2] = 0x00;
            }

            // The nibble packing matches the other encoder, but the values come from tempCaliInfo
            // directly, not from correctionParm.
            tempInfoData[3] = (byte)(
                tempCaliInfo.InStaWidthBit  //比例区域缩放比特	3.13 如果按照新版后台 四位取值范围为1,2,4,0x8    按照老版本专业修正系数根据区域大小固定值判断 1.25为0.125，2.5为0.25，5为0.4，10为0.63，20为0.8 
            | tempCaliInfo.InStaHeightBit << 0X04  //比例区域缩放比特	3.13
            );
            tempInfoData[4] = (byte)((uint)tempCaliInfo.InScaleRatio & 0xFF);
            tempInfoData[5] = (byte)((uint)tempCaliInfo.InScaleRatio >> 8 & 0xFF);
            tempInfoData[6] = (byte)tempCaliInfo.InMaxDiff; //整体分区缩放参数查表法应用：每个温度区域粗调中心矩阵的最大相差值

            //主动变色平衡PC下面计算好发下来，并且固定不变 -----新循环模式代码中计算
            tempInfoData[7] = (byte)((uint)tempCaliInfo.InHeatBalanceParaR & 0xFF);
            tempInfoData[8] = (byte)((uint)tempCaliInfo.InHeatBalanceParaR >> 8 & 0xFF);
            tempInfoData[9] = (byte)((uint)tempCaliInfo.InHeatBalanceParaG & 0xFF);
            tempInfoData[10] = (byte)((uint)tempCaliInfo.InHeatBalanceParaG >> 8 & 0xFF);
            tempInfoData[11] = (byte)((uint)tempCaliInfo.InHeatBalanceParaB & 0xFF);
            tempInfoData[12] = (byte)((uint)tempCaliInfo.InHeatBalanceParaB >> 8 & 0xFF);

            tempInfoData[13] = (byte)((uint)tempCaliInfo.InTempChangeRate0 & 0xFF); //当调节系数跳变值，状态0的温度变化所对应的乘的值
            tempInfoData[14] = (byte)((uint)tempCaliInfo.InTempChangeRate0 >> 8 & 0xFF);
            tempInfoData[15] = (byte)((uint)tempCaliInfo.InTempChangeRate1 & 0xFF); //当调节系数跳变值，状态1的温度变化所对应的乘的值
            tempInfoData[16] = (byte)((uint)tempCaliInfo.InTempChangeRate1 >> 8 & 0xFF);
            tempInfoData[17] = (byte)((uint)tempCaliInfo.InTempChangeRate2 & 0xFF); //当调节系数跳变值，状态2的温度变化所对应的乘的值
            tempInfoData[18] = (byte)((uint)tempCaliInfo.InTempChangeRate2 >> 8 & 0xFF);
            tempInfoData[19] = (byte)((uint)tempCaliInfo.InTempChangeRate3 & 0xFF); //当调节系数跳变值，状态3的温度变化所对应的乘的值
            tempInfoData[20] = (byte)((uint)tempCaliInfo.InTempChangeRate3 >> 8 & 0xFF);
            tempInfoData[21] = (byte)tempCaliInfo.InTempChangeRateBitbase;//变化率基本值呢是n次方比如2的4次方等于16

            tempInfoData[22] = (byte)((uint)tempCaliInfo.InDeltaTempPara & 0xFF);
            tempInfoData[23] = (byte)((uint)tempCaliInfo.InDeltaTempPara >> 8 & 0xFF);
            tempInfoData[24] = (byte)((uint)tempCaliInfo.InTempChangeRatePoit & 0xFF);
            tempInfoData[25] = (byte)((uint)tempCaliInfo.InTempChangeRatePoit >> 8 & 0xFF);
            tempInfoData[SCANCBB_RAMTABLE_COUNT] = (byte)tempCaliInfo.InAplVarMin;//APL最小变动量（小于这个变动量，就不再调节Trem）
            tempInfoData[27] = (byte)((uint)tempCaliInfo.InTempIncManualSet & 0xFF); //可调最大温度常数
            tempInfoData[28] = (byte)((uint)tempCaliInfo.InTempIncManualSet >> 8 & 0xFF);

            tempInfoData[29] = 0x08;//色温关闭，预留用于色温最大值

            tempInfoData[30] = (byte)((uint)tempCaliInfo.InHeatBalanceTempBase & 0xFF);
            tempInfoData[31] = (byte)((uint)tempCaliInfo.InHeatBalanceTempBase >> 8 & 0xFF);
            
            tempInfoData[43] = (byte)(tempCaliInfo.InLumLossRatioByTempR & 0xFF);// apl和N1对应的衰减系数
            
            tempInfoData[44] = (byte)((uint)tempCaliInfo.InLumLossRatioByTempR >> 8 & 0xFF);// apl和N1对应的衰减系数
            tempInfoData[45] = (byte)(tempCaliInfo.InLumLossRatioByTempG & 0xFF);
            tempInfoData[46] = (byte)((uint)tempCaliInfo.InLumLossRatioByTempG >> 8 & 0xFF);
            tempInfoData[47] = (byte)(tempCaliInfo.InLumLossRatioByTempB & 0xFF);
            tempInfoData[48] = (byte)((uint)tempCaliInfo.InLumLossRatioByTempB >> 8 & 0xFF);

            tempInfoData[49] = (byte)(tempCaliInfo.InLumColorCompCoefDataR & 0xFF); //一级衰减值
            tempInfoData[50] = (byte)((uint)tempCaliInfo.InLumColorCompCoefDataR >> 8 & 0xFF);
            tempInfoData[51] = (byte)(tempCaliInfo.InLumColorCompCoefDataG & 0xFF);
            tempInfoData[52] = (byte)((uint)tempCaliInfo.InLumColorCompCoefDataG >> 8 & 0xFF);
            tempInfoData[53] = (byte)(tempCaliInfo.InLumColorCompCoefDataB & 0xFF);
            tempInfoData[54] = (byte)((uint)tempCaliInfo.InLumColorCompCoefDataB >> 8 & 0xFF);
            tempInfoData[55] = (byte)(tempCaliInfo.InLumLossRatio_R & 0xFF);  //二级衰减值
            tempInfoData[56] = (byte)((uint)tempCaliInfo.InLumLossRatio_R >> 8 & 0xFF);


            tempInfoData[70] = (byte)(tempCaliInfo.InLumLossRatio_G & 0xFF);    //三级衰减值
            tempInfoData[71] = (byte)((uint)tempCaliInfo.InLumLossRatio_G >> 8 & 0xFF);
            tempInfoData[72] = (byte)(tempCaliInfo.InLumLossRatio_B & 0xFF);
            tempInfoData[73] = (byte)((uint)tempCaliInfo.InLumLossRatio_B >> 8 & 0xFF);

            tempInfoData[80] = 0x55;

            // This choice depends on tempCaliInfo.CalcSuccess, not the IsClear argument. On
            // success, bytes 74–79 repeat the same R, G and B loss ratios already written at 55–56
            // and 70–73.
            if (tempCaliInfo.CalcSuccess)
            {
                var tempValueR = tempCaliInfo.InLumLossRatio_R;
                var tempValueG = tempCaliInfo.InLumLossRatio_G;
                var tempValueB = tempCaliInfo.InLumLossRatio_B;
                tempInfoData[74] = (byte)(tempValueR & 0xFF);
                tempInfoData[75] = (byte)((uint)tempValueR >> 8 & 0xFF);
                tempInfoData[76] = (byte)(tempValueG & 0xFF);
                tempInfoData[77] = (byte)((uint)tempValueG >> 8 & 0xFF);
                tempInfoData[78] = (byte)(tempValueB & 0xFF);
                tempInfoData[79] = (byte)((uint)tempValueB >> 8 & 0xFF);
            }
            else
            {
                tempInfoData[74] = 0x00;//5.3 R和5.3 G以及5.3 B至，必须全部写上8.8a
                tempInfoData[75] = 0x08;
                tempInfoData[76] = 0x00;
                tempInfoData[77] = 0x08;
                tempInfoData[78] = 0x00;
                tempInfoData[79] = 0x08;

            }


            //截位后的平衡系数再发一次
            tempInfoData[62] = tempInfoData[7];
            // Same duplication as in the other encoder: it must follow the writes to bytes 7–12.
            tempInfoData[63] = tempInfoData[8];
            tempInfoData[64] = tempInfoData[9];
            tempInfoData[65] = tempInfoData[10];
            tempInfoData[66] = tempInfoData[11];
            tempInfoData[67] = tempInfoData[12];

            tempInfoData[68] = (byte)(tempCaliInfo.InCfgFixedTbase & 0xFF);//平衡系数
            tempInfoData[69] = (byte)((tempCaliInfo.InCfgFixedTbase >> 8) & 0xFF);


            return tempInfoData;
        }

        /// <summary>
        /// 发送工程模式参数及色彩平衡参数
        /// </summary>
        /// <param name="chip"></param>
        /// <param name="chip2"></param>
        /// <param name="isPublicD"></param>
        /// <param name="listEquip"></param>
        /// <param name="isBroad"></param>
        private void SetSetp1(IChipCommon chip, ICommunication2 chip2, bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            // With no communication object, nothing is sent. When chip2 is non-null, chip is
            // dereferenced without a check and must not be null.
            if (chip2 != null)
            {
                // The list from chip2 is sent first, in order. The version-specific packages below
                // receive the same list as input.
                List<Block> listSegment = chip2.GetPackages<Block>();
                //设置工程模式或者亮度
                for (int i = 0; listSegment != null && i < listSegment.Count; i++)//92 84或81  82
                {
                    // Null entries are skipped individually, and the loop condition also tolerates
                    // a null list.
                    if (listSegment[i] != null)
                    {
                        SendPackage(GetPackage(listSegment[i].Data, listSegment[i].RegisterAddr, listSegment[i].SleepTime, listSegment[i].OverTime, listSegment[i].AfterOverTime), isPublicD, listEquip, isBroad);
                    }
                }

                // At most one version-specific builder runs. A version not named here, such as
                // Default, sends no extra image packages.
                if (chip.ChipPlugin.VsFreqVersion == FreVerionEnum.New)
                {
                    GetImagePackageV3(listSegment, chip, chip2, isPublicD, listEquip, isBroad);
                }
                else if (chip.ChipPlugin.VsFreqVersion == FreVerionEnum.Old)
                {
                    GetImagePackageV2(listSegment, chip, chip2, isPublicD, listEquip, isBroad);//设置LPWM//使用第二套参数 2213 v无闪 芯片初始化，添加版本判断
                }
                else if (chip.ChipPlugin.VsFreqVersion == FreVerionEnum.Engine2_0 || chip.ChipPlugin.VsFreqVersion == FreVerionEnum.Engine2_1)
                {
                    GetImagePackageV2_1(listSegment, isPublicD, listEquip, isBroad);//设置LPWM//使用第二套参数 2213 v无闪 芯片初始化，添加版本判断
                }

                // The image-engine blocks always go last and use the chip's currently selected
                // frequency default. A null result is skipped by the loop condition.
                var targetPack = ImageEngineHelper.GetImageEnginePackage<PDLayer.Bin.Block>(CommonConstValue.Instance.ReceiverCardInstance, chip.FrequencyDefaults[chip.SelectIndex]);
                for (int i = 0; targetPack != null && i < targetPack.Count; i++)//92 84或81  82
                {
                    SendPackage(GetPackage(targetPack[i].Data, targetPack[i].RegisterAddr, targetPack[i].SleepTime, targetPack[i].OverTime, targetPack[i].AfterOverTime), isPublicD, listEquip, isBroad);
                }

            }

        }
    }
}
