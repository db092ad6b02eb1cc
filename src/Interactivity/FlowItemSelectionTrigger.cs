/*
 * An interactivity trigger that runs its actions when the FlowItem it is attached to raises
 * ItemSelected or, in Unselected mode, ItemUnSelected. It subscribes when attached, subscribes
 * again whenever Mode changes while attached, and removes the subscription on detach.
 */
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace EldaNo.Interactivity
{
    public class FlowItemSelectionTrigger : System.Windows.Interactivity.TriggerBase<EldaNo.Controls.FlowItem>
    {
        public enum SelectionMode { Selected, Unselected }


        /// <summary>
        /// Setting Mode before the trigger is attached only stores the value; OnAttached subscribes
        /// later using the current Mode.
        /// </summary>
        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register("Mode", typeof(SelectionMode), typeof(FlowItemSelectionTrigger), new UIPropertyMetadata(SelectionMode.Selected, (sender, e) =>
        {
            var cur = sender as FlowItemSelectionTrigger;
            if (cur != null)
                if (cur.AssociatedObject != null)
                    cur.AttachModeEvent();

        }));

        public SelectionMode Mode { get { return (SelectionMode)GetValue(ModeProperty); } set { SetValue(ModeProperty, value); } }

        private void AttachModeEvent()
        {
            // Both events are unsubscribed first, so at most one handler is registered and
            // switching Mode never makes the actions fire twice.
            AssociatedObject.ItemSelected -= AssociatedObject_SelectionChanged;
            AssociatedObject.ItemUnSelected -= AssociatedObject_SelectionChanged;

            if (Mode == SelectionMode.Selected)
                AssociatedObject.ItemSelected += AssociatedObject_SelectionChanged;
            else
                AssociatedObject.ItemUnSelected += AssociatedObject_SelectionChanged;
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            if (AssociatedObject != null)
                this.AttachModeEvent();
        }

        void AssociatedObject_SelectionChanged(object sender, EventArgs e)
        {
            // Actions get null as their parameter; the event arguments are not passed on.
            InvokeActions(null);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (AssociatedObject != null)
            {
                // Both events are removed because either one may be the subscribed one, depending
                // on Mode.
                AssociatedObject.ItemSelected -= AssociatedObject_SelectionChanged;
                AssociatedObject.ItemUnSelected -= AssociatedObject_SelectionChanged;
            }
        }
    }
}
