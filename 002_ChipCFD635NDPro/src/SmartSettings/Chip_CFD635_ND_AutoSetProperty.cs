/*
 * Sets up a receiver card's capability parameters and writes its scan setting to the card's config
 * registers at several stages of scan-board setup. Each public method builds a
 * Chip_CFD635_ND_Caculator, runs UpdateCapability with an argument array of the card, a float and
 * false, then writes the first module's scan type minus one to a config register. The calls share
 * no state of their own: everything is read from or written to the ReceiverCard passed in. The
 * bool-returning methods report true on every path that reaches their end.
 */
using Chip_CFD635_ND_Pro.SupportFrequency2_1;
using ChipCommon.Helper;
using ChipCommon.Interfaces;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.ScanBoard;

namespace Chip_CFD635_ND_Pro.SmartSettings
{
    public static class Chip_CFD635_ND_AutoSetProperty
    {
        /// <summary>
        /// Group count and shift-unit count depend on the first module's driver type: Driver3 gives
        /// 32 and 960, any other type gives 16 and 320. Only ModuleInfos[0] is read, so an empty
        /// module list throws here.
        /// </summary>
        public static bool FilledModuleInfoToScanBoardProperty(ReceiverCard receiverCard)
        {
            if (receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScreenDriverType ==
                ModuleScreenDriverType.Driver3)
            {
                receiverCard.VarData.LogicalDataGroupCount = 32;
                receiverCard.ConstData.CapabilityParam.ShiftUnitCount = 960;
            }
            else
            {
                receiverCard.VarData.LogicalDataGroupCount = 16;
                receiverCard.ConstData.CapabilityParam.ShiftUnitCount = 320;
            }

            // The argument array is passed untyped, so its order (card, float, flag) must match
            // what UpdateCapability unpacks. This call uses 20f and the ModuleChipType type
            // argument, unlike the 60f/bool calls after scan setting and distribution.
            var param = new Chip_CFD635_ND_Caculator();
            var param1 = new object[] { receiverCard, 20f, false };
            param.UpdateCapability<ModuleChipType>(param1);
            receiverCard.ConstData.CapabilityParam.AddrExtend = 5; //ADTR 短动态地址扩展控制位 2到5

            receiverCard.ConstData.CapabilityParam.PointCountPerDriver = 5 * 4 * 16; //点数 每驱动数据点数
            receiverCard.ConstData.CapabilityParam.ShiftUnitCount = 320; //单双行时需要这样设置，用于规则该字段 POS

            // The display, bad-point and power-on tables get identical contents, but each is a
            // separate array, so changing one later does not alter the others.
            receiverCard.ConstData.LatRamDisplay = new byte[]
            {
                8, 10, 12, 18, 18, 18, 18, 18, 18, 18, 18, 18, 18, 18, 18, 18, 18, 18, 18, 20, 20, 20, 20, 20, 20, 20, 20,
                20, 20, 20, 20, 20, 20, 20, 20, 22, 22, 22, 22, 22, 22, 22
            };
            receiverCard.ConstData.LatRamBadPoint = new byte[]
            {
                8, 10, 12, 18, 18, 18, 18, 18, 18, 18, 18, 18, 18, 18, 18, 18, 18, 18, 18, 20, 20, 20, 20, 20, 20, 20, 20,
                20, 20, 20, 20, 20, 20, 20, 20, 22, 22, 22, 22, 22, 22, 22
            };
            receiverCard.ConstData.LatRamPowerOn = new byte[]
            {
                8, 10, 12, 18, 18, 18, 18, 18, 18, 18, 18, 18, 18, 18, 18, 18, 18, 18, 18, 20, 20, 20, 20, 20, 20, 20, 20,
                20, 20, 20, 20, 20, 20, 20, 20, 22, 22, 22, 22, 22, 22, 22
            };


            // The cast takes the enum's numeric value, and the register receives one less. For
            // example, a scan type of 16 writes 15, computed in unsigned arithmetic because of the
            // 1u operand.
            var scanType = (byte)receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;
            // A ModuleDriverTypePro of 2 selects register address 0x05; every other value selects
            // 0x04. The same value is written in either case.
            if (receiverCard.ConstData.CabinetConstructionInfo.ModuleDriverTypePro == 2)
            {
                WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.Config, 0, 0X05, 0X00, scanType - 1u);
            }
            else
            {
                WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.Config, 0, 0X04, 0, scanType - 1u);
            }

            return true;
        }

        /// <summary>
        /// This repeats the capability refresh and scan-type register write, passing 60f instead of
        /// 20f and returning true.
        /// </summary>
        public static bool UpdateScanBoardParamAfterScanSetting(ReceiverCard receiverCard)
        {
            var param = new Chip_CFD635_ND_Caculator();
            var param1 = new object[] { receiverCard, 60f, false };
            param.UpdateCapability<bool>(param1);

            var scanType = (byte)receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;
            if (receiverCard.ConstData.CabinetConstructionInfo.ModuleDriverTypePro == 2)
            {
                WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.Config, 0, 0X05, 0X00, scanType - 1u);
            }
            else
            {
                WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.Config, 0, 0X04, 0, scanType - 1u);
            }

            return true;
        }

        /// <summary>
        /// This does the same steps as the method after scan setting, then also writes a
        /// gray-depth-derived value to config group 1, address 0x01.
        /// </summary>
        public static bool UpdateScanBoardParamAfterDistributionFinish(ReceiverCard receiverCard)
        {
            var param = new Chip_CFD635_ND_Caculator();
            var param1 = new object[] { receiverCard, 60f, false };
            param.UpdateCapability<bool>(param1);

            var scanType = (byte)receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;
            if (receiverCard.ConstData.CabinetConstructionInfo.ModuleDriverTypePro == 2)
            {
                WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.Config, 0, 0X05, 0X00, scanType - 1u);
            }
            else
            {
                WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.Config, 0, 0X04, 0, scanType - 1u);
            }

            // The value written is 14 minus the current gray depth. For example, a GrayDepth of 12
            // writes 2.
            WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.Config, 1, 0X01, 0, 14u - receiverCard.ConstData.CapabilityParam.GrayDepth);
            return true;
        }

        /// <summary>
        /// This uses the same 20f capability refresh and scan-type write as the module-info setup,
        /// but it neither sets counts or tables nor returns a result.
        /// </summary>
        public static void UpdateScanParamBeforeReturnScanSetting(ReceiverCard receiverCard)
        {
            var param = new Chip_CFD635_ND_Caculator();
            var param1 = new object[] { receiverCard, 20f, false };
            param.UpdateCapability<bool>(param1);
            var scanType = (byte)receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;
            if (receiverCard.ConstData.CabinetConstructionInfo.ModuleDriverTypePro == 2)
            {
                WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.Config, 0, 0X05, 0X00, scanType - 1u);
            }
            else
            {
                WriteRegisterHelper.WriteReceiverRegister(receiverCard, RGBType.Config, 0, 0X04, 0, scanType - 1u);
            }
        }
    }
}
