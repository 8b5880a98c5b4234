/*
 * Prepares a receiver card's scan-board settings for this driver chip. During module setup it
 * picks the data group count and shift unit count from the first module's driver type and sets the
 * scan type of every module to 1/64. It then recomputes capability through the calculator at 20 Hz
 * and writes the scan count minus one into receiver registers as a low 5-bit field plus a separate
 * flag bit. The two public update paths recompute at 60 Hz, and the test reset path drops back to
 * the parallel group count at 20 Hz.
 */
using ChipCommon.Helper;
using ChipCommon.Interfaces;

using Common.SmartSetting;

using Nova.DMLayer.Common;
using Nova.DMLayer.Object.ScanBoard;

using System;
using System.Linq;
using Chip_MBI5756_ND_Pro.SupportFrequency2_1;

namespace Chip_MBI5756_ND_Pro.SmartSettings
{
 
    public static class Chip_MBI5756_ND_AutoSetProperty
    {
        #region 常数

        //串行590：32，并行590：16
        private const int SERIAL_DATA_GROUP_COUNT = 32;
        private const int PARALLEL_DATA_GROUP_COUNT = 16;

        //串行590：960，并行590：320
        private const int SERIAL_SHIFT_UNIT_COUNT = 960;
        private const int PARALLEL_SHIFT_UNIT_COUNT = 320;


        //地址延长：5
        private const byte ADDR_EXTEND = 5;

        //扫描板初始化时VS频率：20Hz
        private const float INIT_VSFREQ = 20;

        //更新参数后VS频率：60Hz
        private const float UPDATE_VSFREQ = 60;

        #endregion

        #region 接口方法

        /// <summary>
        /// 模组设置界面点击扫描板配置选项
        /// </summary>
        /// <param name="receiverCard"></param>
        /// <returns></returns>
        public static bool FilledModuleInfoToScanBoardProperty(ReceiverCard receiverCard)
        {
            // Any missing link in the chain, or an empty module array, returns false before
            // anything on the card is changed.
            if (receiverCard?.ConstData?.CabinetConstructionInfo?.ModuleInfos == null || receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos.Length <= 0)
            {
                return false;
            }

            // Only the first module's driver type decides serial or parallel for the whole card,
            // for example 32 groups and 960 shift units when serial.
            bool isSerial = (receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScreenDriverType
                == ModuleScreenDriverType.Serial); //是否是串行

            receiverCard.VarData.LogicalDataGroupCount = (ushort)(isSerial
                ? SERIAL_DATA_GROUP_COUNT
                : PARALLEL_DATA_GROUP_COUNT);
            receiverCard.ConstData.CapabilityParam.ShiftUnitCount = (uint)(isSerial
                ? SERIAL_SHIFT_UNIT_COUNT
                : PARALLEL_SHIFT_UNIT_COUNT);

            // This runs before the calculator and the register writes, so ModuleInfos and
            // ModuleScanType already hold the 1/64 scan type when the lines below read the card.
            UpdateScanCount(receiverCard);

            Chip_MBI5756_ND_Caculator calc = new Chip_MBI5756_ND_Caculator();
            // The last argument is fixed to true here, whereas UpdateScanBoardCapability derives
            // it from DriverDclkMode.
            calc.UpdateCapability<ModuleChipType>(receiverCard, INIT_VSFREQ, false, true);

            receiverCard.ConstData.CapabilityParam.AddrExtend = ADDR_EXTEND;

            byte scanType = (byte)receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;
            // Scan counts 1 to 64 map exactly: a ScanType of 64 gives 63, low5Bits 63 & 31 = 31,
            // bit5Value 1; a ScanType of 32 gives 31, low5Bits 31, bit5Value 0.
            int nScanType = scanType - 1;
            byte low5Bits = (byte)(nScanType & 31);
            ushort bit5Value = (ushort)((nScanType > 31) ? 1 : 0);

            // These use the same group indices, 0 and 6, and the same bit arguments as the direct
            // edits in UpdateScanCount, applied to all colour channels.
            WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.All, 0, 12, 8, low5Bits);
            WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.All, 6, 2, 2, bit5Value);
            return true;
        }

        /// <summary>
        /// 设置参数后扫描板重新计算能力组
        /// </summary>
        /// <param name="receiverCard"></param>
        public static bool UpdateScanBoardParamAfterScanSetting(ReceiverCard receiverCard)
        {
            // This has the same effect as UpdateScanBoardParamAfterDistributionFinish; both
            // recompute at 60 Hz.
            return UpdateScanBoardCapability(receiverCard, UPDATE_VSFREQ);
        }

        /// <summary>
        /// 自动算点设置参数后扫描板重新计算能力组
        /// </summary>
        /// <param name="receiverCard"></param>
        public static bool UpdateScanBoardParamAfterDistributionFinish(ReceiverCard receiverCard)
        {
            return UpdateScanBoardCapability(receiverCard, UPDATE_VSFREQ);
        }
        #endregion

        #region 实现方法

        /// <summary>
        /// 计算扫描板能力组方法
        /// </summary>
        /// <param name="receiverCard"></param>
        /// <param name="vsFreq"></param>
        /// <returns></returns>
        private static bool UpdateScanBoardCapability(ReceiverCard receiverCard, float vsFreq)
        {
            if (receiverCard?.ConstData?.CabinetConstructionInfo?.ModuleInfos == null || receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos.Length <= 0)
            {
                return false;
            }

            Chip_MBI5756_ND_Caculator calc = new Chip_MBI5756_ND_Caculator();

            // Down-frequency is passed only when DriverDclkMode is 0.
            bool isDownFrequency = receiverCard.Scanboard02Info.DriverDclkMode == 0; //是否是降频
            calc.UpdateCapability<ModuleChipType>(receiverCard, vsFreq, false, isDownFrequency);

            // Unlike the setup path, this encodes whatever scan type ModuleInfos[0] currently
            // holds, without forcing 1/64 first.
            byte scanType = (byte)receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;
            int nScanType = scanType - 1;
            byte low5Bits = (byte)(nScanType & 31);
            ushort bit5Value = (ushort)((nScanType > 31) ? 1 : 0);
            WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.All, 0, 12, 8, low5Bits);
            WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.All, 6, 2, 2, bit5Value);
            return true;
        }

        /// <summary>
        /// 测试时需要特殊设置参数方法
        /// </summary>
        /// <param name="receiverCard"></param>
        public static void UpdateScanParamBeforeReturnScanSetting(ReceiverCard receiverCard)
        {
            //直接把扫描类型重置
            //把扫描板计算参数重置
            if (receiverCard == null)
            {
                return;
            }
            // The group count is set to the parallel value whatever the driver type, while
            // ShiftUnitCount is left as it is.
            receiverCard.VarData.LogicalDataGroupCount = (PARALLEL_DATA_GROUP_COUNT);
            UpdateScanCount(receiverCard);
            // The false result for an empty module list is discarded, so in that case only
            // LogicalDataGroupCount changes.
            UpdateScanBoardCapability(receiverCard, INIT_VSFREQ);

        }

        /// <summary>
        /// 设置扫描类型
        /// </summary>
        /// <param name="receiverCard"></param>
        private static void UpdateScanCount(ReceiverCard receiverCard)
        {
            if (receiverCard?.ConstData?.CabinetConstructionInfo?.ModuleInfos == null || receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos.Length <= 0)
            {
                return;
            }
            // Every module is set to the same scan type, and the cabinet-level ModuleScanType
            // below is then copied from the first module.
            receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos.ToList().ForEach(module => module.ScanType = (byte)ModuleScanType.Scan1_64);
            receiverCard.ConstData.CabinetConstructionInfo.ModuleScanType = (int)receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;
            byte scanType = (byte)receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;
            int nScanType = scanType - 1;
            byte low5Bits = (byte)(nScanType & 31);
            ushort bit5Value = (ushort)((nScanType > 31) ? 1 : 0);
            // The register values in ConstData are edited directly here, without
            // WriteRegisterHelper, and all three colour channels get the same low 5-bit value.
            Nova.DMLayer.Object.RegValue.RegValueGroup regValueGroup = receiverCard.ConstData.ChipRegisterGroups[0];
            regValueGroup.Red = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(regValueGroup.Red, 12, 8, low5Bits);
            regValueGroup.Green = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(regValueGroup.Green, 12, 8, low5Bits);
            regValueGroup.Blue = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(regValueGroup.Blue, 12, 8, low5Bits);
            // Group 6, which holds the flag bit, is updated only when the register array has more
            // than six entries.
            if (receiverCard.ConstData.ChipRegisterGroups.Length > 6)
            {
                Nova.DMLayer.Object.RegValue.RegValueGroup regValueGroup2 = receiverCard.ConstData.ChipRegisterGroups[6];
                regValueGroup2.Red = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(regValueGroup2.Red, 2, 2, bit5Value);
                regValueGroup2.Green = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(regValueGroup2.Green, 2, 2, bit5Value);
                regValueGroup2.Blue = Nova.PDLayer.Plugins.ChipCommon.UIntOperation.SetBitsValue(regValueGroup2.Blue, 2, 2, bit5Value);
            }
        }

        /// <summary>
        /// The result is a constant 64, the same scan count that UpdateScanCount forces onto every
        /// module.
        /// </summary>
        public static int GetMaxScanCount(ReceiverCard receiverCard)
        {
            return 64;
        }

        #endregion
    }
}
