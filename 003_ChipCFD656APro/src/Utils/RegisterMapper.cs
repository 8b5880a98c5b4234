using Nova.PDLayer.Plugins.ChipCommon.Helper;

#pragma warning disable 1591

namespace Chip_CFD656A_Pro.Utils
{
    /// <summary>
    /// 参数地址映射
    /// </summary>
    public static class RegisterMapper
    {
        /// <summary> 同步延时 </summary>
        public static readonly RegisterAddressModel SyncDelay = new RegisterAddressModel(0, 15, 0);

        /// <summary> 灰度低位补偿 </summary>
        public static readonly RegisterAddressModel LowGrayBlance = new RegisterAddressModel(1, 15, 14);

        /// <summary> 是否开启奇偶扫射模式 </summary>
        public static readonly RegisterAddressModel OddEvenScan = new RegisterAddressModel(2, 10, 10);

        /// <summary> 电流档位 </summary>
        public static readonly RegisterAddressModel CurrentLevel = new RegisterAddressModel(4, 6, 6);

        /// <summary> 恒流拐点 </summary>
        public static readonly RegisterAddressModel ConstantCurrentInflectionPoint =
            new RegisterAddressModel(4, 5, 4);

        /// <summary> 全局电流增益 </summary>
        public static readonly RegisterAddressModel GlobalCurrentGain = new RegisterAddressModel(4, 3, 0);

        /// <summary> 黑屏节能模式开关 </summary>
        public static readonly RegisterAddressModel BlackScreenEnergySaving =
            new RegisterAddressModel(5, 11, 11);

        /// <summary> 动态功耗控制模式开关 </summary>
        public static readonly RegisterAddressModel DynamicEnergySaving = new RegisterAddressModel(5, 9, 9);

        /// <summary> 换行等待时间 </summary>
        public static readonly RegisterAddressModel ChangeRowWaitTime = new RegisterAddressModel(5, 7, 0);

        /// <summary> 色偏补偿时间 </summary>
        public static readonly RegisterAddressModel ColorDeviationCompensationTime =
            new RegisterAddressModel(6, 15, 13);

        /// <summary> 换行消影等级A </summary>
        public static readonly RegisterAddressModel RowChangeShadowEliminationLevelA =
            new RegisterAddressModel(11, 7, 4);

        /// <summary> 换行消影等级B </summary>
        public static readonly RegisterAddressModel RowChangeShadowEliminationLevelB =
            new RegisterAddressModel(12, 7, 4);

        /// <summary> 换行消影等级C </summary>
        public static readonly RegisterAddressModel RowChangeShadowEliminationLevelC =
            new RegisterAddressModel(13, 7, 4);

        /// <summary> 耦合消影等级A </summary>
        public static readonly RegisterAddressModel CouplingShadowEliminationLevelA =
            new RegisterAddressModel(11, 3, 0);

        /// <summary> 耦合消影等级B </summary>
        public static readonly RegisterAddressModel CouplingShadowEliminationLevelB =
            new RegisterAddressModel(12, 3, 0);

        /// <summary> 耦合消影等级C </summary>
        public static readonly RegisterAddressModel CouplingShadowEliminationLevelC =
            new RegisterAddressModel(13, 3, 0);

        /// <summary> 耦合消影优化强度A </summary>
        public static readonly RegisterAddressModel CouplingOptimizationStrengthA =
            new RegisterAddressModel(14, 15, 11);

        /// <summary> 耦合消影优化强度B </summary>
        public static readonly RegisterAddressModel CouplingOptimizationStrengthB =
            new RegisterAddressModel(15, 15, 11);

        /// <summary> 耦合消影优化强度C </summary>
        public static readonly RegisterAddressModel CouplingOptimizationStrengthC =
            new RegisterAddressModel(16, 15, 11);

        /// <summary> 低灰补偿等级A </summary>
        public static readonly RegisterAddressModel LowGrayCompsentionGradeA = new RegisterAddressModel(14, 10, 6);

        /// <summary> 低灰补偿等级B </summary>
        public static readonly RegisterAddressModel LowGrayCompsentionGradeB = new RegisterAddressModel(15, 10, 6);

        /// <summary> 低灰补偿等级C </summary>
        public static readonly RegisterAddressModel LowGrayCompsentionGradeC = new RegisterAddressModel(16, 10, 6);

        /// <summary> PWM启动点A </summary>
        public static readonly RegisterAddressModel PWMStartPointA = new RegisterAddressModel(14, 5, 0);

        /// <summary> PWM启动点B </summary>
        public static readonly RegisterAddressModel PWMStartPointB = new RegisterAddressModel(15, 5, 0);

        /// <summary> PWM启动点C </summary>
        public static readonly RegisterAddressModel PWMStartPointC = new RegisterAddressModel(16, 5, 0);

        /// <summary> A颜色亮度 </summary>
        public static readonly RegisterAddressModel CurrentGainA = new RegisterAddressModel(8, 5, 0);

        /// <summary> B颜色亮度 </summary>
        public static readonly RegisterAddressModel CurrentGainB = new RegisterAddressModel(9, 5, 0);

        /// <summary> C颜色亮度 </summary>
        public static readonly RegisterAddressModel CurrentGainC = new RegisterAddressModel(10, 5, 0);

        /// <summary> 是否开启A/B/C三色补偿的开关 </summary>
        public static readonly RegisterAddressModel SynAdjustEnable = new RegisterAddressModel(8, 0, 0);

        /// <summary> 检测电流设置 </summary>
        public static readonly RegisterAddressModel DetectCurrentSetting = new RegisterAddressModel(4, 12, 11);

        /// <summary> A色开路检测电压 </summary>
        public static readonly RegisterAddressModel OpenCircuitDetectionVoltageA =
            new RegisterAddressModel(11, 11, 10);

        /// <summary> B色开路检测电压 </summary>
        public static readonly RegisterAddressModel OpenCircuitDetectionVoltageB =
            new RegisterAddressModel(12, 11, 10);

        /// <summary> C色开路检测电压 </summary>
        public static readonly RegisterAddressModel OpenCircuitDetectionVoltageC =
            new RegisterAddressModel(13, 11, 10);

        /// <summary> 开启坏点自动剔除功能 </summary>
        public static readonly RegisterAddressModel EnableRemoveBadPoint = new RegisterAddressModel(4, 10, 10);

        /// <summary> 使能开路保护 </summary>
        public static readonly RegisterAddressModel EnableOpenProtection = new RegisterAddressModel(4, 9, 9);

        /// <summary> 外部乘法器N </summary>
        public static readonly RegisterAddressModel N = new RegisterAddressModel(3, 7, 6);

        /// <summary> 外部乘法器M </summary>
        public static readonly RegisterAddressModel M = new RegisterAddressModel(3, 5, 0);

        /// <summary> 驱动DCLK周期模式 </summary>
        public static readonly RegisterAddressModel DriverDclkMode = new RegisterAddressModel(3, 12, 12);

        /// <summary> 行显示周期 </summary>
        public static readonly RegisterAddressModel RowDisplayPeriod = new RegisterAddressModel(1, 12, 6);

        /// <summary> 低灰刷新优化 </summary>
        public static readonly RegisterAddressModel LowGrayRefreshOpt = new RegisterAddressModel(2, 15, 14);

        /// <summary> 扫描数 </summary>
        public static readonly RegisterAddressModel ScanCount = new RegisterAddressModel(1, 5, 0);

        /// <summary> 子场数 </summary>
        public static readonly RegisterAddressModel Subfields = new RegisterAddressModel(2, 6, 0);

        /// <summary> 灰阶增强系数 </summary>
        public static readonly RegisterAddressModel GrayScaleEnhance = new RegisterAddressModel(2, 9, 9);

        /// <summary> dclk占空比（默认为0x2E） </summary>
        public static readonly RegisterAddressModel DclkDuty = new RegisterAddressModel(0, 8, 2);
    }
}
