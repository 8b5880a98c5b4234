/*
 * Each public entry point runs, directly or through another, the same sequence on a receiver card.
 * It recomputes capability at a refresh rate, sets AddrExtend to 0x05, then stores the scan count
 * and the change-row wait time into receiver-card registers, in that order. Every path indexes
 * ModuleInfos[0], so the card must carry at least one module.
 */
using ChipCommon.Interfaces;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon.Helper;

#pragma warning disable 1591

namespace Chip_CFD656A_Pro.Utils
{
    /// <summary>
    /// 针对部分参数的单独设置保护,用于兼容掉带扫的
    /// </summary>
    public static class SmartSetting
    {
        /// <summary>
        /// Only this entry point touches LogicalDataGroupCount, setting it to 16 when the first
        /// module's driver type is CFD656A_PRO and otherwise leaving it unchanged. It also passes
        /// ModuleChipType.DP to the capability update, where the others use bool with no chip
        /// argument. It always returns true.
        /// </summary>
        public static bool FilledModuleInfoToScanBoardProperty(ReceiverCard receiverCard)
        {
            if (receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScreenDriverType ==
                ModuleScreenDriverType.CFD656A_PRO)
            {
                receiverCard.VarData.LogicalDataGroupCount = 16;
            }

            // The capability update for 20 Hz here, for 60 Hz after a scan setting and 20 Hz before
            // returning to it (as the other chips' smart settings).
            SupportFrequency2_1.Chip_CFD656A_Caculator caculator = new SupportFrequency2_1.Chip_CFD656A_Caculator();

            //更新基Capability录的参数
            caculator.UpdateCapability<ModuleChipType>(receiverCard, 20f, ModuleChipType.DP);
            //因为项目组提供的FPGA通过双进制读写地址等于实际地址32
            receiverCard.ConstData.CapabilityParam.AddrExtend = 0x05;

            // ScanType is cast to byte and stored minus one, so a value of 32 stores 31.
            byte scanCount = (byte)receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;
            RegisterAddressHelper.SaveRecValue(receiverCard, RegisterMapper.ScanCount, RGBType.None, (uint)scanCount - 1);
            RegisterAddressHelper.SaveRecValue(receiverCard, RegisterMapper.ChangeRowWaitTime, RGBType.None,
                caculator.GetChangeRowWaitTime(receiverCard));
            return true;
        }

        /// <summary>
        /// Recomputes capability at 60 and repeats the same register writes; it always returns
        /// true.
        /// </summary>
        public static bool UpdateScanBoardParamAfterScanSetting(ReceiverCard receiverCard)
        {
            SupportFrequency2_1.Chip_CFD656A_Caculator caculator = new SupportFrequency2_1.Chip_CFD656A_Caculator();
            //更新基Capability录的参数
            caculator.UpdateCapability<bool>(receiverCard, 60f);
            //因为项目组提供的FPGA通过双进制读写地址等于实际地址32
            receiverCard.ConstData.CapabilityParam.AddrExtend = 0x05;

            byte scanCount = (byte)receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;
            RegisterAddressHelper.SaveRecValue(receiverCard, RegisterMapper.ScanCount, RGBType.None, (uint)scanCount - 1);
            RegisterAddressHelper.SaveRecValue(receiverCard, RegisterMapper.ChangeRowWaitTime, RGBType.None,
                caculator.GetChangeRowWaitTime(receiverCard));
            return true;
        }

        /// <summary>
        /// Identical to the after-scan-setting path, including the rate of 60.
        /// </summary>
        public static bool UpdateScanBoardParamAfterDistributionFinish(ReceiverCard receiverCard)
        {
            return UpdateScanBoardParamAfterScanSetting(receiverCard);
        }

        /// <summary>
        /// Same steps as the 60 path but at 20, with no return value.
        /// </summary>
        public static void UpdateScanParamBeforeReturnScanSetting(ReceiverCard receiverCard)
        {
            SupportFrequency2_1.Chip_CFD656A_Caculator caculator = new SupportFrequency2_1.Chip_CFD656A_Caculator();
            //更新基Capability录的参数
            caculator.UpdateCapability<bool>(receiverCard, 20f);
            //因为项目组提供的FPGA通过双进制读写地址等于实际地址32
            receiverCard.ConstData.CapabilityParam.AddrExtend = 0x05;

            byte scanCount = (byte)receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;
            RegisterAddressHelper.SaveRecValue(receiverCard, RegisterMapper.ScanCount, RGBType.None, (uint)scanCount - 1);
            RegisterAddressHelper.SaveRecValue(receiverCard, RegisterMapper.ChangeRowWaitTime, RGBType.None,
                caculator.GetChangeRowWaitTime(receiverCard));
        }
    }
}
