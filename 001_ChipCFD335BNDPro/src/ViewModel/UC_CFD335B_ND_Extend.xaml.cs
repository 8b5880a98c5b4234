/*
 * Code-behind for a user control that loads its XAML and then uses a new
 * UC_CFD335B_ND_ExtendViewModel as its data context.
 */
using Chip_CFD335B_ND_Pro.ExtendProperties;
using System.Windows.Controls;

namespace Chip_CFD335B_ND_Pro.ViewModel
{
    /// <summary>
    /// Interaction logic for UC_CFD335B_ND_Extend.xaml
    /// </summary>
    public partial class UC_CFD335B_ND_Extend : UserControl
    {
        public UC_CFD335B_ND_Extend()
        {
            InitializeComponent();
            DataContext = new UC_CFD335B_ND_ExtendViewModel();
        }
    }
}
