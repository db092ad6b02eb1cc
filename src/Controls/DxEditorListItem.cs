/*
 * A templated content control with no properties of its own. Its look comes entirely from the
 * default style keyed on its type, and OnApplyTemplate only caches PART_Root.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace EldaNo.Controls
{
    [TemplatePart(Name = "PART_Root", Type=typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_Content", Type = typeof(ContentControl))]
    public class DxEditorListItem : ContentControl
    {
        // ***********************************************************
        //  Constants
        // ***********************************************************
        public const string ContentElement = "PART_Content";
        public const string RootElement = "PART_Root";
        /// <summary>
        /// Stays null when the template has no PART_Root element or that element is not a
        /// FrameworkElement.
        /// </summary>
        private FrameworkElement _root = null;

        // ***********************************************************
        //  Constructor
        // ***********************************************************
        static DxEditorListItem()
        {
            // Tells WPF to look up the default style under this type, so the control is invisible
            // without such a style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DxEditorListItem),
                        new FrameworkPropertyMetadata(typeof(DxEditorListItem)));
        }

        // ***********************************************************
        //  Methods
        // ***********************************************************
        public override void OnApplyTemplate()
        {
            _root = this.GetTemplateChild(RootElement) as FrameworkElement;

            base.OnApplyTemplate();
        }

    }
}
