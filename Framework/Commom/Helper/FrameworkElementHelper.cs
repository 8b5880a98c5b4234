using System.Windows;
using System.Windows.Controls;

namespace Commom.Helper
{
    public static class FrameworkElementHelper
    {
        /// <summary>
        /// Lets go of a view that is thrown away: takes it out of the control holding it and
        /// drops its data context.
        /// </summary>
        public static void ReleseElement(FrameworkElement element)
        {
            switch (element.Parent)
            {
                case Panel panel:
                    panel.Children.Remove(element);
                    break;
                case ContentControl content:
                    content.Content = null;
                    break;
                case Decorator decorator:
                    decorator.Child = null;
                    break;
            }
            element.DataContext = null;
        }
    }
}
