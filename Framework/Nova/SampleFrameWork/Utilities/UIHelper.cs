using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Nova.SampleFrameWork.Utilities
{
    public static class UIHelper
    {
        /// <summary>
        /// The element of type T under the mouse: the element the mouse is directly over, or the
        /// nearest of its visual parents that is a T; null when there is none.
        /// </summary>
        public static T GetElementUnderMouse<T>() where T : DependencyObject
        {
            var element = Mouse.DirectlyOver as DependencyObject;
            while (element != null && !(element is T))
            {
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }
            return element as T;
        }
    }
}
