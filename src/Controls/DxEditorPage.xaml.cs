/*
 * Shows a help document inside a WPF user control, picking a loader from the prefix or extension
 * of the Document string. RTF and plain text go into a FlowDocument viewer, XML topics are parsed
 * into a tree of styled WPF elements, ".control" names are created from the current pack assembly,
 * and "$custom$" keys join several XML topics into one panel. Callers set Document and then call
 * LoadDocument, which clears the old content and buttons before dispatching. The XML path runs
 * ProcessDocumentNodes recursively: it hands each known element to an Add* builder, which calls
 * ProcessDocumentNodes again for nested content, and _bulletLevelCount is the shared counter that
 * picks the numbering style for nested ordered lists. Printing moves the displayed elements into a
 * FlowDocument and then reloads the page, because that move leaves the on-screen panel empty.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Xml;
using EldaNo.Interactivity;

namespace EldaNo.Controls
{
    public partial class DxEditorPage : UserControl
    {
        #region << Enums >>

        /// <summary>
        /// Kinds of content the control can show. The Document setter assigns every member except
        /// Html, so an Html value never comes from that setter.
        /// </summary>
        public enum DocumentTypes
        {
            Rtf,
            Text,
            Control,
            Html,
            Xaml,
            Dxml,
            Unknown,
            None,
            CustomBuilt
        }

        #endregion

        #region << Fields and Properties >>

        /// <summary>
        /// Nesting depth used to pick the ordered-list style: 1 gives numbers, 2 upper-case
        /// letters, 3 or more lower-case letters. LoadDocument resets it to 1, and AddList and
        /// AddDefinitionTable raise it around each item's content and then lower it again, never
        /// below 1.
        /// </summary>
        private int _bulletLevelCount = 1;
        /// <summary>
        /// Path of a companion .docx found by LoadDocument, or empty when there is none. The Word
        /// button is shown only while this is non-empty.
        /// </summary>
        private string _wordDoc = string.Empty;
        private string _document;
        /// <summary>
        /// Text of the topic's title element, filled in only by the XML loaders and cleared to ""
        /// at the start of each LoadDocument.
        /// </summary>
        public string KnownDocumentTitle { get; private set; }
        /// <summary>
        /// The FlowDocumentScrollViewer built by LoadTextDocument. Print uses it for RTF and text
        /// documents instead of rebuilding a flow document.
        /// </summary>
        public object PrintableContent { get; private set; }
        /// <summary>
        /// Set only by the Document setter, so it always reflects the most recently assigned string
        /// and not what is currently displayed.
        /// </summary>
        public DocumentTypes DocumentType { get; private set; }

        /// <summary>
        /// Setting this only records and classifies the string; nothing is shown until LoadDocument
        /// is called.
        /// </summary>
        public string Document
        {
            get { return _document; }

            set
            {
                _document = value;

                // A null or empty value is stored as it is and marks the type None, which makes
                // LoadDocument show nothing and hide the Word button.
                if (string.IsNullOrEmpty(value))
                {
                    DocumentType = DocumentTypes.None;
                    return;
                }

                // Leading and trailing whitespace is removed before classifying, so " intro.xml "
                // counts as Dxml.
                _document = value.Trim();

                // The "$custom$" prefix is tested before any extension, so "$custom$guide.xml" is
                // CustomBuilt, not Dxml. Extension tests ignore case, while the prefix test is
                // case-sensitive.
                if (_document.StartsWith("$custom$"))
                    DocumentType = DocumentTypes.CustomBuilt;
                else if (_document.EndsWith(".rtf", StringComparison.OrdinalIgnoreCase))
                    DocumentType = DocumentTypes.Rtf;
                else if (_document.EndsWith(".txt", StringComparison.OrdinalIgnoreCase))
                    DocumentType = DocumentTypes.Text;
                else if (_document.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
                    DocumentType = DocumentTypes.Dxml;
                else if (_document.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
                    DocumentType = DocumentTypes.Xaml;
                else if (_document.EndsWith(".control", StringComparison.OrdinalIgnoreCase))
                    DocumentType = DocumentTypes.Control;
                else
                    DocumentType = DocumentTypes.Unknown;
            }
        }

        /// <summary>
        /// Defaults to true. The change callback collapses the print button, so it also takes no
        /// layout space when hidden.
        /// </summary>
        public static readonly DependencyProperty IsPrintVisibleProperty =
            DependencyProperty.Register("IsPrintVisible", typeof (bool), typeof (DxEditorPage), 
                new UIPropertyMetadata(true, (sender, e) =>
                {
                    var edit = sender as DxEditorPage;
                    if (edit != null)
                    {
                        edit.btnPrint.Visibility = ((bool) e.NewValue ? Visibility.Visible : Visibility.Collapsed);                        
                    }
                }));

        public bool IsPrintVisible
        {
            get { return (bool) GetValue(IsPrintVisibleProperty); }
            set { SetValue(IsPrintVisibleProperty, value); }
        }

        /// <summary>
        /// Defaults to true and works like IsPrintVisible, but for the pop-out button.
        /// </summary>
        public static readonly DependencyProperty IsPopoutVisibleProperty =
            DependencyProperty.Register("IsPopoutVisible", typeof(bool), typeof(DxEditorPage),
                new UIPropertyMetadata(true, (sender, e) =>
                {
                    var edit = sender as DxEditorPage;
                    if (edit != null)
                    {
                        edit.btnPopout.Visibility = ((bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed);
                    }
                }));

        public bool IsPopoutVisible
        {
            get { return (bool)GetValue(IsPopoutVisibleProperty); }
            set { SetValue(IsPopoutVisibleProperty, value); }
        }

        /// <summary>
        /// Defaults to true. Turning it on shows the Word button only if the last LoadDocument
        /// found a companion .docx; turning it off always collapses the button.
        /// </summary>
        public static readonly DependencyProperty IsWordVisibleProperty =
            DependencyProperty.Register("IsWordVisible", typeof(bool), typeof(DxEditorPage),
                new UIPropertyMetadata(true, (sender, e) =>
                {
                    var edit = sender as DxEditorPage;
                    if (edit != null)
                    {
                        if ((bool)e.NewValue)
                        {
                            // Before the first LoadDocument, or when no .docx exists, _wordDoc is
                            // empty, so setting this to true still leaves the button collapsed.
                            if (edit._wordDoc != string.Empty)
                                edit.btnWord.Visibility = Visibility.Visible;
                            else
                                edit.btnWord.Visibility = Visibility.Collapsed;
                        }
                        else
                            edit.btnWord.Visibility = Visibility.Collapsed;
                    }
                }));

        public bool IsWordVisible
        {
            get { return (bool)GetValue(IsWordVisibleProperty); }
            set { SetValue(IsWordVisibleProperty, value); }
        }
        #endregion

        #region << Constructors >>
        public DxEditorPage()
        {
            InitializeComponent();
        }
        #endregion

        #region << DxML parser >>
        /// <summary>
        /// Parses the current Document as an XML topic and appends its title and body to a
        /// container the caller supplies, instead of replacing this control's content.
        /// LoadCustomDocument uses this to stack several topics in one panel. Unlike
        /// LoadXmlDocument, it adds the title only when its text is non-empty. Load errors are
        /// shown in this control's own root area, and nothing is added to the container.
        /// </summary>
        public void AddDocumentContentToContainer(ref IAddChild container)
        {
            Stream s;

            // A loose file under the "content/" folder takes priority. Only when none exists is
            // the document read as an embedded resource of the current pack assembly under
            // "Content/".
            if (File.Exists(Path.Combine("content/", Document.ToString())))
            {
                try
                {
                    s = File.OpenRead(Path.Combine("content/", Document.ToString()));
                }
                catch (Exception exc)
                {
                    DisplayMessage(string.Format("Unable to open file: {0}\n\n{1}",
                        Path.Combine("content/", Document.ToString()), exc.Message));
                    return;
                }
            }
            else
            {
                try
                {
                    s = Application.GetResourceStream(new Uri("/" + App.CurrentCast.CurrentPack.AssemblyName +
                                                              ";component/Content/" + Document,
                        UriKind.Relative)).Stream;
                }
                catch (Exception ex)
                {
                    DisplayMessage(string.Format("Document is missing: {0}\n\n{1}",
                        Path.Combine("content/", Document.ToString()), ex.Message));
                    return;
                }
            }

            using (s)
            {
                XmlDocument _xdoc;
                XmlNode _titleNode;
                _xdoc = new XmlDocument();
                _xdoc.Load(s);

                //bug workaround for proper parsing
                _xdoc.LoadXml(_xdoc.OuterXml.Replace("http://ddue.schemas.microsoft.com/authoring/2003/5", ""));

                // The XPath has no namespace prefix, so it matches only because the namespace was
                // removed from the reloaded XML just above.
                _titleNode = _xdoc.SelectSingleNode("topic/headerInfo/title");
                if (_titleNode != null)
                {
                    if (_titleNode.InnerText != "")
                    {
                        AddTextBlock(_titleNode.InnerText, "Header1", container);
                        KnownDocumentTitle = _titleNode.InnerText;
                    }
                }

                // Introduction children are rendered first and all other children of the document
                // element second, so the introduction always appears at the top whatever its
                // position in the source. Both calls start at section level 1, so top-level
                // sections get the level-2 section style.
                ProcessDocumentNodes(
                    _xdoc.SelectNodes(
                        "topic/topic/developerConceptualDocument/introduction/*|topic/topic/developerHowToDocument/introduction/*"),
                    container, 1);
                ProcessDocumentNodes(
                    _xdoc.SelectNodes(
                        "topic/topic/developerConceptualDocument/*[name() != 'introduction']|topic/topic/developerHowToDocument/*[name() != 'introduction']"),
                    container, 1);
            }
        }

        /// <summary>
        /// Builds the XML topic into a new vertical StackPanel, wraps it in a scrolling viewer, and
        /// makes that viewer the page content. The file-or-resource lookup and the parsing match
        /// AddDocumentContentToContainer, but here the title is added even when its text is empty.
        /// </summary>
        private void LoadXmlDocument()
        {
            Stream s;
            StackPanel _panel = new StackPanel();
            _panel.Orientation = Orientation.Vertical;
            _panel.VerticalAlignment = VerticalAlignment.Top;

            if (File.Exists(Path.Combine("content/", Document.ToString())))
            {
                try
                {
                    s = File.OpenRead(Path.Combine("content/", Document.ToString()));
                }
                catch (Exception exc)
                {
                    DisplayMessage(string.Format("Unable to open file: {0}\n\n{1}",
                        Path.Combine("content/", Document.ToString()), exc.Message));
                    return;
                }
            }
            else
            {
                try
                {
                    s = Application.GetResourceStream(new Uri("/" + App.CurrentCast.CurrentPack.AssemblyName +
                                                              ";component/Content/" + Document,
                        UriKind.Relative)).Stream;
                }
                catch (Exception ex)
                {
                    DisplayMessage(string.Format("Document is missing: {0}\n\n{1}",
                        Path.Combine("content/", Document.ToString()), ex.Message));
                    return;
                }
            }

            using (s)
            {
                XmlDocument _xdoc;
                XmlNode _titleNode;
                _xdoc = new XmlDocument();
                _xdoc.Load(s);

                //bug workaround for proper parsing
                _xdoc.LoadXml(_xdoc.OuterXml.Replace("http://ddue.schemas.microsoft.com/authoring/2003/5", ""));

                _titleNode = _xdoc.SelectSingleNode("topic/headerInfo/title");
                if (_titleNode != null)
                {
                    AddTextBlock(_titleNode.InnerText, "Header1", _panel);
                    KnownDocumentTitle = _titleNode.InnerText;
                }

                ProcessDocumentNodes(
                    _xdoc.SelectNodes(
                        "topic/topic/developerConceptualDocument/introduction/*|topic/topic/developerHowToDocument/introduction/*"),
                    _panel, 1);
                ProcessDocumentNodes(
                    _xdoc.SelectNodes(
                        "topic/topic/developerConceptualDocument/*[name() != 'introduction']|topic/topic/developerHowToDocument/*[name() != 'introduction']"),
                    _panel, 1);
            }

            // Print later expects root.Content to be this ScrollViewer holding the StackPanel, and
            // pulls the panel's children out of it.
            ScrollViewer _sv = new ScrollViewer();
            _sv.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            _sv.Content = _panel;
            root.Content = _sv;
            _sv.ScrollToHome();

            // The Word, pop-out and print buttons are enabled only after a successful parse. Early
            // returns above leave them disabled, as LoadDocument set them.
            btnWord.IsEnabled = true;
            btnPopout.IsEnabled = true;
            btnPrint.IsEnabled = true;
        }

        /// <summary>
        /// Loads an RTF or plain-text file into a FlowDocument shown in a FlowDocumentScrollViewer.
        /// The source lookup is the same: a loose file under "content/" first, then an embedded
        /// resource.
        /// </summary>
        private void LoadTextDocument()
        {
            Stream s;
            StackPanel _panel = new StackPanel();
            _panel.Orientation = Orientation.Vertical;
            _panel.VerticalAlignment = VerticalAlignment.Top;

            if (File.Exists(Path.Combine("content/", Document.ToString())))
            {
                try
                {
                    s = File.OpenRead(Path.Combine("content/", Document.ToString()));
                }
                catch (Exception exc)
                {
                    DisplayMessage(string.Format("Unable to open file: {0}\n\n{1}", Path.Combine("content/", Document.ToString()), exc.Message));
                    return;
                }
            }
            else
            {
                try
                {
                    s = Application.GetResourceStream(new Uri("/" + App.CurrentCast.CurrentPack.AssemblyName + ";component/Content/" + Document, UriKind.Relative)).Stream;
                }
                catch
                {
                    // Unlike the XML loaders, this message does not include the exception text.
                    DisplayMessage("Document is missing: " + Document.ToString());
                    return;
                }
            }

            using (s)
            {
                FlowDocument _doc;
                FlowDocumentScrollViewer _fdsv;
                TextRange _range;

                _doc = new FlowDocument();
                _fdsv = new FlowDocumentScrollViewer();
                _fdsv.Document = _doc;
                // A TextRange covering the whole empty document, so Load replaces its content with
                // the stream's RTF or text. For any other DocumentType the document stays empty.
                _range = new TextRange(_doc.ContentStart, _doc.ContentEnd);
                if(DocumentType == DocumentTypes.Rtf)
                    _range.Load(s, DataFormats.Rtf);
                else if(DocumentType == DocumentTypes.Text)
                    _range.Load(s, DataFormats.Text);                

                root.Content = _fdsv;
                // The handler is attached to the FlowDocument so that Hyperlink.RequestNavigate
                // events bubbling up from links in the loaded RTF reach
                // rtfHyperLink_RequestNavigate.
                _doc.AddHandler(Hyperlink.RequestNavigateEvent, new RequestNavigateEventHandler(rtfHyperLink_RequestNavigate));

                PrintableContent = _fdsv;
            }

            // Only printing is enabled for text documents; the Word and pop-out buttons stay
            // disabled here.
            btnPrint.IsEnabled = true;
        }

        /// <summary>
        /// Clears the previous content, title, buttons and list depth, then shows the current
        /// Document according to its type. The Control branch returns early, so it skips the Word
        /// lookup at the end. Xaml, Html and Unknown load no content but still run the Word lookup.
        /// </summary>
        public void LoadDocument()
        {
            root.Content = null;
            KnownDocumentTitle = "";
            btnPrint.IsEnabled = false;
            btnWord.IsEnabled = false;
            btnPopout.IsEnabled = false;
            _bulletLevelCount = 1;

            if (DocumentType == DocumentTypes.None)
            {
                btnWord.Visibility = Visibility.Collapsed;
                return;
            }
            else if (DocumentType == DocumentTypes.Control)
            {
                ScrollViewer _sv = new ScrollViewer();
                _sv.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                _sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                root.Content = _sv;

                // The type name is the Document lower-cased with ".control" removed, and the
                // lookup ignores case. For example, "Samples.MyView.control" becomes
                // "samples.myview" and still matches a type named Samples.MyView. A missing type,
                // or one that is not a Control, leaves Content null.
                _sv.Content =
                    App.CurrentCast.CurrentPack.Assembly.CreateInstance(
                        Document.ToLower().Replace(".control", ""), true) as Control;

                if (_sv.Content == null)
                    DisplayMessage("Unable to find control: " + Document.ToLower().Replace(".control", ""));
                return;
            }
            else if (DocumentType == DocumentTypes.Rtf || DocumentType == DocumentTypes.Text)
                LoadTextDocument();
            else if (DocumentType == DocumentTypes.Dxml)
                LoadXmlDocument();
            else if (DocumentType == DocumentTypes.CustomBuilt)
                LoadCustomDocument();

            // Try to add word support
            _wordDoc = Path.Combine("content/", Document.ToString() + ".docx");
            if (!File.Exists(_wordDoc))
            {
                _wordDoc = string.Empty;
                btnWord.Visibility = Visibility.Collapsed;
            }
            else
            {
                if (IsWordVisible)
                    btnWord.Visibility = Visibility.Visible;
                else
                    btnWord.Visibility = Visibility.Collapsed;                
            }
        }

        /// <summary>
        /// Looks up the name after "$custom$", lower-cased, in the main window's CustomDocuments
        /// dictionary. Each listed document is added in order to one stacked panel. Entries that do
        /// not classify as Dxml are skipped. An unknown key leaves the page empty, because
        /// LoadDocument has already cleared root.Content.
        /// </summary>
        private void LoadCustomDocument()
        {
            string doc = Document.Replace("$custom$","").ToLower();

            if (App.CurrentCast != null)
            {
                MainWindow main = App.CurrentCast.MainWindow as MainWindow;

                if (main.CustomDocuments.ContainsKey(doc))
                {
                    StackPanel _panel = new StackPanel();
                    _panel.Orientation = Orientation.Vertical;
                    _panel.VerticalAlignment = VerticalAlignment.Top;

                    foreach (string d in main.CustomDocuments[doc])
                    {
                        // A temporary page is used only to classify the name and parse it into
                        // _panel. Its title, list depth and error messages stay with that page, so
                        // a missing entry shows no message here.
                        var page = new DxEditorPage();
                        page.Document = d;
                        if (page.DocumentType == DocumentTypes.Dxml)
                        {
                            IAddChild child = _panel;
                            page.AddDocumentContentToContainer(ref child);
                        }
                    }

                    ScrollViewer _sv = new ScrollViewer();
                    _sv.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                    _sv.Content = _panel;
                    root.Content = _sv;
                    _sv.ScrollToHome();
                    // PrintableContent is not set for custom documents, so Print rebuilds a flow
                    // document from the panel as it does for XML.
                    btnPrint.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Replaces whatever the page shows with the message in Header1 style. The loaders return
        /// right after calling it, so their buttons stay disabled.
        /// </summary>
        private void DisplayMessage(string text)
        {
            StackPanel _panel = new StackPanel();
            AddTextBlock(text, "Header1", _panel);
            root.Content = _panel;
        }

        /// <summary>
        /// Dispatches each element node by its lower-cased name to the matching builder, which
        /// appends to the container. Text, comments and elements with unlisted names are dropped.
        /// sectionLevel only affects sections: each one is styled with its level plus one, so
        /// nesting goes deeper by one per section.
        /// </summary>
        private void ProcessDocumentNodes(XmlNodeList xmlNodeList, IAddChild container, int sectionLevel)
        {
            XmlNode _node;
            string _title;

            foreach (XmlNode node in xmlNodeList)
            {
                if (node.NodeType == XmlNodeType.Element)
                {
                    switch (node.Name.ToLower())
                    {
                        case "para":
                        case "computeroutput":
                        case "quote":
                        case "legacysyntax":
                            AddPara(node, container);
                            break;

                        case "alert":
                            AddAlert(node, container);
                            break;

                        case "procedure":
                        case "section":

                            _node = node.SelectSingleNode("title");
                            _title = "";
                            if (_node != null)
                                _title = _node.InnerText;

                            // The section body is every child except its title, plus the children
                            // of a content element and any sections inside a sections element. The
                            // XPath union returns them in document order.
                            CreateSectionInDocument(_title, node.SelectNodes("*[name() != 'title']|content/*|sections/section"), container, sectionLevel + 1);
                            break;

                        case "table":
                            AddTable(node, container);
                            break;

                        case "list":
                            // List items hold their content directly, while steps keep it under a
                            // content element, so the two cases pass different XPaths to the same
                            // builder.
                            AddList(node, "listItem", "*", container);
                            break;

                        case "definitiontable":
                            AddDefinitionTable(node, "*", container);
                            break;

                        case "steps":
                            AddList(node, "step", "content/*", container);
                            break;

                        case "medialink":
                            #region << Media Link >>
                            if (node.SelectSingleNode("image") != null)
                            {
                                AddImage(
                                    node.SelectSingleNode("image").Attributes["href", "http://www.w3.org/1999/xlink"].Value,
                                    container, "mediaLink");
                            }
                            #endregion
                            break;

                        case "code":
                            // Code blocks are shown as plain text in an alert with a "Code:"
                            // header; any markup inside is reduced to its inner text.
                            AddForcedAlert(node, "code", "Code:", container);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a stacked definition list. Each definedTerm starts a new DxEditorBulletList and
        /// fills its header, and the following definition fills that list's body and adds it to the
        /// panel. A definition with no earlier term uses the unstyled list created before the loop.
        /// With no class attribute the style keys end in "", e.g. "DxEditorListDefinitionList";
        /// class "ordered" gives "DxEditorListDefinitionListordered".
        /// </summary>
        private void AddDefinitionTable(XmlNode node, string itemDefinitionContentXPath, IAddChild container)
        {
            StackPanel _panel = new StackPanel();
            string _bulletClass = node.Attributes.GetNamedItem("class") != null ? node.Attributes.GetNamedItem("class").Value : "";
            int _bulletIndex = 1;

            _panel.Style = Application.Current.Resources["DxEditorListDefinitionList" + _bulletClass] as Style;

            DxEditorBulletList _bulletList = new DxEditorBulletList();

            foreach (XmlNode definitionNode in node.ChildNodes)
            {
                if (definitionNode.NodeType == XmlNodeType.Element)
                {
                    if (definitionNode.Name.ToLower() == "definedterm")
                    {
                        _bulletList = new DxEditorBulletList();
                        _bulletList.Style =
                            Application.Current.Resources[
                                "DxEditorBulletListDefinitionList" + _bulletClass] as Style;
                        _bulletList.DefinitionHeader.Content = new StackPanel();
                        // The defined term is rendered as a paragraph, so its inline links and
                        // breaks work as in normal text.
                        AddPara(definitionNode, (StackPanel) _bulletList.DefinitionHeader.Content);
                    }
                    else if (definitionNode.Name.ToLower() == "definition")
                    {
                        _bulletList.Content = new StackPanel();
                        if (_bulletClass == "ordered")
                        {
                            if (_bulletLevelCount == 1)
                                _bulletList.BulletStyle = DxEditorBulletList.BulletStyles.Numbered;
                            else if (_bulletLevelCount == 2)
                                _bulletList.BulletStyle = DxEditorBulletList.BulletStyles.LetteredUpperCase;
                            else if (_bulletLevelCount >= 3)
                                _bulletList.BulletStyle = DxEditorBulletList.BulletStyles.LetteredLowerCase;
                        }

                        _bulletList.BulletIndex = _bulletIndex;
                        _bulletIndex++;

                        // The depth is raised only while the definition's content is processed, so
                        // a list nested in it picks the next numbering style.
                        _bulletLevelCount++;

                        ProcessDocumentNodes(definitionNode.SelectNodes(itemDefinitionContentXPath),
                                             (StackPanel)_bulletList.Content, 0);

                        if (_bulletLevelCount > 1)
                            _bulletLevelCount--;

                        _panel.Children.Add(_bulletList);
                    }
                }
            }

            container.AddChild(_panel);
        }

        private Image AddImage(string uriString, IAddChild container, string nodeName)
        {
            try
            {
                Image _img = new Image();

                using (Stream s = Application.GetResourceStream(new Uri("/" +
                        App.CurrentCast.CurrentPack.AssemblyName + ";component/Content/" + uriString, UriKind.Relative)).Stream)
                {
                    _img.Source = BitmapDecoder.Create(s, BitmapCreateOptions.None, BitmapCacheOption.Default).Frames[0];
                }

                _img.Stretch = Stretch.None;

                if (container != null)
                    container.AddChild(_img);

                return _img;
            }
            catch (Exception)
            {
                TextBlock _block = new TextBlock();
                _block.Text = "Unable to load image: " + uriString;
                _block.Foreground = Brushes.Red;
                if (container != null)
                    container.AddChild(_block);
                return null;
            }
        }

        /// <summary>
        /// Builds one DxEditorBulletList per item matched by itemsXPath, numbered from 1 in
        /// document order. Without a class attribute the class defaults to "bullet", so the styles
        /// looked up are "DxEditorListbullet" and "DxEditorBulletListbullet". Only class "ordered"
        /// sets a BulletStyle.
        /// </summary>
        private void AddList(XmlNode listNode, string itemsXPath, string itemContentXPath, IAddChild container)
        {
            StackPanel _panel = new StackPanel();
            string _bulletClass = listNode.Attributes.GetNamedItem("class") != null ? listNode.Attributes.GetNamedItem("class").Value : "bullet";
            int _bulletIndex = 1;
            _panel.Style = Application.Current.Resources["DxEditorList" + _bulletClass] as Style;

            DxEditorBulletList _bullet;
            foreach (XmlNode item in listNode.SelectNodes(itemsXPath))
            {
                _bullet = new DxEditorBulletList();
                _bullet.Style = Application.Current.Resources["DxEditorBulletList" + _bulletClass] as Style;
                _bullet.Content = new StackPanel();

                // Worked example: an ordered list at the top level sees depth 1 and is Numbered.
                // While its item content is processed the depth is 2, so an ordered list inside it
                // uses upper-case letters, and one nested again sees 3 and uses lower-case
                // letters.
                if (_bulletClass == "ordered")
                {
                    if (_bulletLevelCount == 1)
                        _bullet.BulletStyle = DxEditorBulletList.BulletStyles.Numbered;
                    else if (_bulletLevelCount == 2)
                        _bullet.BulletStyle = DxEditorBulletList.BulletStyles.LetteredUpperCase;
                    else if (_bulletLevelCount >= 3)
                        _bullet.BulletStyle = DxEditorBulletList.BulletStyles.LetteredLowerCase;
                }

                _bullet.BulletIndex = _bulletIndex;
                _bulletIndex++;

                _bulletLevelCount++;

                // Item content is processed at section level 0, so a section inside a list item
                // gets the level-1 style.
                ProcessDocumentNodes(item.SelectNodes(itemContentXPath), (StackPanel)_bullet.Content, 0);

                if (_bulletLevelCount > 1)
                    _bulletLevelCount--;

                _panel.Children.Add(_bullet);
            }

            container.AddChild(_panel);
        }

        /// <summary>
        /// Builds a Grid whose row 0 holds the header entries, one column each. Each body row then
        /// takes the next grid row, and its entries fill columns from 0. Header entries are
        /// processed as block content, so they may contain paragraphs, lists or alerts.
        /// </summary>
        private void AddTable(XmlNode tableNode, IAddChild container)
        {
            int _col = 0;
            int _row = 0;

            Grid _grid = new Grid();
            _grid.Width = double.NaN;
            _grid.Height = double.NaN; 

            RowDefinition r = new RowDefinition();
            r.Height = new GridLength(0, GridUnitType.Auto);
            _grid.RowDefinitions.Add(r);

            foreach (XmlNode headerItem in tableNode.SelectNodes("tableHeader/row/entry"))
            {
                #region << Setup Column >>
                ColumnDefinition _ccol = new ColumnDefinition();

                //set width
                if (headerItem.Attributes.GetNamedItem("width") != null)
                {
                   string _width = headerItem.Attributes["width"].Value.ToLower().Trim();

                    if (_width == "auto")
                        _ccol.Width = new GridLength(0, GridUnitType.Auto);
                    else if (_width == "*")
                        _ccol.Width = new GridLength(1, GridUnitType.Star);
                    else
                    {
                        double _widthValue;
                        if (double.TryParse(_width, out _widthValue))
                            _ccol.Width = new GridLength(_widthValue, GridUnitType.Pixel);
                    }

                    if (headerItem.Attributes.GetNamedItem("minWidth") != null)
                    {
                        string _minWidth = headerItem.Attributes["minWidth"].Value.Trim();
                        double _minWidthValue;
                        if (double.TryParse(_minWidth, out _minWidthValue))
                            _ccol.MinWidth = _minWidthValue;
                    }

                    if (headerItem.Attributes.GetNamedItem("maxWidth") != null)
                    {
                        string _maxWidth = headerItem.Attributes["maxWidth"].Value.Trim();
                        double _maxWidthValue;
                        if (double.TryParse(_maxWidth, out _maxWidthValue))
                            _ccol.MaxWidth = _maxWidthValue;
                    }
                }
                else
                {
                    // With no width attribute, the first column sizes to its content and later
                    // columns share the remaining space. For example, headers with widths "auto",
                    // "120" and none give Auto, 120 pixels and one star.
                    if (_col == 0)
                        _ccol.Width = new GridLength(0, GridUnitType.Auto);
                    else
                        _ccol.Width = new GridLength(1, GridUnitType.Star);
                }
                _grid.ColumnDefinitions.Add(_ccol);

                //create cell
                DxEditorGridCell _cell = new DxEditorGridCell();

                //check for style
                if (headerItem.Attributes.GetNamedItem("style") != null)
                {
                    string _style = headerItem.Attributes.GetNamedItem("style").Value.Trim();
                    // The style key is "DxEditorGridCell" plus the trimmed attribute; a key with
                    // no matching Style leaves the cell's Style null.
                    _cell.Style = Application.Current.Resources["DxEditorGridCell" + _style] as Style;
                }

                _cell.Content = new StackPanel();
                _grid.Children.Add(_cell);
                Grid.SetColumn(_cell, _col);
                Grid.SetRow(_cell, _row);
                ProcessDocumentNodes(headerItem.ChildNodes, (StackPanel)_cell.Content, 0);

                _col++;
                #endregion
            }

            foreach (XmlNode rowItem in tableNode.SelectNodes("row"))
            {
                
                _col = 0;
                _row++;

                r = new RowDefinition();
                r.Height = new GridLength(0, GridUnitType.Auto);
                _grid.RowDefinitions.Add(r);

                foreach (XmlNode entryItem in rowItem.SelectNodes("entry"))
                {
                    DxEditorGridCell _cell = new DxEditorGridCell();

                    //check for style
                    if (entryItem.Attributes.GetNamedItem("style") != null)
                    {
                        string _style = entryItem.Attributes.GetNamedItem("style").Value.Trim();
                        _cell.Style = Application.Current.Resources["DxEditorGridCell" + _style] as Style;
                    }

                    _cell.Content = new StackPanel();

                    _grid.Children.Add(_cell);
                    Grid.SetColumn(_cell, _col);
                    Grid.SetRow(_cell, _row);

                    //an entry past the header's columns gets a column of its own
                    if (_col >= _grid.ColumnDefinitions.Count)
                        _grid.ColumnDefinitions.Add(new ColumnDefinition());

                    //apply min/max width
                    if (_grid.ColumnDefinitions[_col].MinWidth != 0)
                        _cell.MinWidth = (_grid.ColumnDefinitions[_col].MinWidth);
                    if (_grid.ColumnDefinitions[_col].MaxWidth != 0)
                        _cell.MaxWidth = (_grid.ColumnDefinitions[_col].MaxWidth);

                    ProcessDocumentNodes(entryItem.ChildNodes, (StackPanel)_cell.Content, 0);
                    _col++;
                }
            }
            container.AddChild(_grid);
        }

        /// <summary>
        /// Wraps the node's child blocks in a DxEditorAlert styled by its class attribute, e.g.
        /// class "tip" looks up "DxEditorAlertStyletip". An unknown class falls back to the note
        /// style. With no class attribute the alert keeps its default style. Child content is
        /// processed at section level 1.
        /// </summary>
        private void AddAlert(XmlNode node, IAddChild container)
        {
            DxEditorAlert _alert = new DxEditorAlert();

            if (node.Attributes.GetNamedItem("class") != null)
            {
                string _alertStyle = node.Attributes.GetNamedItem("class").Value;
                if (_alertStyle != null)
                    _alert.Style =
                        Application.Current.Resources["DxEditorAlertStyle" + _alertStyle] as Style;

                if (_alert.Style == null)
                    _alert.Style = Application.Current.Resources["DxEditorAlertStylenote"] as Style;
            }
            _alert.Text = new StackPanel();

            ProcessDocumentNodes(node.ChildNodes, (IAddChild)_alert.Text, 1);

            container.AddChild(_alert);
        }

        /// <summary>
        /// Shows the node's whole inner text in one TextBlock, styled by the resource named
        /// alertStyle, under a fixed header. The alert style uses the same "DxEditorAlertStyle" key
        /// with the note fallback as AddAlert.
        /// </summary>
        private void AddForcedAlert(XmlNode node, string alertStyle, string headerText, IAddChild container)
        {
            DxEditorAlert _alert = new DxEditorAlert();
            _alert.Style = Application.Current.Resources["DxEditorAlertStyle" + alertStyle] as Style;

            if (_alert.Style == null)
                _alert.Style = Application.Current.Resources["DxEditorAlertStylenote"] as Style;

            TextBlock _block = new TextBlock()
            {
                Style = Application.Current.Resources[alertStyle] as Style,
                Text = node.InnerText
            };

            _alert.Text = _block;
            _alert.HeaderText = headerText;

            container.AddChild(_alert);
        }

        /// <summary>
        /// The section style key joins the level number to "DxEditorSectionStyle", e.g. level 2
        /// gives "DxEditorSectionStyle2". Child nodes are processed at the same level, so a section
        /// nested inside gets level 3.
        /// </summary>
        private void CreateSectionInDocument(string title, XmlNodeList nodes, IAddChild container, int sectionLevel)
        {
            DxEditorSection _section = new DxEditorSection();
            _section.Text = new StackPanel();

            _section.HeaderText = title;
            _section.Style = Application.Current.Resources["DxEditorSectionStyle" + sectionLevel.ToString()] as Style;
            ProcessDocumentNodes(nodes, (IAddChild)_section.Text, sectionLevel);

            container.AddChild(_section);
        }

        /// <summary>
        /// The style name "none" skips styling. Any other name is cast directly, so a resource
        /// under that key that is not a Style throws.
        /// </summary>
        private void AddTextBlock(string text, string style, IAddChild parentContainer)
        {
            TextBlock _block = new TextBlock();
            _block.Text = text;
            _block.Width = double.NaN;

            if (style != "none")
                _block.Style = (Style)Application.Current.Resources[style];

            parentContainer.AddChild(_block);
        }

        /// <summary>
        /// Builds one wrapping TextBlock from the node's children, passing each child's own element
        /// name as the style key for its inline. The block's style is keyed by the element name
        /// ("para", "quote" and so on) and falls back to "para" when no Style has that key.
        /// </summary>
        private void AddPara(XmlNode node, IAddChild parentContainer)
        {
            TextBlock _block = new TextBlock();
            _block.TextWrapping = TextWrapping.Wrap;

            foreach (XmlNode _n in node.ChildNodes)
            {
                ProcessParaNode(_n, _n.Name, _block);
            }

            _block.Style = Application.Current.Resources[node.Name] as Style;
            if (_block.Style == null)
                _block.Style = Application.Current.Resources["para"] as Style;

            parentContainer.AddChild(_block);
        }

        /// <summary>
        /// Turns one child of a paragraph into inlines on the TextBlock. Links store their target
        /// in TargetName, which the click handlers read back. Any other element is flattened to a
        /// single Run of its inner text, so markup nested inside it loses its own styling.
        /// </summary>
        private void ProcessParaNode(XmlNode node, string currentStyle, TextBlock parentTextObject)
        {
            if (node.Name.ToLower() == "link")
            {
                #region << Local Link >>
                Hyperlink _link = new Hyperlink(new Run(node.InnerText));
                _link.Style = Application.Current.Resources[currentStyle] as Style;
                _link.Click += localLink_click;
                // The target comes from the xlink href attribute; the link must carry it or the
                // indexer returns null and .Value throws.
                _link.SetValue(Hyperlink.TargetNameProperty,
                               node.Attributes["href", "http://www.w3.org/1999/xlink"].Value);
                parentTextObject.Inlines.Add(_link);
                #endregion
            }
            else if (node.Name.ToLower() == "medialinkinline")
            {
                #region << Media Link >>
                if (node.SelectSingleNode("image") != null)
                {
                    InlineUIContainer _uic = new InlineUIContainer();
                    // AddImage is given no container, so it only returns the image. If the image
                    // fails to load, the inline container gets a null child and nothing visible
                    // appears.
                    _uic.Child =
                        AddImage(node.SelectSingleNode("image").Attributes["href", "http://www.w3.org/1999/xlink"].Value,
                                 null, "mediaLinkInline");
                    parentTextObject.Inlines.Add(_uic);
                }
                #endregion
            }
            else if (node.Name.ToLower() == "externallink")
            {
                #region << Remote Link >>
                string _text = "";
                string _uri = "";

                XmlNode _node = node.SelectSingleNode("linkText");
                if (_node != null)
                    _text = _node.InnerText;

                _node = node.SelectSingleNode("linkUri");
                if (_node != null)
                    _uri = _node.InnerText;

                // If linkText is missing or empty, the URI is shown as the link text.
                if (_text == "")
                    _text = _uri;

                Hyperlink _link = new Hyperlink(new Run(_text));
                _link.Style = Application.Current.Resources[currentStyle] as Style;
                _link.Click += remoteLink_click;
                _link.SetValue(Hyperlink.TargetNameProperty, _uri);

                parentTextObject.Inlines.Add(_link);
                #endregion
            }
            else if (node.Name.ToLower() == "br")
            {
                // A br element becomes a newline Run inside the same TextBlock instead of starting
                // a new block.
                parentTextObject.Inlines.Add(new Run(Environment.NewLine));
            }
            else
            {
                // Significant whitespace nodes between inline elements are skipped and add no Run.
                if (node.NodeType != XmlNodeType.SignificantWhitespace)
                {
                    Run _text = new Run(node.InnerText);
                    _text.Style = Application.Current.Resources[currentStyle] as Style;

                    parentTextObject.Inlines.Add(_text);
                }
            }
        }

        /// <summary>
        /// Opens the linked topic in a popup owned by the window that hosts this control, using the
        /// main window's PopupContent. It does nothing when there is no current cast.
        /// </summary>
        private void localLink_click(object sender, RoutedEventArgs e)
        {
            if (App.CurrentCast != null)
            {
                MainWindow _win = (MainWindow)App.CurrentCast.MainWindow;
                _win.PopupContent(((Hyperlink)sender).TargetName, Window.GetWindow(this));
            }
        }

        /// <summary>
        /// Hands the URI to the shell so the system's default handler opens it. Any failure is
        /// ignored and the click does nothing.
        /// </summary>
        private void remoteLink_click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start(new ProcessStartInfo()
                {
                    FileName = ((Hyperlink)sender).TargetName,
                    UseShellExecute = true
                });
            }
            catch
            { }
        }

        /// <summary>
        /// Links in RTF documents that end in .xml or .rtf and do not begin with "http" are opened
        /// in an in-app popup, using the lower-cased URI. Everything else, including an http URI
        /// ending in .xml, goes to the shell, and failures there are ignored.
        /// </summary>
        private void rtfHyperLink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            string _uri = e.Uri.ToString().ToLower();
            if ((_uri.EndsWith(".xml") || _uri.EndsWith(".rtf")) & !_uri.StartsWith("http"))
            {
                if (App.CurrentCast != null)
                {
                    MainWindow _win = (MainWindow)App.CurrentCast.MainWindow;
                    _win.PopupContent(_uri, Window.GetWindow(this));
                }
            }
            else
            {
                try
                {
                    Process.Start(new ProcessStartInfo()
                    {
                        FileName = e.Uri.ToString(),
                        UseShellExecute = true
                    });
                }
                catch
                { }
            }
        }
        #endregion

        /// <summary>
        /// Returns this same control for any page number.
        /// </summary>
        public UserControl GetPage(int pageNumber)
        {
          return this;
        }

        /// <summary>
        /// A fixed value that does not depend on the loaded document.
        /// </summary>
        public int PageCount
        {
          get { return 3; }
        }

        /// <summary>
        /// For RTF and text, prints the viewer kept in PrintableContent. Otherwise it moves every
        /// top-level element out of the displayed panel into a new FlowDocument, because a WPF
        /// element can have only one parent. For that reason the page must be reloaded after
        /// printing.
        /// </summary>
        public void Print()
        {
            FlowDocumentScrollViewer _doc;

            if (DocumentType == DocumentTypes.Rtf || DocumentType == DocumentTypes.Text)
            {
                if (PrintableContent is FlowDocumentScrollViewer)
                {
                    _doc = PrintableContent as FlowDocumentScrollViewer;
                    _doc.Print();
                }
            }
            else
            {
                _doc = new FlowDocumentScrollViewer();
                _doc.Document = new FlowDocument();

                StackPanel _panel = ((ScrollViewer)root.Content).Content as StackPanel;
                if (_panel != null)
                {
                    while (_panel.Children.Count != 0)
                    {
                        UIElement _element = _panel.Children[0];
                        _panel.Children.Remove(_element);
                        if (_element is DxEditorSection)
                        {
                            // Sections are flattened into flow Sections so their children become
                            // separate blocks, which lets the printed document break pages between
                            // them instead of keeping each whole section as one block.
                            _doc.Document.Blocks.Add(BuildUIContainer((DxEditorSection) _element));
                        }
                        else
                        {
                            _doc.Document.Blocks.Add(new BlockUIContainer(_element));
                        }
                    }

                    try
                    {
                        _doc.Print();
                    }
                    catch (ArgumentException)
                    {
                    }

                    // cheesy, but reload so it is displayed
                    LoadDocument();
                }
            }
        }

        /// <summary>
        /// Recursively detaches each child from the section's panel and wraps it as a flow block
        /// with a 10 left, 5 top and 5 bottom margin; a nested section becomes a Section of its
        /// own. The result holds the now-empty DxEditorSection first, as the header, followed by
        /// the collected child blocks in their original order.
        /// </summary>
        private Section BuildUIContainer(DxEditorSection dxsection)
        {
            Section _section = new Section();

            Panel _panel = (dxsection.Text as Panel);
            List<Block> _containers = new List<Block>();

            while (_panel.Children.Count != 0)
            {
                UIElement _element = _panel.Children[0];
                _panel.Children.Remove(_element);
                Block _uiContainer;
                if (_element is DxEditorSection)
                    _uiContainer = BuildUIContainer((DxEditorSection)_element);
                else
                    _uiContainer = new BlockUIContainer(_element);

                _uiContainer.Margin = new Thickness(10, 5, 0, 5);

                _containers.Add(_uiContainer);
            }

            // The section control is added only after its panel has been emptied, so the header is
            // printed without its content repeated.
            _section.Blocks.Add(new BlockUIContainer(dxsection));
            _section.Blocks.AddRange(_containers);
            return _section;
        }

        private void btnPrint_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.Print();
        }

        private void btnWord_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // _wordDoc is the relative path found by LoadDocument, and it is made absolute before
            // the shell opens it with the default program for .docx files.
            if (File.Exists(_wordDoc))
            {
                ProcessStartInfo info = new ProcessStartInfo();
                FileInfo file = new FileInfo(_wordDoc);
                info.FileName = file.FullName;
                info.UseShellExecute = true;
                Process.Start(info);
            }
        }

        private void btnPopout_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Hands the current Document string to a PopupDocumentAction to show it in a separate
            // popup; this page's own display is not changed.
            PopupDocumentAction popout = new PopupDocumentAction();
            popout.Document = Document;
            popout.Popup();
        }
    }
}
