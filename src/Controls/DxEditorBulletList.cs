/*
 * A templated content control draws a list bullet in one of two ways: as a user-drawn template
 * element (PART_Bullet), or as a TextBlock marker (PART_NumberedBullet) that shows BulletIndex as
 * a number or as letters. OnApplyTemplate caches the two parts. A change of style toggles which
 * part is visible and then re-runs the index callback so the marker text follows the new style.
 * Both callbacks tolerate parts that are still null, so properties may be set before the template
 * exists. OnApplyTemplate replays the style callback to bring the parts up to date.
 */
using System.Windows;
using System.Windows.Controls;

namespace EldaNo.Controls
{
    [TemplatePart(Name = "PART_Root", Type=typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_Bullet", Type=typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_DefinitionHeader", Type = typeof(ContentControl))]
    [TemplatePart(Name = "PART_Content", Type = typeof(ContentControl))]
    [TemplatePart(Name = "PART_NumberedBullet", Type = typeof(FrameworkElement))]
    public class DxEditorBulletList : ContentControl
    {

        // ***********************************************************
        //  Enums
        // ***********************************************************
        public enum BulletStyles
        {
            /// <summary>
            /// UserDrawn shows PART_Bullet and collapses PART_NumberedBullet; the other three
            /// styles do the reverse.
            /// </summary>
            UserDrawn,
            Numbered,
            LetteredUpperCase,
            LetteredLowerCase
        }

        // ***********************************************************
        //  Constants
        // ***********************************************************
        private const string Letters = "abcdefghijklmnopqrstuvwxyz";
        /// <summary>
        /// Template part names; only the bullet and numbered-bullet names are looked up in this
        /// class.
        /// </summary>
        public const string RootElement = "PART_Root";
        public const string ContentElement = "PART_Content";
        public const string DefinitionHeaderElement = "PART_DefinitionHeader";
        public const string BulletElement = "PART_Bullet";
        public const string NumberedBulletElement = "PART_NumberedBullet";
        /// <summary>
        /// Cached template parts, which stay null until OnApplyTemplate runs or when the template
        /// lacks them.
        /// </summary>
        private FrameworkElement _bulletElement = null;
        private FrameworkElement _numberElement = null;

        // ***********************************************************
        //  Bullet Style Property
        // ***********************************************************
        public static readonly DependencyProperty BulletStyleProperty =
            DependencyProperty.Register("BulletStyle", typeof(BulletStyles), typeof(DxEditorBulletList),
                      new PropertyMetadata(BulletStyles.UserDrawn,
                          new PropertyChangedCallback(DxEditorBulletList.OnBulletStylePropertyChanged)));

        public BulletStyles BulletStyle
        {
            get { return (BulletStyles)GetValue(BulletStyleProperty); }
            set { SetValue(BulletStyleProperty, value); }
        }

        /// <summary>
        /// Visibility is switched on whichever parts exist. Then the index callback refreshes the
        /// marker text, because switching, for example, from Numbered to LetteredUpperCase changes
        /// the text while BulletIndex stays the same.
        /// </summary>
        public static void OnBulletStylePropertyChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            DxEditorBulletList deb = (DxEditorBulletList)depObj;

            if (deb.BulletStyle == BulletStyles.UserDrawn)
            {
                if (deb._bulletElement != null) deb._bulletElement.Visibility = Visibility.Visible;
                if (deb._numberElement != null) deb._numberElement.Visibility = Visibility.Collapsed;
            }
            else
            {
                if (deb._bulletElement != null) deb._bulletElement.Visibility = Visibility.Collapsed;
                if (deb._numberElement != null) deb._numberElement.Visibility = Visibility.Visible;
            }

            // Default event args are passed because the index callback reads only the current
            // property values.
            DxEditorBulletList.OnBulletIndexPropertyChanged(depObj, default(DependencyPropertyChangedEventArgs));
        }

        // ***********************************************
        //  Bullet Number Property
        // ***********************************************
        public static readonly DependencyProperty BulletIndexProperty =
            DependencyProperty.Register("BulletIndex", typeof(int), typeof(DxEditorBulletList),
                      new PropertyMetadata(1,
                          new PropertyChangedCallback(DxEditorBulletList.OnBulletIndexPropertyChanged)));

        public int BulletIndex
        {
            get { return (int)GetValue(BulletIndexProperty); }
            set { SetValue(BulletIndexProperty, value); }
        }

        public static void OnBulletIndexPropertyChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            DxEditorBulletList deb = (DxEditorBulletList)depObj;
            // An index of 0 is turned into 1. Setting the property re-enters this callback, which
            // renders "1" (or "a"/"A"), so the outer call stops here. Negative values are not
            // caught; ToLetters returns an empty string for them.
            if (deb.BulletIndex == 0) { deb.BulletIndex = 1; return; }
            // Text is written only when the numbered part is a TextBlock; for UserDrawn no text is
            // set.
            if (deb._numberElement != null)
                if (deb._numberElement is TextBlock)
                    if (deb.BulletStyle == BulletStyles.LetteredUpperCase)
                        ((TextBlock)deb._numberElement).Text = ToLetters(deb.BulletIndex).ToUpper();
                    else if (deb.BulletStyle == BulletStyles.LetteredLowerCase)
                        ((TextBlock)deb._numberElement).Text = ToLetters(deb.BulletIndex);
                    else if (deb.BulletStyle == BulletStyles.Numbered)
                        ((TextBlock)deb._numberElement).Text = deb.BulletIndex.ToString();
        }

        // past z the letters go on as aa, ab, ...
        private static string ToLetters(int index)
        {
            string _text = "";
            // Bijective base-26 conversion. For 28: (28-1)%26=1 gives 'b' and index becomes
            // 27/26=1; then (1-1)%26=0 prepends 'a', giving "ab". For 26: 25 gives 'z' and index
            // becomes 25/26=0, so the result is "z".
            for (; index > 0; index = (index - 1) / 26)
                _text = Letters[(index - 1) % 26] + _text;
            return _text;
        }

        // ***********************************************
        //  Definition Header Property
        // ***********************************************
        public static readonly DependencyProperty DefinitionHeaderProperty =
            DependencyProperty.Register("DefinitionHeader", typeof(ContentControl), typeof(DxEditorBulletList));

        /// <summary>
        /// Registered without a default value; the instance constructor assigns a new
        /// ContentControl to each bullet, so a fresh control reads it as non-null.
        /// </summary>
        public ContentControl DefinitionHeader
        {
            get { return (ContentControl)GetValue(DefinitionHeaderProperty); }
            set { SetValue(DefinitionHeaderProperty, value); }
        }

        // ***********************************************************
        //  Constructor
        // ***********************************************************
        static DxEditorBulletList()
        {
            // Makes WPF pick this control's default style, and so its template, from a style keyed
            // on this type.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DxEditorBulletList),
                            new FrameworkPropertyMetadata(typeof(DxEditorBulletList)));
        }

        public DxEditorBulletList()
        {
            this.DefinitionHeader = new ContentControl();
        }

        // ***********************************************************
        //  Methods
        // ***********************************************************
        public override void OnApplyTemplate()
        {
            // Because of the 'as' casts, a part that is missing or of the wrong type leaves the
            // field null.
            _bulletElement = this.GetTemplateChild(BulletElement) as FrameworkElement;
            _numberElement = this.GetTemplateChild(NumberedBulletElement) as FrameworkElement;
            // Replays the style logic so that visibility and marker text reflect values set before
            // the template was applied.
            OnBulletStylePropertyChanged(this, default(DependencyPropertyChangedEventArgs));
            base.OnApplyTemplate();
        }
    }
}
