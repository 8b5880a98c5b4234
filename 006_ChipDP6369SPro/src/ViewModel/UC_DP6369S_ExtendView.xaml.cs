/*
 * Hosts the DP6369S extend panel, whose control sets a new view model as its DataContext. The view
 * model computes gain registers through a native export. It also exposes a command that passes
 * bad-point data built by CBBParamHepler.GetBadPoint to GetBadPointHelper.
 */
using System;
using GalaSoft.MvvmLight.Command;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using Common.Log;
using Nova.PDLayer.Plugins.ChipCommon;
using Nova.PDLayer.Plugins.ChipCommon.Helper;
using Nova.PDLayer.Plugins.ChipCommon.MVVM;
using Chip_DP6369S_Pro;
namespace Chip_DP6369S_Pro.ViewModel
{
    /// <summary>
    /// UC_DP6369S_ExtendView.xaml 的交互逻辑
    /// </summary>
    public partial class UC_DP6369S_ExtendView : UserControl
    {
        public UC_DP6369S_ExtendView()
        {
            InitializeComponent();
            DataContext = new UC_DP6369S_ExtendViewModel();
        }
    }

    /// <summary>
    /// 拓展界面视图模型类
    /// </summary>
    public class UC_DP6369S_ExtendViewModel : UC_DP_ExtendViewModel
    {
        /// <summary>
        /// Cdecl call with CHIP_NAME marshalled as an ANSI string. REG08 and REG0F are passed by
        /// reference, and the caller below ignores the int result.
        /// </summary>
        [DllImport("excel_dll.dll", CharSet = CharSet.Ansi, EntryPoint = "IGAIN_REG_CALCULATION", CallingConvention = CallingConvention.Cdecl)]
        internal static extern int IGAIN_REG_CALCULATION(ref int REG08, ref int REG0F, [MarshalAs(UnmanagedType.LPStr)]string CHIP_NAME, double ISET, int CORNER);

        /// <summary>
        /// 去亮点按钮
        /// </summary>
        private RelayCommand _removeBadPointBtn;

        private readonly GetBadPointHelper _getBadPointHelper = new GetBadPointHelper();

        /// <summary>
        /// 构造方法
        /// </summary>
        public UC_DP6369S_ExtendViewModel()
        { 
        }

        public override void CallDllToReg(ref int reg08, ref int reg0f, double gaincacl, byte inflectPointLevel)
        {
            try
            {
                // The chip name is fixed to "DP6369S" and the byte inflectPointLevel is widened to
                // int for CORNER. Any exception, including a failure to load the library or find
                // the entry point, is caught and logged with only its stack trace, so the caller
                // sees no error.
                IGAIN_REG_CALCULATION(ref reg08, ref reg0f, "DP6369S", gaincacl, (int)inflectPointLevel);
                LogHelper.WriteLog(new MsgInfo()
                {
                    Content = string.Format("接口CallDllToReg调用的入参ISET为：{0}，CORNER为：{1}", gaincacl, inflectPointLevel),
                    ErrLevel = ErrLevel.Info
                });

                LogHelper.WriteLog(new MsgInfo()
                {
                    Content = string.Format("接口CallDllToReg调用的出参reg08为：{0}，reg0f：{1}", reg08, reg0f),
                    ErrLevel = ErrLevel.Info
                });
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(new MsgInfo()
                {
                    Content = "调用德普excel_dll IGAIN_REG_CALCULATION失败, ex = $" + ex.StackTrace,
                });

            }
        }

        /// <summary>
        /// 下载亮点按钮
        /// </summary>
        public RelayCommand RemoveBadPointBut
        {
            get
            {
                // The command is created on first read and cached. Each execution rebuilds the
                // bad-point registers from _receiverCard and hands them on with a null second
                // argument.
                if (_removeBadPointBtn == null)
                {
                    _removeBadPointBtn = new RelayCommand(() =>
                    {
                        this._getBadPointHelper.OnButtonSetConfig(CBBParamHepler.GetBadPoint(this._receiverCard), null);
                    });
                }

                return _removeBadPointBtn;
            }
        }
    }
}
