/*
 * Code-behind for a popup document window that keeps a zoom slider and a zoom combo box in step.
 * Choosing a preset whose Tag parses to a nonzero number moves the slider. Moving the slider any
 * other way selects the "custom" combo item labelled with the percentage. The plus and minus
 * buttons, and Ctrl with the keypad Add or Subtract key, step the slider by LargeChange. The
 * _comboChangedSlider flag tells the slider handler whether a change came from the combo.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using EldaNo.Controls;

namespace EldaNo
{
    /// <summary>
    /// Interaction logic for PopupDocument.xaml
    /// </summary>
    public partial class PopupDocument : Window
    {
        /// <summary>
        /// True means the next slider change came from the combo, so the handler only updates the
        /// tooltip and then clears the flag. Starting true sends the first change down that path.
        /// </summary>
        private bool _comboChangedSlider = true;

        public PopupDocument()
        {
            InitializeComponent();
            CreateShortcuts();
        }

        private void ZoomReset_Click(object sender, RoutedEventArgs e)
        {
            cboiOneZoom.IsSelected = true;
        }

        private void ZoomCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 1)
            {
                ComboBoxItem cmbi = e.AddedItems[0] as ComboBoxItem;
                if (cmbi != null)
                {
                    if (cmbi.Tag != null)
                    {
                        double result;
                        // A failed parse leaves result at 0, so a non-numeric Tag is ignored in
                        // the same way as a Tag of "0".
                        double.TryParse(cmbi.Tag.ToString(), out result);

                        if (result != 0)
                        {
                            // The flag is set before the assignment because the assignment raises
                            // ValueChanged at once, and the handler must not reselect the custom
                            // item over the preset.
                            _comboChangedSlider = true;
                            slidScaler.Value = result;
                        }
                    }
                }
            }
        }

        private void slidScaler_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_comboChangedSlider)
            {
                _comboChangedSlider = false;
                slidScaler.ToolTip = string.Format("{0}%", slidScaler.Value * 100);

            }
            else
            {
                // The slider value is a scale factor: 0.75 gives "Custom: 75%". The Tag keeps the
                // raw factor, so reselecting this item later restores the same zoom through
                // ZoomCombo_SelectionChanged.
                cboiCustomZoom.Content = string.Format("Custom: {0}%", e.NewValue * 100);
                cboiCustomZoom.Tag = e.NewValue;
                cboiCustomZoom.IsSelected = true;
                slidScaler.ToolTip = (e.NewValue * 100).ToString() + "%";
            }
        }

        private void btnPlusZoom_Click(object sender, RoutedEventArgs e)
        {
            // The slider keeps its value within Minimum and Maximum, so repeated clicks stop at
            // the ends.
            slidScaler.Value += slidScaler.LargeChange;
        }

        private void btnMinusZoom_Click(object sender, RoutedEventArgs e)
        {
            slidScaler.Value -= slidScaler.LargeChange;
        }

        /// <summary>
        /// Creates the zoom commands in code with their key gestures attached. Binding each command
        /// on this window makes its gesture active wherever focus is inside the window. Key.Add and
        /// Key.Subtract are the numeric keypad plus and minus keys.
        /// </summary>
        private void CreateShortcuts()
        {

            // -----------------------------------------------
            //  Zoom In Command
            // -----------------------------------------------
            RoutedUICommand command = new RoutedUICommand("Zoom In","ZoomIn",typeof(MainWindow), new InputGestureCollection(new InputGesture[] {
                                            new KeyGesture(Key.Add, ModifierKeys.Control)})
                                         );
            
            CommandBinding cbZoomIn = new CommandBinding(command);
            cbZoomIn.Executed += delegate(object sender1, ExecutedRoutedEventArgs e1)
            {
                // Null arguments are safe here because the button handlers ignore their
                // parameters.
                btnPlusZoom_Click(null, null);
                // Marking the event handled stops the command from routing any further.
                e1.Handled = true;
            };
            this.CommandBindings.Add(cbZoomIn);

            // -----------------------------------------------
            //  Zoom Out Command
            // -----------------------------------------------
            command = new RoutedUICommand("Zoom Out", "ZoomOut", typeof(MainWindow), new InputGestureCollection(new InputGesture[] {
                                            new KeyGesture(Key.Subtract, ModifierKeys.Control)})
                                         );

            CommandBinding cbZoomOut = new CommandBinding( command);
            cbZoomOut.Executed += delegate(object sender1, ExecutedRoutedEventArgs e1)
            {
                btnMinusZoom_Click(null, null);
                e1.Handled = true;
            };
            this.CommandBindings.Add(cbZoomOut);
        }
    }
}
