/*
 * Searches a WPF visual tree: FindChildren collects descendants whose type is exactly T,
 * depth-first with each parent before its children, and FindAncestor walks up parents to the
 * nearest T. Both cast the argument to DependencyObject, so any other object throws.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace VisualTreeSearch
{
    internal class VisualTreeFinder
    {
        internal static List<T> FindChildren<T>(object parent) where T : Visual
        {
            var element = (DependencyObject)parent;
            var result = new List<T>();
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                var match = child as T;
                // Exact type test, so subclasses of T are skipped but still searched below.
                if (match != null && match.GetType() == typeof(T))
                {
                    result.Add(match);
                }
                result.AddRange(FindChildren<T>(child));
            }
            return result;
        }

        internal static T FindAncestor<T>(object child) where T : Visual
        {
            var current = (DependencyObject)child;
            // The start node counts itself, and null is returned once the root is passed.
            while (current != null && !(current is T))
            {
                current = VisualTreeHelper.GetParent(current);
            }
            return current as T;
        }
    }
}
