/*
 * A XAML trigger action that forwards Id and Visible to MainWindow.SetTabVisible; it does nothing
 * when Id is empty.
 */
using System.Windows;
using System.Windows.Interactivity;
using EldaNo.Controls;

namespace EldaNo.Interactivity
{
    public class ToggleTabVisiblityAction : TriggerAction<DependencyObject>
    {
        public string Id { get; set; }
        /// <summary>
        /// Defaults to false, so leaving it out of the XAML hides the tab.
        /// </summary>
        public bool Visible { get; set; }

        protected override void Invoke(object o)
        {
            if (!string.IsNullOrEmpty(Id) && App.CurrentCast != null)
            {
                MainWindow win = (MainWindow)App.CurrentCast.MainWindow;
                win.SetTabVisible(Id, Visible);
                
            }
        }
    }
}
