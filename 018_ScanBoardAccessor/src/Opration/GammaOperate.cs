using System;
using System.Collections.Generic;
using System.Linq;
using Common.ImageQuality.CommonData;
using Common.ImageQuality.Helper;
using Common.Log;
using Common.Params;
using Commom.Helper;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ChipManager;
using Nova.DMLayer.Object.DisplayParam;
using Nova.DMLayer.Object.RegValue;
using Nova.DMLayer.Object.ScanBoard;
using Nova.SampleFrameWork.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ScanBoardAccessor.Opration
{
    /// <summary>
    /// Static helpers that fill a GammaParameter, ask the driver chip's script (through
    /// ChipManager.CallToJs) for a gamma table, and adjust the returned values to the active
    /// protocol; every public method logs and returns null on exceptions, so callers must handle a
    /// null table.
    /// </summary>
    public class GammaOperate
    {
        /// <summary>
        /// 获取Gamma表
        /// </summary>
        /// <param name="ReceiverCard">接收卡物理数据</param>
        /// <param name="gamma">Gamma系数</param>
        /// <param name="depth">位深</param>
        /// <param name="isXBit">是否XBit</param>
        /// <param name="gammaLumRatio">亮度系数</param>
        /// <returns>Gamma表</returns>
        public static GammaInfo GettGammaTable(ReceiverCard ReceiverCard,double gamma=2.8, SourceBitDepth depth= SourceBitDepth.Unlimited,bool isXBit=false, double gammaLumRatio = 1)
        {
            // A custom gamma is returned as stored, without recalculation, but only when no
            // specific bit depth is requested; any other depth always recomputes.
            if (ReceiverCard.VarData.DisplayParam.Gamma.IsCustomGamma && depth == SourceBitDepth.Unlimited)
                return ReceiverCard.VarData.DisplayParam.Gamma.RGammaInfo;

            // Most fields come from the receiver card's capability data, so the table depends on
            // that card's refresh count, subfields and gray depth.
            GammaParameter paramet = new GammaParameter();//初始化Gamma表计算参数类
            paramet.Gamma = gamma;//gamma
            paramet.RefNumPerVs = ReceiverCard.ConstData.CapabilityParam.RefNumPerVs;//一帧电流的个数
            paramet.SubFields = ReceiverCard.ConstData.CapabilityParam.SubFields; ;//帧场总数
            paramet.Bit = depth;//颜色深度
            paramet.IsXBit = isXBit;//是否22bit双边带
            paramet.lumRatio = gammaLumRatio;//亮度系数
            paramet.GrayScale = (int)ReceiverCard.ConstData.CapabilityParam.GrayDepth;//灰度
            paramet.CellScale = 16;//MCU个数
            paramet.LowGraySet = 0.0625;//低灰过渡区域
            // When the card has no register groups, the parameter keeps whatever default
            // ChipRegisterGroups the GammaParameter constructor gives.
            if (ReceiverCard.ConstData.ChipRegisterGroups != null)
            {
                paramet.ChipRegisterGroups = ReceiverCard.ConstData.ChipRegisterGroups;//民用芯片寄存器设置
            }
            // This writes back into the card's ConstData, so the 65535 cap persists for every
            // later caller, not just for this calculation; it is applied only for non-XBit tables.
            if(!paramet.IsXBit && ReceiverCard.ConstData.CapabilityParam.MaxGamma > 65535)
            {
                ReceiverCard.ConstData.CapabilityParam.MaxGamma = 65535;
            }
            // The script calls use the driver chip type of the first module only, so ModuleInfos
            // must hold at least one entry or the index throws and the method returns null.
            try
            {
            // These script calls run inside the try block, so a failure in the call, the JSON
            // parse or byte.Parse is logged and produces a null result.
            object result = NormalSingleton<ChipManager>.Instance.CallToJs((ModuleChipType)ReceiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType, "getXBitData", null);
            JObject xBitGammaValue = JsonConvert.DeserializeObject(result.ToString()) as JObject;
            // LowEffect is the inverse of the script's xBitHighValidEn flag: a value of 0 gives
            // true (low-active), any positive value gives false.
            paramet.LowEffect = byte.Parse(xBitGammaValue["xBitHighValidEn"].ToString()) > 0 ? false : true;//是否低有效 22bit低有效
            paramet.MaxGammaValue = ReceiverCard.ConstData.CapabilityParam.MaxGamma;//Gamma值
            paramet.MaxGammaValue = ReceiverCard.ConstData.CapabilityParam.MaxGamma;
            // Any card version above 0 selects the script's plus variant of the table; version 0
            // or below passes false.
            bool isplus = ReceiverCard.Version > 0;
                var gammatable = NormalSingleton<ChipManager>.Instance.CallToJs((ModuleChipType)ReceiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType, "getNewGammaTable", isplus, true, paramet, SendScanBoardParameters.Instance.Brightness);
                // A null script result is returned directly and is not logged as an error.
                if (gammatable == null)
                {
                    return null;
                }
                // The script result is JSON text parsed as an unsigned array; a malformed string
                // throws and is caught below.
                var temp = JsonConvert.DeserializeObject<uint[]>(gammatable.ToString());
                // Under the V4 protocol each entry is multiplied by 4, e.g. 1000 becomes 4000;
                // here this happens whether or not IsXBit is set, whereas GetGammaTable skips it
                // for XBit tables.
                if (SendScanBoardParameters.Instance.Param is ProtocolLibV4Command)
                {
                    temp = temp.ToList().Select(r => r * 4).ToArray();
                }

                GammaInfo gammaInfo = new GammaInfo
                {
                    Value = (float)gamma,
                    GammaTable = temp
                };

                // The card is updated only for the default depth and only when an RGammaInfo
                // already exists, so a card without one keeps no stored table.
                if (gammaInfo !=null && depth == SourceBitDepth.Unlimited && ReceiverCard?.VarData?.DisplayParam?.Gamma?.RGammaInfo != null)
                {
                    // All three channels receive the same GammaInfo instance, so later changes to
                    // one channel's object show up in the other two.
                    ReceiverCard.VarData.DisplayParam.Gamma.RGammaInfo = gammaInfo;
                    ReceiverCard.VarData.DisplayParam.Gamma.GGammaInfo = gammaInfo;
                    ReceiverCard.VarData.DisplayParam.Gamma.BGammaInfo = gammaInfo;

                    // These assignments all target that single shared object, setting the same
                    // Value that the initializer already gave it.
                    ReceiverCard.VarData.DisplayParam.Gamma.RGammaInfo.Value = (float)gamma;
                    ReceiverCard.VarData.DisplayParam.Gamma.GGammaInfo.Value = (float)gamma;
                    ReceiverCard.VarData.DisplayParam.Gamma.BGammaInfo.Value = (float)gamma;
                }

                // The debug log serializes the full parameter set and table, which lets a table be
                // reproduced from the log.
                LogHelper.WriteLog(new MsgInfo
                {
                    Content = "Gamma入参：" + JsonHelper.ToJson(paramet, false) + "\r\n Gamma表：" + JsonHelper.ToJson(gammaInfo, false),
                    ErrLevel = ErrLevel.Debug
                });
                return gammaInfo;
            }
            catch (Exception ce)
            {
                LogHelper.WriteLog(new Common.Log.MsgInfo
                {
                    Caption = "GettGammaTable error",
                    Content = ce.ToString()
                });
                return null;
            }
        }

        /// <summary>
        /// 获取Gamma表
        /// </summary>
        /// <param name="moduleChipType">扫描板驱动类型</param>
        /// <param name="param">Gamma表计算参数类型</param>
        /// <returns>Gamma表</returns>
        public static uint[] GetGammaTable(ModuleChipType moduleChipType, GammaParameter param)
        {
            // Unlike GettGammaTable, this always requests the plus variant and passes no
            // brightness argument to the script.
            try
            {
                Gamma gamma = new Gamma();

                var gammatable = NormalSingleton<ChipManager>.Instance.CallToJs(moduleChipType, "getNewGammaTable", true, true, param);
                // When the script returns nothing, the table is computed locally by
                // Gamma.GetNewGammaTable from the converted parameters, and that fallback result
                // is returned without the V4 scaling below.
                if (gammatable == null)
                {
                      return  gamma.GetNewGammaTable(
                            GammaConverter.ConvertToGammaTableParam(param, 0, 0, 1, 1, 0, 1)).Gamma;
                }
                var temp = JsonConvert.DeserializeObject<uint[]>(gammatable.ToString());

                // The ×4 scaling applies only to non-XBit tables under the V4 protocol; XBit
                // tables pass through unchanged.
                if (SendScanBoardParameters.Instance.Param is ProtocolLibV4Command && !param.IsXBit)
                {
                    temp = temp.ToList().Select(r => r * 4).ToArray();
                }

                return temp;
            }
            catch (Exception ce)
            {
                LogHelper.WriteLog(new Common.Log.MsgInfo
                {
                    Content = "GetGammaTable error" + ce.ToString(),
                    ErrLevel = ErrLevel.Error
                });
                return null;
            }
        }

        /// <summary>
        /// 获取22位双边带的Gamma表
        /// </summary>
        /// <param name="isLowEffective">低灰是否低有效</param>
        /// <param name="maxGammaValue">Gamma值 默认 2.8 可传2.8 4.2</param>
        /// <param name="grayDepth">灰度</param>
        /// <param name="lumRatio">亮度系数</param>
        /// <returns>Gamma表</returns>
        public static uint[] Get22BitGammaTable(bool isLowEffective, uint maxGammaValue, int grayDepth, double lumRatio = 1)
        {
            try
            {

                // The calculation parameters are built from scratch, so nothing is read from the
                // card's stored gamma settings except the chip type and, on 24-bit links, the gray
                // depth.
                GammaParameter param = new GammaParameter();//初始化Gamma表计算参数类
                param.Bit = SourceBitDepth.Unlimited;

                param.IsXBit = true;
              
                param.LowEffect = isLowEffective; //是否低有效 22bit低有效
                param.MaxGammaValue = maxGammaValue;//Gamma值
                param.GrayScale = grayDepth; //灰度
                param.lumRatio = lumRatio;
                param.CellScale = 16;//MCU个数
                param.LowGraySet = 0.0625;//低灰过渡区域
                param.Gamma = SendScanBoardParameters.Instance.GammaValue;
                List<RegValueGroup> regValueGroup = new List<RegValueGroup>();
                // Sixteen zeroed register groups are supplied, one per cell for the CellScale of
                // 16 set above.
                for (int i = 0; i < 16; i++)
                {
                    regValueGroup.Add(new RegValueGroup
                    {
                        Blue = 0,
                        Red = 0,
                        Green = 0,
                        VRed = 0
                    });
                }
                param.ChipRegisterGroups = regValueGroup.ToArray();

                // IsXBit was set to true just above, so this block always runs and the grayDepth
                // argument is replaced by the low 7 bits of data_path_bit_depth, e.g. 0x90 & 0x7F
                // = 0x10 = 16.
                if (param.IsXBit)
                {
                    param.gamma_comp = NewGammaParam.gamma_comp;
                    param.GrayScale = NewGammaParam.data_path_bit_depth&0x7F;
                }

                // The single & means GetIsNewGammaImageLink is always called, even when the link
                // is not 24-bit; both must be true for GrayScale to be replaced by the card's gray
                // depth plus its extend bits.
                bool Is24bit = ImageEngineHelper.Is24bitLink();
                if (ConstFunctionList.Instance.GetIsNewGammaImageLink()& Is24bit)
                {
                    param.GrayScale=GetGrayDepthByExtendBit(Is24bit);
                }

                // Because IsXBit is true here, LowGraySet ends up converted from
                // NewGammaParam.lowgray_set, replacing the 0.0625 assigned earlier.
                param.LowGraySet = param.IsXBit ? 
                    ImageEngineConverter.ConvertLowGraySetToValue(NewGammaParam.lowgray_set) : 0.0625;
                // The chip type is taken from the shared receiver card instance's first module,
                // not from a parameter.
                var temp = GetGammaTable((ModuleChipType)CommonConstValue.Instance.ReceiverCardInstance.ConstData.
                    CabinetConstructionInfo.ModuleInfos[0].DriverChipType, param);

                // The table is logged even when GetGammaTable returned null, and that null is
                // returned to the caller.
                LogHelper.WriteLog(new MsgInfo
                {
                    Content = "Gamma入参：" + JsonHelper.ToJson(param, false) + "\r\n Gamma表：" + JsonHelper.ToJson(temp, false),
                    ErrLevel = ErrLevel.Debug
                });

                return temp;
            }
            catch(Exception ce)
            {
                LogHelper.WriteLog(new Common.Log.MsgInfo
                {
                    Caption = "Get22BitGammaTable error",
                    Content = ce.ToString()
                });
                return null;
            }
        }

        /// <summary>
        /// Builds a non-XBit table for the shared receiver card with the current global gamma
        /// value, wraps it in a GammaInfo, and stores it as the card's R, G and B gamma.
        /// </summary>
        public static GammaInfo Get18BitV2GammaTable(bool isLowEffective, uint maxGammaValue, int grayDepth, double lumRatio = 1)
        {
            try
            {

                GammaParameter param = new GammaParameter();//初始化Gamma表计算参数类
                param.Bit = SourceBitDepth.Unlimited;
                // With IsXBit false, GetGammaTable applies the ×4 V4 scaling, and grayDepth is
                // used as passed, with none of the NewGammaParam or 24-bit overrides.
                param.IsXBit = false;
                param.LowEffect = isLowEffective; //是否低有效 22bit低有效
                param.MaxGammaValue = maxGammaValue;//Gamma值
                param.GrayScale = grayDepth; //灰度
                param.lumRatio = lumRatio;
                param.CellScale = 16;//MCU个数
                param.LowGraySet = 0.0625;//低灰过渡区域
                param.Gamma = SendScanBoardParameters.Instance.GammaValue;
                List<RegValueGroup> regValueGroup = new List<RegValueGroup>();
                for (int i = 0; i < 16; i++)
                {
                    regValueGroup.Add(new RegValueGroup
                    {
                        Blue = 0,
                        Red = 0,
                        Green = 0,
                        VRed = 0
                    });
                }
                param.ChipRegisterGroups = regValueGroup.ToArray();

                var temp = GetGammaTable((ModuleChipType)CommonConstValue.Instance.ReceiverCardInstance.ConstData.
                    CabinetConstructionInfo.ModuleInfos[0].DriverChipType, param);

                // A GammaInfo is built even when the table is null, so callers can receive an
                // object whose GammaTable is null.
                var gammaInfo = new GammaInfo
                {
                    Value = (float)param.Gamma,
                    GammaTable = temp
                };
                // The temp check keeps a failed calculation from overwriting the card's stored
                // tables; param.Bit is always Unlimited here, so that condition always holds.
                if (gammaInfo != null && temp != null && param.Bit == SourceBitDepth.Unlimited && CommonConstValue.Instance.ReceiverCardInstance?.VarData?.DisplayParam?.Gamma?.RGammaInfo != null)
                {
                    // As in GettGammaTable, the three channels share one GammaInfo object.
                    CommonConstValue.Instance.ReceiverCardInstance.VarData.DisplayParam.Gamma.RGammaInfo = gammaInfo;
                    CommonConstValue.Instance.ReceiverCardInstance.VarData.DisplayParam.Gamma.GGammaInfo = gammaInfo;
                    CommonConstValue.Instance.ReceiverCardInstance.VarData.DisplayParam.Gamma.BGammaInfo = gammaInfo;

                    CommonConstValue.Instance.ReceiverCardInstance.VarData.DisplayParam.Gamma.RGammaInfo.Value = gammaInfo.Value;
                    CommonConstValue.Instance.ReceiverCardInstance.VarData.DisplayParam.Gamma.GGammaInfo.Value = gammaInfo.Value;
                    CommonConstValue.Instance.ReceiverCardInstance.VarData.DisplayParam.Gamma.BGammaInfo.Value = gammaInfo.Value;

                }
                LogHelper.WriteLog(new MsgInfo
                {
                    Content = "Gamma入参：" + JsonHelper.ToJson(param, false) + "\r\n Gamma表：" + JsonHelper.ToJson(gammaInfo, false),
                    ErrLevel = ErrLevel.Debug
                });
                return gammaInfo;
            }
            catch (Exception ce)
            {
                LogHelper.WriteLog(new Common.Log.MsgInfo
                {
                    Caption = "Get22BitGammaTable error",
                    Content = ce.ToString()
                });
                return null;
            }
        }

        /// <summary>
        /// 获取22位+的Gamma表
        /// </summary>
        /// <param name="isLowEffective">低灰是否低有效</param>
        /// <param name="maxGammaValue">Gamma值 默认 2.8 可传2.8 4.2</param>
        /// <param name="grayDepth">灰度</param>
        /// <param name="gammaValue">gamma系数</param>
        /// <param name="driverChipType">驱动类型</param>
        /// <param name="lumRatio">亮度系数</param>
        /// <returns>Gamma表</returns>
        public static uint[] Get22BitPlusGammaTable(bool isLowEffective, uint maxGammaValue, 
            int grayDepth, double gammaValue = 2.8f, 
            int driverChipType = 107, double lumRatio = 1)
        {
            try
            {
                // Gamma is checked in tenths after truncation: 0.95 gives 9 and is reset, 4.05
                // gives 40 and is kept, 4.1 gives 41 and is reset to 2.8.
                if ((int)(gammaValue * 10) < 10 || (int)(gammaValue * 10) > 40)
                {
                    // The float literal 2.8f widened to double is about 2.7999999523, not exactly
                    // 2.8.
                    gammaValue = 2.8f;
                }

                GammaParameter param = new GammaParameter();
                param.Bit = SourceBitDepth.Unlimited;
                param.IsXBit = true;
                param.LowEffect = isLowEffective;
                param.MaxGammaValue = maxGammaValue;
                param.lumRatio = lumRatio;
                param.GrayScale = grayDepth;
                param.CellScale = 16;
                param.LowGraySet = 0.0625;
                param.Gamma = gammaValue;

                List<RegValueGroup> regValueGroup = new List<RegValueGroup>();
                for (int i = 0; i < 16; i++)
                {
                    regValueGroup.Add(new RegValueGroup
                    {
                        Blue = 0,
                        Red = 0,
                        Green = 0,
                        VRed = 0
                    });
                }
                param.ChipRegisterGroups = regValueGroup.ToArray();

                // This log is written before the XBit and 24-bit overrides below, so it shows the
                // grayDepth argument rather than the GrayScale finally used.
                LogHelper.WriteLog(new MsgInfo
                {
                    Content = "获取Gamma表，Gamma入参：" + JsonHelper.ToJson(param, false),
                    ErrLevel = ErrLevel.Debug
                });

                // Always true here; GrayScale is taken from data_path_bit_depth without the 0x7F
                // mask used in Get22BitGammaTable.
                if (param.IsXBit)
                {
                    param.gamma_comp = NewGammaParam.gamma_comp;
                    param.GrayScale = NewGammaParam.data_path_bit_depth;
                }
                bool Is24bit = ImageEngineHelper.Is24bitLink();
                if (ConstFunctionList.Instance.GetIsNewGammaImageLink()& Is24bit)
                {
                    param.GrayScale=GetGrayDepthByExtendBit(Is24bit);
                }
              
                param.LowGraySet = param.IsXBit ? 
                    ImageEngineConverter.ConvertLowGraySetToValue(NewGammaParam.lowgray_set) : 0.0625;
                // The chip type comes from the driverChipType argument rather than from the
                // receiver card, so this method can compute a table for a chip other than the
                // card's own.
                var temp = GetGammaTable((ModuleChipType)driverChipType, param);

                Console.WriteLine("获取Gamma表，Gamma值" + string.Join(" ", temp));
                LogHelper.WriteLog(new MsgInfo
                {
                    Content = "获取Gamma表，Gamma值" + string.Join(" ", temp),
                    ErrLevel = ErrLevel.Debug
                });

                return temp;
            }
            catch (Exception ce)
            {
                LogHelper.WriteLog(new Common.Log.MsgInfo
                {
                    Caption = "Get22BitPlusGammaTable error",
                    Content = ce.ToString()
                });
                return null;
            }
        }
        /// <summary>
        /// 设置图像链路为24bit时，最大灰度值取24bit
        /// </summary>
        public static int GetGrayDepthByExtendBit(bool extendbit)
        {
            // The result is the card's capability gray depth plus the extend bits found for the
            // default 60 Hz frame, e.g. 16 + 2 gives 18.
            var grayDepth = CommonConstValue.Instance.ReceiverCardInstance.ConstData.CapabilityParam.GrayDepth+
                GetGrayExtendBit(extendbit);
            return (int)grayDepth;
        }
        /// <summary>
        /// Returns the gray extend bits for a frame rate and the card's selected chip mode, looked
        /// up in the card's image quality collection.
        /// </summary>
        public static int GetGrayExtendBit(bool isExtendbit,double currentFrame=60)
        {
            var grayExtentbit = 0;
            double frame = 60.0;
            // Both branches leave frame equal to currentFrame, so the lookup always uses the
            // passed rate, 60 by default.
            if (currentFrame == ConstValue.Instance.CurrentFrame)
            {
                frame = ConstValue.Instance.CurrentFrame;
            }
            else
            {
                frame = currentFrame;
            }
            // 当前选中的驱动芯片型号
            string SelectChipModelIndex = CommonConstValue.Instance.ReceiverCardInstance.Modes[CommonConstValue.Instance.ReceiverCardInstance.SelectChipModelIndex];

            // Each key is a JSON string parsed into CollectModelParent; entries whose key does not
            // parse or whose value is not an ImageEngineCollectInfo are skipped.
            foreach (var item in CommonConstValue.Instance.ReceiverCardInstance.ChipListImageQuality)
            {
                var key = JsonHelper.FromJson<CollectModelParent>(item.Key.ToString());
                if (key != null)
                {
                    var value = item.Value as ImageEngineCollectInfo;
                    if (value != null)
                    {
                        // An exact match on frame rate and mode name returns its GrayExtendBit
                        // immediately, without checking isExtendbit or the 24-bit link.
                        if (key.CollectHz == frame && SelectChipModelIndex == key.ModeName)
                        {
                            return value.GrayExtendBit;
                        }
                    }
                }
            }
            // Without a match, the first entry is the fallback; its GrayExtendBit is used only if
            // it is an ImageEngineCollectInfo, the link is 24-bit and isExtendbit is true,
            // otherwise the result stays 0.
            var imagePair = CommonConstValue.Instance.ReceiverCardInstance.ChipListImageQuality.FirstOrDefault();
            var imageCollect = imagePair.Value as ImageEngineCollectInfo;

            // 不是24bit取值为 0

            if (imageCollect != null&& ImageEngineHelper.Is24bitLink()&& isExtendbit)
            {
                grayExtentbit = imageCollect.GrayExtendBit;
            }
            return grayExtentbit;
        }

    }
}
