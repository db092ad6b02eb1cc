/*
 * A user control exposing an ImageSource dependency property named Image. It turns Space or Enter
 * into a synthetic left-button release, so click handlers also respond to the keyboard.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Automation.Peers;

namespace EldaNo.Controls
{
	public partial class ZoomButton : UserControl
	{
		public ZoomButton()
		{
			// Required to initialize variables
			InitializeComponent();
		}

		public static readonly DependencyProperty ImageProperty = DependencyProperty.Register("Image", typeof(ImageSource), typeof(ZoomButton));

		public ImageSource Image
		{
			get { return (ImageSource)GetValue(ImageProperty); }
			set { SetValue(ImageProperty, value); }
		}

        // Space or Enter raises a left mouse button release, acting as a click
        private void UC_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space || e.Key == Key.Enter)
            {
                // Uses the primary mouse device with timestamp 0; MouseLeftButtonUp handlers on
                // this control receive it as a click.
                var args = new MouseButtonEventArgs(
                    Mouse.PrimaryDevice, 0, MouseButton.Left);
                // RaiseEvent requires the routed event to be set on the arguments first.
                args.RoutedEvent = MouseLeftButtonUpEvent;
                RaiseEvent(args);
            }
        }
	}
}
