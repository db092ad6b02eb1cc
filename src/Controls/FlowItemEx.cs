/*
 * Declares template part names for a text element, a root, a highlight, a zoom icon and two
 * selection storyboards, and holds fields for the root and the storyboards. Its only code is the
 * static constructor, which routes the default style to this type so the look comes from the theme
 * resources.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System;

namespace EldaNo.Controls
{
    /// <summary>
    /// These attributes tell template authors and designers which named parts to supply; a template
    /// that leaves them out still loads.
    /// </summary>
    [TemplatePart(Name = ZoomIcon, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = Unselected, Type = typeof(Storyboard))]
    [TemplatePart(Name = HighlightElement, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = Selected, Type = typeof(Storyboard))]
    [TemplatePart(Name = TextElement, Type = typeof(string))]
    [TemplatePart(Name = RootElement, Type = typeof(FrameworkElement))]
    public class FlowItemEx : Control
    {
        public const string TextElement = "PART_Text";
        public const string RootElement = "PART_Root";
        public const string HighlightElement = "PART_Highlight";
        public const string ZoomIcon = "PART_Zoom";
        public const string Selected = "PART_StorySelected";
        public const string Unselected = "PART_StoryUnselected";

        /// <summary>
        /// These fields are not set in the code shown; they stay null unless other code assigns
        /// them.
        /// </summary>
        private FrameworkElement _root;
        private Storyboard _selectedStory;
        private Storyboard _unSelectedStory;

        /// <summary>
        /// A static constructor runs once, before the type is first used, so the style key override
        /// applies to every instance.
        /// </summary>
        static FlowItemEx()
        {
            // Creating default Style applied from generic.xaml
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FlowItemEx), new FrameworkPropertyMetadata(typeof(FlowItemEx)));
        }
    }
}
