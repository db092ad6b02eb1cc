/*
 * Trigger action that climbs the parent chain from its attached element until one resolves the
 * named DxEditorPage, sets that page's document, then makes it load.
 */
using System.Windows;
using System.Windows.Interactivity;
using EldaNo.Controls;

namespace EldaNo.Interactivity
{
    public class DisplayDocumentAction : TriggerAction<DependencyObject>
    {
        public string Document { get; set; }
        public string DxDocumentControl { get; set; }
        public bool IsCustomDocument { get; set; }

        protected override void Invoke(object o)
        {
            // Walk parent tree to find the document control
            FrameworkElement control = (FrameworkElement)AssociatedObject;
            while (control != null)
            {
                DxEditorPage editorPage = control.FindName(this.DxDocumentControl) as DxEditorPage;
                if (editorPage != null)
                {
                    // Custom documents reach the editor page as the name prefixed with "$custom$".
                    if (this.IsCustomDocument)
                        editorPage.Document = "$custom$" + this.Document;
                    else
                        editorPage.Document = this.Document;

                    editorPage.LoadDocument();
                    return;
                }

                // The search ends silently when no ancestor resolves the name or a parent is not a
                // FrameworkElement.
                control = control.Parent as FrameworkElement;
            }
        }
    }
}
