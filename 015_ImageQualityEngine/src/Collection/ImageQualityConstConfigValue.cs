namespace ImageQualityEngine.Collection
{
    /// <summary>
    /// The waits of the collections (ms) and the settings of the colour-temperature iterations.
    /// </summary>
    public class ImageQualityConstConfigValue
    {
        public static ImageQualityConstConfigValue Instance
        {
            get { return Singleton.NormalSingleton<ImageQualityConstConfigValue>.Instance; }
        }

        /// <summary>After a command to the card.</summary>
        public int InstructThreadTime { get; set; } = 100;

        /// <summary>Before a meter reading, so the screen has settled.</summary>
        public int LightGunThreadTime { get; set; } = 500;

        public int GrayCollectThreadTime { get; set; } = 100;

        public int ColorGamutCollectThreadTime { get; set; } = 1000;

        public int BrightCollectThreadTime { get; set; } = 1000;

        /// <summary>After switching the frame rate of a row, before its collection starts.</summary>
        public int SwitchFrameThreadTime { get; set; } = 1000;

        /// <summary>The white gray index the fast colour temperature starts its gradient at.</summary>
        public int Tempreture_PreTrainWhiteStartIndex { get; set; } = 0;

        public int Tempreture_PreTrainTimes { get; set; } = 1;

        public int Tempreture_All_Times { get; set; } = 2;

        /// <summary>The range of white grays the first collection covers.</summary>
        public int Tempreture_FirstCollectBot { get; set; } = 0;

        public int Tempreture_FirstCollectTop { get; set; } = 1020;

        /// <summary>Allowed white errors in X, Y and Z (relative).</summary>
        public double Tempreture_JudgeX { get; set; } = 0.01;

        public double Tempreture_JudgeY { get; set; } = 0.01;

        public double Tempreture_JudgeZ { get; set; } = 0.01;

        /// <summary>White grays below this one are low gray and pass after WhiteLowGrayPassTime rounds.</summary>
        public int Tempreture_WhiteLowGray_nGray { get; set; } = 16;

        public int Tempreture_WhiteLowGrayPassTime { get; set; } = 1;
    }
}
