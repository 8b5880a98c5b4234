/*
 * Holds brightness readings taken around gamma correction plus a too-dark flag, and copies them
 * field by field: CopyTo fills an existing instance and returns false only for null, and Clone
 * fills a fresh instance through CopyTo. Every property is a value type, so the copy shares
 * nothing with the source.
 */
using Nova.DMLayer.Object;
using Nova.SampleFrameWork.Common;
using System;

namespace Common.ImageQuality.CommonData
{
    /// <summary>
    /// LED亮度信息类
    /// </summary>
    [Serializable]
    public class LEDBrightInfo:IDeepCopyReferenceType<LEDBrightInfo>, IDeepCloneable<LEDBrightInfo>
    {
        /// <summary>
        /// Gamma系数校正前的亮度值
        /// </summary>
        public double PeakBrightness { get; set; }

        /// <summary>
        /// 当前Gamma系数最大的亮度值
        /// </summary>
        public double MaxBrightness { get; set; }

        /// <summary>
        /// Gamma系数校正前的全白亮度
        /// </summary>
        public double BeforeCorrectBrightness { get; set; }

        /// <summary>
        /// Gamma系数校正后的全白亮度
        /// </summary>
        public double AfterCorrectBrightness { get; set; }

        /// <summary>
        /// 采集的亮度是否过暗，为true表示过暗
        /// </summary>
        public bool IsBrightnessOverDive { get; set; }

        public bool CopyTo(LEDBrightInfo obj)
        {
            // A null target leaves nothing changed and reports false.
            if (obj == null)
            {
                return false;
            }
            obj.PeakBrightness = PeakBrightness;
            obj.MaxBrightness = MaxBrightness;
            obj.BeforeCorrectBrightness = BeforeCorrectBrightness;
            obj.AfterCorrectBrightness = AfterCorrectBrightness;
            obj.IsBrightnessOverDive = IsBrightnessOverDive;
            return true;
        }

        public LEDBrightInfo Clone()
        {
            var newInfo = new LEDBrightInfo();
            // CopyTo succeeds for the new instance, so the copy is returned.
            if (CopyTo(newInfo))
                return newInfo;
            return null;
        }
    }
}
