/*
 * A user control with no code-behind logic; its constructor only loads the XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using EldaNo;

namespace EldaNo.Controls
{
    public partial class LineControl : UserControl
    {
                
        public LineControl()
        {
            InitializeComponent();

            
        }


    }
}
