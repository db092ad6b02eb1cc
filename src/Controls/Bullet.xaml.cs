/*
 * Code-behind whose constructor only loads the control's XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace EldaNo.Controls
{
	public partial class Bullet : UserControl
	{
		public Bullet()
		{
			// Required to initialize variables
			InitializeComponent();

		}
	}
}
