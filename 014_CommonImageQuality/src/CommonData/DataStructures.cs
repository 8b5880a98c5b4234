/*
 * Plain value structs whose field order and fixed array lengths define the memory layout used when
 * they are marshalled to native code, plus a status enum. Fields marked ByValArray are copied
 * inline as exactly SizeConst elements, so the managed arrays must be sized before a struct is
 * marshalled. StatisticConfig and TempPredictModelPara use fixed buffers instead, which sit inline
 * in the struct itself and need an unsafe context to index. Reordering, adding or resizing any
 * field changes every offset after it.
 */
using System.Runtime.InteropServices;

namespace Common.ImageQuality.CommonData
{
    //输入参数结构体
    public struct LED_parameters
    {
        /// <summary>
        /// Scalar settings come first, so these nine fields occupy the leading bytes before the
        /// first inline table.
        /// </summary>
        public int ngrayLevel;
        public int lowmidhigh;
        public int lowngrayuniformity_r;
        public int lowngrayuniformity_g;
        public int lowngrayuniformity_b;
        public double visualrefreshrate;
        public double fieldfrequency;
        public int gammaMax;
        public int steplength;

        /// <summary>
        /// The native copy always reserves 1500 ints (6000 bytes) here, however many entries the
        /// managed code fills.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1500)]
        public int[] standerlut;
        public int standerlutsize;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1021)]
        public int[] standerlutwhite;
        public int standerlutwhitesize;

        /// <summary>
        /// Each of the six 2048-entry int tables in this group takes 8192 bytes inline.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)]
        public int[] coefcalired22bit;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)]
        public int[] coefcaligreen22bit;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)]
        public int[] coefcaliblue22bit;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)]
        public int[] coefcalired;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)]
        public int[] coefcaligreen;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)]
        public int[] coefcaliblue;

        /// <summary>
        /// Only 9 entries, unlike the 21-entry CaliLUTSubSecMagBits24Bit further down, so the two
        /// tables are not interchangeable.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
        public int[] CaliLUTSubSecMagBits;

        /// <summary>
        /// Each of the three 4500-entry double arrays takes 36000 bytes inline, 108000 bytes for
        /// the three together.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4500)]
        public double[] reddata;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4500)]
        public double[] greendata;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4500)]
        public double[] bluedata;

        /// <summary>
        /// These three target tables are 1021 long, the same length as standerlutwhite.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1021)]
        public double[] redlumtarget;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1021)]
        public double[] greenlumtarget;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1021)]
        public double[] bluelumtarget;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)]
        public int[] coefcalired24Bit;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)]
        public int[] coefcaligreen24Bit;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)]
        public int[] coefcaliblue24Bit;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 21)]
        public int[] CaliLUTSubSecMagBits24Bit;

        /// <summary>
        /// Each of the three PWM tables holds 192 ints, 768 bytes inline.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 192)]
        public int[] Pwm_LutR;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 192)]
        public int[] Pwm_LutG;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 192)]
        public int[] Pwm_LutB;

        /// <summary>
        /// The extended targets are 2048 long, unlike the 1021-entry targets above.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)]
        public double[] redlumExtendtarget;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)]
        public double[] greenlumExtendtarget;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048)]
        public double[] bluelumExtendtarget;
    };

    /// <summary>
    /// Contains only six doubles and no arrays, so the struct is 48 bytes with no array copying.
    /// </summary>
    public struct ColorGamutPARM
    {
        public double Red_x;
        public double Red_y;
        public double Green_x;
        public double Green_y;
        public double Blue_x;
        public double Blue_y;
    }

    /// <summary>
    /// Nine ints in red, green, blue order, three for each colour.
    /// </summary>
    public struct CORRECT_INITIAL_PARA
    {
        public int red_correct_software_para;
        public int red_correct_blend;
        public int red_correct_step;
        public int green_correct_software_para;
        public int green_correct_blend;
        public int green_correct_step;
        public int blue_correct_software_para;
        public int blue_correct_blend;
        public int blue_correct_step;
    }

    /// <summary>
    /// Both arrays are 11 floats and are laid out one after the other, 88 bytes in total.
    /// </summary>
    public struct CURRENT_GAIN_LUM_INFO_INPUT
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)] public float[] current_gain;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)] public float[] lum_value;
    }

    public struct CURRENT_INFO_OUTPUT
    {
        public float r_current_gain_value;
        public float r_lum_gain_value;
    }

    /// <summary>
    /// The first table has 9 slots, while the per-colour red, green and blue tables have 7 slots
    /// each.
    /// </summary>
    public struct LLCConfig
    {
        public int bypass;
        public int mode;
        public int gamma_max;
        public int ngray_length;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
        public int[] sub_sec_mag_bits_lut;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
        public int[] sub_sec_mag_bits_lut_r;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
        public int[] sub_sec_mag_bits_lut_g;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
        public int[] sub_sec_mag_bits_lut_b;

        /// <summary>
        /// Each colour's start-step table has 20 ints, which gives 240 bytes for the three.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public int[] start_step_lut_red;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public int[] start_step_lut_green;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public int[] start_step_lut_blue;
    };

    /// <summary>
    /// 定义顶点的结构
    /// </summary>
    public struct OnePoint
    {
        public double x;
        public double y;
    }

    public struct OnePointLxy
    {
        public double L;
        public double x;
        public double y;
    }

    /// <summary>
    /// A single struct value carries both the inputs and the red_lum_loss result field.
    /// </summary>
    public struct RED_LUM_LOSS_ESTIMATE_INPUT
    {
        public float red_start_lum;      //current lum
        public float red_start_temp;     //start temp
        public float red_end_lum;        //targte lum
        public float red_end_temp;       //current temp
        /// <summary>
        /// Always 30 floats inline, whatever value the length field holds.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
        public float[] temp_data;        //temp array
        public int length;               //temp length
        public float red_lum_loss;       //return
        public float red_loss_filter_low_ratio;
        public float red_loss_filter_high_ratio;
        public float red_min_loss_set;
        public float red_max_loss_set;
    };

    /// <summary>
    /// Success is 0 and the generic failure is -1, but the specific failures are positive 1 to 4. A
    /// test for a negative value therefore misses most errors, so compare with m_OK instead.
    /// </summary>
    public enum ReturnValue
    {
        m_OK = 0,
        m_Failed = -1,
        m_Failed_Size = 1,
        m_Failed_inputpara = 2,
        m_Failed_FileOpen = 3,
        m_Failed_memory = 4
    }

    /// <summary>
    /// The fixed buffer makes the struct unsafe, and its size is fixed at 5 ints plus 256 ints,
    /// 1044 bytes.
    /// </summary>
    public unsafe struct StatisticConfig
    {
        public int led_width;
        public int led_height;
        public int scale_ratio;
        public int statistical_range_width_bit;
        public int statistical_range_height_bit;

        /// <summary>
        /// The fixed buffer is part of the struct value, so it needs no allocation, but reading it
        /// needs unsafe code or a fixed statement.
        /// </summary>
        public fixed int dctc_lut_division[256];
    }

    public struct TempCompInputConfig
    {
        public int data_len_r;
        public int data_len_g;
        public int data_len_b;
    }

    public struct TempCompPara
    {
        public int temp_comp_coef_r;
        public int temp_comp_coef_g;
        public int temp_comp_coef_b;
        public int temp_comp_coef_bitbase;
    }

    /// <summary>
    /// The four-int fixed buffer sits between the balance parameters and the two rate fields that
    /// follow it.
    /// </summary>
    public unsafe struct TempPredictModelPara
    {
        public int heat_balance_para_r;
        public int heat_balance_para_g;
        public int heat_balance_para_b;
        public int heat_balance_temp_base;

        public fixed int temp_change_rate[4];

        public int temp_change_rate_poit;
        public int temp_change_rate_bitbase;
    }

    public struct TempPridctInputConfig
    {
        public float temp_heat_balance_base;
        public float amb_temp_heat_balance_base;
        public float temp_heat_balance_r;
        public float temp_heat_balance_g;
        public float temp_heat_balance_b;
        public float temp_heat_balance_w;
        public float amb_temp_heat_balance_r;
        public float amb_temp_heat_balance_g;
        public float amb_temp_heat_balance_b;
        public float amb_temp_heat_balance_w;
        public int amb_temp_en;
        public int temp_change_rate_submode;
        public int temp_samp_mode;
        public int temp_data_len;
    }

    /// <summary>
    /// Mixes doubles and ints, so natural alignment may insert padding between the int run and
    /// max_delta_amb_temp.
    /// </summary>
    public struct ThermalCompConfig
    {
        public double thermal_loss_ratio_r;
        public double thermal_loss_ratio_g;
        public double thermal_loss_ratio_b;
        public int lum_color_comp_coef_r;
        public int lum_color_comp_coef_g;
        public int lum_color_comp_coef_b;
        public int lum_loss_ratio;
        public int lum_loss_ratio_by_temp_r;
        public int lum_loss_ratio_by_temp_g;
        public int lum_loss_ratio_by_temp_b;
        public int amb_temp_comp_coef_r;
        public int amb_temp_comp_coef_g;
        public int amb_temp_comp_coef_b;
        public int amb_loss_ratio;
        public int delta_amb_temp;
        public double max_delta_amb_temp;
        public double delta_temp;
        public int delta_temp_para;
    }
}
