/*
 * Describes one tab: its title, target type, theme, visibility and default flags, and the id of
 * the content it renders. Clone copies each property into a new instance. Because every property
 * is a string or a bool, the copy shares no mutable state with the original. The explicit
 * ICloneable.Clone forwards to it, so callers holding an ICloneable get the same copy.
 */
using System;

namespace EldaNo.Configuration
{
    [System.Serializable]
    public class TabItem : ICloneable
    {
        public bool IsDefault { get; set; }
        public string Title { get; set; }
        public string TargetType { get; set; }
        public string Theme { get; set; }
        public bool IsVisible { get; set; }

        /// <summary>
        /// The ID of this content, rendered when this tab item is selected.
        /// </summary>
        public string Id { get; set; }

        public TabItem()
        {
            Title = "";
            TargetType = "";
            Theme = "";
            IsDefault = false;
            IsVisible = true;
            Id = "";
        }

        public TabItem Clone()
        {
            return new TabItem
            {
                Title = Title,
                TargetType = TargetType,
                Theme = Theme,
                IsDefault = IsDefault,
                IsVisible = IsVisible,
                Id = Id
            };
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
