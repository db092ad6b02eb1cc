/*
 * A TabControl that collapses its template's ContentPanel once the template is applied.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace EldaNo.Controls
{
    public class GardavoTabControl : TabControl
    {


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            var contentPanel = this.GetTemplateChild("ContentPanel") as UIElement;
            // Templates without ContentPanel are left unchanged.
            if (contentPanel != null) contentPanel.Visibility = Visibility.Collapsed;
        }
    }
}
