/*
 * Carries out the chip-specific part of four numbered smart-setting steps for a receiver card.
 * Each step reruns Chip_DP6369S_Caculator.UpdateCapability with a rate argument of 20 or 60 and
 * then rewrites blue-channel registers from the card's state. The scan type always comes from the
 * first entry of ModuleInfos. The row-update count comes from CapabilityParam.RefNumPerVs as read
 * after the capability update. Step 3 rewrites only the row-update count, the other steps also the
 * scan type, and step 1 alone first sets group and shift counts from the module's driver type.
 */
using ChipCommon.Helper;
using ChipCommon.Interfaces;
using Chip_DP6369S_Pro.SupportFrequency;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.ArrayOfDPChipsSetting;
using Nova.DMLayer.Object.Cabinet;
using Nova.DMLayer.Object.ScanBoard;

namespace Chip_DP6369S_Pro.SmartSettings
{
    public class Chip_DP6369S_AutoSetProperty
    {
        #region Step1:扫描设置
        public static bool FilledModuleInfoToScanBoardProperty(ReceiverCard receiverCard, DPChipsSetting chipSetting)
        {
            // Only the first module's driver type is checked, and an empty ModuleInfos list throws
            // here.
            if (receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0]
                .ScreenDriverType == ModuleScreenDriverType.SingleDriver)
            {
                receiverCard.VarData.LogicalDataGroupCount = 32;
                receiverCard.ConstData.CapabilityParam.ShiftUnitCount = 960;
            }
            else
            {
                receiverCard.VarData.LogicalDataGroupCount = 16;
                receiverCard.ConstData.CapabilityParam.ShiftUnitCount = 320;
            }

            // Group and shift counts are set before UpdateCapability runs, so any use the
            // calculation makes of them sees the values chosen above.
            var calculator  = new Chip_DP6369S_Caculator();
            calculator.UpdateCapability<ModuleChipType>(receiverCard, 20f, false, chipSetting);
            receiverCard.ConstData.CapabilityParam.AddrExtend = 5;

            // RefNumPerVs is read only after UpdateCapability, so the registers get whatever value
            // that call leaves in CapabilityParam.
            var scanType = (byte)receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;
            var refNumPerVs = (int)receiverCard.ConstData.CapabilityParam.RefNumPerVs;
            WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.Blue, 0, 6, 0, (ushort)(scanType - 1));//ScanType
            // RefNumPerVs - 1 is split into bit 7, written to register 13, and the low seven bits,
            // written to register 1. For example, 200 gives 199 = 0xC7, so register 13 gets 1 and
            // register 1 gets 0x47 (71). Subtraction binds tighter than >> and &, so no
            // parentheses are needed.
            WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.Blue, 13, 7, 7, (byte)(refNumPerVs - 1 >> 7));//行更新次数高位
            WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.Blue, 1, 6, 0, (byte)(refNumPerVs - 1 & 0x7F));//行更新次数低位
            return true;
        }
        #endregion
        #region Step2:自动询位
        public static bool UpdateScanBoardParamAfterScanSetting(ReceiverCard receiverCard, DPChipsSetting chipSetting)
        {
            var calculator = new Chip_DP6369S_Caculator();
            // Unlike step 1, this passes 60 as the rate and leaves group and shift counts as they
            // are.
            calculator.UpdateCapability<bool>(receiverCard, 60f, false, chipSetting);

            var scanType = (byte)receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;
            WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.Blue, 0, 6, 0, (ushort)(scanType - 1));//ScanType

            var refNumPerVs = (int)receiverCard.ConstData.CapabilityParam.RefNumPerVs;
            WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.Blue, 13, 7, 7, (byte)(refNumPerVs - 1 >> 7));//行更新次数高位
            WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.Blue, 1, 6, 0, (byte)(refNumPerVs - 1 & 0x7F));//行更新次数低位

            return true;
        }
        #endregion
        #region Step3:时序设置
        public static bool UpdateScanBoardParamAfterDistributionFinish(ReceiverCard receiverCard, DPChipsSetting chipSetting)
        {
            var calculator = new Chip_DP6369S_Caculator();
            // Only the row-update count is rewritten here, so the scan-type register keeps its
            // earlier value.
            calculator.UpdateCapability<bool>(receiverCard, 60f, false, chipSetting);

            var refNumPerVs = (int)receiverCard.ConstData.CapabilityParam.RefNumPerVs;
            WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.Blue, 13, 7, 7, (byte)(refNumPerVs - 1 >> 7));//行更新次数高位
            WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.Blue, 1, 6, 0, (byte)(refNumPerVs - 1 & 0x7F));//行更新次数低位

            return true;
        }
        #endregion
        #region Step4:反向参考电压

        public static void UpdateScanParamBeforeReturnScanSetting(ReceiverCard receiverCard,
            DPChipsSetting chipSetting)
        {
            var calculator = new Chip_DP6369S_Caculator();
            // Makes the same writes as step 2 but with step 1's rate argument of 20, and returns
            // no success flag.
            calculator.UpdateCapability<bool>(receiverCard, 20f, false, chipSetting);

            var scanType = (byte)receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;
            WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.Blue, 0, 6, 0, (ushort)(scanType - 1));//ScanType

            var refNumPerVs = (int)receiverCard.ConstData.CapabilityParam.RefNumPerVs;
            WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.Blue, 13, 7, 7, (byte)(refNumPerVs - 1 >> 7));//行更新次数高位
            WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.Blue, 1, 6, 0, (byte)(refNumPerVs - 1 & 0x7F));//行更新次数低位
        }
        #endregion

    }
}
