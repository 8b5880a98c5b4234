/*
 * Derives DP6369S timing figures from register bit fields: GCLK pulses per line, GCLK units per
 * scan, brightness efficiency, maximum gray level and the minimum DCLK frequency for a field rate.
 * GetGclkNumPerScan and GetGclkUnitNumPerScan cache their results in base fields.
 * GetBrightEfficiency and GetMaxGamma read _gclkNumPerScan, so they reflect the latest
 * GetGclkNumPerScan call. GetTDclkFreMin also stores _shiftNumPerSubField and _scanCount on the
 * instance. Handled exceptions are logged and reported as 0.
 */
using ChipCommon.Attributes;
using System;
using ChipCommon.Enums;
using ChipCommon.Helper;
using Nova.PDLayer.Plugins.ChipCommon;
using Nova.PDLayer.Plugins.ChipCommon.Abstracts;
using Nova.DMLayer.Object.ScanBoard;
using Common.Log;

namespace Chip_DP6369S_Pro.SupportFrequency
{
    /// <summary>
    /// DP类芯片计算器
    /// </summary>
    public class Chip_DP6369S_Caculator : Chip_DP_CaculatorBase
    {
        #region 场频2.1使用的属性

        /// <summary>
        /// ModeSwitch, VsyncDcyc and PreConfgDcyc enter GetTDclkFreMin's per-frame cycle count as
        /// fixed clock counts.
        /// </summary>
        private const int ModeSwitch = 16; //切换码

        //LatSiSo的输出打拍
        private const int VsyncDcyc = 16; //开始切换信号LatSiSo
        private const int PreConfgDcyc = 16; //是否切换模式寄存器
        private const int ChangeLDcyc = 2; //翻转灰度移位第一个时钟
        private const int EndDcyc = 2; //结束切换模式寄存器

        #endregion

        /// <summary>
        /// 系统一行Gclk脉冲数
        /// </summary>
        /// <param name="receiverCard"></param>
        public override int GetGclkNumPerScan(ReceiverCard receiverCard)
        {
            // GPWCTRL (7 bits, 0 to 127) plus the PWMWIDTG bit (worth 128) gives a width of 1 to
            // 256, scaled by K_PWMWIDTH. Example: GPWCTRL 63, PWMWIDTG 0 and K_PWMWIDTH 2 give 2 ×
            // 64 = 128.
            int GPWCTRL = (int)receiverCard.ConstData.ChipRegisterGroups[2].Red.GetBitsValue(6, 0);
            int PWMWIDTG = (int)receiverCard.ConstData.ChipRegisterGroups[18].Red.GetBitsValue(3, 3);

            _gclkNumPerScan = _chipSetting.K_PWMWIDTH * ((PWMWIDTG * 128) + GPWCTRL + 1);
            return _gclkNumPerScan;
        }

        /// <summary>
        /// 几个gclk脉冲垓移位时钟一个脉冲
        /// </summary>
        public override int GetGclkUnitNumPerScan(ReceiverCard receiverCard)
        {
            //GCLK分频系数
            int STEP_A = (int)receiverCard.ConstData.ChipRegisterGroups[3].Red.GetBitsValue(7, 4);
            // For each channel, step A and step B join a 4-bit field from group 3 with a high bit
            // from group 21 worth 16, giving 0 to 31. Each is then used plus one.
            int STEP_A_H = (int)receiverCard.ConstData.ChipRegisterGroups[21].Red.GetBitsValue(6, 6);
            int STEP_B = (int)receiverCard.ConstData.ChipRegisterGroups[3].Red.GetBitsValue(3, 0);
            int STEP_B_H = (int)receiverCard.ConstData.ChipRegisterGroups[21].Red.GetBitsValue(4, 4);

            int STEP_A_G = (int)receiverCard.ConstData.ChipRegisterGroups[3].Green.GetBitsValue(7, 4);
            int STEP_A_H_G = (int)receiverCard.ConstData.ChipRegisterGroups[21].Green.GetBitsValue(6, 6);
            int STEP_B_G = (int)receiverCard.ConstData.ChipRegisterGroups[3].Green.GetBitsValue(3, 0);
            int STEP_B_H_G = (int)receiverCard.ConstData.ChipRegisterGroups[21].Green.GetBitsValue(4, 4);

            int STEP_A_B = (int)receiverCard.ConstData.ChipRegisterGroups[3].Blue.GetBitsValue(7, 4);
            int STEP_A_H_B = (int)receiverCard.ConstData.ChipRegisterGroups[21].Blue.GetBitsValue(6, 6);
            int STEP_B_B = (int)receiverCard.ConstData.ChipRegisterGroups[3].Blue.GetBitsValue(3, 0);
            int STEP_B_H_B = (int)receiverCard.ConstData.ChipRegisterGroups[21].Blue.GetBitsValue(4, 4);

            int PWMWIDTG = (int)receiverCard.ConstData.ChipRegisterGroups[18].Red.GetBitsValue(3, 3);
            int GPWCTRL = (int)receiverCard.ConstData.ChipRegisterGroups[2].Red.GetBitsValue(6, 0);
            int PFNUM = (int)receiverCard.ConstData.ChipRegisterGroups[4].Red.GetBitsValue(2, 0) + 1;
            // Per channel: (stepA+1 + stepB+1) × K_DISSHD_STEP, plus the PWM width × K_PWM_STEP,
            // divided by PFNUM (1 to 8) and rounded up. Example: steps 3 and 2, both multipliers
            // 1, GPWCTRL 63 and PFNUM 2 give 7 + 64 = 71, then 35.5, so 36.
            try
            {
                //(行扫脉冲中脉冲高电平宽度+几行消隐脉冲高电平宽度）*行时钟分频系数=N个gclk脉冲数
                int red = (int)Math.Ceiling(((STEP_A + STEP_A_H * 16 + 1 + STEP_B + STEP_B_H * 16 + 1) * _chipSetting.K_DISSHD_STEP + (PWMWIDTG * 128 + GPWCTRL + 1) * _chipSetting.K_PWM_STEP) / (double)PFNUM);
                int green = (int)Math.Ceiling(((STEP_A_G + STEP_A_H_G * 16 + 1 + STEP_B_G + STEP_B_H_G * 16 + 1) * _chipSetting.K_DISSHD_STEP + (PWMWIDTG * 128 + GPWCTRL + 1) * _chipSetting.K_PWM_STEP) / (double)PFNUM);
                int blue = (int)Math.Ceiling(((STEP_A_B + STEP_A_H_B * 16 + 1 + STEP_B_B + STEP_B_H_B * 16 + 1) * _chipSetting.K_DISSHD_STEP + (PWMWIDTG * 128 + GPWCTRL + 1) * _chipSetting.K_PWM_STEP) / (double)PFNUM);

                // Taking the largest of the three channel counts keeps the result long enough for
                // every colour.
                _gclkUnitNumPerScan = Math.Max(Math.Max(red, green), blue);

                uint FixMultiFlag = receiverCard.ConstData.ChipRegisterGroups[11].VRed.GetBitsValue(15, 14);

                // A FixMultiFlag of 1 doubles the count, as GetBrightEfficiency does. The blanking
                // time is added after the doubling, so it is never doubled.
                if (FixMultiFlag == 1)
                {
                    _gclkUnitNumPerScan = _gclkUnitNumPerScan * 2;
                }

                _gclkUnitNumPerScan += _blackingTime;
                return _gclkUnitNumPerScan;
            }
            catch (DivideByZeroException ex)
            {
                LogHelper.WriteLog(new MsgInfo { Caption = "DP类芯片计算参数错误", Content = "Function = GetGclkUnitNumPerScan, Exception=" + ex.StackTrace, ErrLevel = ErrLevel.Error });
                return 0;
            }
        }

        /// <summary>
        /// 获取亮度贡献率
        /// </summary>
        public override float GetBrightEfficiency()
        {
            int PFNUM = (int)_receiverCard.ConstData.ChipRegisterGroups[4].Red.GetBitsValue(2, 0) + 1;
            int gclkNumPerScan;

            // _scanCount, _refNumPerVs, _dclkUnitCycle and _fieldPeriod are instance state, so
            // they must be set before this call; _scanCount is among the fields GetTDclkFreMin
            // overwrites.
            uint FixMultiFlag = _receiverCard.ConstData.ChipRegisterGroups[11].VRed.GetBitsValue(15, 14);
            if (FixMultiFlag == 1)
            {
                gclkNumPerScan = _gclkNumPerScan * 2;
            }
            else
            {
                gclkNumPerScan = _gclkNumPerScan;
            }

            return (gclkNumPerScan / (float)PFNUM) * _scanCount * _refNumPerVs * 8.0f * _dclkUnitCycle / (_fieldPeriod * (float)Math.Pow(10, 6));
        }

        /// <summary>
        /// 获取最大灰度
        /// </summary>
        public override uint GetMaxGamma()
        {
            //最大灰度 = GCLK脉冲数 * 移位分频系数 * 2^Bank多重脉冲个数 - 1
            int temp_multi = (int)_receiverCard.ConstData.ChipRegisterGroups[16].Red.GetBitsValue(7, 7);
            // shift_a combines bit 7 of group 13 (worth 128) with 7 bits of group 1 plus one,
            // giving 1 to 256. The bit from group 16 doubles the product when set.
            int shift_a = (int)_receiverCard.ConstData.ChipRegisterGroups[13].Red.GetBitsValue(7, 7) * 128 + (int)_receiverCard.ConstData.ChipRegisterGroups[1].Red.GetBitsValue(6, 0) + 1;

            double MaxGammaCaculator = (_gclkNumPerScan * shift_a * Math.Pow(2, temp_multi) - 1);
            // Example: _gclkNumPerScan 128, shift_a 64 and the doubling bit set give 128 × 64 × 2
            // − 1 = 16383. Any result above 65535 is clamped to 65535.
            return (uint)(MaxGammaCaculator > 65535 ? 65535 : MaxGammaCaculator);
        }

        /// <summary>
        /// 获取驱动IC测试卡的最小点频
        /// </summary>
        /// <param name="receiverCard"></param>
        /// <param name="filedRate"></param>
        /// <returns></returns>
        public double GetDclkFreMin(ReceiverCard receiverCard, float filedRate)
        {
            try
            {
                // The period is in ns, so 1000 / T gives MHz, rounded to two decimals. For
                // example, 20 ns becomes 50.
                return Math.Round(1 / GetTDclkFreMin(receiverCard, filedRate) * 1000, 2);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(new MsgInfo { Caption = "DP6369S芯片计算参数错误", Content = "Function = GetDclkFreMin, Exception=" + ex.StackTrace, ErrLevel = ErrLevel.Error });
                return 0;
            }
        }

        /// <summary>
        /// 根据模组信息和点频计算出行扫周期（单位：ns）
        /// </summary>
        /// <param name="receiverCard">接收卡参数</param>
        /// <param name="filedRate">场频</param>
        /// <returns></returns>
        public double GetTDclkFreMin(ReceiverCard receiverCard, float filedRate)
        {
            //2.1参数为空**GetTDclkFreMin
            if (receiverCard == null || receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos?.Length == 0)
                return 0;

            // A non-positive field rate falls back to 60 rather than giving a zero or negative
            // frame time.
            if (filedRate <= 0)
                filedRate = 60;

            try
            {
                // These assignments overwrite the calculator's own fields, so a later call on the
                // same instance uses this scan count and shift count.
                _shiftNumPerSubField = ChipCaculatorHelper.GetShiftUnitCount(receiverCard);
                _scanCount = (int)receiverCard.ConstData.CabinetConstructionInfo.ModuleInfos[0].ScanType;
                uint PreBalckTime = receiverCard.ConstData.CapabilityParam.BlankOptPreSet * 1000;
                // The frame time in ns, minus the preset blanking (BlankOptPreSet × 1000), is
                // divided by the DCLK cycles per frame. Example: 60 Hz, no preset, 20 shift units
                // and 32 scans give 48 + 20 + 10240 + 64 + 2 = 10374 cycles, and 16,666,667 /
                // 10374 ≈ 1606.6 ns.
                double dclkFre = (Math.Pow(10, 9) / filedRate - PreBalckTime) / (ModeSwitch + VsyncDcyc + PreConfgDcyc + _shiftNumPerSubField + 16 * _scanCount * _shiftNumPerSubField + _scanCount * 2 + 2);
                return dclkFre;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(new MsgInfo { Caption = "DP6369S芯片计算参数错误", Content = "Function = GetTDclkFreMin, Exception=" + ex.StackTrace, ErrLevel = ErrLevel.Error });
                return 0;
            }
        }
    }
}
