/*
 * A content control that declares content and root template parts. It stores the root part when
 * its template is applied.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace EldaNo.Controls
{
    [TemplatePart(Name = ContentElement, Type = typeof(ContentControl))]
    [TemplatePart(Name = RootElement, Type = typeof(FrameworkElement))]    
    public class DxEditorGridCell : ContentControl
    {
        public const string ContentElement = "PART_Content";
        public const string RootElement = "PART_Root";
        private FrameworkElement _root;
        
        static DxEditorGridCell()
        {
            // Makes WPF look up the theme style keyed to this type instead of inheriting
            // ContentControl's style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof (DxEditorGridCell), new FrameworkPropertyMetadata(typeof (DxEditorGridCell)));
        }

        public override void OnApplyTemplate()
        {
            // Left null if the template has no element with that name.
            _root = GetTemplateChild(RootElement) as FrameworkElement;

            base.OnApplyTemplate();
        }

    }

}
