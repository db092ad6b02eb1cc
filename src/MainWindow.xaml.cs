/*
 * Builds the main window from the current pack's settings. On initialization it sets the titles
 * and branding image, calls the pack entry point's OnBeforeLoadTabs, creates a TabItem with a
 * GardavoTabItem header for each configured tab, and applies styles named in the settings.
 * Selecting a tab swaps the page in the Root grid for that header's child control, and every page
 * shares one ScaleTransform, so the zoom slider, the zoom combo and the keyboard shortcuts scale
 * whichever page is shown. Tabs with an Id are indexed in lowercase so SetTabVisible and
 * SelectFlowItem can reach them later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Diagnostics;
using EldaNo.Controls;

namespace EldaNo
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The page now placed in the Root grid; null until the first tab is selected.
        /// </summary>
        Control _activePage = null;
        /// <summary>
        /// One transform is shared by every page, so the zoom level carries over when the user
        /// switches tabs.
        /// </summary>
        ScaleTransform _pageScale = new ScaleTransform();
        /// <summary>
        /// Created in Window_Initialized; SetTabVisible and SelectFlowItem dereference it, so they
        /// must not be called before then.
        /// </summary>
        Dictionary<string, TabItem> _identifiedTabItems = null;
        public MainWindow()
        {
            InitializeComponent();
        }

        private void Window_Initialized(object sender, EventArgs e)
        {
            var app = App.CurrentCast;
            // Identify Specific Tabs
            _identifiedTabItems = new Dictionary<string, TabItem>();
            // Set Title
            this.txtTitle.Text = app.CurrentPack.Settings.Title;
            this.Title = app.CurrentPack.Settings.WindowTitle;


            // Load Branding File
            if (app.CurrentPack.UsingCustomBranding)
            {
                var bmp = new BitmapImage();
                bmp.BeginInit();
                // The branding image is read from the pack URI that GardavoPack checked while
                // loading.
                bmp.StreamSource = Application.GetResourceStream(app.CurrentPack.BrandingUri).Stream;
                bmp.EndInit();
                imgBranding.SetValue(Image.SourceProperty, bmp);
            }

            // Runs before any tab is created, after the titles and branding are set.
            if (App.CurrentCast.CurrentPack.PackEntryPoint != null) App.CurrentCast.CurrentPack.PackEntryPoint.OnBeforeLoadTabs();


            foreach (var tabItem in app.CurrentPack.Settings.TabItems)
            {
                // Create Tab Item
                var item = new TabItem();

                var childItem = new GardavoTabItem();
                childItem.Text = tabItem.Title;
                // NaN means auto size, so the header sizes to its content.
                childItem.Width = double.NaN;
                childItem.Height = double.NaN;
                childItem.TargetControlType = tabItem.TargetType;
                // A theme name with no matching resource gives null and leaves the header without
                // an explicit style.
                childItem.Style = app.Resources[tabItem.Theme] as Style;
                item.Visibility = tabItem.IsVisible ? Visibility.Visible : Visibility.Collapsed;
                item.Header = childItem;
                item.Style = app.Resources["TabItemStyle"] as Style;
                // The template is applied before the item joins the tab control.
                item.ApplyTemplate();

                
                this.gardaVoTabControl.Items.Add(item);


                // Tabs with an empty Id are not indexed; Ids that differ only in case share a key,
                // and only the first such tab is kept.
                if (tabItem.Id != "")
                {
                    if (!_identifiedTabItems.ContainsKey(tabItem.Id.ToLower()))
                    {
                        _identifiedTabItems.Add(tabItem.Id.ToLower(), item);
                    }
                }
                if (tabItem.IsDefault) item.IsSelected = true;
            }

            this.gardaVoTabControl.Style = app.Resources["TabControlStyle"] as Style;


            this.btnFeedBack.Visibility = App.CurrentCast.CurrentPack.Settings.IsFeedbackVisible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;


            // Each optional style is looked up by the name in the settings, and the element keeps
            // its current style when none is found.
            Style uiStyle = app.Resources[App.CurrentCast.CurrentPack.Settings.TopRectStyle] as Style;
            if (uiStyle != null) this.rectTopBand.Style = uiStyle;

            uiStyle = app.Resources[App.CurrentCast.CurrentPack.Settings.BottomRectStyle] as Style;
            if (uiStyle != null) this.rectBottomBand.Style = uiStyle;

            uiStyle = app.Resources[App.CurrentCast.CurrentPack.Settings.TitleStyle] as Style;
            if (uiStyle != null) this.txtTitle.Style = uiStyle;

            CreateShortcuts();
            
            
        }

        void CreateShortcuts()
        {
            // Alt+F sends feedback; Key.Add and Key.Subtract are the numeric keypad plus and
            // minus, used with Ctrl for zoom.
            var feedbackCommand = new RoutedUICommand("Send Feedback", "SendFeedback", typeof(MainWindow), new InputGestureCollection(new InputGesture[] { new KeyGesture(Key.F, ModifierKeys.Alt) }));
            var feedbackBinding = new CommandBinding(feedbackCommand);
            feedbackBinding.Executed += (object sender1, ExecutedRoutedEventArgs e1) =>
                {
                    // The click handlers ignore their sender and arguments, so passing null is
                    // enough.
                    btnFeedBack_MouseLeftButtonUp(null, null);
                    e1.Handled = true;
                };
            this.CommandBindings.Add(feedbackBinding);


            var zoomInCommand = new RoutedUICommand("Zoom In", "ZoomIn", typeof(MainWindow), new InputGestureCollection(new InputGesture[] { new KeyGesture(Key.Add, ModifierKeys.Control) }));
            var zoomInBinding = new CommandBinding(zoomInCommand);
            zoomInBinding.Executed += (object sender1, ExecutedRoutedEventArgs e1) =>
                {
                    btnPlusZoom_Click(null, null);
                    e1.Handled = true;
                };
            this.CommandBindings.Add(zoomInBinding);

            var zoomOutCommand = new RoutedUICommand("Zoom Out", "ZoomOut", typeof(MainWindow), new InputGestureCollection(new InputGesture[] { new KeyGesture(Key.Subtract, ModifierKeys.Control) }));
            var zoomOutBinding = new CommandBinding(zoomOutCommand);
            zoomOutBinding.Executed += (object sender1, ExecutedRoutedEventArgs e1) =>
                {
                    btnMinusZoom_Click(null, null);
                    e1.Handled = true;
                };
            this.CommandBindings.Add(zoomOutBinding);
        }



        /// <summary>
        /// True while a slider change comes from the zoom combo, so slidScaler_ValueChanged does
        /// not turn it into a custom zoom; it starts true, so the first value change is treated the
        /// same way.
        /// </summary>
        bool _comboChangedSlider = true;
        internal void PopupContent(string targetDestination, Window owner)
        {
            PopupContent(targetDestination, owner, false);
        }
        internal void PopupContent(string targetDestination, Window owner, bool isCustomDoc)
        {
            var popup = new PopupDocument();
            // A name without a .xml or .rtf ending gets ".xml" added, so "help" becomes
            // "help.xml", while "notes.RTF" is kept because the test is done on a lowercased copy.
            if (!targetDestination.ToLower().EndsWith(".xml") & !targetDestination.ToLower().EndsWith(".rtf")) targetDestination += ".xml";
            if (isCustomDoc)
                popup.DxPage.Document = "$custom$" + targetDestination;
            else
                popup.DxPage.Document =  targetDestination;
            popup.DxPage.LoadDocument();

            // The window title changes only when the loaded page reports a document title.
            if (!String.IsNullOrEmpty(popup.DxPage.KnownDocumentTitle))
                popup.Title = popup.DxPage.KnownDocumentTitle;

            if (owner == null)
                popup.Owner = this;
            else
                popup.Owner = owner;
            popup.Show();
            popup.Owner = null; // Prevent memory leaks
        }

        /// <summary>
        /// Sets the tab visiblity
        /// </summary>
        public void SetTabVisible(string tabId, bool visible)
        {
            // Normalized the same way as the stored keys; unknown Ids are ignored.
            tabId = tabId.ToLower().Trim();
            if (_identifiedTabItems.ContainsKey(tabId)) _identifiedTabItems[tabId].Visibility = visible ? Visibility.Visible : Visibility.Collapsed;

        }
        private void gardaVoTabControl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // There is no selected item when the tab control is empty or its selection was
            // cleared.
            if (this.gardaVoTabControl.SelectedItem == null) return;
            GardavoTabItem tabItem = ((TabItem)this.gardaVoTabControl.SelectedItem).Header as GardavoTabItem;
            if (tabItem != null)
            {
                // A header already marked selected is the page on show, so nothing is rebuilt.
                if (tabItem.IsSelected) return;

                this.Root.Children.Remove(_activePage);

                if (_activePage != null)
                {
                    // Every header still marked selected is unselected, so only the new tab ends
                    // up selected; this cast relies on every header being a GardavoTabItem, as
                    // Window_Initialized creates them.
                    foreach (var tabItemObject in this.gardaVoTabControl.Items.OfType<TabItem>())
                    {
                        if (((GardavoTabItem)tabItemObject.Header).IsSelected) ((GardavoTabItem)tabItemObject.Header).Unselect();
                    }
                }


                tabItem.Select();
                _activePage = tabItem.ChildControlInstance;

                // The page goes into row 4, spanning both columns, with auto size and the shared
                // zoom transform.
                Grid.SetRow(_activePage, 4);
                Grid.SetColumn(_activePage, 0);
                Grid.SetColumnSpan(_activePage, 2);

                _activePage.Width = Double.NaN;
                _activePage.Height = Double.NaN;
                _activePage.LayoutTransform = _pageScale;


                this.Root.Children.Add(_activePage);
            }
        }

        /// <summary>
        /// Builds a mailto link from the pack settings and opens it with the shell's default mail
        /// handler; subject and body are escaped so spaces and ampersands survive, e.g. "a &amp; b"
        /// becomes "a%20%26%20b".
        /// </summary>
        private void btnFeedBack_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                GardavoPack pac = App.CurrentCast.CurrentPack;
                ProcessStartInfo sInfo = new ProcessStartInfo
                {
                    //Set shell execute to use the default program for each extension
                    UseShellExecute = true,
                    FileName = string.Format("mailto:{0}?subject={1}&body={2}", pac.Settings.FeedbackEmail, Uri.EscapeDataString(pac.Settings.FeedbackSubject), Uri.EscapeDataString(pac.Settings.FeedbackBody)),
                };
                Process.Start(sInfo);
            }
            catch (Exception)
            {
                // Any failure, such as no registered mail handler, ends in a message box and is
                // not rethrown.
                MessageBox.Show("Unable to create email.", "GardaVo Error");
            }

        }

        /// <summary>
        /// Selects the tab first and then searches _activePage, so the tab's page must already be
        /// in place when the search runs; every FlowItem whose Name matches exactly, case included,
        /// is selected.
        /// </summary>
        public void SelectFlowItem(string tabId,string flowItemName)
        {
            tabId = tabId.ToLower().Trim();
            if (_identifiedTabItems.ContainsKey(tabId))
            {
                _identifiedTabItems[tabId].IsSelected = true;
                List<FlowItem> foundFlowItems = _activePage.FindChildControls<FlowItem>();
                foreach (FlowItem flowItem in foundFlowItems)
                {
                    if (flowItem.Name ==flowItemName)
                    {
                        flowItem.Select();
                    }
                }

            }
        }
        private void ZoomReset_Click(object sender, RoutedEventArgs e)
        {
            // Selecting this combo item sends its Tag through ZoomCombo_SelectionChanged to the
            // slider.
            cboiOneZoom.IsSelected = true;
        }

        private void ZoomCombo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Only a single newly selected item is handled.
            if (e.AddedItems.Count == 1)
            {
                var item = e.AddedItems[0] as ComboBoxItem;
                if (item != null)
                {
                    if (item.Tag != null)
                    {
                        double zoom = 0.0;
                        // A Tag that does not parse leaves zoom at 0, and the slider is left
                        // alone; a Tag of "1.5" sets the slider to 1.5, which is 150%.
                        Double.TryParse(item.Tag.ToString(), out zoom);
                        // The flag is raised before the slider moves, so the value handler knows
                        // the change came from the combo.
                        if (zoom != 0) { _comboChangedSlider = true; this.slidScaler.Value = zoom; }
                    }
                }
            }
        }

        private void slidScaler_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            _pageScale.ScaleX = _pageScale.ScaleY = e.NewValue;
            // A combo-driven change only clears the flag and updates the tooltip; a change the
            // user drags in is shown in the custom item, e.g. 0.75 becomes "Custom: 75%" with Tag
            // 0.75, and that item is selected.
            if (_comboChangedSlider)
            {
                _comboChangedSlider = false;
                slidScaler.ToolTip = String.Format("{0}%", slidScaler.Value * 100);
            }
            else
            {
                this.cboiCustomZoom.Content = String.Format("Custom: {0}%", e.NewValue * 100);
                this.cboiCustomZoom.Tag = e.NewValue;
                cboiCustomZoom.IsSelected = true;

                slidScaler.ToolTip = ((e.NewValue * 100).ToString() + "%");
            }
        }

        private void btnPlusZoom_Click(object sender, RoutedEventArgs e)
        {
            // Steps by the slider's LargeChange; the slider keeps the value within its minimum and
            // maximum.
            this.slidScaler.Value += slidScaler.LargeChange;

        }

        private void btnMinusZoom_Click(object sender, RoutedEventArgs e)
        {
            this.slidScaler.Value -= slidScaler.LargeChange;
        }
        public Dictionary<string, List<string>> CustomDocuments = new Dictionary<string, List<string>>();
    }
}
