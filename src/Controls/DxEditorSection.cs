/*
 * A templated section control that exposes a string heading (HeaderText) and an arbitrary UI
 * element as its body (Text) for the type-keyed default style to present. The attributes declare
 * header, content and root parts, but OnApplyTemplate only looks up PART_Root. Neither property
 * has a default value or a change callback, so any layout updates come from template bindings
 * alone.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace EldaNo.Controls
{
    [TemplatePart(Name = "PART_Header", Type = typeof(ContentControl))]
    [TemplatePart(Name = "PART_Content", Type = typeof(ContentControl))]
    [TemplatePart(Name = "PART_Root", Type=typeof(FrameworkElement))]
    public class DxEditorSection : Control
    {
        // ***********************************************************
        //  Constants
        // ***********************************************************
        public const string HeaderElement = "PART_Header";
        public const string ContentElement = "PART_Content";
        public const string RootElement = "PART_Root";
        private FrameworkElement _root = null;

        // ***********************************************************
        //  Properties
        // ***********************************************************
        public static readonly DependencyProperty HeaderTextProperty =
        DependencyProperty.Register("HeaderText", typeof(string), typeof(DxEditorSection));

        /// <summary>
        /// Plain string heading; it is null until set.
        /// </summary>
        public string HeaderText
        {
            get { return (string)GetValue(HeaderTextProperty); }
            set { SetValue(HeaderTextProperty, value); }
        }

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(UIElement), typeof(DxEditorSection));

        /// <summary>
        /// Despite its name this holds a UIElement, not text. A WPF element can have only one
        /// visual parent, so one instance cannot be shown in two sections at once.
        /// </summary>
        public UIElement Text
        {
            get { return (UIElement)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        // ***********************************************************
        //  Constructor
        // ***********************************************************
        static DxEditorSection()
        {
            // Without a style keyed on DxEditorSection the control renders nothing, because it
            // derives from Control.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DxEditorSection),
                        new FrameworkPropertyMetadata(typeof(DxEditorSection)));
        }

        // ***********************************************************
        //  Methods
        // ***********************************************************
        public override void OnApplyTemplate()
        {
            // A missing or non-FrameworkElement root leaves _root null.
            _root = this.GetTemplateChild(RootElement) as FrameworkElement;
          
            base.OnApplyTemplate();
        }
    }
}
