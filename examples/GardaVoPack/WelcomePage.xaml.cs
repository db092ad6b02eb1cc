/*
 * Code-behind for a WPF user control; InitializeComponent loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace GardaVoPack
{
    public partial class WelcomePage : UserControl
    {
        public WelcomePage()
        {
            InitializeComponent();
        }
    }
}
