/*
 * Holds one set of fine-gray calibration data per color channel: measurement arrays, coefficient
 * byte buffers in two sizes, integer and double target tables, PWM lookup bytes and a few scalar
 * settings. All of these are public settable properties that Newtonsoft.Json reads and writes,
 * under the camel-case names in the attributes where one is given. CopyTo deep-copies every
 * property into an existing instance, allocating fresh arrays and cloning each MeasureInfo
 * element. Clone builds a new instance and runs CopyTo on it, so a copy shares no array with its
 * source. The default array sizes only set the starting shape, since deserialization and CopyTo
 * both take the length found in the source.
 */
using Newtonsoft.Json;
using Nova.DMLayer.Object.Model;
using Nova.SampleFrameWork.Common;
using System;

namespace Common.ImageQuality.CommonData
{
    /// <summary>
    /// The three MeasureInfo arrays have no initializer, so a new instance starts with them null,
    /// while every other array starts allocated and zero-filled.
    /// </summary>
    [Serializable]
    public class LEDFineGrayInfo : IDeepCopyReferenceType<LEDFineGrayInfo>, IDeepCloneable<LEDFineGrayInfo>
    {
        //Red
        [JsonProperty(PropertyName = "rMeasure")]
        public MeasureInfo[] RMeasure { get; set; }
        //Green
        [JsonProperty(PropertyName = "gMeasure")]
        public MeasureInfo[] GMeasure { get; set; }
        //Blue
        [JsonProperty(PropertyName = "bMeasure")]
        public MeasureInfo[] BMeasure { get; set; }
        //Red
        [JsonProperty(PropertyName = "rGrayCoeffs")]
        public byte[] RGrayCoeffs { get; set; } = new byte[2048];
        //Green
        [JsonProperty(PropertyName = "gGrayCoeffs")]
        public byte[] GGrayCoeffs { get; set; } = new byte[2048];
        //Blue
        [JsonProperty(PropertyName = "bGrayCoeffs")]
        public byte[] BGrayCoeffs { get; set; } = new byte[2048];

        /// <summary>
        /// Byte[0],System DataBit
        /// Byte[1],System gain
        /// Byte[2],System CTC Mode
        /// Byte[3],Calibration CTC Mode
        /// Byte[4],4個位置，Black Image Calibration Before Ratio
        /// Byte[5],4個位置，Black Image Calibration After Ratio
        /// Byte[6]Is3882
        /// Byte[7]LED Gamma
        /// Byte[8]QualityModel
        /// </summary>
        [JsonProperty(PropertyName = "magnitudes")]
        public byte[] Magnitudes { get; set; } = new byte[9];

        /// <summary>
        /// Plain bool, false on a new instance; nothing here ties it to which coefficient set, the
        /// 2048-byte or the 4096-byte one, is actually filled.
        /// </summary>
        [JsonProperty(PropertyName = "is24BitLink")]
        public bool Is24BitLink { get; set; }
        /// <summary>
        /// The three Coef_Cali_*22bit tables carry no JsonProperty attribute, so Newtonsoft.Json
        /// writes them under their C# property names, for example "Coef_Cali_Red22bit". Renaming
        /// one of these properties changes its JSON key, and JSON written under the old key then
        /// leaves the default 2048 zeros in place, because unknown keys are ignored by default.
        /// </summary>
        public int[] Coef_Cali_Red22bit { get; set; } = new int[2048];
        public int[] Coef_Cali_Green22bit { get; set; } = new int[2048];
        public int[] Coef_Cali_Blue22bit { get; set; } = new int[2048];
        /// <summary>
        /// Target tables hold 1021 doubles by default, unlike the 2048-entry coefficient tables; a
        /// JSON array of a different length replaces this one at its own length.
        /// </summary>
        public double[] Red_Lum_Target { get; set; } = new double[1021];
        public double[] Green_Lum_Target { get; set; } = new double[1021];
        public double[] Blue_Lum_Target { get; set; } = new double[1021];
        /// <summary>
        /// The 24-bit coefficient buffers default to 4096 bytes per channel, twice the 2048 of
        /// RGrayCoeffs and its siblings; being byte arrays, they are written by Newtonsoft.Json as
        /// base64 strings rather than as JSON number arrays.
        /// </summary>
        [JsonProperty(PropertyName = "rGray24bitCoeffs")]
        public byte[] RGray24bitCoeffs { get; set; } = new byte[4096];
        [JsonProperty(PropertyName = "gGray24bitCoeffs")]
        public byte[] GGray24bitCoeffs { get; set; } = new byte[4096];
        [JsonProperty(PropertyName = "bGray24bitCoeffs")]
        public byte[] BGray24bitCoeffs { get; set; } = new byte[4096];
        /// <summary>
        /// Separate from Magnitudes, with its own default length of 21 bytes; CopyTo copies it
        /// whole at whatever length it has.
        /// </summary>
        [JsonProperty(PropertyName = "magnitudes24bit")]
        public byte[] Magnitudes24bit { get; set; } = new byte[21];
        /// <summary>
        /// Each channel's PWM lookup defaults to 192 bytes; R, G and B are deserialized and copied
        /// independently, so the three can end up with different lengths.
        /// </summary>
        [JsonProperty(PropertyName = "pwm_LutR")]
        public byte[] Pwm_LutR { get; set; } = new byte[192];
        [JsonProperty(PropertyName = "pwm_LutG")]
        public byte[] Pwm_LutG { get; set; } = new byte[192];
        [JsonProperty(PropertyName = "pwm_LutB")]
        public byte[] Pwm_LutB { get; set; } = new byte[192];
        /// <summary>
        /// A single byte kept in a one-element array; reading [0] needs Length &gt; 0, since
        /// deserialized JSON may supply an empty array and CopyTo then keeps the target's own
        /// array.
        /// </summary>
        [JsonProperty(PropertyName = "quantilize_Model")]
        public byte[] Quantilize_Model { get; set; } = new byte[1];
        /// <summary>
        /// Lute_white and Lute_white_index are both 2048-entry int tables by default, serialized
        /// and copied as separate arrays, and nothing here keeps their lengths equal.
        /// </summary>
        [JsonProperty(PropertyName = "lute_white")]
        public int[] Lute_white { get; set; } = new int[2048];
        [JsonProperty(PropertyName = "lute_white_index")]
        public int[] Lute_white_index { get; set; } = new int[2048];
        /// <summary>
        /// One int held in a one-element array, with the same [0] access and copy rules as
        /// Quantilize_Model.
        /// </summary>
        [JsonProperty(PropertyName = "lutWhiteLength")]
        public int[] LutWhiteLength { get; set; } = new int[1];
        /// <summary>
        /// Nine ints by default, the same count as Magnitudes, and copied element for element into
        /// a fresh array.
        /// </summary>
        [JsonProperty(PropertyName = "gammaBitMax")]
        public int[] GammaBitMax { get; set; } = new int[9];
        /// <summary>
        /// Enum value defaulting to NoImageLink; Newtonsoft.Json writes it as its numeric value
        /// unless a StringEnumConverter is configured.
        /// </summary>
        [JsonProperty(PropertyName = "collectLink")]
        public Enum.ImageLink CollectLink { get; set; } = Enum.ImageLink.NoImageLink;
        /// <summary>
        /// Extended targets hold 2048 doubles each, against 1021 for the plain Lum_Target tables,
        /// and serialize under their property names.
        /// </summary>
        public double[] Red_Lum_ExtendTarget { get; set; } = new double[2048];
        public double[] Green_Lum_ExtendTarget { get; set; } = new double[2048];
        public double[] Blue_Lum_ExtendTarget { get; set; } = new double[2048];
        /// <summary>
        /// 30 bytes by default with no JsonProperty attribute, so it is written as a base64 string
        /// under the key "OrgMagbits".
        /// </summary>
        public byte[] OrgMagbits { get; set; } = new byte[30];
        /// <summary>
        /// Plain int, 0 by default, copied by value at the end of CopyTo.
        /// </summary>
        [JsonProperty(PropertyName = "collectGrayDepth")]
        public int CollectGrayDepth { get; set; } = 0;

        #region Copy & Clone
        /// <summary>
        /// Deep-copies this instance into obj and returns true, or returns false without touching
        /// anything when obj is null. Each array is replaced with a new array of the source's
        /// length only when the source is non-null and non-empty; otherwise the target keeps
        /// whatever it already had. Example: a source whose Pwm_LutR has length 0, copied into a
        /// fresh instance, leaves the target's default 192-byte zero buffer in place rather than an
        /// empty array. A property added to the class is not carried by Clone unless a matching
        /// block is added here.
        /// </summary>
        public bool CopyTo(LEDFineGrayInfo obj)
        {
            if (obj == null)
            {
                return false;
            }
            var tObj = obj as LEDFineGrayInfo;
            // Allocating first and then calling Array.Copy gives the target its own buffer, so
            // later writes to either object's coefficients do not show up in the other.
            if (RGrayCoeffs != null && RGrayCoeffs.Length > 0)
            {
                tObj.RGrayCoeffs = new byte[RGrayCoeffs.Length];
                Array.Copy(RGrayCoeffs, tObj.RGrayCoeffs, RGrayCoeffs.Length);
            }
            if (GGrayCoeffs != null && GGrayCoeffs.Length > 0)
            {
                tObj.GGrayCoeffs = new byte[GGrayCoeffs.Length];
                Array.Copy(GGrayCoeffs, tObj.GGrayCoeffs, GGrayCoeffs.Length);
            }

            if (BGrayCoeffs != null && BGrayCoeffs.Length > 0)
            {
                tObj.BGrayCoeffs = new byte[BGrayCoeffs.Length];
                Array.Copy(BGrayCoeffs, tObj.BGrayCoeffs, BGrayCoeffs.Length);
            }
            if (Magnitudes != null && Magnitudes.Length > 0)
            {
                tObj.Magnitudes = new byte[Magnitudes.Length];
                Array.Copy(Magnitudes, tObj.Magnitudes, Magnitudes.Length);
            }

            // Each element is cloned individually rather than the array reference being shared, so
            // the target holds its own measurement objects.
            if (RMeasure != null && RMeasure.Length > 0)
            {
                tObj.RMeasure = new MeasureInfo[RMeasure.Length];
                for (int i = 0; i < RMeasure.Length; i++)
                {
                    tObj.RMeasure[i] = RMeasure[i].Clone();
                }
            }

            if (GMeasure != null && GMeasure.Length > 0)
            {
                tObj.GMeasure = new MeasureInfo[GMeasure.Length];
                for (int i = 0; i < GMeasure.Length; i++)
                {
                    tObj.GMeasure[i] = GMeasure[i].Clone();
                }
            }

            if (BMeasure != null && BMeasure.Length > 0)
            {
                tObj.BMeasure = new MeasureInfo[BMeasure.Length];
                for (int i = 0; i < BMeasure.Length; i++)
                {
                    tObj.BMeasure[i] = BMeasure[i].Clone();
                }
            }

            if (Coef_Cali_Red22bit != null && Coef_Cali_Red22bit.Length > 0)
            {
                tObj.Coef_Cali_Red22bit = new int[Coef_Cali_Red22bit.Length];
                Array.Copy(Coef_Cali_Red22bit, tObj.Coef_Cali_Red22bit, Coef_Cali_Red22bit.Length);
            }
            if (Coef_Cali_Green22bit != null && Coef_Cali_Green22bit.Length > 0)
            {
                tObj.Coef_Cali_Green22bit = new int[Coef_Cali_Green22bit.Length];
                Array.Copy(Coef_Cali_Green22bit, tObj.Coef_Cali_Green22bit, Coef_Cali_Green22bit.Length);
            }
            if (Coef_Cali_Blue22bit != null && Coef_Cali_Blue22bit.Length > 0)
            {
                tObj.Coef_Cali_Blue22bit = new int[Coef_Cali_Blue22bit.Length];
                Array.Copy(Coef_Cali_Blue22bit, tObj.Coef_Cali_Blue22bit, Coef_Cali_Blue22bit.Length);
            }
            if (Red_Lum_Target != null && Red_Lum_Target.Length > 0)
            {
                tObj.Red_Lum_Target = new double[Red_Lum_Target.Length];
                Array.Copy(Red_Lum_Target, tObj.Red_Lum_Target, Red_Lum_Target.Length);
            }
            if (Green_Lum_Target != null && Green_Lum_Target.Length > 0)
            {
                tObj.Green_Lum_Target = new double[Green_Lum_Target.Length];
                Array.Copy(Green_Lum_Target, tObj.Green_Lum_Target, Green_Lum_Target.Length);
            }
            if (Blue_Lum_Target != null && Blue_Lum_Target.Length > 0)
            {
                tObj.Blue_Lum_Target = new double[Blue_Lum_Target.Length];
                Array.Copy(Blue_Lum_Target, tObj.Blue_Lum_Target, Blue_Lum_Target.Length);
            }

            if (Red_Lum_ExtendTarget != null && Red_Lum_ExtendTarget.Length > 0)
            {
                tObj.Red_Lum_ExtendTarget = new double[Red_Lum_ExtendTarget.Length];
                Array.Copy(Red_Lum_ExtendTarget, tObj.Red_Lum_ExtendTarget, Red_Lum_ExtendTarget.Length);
            }
            if (Green_Lum_ExtendTarget != null && Green_Lum_ExtendTarget.Length > 0)
            {
                tObj.Green_Lum_ExtendTarget = new double[Green_Lum_ExtendTarget.Length];
                Array.Copy(Green_Lum_ExtendTarget, tObj.Green_Lum_ExtendTarget, Green_Lum_ExtendTarget.Length);
            }
            if (Blue_Lum_ExtendTarget != null && Blue_Lum_ExtendTarget.Length > 0)
            {
                tObj.Blue_Lum_ExtendTarget = new double[Blue_Lum_ExtendTarget.Length];
                Array.Copy(Blue_Lum_ExtendTarget, tObj.Blue_Lum_ExtendTarget, Blue_Lum_ExtendTarget.Length);
            }
            if (RGray24bitCoeffs != null && RGray24bitCoeffs.Length > 0)
            {
                tObj.RGray24bitCoeffs = new byte[RGray24bitCoeffs.Length];
                Array.Copy(RGray24bitCoeffs, tObj.RGray24bitCoeffs, RGray24bitCoeffs.Length);
            }
            if (GGray24bitCoeffs != null && GGray24bitCoeffs.Length > 0)
            {
                tObj.GGray24bitCoeffs = new byte[GGray24bitCoeffs.Length];
                Array.Copy(GGray24bitCoeffs, tObj.GGray24bitCoeffs, GGray24bitCoeffs.Length);
            }

            if (BGray24bitCoeffs != null && BGray24bitCoeffs.Length > 0)
            {
                tObj.BGray24bitCoeffs = new byte[BGray24bitCoeffs.Length];
                Array.Copy(BGray24bitCoeffs, tObj.BGray24bitCoeffs, BGray24bitCoeffs.Length);
            }
            if (Magnitudes24bit != null && Magnitudes24bit.Length > 0)
            {
                tObj.Magnitudes24bit = new byte[Magnitudes24bit.Length];
                Array.Copy(Magnitudes24bit, tObj.Magnitudes24bit, Magnitudes24bit.Length);
            }
            if (Pwm_LutR != null && Pwm_LutR.Length > 0)
            {
                tObj.Pwm_LutR = new byte[Pwm_LutR.Length];
                Array.Copy(Pwm_LutR, tObj.Pwm_LutR, Pwm_LutR.Length);
            }

            if (Pwm_LutG != null && Pwm_LutG.Length > 0)
            {
                tObj.Pwm_LutG = new byte[Pwm_LutG.Length];
                Array.Copy(Pwm_LutG, tObj.Pwm_LutG, Pwm_LutG.Length);
            }
            if (Pwm_LutB != null && Pwm_LutB.Length > 0)
            {
                tObj.Pwm_LutB = new byte[Pwm_LutB.Length];
                Array.Copy(Pwm_LutB, tObj.Pwm_LutB, Pwm_LutB.Length);
            }
            if (Quantilize_Model != null && Quantilize_Model.Length > 0)
            {
                tObj.Quantilize_Model = new byte[Quantilize_Model.Length];
                Array.Copy(Quantilize_Model, tObj.Quantilize_Model, Quantilize_Model.Length);
            }

            if (Lute_white != null && Lute_white.Length > 0)
            {
                tObj.Lute_white = new int[Lute_white.Length];
                Array.Copy(Lute_white, tObj.Lute_white, Lute_white.Length);
            }

            if (Lute_white_index != null && Lute_white_index.Length > 0)
            {
                tObj.Lute_white_index = new int[Lute_white_index.Length];
                Array.Copy(Lute_white_index, tObj.Lute_white_index, Lute_white_index.Length);
            }
            if (LutWhiteLength != null && LutWhiteLength.Length > 0)
            {
                tObj.LutWhiteLength = new int[LutWhiteLength.Length];
                Array.Copy(LutWhiteLength, tObj.LutWhiteLength, LutWhiteLength.Length);
            }
            // Scalars are assigned unconditionally, unlike the arrays, so the target always ends
            // with the source's value, even when that is false.
            tObj.Is24BitLink = Is24BitLink;
            if (GammaBitMax != null && GammaBitMax.Length > 0)
            {
                tObj.GammaBitMax = new int[GammaBitMax.Length];
                Array.Copy(GammaBitMax, tObj.GammaBitMax, GammaBitMax.Length);
            }
            if (OrgMagbits != null && OrgMagbits.Length > 0)
            {
                tObj.OrgMagbits = new byte[OrgMagbits.Length];
                Array.Copy(OrgMagbits, tObj.OrgMagbits, OrgMagbits.Length);
            }
            // CollectGrayDepth and CollectLink are value types, so plain assignment already gives
            // the target an independent copy.
            tObj.CollectGrayDepth = CollectGrayDepth;
            tObj.CollectLink = CollectLink;

            return true;
        }

        /// <summary>
        /// Builds a fresh instance whose default arrays are then overwritten by CopyTo wherever
        /// this object has a non-empty array. CopyTo returns false only for a null target, which
        /// the new instance never is, so the copy is what gets returned.
        /// </summary>
        public LEDFineGrayInfo Clone()
        {
            var obj = new LEDFineGrayInfo();
            var bRet = CopyTo(obj);

            if (bRet == false) return null;

            return obj;
        }
        #endregion
    }
}
