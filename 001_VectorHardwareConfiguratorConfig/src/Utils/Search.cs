using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Vector.HardwareConfigurator.ConfigurationInterface.Utils
{
    /// <summary>
    /// Finds elements above or below an element in the visual tree; where an element has no visual
    /// neighbours (closed context menus, content elements), the logical tree is used.
    /// </summary>
    public static class Search
    {
        #region Parents

        /// <summary>
        /// Returns the element itself or its nearest ancestor of type T, or null.
        /// </summary>
        public static T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            return FindParent<T>(child, null);
        }

        /// <summary>
        /// Returns the element itself or its nearest ancestor of type T with the given name (any name if null), or null.
        /// </summary>
        public static T FindParent<T>(DependencyObject child, string name) where T : DependencyObject
        {
            for (DependencyObject parent = child; parent != null; parent = GetParent(parent))
            {
                if (parent is T found && (name == null || (parent as FrameworkElement)?.Name == name))
                    return found;
            }
            return null;
        }

        private static DependencyObject GetParent(DependencyObject child)
        {
            if (child == null)
                return null;
            DependencyObject parent = (child is Visual) ? VisualTreeHelper.GetParent(child) : null;
            return parent ?? LogicalTreeHelper.GetParent(child);
        }

        #endregion

        #region Children

        /// <summary>
        /// Returns the first descendant of type T, or null.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent) where T : DependencyObject
        {
            return FindChild<T>(parent, null);
        }

        /// <summary>
        /// Returns the first descendant of type T with the given name (any name if null), or null.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, string name) where T : DependencyObject
        {
            return GetDescendants(parent).OfType<T>()
                .FirstOrDefault(c => name == null || (c as FrameworkElement)?.Name == name);
        }

        /// <summary>
        /// Returns every descendant of type T, nearest first.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject parent) where T : DependencyObject
        {
            return GetDescendants(parent).OfType<T>();
        }

        /// <summary>
        /// Returns the container of the item in the items control or in one of its nested items
        /// controls (tree view items), or null if it is not generated.
        /// </summary>
        public static object FindItemInItemControlTree(ItemsControl itemsControl, object item)
        {
            if (itemsControl == null)
                return null;
            var container = itemsControl.ItemContainerGenerator.ContainerFromItem(item);
            if (container != null)
                return container;
            foreach (var child in itemsControl.Items)
            {
                if (itemsControl.ItemContainerGenerator.ContainerFromItem(child) is ItemsControl childControl
                    && FindItemInItemControlTree(childControl, item) is object found)
                    return found;
            }
            return null;
        }

        private static IEnumerable<DependencyObject> GetDescendants(DependencyObject parent)
        {
            var queue = new Queue<DependencyObject>();
            queue.Enqueue(parent);
            while (queue.Count > 0)
            {
                foreach (var child in GetChildren(queue.Dequeue()))
                {
                    yield return child;
                    queue.Enqueue(child);
                }
            }
        }

        private static IEnumerable<DependencyObject> GetChildren(DependencyObject parent)
        {
            if (parent == null)
                return Enumerable.Empty<DependencyObject>();
            int count = (parent is Visual || parent is System.Windows.Media.Media3D.Visual3D) ? VisualTreeHelper.GetChildrenCount(parent) : 0;
            if (count > 0)
                return Enumerable.Range(0, count).Select(i => VisualTreeHelper.GetChild(parent, i));
            return LogicalTreeHelper.GetChildren(parent).OfType<DependencyObject>();
        }

        #endregion
    }
}
