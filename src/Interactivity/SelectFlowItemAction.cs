/*
 * A XAML trigger action that selects a flow item by name. Without a TabId it looks for the nearest
 * FlowPage enclosing the associated object. With a TabId it hands the tab and item names to
 * MainWindow.SelectFlowItem. An empty FlowItemName makes it do nothing.
 */
using System.Windows;
using System.Windows.Interactivity;
using EldaNo.Controls;

namespace EldaNo.Interactivity
{
    public class SelectFlowItemAction : TriggerAction<DependencyObject>
    {
        /// <summary>
        /// The attribute marks the property for an element-picker editor in design tools.
        /// </summary>
        [CustomPropertyValueEditor(CustomPropertyValueEditor.Element)]
        public string FlowItemName { get; set; }
        public string TabId { get; set; }

        protected override void Invoke(object o)
        {
            if (!string.IsNullOrEmpty(FlowItemName))
            {
                if (string.IsNullOrEmpty(TabId))
                {
                    // The walk starts at the associated object itself and climbs the logical
                    // Parent chain. It ends at the first parent that is not a FrameworkElement, so
                    // if no FlowPage is found nothing is selected. The initial cast throws when
                    // the associated object is not a FrameworkElement.
                    for (FrameworkElement ele = (FrameworkElement)AssociatedObject; ele != null; ele = ele.Parent as FrameworkElement)
                    {
                        if (ele as FlowPage != null)
                        {
                            ((FlowPage)ele).SetSelectedItem(FlowItemName);
                            break;
                        }
                    }
                }
                else
                {
                    if (App.CurrentCast != null)
                    {
                        MainWindow win = (MainWindow)App.CurrentCast.MainWindow;
                        win.SelectFlowItem(TabId, FlowItemName);
                    }

                }
            }
        }
    }
}
