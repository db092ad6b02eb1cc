/*
 * A templated control that carries a Text value and an arbitrary AttachedChild element. The
 * text-change callback and the OnApplyTemplate override have empty bodies, so all visuals come
 * from the default style keyed on this type.
 */
using System.Windows;
using System.Windows.Controls;

namespace EldaNo.Controls
{
    public class HistoryBarItem : System.Windows.Controls.Control
    {
        /// <summary>
        /// Part name constant; no code in this class looks it up.
        /// </summary>
        public const string TextArea = "PART_Text";
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(HistoryBarItem),
                      new PropertyMetadata(
                          new PropertyChangedCallback(HistoryBarItem.OnTextPropertyChanged)));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static void OnTextPropertyChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// A plain CLR property without change notification, so bindings do not see later
        /// assignments.
        /// </summary>
        public UIElement AttachedChild { get; set; }

        static HistoryBarItem()
        {
            FrameworkPropertyMetadata meta = new FrameworkPropertyMetadata(typeof(HistoryBarItem));
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(HistoryBarItem), meta);
        }

        /// <summary>
        /// The body is empty and no template parts are fetched.
        /// </summary>
        public override void OnApplyTemplate()
        {
        }
    }
}
