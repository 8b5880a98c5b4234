/*
 * Builds the extend user control from its XAML and sets a new UC_ICND2169_ND_ExtendViewModel as
 * its data context.
 */
using System.Windows;
using System.Windows.Controls;

namespace Chip_ICND2169_ND_Pro.ViewModel
{
  /// <summary>
  /// UC_ICND2169_ND_Extend.xaml 的交互逻辑
  /// </summary>
  public partial class UC_ICND2169_ND_Extend : UserControl
  {
    public UC_ICND2169_ND_Extend()
    {
      InitializeComponent();
      DataContext = new UC_ICND2169_ND_ExtendViewModel();
    }
  }
}
