/*
 * A selectable, template-driven item that plays selection storyboards and shows its zoom icon only
 * when DrillDownInto is non-empty. A click, Space or Enter calls Select, which marks the item,
 * raises ItemSelected, plays its storyboard and tells the nearest FlowPage ancestor. That page
 * then unselects its previous item. Clicking the zoom icon creates the control named by
 * DrillDownInto, caches it and passes it to the nearest FlowPageHost ancestor. The _justZoomed
 * flag stops the same mouse release, which reaches the item after the icon, from also selecting
 * the item.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using EldaNo;
using System.ComponentModel;
using System.Windows.Automation.Peers;

namespace EldaNo.Controls
{
    [TemplatePart(Name = TextElement, Type = typeof(string))]
    [TemplatePart(Name = RootElement, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = HighlightElement, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = ZoomIcon, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = Selected, Type = typeof(Storyboard))]
    [TemplatePart(Name = Unselected, Type = typeof(Storyboard))]
    public class FlowItem : Control
    {
        public const string TextElement = "PART_Text";
        public const string RootElement = "PART_Root";
        public const string HighlightElement = "PART_Highlight";
        public const string ZoomIcon = "PART_Zoom";
        public const string Selected = "PART_StorySelected";
        public const string Unselected = "PART_StoryUnselected";
        private FrameworkElement _root;
        private Storyboard _selectedStory;
        private Storyboard _unSelectedStory;
        public event EventHandler ItemSelected;
        public event EventHandler ItemUnSelected;
        public UserControl ZoomedFlowControl { get; private set; }
        /// <summary>
        /// Changing this value shows or hides the zoom icon through the callback below.
        /// </summary>
        public static readonly DependencyProperty DrillDownIntoProperty = DependencyProperty.Register("DrillDownInto", typeof(string), typeof(FlowItem), new PropertyMetadata(new PropertyChangedCallback(OnDrillDownIntoPropertyChanged)));

        public string DrillDownInto
        {
            get { return (string)GetValue(DrillDownIntoProperty); }
            set { SetValue(DrillDownIntoProperty, value); }
        }

        public static void OnDrillDownIntoPropertyChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            
            var flo = (FlowItem)depObj;
            // Before the template is applied this lookup is null and the check is skipped;
            // OnApplyTemplate repeats the same visibility test for that case.
            var element = flo.GetTemplateChild(ZoomIcon) as FrameworkElement;

            if (element != null)
            {
                if (flo.DrillDownInto == string.Empty || flo.DrillDownInto == null)
                    element.Visibility = Visibility.Collapsed;
                else
                    element.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Defaults to "Summary text."; its change callback does nothing.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(FlowItem), new PropertyMetadata("Summary text.", new PropertyChangedCallback(OnTextPropertyChanged)));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static void OnTextPropertyChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
        }

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(FlowItem), new PropertyMetadata("Title"));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Changed only by Select, Reselect and Unselect.
        /// </summary>
        public bool IsSelected { get; private set; }

        static FlowItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FlowItem), new FrameworkPropertyMetadata(typeof(FlowItem)));

        }

        public override void OnApplyTemplate()
        {
            // Without a root part, no input handlers or storyboards are set up, so the item can't
            // be selected by click or key.
            _root = GetTemplateChild(RootElement) as FrameworkElement;

            if (_root != null)
            {
                // The handlers are attached to the item itself, so a click anywhere in it counts,
                // including clicks that bubble up from the zoom icon.
                MouseLeftButtonUp += root_MouseLeftButtonUp;
                KeyUp += root_KeyUp;

                var zoomIcon = GetTemplateChild(ZoomIcon) as FrameworkElement;

                if (zoomIcon != null)
                {
                    if (DrillDownInto == string.Empty || DrillDownInto == null)
                        zoomIcon.Visibility = Visibility.Collapsed;
                    else
                        zoomIcon.Visibility = Visibility.Visible;

                    zoomIcon.MouseLeftButtonUp += zoom_MouseLeftButtonUp;
                }

                try
                {
                    // The storyboards are resources found by the part-name key, not template
                    // parts. They are skipped in the designer, and a missing resource throws
                    // inside the try, so the field stays null and selection simply plays no
                    // animation.
                    if (!DesignerProperties.GetIsInDesignMode(this)) _selectedStory = FindResource(Selected) as Storyboard;
                    // If Select ran before the template existed, it could not animate, so the
                    // selected look is applied here instead.
                    if (_selectedStory != null && IsSelected) _root.BeginStoryboard(_selectedStory);
                }
                catch
                {
                }

                try
                {
                    if (!DesignerProperties.GetIsInDesignMode(this)) _unSelectedStory = FindResource(Unselected) as Storyboard;
                }
                catch
                {
                }
            }

            ApplyTemplate();
        }

        void root_KeyUp(object sender, KeyEventArgs e)
        {
            // Routes keyboard activation through the click handler; the null arguments are never
            // read there.
            if (e.Key == Key.Space || e.Key == Key.Enter) root_MouseLeftButtonUp(null, null);
        }

        /// <summary>
        /// Set by the zoom icon handler and cleared by the next item click, so the release that
        /// zoomed does not also select.
        /// </summary>
        private bool _justZoomed;

        void root_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!_justZoomed)
                Select();
            else
                _justZoomed = false;
            
        }

        /// <summary>
        /// Does nothing when DrillDownInto is empty. The created control is cached in
        /// ZoomedFlowControl, so later zooms show the same instance with its state kept.
        /// </summary>
        void zoom_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (DrillDownInto != null && DrillDownInto != string.Empty)
            {
                if (ZoomedFlowControl == null)
                {
                    // CreateInstance returns null for an unknown type name, and the cast gives
                    // null for a type that isn't a UserControl; in both cases the zoom is
                    // abandoned and the next click tries again.
                    ZoomedFlowControl = App.CurrentCast.CurrentPack.Assembly.CreateInstance(DrillDownInto) as UserControl;
                    if (ZoomedFlowControl == null) return;
                }

                // The control must contain a FlowPage named LayoutRoot, the same thing
                // FlowPageHost.AddHistoryItem requires before it will show it.
                var root = ZoomedFlowControl.FindName("LayoutRoot") as FlowPage;
                if (root == null) return;

                // Walks the logical Parent chain. If no FlowPageHost is found, _justZoomed stays
                // false and the same release goes on to select the item.
                for (FrameworkElement parent = this; parent != null; parent = parent.Parent as FrameworkElement)
                {
                    var host = parent as FlowPageHost;

                    if (host != null)
                    {
                        host.AddHistoryItem(ZoomedFlowControl);
                        _justZoomed = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Ignored in the designer and when already selected, so repeated clicks don't replay the
        /// storyboard or re-raise ItemSelected.
        /// </summary>
        public void Select()
        {
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            if (IsSelected) return;
            // Set before the page is told, so FlowPage.SetSelectedItem sees the item as selected
            // and doesn't call Select again.
            IsSelected = true;
            if (ItemSelected != null) ItemSelected(this, new EventArgs());
            if (_selectedStory != null && _root != null) _root.BeginStoryboard(_selectedStory);

            // The nearest FlowPage unselects its previous item and records this one.
            for (FrameworkElement parent = this; parent != null; parent = parent.Parent as FrameworkElement)
            {
                if (parent as FlowPage != null)
                {
                    ((FlowPage)parent).SetSelectedItem(this);
                    break;
                }
            }
        }

        /// <summary>
        /// Like Select but without the already-selected guard, so it replays the event and
        /// storyboard; FlowPageHost calls it on a page's selected item after fading that page back
        /// in. The page call then returns early because this item is already its SelectedItem.
        /// </summary>
        public void Reselect()
        {
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            IsSelected = true;
            if (ItemSelected != null) ItemSelected(this, new EventArgs());
            if (_selectedStory != null && _root != null) _root.BeginStoryboard(_selectedStory);

            for (FrameworkElement parent = this; parent != null; parent = parent.Parent as FrameworkElement)
            {
                if (parent as FlowPage != null)
                {
                    ((FlowPage)parent).SetSelectedItem(this);
                    break;
                }
            }
        }

        /// <summary>
        /// No-op when not selected. Unlike Select, it plays the storyboard before raising its
        /// event.
        /// </summary>
        public void Unselect()
        {
            if (!IsSelected) return;
            IsSelected = false;
            if (_unSelectedStory != null && _root != null) _root.BeginStoryboard(_unSelectedStory);
            if (ItemUnSelected != null) ItemUnSelected(this, new EventArgs());
        }
    }
}
