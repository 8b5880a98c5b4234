/*
 * Writes DP3364SA chip settings into a receiver card at four points of a setup flow, and every
 * entry point follows the same pattern. Each call makes a new Chip_DP3364SA_Caculator and runs
 * UpdateCapability on the card. It then reads CapabilityParam.RefNumPerVs and splits RefNumPerVs −
 * 1 across chip register groups 0xD and 0x1, writing the same value to red, green and blue. Two
 * entry points also write ScanType − 1 into group 0x0. Nothing is kept between calls; all state
 * lives on the ReceiverCard passed in.
 */
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.ArrayOfDPChipsSetting;
using Nova.DMLayer.Object.CabinetConstruction;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon;
using Chip_DP3364SA_Pro.SupportFrequency2_1;

namespace Chip_DP3364SA_Pro.SmartSettings {
    public static class Chip_DP3364SA_AutoSetProperty {
        /// <summary>
        /// 设置接收卡模组相关的属性信息
        /// </summary>
        public static bool FilledModuleInfoToScanBoardProperty(ReceiverCard receiverCard, DPChipsSetting chipSetting) {
            // Only the first entry of ModuleInfos is checked, so at least one module must exist,
            // and the whole card is set from that entry alone.
            if (receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScreenDriverType == ModuleScreenDriverType.Chip48Shift) {
                //恒扫芯片： 1. 逻辑数据组个数设置为32 2.移位时钟数为960 
                receiverCard.VarData.LogicalDataGroupCount = 32;
                receiverCard.ConstData.CapabilityParam.ShiftUnitCount = 960;
            } else {
                //行扫芯片： 1. 逻辑数据组个数设置为16 2.移位时钟数为320 
                receiverCard.VarData.LogicalDataGroupCount = 16;
                receiverCard.ConstData.CapabilityParam.ShiftUnitCount = 320;
            }
            //依仗参数设置刷新率相关参数
            var smartSettings = new Chip_DP3364SA_Caculator();
            // This method and UpdateScanParamBeforeReturnScanSetting pass 20f, while the two
            // update-after methods pass 60f; otherwise the calls are identical.
            smartSettings.UpdateCapability<ModuleChipType>(receiverCard, 20f, false, chipSetting);

            // Set after UpdateCapability, so this fixed value replaces anything that call left in
            // AddrExtend.
            receiverCard.ConstData.CapabilityParam.AddrExtend = (byte)5;


            //设置0R寄存器刷新率控制码
            var configRefNum = receiverCard.ConstData.CapabilityParam.RefNumPerVs;
            // The count minus one is stored in two fields: bit 7 of group 0xD holds its eighth
            // bit. For example, RefNumPerVs = 200 gives 199 = 0b1100_0111, and 199 >> 7 = 1 goes
            // here.
            receiverCard.ConstData.ChipRegisterGroups[0xD].Red = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterGroups[0xD].Red, 7, 7, (byte)((configRefNum - 1) >> 7));
            receiverCard.ConstData.ChipRegisterGroups[0xD].Green = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterGroups[0xD].Green, 7, 7, (byte)((configRefNum - 1) >> 7));
            receiverCard.ConstData.ChipRegisterGroups[0xD].Blue = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterGroups[0xD].Blue, 7, 7, (byte)((configRefNum - 1) >> 7));

            // The low seven bits go to bits 6..0 of group 0x1. For the same 199, 199 & 0x7F = 71
            // lands here. Together the two fields hold eight bits, so RefNumPerVs from 1 to 256
            // encodes exactly.
            receiverCard.ConstData.ChipRegisterGroups[0x1].Red = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterGroups[0x1].Red, 6, 0, (byte)((configRefNum - 1) & 0x7F));
            receiverCard.ConstData.ChipRegisterGroups[0x1].Green = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterGroups[0x1].Green, 6, 0, (byte)((configRefNum - 1) & 0x7F));
            receiverCard.ConstData.ChipRegisterGroups[0x1].Blue = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterGroups[0x1].Blue, 6, 0, (byte)((configRefNum - 1) & 0x7F));

            // Returns true on every path; failures would surface only as exceptions from the calls
            // above.
            return true;
        }

        /// <summary>
        /// 扫描完成后更新扫描板参数
        /// </summary>
        public static bool UpdateScanBoardParamAfterScanSetting(ReceiverCard receiverCard, DPChipsSetting chipSetting) {
            //依仗参数设置刷新率相关参数
            var smartSettings = new Chip_DP3364SA_Caculator();
            // Unlike the first method, this does not touch LogicalDataGroupCount, ShiftUnitCount
            // or AddrExtend, so it uses whatever values the card already holds.
            smartSettings.UpdateCapability<ModuleChipType>(receiverCard, 60f, false, chipSetting);
            // ScanType is narrowed to a byte before the subtraction, and again only the first
            // module is read.
            var scanType = (byte)receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;
            // Bits 6..0 of group 0x0 take ScanType − 1. For example, ScanType 32 is stored as 31.
            // The seven-bit field holds 0..127, so ScanType 1 to 128 encodes exactly.
            receiverCard.ConstData.ChipRegisterGroups[0x0].Red = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterGroups[0x0].Red, 6, 0, (ushort)(scanType - 1));
            receiverCard.ConstData.ChipRegisterGroups[0x0].Green = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterGroups[0x0].Green, 6, 0, (ushort)(scanType - 1));
            receiverCard.ConstData.ChipRegisterGroups[0x0].Blue = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterGroups[0x0].Blue, 6, 0, (ushort)(scanType - 1));

            // RefNumPerVs is read only after UpdateCapability, so the registers reflect whatever
            // that call leaves in it. The split matches the one in
            // FilledModuleInfoToScanBoardProperty.
            var configRefNum = receiverCard.ConstData.CapabilityParam.RefNumPerVs;
            receiverCard.ConstData.ChipRegisterGroups[0xD].Red = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterGroups[0xD].Red, 7, 7, (byte)((configRefNum - 1) >> 7));
            receiverCard.ConstData.ChipRegisterGroups[0xD].Green = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterGroups[0xD].Green, 7, 7, (byte)((configRefNum - 1) >> 7));
            receiverCard.ConstData.ChipRegisterGroups[0xD].Blue = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterGroups[0xD].Blue, 7, 7, (byte)((configRefNum - 1) >> 7));

            receiverCard.ConstData.ChipRegisterGroups[0x1].Red = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterGroups[0x1].Red, 6, 0, (byte)((configRefNum - 1) & 0x7F));
            receiverCard.ConstData.ChipRegisterGroups[0x1].Green = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterGroups[0x1].Green, 6, 0, (byte)((configRefNum - 1) & 0x7F));
            receiverCard.ConstData.ChipRegisterGroups[0x1].Blue = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterGroups[0x1].Blue, 6, 0, (byte)((configRefNum - 1) & 0x7F));

            return true;
        }

        /// <summary>
        /// 分配完成后更新扫描板参数
        /// </summary>
        public static bool UpdateScanBoardParamAfterDistributionFinish(ReceiverCard receiverCard, DPChipsSetting chipSetting) {
            //依仗参数设置刷新率相关参数
            var smartSettings = new Chip_DP3364SA_Caculator();
            // Same capability update as after scan setting, but register group 0x0 is left
            // unchanged here.
            smartSettings.UpdateCapability<ModuleChipType>(receiverCard, 60f, false, chipSetting);

            // The same two-field split of RefNumPerVs − 1 follows: the high bit goes to group 0xD
            // and the low seven bits to group 0x1.
            var configRefNum = receiverCard.ConstData.CapabilityParam.RefNumPerVs;
            receiverCard.ConstData.ChipRegisterGroups[0xD].Red = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterGroups[0xD].Red, 7, 7, (byte)((configRefNum - 1) >> 7));
            receiverCard.ConstData.ChipRegisterGroups[0xD].Green = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterGroups[0xD].Green, 7, 7, (byte)((configRefNum - 1) >> 7));
            receiverCard.ConstData.ChipRegisterGroups[0xD].Blue = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterGroups[0xD].Blue, 7, 7, (byte)((configRefNum - 1) >> 7));

            receiverCard.ConstData.ChipRegisterGroups[0x1].Red = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterGroups[0x1].Red, 6, 0, (byte)((configRefNum - 1) & 0x7F));
            receiverCard.ConstData.ChipRegisterGroups[0x1].Green = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterGroups[0x1].Green, 6, 0, (byte)((configRefNum - 1) & 0x7F));
            receiverCard.ConstData.ChipRegisterGroups[0x1].Blue = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterGroups[0x1].Blue, 6, 0, (byte)((configRefNum - 1) & 0x7F));
            // Like the other two bool methods, it always returns true.
            return true;
        }

        /// <summary>
        /// 返回扫描相关配置前更新扫描板参数
        /// </summary>
        public static void UpdateScanParamBeforeReturnScanSetting(ReceiverCard receiverCard, DPChipsSetting chipSetting) {
            //依仗参数设置刷新率相关参数
            var smartSettings = new Chip_DP3364SA_Caculator();
            // Uses 20f, as the first method does, and returns nothing, so callers get no status
            // from this step.
            smartSettings.UpdateCapability<ModuleChipType>(receiverCard, 20f, false, chipSetting);

            // The scan-type write is the same as in UpdateScanBoardParamAfterScanSetting: ScanType
            // − 1 goes into bits 6..0 of group 0x0 for all three colours.
            var scanType = (byte)receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;
            receiverCard.ConstData.ChipRegisterGroups[0x0].Red = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterGroups[0x0].Red, 6, 0, (ushort)(scanType - 1));
            receiverCard.ConstData.ChipRegisterGroups[0x0].Green = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterGroups[0x0].Green, 6, 0, (ushort)(scanType - 1));
            receiverCard.ConstData.ChipRegisterGroups[0x0].Blue = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterGroups[0x0].Blue, 6, 0, (ushort)(scanType - 1));

            // Read after the 20f update, so the refresh registers match that run rather than any
            // earlier 60f one.
            var configRefNum = receiverCard.ConstData.CapabilityParam.RefNumPerVs;
            receiverCard.ConstData.ChipRegisterGroups[0xD].Red = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterGroups[0xD].Red, 7, 7, (byte)((configRefNum - 1) >> 7));
            receiverCard.ConstData.ChipRegisterGroups[0xD].Green = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterGroups[0xD].Green, 7, 7, (byte)((configRefNum - 1) >> 7));
            receiverCard.ConstData.ChipRegisterGroups[0xD].Blue = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterGroups[0xD].Blue, 7, 7, (byte)((configRefNum - 1) >> 7));

            receiverCard.ConstData.ChipRegisterGroups[0x1].Red = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterGroups[0x1].Red, 6, 0, (byte)((configRefNum - 1) & 0x7F));
            receiverCard.ConstData.ChipRegisterGroups[0x1].Green = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterGroups[0x1].Green, 6, 0, (byte)((configRefNum - 1) & 0x7F));
            receiverCard.ConstData.ChipRegisterGroups[0x1].Blue = UIntOperation.SetBitsValue(receiverCard.ConstData.ChipRegisterGroups[0x1].Blue, 6, 0, (byte)((configRefNum - 1) & 0x7F));
        }
    }
}
