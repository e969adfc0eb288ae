using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace WelbeBex.Xplat.UI.WPF
{
    /// <summary>
    /// WPF extensions
    /// </summary>
    public static class WPFExtensions
    {
        /// <summary>
        /// Image widths may have been set manually using the Source property and it will not have set ActualWidth
        /// </summary>
        public static float GetWidth(this FrameworkElement view)
        {
            // Before layout ActualWidth is 0, and Width is NaN unless set explicitly. With
            // ActualWidth 0 and Width 120 this returns 120; with Width unset it returns 0.
            var width = view.ActualWidth;
            if (width == 0 && !double.IsNaN(view.Width))
                width = view.Width;
            return (float)width;
        }

        /// <summary>
        /// Image widths may have been set manually using the Source property and it will not have set ActualWidth
        /// </summary>
        public static float GetHeight(this FrameworkElement view)
        {
            // Same fallback as GetWidth: a 0 ActualHeight falls back to an explicit Height, or
            // stays 0 when Height is NaN.
            var height = view.ActualHeight;
            if (height == 0 && !double.IsNaN(view.Height))
                height = view.Height;
            return (float)height;
        }

        /// <summary>
        /// Find the parent
        /// </summary>
        public static FrameworkElement GetParent(this FrameworkElement element)
        {
            // Returns null at the root of the tree. The cast throws if the visual parent is not a
            // FrameworkElement.
            return (FrameworkElement)VisualTreeHelper.GetParent(element);
        }

        /// <summary>
        /// Find the first child element of a given type in the view hierarchy (if no name is specified) or that element with the specified name type
        /// </summary>
        public static TElement FindDescendant<TElement>(this FrameworkElement element, String? name = null)
            where TElement : FrameworkElement
        {
            // The search is depth-first in child order. The name match is exact and
            // case-sensitive, and null is returned when nothing matches.
            var items = element.FindDescendants<TElement>();
            if (String.IsNullOrEmpty(name))
                return items.FirstOrDefault();
            else
            {
                foreach (var item in items)
                    if (item.Name == name)
                        return item;
                return null;
            }
        }

        /// <summary>
        /// Find a list of all descendants of the type
        /// </summary>
        public static List<TElement> FindDescendants<TElement>(this FrameworkElement element) where TElement : FrameworkElement
        {
            var descendants = new List<TElement>();

            // The lambda is declared as null first so it can refer to itself for the recursion.
            Action<FrameworkElement> finder = null;
            finder = (parent) =>
            {
                for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
                {
                    // Visual children that are not FrameworkElements are skipped together with
                    // everything beneath them.
                    var child = VisualTreeHelper.GetChild(parent, i) as FrameworkElement;
                    if (child is TElement)
                        descendants.Add((TElement)child);
                    if (child != null)
                        finder(child);
                }
            };

            // The element itself is never included; nested matches are, parents before their
            // children.
            finder(element);

            return descendants;
        }

        /// <summary>
        /// Put the element in the given row of the grid that holds it
        /// </summary>
        public static void SetRow(this UIElement element, int row)
        {
            // Only stores the attached value, which has an effect only while the parent is a Grid.
            System.Windows.Controls.Grid.SetRow(element, row);
        }

        /// <summary>
        /// Put the element in the given column of the grid that holds it
        /// </summary>
        public static void SetColumn(this UIElement element, int column)
        {
            System.Windows.Controls.Grid.SetColumn(element, column);
        }
    }
}
