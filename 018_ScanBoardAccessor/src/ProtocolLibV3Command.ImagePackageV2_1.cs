/*
 * Sends receiver-card image-quality and frequency parameters to hardware as register-addressed
 * packages. Each package is built with GetPackage and sent with SendPackage, using the caller's
 * isPublicD, listEquip and isBroad targeting and, in most calls, a 30000 timeout.
 * GetImagePackageV2_1 walks the precise-grayscale coefficient sets of the selected mode, picks a
 * link type for each set from which arrays hold data, and writes magnitude, gray tables and a
 * decode byte into a register slot spaced 0x2000 per set. SetSetp1WithoutImageEngineboot replays a
 * chip's stored packages minus a fixed address list, calls the V2 or V2_1 image writer in
 * magnitude-only mode, then replays image-engine packages. The remaining helpers each send one
 * group: writes to 0x010000C1, code-chip and decode parameters, gamma and image-quality switches,
 * and chip-specific extension packages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ChipCommon.Enums;
using ChipCommon.Interfaces;
using Common.ImageQuality.CommonData;
using Common.ImageQuality.Helper;
using Common.Params;
using Common.Public.Enums;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object;
using Nova.DMLayer.Object.ChipManager;
using Nova.SampleFrameWork.Common;
using Nova.SILayer.HardwareWrapper;
using PDLayer.Bin;
using ProtocalLibComomon;
using ScanBoardAccessor.Opration;
using BRARARIO.ControllerMode.Equipment;

namespace ScanBoardAccessor
{
    public partial class ProtocolLibV3Command : IParamCommand
    {
        /// <summary>
        /// Writes one register slot per coefficient set of the selected mode; fieldBlocks is
        /// searched only to override gray depth and max gamma per slot, and isOnlySendMagnitude
        /// drops the large table writes.
        /// </summary>
        public void GetImagePackageV2_1(List<Block> fieldBlocks, bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false, bool isOnlySendMagnitude = false)
        {
            // Nothing is sent when the card has no coefficient sets, or none whose ModeName equals
            // the selected mode's name.
            if (CommonConstValue.Instance.ReceiverCardInstance.MutiModeCalibrationInfo.PreciseGrayscaleCoefsList == null || CommonConstValue.Instance.ReceiverCardInstance.MutiModeCalibrationInfo.PreciseGrayscaleCoefsList.Count == 0)
            {
                return;
            }
            var imageGrayCoef = CommonConstValue.Instance.ReceiverCardInstance.MutiModeCalibrationInfo?.PreciseGrayscaleCoefsList.Find(item => item.ModeName == CommonConstValue.Instance.ReceiverCardInstance.Modes[CommonConstValue.Instance.ReceiverCardInstance.SelectChipModelIndex]);
            var coefLists = imageGrayCoef?.PreciseGrayscaleCoefsList;
            if (coefLists == null || coefLists.Count == 0)
            {
                return;
            }
            // These first allocations are placeholders; each link branch allocates fresh buffers,
            // so short copies in one set never carry bytes from an earlier set.
            byte[] rBuffer1 = new byte[2048];
            byte[] gBuffer1 = new byte[2048];
            byte[] bBuffer1 = new byte[2048];

            byte[] rBuffer = new byte[512];
            byte[] gBuffer = new byte[512];
            byte[] bBuffer = new byte[512];
            byte[] bytes = new byte[16];
            byte[] ups_bytes = new byte[12];
            uint periodX1080 = 0x800;
            uint periodY1080 = 0x1000;
            uint blueY1080 = 0x1800;
            uint periodX540 = 0x000;
            uint periodIndex540 = 0x201;
            uint blueIndex540 = 0x200;
            uint imageResultIndex540 = 0x215;
            uint blackRegion = 0x37000000;
            uint redImageBase = 0x2000;
            byte[] redRegion = new byte[16];
            byte[] redRegionUps = new byte[5];
            byte[] greenRegion = new byte[1];
            uint redModuleDecodeEn = 0x222;
            uint frame2Frame3Parameter = 0x214;
            int imageLink;
            // Taken from the first module's driver chip type; its XBitHighValidEn adds 128 to the
            // depth bytes sent below.
            ChipXBitData bitTypeData = NormalSingleton<ChipManager>.Instance.GetChipXBitData((ModuleChipType)card.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverChipType);
            var reglist = new List<Block>();
            // Null entries are dropped so the lookup in the loop can read RegisterAddr without a
            // null check.
            foreach (var item in fieldBlocks)
            {
                if (item != null)
                {
                    reglist.Add(item);
                }
            }
            if (coefLists != null && coefLists.Count != 0)
            {

                for (int i = 0; i < coefLists.Count; i++)
                {
                    // Each mode's register addresses are derived from its index, so every mode
                    // writes into its own 0x2000 slot whatever link the earlier modes used. The 540
                    // tables step by 0x600 because each mode holds three 0x200 tables for R, G and B.
                    periodIndex540 = 0x201 + redImageBase * (uint)i;
                    imageResultIndex540 = 0x215 + redImageBase * (uint)i;
                    periodX1080 = 0x800 + redImageBase * (uint)i;
                    periodY1080 = 0x1000 + redImageBase * (uint)i;
                    blueY1080 = 0x1800 + redImageBase * (uint)i;
                    blueIndex540 = 0x200 + redImageBase * (uint)i;
                    frame2Frame3Parameter = 0x214 + redImageBase * (uint)i;
                    periodX540 = 0x600 * (uint)i;
                    var grayDepth = (int)CommonConstValue.Instance.ReceiverCardInstance.ConstData.CapabilityParam.GrayDepth;
                    var maxGamme = (int)Nova.DMLayer.Object.CommonConstValue.Instance.ReceiverCardInstance.ConstData.CapabilityParam.MaxGamma;
                    if (reglist != null)
                    {
                        // The set's own block sits at 0x37000000 + 0x2000 * i, e.g. 0x37002000 for
                        // i = 1, and must hold at least 524 bytes before bytes 512, 522 and 523
                        // are read.
                        var region = reglist.FirstOrDefault(block => block.RegisterAddr == (blackRegion + (redImageBase * i)));
                        if (region != null && region.Data != null && region.Data.Length > 523)
                        {
                            // Gray depth keeps the low 7 bits of byte 512; max gamma is
                            // little-endian in bytes 522 and 523, so 0x10 and 0x27 give 0x2710.
                            grayDepth = region.Data[512] & 0x7f;
                            maxGamme = (region.Data[523] << 8) + region.Data[522];
                        }
                    }
                    // The card's current link is the fallback, kept only when every test below
                    // fails.
                    imageLink = coefLists != null ? ImageEngineHelper.GetCurrentImageLinkFromCard(null) : 0;
                    // IsAreAllZero returns true when the array has a nonzero byte, so the chain
                    // reads: nonzero Magnitude24bit gives 4 (or 0 when BGrayCoefData is null);
                    // else nonzero BGrayCoefData gives 1; else a null or zero Magnitude gives 0;
                    // else the 24-bit G table decides.
                    if (IsAreAllZero(coefLists[i].Magnitude24bit))
                    {
                        if (coefLists[i].BGrayCoefData == null)
                        {
                            imageLink = 0;
                        }
                        else
                        {
                            imageLink = 4;
                        }
                    }
                    else if (IsAreAllZero(coefLists[i].BGrayCoefData))
                    {
                        imageLink = 1;
                    }
                    else if (!IsAreAllZero(coefLists[i].Magnitude))
                    {
                        imageLink = 0;
                    }
                    else if (coefLists[i].GGray24bitCoefData != null)
                    {
                        // Scans 16-bit pairs from the top down, needing at least 4096 bytes; if
                        // the highest nonzero pair is at j = 1200 the link is 3, at j = 500 it is
                        // 2, and an all-zero table keeps the card's link.
                        for (int j = 2047; j >= 0; j--)
                        {
                            if (coefLists[i].GGray24bitCoefData[(j * 2)] + (coefLists[i].GGray24bitCoefData[(j * 2) + 1] << 4) > 0)
                            {
                                imageLink = j > 1117 ? 3 : 2;
                                break;
                            }
                        }
                    }
                    if (imageLink == 2 || imageLink == 3)//24bit
                    {
                        // Both cases leave 1978 bytes for the 2048-byte tail buffers: 2234 - 256
                        // and 2490 - 512.
                        int grayCount = imageLink == 2 ? 256 : 512;
                        int grayGCount = imageLink == 2 ? 2234 : 2490;
                        rBuffer1 = new byte[2048];
                        gBuffer1 = new byte[2048];
                        bBuffer1 = new byte[2048];
                        rBuffer = new byte[grayCount];
                        gBuffer = new byte[grayCount];
                        bBuffer = new byte[grayCount];
                        bytes = new byte[9];
                        byte index = 0;
                        if ((coefLists != null) && (coefLists[i].RGray24bitCoefData != null) && (coefLists[i].GGray24bitCoefData != null) && (coefLists[i].BGray24bitCoefData != null))
                        {
                            // The first grayCount bytes of each colour go to the short table and
                            // the next 1978 to the long one; nothing is copied unless all three
                            // 24-bit arrays are present.
                            Array.Copy(coefLists[i].RGray24bitCoefData, 0, rBuffer, 0, grayCount);
                            Array.Copy(coefLists[i].RGray24bitCoefData, grayCount, rBuffer1, 0, grayGCount - grayCount);
                            Array.Copy(coefLists[i].GGray24bitCoefData, 0, gBuffer, 0, grayCount);
                            Array.Copy(coefLists[i].GGray24bitCoefData, grayCount, gBuffer1, 0, grayGCount - grayCount);
                            Array.Copy(coefLists[i].BGray24bitCoefData, 0, bBuffer, 0, grayCount);
                            Array.Copy(coefLists[i].BGray24bitCoefData, grayCount, bBuffer1, 0, grayGCount - grayCount);
                        }
                        if (coefLists[i].Magnitude != null)
                        {
                            // The result index is read from byte 8 before that byte is replaced by
                            // the link marker below.
                            Array.Copy(coefLists[i].Magnitude, 0, bytes, 0, 9);
                            index = coefLists[i].Magnitude[8];
                        }
                        bytes[8] = (byte)(imageLink == 2 ? 0x7 : 0x17);
                        SendPackage(GetPackage(bytes, blackRegion + periodIndex540, 0, 0, 0, 0), isPublicD, listEquip, isBroad, 30000);

                        SendPackage(GetPackage(new byte[] { index }, blackRegion + imageResultIndex540, 0, 0, 0), isPublicD, listEquip, isBroad, 30000);

                        // When only magnitude is requested, later modes still keep their own
                        // addresses, which come from their index.
                        if (!isOnlySendMagnitude)
                        {
                            SendPackage(GetPackage(rBuffer1, blackRegion + periodX1080, 0, 0, 0, 0), isPublicD, listEquip, isBroad, 30000);
                            SendPackage(GetPackage(gBuffer1, blackRegion + periodY1080, 0, 0, 0, 0), isPublicD, listEquip, isBroad, 30000);
                            SendPackage(GetPackage(bBuffer1, blackRegion + blueY1080, 0, 0, 0, 0), isPublicD, listEquip, isBroad, 30000);

                            // The three short tables are 0x200 apart inside a 0x600 block per set,
                            // so set 1 writes 0x37403700, 0x37403900 and 0x37403B00.
                            SendPackage(GetPackage(rBuffer, 0x37403100 + periodX540, 0, 0, 0, 0), isPublicD, listEquip, isBroad, 30000);
                            SendPackage(GetPackage(gBuffer, 0x37403100 + periodX540 + 0x200, 0, 0, 0, 0), isPublicD, listEquip, isBroad, 30000);
                            SendPackage(GetPackage(bBuffer, 0x37403100 + periodX540 + 0x400, 0, 0, 0, 0), isPublicD, listEquip, isBroad, 30000);
                        }
                    }
                    else if (imageLink == 1)//22bit
                    {

                        rBuffer1 = new byte[2048];
                        gBuffer1 = new byte[2048];
                        bBuffer1 = new byte[2048];
                        ups_bytes = new byte[12];
                        // Layout of the 12 bytes: byte 0 gray depth, bytes 1 to 9 the Magnitude
                        // copy, bytes 10 and 11 max gamma.
                        Array.Copy(coefLists[i].Magnitude, 0, ups_bytes, 1, 9);
                        Array.Copy(coefLists[i].RGrayCoefData, 0, rBuffer1, 0, coefLists[i].RGrayCoefData.Length);
                        Array.Copy(coefLists[i].GGrayCoefData, 0, gBuffer1, 0, coefLists[i].GGrayCoefData.Length);
                        Array.Copy(coefLists[i].BGrayCoefData, 0, bBuffer1, 0, coefLists[i].BGrayCoefData.Length);
                        ups_bytes[0] = (byte)(bitTypeData.XBitHighValidEn > 0 ? (grayDepth + 128) : grayDepth); // 18或者22bit
                        // Max gamma goes out little-endian, so 0x2710 gives 0x10 then 0x27.
                        ups_bytes[10] = (byte)((maxGamme) & 0xff);
                        ups_bytes[11] = (byte)(((maxGamme) >> 8) & 0xff);
                        SendPackage(GetPackage(ups_bytes, blackRegion + blueIndex540, 0, 0, 0, 0), isPublicD, listEquip, isBroad, 30000);
                        if (!isOnlySendMagnitude)
                        {
                            SendPackage(GetPackage(rBuffer1, blackRegion + periodX1080, 0, 0, 0, 0), isPublicD, listEquip, isBroad, 30000);
                            SendPackage(GetPackage(gBuffer1, blackRegion + periodY1080, 0, 0, 0, 0), isPublicD, listEquip, isBroad, 30000);
                            SendPackage(GetPackage(bBuffer1, blackRegion + blueY1080, 0, 0, 0, 0), isPublicD, listEquip, isBroad, 30000);
                        }
                    }
                    else if (imageLink == 4) //transComp
                    {
                        // The trans-comp tables are fixed-size: 1006 gray bytes into each
                        // 2048-byte buffer and 192 PWM LUT bytes into each 256-byte buffer, the
                        // rest sent as zeros.
                        rBuffer1 = new byte[2048];
                        gBuffer1 = new byte[2048];
                        bBuffer1 = new byte[2048];
                        rBuffer = new byte[256];
                        gBuffer = new byte[256];
                        bBuffer = new byte[256];
                        redRegion = new byte[9];
                        redRegionUps = new byte[12];
                        var grayCount = 1006;
                        // Magnitude24bit must hold at least 21 bytes: 9 for the first register and
                        // the next 12 for the second.
                        Array.Copy(coefLists[i].Magnitude24bit, 0, redRegion, 0, 9);
                        Array.Copy(coefLists[i].Magnitude24bit, 9, redRegionUps, 0, 12);
                        Array.Copy(coefLists[i].RGray24bitCoefData, 0, rBuffer1, 0, grayCount);
                        Array.Copy(coefLists[i].GGray24bitCoefData, 0, gBuffer1, 0, grayCount);
                        Array.Copy(coefLists[i].BGray24bitCoefData, 0, bBuffer1, 0, grayCount);
                        Array.Copy(coefLists[i].Pwm_LutR, 0, rBuffer, 0, 192);
                        Array.Copy(coefLists[i].Pwm_LutG, 0, gBuffer, 0, 192);
                        Array.Copy(coefLists[i].Pwm_LutB, 0, bBuffer, 0, 192);
                        // Quantilize_Model is sent as it stands, with whatever length it has, to
                        // the frame2Frame3Parameter register.
                        greenRegion = (coefLists[i]).Quantilize_Model;

                        SendPackage(GetPackage(redRegion, blackRegion + periodIndex540, 0, 0, 0), isPublicD, listEquip, isBroad, 30000);

                        SendPackage(GetPackage(redRegionUps, blackRegion + imageResultIndex540, 0, 0, 0), isPublicD, listEquip, isBroad, 30000);

                        if (!isOnlySendMagnitude)
                        {
                            SendPackage(GetPackage(rBuffer1, blackRegion + periodX1080, 0, 0, 0, 0), isPublicD, listEquip, isBroad, 30000);
                            SendPackage(GetPackage(gBuffer1, blackRegion + periodY1080, 0, 0, 0, 0), isPublicD, listEquip, isBroad, 30000);
                            SendPackage(GetPackage(bBuffer1, blackRegion + blueY1080, 0, 0, 0, 0), isPublicD, listEquip, isBroad, 30000);

                            SendPackage(GetPackage(rBuffer, 0x37403100 + periodX540, 0, 0, 0, 0), isPublicD, listEquip, isBroad, 30000);
                            SendPackage(GetPackage(gBuffer, 0x37403100 + periodX540 + 0x200, 0, 0, 0, 0), isPublicD, listEquip, isBroad, 30000);
                            SendPackage(GetPackage(bBuffer, 0x37403100 + periodX540 + 0x400, 0, 0, 0, 0), isPublicD, listEquip, isBroad, 30000);
                            SendPackage(GetPackage(greenRegion, blackRegion + frame2Frame3Parameter, 0, 0, 0), isPublicD, listEquip, isBroad, 30000);
                        }
                    }

                    // Links above 1 send gray depth plus the set's extend bits, others 0x12; with
                    // depth 16, 2 extend bits and XBitHighValidEn set, the byte is 18 + 128 = 146.
                    var imageOper = (byte)(imageLink > 1 ? grayDepth + coefLists[i].GrayExtendBit : 0x12);
                    imageOper = (byte)(bitTypeData.XBitHighValidEn > 0 ? (imageOper + 128) : imageOper);
                    if (imageLink != 1)
                    {
                        SendPackage(GetPackage(new byte[] { imageOper }, blackRegion + redModuleDecodeEn, 0, 0, 0), isPublicD, listEquip, isBroad, 30000);
                    }
                    else
                    {
                        // For link 1 a four-byte block starting two addresses below the decode
                        // register is written, with the value at offset 2 and zeros elsewhere.
                        var xbit = new byte[4];
                        xbit[2] = imageOper;
                        SendPackage(GetPackage(xbit, blackRegion + redModuleDecodeEn - 2, 0, 0, 0), isPublicD, listEquip, isBroad, 30000);
                    }
                    // Steps the decode register by one slot per set: 0x222 for set 0, 0x2222 for
                    // set 1.
                    redModuleDecodeEn += 0x2000;
                }
            }
        }

        /// <summary>
        /// Returns true only when the array is non-null and holds at least one nonzero byte; null,
        /// empty and all-zero arrays give false.
        /// </summary>
        public static bool IsAreAllZero(byte[] array)
        {
            if (array == null)
            {
                return false;
            }
            return !array.All(x => x == 0);
        }

        /// <summary>
        /// Writes 0x03 to 0x010000C1 with a sleep of 50 when the chip supports frequency; otherwise
        /// returns 0 without sending.
        /// </summary>
        private PackageResult SetFreqDataErasure(IChipCommon chip, bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            
            if (chip != null && chip.ChipPlugin.IsSupportFrequency)
                return SendPackage(GetPackage(new byte[] { 0x03 }, 0x01000000 + 0xC1, 50, 0, 0), isPublicD, listEquip, isBroad, 30000);
            return 0;
        }

        /// <summary>
        /// Sends the chip's stored packages, then the magnitude-only image registers, then the
        /// image-engine packages for the selected frequency default, removing the same fixed
        /// addresses from both replays.
        /// </summary>
        private void SetSetp1WithoutImageEngineboot(IChipCommon chip, Nova.SILayer.HardwareWrapper.ICommunication2 chip2, bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            if (chip2 == null) 
                return;
            // None of these addresses falls in the 0x37000000 image slots, so the blocks
            // GetImagePackageV2_1 looks up still pass this filter.
            List<uint> excepts = new List<uint>() { 0x21000000, 0x22000000, 0x23000000 , 0x21000800, 0x22000800, 0x23000800, 0x12000000, 0x01000011, 0x010000C1 };
            var packages = chip2.GetPackages<Block>();
            if (packages == null)
            {
                return;
            }
            packages = packages?.Where(w => !excepts.Contains(w.RegisterAddr))?.ToList();  //过滤掉影响两代板子的屏参包
            for (int i = 0; i < packages.Count; i++)
            {
                SendPackage(GetPackage(packages[i].Data, packages[i].RegisterAddr, packages[i].SleepTime, packages[i].OverTime, packages[i].AfterOverTime), isPublicD, listEquip, isBroad, 30000);
            }
            // The filtered list becomes fieldBlocks, so per-set gray depth and max gamma come from
            // these stored packages; V2_1 and V2_2 share one writer, and other versions send no
            // image registers here.
            if (chip.ChipPlugin.VsFreqVersion == FreVerionEnum.VersionV2_0)
            {
                GetImagePackageV2(packages, chip, chip2, isPublicD, listEquip, isBroad, true);
            }
            else if (chip.ChipPlugin.VsFreqVersion == FreVerionEnum.VersionV2_1 || chip.ChipPlugin.VsFreqVersion == FreVerionEnum.VersionV2_2)
            {
                GetImagePackageV2_1(packages, isPublicD, listEquip, isBroad, true);
            }
            // The frequency default is picked by chip.SelectIndex; a null result sends nothing
            // because the loop condition checks for null.
            List<Block> blocks = ChipCommon.Factory.ImageEngineHelper.GetImageEnginePackage<Block>(CommonConstValue.Instance.ReceiverCardInstance, chip.FrequencyDefaults[chip.SelectIndex]);
            blocks = blocks?.Where(w => !excepts.Contains(w.RegisterAddr))?.ToList();//过滤掉影响两代板子的屏参包
            for (int i = 0; blocks != null && i < blocks.Count; i++)
            {
                SendPackage(GetPackage(blocks[i].Data, blocks[i].RegisterAddr, blocks[i].SleepTime, blocks[i].OverTime, blocks[i].AfterOverTime), isPublicD, listEquip, isBroad, 30000);
            }
        }

        /// <summary>
        /// Two independent steps: the selected code chip's packages, then, when the multi-frequency
        /// decode feature is on, the decode chip's parameter packages followed by resetting the
        /// chip state.
        /// </summary>
        private void SetDecodeParam(IChipCommon chip, IDecodeChipCommunication decodeChip = null, bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {

            if (chip != null && chip.CodeChipList != null && chip.CodeChipList.Count > 0 && chip.SelectIndex >= 0 && chip.SelectIndex < chip.CodeChipList.Count)
            {
                // The code chip is chosen by the chip's selected index, once that index is known
                // to be within CodeChipList.
                if (chip.CodeChipList[chip.SelectIndex] is ICommunication2 codeChip)
                {
                    var datas = codeChip.GetPackages<Block>();
                    // When datas is null, i < datas?.Count compares against null, which is false,
                    // so the loop is skipped.
                    for (int i = 0; i < datas?.Count; i++)
                    {
                        SendPackage(GetPackage(datas[i].Data, datas[i].RegisterAddr, datas[i].SleepTime, datas[i].OverTime), isPublicD, listEquip, isBroad, 30000);
                    }
                }
            }

  
            if (decodeChip != null && ConstFunctionList.Instance.IsMutiFreDecodeParam)
            {
                var decodeParamPackages = decodeChip.GetDecodeParamPackages<Block>();
                if (decodeParamPackages == null || decodeParamPackages.Count == 0)
                {
                    // An empty or null package list returns before InitParam, leaving the chip
                    // state unchanged.
                    return;
                }
                for (int i = 0; i < decodeParamPackages.Count; i++)
                {
                    SendPackage(GetPackage(decodeParamPackages[i].Data, decodeParamPackages[i].RegisterAddr, decodeParamPackages[i].SleepTime, decodeParamPackages[i].OverTime), isPublicD, listEquip, isBroad, 30000);
                }
                chip.InitParam(TransferState.Normal);
            }
        }

        /// <summary>
        /// For the listed frequency versions, writes 0x01 and then 0x00 to the same 0x010000C1
        /// register used by SetFreqDataErasure; the second write must follow the first.
        /// </summary>
        private void SetSetp2(IChipCommon chip, bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            
            if (chip != null && chip.ChipPlugin.IsSupportFrequency)
            {
                if (chip.VsFreqVersion == 3 || chip.ChipPlugin.VsFreqVersion == FreVerionEnum.VersionV3 || chip.ChipPlugin.VsFreqVersion == FreVerionEnum.VersionV2_1 || chip.ChipPlugin.VsFreqVersion == FreVerionEnum.VersionV2_2 || chip.ChipPlugin.VsFreqVersion == FreVerionEnum.VersionV2_0)
                {
                    SendPackage(GetPackage(new byte[] { 0x01 }, 0x01000000 + 0xC1, 0, 8000, 100), isPublicD, listEquip, isBroad, 30000);
                    SendPackage(GetPackage(new byte[] { 0x00 }, 0x01000000 + 0xC1, 0, 5000, 100), isPublicD, listEquip, isBroad, 30000);
                }
            }
        }

        /// <summary>
        /// Applies the mode's image-quality settings first, then sets register 0x0200019D from the
        /// card's current link.
        /// </summary>
        private void SetImageQulitySwitch(bool isNCP, bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false, bool isMode = false)
        {
            if (card == null || card.ChipListImageQuality == null || card.ChipListImageQuality.Count == 0)
                return;
            SetImageQuality20(isNCP, isPublicD, listEquip, isBroad, isMode);
            // Any link value above 1 writes 88; 0 and 1 write 0x00.
            var imageLink = ImageEngineHelper.GetCurrentImageLinkFromCard(null);
            if (imageLink > 1)
            {
                SendPackage(GetPackage(new byte[] { 88 }, 0x2000000 + 0x19D, 0, 0, 0), isPublicD, listEquip, isBroad, 30000);
            }
            else
            {
                SendPackage(GetPackage(new byte[] { 0x00 }, 0x2000000 + 0x19D, 0, 0, 0), isPublicD, listEquip, isBroad, 30000);
            }
        }

        /// <summary>
        /// Looks up the selected mode's image-quality config and sends 22-bit gamma,
        /// grayscale-coefficient and 18-bit switches; global ON_OFF_State flags can turn each on
        /// even when the config does not.
        /// </summary>
        private void SetImageQuality20(bool isNCP, bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false, bool isMode = false)
        {
            var imageQualityConfigJson = ImageQuiltyHelper.GetConfigByJson(card);
            // ModeName is read by reflection, so a key without that property yields null and never
            // matches.
            var imageTemp = imageQualityConfigJson.FirstOrDefault(x => x.Key.GetType().GetProperty("ModeName")?.GetValue(x.Key).ToString() == card.Modes[card.SelectChipModelIndex]);
            var modeCommonParms = new List<Tuple<string, ModelCommonParam>>();
            ImageQuiltyHelper.GetModelCommonParams(card, ref modeCommonParms);
            if (imageTemp.Value == null)
                return;
            if (imageTemp.Value?.ImageQualityConfig?.IsO22bit == true || ON_OFF_State.Instance.IsXbitEN)
            {
                #region 22bit
                // Despite its name, isAllZero is true when the common-parameter list has entries.
                var isAllZero = modeCommonParms != null && modeCommonParms.Any();
                if (isAllZero)
                {
                    var checkModeCommonParm = modeCommonParms.FirstOrDefault(x => x.Item1 == imageTemp.Key.ModeName);
                    if (checkModeCommonParm != null)
                    {
                        // These NewGammaParam values are shared state set before the gamma table
                        // is built below, and only when the mode has its own common parameter.
                        NewGammaParam.gamma_comp = 00;
                        NewGammaParam.data_path_bit_depth = 18;
                        NewGammaParam.lowgray_set = 2;
                    }
                }

                var is24bit = ImageEngineHelper.Is24bitLink(null);
                var grayDepth = GammaOperate.GetGrayDepthByExtendBit(is24bit);
                NewGammaParam.is24bitGamma = is24bit;

                var grayLevels = GammaOperate.Get22BitGammaTable(card.ConstData.CapabilityParam.IsHighValid, card.ConstData.CapabilityParam.MaxGamma, grayDepth, card.VarData.DisplayParam.GammaLumRatio);

                if (grayLevels != null)
                {
                    // Each 32-bit gray level is split into two little-endian halves: 0x00031234
                    // gives raw bytes 0x34, 0x12 and PWM bytes 0x03, 0x00.
                    var rawdatas = new byte[grayLevels.Length * 2];
                    var pwmdatas = new byte[grayLevels.Length * 2];
                    for (int i = 0; i < grayLevels.Length; i++)
                    {
                        rawdatas[(i * 2)] = (byte)(grayLevels[i]);
                        rawdatas[(i * 2) + 1] = (byte)(grayLevels[i] >> 8);
                        pwmdatas[(i * 2)] = (byte)(grayLevels[i] >> 16);
                        pwmdatas[(i * 2) + 1] = (byte)(grayLevels[i] >> 24);
                    }
                    // The same raw and PWM tables are passed for all three colours.
                    Set18BitGammaTable(new Tuple<byte[], byte[], byte[], byte[], byte[], byte[]>(rawdatas, rawdatas, rawdatas, pwmdatas, pwmdatas, pwmdatas), isPublicD, listEquip, isBroad, 30000);
                    // The extended depth is used only when the link is 24-bit and the mode enables
                    // 22-bit; otherwise the default 0x12 goes to 0x2000025.
                    var grayExtendBit = is24bit  && imageTemp.Value?.ImageQualityConfig?.IsO22bit == true ? (int)card.ConstData.CapabilityParam.GrayDepth +
                               GammaOperate.GetGrayExtendBit(is24bit, 60) : (int)0x12;
                    SendPackage(GetPackage(new byte[] { (byte)grayExtendBit }, 0x2000025, 0, 0, 0), isPublicD, listEquip, isBroad, 30000);
                    if (!isMode)
                    {
                        // In mode-only calls this step is skipped; otherwise 0x65 is written to
                        // 0x10000A7 with the gamma transfer delay as sleep.
                        SendPackage(GetPackage(new byte[] { 0x65 }, 0x10000A7, conveyingGammaDataTime, 0, 100), isPublicD, listEquip, isBroad, 30000);
                    }
                }
                #endregion
            }
            // With isMode set, only the global switch can enable this write.
            if ((!isMode && imageTemp.Value?.ImageQualityConfig?.IsOGrayscale == true) || ON_OFF_State.Instance.IsGrayCoefficientEN)
            {
                SendPackage(GetPackage(new byte[] { 0x03 }, 0x2000000 + 0x172, 0, 0, 0), isPublicD, listEquip, isBroad, 30000);
            }
            if ((!isMode && imageTemp.Value?.ImageQualityConfig?.Is18Bit == true) || ON_OFF_State.Instance.Bit18Switch)
            {
                // This write ignores the caller's targeting and sends with isPublicD true, no
                // equipment list, no broadcast and a 2000 timeout.
                SendPackage(GetPackage(new byte[] { 0x05 }, 0x2000000 + 0x19C, 0, 0, 0), true, null, false, 2000);
            }
        }

        /// <summary>
        /// Sends the chip's extension packages, built from the card, only when the BP
        /// data-group-extend feature is on; entries with no data are skipped.
        /// </summary>
        private void SetSetpBPDataGroupExtend(IChipBPExtendCommunication chip, bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            if (chip != null && ConstFunctionList.Instance.IsBPDataGroupExtend)
            {
                var packages = chip.GetPackages<Block>(card);
                for (int i = 0; packages != null && i < packages.Count; i++)
                {
                    if (packages[i] == null || packages[i].Data == null)
                        continue;
                    SendPackage(GetPackage(packages[i].Data, packages[i].RegisterAddr, packages[i].SleepTime, packages[i].OverTime, packages[i].AfterOverTime), isPublicD, listEquip, isBroad, 30000);
                }
            }
        }

        /// <summary>
        /// Sends the chip's special packages in list order, skipping null entries and entries
        /// without data.
        /// </summary>
        private void SetICSpecialPackage(IGetICSpecialPackages chip, bool isPublicD = true, List<AbstractEquipment> listEquip = null, bool isBroad = false)
        {
            if (chip == null)
                return;
            var packages = chip.GetICSpecialPackages<Block>();
            for (int i = 0; packages != null && i < packages.Count; i++)
            {
                if (packages[i] == null || packages[i].Data == null)
                    continue;
                SendPackage(GetPackage(packages[i].Data, packages[i].RegisterAddr, packages[i].SleepTime, packages[i].OverTime, packages[i].AfterOverTime), isPublicD, listEquip, isBroad, 30000);
            }
        }
    }
}
