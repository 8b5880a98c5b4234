/*
 * Sets up a receiver card for this chip in each stage of scan setup. Each public entry point makes
 * a new calculator, refreshes the card's capability through it, and writes the calculator's
 * LittleRefNumPerVs and the module scan count minus one into blue register words. The first and
 * fourth entry points call UpdateScanCount first, which forces every module to sixty-four scan and
 * stamps that count into chip register group 0. The other two entry points take the scan type
 * already stored on the first module.
 */
using System.Linq;
using Nova.DMLayer.Object.ScanBoard;
using Nova.DMLayer.Common;
using Nova.PDLayer.Plugins.ChipCommon;
using Nova.DMLayer.Object.CabinetConstruction;
using ChipCommon.Helper;
using ChipCommon.Interfaces;

namespace Chip_ICND2169_ND_Pro.SmartSettings
{
    public static class Chip_ICND2169_ND_AutoSetProperty
    {
        /// <summary>
        /// Returns false only when the card, its cabinet data or its module list is missing or
        /// empty; otherwise fills the card and returns true.
        /// </summary>
        public static bool FilledModuleInfoToScanBoardProperty(ReceiverCard receiverCard)
        {
            if (receiverCard?.ConstData?.CabinetConstructionInfo?.ModuleInfos == null || receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos.Length == 0)
            {
                return false;
            }

            // Only the first module's driver type is checked. ND constant current gives 32 data
            // groups and 960 shift units; any other type gives 16 and 320.
            if (receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScreenDriverType == ModuleScreenDriverType.CONSTANT_CURRENT_ND)
            {
                receiverCard.VarData.LogicalDataGroupCount = 32;
                receiverCard.ConstData.CapabilityParam.ShiftUnitCount = 960;
            }
            else
            {
                receiverCard.VarData.LogicalDataGroupCount = 16;
                receiverCard.ConstData.CapabilityParam.ShiftUnitCount = 320;
            }

            // Runs before the calculator and the register writes, so the scan type read further
            // down is the forced sixty-four-scan value.
            UpdateScanCount(receiverCard);

            var calculator = new SupportFrequency2_1.Chip_ICND2169_ND_Calculator();
            calculator.UpdateCapability<ModuleChipType>(receiverCard, 20f);
            receiverCard.ConstData.CapabilityParam.AddrExtend = 5;
            // The value is cast to uint before the write; only the calculator's result goes in,
            // not the card's own fields.
            WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.Blue, 1, 6, 0, (uint)calculator.LittleRefNumPerVs);
            byte scanCount = (byte)receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;
            // The subtraction is wrapped in a byte cast, so a scan type of 32 writes 31, and a
            // scan type of 0 would wrap to 255.
            WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.Blue, 0, 5, 0, (uint)(byte)(scanCount - 1));

            return true;
        }

        /// <summary>
        /// Needs a non-null card whose module list has at least one entry, because ModuleInfos[0]
        /// is read without a check. The scan type is taken as stored, not forced.
        /// </summary>
        public static bool UpdateScanBoardParamAfterScanSetting(ReceiverCard receiverCard)
        {
            if (receiverCard == null) return false;
            var calculator = new SupportFrequency2_1.Chip_ICND2169_ND_Calculator();
            calculator.UpdateCapability<bool>(receiverCard, 60f);
            WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.Blue, 1, 6, 0, (uint)calculator.LittleRefNumPerVs);

            byte scanCount = (byte)receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;
            WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.Blue, 0, 5, 0, (uint)(byte)(scanCount - 1));

            return true;
        }

        /// <summary>
        /// Does the same work as the method above, with the scan-count arithmetic done inline
        /// through an int cast.
        /// </summary>
        public static bool UpdateScanBoardParamAfterDistributionFinish(ReceiverCard receiverCard)
        {
            if (receiverCard == null) return false;
            var calculator = new SupportFrequency2_1.Chip_ICND2169_ND_Calculator();
            calculator.UpdateCapability<bool>(receiverCard, 60f);
            WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.Blue, 1, 6, 0, (uint)calculator.LittleRefNumPerVs);
            WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.Blue, 0, 5, 0, (uint)(byte)((int)receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType - 1));
            return true;
        }

        /// <summary>
        /// Same sequence as the first method, but it does not change data group or shift unit
        /// counts and returns nothing.
        /// </summary>
        public static void UpdateScanParamBeforeReturnScanSetting(ReceiverCard receiverCard)
        {
            if (receiverCard == null) return;
            UpdateScanCount(receiverCard);

            var calculator = new SupportFrequency2_1.Chip_ICND2169_ND_Calculator();
            calculator.UpdateCapability<bool>(receiverCard, 20f);
            WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.Blue, 1, 6, 0, (uint)calculator.LittleRefNumPerVs);
            byte scanCount = (byte)receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;
            WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.Blue, 0, 5, 0, (uint)(byte)(scanCount - 1));
        }

        /// <summary>
        /// Ignores its argument and always reports 64.
        /// </summary>
        public static int GetMaxScanCount(ReceiverCard scan)
        {
            return 64;
        }

        private static void UpdateScanCount(ReceiverCard receiverCard)
        {
            if (receiverCard?.ConstData?.CabinetConstructionInfo?.ModuleInfos == null || receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos.Length == 0)
            {
                return;
            }

            var scanType = ModuleScanType.SIXTY_FOUR_SCAN;
            // Sets the scan type on each module reached through the list, then sets the
            // cabinet-wide scan type to the same value.
            receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos.ToList().ForEach(x => x.ScanType = (byte)scanType);
            receiverCard.ConstData.CabinetConstructionInfo.ModuleScanType = (int)scanType;

            byte scanCount = (byte)receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;
            ushort value = (ushort)(scanCount - 1);
            // Bits 5..0 of the red, green and blue words of register group 0 all get the same scan
            // count minus one, so the three colours stay in step.
            receiverCard.ConstData.ChipRegisterGroups[0].Red = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterGroups[0].Red, 5, 0, value);
            receiverCard.ConstData.ChipRegisterGroups[0].Green = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterGroups[0].Green, 5, 0, value);
            receiverCard.ConstData.ChipRegisterGroups[0].Blue = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterGroups[0].Blue, 5, 0, value);
        }
    }
}
