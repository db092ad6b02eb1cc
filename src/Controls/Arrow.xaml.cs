/*
 * Code-behind for a user control whose whole content is declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace EldaNo.Controls
{
    public partial class Arrow : UserControl
    {
        public Arrow()
        {
            InitializeComponent();
        }
    }
}
