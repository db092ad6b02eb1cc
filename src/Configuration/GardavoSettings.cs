/*
 * Holds settings meant for XML serialization: a starting object, a list of tab items, window and
 * title text, branding and style names, and feedback options. The constructor gives every string
 * property a non-null value and starts with an empty tab list, so a new instance serializes
 * without nulls.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace EldaNo.Configuration
{
    [System.Serializable]
    public class GardavoSettings
    {
        public string StartingObject { get; set; }
        public List<TabItem> TabItems { get; set; }

		/// <summary>
		/// Excluded from the XML, so it holds only runtime data and is empty again after
		/// deserialization runs the constructor.
		/// </summary>
		[XmlIgnore]
		public string FileName { get; set; }

        public string Title { get; set; }
        public string WindowTitle { get; set; }

        public string BrandingFile { get; set; }
        public string TopRectStyle { get; set; }
        public string BottomRectStyle { get; set; }
		public string TitleStyle { get; set; }

        public bool IsFeedbackVisible { get; set; }
        public string FeedbackEmail { get; set; }
        public string FeedbackBody { get; set; }
        public string FeedbackSubject { get; set; }

        public GardavoSettings()
        {
            TabItems = new List<TabItem>();
            StartingObject = "";
            FileName = "";
            Title = "";
            WindowTitle = "Gardavo";
            BrandingFile = "";
            TopRectStyle = "";
            BottomRectStyle = "";
            TitleStyle = "";
            IsFeedbackVisible = false;
            FeedbackEmail = "";
            FeedbackBody = "";
            FeedbackSubject = "";
        }
    }
}
