/*
 * Converts a receiver card's cabinet description between its in-program model objects and a
 * 512-byte block with fixed byte offsets. UpdateCardSoft fills the card's NcpSpace model from
 * cabinet construction data and from chip and image-quality settings. ConvertSpacetoData then
 * serializes that model into the block, so the first should run before the second when building
 * data to send. In the other direction, ConvertDataToNcpSpace parses a block into a new model, and
 * UpdateSoftWareInfoToCard copies a card's NcpSpace back onto its cabinet settings. Several fields
 * are kept in wire form inside the model itself: temperatures as sign-and-magnitude bytes and
 * on/off flags as 0x05 or 0x00.
 */
using ChipCommon.Interfaces;
using Common.ImageQuality.CommonData;
using Common.Params;
using Common.Public.Enums;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ChipManager;
using Nova.DMLayer.Object.ScanBoard;
using Nova.DMLayer.Object.ScanBoard.Mode;
using Nova.SampleFrameWork.Utilities;
using Nova.SampleFrameWork.Utilities.Converter;
using static Nova.SampleFrameWork.Utilities.NcfPackageUtils;
using Nova.SampleFrameWork.Utilities.PrimitiveTypeOperation;
using Nova.SILayer.CommunicationProtocol;
using System;
using System.Linq;
using System.Text;

namespace ScanBoardAccessor.Opration
{
    /// <summary>
    /// 数据转换操作类
    /// </summary>
    public class CovertOperate
    {
        /// <summary>
        /// 把Mode数据转换为byte[]数据
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public static byte[] ConvertSpacetoData(NcPSoftSpaceMode mode)
        {
            // The block is always 512 bytes. Every offset written below falls inside it, and any
            // byte not written stays 0.
            var newData = new byte[512];
            // The chained assignment also sets NCPValidTag on the passed model to 0x5A, so the
            // caller's object changes as well as the buffer. ConvertDataToNcpSpace marks a block
            // valid when offset 0 holds 0x5A.
            newData[0] = mode.NCPValidTag = 0x5A;
            newData[1] = mode.NCPSoftSpaceVerision;
            // Version bytes 2 to 5 hold the program version parts and the file amendment number
            // that UpdateCardSoft parsed into the model.
            newData[2] = mode.NcpMajorVerSion;
            newData[3] = mode.NcpMinorVerSion;
            newData[4] = mode.NcpReviseVerSion;
            newData[5] = mode.NcpModifiedVerSion;
            // NCPStatus and NcpLastVersion close the 8-byte header; this method writes nothing in
            // 0x08..0x9F.
            newData[6] = mode.NCPStatus;
            newData[7] = mode.NcpLastVersion;
            //////////////////////////////////////////////////////////////
            SetData(newData, mode.ManufactureName, 0xA0, 32);
            // Only the cabinet name is encoded as UTF-8; the other strings go through ASCII. Each
            // string fills at most its field width and the rest of the field stays zero, so
            // 0xC0..0xDF holds the name.
            SetData(newData, mode.CabinetName, 0xC0, 32, true);
            // 16-bit values are stored low byte first. For example, a weight field of 1250, which
            // UpdateCardSoft derives from 12.5 times 100, becomes 0xE2 at 0xE0 and 0x04 at 0xE1.
            newData[0xE0] = (byte)mode.CabinetWeight;
            newData[0xE1] = (byte)(mode.CabinetWeight >> 8);
            // Spacing carries the point spacing times 1000, and width and height carry the
            // physical size times 10, as set in UpdateCardSoft; this method only splits them into
            // bytes.
            newData[0xE2] = (byte)mode.CabinetSpacing;
            newData[0xE3] = (byte)(mode.CabinetSpacing >> 8);
            newData[0xE4] = (byte)mode.CabinetWidth;
            newData[0xE5] = (byte)(mode.CabinetWidth >> 8);
            newData[0xE6] = (byte)mode.CabinetHigh;
            newData[0xE7] = (byte)(mode.CabinetHigh >> 8);
            //////////////////////////////////////////////////////////////
            newData[0xE8] = (byte)mode.CabinetPower;
            newData[0xE9] = (byte)(mode.CabinetPower >> 8);
            // The three 16-byte name fields sit at 0xEA, 0x120 and 0x130, and
            // ConvertDataToNcpSpace reads the same offsets and widths.
            SetData(newData, mode.ReceiveCardName, 0xEA, 16);
            SetData(newData, mode.DriverICName, 0x120, 16);
            SetData(newData, mode.DecodeICName, 0x130, 16);

            // These bytes are copied as they are. PowerApplyNum and CabinetFan already hold a
            // count in bits 6..0 and an enable flag in bit 7, packed by UpdateCardSoft.
            newData[0x140] = mode.DisplayLatency;
            newData[0x141] = (byte)mode.VsFreMax;
            newData[0x142] = (byte)(mode.VsFreMax >> 8);
            newData[0x143] = mode.PowerApplyNum;
            newData[0x144] = mode.CabinetFan;

            newData[0x145] = mode.DotDetectMode;
            /////////////////////////////////////////////////////
            newData[0x14B] = mode.CabinetLCDSupport;
            newData[0x14C] = mode.SmartLedTemperatureSupport;

            newData[0x14D] = mode.SmartLedtVoltageSupport;
            newData[0x14E] = mode.TempCalibrationSupport;
            newData[0x14F] = mode.DetectPointSupport;
            // VirtualType is the value ConvertsUtils.ConvertRGBV produced in UpdateCardSoft from
            // the first module's virtual colour data.
            newData[0x151] = mode.VirtualMode;
            newData[0x152] = mode.VirtualType;

            // When enabled, ScanCount arrives as 0x80 ORed with the scan count info; otherwise it
            // is 0.
            newData[0x154] = mode.ScanCount;
            /////////////////////////////////////////////////////////
            var moduleMO = CommonConstValue.Instance.ReceiverCardInstance.ControlParam.ModuleThreshodeConfig;
            if (moduleMO != null)
            {
                // Byte 0x156 is written again further down from IsSupportModuleThreshold, and that
                // later value is the one the returned buffer holds.
                newData[0x156] = 5;
                // Module voltages are stored in tenths and truncated to a byte, so 4.5 becomes 45.
                newData[0x157] = (byte)(moduleMO.VoltageFaultMinVal * 10.0);
                newData[0x158] = (byte)(moduleMO.VoltageFaultMaxVal * 10.0);

                // Temperatures use sign-and-magnitude: a negative value is stored as its absolute
                // value plus 128, so -10 becomes 138 (0x8A), while 30 stays 30.
                // GetNcpDataBy8bitPosAndNeg reverses this encoding.
                newData[0x159] = (byte)(moduleMO.TempFaultMinVal < 0 ? 0 - moduleMO.TempFaultMinVal + 128 : moduleMO.TempFaultMinVal);
                newData[0x15a] = (byte)(moduleMO.TempFaultMaxVal < 0 ? 0 - moduleMO.TempFaultMaxVal + 128 : moduleMO.TempFaultMaxVal);

                newData[0x15b] = (byte)(moduleMO.TempWarnMinVal < 0 ? 0 - moduleMO.TempWarnMinVal + 128 : moduleMO.TempWarnMinVal);
                newData[0x15c] = (byte)(moduleMO.TempWarnMaxVal < 0 ? 0 - moduleMO.TempWarnMaxVal + 128 : moduleMO.TempWarnMaxVal);
            }
            /////////////////////////////////////////////////////////
            //功能标志位
            newData[0x183] = (byte)mode.ColorTmpSpeedEnable;
            /////////////////////////////////////////////////////////
            newData[0x18B] = mode.NCPFreqPerSet;
            /////////////////////////////////////////////////////////
            newData[0x1C0] = (byte)mode.ColorTemperature;
            // The colour temperature spans 0x1C0 and 0x1C1, low byte first; the default 6500
            // (0x1964) is written as 0x64 then 0x19.
            newData[0x1C1] = (byte)(mode.ColorTemperature >> 8);

            // Byte 0x1CA is fixed at 2, and UTFData returns this byte (offset 458).
            newData[0x1CA] = 2;

            // ModeID sits in the last byte, 0x1FF, which CommonData returns (offset 511).
            // UpdateCardSoft sets it to the selected chip mode index plus one.
            newData[0x1FF] = mode.ModeID;

            //峰值亮度
            byte[] PeakBytes = BitConverter.GetBytes(mode.PeakBrightness);
            // BitConverter returns bytes in machine order, so on little-endian hosts the low byte
            // of PeakBrightness lands at 0x1CC. GetBrightnessInfo copies 0x1CC..0x1CF out again.
            newData[0x1CC] = PeakBytes[0];
            newData[0x1CD] = PeakBytes[1];
            //最大亮度能力
            byte[] MaxBytes = BitConverter.GetBytes(mode.MaxBrightness);
            newData[0x1CE] = MaxBytes[0];
            newData[0x1CF] = MaxBytes[1];
            //22bit开灰阶系数
            newData[0x1D1] = (byte)(ConstFunctionList.Instance.IsSupportNew22bit ? mode.Open22bitGrayCoefficient : 2);
            //22bit开灰阶个数
            newData[0x1D2] = (byte)(ConstFunctionList.Instance.IsSupportNew22bit ? mode.Open22bitGrayNumber : 0);
            //Gamma LumRatio设置字段
            newData[0x1D3] = mode.GammaLumRatio;

            //箱体的GUID功能开关(0x05 On,0x00 Off)
            newData[0x10F] = mode.GuidEnabled ? (byte)0x05 : (byte)0;

            //其他：偏移：0x1E1：bit0:IQ2.1 Enable
            newData[0x1E1] = mode.ImageQuality21NewEnable ? (byte)0x01 : (byte)0x00;

            //箱体GuID
            if (mode.CabinetGUID != null)
                Buffer.BlockCopy(mode.CabinetGUID, 0, newData, 272, mode.CabinetGUID.Length);
            //----------------------------------------------------------------------------------------------------
            newData[0x156] = mode.IsSupportModuleThreshold;

            // Fan start and stop temperatures are truncated to a byte, and bit 7 is set when the
            // source value is negative to mark the sign.
            byte _temp = (byte)mode.FanStartTemperature;
            if (mode.FanStartTemperature < 0)
            {
                _temp |= 0x80;
            }
            newData[0x160] = _temp;
            _temp = (byte)mode.FanStopTemperature;
            if (mode.FanStopTemperature < 0)
            {
                _temp |= 0x80;
            }
            newData[0x161] = _temp;
            // 箱体的风扇速度(0x05 On, 0x00 Off)
            newData[0x184] = (byte)(mode.CabinetFanSpeedEnabled ? 0x05 : 0x00);
            // Fan alarm and error values are 16-bit and stored low byte first across 0x162..0x165.
            newData[0x162] = (byte)(mode.CabinetFanAlarm);
            newData[0x163] = (byte)(mode.CabinetFanAlarm >> 8);
            newData[0x164] = (byte)(mode.CabinetFanError);
            newData[0x165] = (byte)(mode.CabinetFanError >> 8);
            newData[0x166] = mode.IsSupportSmokeMonitor;
            newData[0x167] = mode.CabinetDoorMonitor;
            // Cabinet voltage thresholds are scaled by 10 here. The temperature, humidity and
            // receiver-card bytes that follow are copied unchanged, because UpdateCardSoft already
            // stored the temperatures in sign-and-magnitude form.
            newData[0x168] = (byte)(mode.CabinetVolltageAlarmMin * 10.0);
            newData[0x169] = (byte)(mode.CabinetVolltageAlarmMax * 10.0);
            newData[0x16A] = mode.CabinetTemperatureAlarmMin;
            newData[0x16B] = mode.CabinetTemperatureAlarmMax;
            newData[0x16C] = mode.CabinetTemperatureErrorMin;
            newData[0x16D] = mode.CabinetTemperatureErrorMax;
            newData[0x16E] = mode.CabinetHumidityAlarmMin;
            newData[0x16F] = mode.CabinetHumidityAlarmMax;
            newData[0x170] = mode.RvCardTemperatureAlarmMin;
            newData[0x171] = mode.RvCardTemperatureAlarmMax;
            newData[0x172] = mode.RvCardTemperatureErrorMin;
            newData[0x173] = mode.RvCardTemperatureErrorMax;
            // The monitor flags at 0x174..0x179 hold 0x05 or 0x00.
            newData[0x174] = mode.IsSupportVolDetection;
            newData[0x175] = mode.IsCabineTemperatureMonitor;
            newData[0x176] = mode.IsCabineHumidityMonitor;
            newData[0x177] = mode.IsRvCardTemperatureMonitor;
            newData[0x178] = mode.IsModuleCableMonitor;
            newData[0x179] = mode.IsRvCardPhyTemperatureMonitor;
            newData[0x17A] = mode.RvCardPhyTemperatureAlarmMin;
            newData[0x17B] = mode.RvCardPhyTemperatureAlarmMax;
            newData[0x17C] = mode.RvCardPhyTemperatureErrorMin;
            newData[0x17D] = mode.RvCardPhyTemperatureErrorMax;
            /////////////////////////////////////////////////////
            //enable
            newData[0x17E] = 0x05;
            //转换3个使能的值
            #region 字节拼接
            var byteR = mode.IsCheckDataR ? (byte)0x01 : (byte)0x00;
            // Each check flag maps to one distinct bit of 0x17F: R is bit 0, G bit 1, B bit 2, and
            // decode A..D are bits 4..7, with bit 3 left clear. Because the bits never overlap,
            // adding them gives the same result as ORing them.
            var byteG = mode.IsCheckDataG ? (byte)(0x01 << 1) : (byte)0x00;
            var byteB = mode.IsCheckDataB ? (byte)(0x01 << 2) : (byte)0x00;
            var byteA = mode.IsCheckDecodeA ? (byte)(0x01 << 4) : (byte)0x00;
            var byteTypeB = mode.IsCheckDecodeB ? (byte)(0x01 << 5) : (byte)0x00;
            var byteTypeC = mode.IsCheckDecodeC ? (byte)(0x01 << 6) : (byte)0x00;
            var byteTypeD = mode.IsCheckDecodeD ? (byte)(0x01 << 7) : (byte)0x00;

            // The second group fills bits 0..4 of 0x180 for E, LAT, OE, Dclk and CTRL.
            var byteE = mode.IsCheckDecodeE ? (byte)0x01 : (byte)0x00;
            var byteLAT = mode.IsCheckDecodeLAT ? (byte)(0x01 << 1) : (byte)0x00;
            var byteOE = mode.IsCheckDecodeOE ? (byte)(0x01 << 2) : (byte)0x00;
            var byteDclk = mode.IsCheckDecodeDclk ? (byte)(0x01 << 3) : (byte)0x00;
            var byteCtrl = mode.IsCheckDecodeCTRL ? (byte)(0x01 << 4) : (byte)0x00;
            #endregion
            //写入参数回数组
            newData[0x17F] = (byte)(byteR + byteG + byteB + byteA + byteTypeB + byteTypeC + byteTypeD);
            // Example: R, B and A set give 1 + 4 + 16 = 21 (0x15) at 0x17F, and only E and OE set
            // give 1 + 4 = 5 at 0x180. ConvertDataToNcpSpace reads the same bit positions back.
            newData[0x180] = (byte)(byteE + byteLAT + byteOE + byteDclk + byteCtrl);
            return newData;
        }
        /// <summary>
        /// 获得箱体数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] GetCabnietData(byte[] data)
        {
            // Returns the first 450 bytes of the block; data must hold at least 450 bytes or
            // Array.Copy throws.
            byte[] buffer = new byte[450];
            Array.Copy(data, 0, buffer, 0, buffer.Length);
            return buffer;
        }
        /// <summary>
        /// 获得CommonData
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] CommonData(byte[] data)
        {
            // Offset 511 is 0x1FF, the ModeID byte in the layout ConvertSpacetoData writes. Data
            // shorter than 512 bytes throws IndexOutOfRangeException.
            byte[] buffer = new byte[1];
            buffer[0] = data[511];
            return buffer;
        }     /// <summary>
              /// 获得CommonData
              /// </summary>
              /// <param name="data"></param>
              /// <returns></returns>
        public static byte[] UTFData(byte[] data)
        {
            // Offset 458 is 0x1CA, the byte ConvertSpacetoData fixes at 2.
            byte[] buffer = new byte[1];
            buffer[0] = data[458];
            return buffer;
        }
        /// <summary>
        /// 获得最大亮度值
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] GetBrightnessInfo(byte[] data)
        {
            // Offsets 460..463 are 0x1CC..0x1CF, peak and maximum brightness, each low byte first.
            // Offset 467 is 0x1D3, the GammaLumRatio byte, placed at index 7; indexes 4 to 6 stay
            // 0.
            byte[] buffer = new byte[8];
            buffer[0] = data[460]; //峰值亮度
            buffer[1] = data[461];
            buffer[2] = data[462]; //能力亮度
            buffer[3] = data[463];
            buffer[7] = data[467];
            return buffer;
        }
        /// <summary>
        /// 获得22bit开灰阶信息
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] Get22bitNewInfo(byte[] data)
        {
            // Offsets 465 and 466 are 0x1D1 and 0x1D2, the 22-bit grey coefficient and grey count
            // bytes.
            byte[] buffer = new byte[2];
            buffer[0] = data[465];
            buffer[1] = data[466];
            return buffer;
        }

        /// <summary>
        /// 更新ncp下发的数据到程序
        /// </summary>
        /// <param name="card"></param>
        public static void UpdateCardSoft(ReceiverCard card)
        {
            // Nothing changes unless the card, its NcpSpace, PropertySet and FilePropertySet all
            // exist. The rest of the method still dereferences ChipList, Program.Version, VarData
            // and other members directly, so those must be present too.
            var ncpSpace = card?.NcpSpace;
            var curPro = card?.ConstData?.CabinetConstructionInfo?.PropertySet;
            var fileProperty = card?.ConstData?.CabinetConstructionInfo?.FilePropertySet;
            if (ncpSpace == null || curPro == null || fileProperty == null)
                return;
            // The selected chip model index picks the chip. With frequency version V1, the chip's
            // selected frequency default supplies NCPFreqPerSet; in any other case it gets 0x3C,
            // which is 60.
            var curChip = (IChipCommon)card.ChipList[card.SelectChipModelIndex];
            if (curChip != null && card?.FreqVersion == FreVerionEnum.V1)
            {
                ncpSpace.NCPFreqPerSet = (byte)curChip.FrequencyDefaults[curChip.SelectIndex].FixedValue;
            }
            else
            {
                //默认设置参数60Hz
                ncpSpace.NCPFreqPerSet = 0x3C;
            }

            //箱体名字
            ncpSpace.CabinetName = fileProperty.Name;
            //箱体重量
            ncpSpace.CabinetWeight = (ushort)(curPro.Weight * 100);
            // Physical sizes are stored in tenths and point spacing in thousandths. A missing size
            // falls back to 0.1, giving 1, and a missing spacing falls back to 0.001, giving 1. A
            // height of 50.0 becomes 500; weight and power are scaled by 100.
            ncpSpace.CabinetHigh = (ushort)((curPro.HeightPhysicalSize ?? 0.1F) * 10);
            ncpSpace.CabinetWidth = (ushort)((curPro.WidthPhysicalSize ?? 0.1F) * 10);
            ncpSpace.CabinetSpacing = (ushort)((curPro.PointSpacing ?? 0.001F) * 1000);
            ncpSpace.CabinetPower = (ushort)(curPro.RatedPower * 100);
            // The driver IC name is derived from the module driver chip type only when the model
            // has none yet, so a name already present is kept.
            if (string.IsNullOrEmpty(ncpSpace.DriverICName))
            {
                ncpSpace.DriverICName = ModuleChipTypeHelper.GetChipName((ModuleChipType)card.ConstData.CabinetConstructionInfo.ModuleDriverChipType);
            }
            // VsFreMax is stored times 100, so 60.0 becomes 6000.
            ncpSpace.VsFreMax = (ushort)(card.ConstData.CabinetConstructionInfo.VsFreMax * 100);
            ncpSpace.DotDetectMode = 0;

            var nums = new string[4];
            nums = card.Program.Version.TrimStart('V', 'v').Split('.');
            ncpSpace.NcpMajorVerSion = (byte)Convert.ToInt32(nums[0]);
            ncpSpace.NcpMinorVerSion = (byte)Convert.ToInt32(nums[1]);
            ncpSpace.NcpReviseVerSion = (byte)Convert.ToInt32(nums[2]);
            ncpSpace.NcpLastVersion = (byte)Convert.ToInt32(nums[3]);
            // The amendment number is converted to int and cast to its low byte, so 300 would
            // become 44.
            ncpSpace.NcpModifiedVerSion = (byte)Convert.ToInt32(fileProperty.AmendmentNum);
            ncpSpace.ManufactureName = fileProperty.Manufacturer;
            // Boolean features become 0x05 for on and 0x00 for off, the form ConvertSpacetoData
            // writes and UpdateSoftWareInfoToCard compares against.
            ncpSpace.CabinetLCDSupport = (byte)(curPro.FunctionFlagPropertySet.CabinetLCDSupport ? 0x05 : 0x00);
            ncpSpace.SmartLedTemperatureSupport = curPro.FunctionFlagPropertySet.ModuleTemperatureEnabled ? (byte)0x05 : (byte)0x00;
            ncpSpace.SmartLedtVoltageSupport = curPro.FunctionFlagPropertySet.ModuleVoltageEnabled ? (byte)0x05 : (byte)0x00;
            // With scan count enabled, the info value is ORed with 0x80, so info 3 gives 0x83;
            // when disabled the byte is 0.
            ncpSpace.ScanCount = curPro.FunctionFlagPropertySet.ScanCountEnable ? (byte)(0x80 | curPro.FunctionFlagPropertySet.ScanCountInfo) : (byte)(0x00);
            // The gamma luminance ratio is stored in tenths with bit 7 always set: 1.5 becomes 15
            // | 128 = 143 (0x8F).
            ncpSpace.GammaLumRatio = (byte)((int)(card.VarData.DisplayParam.GammaLumRatio * 10) | 128);
            ncpSpace.TempCalibrationSupport = 0x0;
            // Temperature calibration counts as supported when either the legacy calibration data
            // is non-empty or the newer calibration result reports CalcSuccess.
            if ((card.TempCalibrationInfo?.Data != null && card.TempCalibrationInfo?.Data.Length != 0) || (card.TemperatureCalibrationInfoNew != null && card.TemperatureCalibrationInfoNew.CalcSuccess))
            {
                ncpSpace.TempCalibrationSupport = 0x05;
            }
            //色温快速调整
            if (card.ChipListImageQuality?.Values?.Any() == true)
            {
                // Colour temperature speed-up is on (0x05) when any ImageEngineCollectInfo among
                // the chip image-quality values has IsColorTemperatureSpeedUp set. Values of other
                // types and null configs count as off.
                card.NcpSpace.ColorTmpSpeedEnable =
                    (ushort)(card.ChipListImageQuality?.Values.OfType<ImageEngineCollectInfo>().Select(x => x).Any(x => x.ImageQualityConfig?.IsColorTemperatureSpeedUp ?? false) == true
                    ? 0x05
                    : 0x00);
            }
            else
            {
                card.NcpSpace.ColorTmpSpeedEnable = (ushort)0;
            }
            //色温值 

            var isSet = false;
            // The colour temperature comes from the target gamut's white point when both that
            // point and the LED gamut are present. If either is missing, or the conversion gives
            // null or a negative first item, the fallback 6500 is used.
            var imgListWithKey = Helper.GetImageQualityList(card);
            if (imgListWithKey.Value?.ColorGamutInfo?.TargetColorGamnut?.WhitePoint != null
                && imgListWithKey.Value?.ColorGamutInfo?.LEDColorGamnut != null)
            {
                Tuple<double, double> kt = ColorManagerCoefConvert.GetTemperatureFromXY(imgListWithKey.Value.ColorGamutInfo.TargetColorGamnut.WhitePoint.X, imgListWithKey.Value.ColorGamutInfo.TargetColorGamnut.WhitePoint.Y);
                if (kt != null && kt.Item1 >= 0.0)
                {
                    // Item2 of the conversion result is taken as the colour temperature and
                    // truncated to ushort.
                    ncpSpace.ColorTemperature = (ushort)kt.Item2;
                    isSet = true;
                }
            }
            //默认赋值
            if (!isSet)
            {
                ncpSpace.ColorTemperature = 6500;
            }
            //箱体GUID
            ncpSpace.CabinetGUID = card.CabinetConfigGuid;
            //映射点侦测功能
            ncpSpace.DetectPointSupport = card.DetectPointConfig != null && card.DetectPointConfig.IsOpenDetectPoint
                ? (byte)(0x80 | (byte)card.DetectPointConfig.DetectPointType)
                : (byte)(0x00);
            //虚拟化信息
            var module = card.ConstData?.CabinetConstructionInfo?.ModuleInfos?.ElementAtOrDefault(0);
            // Virtual mode data is taken from the first module only, and only when it is in
            // virtual mode and has RGB data; otherwise VirtualMode and VirtualType keep their
            // previous values.
            if (module != null && module.IsVirtualMode && module.VirtualModeRGB != null)
            {
                ncpSpace.VirtualMode = (byte)module.VirtualMode;
                ncpSpace.VirtualType = ConvertsUtils.ConvertRGBV(module.VirtualMode, module.IndexVirtualColor, module.VirtualModeRGB);

            }
            // ModeID is one-based: chip model index 0 is stored as 1.
            ncpSpace.ModeID = (byte)(card.SelectChipModelIndex + 1);
            //峰值亮度及系统能力亮度
            var imageData = ImageQuiltyHelper.GetConfigByJson(card);
            // Image-quality entries are matched to the selected mode by reading a ModeName
            // property from each key through reflection. Keys without such a property drop out of
            // the match.
            var firstKt = imageData.Where(x => ((object)x.Key).GetType().GetProperty("ModeName")?.GetValue(x.Key).ToString() == card.Modes[card.SelectChipModelIndex]);
            if (firstKt != null)
            {
                // Among the matching entries, the 160 Hz collection is preferred; failing that,
                // the entry with the lowest CollectHz is used. Brightness values are written only
                // when that entry has LEDBrightInfo, so otherwise the previous ones remain.
                var imgInfo = firstKt.FirstOrDefault(x => x.Key.CollectHz == 160);
                if (imgInfo.Value == null)
                    imgInfo = firstKt.OrderBy(x => x.Key.CollectHz).FirstOrDefault();
                if (imgInfo.Value != null && imgInfo.Value != null && imgInfo.Value.LEDBrightInfo != null)
                {
                    // A missing brightness value falls back to 0, and each value is truncated to
                    // ushort.
                    ncpSpace.MaxBrightness = (ushort)(imgInfo.Value?.LEDBrightInfo?.MaxBrightness ?? 0);
                    ncpSpace.PeakBrightness = (ushort)(imgInfo.Value?.LEDBrightInfo?.PeakBrightness ?? 0);
                }
            }


            //箱体参数
            var funFlag = curPro?.FunctionFlagPropertySet;
            // When the function flag set is missing, the method returns here and leaves every
            // cabinet monitoring field below unchanged.
            if (funFlag == null)
                return;
            // Counts are clamped to 0..127 to fit bits 6..0, and bit 7 carries the enable flag.
            // For example, 3 fans with the flag on give 0x83, and 200 fans are clamped to 127.
            uint fansCount = (uint)Math.Max(0, funFlag.QuantityOfCabinetFans);
            fansCount = Math.Min(127, fansCount);
            fansCount =
                UIntOperationUtils.SetBitsValue(fansCount, 7, 7, (uint)(funFlag.QuantityOfCabinetFansEnabled ? 1 : 0));
            ncpSpace.CabinetFan = (byte)fansCount;

            // Fan temperatures and fan alarm values are copied unscaled; ConvertSpacetoData does
            // the byte packing for them.
            ncpSpace.FanStartTemperature = funFlag.StartFan;
            ncpSpace.FanStopTemperature = funFlag.StopFan;
            ncpSpace.CabinetFanSpeedEnabled = funFlag.CabinetFanSpeedEnabled;
            ncpSpace.CabinetFanAlarm = funFlag.CabinetFanAlarm;
            ncpSpace.CabinetFanError = funFlag.CabinetFanError;

            // The power supply count and its enable flag share one byte, packed the same way as
            // the fan count.
            uint powerNums = (uint)Math.Max(0, funFlag.QuantityOfCabinetPower);
            powerNums = Math.Min(127, powerNums);
            powerNums = UIntOperationUtils.SetBitsValue(powerNums, 7, 7, (uint)(funFlag.PowerEnabled ? 1 : 0));

            ncpSpace.PowerApplyNum = (byte)powerNums;
            // Voltage thresholds stay in their original units here and are multiplied by 10 when
            // serialized.
            ncpSpace.CabinetVolltageAlarmMin = funFlag.CabinetVolltageAlarmMin;
            ncpSpace.CabinetVolltageAlarmMax = funFlag.CabinetVolltageAlarmMax;
            ncpSpace.IsSupportVolDetection = funFlag.IsSupportVolDetection ? (byte)0x05 : (byte)0x00;
            ncpSpace.IsCabineTemperatureMonitor = funFlag.IsSupportCabinetTemperatureMonitoring ? (byte)0x05 : (byte)0x00;
            // Temperature thresholds are converted to sign-and-magnitude bytes now, so the model
            // holds the wire form: -20 becomes 148 (0x94).
            ncpSpace.CabinetTemperatureAlarmMin = GetDataBy8bitPosAndNeg(funFlag.CabinetTemperatureAlarmMin);
            ncpSpace.CabinetTemperatureAlarmMax = GetDataBy8bitPosAndNeg(funFlag.CabinetTemperatureAlarmMax);
            ncpSpace.CabinetTemperatureErrorMin = GetDataBy8bitPosAndNeg(funFlag.CabinetTemperatureErrorMin);
            ncpSpace.CabinetTemperatureErrorMax = GetDataBy8bitPosAndNeg(funFlag.CabinetTemperatureErrorMax);
            ncpSpace.IsCabineHumidityMonitor = funFlag.IsSupportCabinetHumidityMonitoring ? (byte)0x05 : (byte)0x00;
            ncpSpace.CabinetHumidityAlarmMin = funFlag.CabinetHumidityAlarmMin;
            ncpSpace.CabinetHumidityAlarmMax = funFlag.CabinetHumidityAlarmMax;

            // The door monitor type is packed like the fan count, with the type in bits 6..0 and
            // the enable flag in bit 7.
            uint doorType = (uint)Math.Max(0, funFlag.CabinetDoorMonitor);//箱体门监控类型
            doorType = Math.Min(127, doorType);
            doorType = UIntOperationUtils.SetBitsValue(doorType, 7, 7, (uint)(funFlag.CabinetDoorEnabled ? 1 : 0));
            ncpSpace.CabinetDoorMonitor = (byte)doorType;
            ncpSpace.IsSupportSmokeMonitor = funFlag.IsSupportCabinetSmokeMonitoring ? (byte)0x05 : (byte)0x00;
            ncpSpace.IsRvCardTemperatureMonitor = funFlag.IsRvCardTemperatureMonitor ? (byte)0x05 : (byte)0x00;
            ncpSpace.RvCardTemperatureAlarmMin = GetDataBy8bitPosAndNeg(funFlag.RvCardTemperatureAlarmMin);
            ncpSpace.RvCardTemperatureAlarmMax = GetDataBy8bitPosAndNeg(funFlag.RvCardTemperatureAlarmMax);
            ncpSpace.RvCardTemperatureErrorMin = GetDataBy8bitPosAndNeg(funFlag.RvCardTemperatureErrorMin);
            ncpSpace.RvCardTemperatureErrorMax = GetDataBy8bitPosAndNeg(funFlag.RvCardTemperatureErrorMax);
            //快捷命令无接收卡物理温度异常监控功能，NCP兼容历史版本 快捷命令无 0四代控制卡不支持温度异常监测 :2020.12.23
            ncpSpace.IsRvCardPhyTemperatureMonitor = funFlag.IsRvCardPhyTemperatureMonitor && ConstFunctionList.Instance.PhyTemperatureMoniter ? (byte)0x05 : (byte)0x00;
            ncpSpace.RvCardPhyTemperatureAlarmMin = GetDataBy8bitPosAndNeg(funFlag.RvCardPhyTemperatureAlarmMin);
            ncpSpace.RvCardPhyTemperatureAlarmMax = GetDataBy8bitPosAndNeg(funFlag.RvCardPhyTemperatureAlarmMax);
            ncpSpace.RvCardPhyTemperatureErrorMin = GetDataBy8bitPosAndNeg(funFlag.RvCardPhyTemperatureErrorMin);
            ncpSpace.RvCardPhyTemperatureErrorMax = GetDataBy8bitPosAndNeg(funFlag.RvCardPhyTemperatureErrorMax);
            ncpSpace.IsModuleCableMonitor = funFlag.IsModuleCableMonitor ? (byte)0x05 : (byte)0x00;
            ncpSpace.IsSupportModuleThreshold = funFlag.IsSupportModuleThreshold ? (byte)0x05 : (byte)0x00;

            //检查数据
            ncpSpace.IsCheckDataR = funFlag.IsCheckDataR;
            ncpSpace.IsCheckDataG = funFlag.IsCheckDataG;
            ncpSpace.IsCheckDataB = funFlag.IsCheckDataB;
            ncpSpace.IsCheckDecodeA = funFlag.IsCheckDecodeA;
            ncpSpace.IsCheckDecodeB = funFlag.IsCheckDecodeB;
            ncpSpace.IsCheckDecodeC = funFlag.IsCheckDecodeC;
            ncpSpace.IsCheckDecodeD = funFlag.IsCheckDecodeD;
            ncpSpace.IsCheckDecodeE = funFlag.IsCheckDecodeE;
            ncpSpace.IsCheckDecodeLAT = funFlag.IsCheckDecodeLAT;
            ncpSpace.IsCheckDecodeOE = funFlag.IsCheckDecodeOE;
            ncpSpace.IsCheckDecodeDclk = funFlag.IsCheckDecodeDclk;
            ncpSpace.IsCheckDecodeCTRL = funFlag.IsCheckDecodeCTRL;
            //驱动芯片版本
            ncpSpace.DriverChipVersion = card.ConstData.DriverChipVersion;
        }

        /// <summary>
        /// 更新NCPSpace的数据到箱体设置
        /// </summary>
        /// <param name="card"></param>
        public static void UpdateSoftWareInfoToCard(ReceiverCard card)
        {
            //本体数据
            if (card?.ConstData?.CabinetConstructionInfo == null || card.NcpSpace == null) return;
            // Beyond the guarded members, FilePropertySet, PropertySet, its
            // FunctionFlagPropertySet, DetectPointConfig and TempCalibrationInfo are dereferenced
            // without checks and must be non-null.
            var cabinetInfo = card.ConstData.CabinetConstructionInfo;
            cabinetInfo.FilePropertySet.Name = card.NcpSpace.CabinetName;
            // Each value reverses the scaling done in UpdateCardSoft: weight 1250 gives 12.5,
            // height 500 gives 50.0, and spacing 2500 gives 2.5.
            cabinetInfo.PropertySet.Weight = card.NcpSpace.CabinetWeight / 100.0f;
            cabinetInfo.PropertySet.HeightPhysicalSize = card.NcpSpace.CabinetHigh / 10.0f;
            cabinetInfo.PropertySet.WidthPhysicalSize = card.NcpSpace.CabinetWidth / 10.0f;
            cabinetInfo.PropertySet.PointSpacing = card.NcpSpace.CabinetSpacing / 1000.0f;
            // Rated power is divided by 100 and rounded to two decimals, so 1234 gives 12.34.
            cabinetInfo.PropertySet.RatedPower = Math.Round(card.NcpSpace.CabinetPower / 100.0f, 2);
            cabinetInfo.VsFreMax = card.NcpSpace.VsFreMax / 100.0f;
            cabinetInfo.PropertySet.FunctionFlagPropertySet.IsSupportVolDetection =
                card.NcpSpace.IsSupportVolDetection > 0;
            {
                //3.0.0102 快捷命令增加箱体映射点侦测透传
                card.DetectPointConfig.IsOpenDetectPoint = (card.NcpSpace.DetectPointSupport & 0x80) == 0x80;
                // Bit 7 alone sets IsOpenDetectPoint. The low seven bits select the detect type: 0
                // is None, 1 is Type_2, 2 is Type_4 and 3 is Type_8; any other value leaves the
                // current type as it is.
                if ((card.NcpSpace.DetectPointSupport & 127) == 0)
                {
                    card.DetectPointConfig.DetectPointType = HWDetectPointType.None;
                }
                else if ((card.NcpSpace.DetectPointSupport & 127) == 1)
                {
                    card.DetectPointConfig.DetectPointType = HWDetectPointType.Type_2;
                }
                else if ((card.NcpSpace.DetectPointSupport & 127) == 2)
                {
                    card.DetectPointConfig.DetectPointType = HWDetectPointType.Type_4;
                }
                else if ((card.NcpSpace.DetectPointSupport & 127) == 3)
                {
                    card.DetectPointConfig.DetectPointType = HWDetectPointType.Type_8;
                }
            }

            // The amendment number and manufacturer are copied back unchanged.
            card.ConstData.CabinetConstructionInfo.FilePropertySet.AmendmentNum =
                (int)card.NcpSpace.NcpModifiedVerSion;
            card.ConstData.CabinetConstructionInfo.FilePropertySet.Manufacturer =
                card.NcpSpace.ManufactureName;
            card.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet.IsSupportVolDetection =
                card.NcpSpace.IsSupportVolDetection > 0;
            // The calibration and LCD flags count as on only for exactly 0x05; any other byte
            // reads as off.
            card.TempCalibrationInfo.IsThermaCalEn = (card.NcpSpace.TempCalibrationSupport == 0x5);
            card.ConstData.CabinetConstructionInfo.PropertySet.FunctionFlagPropertySet.CabinetLCDSupport =
                (card.NcpSpace.CabinetLCDSupport == 0x5);
            // The cabinet file is marked NewCalculated, and its description and client order
            // number are cleared.
            card.ConstData.CabinetConstructionInfo.FilePropertySet.NewState =
                CabinetFileStatusNew.NewCalculated;
            card.ConstData.CabinetConstructionInfo.FilePropertySet.Description = string.Empty;
            card.ConstData.CabinetConstructionInfo.FilePropertySet.ClientOrderNo = string.Empty;

            //箱体参数
            var funFlag = card?.ConstData?.CabinetConstructionInfo?.PropertySet.FunctionFlagPropertySet;
            var ncp = card.NcpSpace;
            // Packed bytes are split back into bit 7 as the enable flag and bits 6..0 as the
            // count, so 0x83 gives enabled with 3 fans.
            funFlag.QuantityOfCabinetFansEnabled =
                ByteOperation.GetBitsValue(ncp.CabinetFan, 7, 7) == 1;
            funFlag.QuantityOfCabinetFans = (int)ByteOperation.GetBitsValue(ncp.CabinetFan, 6, 0);
            funFlag.StartFan = ncp.FanStartTemperature;
            funFlag.StopFan = ncp.FanStopTemperature;
            funFlag.CabinetFanSpeedEnabled = ncp.CabinetFanSpeedEnabled;
            funFlag.CabinetFanAlarm = ncp.CabinetFanAlarm;
            funFlag.CabinetFanError = ncp.CabinetFanError;

            funFlag.PowerEnabled = ByteOperation.GetBitsValue(ncp.PowerApplyNum, 7, 7) == 1;
            funFlag.QuantityOfCabinetPower = (int)ByteOperation.GetBitsValue(ncp.PowerApplyNum, 6, 0);
            // Voltage bytes are divided by 10, so a stored 45 becomes 4.5.
            funFlag.CabinetVolltageAlarmMin = ncp.CabinetVolltageAlarmMin / 10.0;
            funFlag.CabinetVolltageAlarmMax = ncp.CabinetVolltageAlarmMax / 10.0;
            funFlag.IsSupportVolDetection = ncp.IsSupportVolDetection == 0x5;
            funFlag.IsSupportCabinetTemperatureMonitoring = ncp.IsCabineTemperatureMonitor == 0x5;
            // Temperatures are decoded from sign-and-magnitude: 148 has bit 7 set and low bits 20,
            // giving -20, while 30 stays 30.
            funFlag.CabinetTemperatureAlarmMin = GetNcpDataBy8bitPosAndNeg(ncp.CabinetTemperatureAlarmMin);
            funFlag.CabinetTemperatureAlarmMax = GetNcpDataBy8bitPosAndNeg(ncp.CabinetTemperatureAlarmMax);
            funFlag.CabinetTemperatureErrorMin = GetNcpDataBy8bitPosAndNeg(ncp.CabinetTemperatureErrorMin);
            funFlag.CabinetTemperatureErrorMax = GetNcpDataBy8bitPosAndNeg(ncp.CabinetTemperatureErrorMax);
            funFlag.IsSupportCabinetHumidityMonitoring = ncp.IsCabineHumidityMonitor == 0x5;
            funFlag.CabinetHumidityAlarmMin = ncp.CabinetHumidityAlarmMin;
            funFlag.CabinetHumidityAlarmMax = ncp.CabinetHumidityAlarmMax;
            funFlag.CabinetDoorEnabled = ByteOperation.GetBitsValue(ncp.CabinetDoorMonitor, 7, 7) == 1;
            funFlag.CabinetDoorMonitor = (int)ByteOperation.GetBitsValue(ncp.CabinetDoorMonitor, 6, 0);
            funFlag.IsSupportCabinetSmokeMonitoring = ncp.IsSupportSmokeMonitor == 0x5;
            funFlag.IsRvCardTemperatureMonitor = ncp.IsRvCardTemperatureMonitor == 0x5;
            funFlag.RvCardTemperatureAlarmMin = GetNcpDataBy8bitPosAndNeg(ncp.RvCardTemperatureAlarmMin);
            funFlag.RvCardTemperatureAlarmMax = GetNcpDataBy8bitPosAndNeg(ncp.RvCardTemperatureAlarmMax);
            funFlag.RvCardTemperatureErrorMin = GetNcpDataBy8bitPosAndNeg(ncp.RvCardTemperatureErrorMin);
            funFlag.RvCardTemperatureErrorMax = GetNcpDataBy8bitPosAndNeg(ncp.RvCardTemperatureErrorMax);

            funFlag.IsRvCardPhyTemperatureMonitor = ncp.IsRvCardPhyTemperatureMonitor == 0x5;
            funFlag.RvCardPhyTemperatureAlarmMin = GetNcpDataBy8bitPosAndNeg(ncp.RvCardPhyTemperatureAlarmMin);
            funFlag.RvCardPhyTemperatureAlarmMax = GetNcpDataBy8bitPosAndNeg(ncp.RvCardPhyTemperatureAlarmMax);
            funFlag.RvCardPhyTemperatureErrorMin = GetNcpDataBy8bitPosAndNeg(ncp.RvCardPhyTemperatureErrorMin);
            funFlag.RvCardPhyTemperatureErrorMax = GetNcpDataBy8bitPosAndNeg(ncp.RvCardPhyTemperatureErrorMax);
            funFlag.IsModuleCableMonitor = ncp.IsModuleCableMonitor == 0x5;
            funFlag.IsSupportModuleThreshold = ncp.IsSupportModuleThreshold == 0x5;
            // Module temperature and voltage support come back on only for exactly 0x05.
            funFlag.ModuleTemperatureEnabled = ncp.SmartLedTemperatureSupport == 0x5;
            funFlag.ModuleVoltageEnabled = ncp.SmartLedtVoltageSupport == 0x5;
            //检查数据
            funFlag.IsCheckDataR = ncp.IsCheckDataR;
            funFlag.IsCheckDataG = ncp.IsCheckDataG;
            funFlag.IsCheckDataB = ncp.IsCheckDataB;
            funFlag.IsCheckDecodeA = ncp.IsCheckDecodeA;
            funFlag.IsCheckDecodeB = ncp.IsCheckDecodeB;
            funFlag.IsCheckDecodeC = ncp.IsCheckDecodeC;
            funFlag.IsCheckDecodeD = ncp.IsCheckDecodeD;
            funFlag.IsCheckDecodeE = ncp.IsCheckDecodeE;
            funFlag.IsCheckDecodeLAT = ncp.IsCheckDecodeLAT;
            funFlag.IsCheckDecodeOE = ncp.IsCheckDecodeOE;
            funFlag.IsCheckDecodeDclk = ncp.IsCheckDecodeDclk;
            funFlag.IsCheckDecodeCTRL = ncp.IsCheckDecodeCTRL;
            //驱动芯片版本
            card.ConstData.DriverChipVersion = ncp.DriverChipVersion;
        }

        /// <summary>
        /// Returns null when the block is null or shorter than
        /// ThirdGenerationAddressMappingScanBoard.SoftWareSpaceOccupancy. Otherwise it builds a new
        /// model from the same offsets ConvertSpacetoData writes.
        /// </summary>
        public static NcPSoftSpaceMode ConvertDataToNcpSpace(byte[] data)
        {
            if (data == null || data.Length < ThirdGenerationAddressMappingScanBoard.SoftWareSpaceOccupancy)
            {
                return null;
            }

            var space = new NcPSoftSpaceMode();
            space.NCPFreqPerSet = data[0x18B];
            // A zero frequency byte is replaced by 60.
            if (space.NCPFreqPerSet <= 0 || space.NCPFreqPerSet > 360)
            {
                space.NCPFreqPerSet = 60;
            }
            space.NCPValidTag = data[0x00];
            space.NcpValid = data[0x00] == 0x5A;
            var temparr = new byte[32];

            // Colour temperature, mode ID and brightness are read before the validity check, so
            // they are filled even for a blank block.
            space.ColorTmpSpeedEnable = data[0x183];
            space.ColorTemperature = (ushort)(data[0x1C1] << 8 | data[0x1C0]);
            space.ModeID = data[0x1FF];
            space.PeakBrightness = (ushort)(data[0x1CD] << 8 | data[0x1CC]);
            space.MaxBrightness = (ushort)(data[0x1CF] << 8 | data[0x1CE]);
            // A tag of 0x00 or 0x5C is treated as an unwritten space. The method returns early
            // with a timestamped cabinet name ending in "_Read", the tag forced to 0x5A, soft
            // space version 0x10 and modified version 0, leaving the other fields at their
            // defaults.
            if (space.NCPValidTag == 0x00 || space.NCPValidTag == 0x5C)
            {
                space.CabinetName = DateTime.Now.ToString("yyyyMMddHHmmss") + "_Read"; ;
                space.NcpValid = true;
                space.NCPValidTag = 0x5A;
                space.NCPSoftSpaceVerision = 0x10;
                space.NcpModifiedVerSion = 0;
                return space;

            }

            // Any other tag, including unknown ones, is normalised to 0x5A and the block is parsed
            // in full.
            space.NCPValidTag = 0x5A;//典型项目
            Array.Copy(data, 0xA0, temparr, 0, 32);
            // Strings are decoded as UTF-8 and cut at the first NUL, which drops the zero padding
            // SetData leaves. The cabinet name is also trimmed and gets the "_Read" suffix.
            space.ManufactureName = Encoding.UTF8.GetString(temparr).Split('\0')[0];

            Array.Copy(data, 0xC0, temparr, 0, 32);
            space.CabinetName = Encoding.UTF8.GetString(temparr).Split('\0')[0].Trim() + "_Read";

            space.NCPSoftSpaceVerision = data[0x01];
            space.NcpMajorVerSion = data[0x02];
            space.NcpMinorVerSion = data[0x03];
            space.NcpReviseVerSion = data[0x04];
            space.NcpModifiedVerSion = data[0x05];
            space.NCPStatus = data[0x06];
            space.NcpLastVersion = data[0x07];

            space.CabinetWeight = (ushort)(data[0xE1] << 8 | data[0xE0]);
            space.CabinetSpacing = (ushort)(data[0xE3] << 8 | data[0xE2]);
            space.CabinetWidth = (ushort)(data[0xE5] << 8 | data[0xE4]);
            space.CabinetHigh = (ushort)(data[0xE7] << 8 | data[0xE6]);
            space.CabinetPower = (ushort)(data[0xE9] << 8 | data[0xE8]);

            // The 16-byte names below are decoded whole, so any zero padding stays in the
            // resulting strings.
            temparr = new byte[16];
            Array.Copy(data, 0xEA, temparr, 0, 16);
            space.ReceiveCardName = Encoding.UTF8.GetString(temparr);

            Array.Copy(data, 0x120, temparr, 0, 16);
            space.DriverICName = Encoding.UTF8.GetString(temparr);

            Array.Copy(data, 0x130, temparr, 0, 16);
            space.DecodeICName = Encoding.UTF8.GetString(temparr);

            space.DisplayLatency = data[0x140];
            space.VsFreMax = (ushort)(data[0x142] << 8 | data[0x141]);
            // PowerApplyNum and CabinetFan stay packed, with the count in bits 6..0 and the enable
            // flag in bit 7, for UpdateSoftWareInfoToCard to split.
            space.PowerApplyNum = data[0x143];
            space.CabinetFan = data[0x144];

            space.DotDetectMode = data[0x145];

            space.CabinetLCDSupport = data[0x14B];
            space.SmartLedTemperatureSupport = data[0x14C];
            space.SmartLedtVoltageSupport = data[0x14D];
            space.TempCalibrationSupport = data[0x14E];
            space.DetectPointSupport = data[0x14F];
            space.VirtualMode = data[0x151];
            space.VirtualType = data[0x152];
            //---------------------------------------------------------------------
            space.IsSupportVolDetection = (data[0x153]);
            space.IsSupportModuleThreshold = (data[0x156]);
            // Fan temperatures, alarm values and thresholds are copied as raw byte values.
            // Voltages stay in tenths and temperatures stay in sign-and-magnitude until
            // UpdateSoftWareInfoToCard converts them.
            space.FanStartTemperature = ((float)data[0x160]);
            space.FanStopTemperature = ((float)data[0x161]);
            //箱体的风扇速度(0x05 On, 0x00 Off)
            space.CabinetFanSpeedEnabled = (data[0x184]) != 0;
            // The 16-bit fan alarm and error values are rebuilt low byte first.
            space.CabinetFanAlarm = (data[0x163]) << 8 | (data[0x162]);
            space.CabinetFanError = (data[0x165]) << 8 | (data[0x164]);
            space.IsSupportSmokeMonitor = (data[0x166]);
            space.CabinetDoorMonitor = (data[0x167]);
            space.CabinetVolltageAlarmMin = ((double)data[0x168]);
            space.CabinetVolltageAlarmMax = ((double)data[0x169]);
            space.CabinetTemperatureAlarmMin = (data[0x16A]);
            space.CabinetTemperatureAlarmMax = (data[0x16B]);
            space.CabinetTemperatureErrorMin = (data[0x16C]);
            space.CabinetTemperatureErrorMax = (data[0x16D]);
            space.CabinetHumidityAlarmMin = (data[0x16E]);
            space.CabinetHumidityAlarmMax = (data[0x16F]);
            space.RvCardTemperatureAlarmMin = (data[0x170]);
            space.RvCardTemperatureAlarmMax = (data[0x171]);
            space.RvCardTemperatureErrorMin = (data[0x172]);
            space.RvCardTemperatureErrorMax = (data[0x173]);
            space.IsSupportVolDetection = (data[0x174]);
            space.IsCabineTemperatureMonitor = (data[0x175]);
            space.IsCabineHumidityMonitor = (data[0x176]);
            space.IsRvCardTemperatureMonitor = (data[0x177]);
            space.IsModuleCableMonitor = (data[0x178]);
            //22bit
            space.Open22bitGrayCoefficient = data[0x1D1];
            space.Open22bitGrayNumber = data[0x1D2];
            //Gamma LumRatio设置字段
            space.GammaLumRatio = data[0x1D3];

            //检查数据
            space.IsCheckDataR = ByteOperation.GetBitsValue(data[0x17F], 0, 0) == 1;
            space.IsCheckDataG = ByteOperation.GetBitsValue(data[0x17F], 1, 1) == 1;
            space.IsCheckDataB = ByteOperation.GetBitsValue(data[0x17F], 2, 2) == 1;
            space.IsCheckDecodeA = ByteOperation.GetBitsValue(data[0x17F], 4, 4) == 1;
            space.IsCheckDecodeB = ByteOperation.GetBitsValue(data[0x17F], 5, 5) == 1;
            space.IsCheckDecodeC = ByteOperation.GetBitsValue(data[0x17F], 6, 6) == 1;
            space.IsCheckDecodeD = ByteOperation.GetBitsValue(data[0x17F], 7, 7) == 1;
            space.IsCheckDecodeE = ByteOperation.GetBitsValue(data[0x180], 0, 0) == 1;
            space.IsCheckDecodeLAT = ByteOperation.GetBitsValue(data[0x180], 1, 1) == 1;
            space.IsCheckDecodeOE = ByteOperation.GetBitsValue(data[0x180], 2, 2) == 1;
            space.IsCheckDecodeDclk = ByteOperation.GetBitsValue(data[0x180], 3, 3) == 1;
            space.IsCheckDecodeCTRL = ByteOperation.GetBitsValue(data[0x180], 4, 4) == 1;

            //驱动芯片版本
            if (ByteOperation.GetBitsValue(data[0x187], 7, 4) == 0x05)
            {
                // The driver chip version is created only when the high nibble of 0x187 is 5. The
                // low nibble gives the main version, and 0x188 and 0x189 give the sub version and
                // revision, so bytes 0x53, 0x02, 0x07 read as 3, 2, 7. Otherwise DriverChipVersion
                // keeps the model's default.
                space.DriverChipVersion = new DirverChipVersion();
                space.DriverChipVersion.MainVer = (int)ByteOperation.GetBitsValue(data[0x187], 3, 0);
                space.DriverChipVersion.SubVer = (int)ByteOperation.GetBitsValue(data[0x188], 7, 0);
                space.DriverChipVersion.Revision = (int)ByteOperation.GetBitsValue(data[0x189], 7, 0);
            }

            return space;
        }

        /// <summary>
        /// Builds a model from a two-bytes-per-value layout: weight at 0x00, power at 0x02, width
        /// at 0x06 and height at 0x08, each restored by RestoreByteArray and multiplied by 100.
        /// Bytes 0x04..0x05 are not read, spacing is fixed at 1000, and data must hold at least 10
        /// bytes.
        /// </summary>
        public static NcPSoftSpaceMode ConvertDataToNcpSpaceByBin(byte[] data)
        {
            var space = new NcPSoftSpaceMode();

            space.CabinetWeight = (ushort)(RestoreByteArray(data, 0x00) * 100);
            space.CabinetPower = (ushort)(RestoreByteArray(data, 0x02) * 100);
            space.CabinetWidth = (ushort)(RestoreByteArray(data, 0x06) * 100);
            space.CabinetHigh = (ushort)(RestoreByteArray(data, 0x08) * 100);
            space.CabinetSpacing = 1000;

            return space;
        }

        /// <summary>
        /// The first byte is the integer part, and the first two decimal digits of the next byte
        /// are the fraction. For example, [12, 5] reads "05" and gives 12.05, and [12, 250] reads
        /// "25" and gives 12.25. Both bytes, at offset and offset + 1, must exist.
        /// </summary>
        static float RestoreByteArray(byte[] array, int offset)
        {
            var x1 = float.Parse(array[offset].ToString());
            var x2decimal = array[offset + 1];
            var x2str = x2decimal.ToString().PadLeft(2, '0').Substring(0, 2);
            float x2 = Convert.ToSingle(x2str) / 100F;
            return x1 + x2;
        }


        /// <summary>
        /// 存储数据到data的字段中
        /// </summary>
        /// <param name="data"></param>
        /// <param name="str"></param>
        /// <param name="curLenth"></param>
        /// <param name="maxLenth"></param>
        private static void SetData(byte[] data, string str, int curLenth, int maxLenth, bool isUTF8 = false)
        {
            // Copies the encoded string into data starting at index curLenth, truncating to
            // maxLenth bytes, so a 40-byte name in a 32-byte field keeps its first 32 bytes. A
            // null or empty string writes nothing, and the field keeps whatever the buffer held.
            if (isUTF8)
            {
                if (string.IsNullOrEmpty(str)) return;
                byte[] DateToWriteFirstStirng = Encoding.UTF8.GetBytes(str);
                if (DateToWriteFirstStirng.Length > maxLenth)
                {
                    Array.Copy(DateToWriteFirstStirng, 0, data, curLenth, maxLenth);
                }
                else
                {
                    Array.Copy(DateToWriteFirstStirng, 0, data, curLenth, DateToWriteFirstStirng.Length);
                }
            }
            else
            {
                if (string.IsNullOrEmpty(str)) return;
                // Encoding.ASCII replaces characters outside ASCII with '?', so only the UTF-8
                // branch keeps non-ASCII names intact.
                byte[] DateToWriteFirstStirng = Encoding.ASCII.GetBytes(str);
                if (DateToWriteFirstStirng.Length > maxLenth)
                {
                    Array.Copy(DateToWriteFirstStirng, 0, data, curLenth, maxLenth);
                }
                else
                {
                    Array.Copy(DateToWriteFirstStirng, 0, data, curLenth, DateToWriteFirstStirng.Length);
                }
            }
        }

        //8位表达正负数
        static byte GetDataBy8bitPosAndNeg(int val)
        {
            // Encodes a value as sign-and-magnitude in one byte: -20 becomes 20 + 128 = 148. The
            // range that round-trips through GetNcpDataBy8bitPosAndNeg is -127..127.
            return (byte)(val < 0 ? 0 - val + 128 : val);
        }
        //8位表达正负数
        static int GetNcpDataBy8bitPosAndNeg(byte val)
        {
            // Bit 7 marks a negative value and bits 6..0 hold the magnitude: 148 gives -20, 20
            // gives 20, and 128 gives 0.
            return (int)(ByteOperation.GetBitsValue(val, 7, 7) > 0 ? 0 - ByteOperation.GetBitsValue(val, 6, 0) : ByteOperation.GetBitsValue(val, 6, 0));
        }
    }
}
