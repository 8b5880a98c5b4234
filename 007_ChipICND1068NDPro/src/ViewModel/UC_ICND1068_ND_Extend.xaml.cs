/*
 * Code-behind for a WPF control that loads its XAML, then binds it to a new extend view model.
 */
using System.Windows.Controls;

namespace Chip_ICND1068_ND_Pro.ViewModel
{
    public partial class UC_ICND1068_ND_Extend : UserControl
    {
        public UC_ICND1068_ND_Extend()
        {
            InitializeComponent();
            DataContext = new UC_ICND1068_ND_ExtendViewModel();
        }
    }
}
