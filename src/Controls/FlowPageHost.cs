/*
 * Hosts a stack of user controls, each containing a FlowPage named LayoutRoot, and shows them as a
 * history bar of HistoryBarItems. AddHistoryItem cross-fades from the last bar entry to the new
 * control and appends an entry for it. Clicking an earlier entry trims the bar after it and fades
 * back to that entry's control. During a fade, both controls sit disabled in a temporary canvas
 * set as Content. When the fade-in completes, the last bar entry becomes Content again, its page's
 * selected item is reselected and the page is notified.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media;

namespace EldaNo.Controls
{
    [TemplatePart(Name = HistoryBarElement, Type = typeof(StackPanel))]
	public class FlowPageHost : ContentControl
	{
        public const string HistoryBarElement = "PART_HistoryBar";

        private StackPanel _itemsPanel;
		private Canvas _zoomCanvas;

		static FlowPageHost()
		{ 
			DefaultStyleKeyProperty.OverrideMetadata(typeof (FlowPageHost), new FrameworkPropertyMetadata(typeof (FlowPageHost)));

		}

        public override void OnApplyTemplate()
        {
            // Without this part, AddHistoryItem does nothing and GetLastItem returns null.
            _itemsPanel = GetTemplateChild(HistoryBarElement) as StackPanel;

            if (Content != null)
            {
                // The initial content becomes the first history entry.
                AddHistoryItem((FrameworkElement) Content);
            }
        }


        public void AddHistoryItem(FrameworkElement userControl)
        {
            // The FlowPage's Title becomes the history bar text.
            var layoutRoot = userControl.FindName("LayoutRoot") as FlowPage;

			if (_itemsPanel != null && layoutRoot != null)
			{
				// GetLastItem is read before AddItem appends the new entry, so the previous entry
				// is the one that fades out.
				ConfigureTransition(GetLastItem(), userControl);
				AddItem(layoutRoot.Title, userControl, "");
			}
        }

		private void ConfigureTransition(UIElement oldControl, UIElement newControl)
		{
			// Fade-out takes 500 ms and fade-in 550 ms, so the fade-in Completed handler runs last
			// and does the cleanup.
			var fadeOut = new DoubleAnimation(0.0, new Duration(new TimeSpan(0, 0, 0, 0, 500)));
			var fadeIn = new DoubleAnimation(1.0, new Duration(new TimeSpan(0, 0, 0, 0, 550)));
			fadeIn.Completed += pageFadeIn_Completed;
			fadeOut.Completed += pageFadeOut_Completed;

			newControl.Opacity = 0.0;
			newControl.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Left);
			newControl.SetValue(VerticalAlignmentProperty, VerticalAlignment.Top);
			newControl.RenderTransform = null;
			// The temporary canvas replaces Content, and both controls are pinned top-left so they
			// overlap during the fade.
			_zoomCanvas = new Canvas();
			Content = _zoomCanvas;
			_zoomCanvas.Children.Add(newControl);
				
			if (oldControl != null)
			{
	            // An element can have only one logical parent, so the old control is removed from
	            // its current panel before joining the canvas.
	            if (((Control) oldControl).Parent != null) ((Panel) ((FrameworkElement) oldControl).Parent).Children.Remove(oldControl);
				oldControl.Opacity = 1.0;
				_zoomCanvas.Children.Add(oldControl);
			    oldControl.RenderTransformOrigin = new Point(0.5, 0.5);

			    // Both controls are disabled for the duration of the transition;
			    // pageFadeIn_Completed re-enables the new one.
			    oldControl.IsEnabled = false;
				oldControl.BeginAnimation(OpacityProperty, fadeOut);
			}

            newControl.IsEnabled = false;
            newControl.BeginAnimation(OpacityProperty, fadeIn);
		}

		void pageFadeOut_Completed(object sender, EventArgs e)
		{
		}

		void pageFadeIn_Completed(object sender, EventArgs e)
		{
			// Clearing the canvas detaches both controls so the last entry can be set as Content
			// again.
			if (_zoomCanvas != null) _zoomCanvas.Children.Clear();
			Content = GetLastItem();

            // Only a UserControl entry is re-enabled and notified, and its FlowPage is taken from
            // its direct Content, not found by the LayoutRoot name.
            if (Content is UserControl)
            {
                var root = Content as FlowPage;

                if (root == null)
                {
                    root = ((UserControl) Content).Content as FlowPage;
                }

                if (root != null)
                {
					if (root.SelectedItem != null) root.SelectedItem.Reselect();
                    root.OnPageDisplayed();
                }

                ((UserControl) Content).IsEnabled = true;
            }
			_zoomCanvas = null;

			// Re-enables the bar that a history click disabled.
			if (_itemsPanel != null) _itemsPanel.IsEnabled = true;
		}

        public void AddItem(string displayText, UIElement control, string style)
        {
            var historyBarItem = new HistoryBarItem();
            // The style is looked up in application resources by key; a missing key yields a null
            // Style, which leaves the default style in use.
            historyBarItem.Style = (Style)Application.Current.Resources[style];
            historyBarItem.Text = displayText;
            historyBarItem.AttachedChild = control;

            if (_itemsPanel != null) _itemsPanel.Children.Add(historyBarItem);

            historyBarItem.MouseLeftButtonUp += historyItem_MouseLeftButtonUp;
        }

        void historyItem_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var hbi = sender as HistoryBarItem;

            // Clicking the entry already shown does nothing.
            if (hbi != null && hbi.AttachedChild != Content)
            {
                // Example: with four entries, clicking the second gives index 2 and removes 2
                // entries, so the clicked entry becomes last and GetLastItem returns its control
                // once the fade-in completes.
                int indexOfSelectedItem = _itemsPanel.Children.IndexOf(hbi) + 1;
                int amountToRemove = _itemsPanel.Children.Count - indexOfSelectedItem;
                _itemsPanel.Children.RemoveRange(indexOfSelectedItem, amountToRemove);
                ConfigureTransition(Content as UIElement, hbi.AttachedChild);

				// Disabling the bar blocks another click from starting an overlapping transition
				// before the fade-in completes.
				if (_itemsPanel != null) _itemsPanel.IsEnabled = false;
            }
        }

        /// <summary>
        /// Returns the control of the last bar entry, which is the page being shown or faded to, or
        /// null when there is no bar or it is empty.
        /// </summary>
        public UIElement GetLastItem()
        {
            if (_itemsPanel == null) return null;

            if (_itemsPanel.Children.Count > 0)
                return ((HistoryBarItem)_itemsPanel.Children[_itemsPanel.Children.Count - 1]).AttachedChild;
            
            return null;
        }
    }
}
