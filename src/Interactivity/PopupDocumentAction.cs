/*
 * Trigger action that passes its document name, hosting window and custom flag to the main window
 * for display as popup content.
 */
using System.Windows;
using System.Windows.Interactivity;

namespace EldaNo.Interactivity
{
    public class PopupDocumentAction : TriggerAction<DependencyObject>
    {
        public string Document { get; set; }
        public bool IsCustomDocument { get; set; }

        protected override void Invoke(object o)
        {
            // Does nothing when no document is named or App.CurrentCast is null.
            if (!string.IsNullOrEmpty(this.Document) && App.CurrentCast != null)
            {
                MainWindow parent = (MainWindow)App.CurrentCast.MainWindow;
                parent.PopupContent(this.Document, Window.GetWindow(this), this.IsCustomDocument);
            }
        }

        /// <summary>
        /// Lets code show the popup without a trigger.
        /// </summary>
        public void Popup()
        {
            this.Invoke(null);
        }
    }

}
