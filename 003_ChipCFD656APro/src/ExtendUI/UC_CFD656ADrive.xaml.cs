/*
 * WPF user control code-behind that loads its XAML layout, then supplies a binding source.
 */
using System.Windows.Controls;

namespace Chip_CFD656A_Pro.ExtendUI
{
    /// <summary>
    /// UC_CFD656ADrive.xaml 的交互逻辑
    /// </summary>
    public partial class UC_CFD656ADrive : UserControl
    {
        public UC_CFD656ADrive()
        {
            InitializeComponent();
            // Each control instance gets its own new view model, so instances share no binding
            // state.
            DataContext = new UC_CFD656A_ExtendViewModel();
        }
    }
}
