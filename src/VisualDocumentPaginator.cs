/*
 * A print paginator for a single DxEditorPage. PageCount comes from the page's own PageCount. Each
 * page request wraps a new PrintDxDocumentPage in a DocumentPage. Content is produced only for
 * page index 0, and only when the page's Content is a ScrollViewer: the children of
 * PrintableContent are moved into a vertical StackPanel. Every other index yields an empty panel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using EldaNo.Controls;

namespace EldaNo
{
    public class VisualDocumentPaginator : DocumentPaginator
    {
        /// <summary>
        /// Must be set before printing; while it is null, PageCount is 0 and GetPage returns null.
        /// </summary>
        public DxEditorPage CurrentPageToPrint;
        private Size _pageSize;


        public override DocumentPage GetPage(int pageNumber)
        {
            if (CurrentPageToPrint == null) return null;

            return new DocumentPage(new PrintDxDocumentPage(CurrentPageToPrint, pageNumber));
        }

        public override bool IsPageCountValid
        {
            // Always reports the count as final, so callers use PageCount without waiting for
            // background pagination.
            get { return true; }
        }

        public override int PageCount
        {
            get
            {
                return (CurrentPageToPrint != null ? CurrentPageToPrint.PageCount : 0);
            }
        }

        public override Size PageSize
        {
            get
            {
                // Only stored and returned; the page visuals built here do not read it.
                return _pageSize;
            }
            set
            {
                _pageSize = value;
            }
        }

        public override IDocumentPaginatorSource Source
        {
            // There is no source document object behind this paginator.
            get { return null; }
        }
    }

    public class PrintDxDocumentPage : UserControl
    {
        public PrintDxDocumentPage(DxEditorPage document, int pageIndex)
        {
            StackPanel spanel = new StackPanel();
            spanel.Orientation = Orientation.Vertical;


            if (pageIndex == 0 && document.Content is ScrollViewer)
            {
                    // The cast throws InvalidCastException when PrintableContent is not a
                    // StackPanel.
                    foreach (UIElement e in ((StackPanel)document.PrintableContent).Children)
                    {
                        spanel.Children.Add(e);
                    }
            }

            this.Content = spanel;
        }

    }
}
