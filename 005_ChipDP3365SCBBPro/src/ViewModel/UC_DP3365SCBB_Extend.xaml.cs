/*
 * Hosts the extension settings control and its view model. The control makes a new view model its
 * data context. At construction the view model reads the driver type of the shared receiver card's
 * first module. For type 1 it sets IsExternalResistor and applies the same group 7 bit update as
 * the defaults helper to R, G and B. Gain values become register values through a native function.
 */
namespace Chip_DP3365SCBB_Pro.ViewModel
{
    using System.Runtime.InteropServices;
    using System.Windows.Controls;

    using Nova.PDLayer.Plugins.ChipCommon.Abstracts;
    using Nova.PDLayer.Plugins.ChipCommon.MVVM;
    using Nova.PDLayer.Plugins.ChipCommon;
    using Nova.DMLayer.Object.RegValue;
    using Common.Params;
    using Common.Log;

    #region UC_DP3365SCBB_Extend.xaml 的交互逻辑

    /// <summary>
    /// UC_DP3365SCBB_Extend.xaml 的交互逻辑
    /// </summary>
    public partial class UC_DP3365SCBB_Extend : UserControl
    {
        public UC_DP3365SCBB_Extend()
        {
            InitializeComponent();
            DataContext = new UC_DP3365SCBB_ExtendViewModel();
        }
    }

    #endregion

    public class UC_DP3365SCBB_ExtendViewModel : UC_DP_ExtendViewModel
    {
        private readonly int _driverTypePro = 0;

        /// <summary>
        /// Native call that returns its results through REG08 and REG0F. The chip name is passed as
        /// an ANSI C string.
        /// </summary>
        [DllImport("excel_dll.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int IGAIN_REG_CALCULATION(
            ref int     REG08,
            ref int     REG0F,
            [MarshalAs(UnmanagedType.LPStr)] string CHIP_NAME,
            double  ISET,
            int     CORNER);
        

        public UC_DP3365SCBB_ExtendViewModel()
        {
            // Assumes the shared card exists and has at least one module. The value cannot change
            // after construction.
            _driverTypePro = Nova.DMLayer.Object.CommonConstValue.Instance.ReceiverCardInstance.ConstData.CabinetConstructionInfo.ModuleInfos[0].DriverTypePro;
            // 外挂电阻
            if (_driverTypePro == 1)
            {
                IsExternalResistor = 1;
                if (RegisterList != null)
                {
                    RegisterList[7].B = UIntOperation.SetBitsValue(RegisterList[7].B, 7, 7, 1);
                    RegisterList[7].G = UIntOperation.SetBitsValue(RegisterList[7].G, 7, 7, 1);
                    RegisterList[7].R = UIntOperation.SetBitsValue(RegisterList[7].R, 7, 7, 1);
                }
            }
        }
        
        public override void CallDllToReg(ref int reg08, ref int reg0f, double gaincacl, byte inflectPointLevel)
        {
            try
            {
                // The byte inflection level widens to the int CORNER argument. On any exception
                // only the stack trace is logged and nothing is rethrown.
                IGAIN_REG_CALCULATION(ref reg08, ref reg0f, "DP3365S", gaincacl, inflectPointLevel);
            }
            catch (System.Exception ex)
            {
                LogHelper.WriteLog(new MsgInfo() { Content = "调用德普excel_dll IGAIN_REG_CALCULATION失败, ex = $" + ex.StackTrace });
            }
        }
    }
}
