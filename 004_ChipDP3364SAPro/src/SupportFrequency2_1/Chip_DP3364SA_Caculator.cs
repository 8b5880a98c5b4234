/*
 * Works out how many units of the blank period fall in one scan, from the receiver card's stored
 * blank time and clock unit cycle.
 */
using Common.Params;
using Nova.PDLayer.Plugins.ChipCommon;
using Nova.PDLayer.Plugins.ChipCommon.Abstracts;
using System;


namespace Chip_DP3364SA_Pro.SupportFrequency2_1
{
    class Chip_DP3364SA_Caculator : Chip_DP_CaculatorBase
    {
        public int GetBlankUnitNumPerScan()
        {
            #region DP3364SA耗时计算
            //行消隐 = 等于消隐时间 / DCLK周期 ，单位： DCLK
            int blankUnitNum_Hrow = (int)Math.Ceiling((double)_receiverCard.ConstData.DecodeParamCBB.BlankTime / (double)_receiverCard.ConstData.CapabilityParam.DclkUnitCycle / 8);
            return blankUnitNum_Hrow;
            #endregion
        }
    }
}
