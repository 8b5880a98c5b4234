using Nova.SampleFrameWork.Common;
using System;

namespace Common.ImageQuality.CommonData
{
    /// <summary>
    /// The class is marked Serializable so BinaryFormatter-style serialization can persist it. All
    /// of its fields are value types.
    /// </summary>
    [Serializable]
    public class ImageEngineOptimization : IDeepCopyReferenceType<ImageEngineOptimization>, IDeepCloneable<ImageEngineOptimization>
    {
        public int SelectBitWide { get; set; } = 0;

        public int SelectBitDepth { get; set; } = 0;

        /// <summary>
        /// 开启设置较大（如234）的SubPixel Shift起始灰阶值，解决亮度突变问题;关闭默认为0
        /// </summary>
        public bool IsCheckStartGrayLevel { get; set; } = false;

        /// <summary>
        /// 当使能 SelectGrayLevelR 致值为 1 表示pixel shift电平调节选择区域从0灰阶值开始，  为0 时从128灰阶开始
        /// </summary>
        public int SelectGrayLevelR { get; set; } = 0;

        /// <summary>
        /// 当使能 SelectGrayLevelG 致值为 1 表示pixel shift电平调节选择区域从0灰阶值开始，  为0 时从128灰阶开始
        /// </summary>
        public int SelectGrayLevelG { get; set; } = 0;

        /// <summary>
        /// 当使能 SelectGrayLevelB 致值为 1 表示pixel shift电平调节选择区域从0灰阶值开始，  为0 时从128灰阶开始
        /// </summary>
        public int SelectGrayLevelB { get; set; } = 0;


        /// <summary>
        /// Clone returns null only when CopyTo rejects the target. For a new instance it always
        /// returns the copy.
        /// </summary>
        public ImageEngineOptimization Clone()
        {
            var retobj = new ImageEngineOptimization();
            if (!CopyTo(retobj))
            {
                return null;
            }
            return retobj;
        }

        /// <summary>
        /// CopyTo returns false for a null target and otherwise copies all six settings. Because
        /// every field is a value type, the copy shares no state with the source.
        /// </summary>
        public bool CopyTo(ImageEngineOptimization obj)
        {
            if (obj == null)
            {
                return false;
            }
            // Any property added to this class must also be added to this CopyTo, or Clone will
            // drop it.
            obj.SelectBitWide = SelectBitWide;
            obj.SelectBitDepth = SelectBitDepth;
            obj.IsCheckStartGrayLevel = IsCheckStartGrayLevel;
            obj.SelectGrayLevelR = SelectGrayLevelR;
            obj.SelectGrayLevelG = SelectGrayLevelG;
            obj.SelectGrayLevelB = SelectGrayLevelB;
            return true;
        }
    }

    /// <summary>
    /// 低灰区PAM/DPAM 每个参数单独输出
    /// </summary>
    [Serializable]
    public class LowGrayMGInfo : IDeepCopyReferenceType<LowGrayMGInfo>, IDeepCloneable<LowGrayMGInfo>
    {
        /// <summary>
        /// Carry/Borrow模式时，EVEN为Even或高pwm Bit数据的PWM LUT,Carry\Borrow模式其它情况时，对应PWM数据的PWM LUT数据
        /// </summary>
        public byte[] EvenPWMLUT { get; set; }

        /// <summary>
        /// Carry/Borrow模式时，ODD为Odd或低pwm Bit数据的PWM LUT,Carry\Borrow模式其它情况时，对应PWM数据的PWM LUT数据
        /// </summary>
        public byte[] OddPWMLUT { get; set; }

        public byte[] PWMLUT { get; set; }


        public byte[] PAMLUT_R { get; set; }

        public byte[] PAMLUT_G { get; set; }

        public byte[] PAMLUT_B { get; set; }

        public byte[] PAMLUT { set; get; }

        /// <summary>
        /// Each LUT array is copied into a new array, so the source and the target share no
        /// storage. Null arrays are copied as null.
        /// </summary>
        public bool CopyTo(LowGrayMGInfo obj)
        {
            if (obj == null)
            {
                return false;
            }

            obj.EvenPWMLUT = (byte[])EvenPWMLUT?.Clone();
            obj.OddPWMLUT = (byte[])OddPWMLUT?.Clone();
            obj.PWMLUT = (byte[])PWMLUT?.Clone();
            obj.PAMLUT_R = (byte[])PAMLUT_R?.Clone();
            obj.PAMLUT_G = (byte[])PAMLUT_G?.Clone();
            obj.PAMLUT_B = (byte[])PAMLUT_B?.Clone();
            obj.PAMLUT = (byte[])PAMLUT?.Clone();
            return true;
        }


        /// <summary>
        /// A clone has its own copies of the LUT arrays.
        /// </summary>
        public LowGrayMGInfo Clone()
        {
            var retobj = new LowGrayMGInfo();
            return CopyTo(retobj) ? retobj : null;
        }
    }
}
