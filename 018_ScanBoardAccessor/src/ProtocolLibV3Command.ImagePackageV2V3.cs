/*
 * Builds the precise-grayscale calibration writes for the receiver card's current chip mode and
 * sends them as register packets in the 0x37000000 address space. Both methods look up the
 * coefficient set whose ModeName matches the selected mode. For each entry they pick a layout (1,
 * 2/3 or 4) from which coefficient arrays are all zero, copy the arrays into fixed-size buffers,
 * and send each buffer through GetPackage and SendPackage. GetImagePackageV3 gives each entry its
 * own 0x10000-wide window. GetImagePackageV2 uses per-frequency windows and matches entries to
 * them by FixedValue. Both read the current gray depth from the caller's field blocks to compute
 * the bit-depth byte they send.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ChipCommon.Helper;
using ChipCommon.Interfaces;
using ChipCommon.Model;
using Common.ImageQuality;
using Common.ImageQuality.CommonData;
using Common.ImageQuality.Helper;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ChipManager;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon.Helper;
using Nova.SampleFrameWork.Common;
using Nova.SILayer.HardwareWrapper;
using PDLayer.Bin;
using ProtocalLibComomon;
using BRARARIO.ControllerMode.Equipment;

namespace ScanBoardAccessor
{
   public partial class ProtocolLibV3Command : IParamCommand
   {
        /// <summary>
        /// Sends one set of registers per coefficient entry of the current mode. fieldBlocks must
        /// hold each entry's control block at window offset 0x20, because the gray depth is read
        /// from it. isPublicD, listEquip and isBroad are passed unchanged to every SendPackage
        /// call.
        /// </summary>
        public void GetImagePackageV3(List<Block> fieldBlocks, IChipCommon chip, ICommunication2 chip2,
         bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            // Nothing is sent when the card has no calibration data at all.
            var p = CommonConstValue.Instance.ReceiverCardInstance.MutiModeCalibrationInfo.PreciseGrayscaleCoefsList;
            if (p==null || p.Count==0)
            {
                return;
            }
            // Selects the coefficient set whose ModeName equals the name of the chip mode at
            // SelectChipModelIndex. Find yields null when no set matches, and the next lines treat
            // that like an empty set.
            var preciseGrayscaleCoefsList = CommonConstValue.Instance.ReceiverCardInstance.MutiModeCalibrationInfo?.PreciseGrayscaleCoefsList.
                    Find(item => item.ModeName == CommonConstValue.Instance.ReceiverCardInstance.Modes[CommonConstValue.Instance.ReceiverCardInstance.SelectChipModelIndex]);
            var preciseGrayscaleCoefs = preciseGrayscaleCoefsList?.PreciseGrayscaleCoefsList;
            if (preciseGrayscaleCoefs == null || preciseGrayscaleCoefs.Count == 0)
            {
                return;
            }
            // Default buffers. Each layout branch reallocates every buffer it sends, so contents
            // never carry over from one entry to the next.
            byte[] eveData = new byte[2048];
            byte[] odData = new byte[2048];
            byte[] msData = new byte[2048];

            byte[] err_lutEve = new byte[(512)];
            byte[] err_lutOd = new byte[(512)];
            byte[] err_lutMs = new byte[(512)];

            byte[] magnitude = new byte[(16)];

            byte[] dataBitDepth = new byte[6];

            // Window-relative offsets for the first sent entry. Each is added to 0x37000000 when
            // sent and moved up by 0x10000 after an entry is sent; e.g. the eve data of the third
            // sent entry goes to 0x37000000 + 0x800 + 0x20000 = 0x37020800.
            uint eve_offset_base = 0x800;
            uint od_offset_base = 0x1000;
            uint ms_offset_base = 0x1800;

            uint err_lutEve_offset_base = 0x3000;
            uint err_lutOd_offset_base = 0x3200;
            uint err_lutMs_offset_base = 0x3400;

            uint bitDepth_offset_base = 0x2010;
            uint magnitude_offset_base = 0x2000;

            byte[] isEnOds = new byte[1];

            // Layout-4 extras: the trailing magnitude bytes go to 0x203F, and the quantization
            // bytes five bytes later at 0x2044.
            uint classify_valid_addr_offset = 0x203F;
            uint DoubleG_addr_offset = classify_valid_addr_offset + 5;

            // PWM LUT targets for layout 4. 0x3000 and 0x3400 equal the eve and ms error-LUT
            // bases, so layout 4 writes the same R and B offsets layouts 2/3 use, while G goes to
            // 0x3300 rather than 0x3200.
            uint FLE_R_coef_offset = 0x3000;
            uint FLE_G_coef_offset = 0x3300;
            uint FLE_B_coef_offset = 0x3400;

            List<Block> allFieldBlocks = new List<Block>();
            // The is test is false for null, so allFieldBlocks holds only the non-null blocks, in
            // caller order.
            foreach (var block in fieldBlocks) if (block is Block) allFieldBlocks.Add(block);

            if (preciseGrayscaleCoefs == null || preciseGrayscaleCoefs.Count == 0)
            {
                return;
            }

            for (var i = 0; i < preciseGrayscaleCoefs.Count; i++)
            {
                // Starts from the image link reported by the card, then overrides it from the
                // data. An all-zero Magnitude24bit gives 0 (no BGrayCoefData) or 4; otherwise an
                // all-zero BGrayCoefData gives 1; otherwise a non-zero Magnitude gives 0. Only
                // when none apply does the card's value stand, which is how layouts 2 and 3 are
                // reached. Layout 0, or a value outside 1 to 4, sends nothing and leaves the
                // offsets where they are.
                int selectBitWide = preciseGrayscaleCoefs == null ? 0 : ImageEngineHelper.GetCurrentImageLinkFromCard();
                if (IsAreAllZero(preciseGrayscaleCoefs[i].Magnitude24bit))
                {
                    if (preciseGrayscaleCoefs[i].BGrayCoefData == null)
                        selectBitWide = 0;
                    else
                        selectBitWide = 4;
                }

                else if (IsAreAllZero(preciseGrayscaleCoefs[i].BGrayCoefData))
                    selectBitWide = 1;
                else if (!IsAreAllZero(preciseGrayscaleCoefs[i].Magnitude))
                    selectBitWide = 0;

                int current_Gray_Depth = 0;
                // Bit 7 of the bit-depth byte carries the high-valid capability: 128 is added when
                // IsHighValid is set.
                int Brightness_Capacity_En = (CommonConstValue.Instance.ReceiverCardInstance.ConstData.CapabilityParam.IsHighValid == true) ? 128 : 0;
                if (allFieldBlocks != null)
                {
                    // The control block for entry i is the one registered at 0x37000000 + (i <<
                    // 16) + 0x20, e.g. 0x37010020 for i = 1.
                    var addrBlock = allFieldBlocks.FirstOrDefault(block => block.RegisterAddr == (0x37000000u + (uint)(i << 16) + 0x20));
                    var chipProp = NormalSingleton<ChipManager>.Instance.GetChipBaseProp((ModuleChipType)card.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType);
                    // The chip-type offset counts 8-byte rows; the gray depth is the low 7 bits of
                    // that row's first byte, e.g. offset 3 reads Data[24] & 0x7f.
                    int normalCurrentGrayDepthOffset = SendPackageHelper.GetV3GrayDepthOffset(card.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType);
                    current_Gray_Depth = addrBlock.Data[(normalCurrentGrayDepthOffset) * 8 + 0] & 0x7f;
                }
                else
                {
                    current_Gray_Depth = (int)CommonConstValue.Instance.ReceiverCardInstance.ConstData.CapabilityParam.GrayDepth;
                }
                // Layouts above 1 extend the current depth by the entry's GrayExtendBit; layouts 0
                // and 1 use a fixed 18. Example: depth 14, GrayExtendBit 2 and IsHighValid set
                // give 14 + 2 + 128 = 144.
                byte selectedBitDepth = (byte)((selectBitWide > 1) ? (current_Gray_Depth + preciseGrayscaleCoefs[i].GrayExtendBit) : 18);
                selectedBitDepth = (byte)(Brightness_Capacity_En + selectedBitDepth);

                // Written back into the entry because dataBitDepth below reads SelectBitDepth from
                // it. Its first byte comes from the entry's own SelectBitWide property, not from
                // the local selectBitWide.
                preciseGrayscaleCoefs[i].SelectBitDepth = selectedBitDepth;

                if (selectBitWide == 2 || selectBitWide == 3)
                {
                    // Each 24-bit coefficient array starts with a width-byte error LUT followed by
                    // the data proper. The data is 1978 bytes in both layouts (2234 - 256 and 2490
                    // - 512), so it fits the 2048-byte data buffers.
                    int width = (selectBitWide == 2) ? 256 : 512;
                    int originalWide = (selectBitWide == 2) ? 2234 : 2490;

                    eveData = new byte[2048];
                    odData = new byte[2048];
                    msData = new byte[2048];

                    err_lutEve = new byte[width];
                    err_lutOd = new byte[width];
                    err_lutMs = new byte[width];

                    magnitude = new byte[16];

                    dataBitDepth = new byte[]{
                    (byte)preciseGrayscaleCoefs[i].SelectBitWide,
                    (byte)preciseGrayscaleCoefs[i].SelectBitDepth,
                    (byte)((preciseGrayscaleCoefs[i].IsCheckStartGrayLevel ? 0x55 : 0x00)),
                    (byte)preciseGrayscaleCoefs[i].SelectGrayLevelR,
                    (byte)preciseGrayscaleCoefs[i].SelectGrayLevelG,
                    (byte)preciseGrayscaleCoefs[i].SelectGrayLevelB
                };

                    // If any of the three 24-bit arrays is null, none of them is copied and
                    // zero-filled buffers are sent.
                    if (preciseGrayscaleCoefs[i].RGray24bitCoefData != null && preciseGrayscaleCoefs[i].GGray24bitCoefData != null && preciseGrayscaleCoefs[i].BGray24bitCoefData != null)
                    {
                        Array.Copy(preciseGrayscaleCoefs[i].RGray24bitCoefData, 0, err_lutEve, 0, width);
                        Array.Copy(preciseGrayscaleCoefs[i].RGray24bitCoefData, width, eveData, 0, originalWide - width);
                        Array.Copy(preciseGrayscaleCoefs[i].GGray24bitCoefData, 0, err_lutOd, 0, width);
                        Array.Copy(preciseGrayscaleCoefs[i].GGray24bitCoefData, width, odData, 0, originalWide - width);
                        Array.Copy(preciseGrayscaleCoefs[i].BGray24bitCoefData, 0, err_lutMs, 0, width);
                        Array.Copy(preciseGrayscaleCoefs[i].BGray24bitCoefData, width, msData, 0, originalWide - width);
                    }

                    // Only the first 9 magnitude bytes come from the entry. Byte 8 is then moved
                    // to byte 9 and replaced by the layout code: 7 for layout 2, 23 for layout 3.
                    // With a null Magnitude, byte 9 stays 0.
                    if (preciseGrayscaleCoefs[i].Magnitude != null)
                        Array.Copy(preciseGrayscaleCoefs[i].Magnitude, 0, magnitude, 0, 9);
                    magnitude[9] = magnitude[8];
                    magnitude[8] = (byte)((selectBitWide == 2) ? 7 : 23);

                    #region 发送数据

                    // Send order is the bit-depth record, magnitude, the three data blocks, then
                    // the three error LUTs. Each packet carries its absolute address and an expire
                    // argument of 30 * 1000.
                    SendPackage(GetPackage(dataBitDepth, 0x37000000u + bitDepth_offset_base, 0, 0, 0, 0),
                        isPublicD, listEquip, isBroad, expire: 30 * 1000);

                    SendPackage(GetPackage(magnitude, 0x37000000u + magnitude_offset_base, 0, 0, 0, 0),
                        isPublicD, listEquip, isBroad, expire: 30 * 1000);


                    SendPackage(GetPackage(eveData, 0x37000000u + eve_offset_base, 0, 0, 0, 0),
                        isPublicD, listEquip, isBroad, expire: 30 * 1000);
                    SendPackage(GetPackage(odData, 0x37000000u + od_offset_base, 0, 0, 0, 0),
                        isPublicD, listEquip, isBroad, expire: 30 * 1000);
                    SendPackage(GetPackage(msData, 0x37000000u + ms_offset_base, 0, 0, 0, 0),
                        isPublicD, listEquip, isBroad, expire: 30 * 1000);
                    SendPackage(GetPackage(err_lutEve, 0x37000000u + err_lutEve_offset_base, 0, 0, 0, 0),
                        isPublicD, listEquip, isBroad, expire: 30 * 1000);
                    SendPackage(GetPackage(err_lutOd, 0x37000000u + err_lutOd_offset_base, 0, 0, 0, 0),
                        isPublicD, listEquip, isBroad, expire: 30 * 1000);
                    SendPackage(GetPackage(err_lutMs, 0x37000000u + err_lutMs_offset_base, 0, 0, 0, 0),
                        isPublicD, listEquip, isBroad, expire: 30 * 1000);
                    // Moving every base to the next window keeps the next sent entry from
                    // overwriting this one.
                    bitDepth_offset_base += 0x10000;
                    magnitude_offset_base += 0x10000;
                    eve_offset_base += 0x10000;
                    od_offset_base += 0x10000;
                    ms_offset_base += 0x10000;
                    err_lutEve_offset_base += 0x10000;
                    err_lutOd_offset_base += 0x10000;
                    err_lutMs_offset_base += 0x10000;

                    #endregion
                }
                else if (selectBitWide == 1)
                {
                    // Layout 1 uses RGrayCoefData, GGrayCoefData and BGrayCoefData rather than the
                    // 24-bit arrays. Its bit-depth record is 4 bytes, ending in 0 instead of three
                    // gray levels.
                    eveData = new byte[2048];
                    odData = new byte[2048];
                    msData = new byte[2048];

                    magnitude = new byte[16];

                    dataBitDepth = new byte[]{
                    (byte)preciseGrayscaleCoefs[i].SelectBitWide,
                    (byte)preciseGrayscaleCoefs[i].SelectBitDepth,
                    (byte)((preciseGrayscaleCoefs[i].IsCheckStartGrayLevel ? 0x55 : 0x00)),
                    0
                };

                    // Magnitude must be non-null and hold at least 9 bytes, or Array.Copy throws.
                    // Magnitude bytes 9 to 15 stay zero in this layout.
                    Array.Copy(preciseGrayscaleCoefs[i].Magnitude, 0, magnitude, 0, 9);


                    #region 发送数据

                    SendPackage(GetPackage(dataBitDepth, 0x37000000u + bitDepth_offset_base, 0, 0, 0, 0),
                        isPublicD, listEquip, isBroad, expire: 30 * 1000);
                    SendPackage(GetPackage(magnitude, 0x37000000u + magnitude_offset_base, 0, 0, 0, 0),
                        isPublicD, listEquip, isBroad, expire: 30 * 1000);

                    // Each array is copied whole into a 2048-byte buffer, so it may be at most
                    // 2048 bytes long; a shorter array leaves the tail zero.
                    Array.Copy(preciseGrayscaleCoefs[i].RGrayCoefData, 0, eveData, 0, preciseGrayscaleCoefs[i].RGrayCoefData.Length);
                    Array.Copy(preciseGrayscaleCoefs[i].GGrayCoefData, 0, odData, 0, preciseGrayscaleCoefs[i].GGrayCoefData.Length);
                    Array.Copy(preciseGrayscaleCoefs[i].BGrayCoefData, 0, msData, 0, preciseGrayscaleCoefs[i].BGrayCoefData.Length);

                    SendPackage(GetPackage(eveData, 0x37000000u + eve_offset_base, 0, 0, 0, 0),
                        isPublicD, listEquip, isBroad, expire: 30 * 1000);
                    SendPackage(GetPackage(odData, 0x37000000u + od_offset_base, 0, 0, 0, 0),
                        isPublicD, listEquip, isBroad, expire: 30 * 1000);
                    SendPackage(GetPackage(msData, 0x37000000u + ms_offset_base, 0, 0, 0, 0),
                        isPublicD, listEquip, isBroad, expire: 30 * 1000);

                    // Mode 1 has no error LUTs, but their offsets advance with the rest so the
                    // next field lands in its own window.
                    bitDepth_offset_base += 0x10000;
                    magnitude_offset_base += 0x10000;
                    eve_offset_base += 0x10000;
                    od_offset_base += 0x10000;
                    ms_offset_base += 0x10000;
                    err_lutEve_offset_base += 0x10000;
                    err_lutOd_offset_base += 0x10000;
                    err_lutMs_offset_base += 0x10000;
                    #endregion

                }
                else if (selectBitWide == 4)
                {
                    eveData = new byte[2048];
                    odData = new byte[2048];
                    msData = new byte[2048];

                    err_lutEve = new byte[256];
                    err_lutOd = new byte[256];
                    err_lutMs = new byte[256];

                    magnitude = new byte[16];

                    // A separate 5-byte buffer holds the magnitude bytes beyond the first 16; it
                    // differs from magnitude only by the case of its name.
                    byte[] Magnitude = new byte[5];

                    dataBitDepth = new byte[]{
                    (byte)preciseGrayscaleCoefs[i].SelectBitWide,
                    (byte)preciseGrayscaleCoefs[i].SelectBitDepth,
                    (byte)((preciseGrayscaleCoefs[i].IsCheckStartGrayLevel ? 0x55 : 0x00)),
                    (byte)preciseGrayscaleCoefs[i].SelectGrayLevelR,
                    (byte)preciseGrayscaleCoefs[i].SelectGrayLevelG,
                    (byte)preciseGrayscaleCoefs[i].SelectGrayLevelB
                };
                    // Only the first 1006 bytes of each 24-bit array are sent as data, and 192 of
                    // the 256 PWM LUT bytes are filled.
                    int grayBit = 1006;

                    // Magnitude24bit must hold at least 21 bytes: bytes 0 to 15 go to the
                    // magnitude record and bytes 16 to 20 to the 0x203F record.
                    Array.Copy(preciseGrayscaleCoefs[i].Magnitude24bit, 0, magnitude, 0, 16);
                    Array.Copy(preciseGrayscaleCoefs[i].Magnitude24bit, 16, Magnitude, 0, 5);
                    Array.Copy(preciseGrayscaleCoefs[i].RGray24bitCoefData, 0, eveData, 0, grayBit);
                    Array.Copy(preciseGrayscaleCoefs[i].GGray24bitCoefData, 0, odData, 0, grayBit);
                    Array.Copy(preciseGrayscaleCoefs[i].BGray24bitCoefData, 0, msData, 0, grayBit);
                    Array.Copy(preciseGrayscaleCoefs[i].Pwm_LutR, 0, err_lutEve, 0, 192);
                    Array.Copy(preciseGrayscaleCoefs[i].Pwm_LutG, 0, err_lutOd, 0, 192);
                    Array.Copy(preciseGrayscaleCoefs[i].Pwm_LutB, 0, err_lutMs, 0, 192);
                    // The entry's Quantilize_Model array itself is sent, whatever its length, in
                    // place of the 1-byte default.
                    isEnOds = preciseGrayscaleCoefs[i].Quantilize_Model;
                    #region 发送数据

                    SendPackage(GetPackage(dataBitDepth, 0x37000000u + bitDepth_offset_base, 0, 0, 0, 0),
                        isPublicD, listEquip, isBroad, expire: 30 * 1000);
                    SendPackage(GetPackage(magnitude, 0x37000000u + magnitude_offset_base, 0, 0, 0, 0),
                        isPublicD, listEquip, isBroad, expire: 30 * 1000);
                    // Layout 4 sends two records beyond those of layouts 2/3: the trailing
                    // magnitude bytes here, and Quantilize_Model at the DoubleG offset last.
                    SendPackage(GetPackage(Magnitude, 0x37000000u + classify_valid_addr_offset, 0, 0, 0, 0),
                        isPublicD, listEquip, isBroad, expire: 30 * 1000);
                    SendPackage(GetPackage(eveData, 0x37000000u + eve_offset_base, 0, 0, 0, 0),
                        isPublicD, listEquip, isBroad, expire: 30 * 1000);
                    SendPackage(GetPackage(odData, 0x37000000u + od_offset_base, 0, 0, 0, 0),
                        isPublicD, listEquip, isBroad, expire: 30 * 1000);
                    SendPackage(GetPackage(msData, 0x37000000u + ms_offset_base, 0, 0, 0, 0),
                        isPublicD, listEquip, isBroad, expire: 30 * 1000);
                    SendPackage(GetPackage(err_lutEve, 0x37000000u + FLE_R_coef_offset, 0, 0, 0, 0),
                        isPublicD, listEquip, isBroad, expire: 30 * 1000);
                    SendPackage(GetPackage(err_lutOd, 0x37000000u + FLE_G_coef_offset, 0, 0, 0, 0),
                        isPublicD, listEquip, isBroad, expire: 30 * 1000);
                    SendPackage(GetPackage(err_lutMs, 0x37000000u + FLE_B_coef_offset, 0, 0, 0, 0),
                        isPublicD, listEquip, isBroad, expire: 30 * 1000);
                    SendPackage(GetPackage(isEnOds, 0x37000000u + DoubleG_addr_offset, 0, 0, 0, 0),
                        isPublicD, listEquip, isBroad, expire: 30 * 1000);


                    // Only this branch advances the classify, DoubleG and FLE offsets. Those step
                    // once per layout-4 entry, while the shared bases step once per entry sent by
                    // any layout.
                    bitDepth_offset_base += 0x10000;
                    magnitude_offset_base += 0x10000;
                    classify_valid_addr_offset += 0x10000;
                    eve_offset_base += 0x10000;
                    od_offset_base += 0x10000;
                    ms_offset_base += 0x10000;
                    FLE_R_coef_offset += 0x10000;
                    FLE_G_coef_offset += 0x10000;
                    FLE_B_coef_offset += 0x10000;
                    DoubleG_addr_offset += 0x10000;
                    err_lutEve_offset_base += 0x10000;
                    err_lutOd_offset_base += 0x10000;
                    err_lutMs_offset_base += 0x10000;
                    #endregion
                }
            }

        }

        /// <summary>
        /// Sends calibration per frequency window rather than per entry. Each window's base offset
        /// comes from a frequency map, and the entry whose FixedValue equals that frequency
        /// supplies the coefficients; without a match, a default coefficient set is used. When
        /// isOnlySendMagnitude is true, coefficient data blocks and error LUTs are skipped, but
        /// magnitude and bit-depth records are still sent.
        /// </summary>
        public void GetImagePackageV2(List<Block> fieldBlocks, IChipCommon chip, ICommunication2 chip2,
         bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false,bool isOnlySendMagnitude=false)
        {
            var p = CommonConstValue.Instance.ReceiverCardInstance.MutiModeCalibrationInfo.PreciseGrayscaleCoefsList;
            if (p == null || p.Count == 0)
            {
                return;
            }
            var preciseGrayscaleCoefsList = CommonConstValue.Instance.ReceiverCardInstance.MutiModeCalibrationInfo?.PreciseGrayscaleCoefsList.
                    Find(item => item.ModeName == CommonConstValue.Instance.ReceiverCardInstance.Modes[CommonConstValue.Instance.ReceiverCardInstance.SelectChipModelIndex]);
            var preciseGrayscaleCoefs = preciseGrayscaleCoefsList?.PreciseGrayscaleCoefsList;
            if (preciseGrayscaleCoefs == null || preciseGrayscaleCoefs.Count == 0)
            {
                return;
            }
            byte[] eveData = new byte[2048];
            byte[] odData = new byte[2048];
            byte[] msData = new byte[2048];

            byte[] err_lutEve = new byte[(512)];
            byte[] err_lutOd = new byte[(512)];
            byte[] err_lutMs = new byte[(512)];

            // V2 records are shorter than V3's: 9 magnitude bytes and a 12-byte bit-depth record.
            byte[] magnitude = new byte[(9)];

            byte[] dataBitDepth = new byte[12];

            // Window-relative offsets: magnitude at 490 (23 when IsXMChipFrequency is set), the
            // layout-2/3 saved byte or the layout-4 magnitude tail at 1351, and the layout-4
            // quantization bytes at 1350.
            uint classify_valid_addr_offset = 490;
            uint DoubleG_addr_offset = 1351;

            uint FLE_R_coef_offset = 1350;

            var _SendDataAddrOffset = (uint)0;
            var currentGrayDepth = 0;
            var chip_p = NormalSingleton<ChipManager>.Instance.GetChipBaseProp((ModuleChipType)card.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType);
            var chip_bitaccess = NormalSingleton<ChipManager>.Instance.GetChipXBitData((ModuleChipType)card.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType);

            if(chip_p.IsXMChipFrequency)
            {
                classify_valid_addr_offset = 23;
            }
            // The window map starts as a copy of FrequencyAddressOffsetMapping. Chip default
            // frequencies not already in it are appended in ascending order at 0x1E000 + 0x2800 *
            // k, e.g. the second extra one at 0x20800. A FixedValue repeated among the chip
            // defaults makes Dictionary.Add throw.
            var allFrequencyDic = new Dictionary<float, uint>();
            foreach (var key in FrequencyAddressOffsetMapping.Keys)
            {
                allFrequencyDic.Add(key, FrequencyAddressOffsetMapping[key]);
            }
            var allAddFrequecydDic = chip.FrequencyDefaults.FindAll(item => !allFrequencyDic.Keys.Contains(item.FixedValue));
            var orderList = allAddFrequecydDic?.OrderBy(x => x.FixedValue).ToList();
            if (orderList?.Count > 0)
            {
                var i = 0;
                foreach (var item in orderList)
                {
                    allFrequencyDic.Add(item.FixedValue, (uint)(0x1E000 + 0x2800 * i));
                    i++;
                }
            }
            List<Block> allFieldBlocks = new List<Block>();
            foreach (var block in fieldBlocks) if (block is Block) allFieldBlocks.Add(block);

            // Window index i follows the order in which the dictionary enumerates its keys.
            var keys = allFrequencyDic.Keys.ToList();

            // The loop covers the base map plus 8 more windows, so at most 8 appended frequencies
            // are reached. Past the map's entries the offset works out to 0x2800 * i with
            // frequency 0; e.g. i = 7 gives 0x11800.
            for (int i = 0; i < FrequencyAddressOffsetMapping.Count+8; i++)
            {
                var freq = (float)0;
                if (i < allFrequencyDic.Count)
                {
                    _SendDataAddrOffset = allFrequencyDic[keys[i]];
                    freq = keys[i];
                }
                else
                {
                    _SendDataAddrOffset = (uint)(0x2800 * allFrequencyDic.Count + (i - allFrequencyDic.Count) * 0x2800);
                }
                // A window is skipped entirely when the caller has no block at its base address or
                // the block holds 16 bytes or fewer, since later steps read past byte 16.
                var blockValue =
                  allFieldBlocks.FirstOrDefault(
                       block => block.RegisterAddr == 0x37000000 + _SendDataAddrOffset);
                if (blockValue == null || blockValue?.Data.Length <= 16)
                {
                    continue;
                }
                PreciseGrayscaleCoef currentGrayScale = null;
                if (preciseGrayscaleCoefs != null && preciseGrayscaleCoefs.Count>0)
                {
                    for (int j = 0; j < preciseGrayscaleCoefs.Count; j++)
                    {
                        // This is an exact float comparison. Padding windows have frequency 0, so
                        // they match only an entry whose FixedValue is 0.
                        if (freq == preciseGrayscaleCoefs[j].FixedValue)
                        {
                            currentGrayScale = preciseGrayscaleCoefs[j];
                            break;
                        }
                    }
                    if (currentGrayScale == null)
                    {
                        // With no matching entry, a default coefficient set is filled in through
                        // the ref argument.
                        ImageQualityHelper.GetDefaulePreciseGrayCoef(ref currentGrayScale);
                    }
                    // The layout selection is the same as in V3, held here in currentGrayDepth:
                    // the card's link value first, then overridden to 0, 1 or 4 depending on which
                    // arrays are all zero.
                    currentGrayDepth = preciseGrayscaleCoefs == null ? 0 : ImageEngineHelper.GetCurrentImageLinkFromCard();
                    if (IsAreAllZero(currentGrayScale.Magnitude24bit))
                    {
                        if (currentGrayScale.BGrayCoefData == null)
                            currentGrayDepth = 0;
                        else
                            currentGrayDepth = 4;
                    }

                    else if (IsAreAllZero(currentGrayScale.BGrayCoefData))
                        currentGrayDepth = 1;
                    else if (!IsAreAllZero(currentGrayScale.Magnitude))
                        currentGrayDepth = 0;
                    if (currentGrayDepth == 2 || currentGrayDepth == 3)
                    {
                        int width = (currentGrayDepth == 2) ? 256 : 512;
                        int originalWide = (currentGrayDepth == 2) ? 2234 : 2490;

                        eveData = new byte[2048];
                        odData = new byte[2048];
                        msData = new byte[2048];

                        err_lutEve = new byte[width];
                        err_lutOd = new byte[width];
                        err_lutMs = new byte[width];

                        magnitude = new byte[9];

                        if (currentGrayScale.RGray24bitCoefData != null && currentGrayScale.GGray24bitCoefData != null && currentGrayScale.BGray24bitCoefData != null)
                        {
                            Array.Copy(currentGrayScale.RGray24bitCoefData, 0, err_lutEve, 0, width);
                            Array.Copy(currentGrayScale.RGray24bitCoefData, width, eveData, 0, originalWide - width);
                            Array.Copy(currentGrayScale.GGray24bitCoefData, 0, err_lutOd, 0, width);
                            Array.Copy(currentGrayScale.GGray24bitCoefData, width, odData, 0, originalWide - width);
                            Array.Copy(currentGrayScale.BGray24bitCoefData, 0, err_lutMs, 0, width);
                            Array.Copy(currentGrayScale.BGray24bitCoefData, width, msData, 0, originalWide - width);
                        }

                        if (currentGrayScale.Magnitude != null)
                            Array.Copy(currentGrayScale.Magnitude, 0, magnitude, 0, 9);

                        // The original magnitude byte 8 is kept and sent alone at offset 1351
                        // before byte 8 is replaced by the layout code (7 or 23). Both records go
                        // out even when isOnlySendMagnitude is set.
                        byte selectBitWide = magnitude[8];
                        magnitude[8] = (byte)((currentGrayDepth == 2) ? 7 : 23);
                        SendPackage(GetPackage(magnitude, 0x37000000u + _SendDataAddrOffset + classify_valid_addr_offset, 0, 0, 0, 0), isPublicD, listEquip, isBroad, expire: 30 * 1000);
                        SendPackage(GetPackage(new byte[] { selectBitWide }, 0x37000000u + _SendDataAddrOffset + DoubleG_addr_offset, 0, 0, 0, 0), isPublicD, listEquip, isBroad, expire: 30 * 1000);

                        if (!isOnlySendMagnitude)
                        {
                            // Data blocks sit at +0x1000, +0x1800 and +0x2000 inside the window.
                            SendPackage(GetPackage(eveData, 0x37000000u + _SendDataAddrOffset + 0x1000, 0, 0, 0, 0), isPublicD, listEquip, isBroad, expire: 30 * 1000);
                            SendPackage(GetPackage(odData, 0x37000000u + _SendDataAddrOffset + 0x1800, 0, 0, 0, 0), isPublicD, listEquip, isBroad, expire: 30 * 1000);
                            SendPackage(GetPackage(msData, 0x37000000u + _SendDataAddrOffset + 0x2000, 0, 0, 0, 0), isPublicD, listEquip, isBroad, expire: 30 * 1000);
                            // Error LUTs go to a separate area indexed by loop position i, 0x600
                            // apart; skipped windows still use up their index. For i = 2, the R, G
                            // and B LUTs land at 0x37403D00, 0x37403F00 and 0x37404100.
                            SendPackage(GetPackage(err_lutEve, (uint)(0x37000000 + 0x403100 + i * 0x600), 0, 0, 0, 0), isPublicD, listEquip, isBroad, expire: 30 * 1000);
                            SendPackage(GetPackage(err_lutOd, (uint)(0x37000000 + 0x403300 + i * 0x600), 0, 0, 0, 0), isPublicD, listEquip, isBroad, expire: 30 * 1000);
                            SendPackage(GetPackage(err_lutMs, (uint)(0x37000000 + 0x403500 + i * 0x600), 0, 0, 0, 0), isPublicD, listEquip, isBroad, expire: 30 * 1000);
                        }
                    }
                    else if (currentGrayDepth == 1)
                    {
                        // Layout 1 sends only coefficient data here; its magnitude travels in the
                        // bit-depth record built after this block.
                        eveData = new byte[2048];
                        odData = new byte[2048];
                        msData = new byte[2048];

                        Array.Copy(currentGrayScale.RGrayCoefData, 0, eveData, 0, currentGrayScale.RGrayCoefData.Length);
                        Array.Copy(currentGrayScale.GGrayCoefData, 0, odData, 0, currentGrayScale.GGrayCoefData.Length);
                        Array.Copy(currentGrayScale.BGrayCoefData, 0, msData, 0, currentGrayScale.BGrayCoefData.Length);
                        if (!isOnlySendMagnitude)
                        {
                            SendPackage(GetPackage(eveData, 0x37000000u + _SendDataAddrOffset + 0x1000, 0, 0, 0, 0), isPublicD, listEquip, isBroad, expire: 30 * 1000);
                            SendPackage(GetPackage(odData, 0x37000000u + _SendDataAddrOffset + 0x1800, 0, 0, 0, 0), isPublicD, listEquip, isBroad, expire: 30 * 1000);
                            SendPackage(GetPackage(msData, 0x37000000u + _SendDataAddrOffset + 0x2000, 0, 0, 0, 0), isPublicD, listEquip, isBroad, expire: 30 * 1000);
                        }
                    }
                    else if (currentGrayDepth == 4)
                    {
                        eveData = new byte[2048];
                        odData = new byte[2048];
                        msData = new byte[2048];

                        err_lutEve = new byte[256];
                        err_lutOd = new byte[256];
                        err_lutMs = new byte[256];

                        magnitude = new byte[9];
                        // Magnitude24bit is split into its first 9 bytes and the next 12, so it
                        // needs at least 21 bytes. Only the first Quantilize_Model byte is used,
                        // zero-padded to 9.
                        byte[] Magnitude2 = new byte[3 + 9];
                        byte[] quantilizeModel = new byte[9];

                        int grayBit = 1006;

                        Array.Copy(currentGrayScale.RGray24bitCoefData, 0, eveData, 0, grayBit);
                        Array.Copy(currentGrayScale.GGray24bitCoefData, 0, odData, 0, grayBit);
                        Array.Copy(currentGrayScale.BGray24bitCoefData, 0, msData, 0, grayBit);
                        Array.Copy(currentGrayScale.Pwm_LutR, 0, err_lutEve, 0, 192);
                        Array.Copy(currentGrayScale.Pwm_LutG, 0, err_lutOd, 0, 192);
                        Array.Copy(currentGrayScale.Pwm_LutB, 0, err_lutMs, 0, 192);
                        Array.Copy(currentGrayScale.Magnitude24bit, 0, magnitude, 0, 9);
                        Array.Copy(currentGrayScale.Magnitude24bit, 9, Magnitude2, 0, 12);

                        Array.Copy(currentGrayScale.Quantilize_Model, 0, quantilizeModel, 0, 1);
                        if (!isOnlySendMagnitude)
                        {
                            SendPackage(GetPackage(eveData, 0x37000000u + _SendDataAddrOffset + 0x1000, 0, 0, 0, 0), isPublicD, listEquip, isBroad, expire: 30 * 1000);
                            SendPackage(GetPackage(odData, 0x37000000u + _SendDataAddrOffset + 0x1800, 0, 0, 0, 0), isPublicD, listEquip, isBroad, expire: 30 * 1000);
                            SendPackage(GetPackage(msData, 0x37000000u + _SendDataAddrOffset + 0x2000, 0, 0, 0, 0), isPublicD, listEquip, isBroad, expire: 30 * 1000);

                            SendPackage(GetPackage(err_lutEve, (uint)(0x37000000 + 0x403100 + i * 0x600), 0, 0, 0, 0), isPublicD, listEquip, isBroad, expire: 30 * 1000);
                            SendPackage(GetPackage(err_lutOd, (uint)(0x37000000 + 0x403300 + i * 0x600), 0, 0, 0, 0), isPublicD, listEquip, isBroad, expire: 30 * 1000);
                            SendPackage(GetPackage(err_lutMs, (uint)(0x37000000 + 0x403500 + i * 0x600), 0, 0, 0, 0), isPublicD, listEquip, isBroad, expire: 30 * 1000);
                        }
                        // These three records are sent whatever isOnlySendMagnitude is.
                        SendPackage(GetPackage(magnitude, 0x37000000u + _SendDataAddrOffset + classify_valid_addr_offset, 0, 0, 0, 0), isPublicD, listEquip, isBroad, expire: 30 * 1000);
                        SendPackage(GetPackage(quantilizeModel, 0x37000000u + _SendDataAddrOffset + FLE_R_coef_offset, 0, 0, 0, 0), isPublicD, listEquip, isBroad, expire: 30 * 1000);
                        SendPackage(GetPackage(Magnitude2, 0x37000000u + _SendDataAddrOffset + DoubleG_addr_offset, 0, 0, 0, 0), isPublicD, listEquip, isBroad, expire: 30 * 1000);
                    }
                }

                // The current depth is the low 7 bits of byte 16 of the window block when
                // IsXMChipFrequency is set, and of byte 53 otherwise. The card's configured
                // GrayDepth is used when the block-length check fails.
                var grayBitDepthoffset = (uint)(chip_p.IsXMChipFrequency ? 0 : 37);
                var extendBitOffset = currentGrayScale == null ? 0 : currentGrayScale.GrayExtendBit;
                var currentBitDepth = (int)(blockValue.Data.Length >= (grayBitDepthoffset + 16) ? blockValue.Data[16 + grayBitDepthoffset] & 0x7fu : card.ConstData.CapabilityParam.GrayDepth);
                // Layouts above 1 add GrayExtendBit; the others use 18. With XBitHighValidEn set,
                // setBitDepth gets 0x80 added and currentBitDepth gets bit 7 set; e.g. depth 14
                // and GrayExtendBit 2 in layout 4 give 0x90 and 0x8E.
                var setBitDepth = (byte)(currentGrayDepth > 1 ? currentBitDepth + extendBitOffset : 18);

                setBitDepth = (byte)((chip_bitaccess.XBitHighValidEn > 0) ? (setBitDepth + 0x80) : setBitDepth);

                currentBitDepth = (byte)((chip_bitaccess.XBitHighValidEn > 0) ? (currentBitDepth | 0x80) : (currentBitDepth));

                if (currentGrayDepth == 1)
                {
                    dataBitDepth = new byte[12];
                    if (chip_p.IsXMChipFrequency == true)
                    {
                        // When IsXMChipFrequency is set, block bytes 20 to 31 are reused, so Data
                        // needs at least 32 bytes. The first three are kept, the other nine are
                        // replaced by the magnitude (zeros if none), and the result is written
                        // back at window offset 20. The two depth bytes then go to offset 488,
                        // padded to 4 bytes.
                        System.Array.Copy(blockValue.Data, 20, dataBitDepth, 0, 12);
                        System.Array.Copy(currentGrayScale?.Magnitude ?? new byte[9], 0, dataBitDepth, 3, 9);
                        SendPackage(GetPackage(dataBitDepth, 0x37000000u + (uint)(_SendDataAddrOffset + 20), 0, 0, 0, 0), isPublicD, listEquip, isBroad, expire: 30 * 1000);
                        SendPackage(GetPackage(new byte[] { setBitDepth, (byte)currentBitDepth, 0, 0 }, 0x37000000u + (uint)(_SendDataAddrOffset + 16 + 472), 0, 0, 0, 0), isPublicD, listEquip, isBroad, expire: 30 * 1000);
                    }
                    else
                    {

                        // Other chips get one 12-byte record at offset 488: set depth, current
                        // depth, 9 magnitude bytes and a brightness byte.
                        dataBitDepth[0] = setBitDepth;
                        dataBitDepth[1] = (byte)currentBitDepth;
                        System.Array.Copy(currentGrayScale?.Magnitude ?? new byte[9], 0, dataBitDepth, 2, 9);
                        // Scales the red brightness percentage to 0..4095 and keeps bits 4 to 7 of
                        // the result; e.g. 3 gives 3 * 4095 / 100 = 122 = 0x7A, sent as 0x70.
                        dataBitDepth[11] = (byte)((card.VarData.DisplayParam.RGBBrightness.RBrightpercent * 4095 / 100) & 0xf0);
                        SendPackage(GetPackage(dataBitDepth, 0x37000000u + (uint)(_SendDataAddrOffset + 16 + 472), 0, 0, 0, 0), isPublicD, listEquip, isBroad, expire: 30 * 1000);

                    }
                }
                else
                {
                    // All other layouts, including 0, send just the two depth bytes at window
                    // offset 488.
                    SendPackage(GetPackage(new byte[] { setBitDepth, (byte)currentBitDepth }, 0x37000000u + (uint)(_SendDataAddrOffset + 16 + 472), 0, 0, 0, 0), isPublicD, listEquip, isBroad, expire: 30 * 1000);
                }
            }


        }
    }
}
