using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Commom.Helper
{
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// Every descendant of the element in the visual tree that is a T, depth first.
        /// </summary>
        public static IList<T> GetVisualChilds<T>(this DependencyObject parent) where T : DependencyObject
        {
            var result = new List<T>();
            var count = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T t)
                {
                    result.Add(t);
                }
                result.AddRange(child.GetVisualChilds<T>());
            }
            return result;
        }
    }
}
