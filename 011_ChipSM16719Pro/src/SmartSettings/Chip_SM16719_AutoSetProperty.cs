using ChipCommon.Interfaces;
using Chip_SM16719_Pro.SupportFrequency2_1;
using Nova.DMLayer.Common;
using Nova.DMLayer.Object.ScanBoard;
using Nova.PDLayer.Plugins.ChipCommon.Helper;

namespace Chip_SM16719_Pro.SmartSettings
{
    /// <summary>
    /// The chip's part of the smart settings: the card's scan lines into the chip's scan register,
    /// then the capability for the frame rate and the refreshes of a frame into LittleRef.
    /// </summary>
    public static class Chip_SM16719_AutoSetProperty
    {
        //扫描板初始化时VS频率：20Hz
        private const float INIT_VSFREQ = 20;

        //更新参数后VS频率：60Hz
        private const float UPDATE_VSFREQ = 60;

        /// <summary>
        /// 模组设置界面点击扫描板配置选项
        /// </summary>
        public static bool FilledModuleInfoToScanBoardProperty(ReceiverCard receiverCard)
        {
            return UpdateScanBoardCapability(receiverCard, INIT_VSFREQ);
        }

        /// <summary>
        /// 设置参数后扫描板重新计算能力组
        /// </summary>
        public static bool UpdateScanBoardParamAfterScanSetting(ReceiverCard receiverCard)
        {
            return UpdateScanBoardCapability(receiverCard, UPDATE_VSFREQ);
        }

        /// <summary>
        /// 自动算点设置参数后扫描板重新计算能力组
        /// </summary>
        public static bool UpdateScanBoardParamAfterDistributionFinish(ReceiverCard receiverCard)
        {
            return UpdateScanBoardCapability(receiverCard, UPDATE_VSFREQ);
        }

        /// <summary>
        /// 测试时需要特殊设置参数方法
        /// </summary>
        public static void UpdateScanParamBeforeReturnScanSetting(ReceiverCard receiverCard)
        {
            UpdateScanBoardCapability(receiverCard, INIT_VSFREQ);
        }

        /// <summary>
        /// False (nothing written) without module info.
        /// </summary>
        private static bool UpdateScanBoardCapability(ReceiverCard receiverCard, float vsFreq)
        {
            if (receiverCard?.ConstData?.CabinetConstructionInfo?.ModuleInfos == null || receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos.Length <= 0)
            {
                return false;
            }
            int scanCount = receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType ?? 0;
            RegisterAddressHelper.SaveRecValue(receiverCard, RegisterAddressMap.ScanType, RGBType.All, (uint)(scanCount - 1));
            var calc = new Chip_SM16719_Caculator();
            calc.UpdateCapability<ModuleChipType>(receiverCard, vsFreq, false);
            RegisterAddressHelper.SaveRecValue(receiverCard, RegisterAddressMap.LittleRef, RGBType.All, (uint)calc.LittleRefNumPerVs);
            return true;
        }
    }
}
