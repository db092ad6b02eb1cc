using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace EldaNo
{
    internal static class Extensions
    {
        /// <summary>
        /// Collects the descendants of a given type in the visual tree,
        /// following the content of content controls. 
        /// </summary>
        /// <param name="outerDepObj">The element to search below.</param>
        /// <typeparam name="T">The type of the queried items.</typeparam>
        /// <returns>All matching items; matches are not searched further. 
        /// If no matching item can be found, 
        /// an empty list is returned.</returns>
        public static List<T> FindChildControls<T>(this DependencyObject outerDepObj) where T : DependencyObject
        {
            List<T> list = new List<T>();
            if (outerDepObj == null) return list;

            // Content controls are followed through their Content rather than their visual
            // children; content that is not a DependencyObject ends in the null check above.
            if (outerDepObj is ContentControl)
                list.AddRange(FindChildControls<T>((outerDepObj as ContentControl).Content as DependencyObject));
            else
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(outerDepObj); i++)
                {
                    DependencyObject innerObj = VisualTreeHelper.GetChild(outerDepObj, i);
                    // A match is added without searching below it, so matches nested inside a
                    // match are never collected.
                    if (innerObj is T)
                        list.Add(innerObj as T);
                    else
                        list.AddRange(FindChildControls<T>(innerObj));
                }
            }

            return list;
        }
    }
}
