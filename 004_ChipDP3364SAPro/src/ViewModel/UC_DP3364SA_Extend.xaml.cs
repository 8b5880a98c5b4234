/*
 * Builds the control's XAML content, then sets a new UC_DP3364SA_ExtendViewModel as its data
 * context for bindings.
 */
using System.Windows.Controls;

namespace Chip_DP3364SA_Pro.ViewModel
{
    /// <summary>
    /// Interaction logic for UC_DP3364SA_Extend.xaml
    /// </summary>
    public partial class UC_DP3364SA_Extend : UserControl
    {
        public UC_DP3364SA_Extend()
        {
            InitializeComponent();
            DataContext = new UC_DP3364SA_ExtendViewModel();
        }
    }
}
