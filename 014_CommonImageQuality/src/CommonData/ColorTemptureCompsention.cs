/*
 * Holds the settings for color temperature compensation. These are a fine-gray info object, a list
 * of white measurements, per-channel luminance targets, calibration length and count, and switches
 * for full-gray, custom range and custom white coordinate along with their values. It also holds
 * an allowed temperature error and a register step. CopyTo and Clone implement the deep-copy and
 * clone interfaces, and Clone is built on CopyTo.
 */
using System.Collections.Generic;
using Nova.DMLayer.Object.Model;
using Nova.SampleFrameWork.Common;

namespace Common.ImageQuality.CommonData
{
    public class ColorTemptureCompsention : IDeepCopyReferenceType<ColorTemptureCompsention>,
        IDeepCloneable<ColorTemptureCompsention>
    {
        public LEDFineGrayInfo FineGrayInfo { get; set; }

        /// <summary>
        /// Starts as an empty list rather than null, so callers can add measurements without
        /// creating the list first.
        /// </summary>
        public List<MeasureInfo> WhiteData { get; set; } = new List<MeasureInfo>();

        /// <summary>
        /// 允许色温偏差值 LSB
        /// </summary>
        public int AllowedErrorTemperature { get; set; } = 150;

        /// <summary>
        /// 校正长度(LLC)
        /// </summary>
        public int CaliLength { get; set; }

        /// <summary>
        /// 亮度目标R
        /// </summary>
        public double[] Red_Lum_Target { get; set; }

        /// <summary>
        /// 亮度目标G
        /// </summary>
        public double[] Green_Lum_Target { get; set; }


        /// <summary>
        /// 亮度目标B
        /// </summary>
        public double[] Blue_Lum_Target { get; set; }

        /// <summary>
        /// 校正点数(LLC)
        /// </summary>
        public int Cali_Num { get; set; }

        /// <summary>
        /// Gamma台阶Calibration数据定制
        /// </summary>
        public bool FullGrayColorTempSwitch { get; set; }

        /// <summary>
        /// 是否开始定制Range
        /// </summary>
        public bool CustomCaliRangeSwitch { get; set; } = false;

        /// <summary>
        /// Range定制范围
        /// </summary>
        public int CustomCaliRangeSet { get; set; } = 0;

        /// <summary>
        /// 是否开启白色坐标任意点设置
        /// </summary>
        public bool CustomColorCoordinate { get; set; } = false;

        /// <summary>
        /// 白色坐标任意点
        /// </summary>
        public double[] ColorCoordinateSet { get; set; }

        /// <summary>
        /// 校正寄存器步长
        /// </summary>
        public double CaliStep { get; set; }

        /// <summary>
        /// Returns false only for a null target and true otherwise. Clone relies on this result.
        /// </summary>
        public bool CopyTo(ColorTemptureCompsention obj)
        {
            if (obj == null)
            {
                return false;
            }

            return true;
        }

        public ColorTemptureCompsention Clone()
        {
            var retobj = new ColorTemptureCompsention();
            // CopyTo always gets a freshly constructed, non-null target here, so it returns true
            // and Clone returns the new instance, never null.
            return !CopyTo(retobj) ? null : retobj;
        }
    }
}
