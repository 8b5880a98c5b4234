/*
 * Code-behind for the extend control: the constructor builds the XAML tree, then attaches a new
 * view model.
 */
using Chip_CFD635_ND_Pro.ExtendProperties;

namespace Chip_CFD635_ND_Pro.ViewModel;

/// <summary>
///     UC_CFD635_ND_Extend.xaml 的交互逻辑
/// </summary>
public partial class UC_CFD635_ND_Extend
{
    public UC_CFD635_ND_Extend()
    {
        InitializeComponent();
        DataContext = new UC_CFD635_ND_ExtendViewModel();
    }
}
