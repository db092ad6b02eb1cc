/*
 * A templated control that exposes an icon name, a header string and a UIElement body as
 * dependency properties for its control template to display. The static constructor points the
 * default style key at this type, so the look comes from the theme's generic resources, and
 * OnApplyTemplate keeps the template's root element once the template exists.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace EldaNo.Controls
{
    [TemplatePart(Name = IconElement, Type = typeof(ContentControl))]
    [TemplatePart(Name = HeaderElement, Type = typeof(ContentControl))]
    [TemplatePart(Name = TextElement, Type = typeof(ContentControl))]
    [TemplatePart(Name = RootElement, Type = typeof(FrameworkElement))]
    public class DxEditorAlert : Control
    {
        /// <summary>
        /// Part names the template must use for its named elements; the TemplatePart attributes
        /// above only advertise them and WPF does not enforce them.
        /// </summary>
        public const string IconElement = "PART_Icon";
        public const string HeaderElement = "PART_Header";
        public const string TextElement = "PART_Text";
        public const string RootElement = "PART_Root";

        /// <summary>
        /// Stays null until a template is applied, and also afterwards if the template has no
        /// PART_Root or that element is not a FrameworkElement.
        /// </summary>
        private FrameworkElement _root = null;
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(string), typeof(DxEditorAlert));

        public string Icon
        {
            get { return (string)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }
        public static readonly DependencyProperty HeaderTextProperty = DependencyProperty.Register("HeaderText", typeof(string), typeof(DxEditorAlert));

        public string HeaderText
        {
            get { return (string)GetValue(HeaderTextProperty); }
            set { SetValue(HeaderTextProperty, value); }
        }

        /// <summary>
        /// Typed as UIElement rather than string, so callers can pass formatted content as the
        /// alert body.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(UIElement), typeof(DxEditorAlert));

        public UIElement Text
        {
            get { return (UIElement)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        static DxEditorAlert()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DxEditorAlert), new FrameworkPropertyMetadata(typeof(DxEditorAlert)));
        }

        public override void OnApplyTemplate()
        {
            // The "as" cast gives null instead of throwing when the part is missing or of another
            // type.
            _root = this.GetTemplateChild(RootElement) as FrameworkElement;
            base.OnApplyTemplate();
        }
    }
}
