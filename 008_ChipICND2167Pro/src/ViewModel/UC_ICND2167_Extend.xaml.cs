/*
 * Code-behind for the chip's extended-function view: after the XAML loads, a new
 * UC_ICND2167_ExtendViewModel becomes the data context for its bindings.
 */
namespace Chip_ICND2167_Pro.ViewModel
{
    using System.Windows;
    using System.Windows.Controls;
    using Chip_ICND2167_Pro.ExtendProperties;
    using Nova.DMLayer.Object.ScanBoard;
    using Common.Log;
    using Common.Params;
    using ChipCommon.Helper;

    /// <summary>
    /// 带芯片扩展功能菜单项的View
    /// </summary>
    public partial class UC_ICND2167_Extend : UserControl
    {
        public UC_ICND2167_Extend()
        {
            this.InitializeComponent();

            this.DataContext = new UC_ICND2167_ExtendViewModel();
        }
    }
}
