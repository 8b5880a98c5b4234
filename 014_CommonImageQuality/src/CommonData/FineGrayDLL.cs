/*
 * Declares P/Invoke entry points into three native libraries: LED low-gray calibration (LLC_Cali),
 * color temperature compensation (LLC_ColTemCom) and skip-gray table generation
 * (GenSkipGrayTable). Every import uses the cdecl calling convention and sets no EntryPoint, so
 * each binds to the export of the same name in its own DLL. Same-named overloads therefore reach
 * different libraries, and C# picks one by its argument list. Most buffers are raw pointers, so
 * callers must pin managed arrays (for example with fixed) for the whole call and size them for
 * what the native code reads and writes. The native side fills output buffers in place.
 */
using System.Runtime.InteropServices;
namespace Common.ImageQuality.CommonData
{
    /// <summary>
    /// Holds only static extern declarations and keeps no managed state of its own.
    /// </summary>
    public class FineGrayDLL
    {
        /// <summary>
        /// LLC校正方法（实现过程参考函数源代码）
        /// LEDdata.Cali_Num：校正数目；
        /// LUT_INDEX：PWM Gamma LUT参考索引，当LUC_INDEX为BYTE型时，对应PWM GAMMA 8bit（0-255）；
        /// RedData、GreenData、BlueData：用于校正的测试结果，0-1。
        /// dataLength：用于校正的数据长度；
        /// gamma_coef：当前已校正的Gamma LUT
        /// LuxLevel:当前模组的最高亮度值，单位nit
        /// ResultData：校正的结果;
        /// ResultData_CoeffCaliRed：红色的细灰阶参数;
        /// ResultData_CoeffCaliGreen：绿色的细灰阶参数;
        /// ResultData_CoeffCaliBlue：蓝色的细灰阶参数;
        /// ResultRed：红色点的校正后数据;
        /// ResultGreen：绿色点的校正后数据;
        /// ResultBlue：蓝色点的校正后数据
        /// </summary>
        [DllImport("LLC0201SV03.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public unsafe static extern int LLC_Cali(int* nGray, int DataLength, int* LUT_INDEX, int LutLength,
            int led_bit_depth, int led_bit_low_available_en, int xbit_shift_en,
            double* RedData, double* GreenData, double* BlueData, int* encode_coef_r, int* encode_coef_g, int* encode_coef_b,
            int* CaliLUTSubSecMagBits, int* pwm_lut_r, int* pwm_lut_g, int* pwm_lut_b,
            int* quantilize_model, int* lut_white, int* lut_white_index, int* WhiteLength, int* org_coef_r, int* org_coef_g, int* org_coef_b,
         double* Red_Lum_Target, double* Green_Lum_Target, double* Blue_Lum_Target, int* gamma_bitdepth_max);

        /// <summary>
        /// LLC_Cali bound to LLC0201.dll that returns nothing, so success can only be judged from
        /// the buffers it writes. dataLength comes after the three color arrays and tells the
        /// native code how many values to read from each of RedData, GreenData and BlueData. The
        /// coefficient outputs come in two sets, the plain Coef_Cali arrays and the 22bit ones.
        /// </summary>
        [DllImport("LLC0201.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static unsafe extern void LLC_Cali(int* nGray,int* LUT_INDEX, double* RedData, double* GreenData, double* BlueData, int dataLength, int* Coef_Cali_Red, int* Coef_Cali_Green, int* Coef_Cali_Blue, int* CaliLUTSubSecMagBits,
           int* Coef_Cali_Red22bit, int* Coef_Cali_Green22bit, int* Coef_Cali_Blue22bit,
         double* Red_Lum_Target, double* Green_Lum_Target, double* Blue_Lum_Target);

        /// <summary>
        /// 进行色温校正的核心方法
        /// </summary>
        [DllImport("LLC0201SV03.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public unsafe static extern int LLC_ColTemCom(int* nGray, int DataLength, int* LUT_INDEX, int LutLength, 
            int led_bit_depth, int led_bit_low_available_en, int xbit_shift_en,
            int coupling_enable,
            double* RedData, double* GreenData, double* BlueData, int FullRange, int CustomCaliRange, int CaliRangeSet, int CustomColorCoordinate,
           double[] ColorCoordinateSet, int AllowedErrorTemperature, double CaliStep,
           double* WhiteData, int Cali_Num, int* CaliLength,
           int* lut_white, int* lut_white_index, ref int WhiteLength,
            double* Red_Lum_Target, double* Green_Lum_Target, double* Blue_Lum_Target,
            int* encode_coef_r, int* encode_coef_g, int* encode_coef_b, int* CaliLUTSubSecMagBits, int* pwm_lut_r, int* pwm_lut_g, int* pwm_lut_b, ref int quantilize_model,
          int* org_coef_r, int* org_coef_g, int* org_coef_b, int* gamma_bitdepth_max);

        /// <summary>
        /// LLC0201.dll counterpart of the int-returning LLC_Cali in LLC0201SV03.dll. The argument
        /// list matches except for the extra org_magbits pointer after CaliLUTSubSecMagBits, and
        /// that one extra parameter is what lets both exist as overloads. DataLength and LutLength
        /// go in by value, while WhiteLength goes by pointer so the native code can write the white
        /// LUT length back.
        /// </summary>
        [DllImport("LLC0201.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public unsafe static extern int LLC_Cali(int* nGray, int DataLength, int* LUT_INDEX, int LutLength, 
            int led_bit_depth, int led_bit_low_available_en, int xbit_shift_en,
            double* RedData, double* GreenData, double* BlueData,
             int* encode_coef_r, int* encode_coef_g, int* encode_coef_b,
            int* CaliLUTSubSecMagBits,int* org_magbits,
            int* pwm_lut_r, int* pwm_lut_g, int* pwm_lut_b,
            int* quantilize_model, int* lut_white, int* lut_white_index, int* WhiteLength, int* org_coef_r, int* org_coef_g, int* org_coef_b,
         double* Red_Lum_Target, double* Green_Lum_Target, double* Blue_Lum_Target, int* gamma_bitdepth_max);

        /// <summary>
        /// 色温补偿接口 DLL(可用于补偿和校正)
        /// 对非线区域使用两条补偿曲线进行拟合,提升低灰区的低色温效果
        /// </summary>
        /// <param name="LUT_INDEX">非线起始位,[2]中存储获取非线点个数</param>
        /// <param name="RedData">校正时R的亮度值</param>
        /// <param name="GreenData">   "   G的亮度值</param>
        /// <param name="BlueData">    "   B的亮度值</param>
        /// <param name="DataLength"> 校正值的长度</param>
        /// <param name="FullRange">  全灰校正使能(1:使能;否则选用定制Range)</param>
        /// <param name="CustomCaliRange">定制Range功能</param>
        /// <param name="CaliRangeSet">定制Range设定(通过UserDefinedRange指定)</param>
        /// <param name="CustomColorCoordinate">定制色坐标</param>
        /// <param name="ColorCoordinateSet">定制色坐标结果</param>
        /// <param name="AllowedErrorTemperature">色温偏差</param>
        /// <param name="CaliStep">校正步长设值</param>
        /// <param name="WhiteData">目标2nit校正结果u,v,y</param>
        /// <param name="Coef_Cali_Red">输出校正R系数</param>
        /// <param name="Coef_Cali_Green">   "   G    "  </param>
        /// <param name="Coef_Cali_Blue">   "   B    "  </param>
        /// <param name="Red_Lum_Target">目标亮度值R</param>
        /// <param name="Green_Lum_Target">   "   G </param>
        /// <param name="Blue_Lum_Target">   "   B </param>
        /// <param name="CaliLength">校正长度[前线点+后线点]</param>
        /// <param name="Cali_Num">校正通道数：3:RGB,1:W</param>
        /// <param name="CaliLUTSubSecMagBits">当为16bit时，该值为16</param>
        /// <param name="Coef_Cali_Red22bit">   "   R(补偿上限功能)</param>
        /// <param name="Coef_Cali_Green22bit">   "   G(补偿上限功能)</param>
        /// <param name="Coef_Cali_Blue22bit">   "   B(补偿上限功能)</param>
        [DllImport("LLC0201.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public unsafe static extern void LLC_ColTemCom(int* nGray, int* LUT_INDEX, double* RedData, double* GreenData, double* BlueData, int DataLength, int FullRange,
            int CustomCaliRange, int CaliRangeSet, int CustomColorCoordinate, double[] ColorCoordinateSet, int AllowedErrorTemperature, double CaliStep, double* WhiteData,
            int* Coef_Cali_Red, int* Coef_Cali_Green, int* Coef_Cali_Blue, 
            int* Coef_Cali_Red22bit, int* Coef_Cali_Green22bit, int* Coef_Cali_Blue22bit,  int* CaliLUTSubSecMagBits, 
            double* Red_Lum_Target, double* Green_Lum_Target, double* Blue_Lum_Target, int* CaliLength, int Cali_Num);

        /// <summary>
        /// LLC0201.dll version of the extended LLC_ColTemCom. Compared with the LLC0201SV03.dll
        /// one, it adds min_lum_precision after coupling_enable and org_magbits after
        /// CaliLUTSubSecMagBits. WhiteLength and quantilize_model are ref, so the caller passes an
        /// initialized variable and reads back whatever value the native code leaves there.
        /// ColorCoordinateSet is a managed double array, which the marshaler passes as a pointer to
        /// its elements, so unlike the pointer arguments it needs no fixed block.
        /// </summary>
        [DllImport("LLC0201.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public unsafe static extern int LLC_ColTemCom(int* nGray, int DataLength, int* LUT_INDEX, int LutLength,
            int led_bit_depth, int led_bit_low_available_en, int xbit_shift_en,
            int coupling_enable, double min_lum_precision,
            double* RedData, double* GreenData, double* BlueData, int FullRange, int CustomCaliRange, int CaliRangeSet, int CustomColorCoordinate,
           double[] ColorCoordinateSet, int AllowedErrorTemperature, double CaliStep,
           double* WhiteData, int Cali_Num, int* CaliLength,
           int* lut_white, int* lut_white_index, ref int WhiteLength,
            double* Red_Lum_Target, double* Green_Lum_Target, double* Blue_Lum_Target,
            int* encode_coef_r, int* encode_coef_g, int* encode_coef_b, int* CaliLUTSubSecMagBits, int* org_magbits, int* pwm_lut_r, int* pwm_lut_g, int* pwm_lut_b, ref int quantilize_model,
          int* org_coef_r, int* org_coef_g, int* org_coef_b, int* gamma_bitdepth_max);


        /// <summary>
        /// Builds a skip-gray table in LLC0202.dll from three per-channel double arrays and three
        /// 8-bit coefficient arrays, guided by config_list, with gamma18bit, nGray and the three
        /// rela_xyl arrays as further pointer buffers. config_list is the only argument passed by
        /// value, and since the call returns void, results are read from the buffers.
        /// </summary>
        [DllImport("LLC0202.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public unsafe static extern void GenSkipGrayTable(double* ca410_red, double* ca410_green, double* ca410_blue,
                                                            int* coef8bit_red, int* coef8bit_green, int* coef8bit_blue,
                                                            LLCConfig config_list,
                                                            int* gamma18bit, int* nGray,
                                                            double* rela_xyl_red, double* rela_xyl_green, double* rela_xyl_blue);
    }
}
