/*
 * Builds scan-board parameter data for the current card and sends it through the protocol's
 * package helpers: gamma tables, an auto refresh-rate block, the NcpSpace sections and the module
 * flash layout. SendGammaInfo takes one of three table sources, chosen by feature flags. The
 * high-bit-depth path serializes its table through FormateVonversion and GammaT and returns there.
 * The other paths write the table to the card's R, G and B gamma info, store the gamma value and
 * then send a one-byte gamma code. The methods share the instance fields card, NewGammaParam,
 * binPackAge and isSaveFile, so they depend on which mode index is selected on the card.
 */
using Common.ImageQuality;
using Common.ImageQuality.CommonData;
using Common.ImageQuality.Helper;
using Common.Log;
using Common.Params;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ChipManager;
using Nova.SampleFrameWork.Common;
using Nova.SampleFrameWork.Utilities;
using ScanBoardAccessor.Opration;
using Singleton;
using BRARARIO.ControllerMode;
using BRARARIO.ControllerMode.Equipment;
using ProtocalLibComomon;
using System;
using System.Collections.Generic;
using System.Linq;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.DisplayParam;
using Nova.DMLayer.Object.ModuleFlash;
using ThirdGenProtocolLib;
using ThirdGenProtocolLib.Common;

namespace ScanBoardAccessor
{
    public partial class ProtocolLibV3Command : IParamCommand
    {
        /// <summary>
        /// Returns NoSupport when the target is not a cabinet or no table can be built. It returns
        /// ExcuteError when any step throws. Otherwise it returns the result of the last send.
        /// </summary>
        private PackageResult SendGammaInfo(Double gammaValue, bool inCabinet, int clientTimeout = 30000)
        {
            PackageResult packageRet;
            try
            {
                if (!inCabinet)
                {
                    return PackageResult.NoSupport;
                }
                // The high-bit-depth path ignores gammaValue. It returns before the stored gamma
                // value and the one-byte gamma code at the end of the method are touched.
                if (ConstFunctionList.Instance.IsSupportHighBitDepth)
                {
                    // These defaults are used when no model parameters match the selected chip
                    // mode.
                    double gammaLumRatio = 0.0625;
                    int grayNumber = 0;
                    List<Tuple<string, ModelCommonParam>> lst = new List<Tuple<string, ModelCommonParam>>();
                    ScanBoardAccessor.Opration.ImageQuiltyHelper.GetModelCommonParams(card, ref lst);
                    // ElementAtOrDefault gives null when SelectChipModelIndex is out of range, so
                    // no entry matches and the defaults are kept.
                    var imageTemp = lst.FirstOrDefault(f => f.Item1 == card.Modes.ElementAtOrDefault(card.SelectChipModelIndex));
                    if (imageTemp != null)
                    {
                        gammaLumRatio = Common.Params.ImageEngineConverter.ConvertLowGraySetToValue(imageTemp.Item2.GrayCoefficient);
                        grayNumber = imageTemp.Item2.GrayNumber;
                    }
                    var gammaTable = TBSGamma.GammaCommon.Instance.GetGammaTable(gammaLumRatio, grayNumber);
                    var package = FormateVonversion(gammaTable);
                    if (package == null)
                    {
                        return PackageResult.NoSupport;
                    }
                    // In save-file mode the packages are appended to the shared binPackAge list,
                    // and the whole accumulated list is sent, including anything added earlier.
                    if (!isSaveFile)
                    {
                        return dataAccessor.SendBinData(package.ToBinPackage());
                    } else
                    {
                        foreach (PackageRequestV3 item in package)
                        {
                            binPackAge.Add(item);
                        }
                        return dataAccessor.SendBinData(binPackAge.ToBinPackage());
                    }
                }
                // Rounding to two decimals lets the code that builds the one-byte code at the end
                // treat the value as whole hundredths.
                gammaValue = Math.Round(gammaValue, 2);
                if (false == ON_OFF_State.Instance.IsXbitEN) 
                {
                    if (ON_OFF_State.Instance.Bit18Switch && Common.Params.ConstFunctionList.Instance.IsSupport18BitV2)
                    {
                        // The return value of this call is not kept. Control still reaches the
                        // gamma code at the end of the method.
                        Set18BitV2GammaTable(card, true, null, false, clientTimeout);
                    }
                    else
                    {
                        GammaInfo gammaInfo = ScanBoardAccessor.Opration.GammaOperate.GettGammaTable(card, gammaValue, default(SourceBitDepth),
                            ON_OFF_State.Instance.IsXbitEN, card.VarData.DisplayParam.GammaLumRatio);
                        // All three channels get the same GammaInfo instance, so a later change to
                        // one channel's object is seen by all three.
                        if (gammaInfo != null && card?.VarData?.DisplayParam?.Gamma != null)
                        {
                            card.VarData.DisplayParam.Gamma.RGammaInfo = gammaInfo;
                            card.VarData.DisplayParam.Gamma.GGammaInfo = gammaInfo;
                            card.VarData.DisplayParam.Gamma.BGammaInfo = gammaInfo;
                        }
                        packageRet = SendPackage(GetPackage(gammaInfo.TwoToByte(2), 0x05000000u), true, null, false, clientTimeout);
                    }
                }
                else
                {
                    // The 22-bit parameters need an E3 or E3_LAN connection and the new 22-bit
                    // feature. Below, they also need a matching image-quality config and matching
                    // model parameters.
                    bool isSupport22bit = (Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentConnectionMode == EquipmentConnectionMode.E3_LAN || Singleton.NormalSingleton<SelectedEquipmentManager>.Instance.SelectedEquipmentConnectionMode == EquipmentConnectionMode.E3) && Common.Params.ConstFunctionList.Instance.IsSupportNew22bit;
                    var dic = ScanBoardAccessor.Opration.ImageQuiltyHelper.GetConfigByJson(card);
                    string currentModeName = card.Modes[card.SelectChipModelIndex];
                    // The mode name is read by reflection from the key's ModeName property. With
                    // no match, FirstOrDefault on the dictionary gives a pair whose Key and Value
                    // are null, which the null checks below rely on.
                    var imageTemp = dic.FirstOrDefault(x => x.Key.GetType().GetProperty("ModeName")?.GetValue(x.Key).ToString() == currentModeName);
                    List<Tuple<string, ModelCommonParam>> lst = new List<Tuple<string, ModelCommonParam>>();
                    ScanBoardAccessor.Opration.ImageQuiltyHelper.GetModelCommonParams(card, ref lst);
                    var imageEngineCollectInfo = imageTemp.Value;
                    var modelCommonParam = imageTemp.Key == null ? null : lst.FirstOrDefault(x => x.Item1 == imageTemp.Key.ModeName);
                    isSupport22bit = isSupport22bit && imageEngineCollectInfo?.ImageQualityConfig != null && modelCommonParam != null;
                    // Without 22-bit support the shared NewGammaParam falls back to low-gray set
                    // 2, compensation 0 and an 18-bit data path.
                    NewGammaParam.lowgray_set = (isSupport22bit ? modelCommonParam.Item2.GrayCoefficient : 2);
                    NewGammaParam.gamma_comp = (isSupport22bit ? modelCommonParam.Item2.GrayNumber : 0);
                    NewGammaParam.data_path_bit_depth = (isSupport22bit ? imageEngineCollectInfo.ImageQualityConfig.SelectBitDepth : 18);
                    uint[] value = null;
                    // The 24-bit link flag sets both the gray depth used for the table and the
                    // is24bitGamma flag in the shared parameters.
                    bool is24bitLink = ImageEngineHelper.Is24bitLink(null);
                    var gcm = GammaOperate.GetGrayDepthByExtendBit(is24bitLink);
                    NewGammaParam.is24bitGamma = is24bitLink;
                    if (Common.Params.ConstFunctionList.Instance.IsSupportNew22bit)
                    {
                        // This builds the table from gammaValue. The stored gamma is replaced by
                        // the new value only below, after the table is built.
                        value = ScanBoardAccessor.Opration.GammaOperate.Get22BitPlusGammaTable(card.ConstData.CapabilityParam.IsHighValid,
                            card.ConstData.CapabilityParam.MaxGamma, gcm, (float)gammaValue,
                            card.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType, card.VarData.DisplayParam.GammaLumRatio);
                    }
                    else
                    {
                        // This table is built from the card's maximum gamma and luminance ratio
                        // only, without the requested gammaValue.
                        value = ScanBoardAccessor.Opration.GammaOperate.Get22BitGammaTable(card.ConstData.CapabilityParam.IsHighValid, card.ConstData.CapabilityParam.MaxGamma, gcm, card.VarData.DisplayParam.GammaLumRatio);
                    }
                    // An empty or null table ends the call with NoSupport, before the card's gamma
                    // info or the stored gamma value changes.
                    if (value == null || value.Length == 0)
                    {
                        return PackageResult.NoSupport;
                    }
                    else
                    {
                        if (card?.VarData?.DisplayParam?.Gamma != null)
                        {
                            // Each channel gets its own GammaInfo object, but all three refer to
                            // the same table array.
                            card.VarData.DisplayParam.Gamma.RGammaInfo = new GammaInfo
                            {
                                Value = (float)gammaValue,
                                GammaTable = value
                            };
                            card.VarData.DisplayParam.Gamma.GGammaInfo = new GammaInfo
                            {
                                Value = (float)gammaValue,
                                GammaTable = value
                            };
                            card.VarData.DisplayParam.Gamma.BGammaInfo = new GammaInfo
                            {
                                Value = (float)gammaValue,
                                GammaTable = value
                            };
                        }
                        // Each 32-bit entry is split into two little-endian 16-bit halves. For
                        // example, 0x00012345 puts 0x45, 0x23 in the low array and 0x01, 0x00 in
                        // the high array.
                        byte[] lowRGammaInfo = new byte[value.Length * 2];
                        byte[] highRGammaInfo = new byte[value.Length * 2];
                        for (int i = 0; i < value.Length; i++)
                        {
                            lowRGammaInfo[i * 2] = (byte)value[i];
                            lowRGammaInfo[i * 2 + 1] = (byte)(value[i] >> 8);
                            highRGammaInfo[i * 2] = (byte)(value[i] >> 16);
                            highRGammaInfo[i * 2 + 1] = (byte)(value[i] >> 24);
                        }
                        // The same low array is used for all three channels, and the same high
                        // array for all three.
                        Tuple<byte[], byte[], byte[], byte[], byte[], byte[]> GammaGroup22 = new Tuple<byte[], byte[], byte[], byte[], byte[], byte[]>
                            (lowRGammaInfo, lowRGammaInfo, lowRGammaInfo, highRGammaInfo, highRGammaInfo, highRGammaInfo);
                        List<PackageRequestV3> Group22Package = new List<PackageRequestV3>();
                        // Low halves go to three addresses 0x200 apart from 0x2A000000, and high
                        // halves to three addresses from 0x2A000800. The length checks always pass
                        // here because the table was checked as non-empty.
                        if (GammaGroup22.Item1 != null && GammaGroup22.Item1.Length > 0) Group22Package.Add(GetPackage(GammaGroup22.Item1, 0x2A000000u, 0, 0, 0, 0));
                        if (GammaGroup22.Item2 != null && GammaGroup22.Item2.Length > 0) Group22Package.Add(GetPackage(GammaGroup22.Item2, 0x2A000200u, 0, 0, 0, 0));
                        if (GammaGroup22.Item3 != null && GammaGroup22.Item3.Length > 0) Group22Package.Add(GetPackage(GammaGroup22.Item3, 0x2A000400u, 0, 0, 0, 0));
                        if (GammaGroup22.Item4 != null && GammaGroup22.Item4.Length > 0) Group22Package.Add(GetPackage(GammaGroup22.Item4, 0x2A000800u, 0, 0, 0, 0));
                        if (GammaGroup22.Item5 != null && GammaGroup22.Item5.Length > 0) Group22Package.Add(GetPackage(GammaGroup22.Item5, 0x2A000A00u, 0, 0, 0, 0));
                        if (GammaGroup22.Item6 != null && GammaGroup22.Item6.Length > 0) Group22Package.Add(GetPackage(GammaGroup22.Item6, 0x2A000C00u, 0, 0, 0, 0));
                        // This send goes through the SendScanBoardParameters accessor, and its
                        // result is not used; the method goes on to store the gamma value.
                        SendScanBoardParameters.Instance.Accessor.SendBinData(Group22Package.ToBinPackage());

                    }
                }
                SetCardGammaValue(gammaValue);
                byte[] gammaValues = new byte[1];
                // The code is gamma × 10, truncated. After rounding, the remainder is about a
                // multiple of 0.1, so bit 0x40 marks a non-zero hundredths digit. For example,
                // 2.25 gives 22 (0x16) | 0x40 = 0x56, and 2.2 gives 0x16.
                gammaValues[0] = (byte)(gammaValue * 10);
                if ((gammaValue * 10) - (byte)(gammaValue * 10) >= 0.05)
                {
                    gammaValues[0] |= 0x40;
                }
                return SendPackage(GetPackage(gammaValues, 0x02000000u), true, null, false, clientTimeout);
            }
            catch
            {
                // Any exception from the steps above, including the sends, is turned into
                // ExcuteError.
                packageRet = PackageResult.ExcuteError;
            }
            return packageRet;
        }
        //自动场频
        void SendAutoRefreshData(bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            // If the refresh-rate data is null or empty, an error is logged and nothing is sent.
            byte[] data = Nova.SampleFrameWork.Common.NormalSingleton<ScanBoardOperate>.Instance.GetAutoAdjustRefreshRateData(card);
            if (data == null || data.Length == 0)
            {
                LogHelper.WriteLog(new MsgInfo { Caption = nameof(SendAutoRefreshData), Content = "获取的场频1.0参数为空", ErrLevel = ErrLevel.Error });
                return;
            }
            SendPackage(GetPackage(data, 0x03000800u), isPublicD, listEquip, isBroad);
        }

        /// <summary>
        /// Turns a gamma table into fifteen packages: each of the first five serialized curves is
        /// written to three addresses with a 5 ms sleep. A null table returns null.
        /// </summary>
        public List<PackageRequestV3> FormateVonversion(Dictionary<TBSGamma.GammaSource, List<Dictionary<bool, int[]>>> gammaTable)
        {
            int sign = 0;
            List<byte[]> res = new List<byte[]>();
            List<PackageRequestV3> list = new List<PackageRequestV3>();

            if (gammaTable == null)
            {
                return null;
            }
            foreach (KeyValuePair<TBSGamma.GammaSource, List<Dictionary<bool, int[]>>> l in gammaTable)
            {
                // The value 4 is passed as GammaT's len argument, so each coefficient becomes four
                // bytes. GammaT's sign argument stays 0.
                sign = 4;
                int[] currentCoe = new int[0];

                List<Dictionary<bool, int[]>> vale = l.Value;
                foreach (Dictionary<bool, int[]> val in vale)
                {
                    // The lookup key is the result of ContainsKey(true). The array under true is
                    // used when that key exists; otherwise the array under false is used.
                    val.TryGetValue(val.ContainsKey(true), out currentCoe);
                    res.Add(this.GammaT(currentCoe, sign, 0, 24));
                }
            }
            // The curves are flattened in dictionary enumeration order, and at least five are
            // needed. With fewer, the indexing throws, which SendGammaInfo turns into ExcuteError.
            byte[][] array = res.ToArray();
            // For the first two curves the three addresses are 0x400 apart. For the last three
            // curves they are 0x1000 apart.
            list.Add(new PackageRequestV3()
            {
                DataThree = array[0],
                ScanboardAddr = 0x33500000,
                SleepTime = 5,
            });
            list.Add(new PackageRequestV3()
            {
                DataThree = array[0],
                ScanboardAddr = 0x33500400,
                SleepTime = 5,
            });
            list.Add(new PackageRequestV3()
            {
                DataThree = array[0],
                ScanboardAddr = 0x33500800,
                SleepTime = 5,
            });

            list.Add(new PackageRequestV3()
            {
                DataThree = array[1],
                ScanboardAddr = 0x33000000,
                SleepTime = 5,
            });
            list.Add(new PackageRequestV3()
            {
                DataThree = array[1],
                ScanboardAddr = 0x33000400,
                SleepTime = 5,
            });
            list.Add(new PackageRequestV3()
            {
                DataThree = array[1],
                ScanboardAddr = 0x33000800,
                SleepTime = 5,
            });

            list.Add(new PackageRequestV3()
            {
                DataThree = array[2],
                ScanboardAddr = 0x33600000,
                SleepTime = 5,
            });
            list.Add(new PackageRequestV3()
            {
                DataThree = array[2],
                ScanboardAddr = 0x33601000,
                SleepTime = 5,
            });
            list.Add(new PackageRequestV3()
            {
                DataThree = array[2],
                ScanboardAddr = 0x33602000,
                SleepTime = 5,
            });

            list.Add(new PackageRequestV3()
            {
                DataThree = array[3],
                ScanboardAddr = 0x33100000,
                SleepTime = 5,
            });
            list.Add(new PackageRequestV3()
            {
                DataThree = array[3],
                ScanboardAddr = 0x33101000,
                SleepTime = 5,
            });
            list.Add(new PackageRequestV3()
            {
                DataThree = array[3],
                ScanboardAddr = 0x33102000,
                SleepTime = 5,
            });

            list.Add(new PackageRequestV3()
            {
                DataThree = array[4],
                ScanboardAddr = 0x33200000,
                SleepTime = 5,
            });
            list.Add(new PackageRequestV3()
            {
                DataThree = array[4],
                ScanboardAddr = 0x33201000,
                SleepTime = 5,
            });
            list.Add(new PackageRequestV3()
            {
                DataThree = array[4],
                ScanboardAddr = 0x33202000,
                SleepTime = 5,
            });

            return list;
        }
        /// <summary>
        /// Writes each value as len little-endian bytes, so the result has arr.Length × len bytes.
        /// </summary>
        public byte[] GammaT(int[] arr, int len, int sign = 0, int bitDepth = 0)
        {
            byte[] bytes = new byte[arr.Length * len];
            int index = 0;

            foreach (int i in arr)
            {
                int temp = i;

                // A non-zero bitDepth left-aligns the value in 32 bits. With bitDepth 24 and len
                // 4, 0x123456 becomes 0x12345600 and is written as 00 56 34 12.
                int offset = (bitDepth == 0 ? 0 : 32 - bitDepth);

                temp <<= offset;
                // sign == 1 adds an arithmetic shift right by 16, which copies the top bit into
                // the upper bits.
                temp >>= (sign == 1 ? 16 : 0);

                // Because int shifts keep the sign bit, any len above 4 pads with 0x00 or 0xFF,
                // depending on the top bit.
                for (int j = 0; j < len; ++j)
                {
                    bytes[index++] = (byte)temp;
                    temp >>= 8;
                }
            }

            return bytes;
        }

        /// <summary>
        /// Updates the card's NcpSpace and the shared NewGammaParam, serializes NcpSpace, and sends
        /// its sections, the brightness overdrive, the low-gray correction flag and the driver chip
        /// version.
        /// </summary>
        private void SetNcpSpace(bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            // This update comes first because ConvertSpacetoData below reads card.NcpSpace after
            // it has been refreshed.
            ScanBoardAccessor.Opration.CovertOperate.UpdateCardSoft(card);
            if (ConstFunctionList.Instance.IsSupportNew22bit)
            {
                List<Tuple<string, ModelCommonParam>> lst = new List<Tuple<string, ModelCommonParam>>();
                ScanBoardAccessor.Opration.ImageQuiltyHelper.GetModelCommonParams(card, ref lst);
                var dic = ScanBoardAccessor.Opration.ImageQuiltyHelper.GetConfigByJson(card);
                var imageTemp = dic.FirstOrDefault(x => x.Key.GetType().GetProperty("ModeName")?.GetValue(x.Key).ToString() == card.Modes[card.SelectChipModelIndex]);
                var imageEngineCollectInfo = imageTemp.Value;
                // When no config or model parameters match the selected mode, NewGammaParam and
                // the 22-bit NcpSpace fields keep their earlier values.
                if (imageEngineCollectInfo != null && lst != null && lst.Any())
                {
                    var modelCommonParam = lst.FirstOrDefault(x => x.Item1 == imageTemp.Key.ModeName);
                    if (modelCommonParam != null)
                    {
                        NewGammaParam.gamma_comp = modelCommonParam.Item2.GrayNumber;
                        if (imageEngineCollectInfo.ImageQualityConfig == null)
                        {
                            // A matched mode without an image-quality config falls back to an
                            // 18-bit data path.
                            NewGammaParam.data_path_bit_depth = 18;
                        }
                        else
                        {
                            NewGammaParam.data_path_bit_depth = imageEngineCollectInfo.ImageQualityConfig.SelectBitDepth;
                        }
                        NewGammaParam.lowgray_set = modelCommonParam.Item2.GrayCoefficient;
                        // The gray coefficient and gray number are copied into NcpSpace so that
                        // the serialization below includes them.
                        card.NcpSpace.Open22bitGrayCoefficient = (ushort)(NewGammaParam.lowgray_set);
                        card.NcpSpace.Open22bitGrayNumber = (ushort)(NewGammaParam.gamma_comp);
                    }
                }

            }
            else
            {
                // data_path_bit_depth is not reset here, so it keeps whatever an earlier call set.
                NewGammaParam.gamma_comp = 0;
                NewGammaParam.lowgray_set = 2;
            }
            // Each section below is cut from the same serialized NcpSpace, and each is sent to its
            // own address in turn.
            byte[] ncpSpaceAllData = ScanBoardAccessor.Opration.CovertOperate.ConvertSpacetoData(card.NcpSpace);

            byte[] cabnietData = ScanBoardAccessor.Opration.CovertOperate.GetCabnietData(ncpSpaceAllData);
            byte[] commonDatas = ScanBoardAccessor.Opration.CovertOperate.CommonData(ncpSpaceAllData);
            byte[] utfDatas = ScanBoardAccessor.Opration.CovertOperate.UTFData(ncpSpaceAllData);
            byte[] brightnessInfo = ScanBoardAccessor.Opration.CovertOperate.GetBrightnessInfo(ncpSpaceAllData);
            byte[] data22bitNewInfo = ScanBoardAccessor.Opration.CovertOperate.Get22bitNewInfo(ncpSpaceAllData);
            SendPackage(GetPackage(cabnietData, 0x06000200u), isPublicD, listEquip, isBroad);
            SendPackage(GetPackage(commonDatas, 0x060003FFu), isPublicD, listEquip, isBroad);
            SendPackage(GetPackage(utfDatas, 0x060003CAu), isPublicD, listEquip, isBroad);
            SendPackage(GetPackage(brightnessInfo, 0x060003CCu), isPublicD, listEquip, isBroad);
            SendPackage(GetPackage(data22bitNewInfo, 0x060003D1u), isPublicD, listEquip, isBroad);

            // Two zero bytes are sent when there is no overdrive entry for the selected mode or
            // overdrive is off. Otherwise BrightnessCur is sent as a little-endian 16-bit value.
            byte[] data = new byte[2] { 0, 0 };
            if (card.MutiModeBrightnessOverDive != null && card.MutiModeBrightnessOverDive.BrightnessOverDiveList != null &&
                card.SelectChipModelIndex < card.MutiModeBrightnessOverDive.BrightnessOverDiveList.Count)
            {
                var overDriveInfo = card.MutiModeBrightnessOverDive.BrightnessOverDiveList[card.SelectChipModelIndex].BrightnessOverDive;
                if (overDriveInfo.IsBrightnessOverDive)
                {
                    data = new byte[2];
                    data[0] = (byte)(overDriveInfo.BrightnessCur & 0xFF);
                    data[1] = (byte)((overDriveInfo.BrightnessCur >> 8) & 0xFF); // 高字节
                }
            }
            SendPackage(GetPackage(data, 0x060003FDu), isPublicD, listEquip, isBroad);
            var chipProp = Nova.SampleFrameWork.Common.NormalSingleton<Nova.DMLayer.Object.ChipManager.ChipManager>.Instance.GetChipBaseProp(
                (ModuleChipType)card.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType);
            // The chip properties come from the first module's driver chip type. The byte is 0x85
            // when low-gray correction is supported and 0x80 otherwise.
            byte[] dataten = new byte[1] { (byte)(chipProp.IsLowGrayCorrection ? 0x85 : 0x80) };
            SendPackage(GetPackage(dataten, 0x060003DDu), isPublicD, listEquip, isBroad);
            if (card.ConstData.DriverChipVersion != null)
            {
                // The version bytes are 0x50 + MainVer, then SubVer, then Revision. They are sent
                // only when a driver chip version exists.
                byte[] data60 = new byte[3]
                { (byte)(0x50 + card.ConstData.DriverChipVersion.MainVer), (byte)(card.ConstData.DriverChipVersion.SubVer),  (byte)(card.ConstData.DriverChipVersion.Revision)};
                SendPackage(GetPackage(data60, 0x06000387u), isPublicD, listEquip, isBroad);
            }
        }

        /// <summary>
        /// Builds a 16-byte header plus one 16-byte record per flash message and sends it in one
        /// package. If FlashMessages is null, nothing is sent.
        /// </summary>
        private void SetFlashPackage(bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            if (card.ConstData.ModuleFlashInfo.FlashMessages == null)
            {
                return;
            }
            try
            {
                // Records are ordered by FlashX and then by FlashY. The record order is therefore
                // position order, not list order.
                var sortList = card.ConstData.ModuleFlashInfo.FlashMessages.AsEnumerable().OrderBy(r => r.FlashX).
                    ThenBy(r => r.FlashY).ToList();
                // Two messages give 48 bytes: the header at 0, the first record at 16 and the
                // second at 32.
                int length = sortList.Count * 16 + 16;
                int count = 0;
                byte[] buffer = new byte[length];
                buffer[0] = (byte)card.ConstData.ModuleFlashInfo.TopOInfoValidL;
                buffer[1] = (byte)card.ConstData.ModuleFlashInfo.TopOInfoValidH;

                // The count covers messages whose BusIndex is not 0xFF. It is taken over the
                // unsorted list, which holds the same items as the sorted one.
                foreach (var item in card.ConstData.ModuleFlashInfo.FlashMessages)
                {
                    if (item.BusIndex != 0xff)
                        count++;
                }

                buffer[2] = (byte)count;

                for (int i = 0; i < sortList.Count; i++)
                {
                    // In each record, byte 0 is 0x05 when flash exists and 0 otherwise, byte 3 is
                    // the bus index, and bytes 4–15 hold the data groups.
                    buffer[16 * (i + 1)] = (byte)(sortList[i].FlashExist ? 0x05 : 0);
                    buffer[16 * (i + 1) + 3] = (byte)sortList[i].BusIndex;

                    for (int j = 0; j < sortList[i].AllDataGroups.Count; j++)
                    {
                        buffer[16 * (i + 1) + 4 + j] = (byte)(sortList[i].AllDataGroups[j]);
                    }

                    // Data-group slots left unused among the 12 are filled with 0xFF.
                    for (int j = 0; j < 12 - sortList[i].AllDataGroups.Count; j++)
                    {
                        buffer[16 * (i + 1) + 4 + sortList[i].AllDataGroups.Count + j] = (byte)(0xFF);
                    }
                }

                SendPackage(GetPackage(buffer, 0x03005000u), isPublicD, listEquip, isBroad);
            }
            catch (Exception ex)
            {
                // Any exception is logged. Because the send is the last step inside the try, a
                // failure before it means no package is sent.
                LogHelper.WriteLog(new MsgInfo { Caption = nameof(SetFlashPackage), Content = ex.Message, ErrLevel = ErrLevel.Error });
            }
        }
    }
}
