/*
 * Code-behind for a WPF user control that loads its XAML and sets a new
 * UC_MBI5756_ND_ExtendViewModel as its DataContext.
 */
using Chip_MBI5756_ND_Pro.ViewModel;

using System.Windows.Controls;

namespace Chip_MBI5756_ND_Pro.ViewModel
{
    /// <summary>
    /// MBI5756_ND_Extend.xaml
    /// </summary>
    public partial class UC_MBI5756_ND_Extend : UserControl
    {
        public UC_MBI5756_ND_Extend()
        {
            InitializeComponent();
            this.DataContext = new UC_MBI5756_ND_ExtendViewModel();
        }

    }
}
