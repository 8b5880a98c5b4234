/*
 * Fills and refreshes a receiver card's scan-board settings for this chip, using the first
 * module's information. The initial fill picks the group count from serial or parallel driving and
 * forces every module's scan type. It then runs the calculator at frequency 20, sets the shift
 * units and address extend, and writes two G-channel register values. The after-scan-setting and
 * after-distribution entry points rerun the calculator at 60 and rewrite the same two registers.
 * The before-return entry forces the scan count again and reruns at 20. Every path stops early
 * when the module list is null or empty.
 */
using ChipCommon.Helper;
using ChipCommon.Interfaces;
using Chip_ICND1068_ND_Pro.SupportFrequency2_1;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.CabinetConstruction;
using Nova.DMLayer.Object.RegValue;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon;
using System.Linq;

namespace Chip_ICND1068_ND_Pro.SmartSettings
{
    public static class Chip_ICND1068_ND_AutoSetProperty
    {
        /// <summary>
        /// 串行分组数
        /// </summary>
        private const int SERIAL_DATA_GROUP_COUNT = 32;
        /// <summary>
        /// 并行分组数
        /// </summary>
        private const int PARALLEL_DATA_GROUP_COUNT = 16;
        /// <summary>
        /// 串行扫描
        /// </summary>
        private const int SERIAL_SHIFT_UNIT_COUNT = 768;
        /// <summary>
        /// 并行扫描
        /// </summary>
        private const int PARALLEL_SHIFT_UNIT_COUNT = 256;

        /// <summary>
        /// Copied unchanged into CapabilityParam.AddrExtend during the initial fill.
        /// </summary>
        private const byte ADDR_EXTEND = 5;

        /// <summary>
        /// Frequency given to the calculator by the initial fill and by
        /// UpdateScanParamBeforeReturnScanSetting.
        /// </summary>
        private const float INIT_VSFREQ = 20;

        /// <summary>
        /// Frequency given to the calculator by both post-setting update entry points.
        /// </summary>
        private const float UPDATE_VSFREQ = 60;

        public static bool FilledModuleInfoToScanBoardProperty(ReceiverCard receiverCard)
        {
            if (receiverCard?.ConstData?.CabinetConstructionInfo?.ModuleInfos == null || receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos.Length == 0)
            {
                return false;
            }
            // Only module 0 decides the protocol: serial gives 32 groups and 768 shift units,
            // parallel gives 16 and 256.
            bool isSeriaProtocol = receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScreenDriverType == ModuleScreenDriverType.Serial;
            receiverCard.VarData.LogicalDataGroupCount = (ushort)(isSeriaProtocol ? SERIAL_DATA_GROUP_COUNT : PARALLEL_DATA_GROUP_COUNT);
            // Runs before scanCount is read below, so the register write uses the forced scan type
            // rather than the module's earlier one.
            UpdateScanCount(receiverCard);
            var chipCalc = new Chip_ICND1068_ND_Caculator();
            chipCalc.UpdateCapability<ModuleChipType>(receiverCard, INIT_VSFREQ);

            receiverCard.ConstData.CapabilityParam.ShiftUnitCount = (uint)(isSeriaProtocol ? SERIAL_SHIFT_UNIT_COUNT : PARALLEL_SHIFT_UNIT_COUNT);
            receiverCard.ConstData.CapabilityParam.AddrExtend = ADDR_EXTEND;
            byte scanCount = (byte)receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;
            // Depends on LittleRefNumPerVs computed by UpdateCapability just above, so it must
            // stay after that call.
            WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.G, 1, 6, 0, (uint)(chipCalc.LittleRefNumPerVs));
            // Writes the scan count minus one. A count of 128 gives 127; a count of 0 wraps to 255
            // through the byte cast.
            WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.G, 0, 6, 0, (uint)(byte)(scanCount - 1));
            return true;
        }

        public static bool UpdateScanBoardParamAfterScanSetting(ReceiverCard receiverCard)
        {
            return UpdateScanBoardCapability(receiverCard, UPDATE_VSFREQ);
        }

        /// <summary>
        /// 分配模组完成后.更新scanboardparam
        /// </summary>
        /// <param name="receiverCard"></param>
        public static bool UpdateScanBoardParamAfterDistributionFinish(ReceiverCard receiverCard)
        {
            return UpdateScanBoardCapability(receiverCard, UPDATE_VSFREQ);
        }

        /// <summary>
        /// Shared by both update entry points and the before-return path. Unlike the initial fill,
        /// it leaves group count, shift units and address extend untouched.
        /// </summary>
        private static bool UpdateScanBoardCapability(ReceiverCard receiverCard, float vsFreq)
        {
            if (receiverCard?.ConstData?.CabinetConstructionInfo?.ModuleInfos == null || receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos.Length == 0)
            {
                return false;
            }
            var chipCalc = new Chip_ICND1068_ND_Caculator();
            chipCalc.UpdateCapability<bool>(receiverCard,vsFreq);
            byte scanCount = (byte)receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;
            WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.G, 1, 6, 0, (uint)(chipCalc.LittleRefNumPerVs));
            WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.G, 0, 6, 0, (uint)(byte)(scanCount - 1));
            return true;
        }

        public static void UpdateScanParamBeforeReturnScanSetting(ReceiverCard receiverCard)
        {
            if (receiverCard == null)
            {
                return;
            }
            UpdateScanCount(receiverCard);
            UpdateScanBoardCapability(receiverCard, INIT_VSFREQ);
        }

        private static void UpdateScanCount(ReceiverCard receiverCard)
        {
            if (receiverCard?.ConstData?.CabinetConstructionInfo?.ModuleInfos == null || receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos.Length == 0)
            {
                return;
            }
            // Overwrites whatever scan type each module carried with S128.
            receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos.ToList().ForEach(module => module.ScanType = (byte)ModuleScanType.S128);
            // Keeps the cabinet-level scan type equal to module 0's.
            receiverCard.ConstData.CabinetConstructionInfo.ModuleScanType = (int)receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;

            byte scanCount = (byte)receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;
            ushort scanCountValue = (ushort)(scanCount - 1);
            // Only the first chip register group is changed. Bits 6..0 of its red, green and blue
            // values receive the count minus one, and the other bits are preserved by
            // SetBitsValue.
            RegValueGroup chipRegisterGroups = receiverCard.ConstData.ChipRegisterGroups[0];
            chipRegisterGroups.Red = UIntOperation.SetBitsValue(chipRegisterGroups.Red, 6, 0, scanCountValue);
            chipRegisterGroups.Green = UIntOperation.SetBitsValue(chipRegisterGroups.Green, 6, 0, scanCountValue);
            chipRegisterGroups.Blue = UIntOperation.SetBitsValue(chipRegisterGroups.Blue, 6, 0, scanCountValue);
        }



        /// <summary>
        /// Returns the constant 128 and ignores the card argument.
        /// </summary>
        public static int GetMaxScanCount(ReceiverCard receiverCard)
        {
            return 128;
        }
    }
}
