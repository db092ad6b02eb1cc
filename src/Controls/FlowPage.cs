/*
 * A canvas acting as one page of FlowItems that tracks a single selected item and reports each
 * time it is shown. Items call SetSelectedItem as they select themselves. FlowPageHost calls
 * OnPageDisplayed once a fade-in finishes.
 */
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace EldaNo.Controls
{
	public class FlowPage : Canvas
	{
        public event RoutedEventHandler PageFirstDisplayed;
        public event RoutedEventHandler PageDisplayed;

		public FlowItem SelectedItem;

		public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof (string), typeof (FlowPage));

		static FlowPage()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof (FlowPage), new FrameworkPropertyMetadata(typeof (FlowPage)));
		}



		public string Title
		{
			get { return (string) GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}

		public void SetSelectedItem(FlowItem item)
		{
			// The early return for the same item stops a loop, because Select calls back into this
			// method.
			if (SelectedItem == item) return;

			if (SelectedItem != null) SelectedItem.Unselect();
			SelectedItem = item;
			// When the call came from the item's own Select, IsSelected is already true, so Select
			// isn't run twice.
			if (!SelectedItem.IsSelected) SelectedItem.Select();
		}

		public void SetSelectedItem(string itemName)
		{
            // Selects the first FlowItem from FindChildControls whose Name matches; with no match,
            // the current selection is kept.
            var flowItems = this.FindChildControls<FlowItem>();

            foreach (var flowItem in flowItems)
            {
                if (flowItem.Name == itemName)
                {
                    SetSelectedItem(flowItem);
                    break;
                }
            }
		}

        private bool _displayedBefore = false;

        /// <summary>
        /// The first call raises only PageFirstDisplayed; every later call raises only
        /// PageDisplayed.
        /// </summary>
        public void OnPageDisplayed()
        {
            if (!_displayedBefore)
            {
                if (PageFirstDisplayed != null) PageFirstDisplayed(this, new RoutedEventArgs());
                _displayedBefore = true;
            }
            else
            {
                if (PageDisplayed != null) PageDisplayed(this, new RoutedEventArgs());
            }
        }
	}
}
