/*
 * Static helpers that recompute a receiver card's capability data and chip registers when its
 * module, scan or distribution settings change. Each entry point creates a new calculator, runs
 * UpdateCapability with a fixed numeric argument, and writes the first module's scan type minus
 * one into register 0. Only ModuleInfos[0] is read, so every module is assumed to share its driver
 * and scan type. Module filling also sets group, shift and latch tables; distribution finish also
 * writes a gray-depth value.
 */
#region

using Nova.DMLayer.Object.ScanBoard;
using ChipCommon.Helper;
using ChipCommon.Interfaces;
using Nova.DMLayer.Common;
using Common;
using Chip_CFD335B_ND_Pro.SupportFrequency2_1;

#endregion

namespace Chip_CFD335B_ND_Pro.SmartSettings
{
    /// <summary>
    /// 需要根据其他属性的设定才能确定数据型属性
    /// </summary>
    public static class Chip_CFD335B_ND_AutoSetProperty
    {
        /// <summary>
        /// 填充模组和屏体信息之后设置接收卡的相关属性
        /// </summary>
        /// <param name="receiverCard">接收卡</param>
        /// <returns>是否成功</returns>
        public static bool FilledModuleInfoToScanBoardProperty(ReceiverCard receiverCard)
        {
            // The driver type picks two sets of values: serial 16-bit gives 32 logical groups and
            // 960 shift units, and any other type gives 16 groups and 320 shift units.
            if (receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScreenDriverType ==ModuleScreenDriverType.Serial16Bit)
            {
                receiverCard.VarData.LogicalDataGroupCount = 32;
                receiverCard.ConstData.CapabilityParam.ShiftUnitCount = 960;
            }
            else
            {
                receiverCard.VarData.LogicalDataGroupCount = 16;
                receiverCard.ConstData.CapabilityParam.ShiftUnitCount = 320;
            }
            Chip_CFD335B_ND_Caculator caculator = new Chip_CFD335B_ND_Caculator();
            // The capability update runs after the group and shift counts above have been set, and
            // here it is passed 20f.
            caculator.UpdateCapability<ModuleChipType>(receiverCard, 20f, false);
            receiverCard.ConstData.CapabilityParam.AddrExtend = 5;
            receiverCard.ConstData.CapabilityParam.PointCountPerDriver = 320;
            receiverCard.ConstData.LatRamDisplay = new byte[] { 8, 10, 12, 18, 20, 22 };
            // The bad-point table is the display table repeated three times, 18 bytes in all.
            receiverCard.ConstData.LatRamBadPoint = new byte[] { 8, 10, 12, 18, 20, 22, 8, 10, 12, 18, 20, 22, 8, 10, 12, 18, 20, 22 };
            receiverCard.ConstData.LatRamPowerOn = new byte[] { 8, 10, 12, 18, 20, 22 };

            // ScanType is narrowed to a byte before subtracting, so scan type 16 writes 15.
            byte scantype = (byte)receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;
            // Writes scan type minus one into register 0 of every colour, at the field given by
            // 11 and 6; the other three entry points write the same value so the register follows
            // every scan change.
            WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.RGB, 0, 11, 6, (uint)(byte)(scantype - 1));

            return true;
        }

        public static bool UpdateScanBoardParamAfterScanSetting(ReceiverCard receiverCard)
        {
            Chip_CFD335B_ND_Caculator caculator = new Chip_CFD335B_ND_Caculator();
            // This update is passed 60f, where module filling and returning from scan settings
            // pass 20f.
            caculator.UpdateCapability<bool>(receiverCard, 60f, false);
            byte scantype = (byte)receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;
            WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.RGB, 0, 11, 6, (uint)(scantype - 1));
            return true;
        }

        public static bool UpdateScanBoardParamAfterDistributionFinish(ReceiverCard receiverCard)
        {
            Chip_CFD335B_ND_Caculator caculator = new Chip_CFD335B_ND_Caculator();
            caculator.UpdateCapability<bool>(receiverCard, 60f, false);
            byte scantype = (byte)receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;
            WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.RGB, 0, 11, 6, (uint)(scantype - 1));
            // Register 1 gets 14 minus the gray depth; for example, a gray depth of 12 writes 2
            // and a depth of 14 writes 0.
            WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.RGB, 1, 1, 0,(uint)(14 - receiverCard.ConstData.CapabilityParam.GrayDepth));
            return true;
        }

        public static void UpdateScanParamBeforeReturnScanSetting(ReceiverCard receiverCard)
        {
            Chip_CFD335B_ND_Caculator caculator = new Chip_CFD335B_ND_Caculator();
            // The update is passed 20f again, as in module filling, and this method returns no
            // status.
            caculator.UpdateCapability<bool>(receiverCard, 20f, false);
            byte scantype = (byte)receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;
            WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.RGB, 0, 11, 6, (uint)(scantype - 1));
        }

    }
}
