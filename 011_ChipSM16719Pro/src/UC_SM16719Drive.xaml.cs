using System.Windows.Controls;
using Chip_SM16719_Pro.ViewModel;

namespace Chip_SM16719_Pro
{
    /// <summary>
    /// The chip's extend page (the capability's ChipChild).
    /// </summary>
    public partial class UC_SM16719Drive : UserControl
    {
        public UC_SM16719Drive()
        {
            InitializeComponent();
            // Each page gets its own view model, so settings are not shared between pages.
            DataContext = new UC_SM16719_ExtendViewModel();
        }
    }
}
