/*
 * Walks the visual tree upward, e.g. from the visual a hit test found to the tree item that holds it.
 */
using System.Windows;

namespace Recreation.CustomControlLibrary.Helper
{
    /// <summary>
    /// 可视化树帮助类
    /// </summary>
    public static class VisualTreeHelper
    {
        /// <summary>
        /// The element itself or its nearest visual ancestor of type T; null when there is none.
        /// </summary>
        public static T GetParent<T>(DependencyObject element) where T : DependencyObject
        {
            while (element != null && !(element is T))
            {
                element = System.Windows.Media.VisualTreeHelper.GetParent(element);
            }
            return element as T;
        }
    }
}
