/*
 * A trigger action that creates the user control named by UserControlType from the current pack's
 * assembly. It hands that control to the nearest FlowPageHost ancestor of the element it is
 * attached to, which fades it in and adds a history entry. The control is created once and reused
 * on later invocations, so its state persists. Nothing happens when UserControlType is empty.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Threading;
using EldaNo.Controls;

namespace EldaNo.Interactivity
{
    public class ZoomFlowPageAction : TriggerAction<DependencyObject>
    {
        public string UserControlType
        {
            get { return (string)GetValue(UserControlTypeProperty); }
            set { SetValue(UserControlTypeProperty, value); }
        }

        public static readonly DependencyProperty UserControlTypeProperty =
            DependencyProperty.Register("UserControlType", typeof(string), typeof(ZoomFlowPageAction),
                                        new UIPropertyMetadata(string.Empty));

        private UserControl _createdControl;

        protected override void Invoke(object o)
        {
            if (!string.IsNullOrEmpty(UserControlType))
            {
                if (_createdControl == null)
                {
                    // Null for an unknown type name or a type that isn't a UserControl; the
                    // invocation then stops, and the next one tries again.
                    _createdControl = App.CurrentCast.CurrentPack.Assembly.CreateInstance(UserControlType) as UserControl;


                    if (_createdControl == null) return;
                }

                // Walks the logical Parent chain; if no FlowPageHost is found, the created control
                // is kept but never shown.
                for (FrameworkElement parent = AssociatedObject as FrameworkElement; parent != null; parent = parent.Parent as FrameworkElement)
                {
                    var host = parent as FlowPageHost;

                    if (host != null)
                    {
                        host.AddHistoryItem(_createdControl);
                        break;
                    }
                }
            }
        }

    }
}
