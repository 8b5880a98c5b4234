/*
 * Implements the ICND2167 chip's smart-setting steps. Each step first checks that the card has
 * module info, then fixes the scan count and/or recalculates the capability. The first fill takes
 * the group and shift counts from the first module's driver type, forces 64-scan and recalculates
 * at 20 Hz. The steps after scan setting and after distribution recalculate at 60 Hz, and the step
 * before returning to scan setting forces 64-scan again at 20 Hz. Every recalculation writes the
 * calculator's LittleRefNumPerVs to register 1 and scan count - 1 to register 0.
 */
using System.Linq;
using ChipCommon.Helper;
using ChipCommon.Interfaces;
using Chip_ICND2167_Pro.SupportFrequency2_1;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon;

namespace Chip_ICND2167_Pro.SmartSettings
{
    /// <summary>
    /// The smart-settings steps of the chip (the sibling ICND2169_ND's, with this chip's
    /// registers: scan count - 1 in register 0 bits 5..0, the least refreshes per field - 1 in
    /// register 1 bits 7..0).
    /// </summary>
    public static class Chip_ICND2167_AutoSetProperty
    {
        /// <summary>
        /// This is the frame rate used on the first fill and before returning to scan setting.
        /// </summary>
        private const float INIT_VSFREQ = 20;

        /// <summary>
        /// This is the frame rate used after scan setting and after distribution finishes.
        /// </summary>
        private const float UPDATE_VSFREQ = 60;

        public static bool FilledModuleInfoToScanBoardProperty(ReceiverCard receiverCard)
        {
            // A null anywhere in the chain, or an empty module array, fails the step without
            // touching the card.
            if (receiverCard?.ConstData?.CabinetConstructionInfo?.ModuleInfos == null || receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos.Length == 0)
            {
                return false;
            }
            // The first module's driver type decides the group and shift counts of the card.
            bool isND = receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScreenDriverType == ModuleScreenDriverType.CONSTANT_CURRENT_ND;
            // ND drivers give 32 groups and 960 shift units; any other driver type gives 16 and
            // 320.
            receiverCard.VarData.LogicalDataGroupCount = (ushort)(isND ? 32 : 16);
            receiverCard.ConstData.CapabilityParam.ShiftUnitCount = (uint)(isND ? 960 : 320);

            // The scan count is forced before the capability update, so the calculation sees
            // 64-scan modules.
            UpdateScanCount(receiverCard);
            receiverCard.ConstData.CapabilityParam.AddrExtend = 5;
            return UpdateScanBoardCapability(receiverCard, INIT_VSFREQ);
        }

        public static bool UpdateScanBoardParamAfterScanSetting(ReceiverCard receiverCard)
        {
            return UpdateScanBoardCapability(receiverCard, UPDATE_VSFREQ);
        }

        public static bool UpdateScanBoardParamAfterDistributionFinish(ReceiverCard receiverCard)
        {
            return UpdateScanBoardCapability(receiverCard, UPDATE_VSFREQ);
        }

        public static void UpdateScanParamBeforeReturnScanSetting(ReceiverCard receiverCard)
        {
            UpdateScanCount(receiverCard);
            UpdateScanBoardCapability(receiverCard, INIT_VSFREQ);
        }

        /// <summary>
        /// Six bits hold scan count - 1, so every card reports 64.
        /// </summary>
        public static int GetMaxScanCount(ReceiverCard receiverCard)
        {
            return 64;
        }

        private static bool UpdateScanBoardCapability(ReceiverCard receiverCard, float vsFreq)
        {
            if (receiverCard?.ConstData?.CabinetConstructionInfo?.ModuleInfos == null || receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos.Length == 0)
            {
                return false;
            }
            var calculator = new Chip_ICND2167_Caculator();
            // The calculator must run first, since the next line reads the LittleRefNumPerVs it
            // produced.
            calculator.UpdateCapability<bool>(receiverCard, vsFreq);
            WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.RGB_SubField, 1, 7, 0, (uint)(byte)calculator.LittleRefNumPerVs);
            // ScanType is read after any forcing. For example, 64-scan modules write 63 into bits
            // 5..0, and 32-scan modules write 31.
            byte scanCount = (byte)receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;
            WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.RGB_SubField, 0, 5, 0, (uint)(byte)(scanCount - 1));
            return true;
        }

        private static void UpdateScanCount(ReceiverCard receiverCard)
        {
            if (receiverCard?.ConstData?.CabinetConstructionInfo?.ModuleInfos == null || receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos.Length == 0)
            {
                return;
            }
            // Every module and the cabinet's scan type are set to 64-scan, whatever was read
            // before.
            receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos.ToList().ForEach(x => x.ScanType = (byte)ModuleScanType.SIXTY_FOUR_SCAN);
            receiverCard.ConstData.CabinetConstructionInfo.ModuleScanType = (int)ModuleScanType.SIXTY_FOUR_SCAN;
            // Group 0's red, green and blue each get scan count - 1 in bits 5..0.
            var group = receiverCard.ConstData.ChipRegisterGroups[0];
            uint value = (uint)ModuleScanType.SIXTY_FOUR_SCAN - 1;
            group.Red = UIntOperation.SetBitsValue(group.Red, 5, 0, value);
            group.Green = UIntOperation.SetBitsValue(group.Green, 5, 0, value);
            group.Blue = UIntOperation.SetBitsValue(group.Blue, 5, 0, value);
        }
    }
}
