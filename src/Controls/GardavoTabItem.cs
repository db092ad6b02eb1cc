/*
 * A tab header control that tracks its selected state, plays a storyboard on each change, and
 * lazily builds the page it stands for. Select and Unselect return early when the state already
 * matches, and they animate only when both a storyboard and the root were found.
 * ChildControlInstance creates a control from the current pack's assembly by the type name in
 * TargetControlType and caches it. On failure it returns a fresh error Label each time. The
 * storyboards are looked up with FindResource, not among the template children.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Reflection;
using System.Windows.Controls;

namespace EldaNo.Controls
{
    [TemplatePart(Name = "PART_Root", Type = typeof(FrameworkElement))]
    [TemplatePart(Name = "PART_StorySelected", Type = typeof(Storyboard))]
    [TemplatePart(Name = "PART_StoryUnselected", Type = typeof(Storyboard))]
    public class GardavoTabItem : Control
    {
		#region Template Constants
		public const string PartRoot = "PART_Root";
		public const string PartSelected = "PART_StorySelected";
		public const string PartUnselected = "PART_StoryUnselected";
		#endregion

        #region Private members

		/// <summary>
		/// Root template element; the storyboards are started on it.
		/// </summary>
		private FrameworkElement _root;
        private Storyboard _storyUnselected;
        private Storyboard _storySelected;

        #endregion

		#region Dependency properties

        public static readonly DependencyProperty TextProperty
            = DependencyProperty.Register("Text", typeof(string), typeof(GardavoTabItem), null);
        /// <summary>
        /// The registered name is "TargetControlType", matching the CLR property, not this field's
        /// name.
        /// </summary>
        public static readonly DependencyProperty TargetControlProperty
            = DependencyProperty.Register("TargetControlType", typeof(string), typeof(GardavoTabItem), null);

		#endregion
		#region Constructors

		static GardavoTabItem()
		{
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
				typeof(GardavoTabItem),
				new FrameworkPropertyMetadata(typeof(GardavoTabItem))
				);
		}

		#endregion
		#region Properties

        /// <summary>
        /// Caches the created page; it stays null after a failure, so every later read tries the
        /// creation again.
        /// </summary>
        private Control _childControlInstance;
        public bool IsSelected { get; private set; }
        
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        public string TargetControlType
        {
            get { return (string)GetValue(TargetControlProperty); }
            set { SetValue(TargetControlProperty, value); }
        }
        
        public Control ChildControlInstance
        {
            get
            {
                if (_childControlInstance == null)
                {
                    try
                    {
                        // Assembly.CreateInstance needs the namespace-qualified type name and
                        // returns null when no such type exists. Any exception, including one from
                        // a null pack or a throwing constructor, is swallowed here.
                        _childControlInstance = App.CurrentCast.CurrentPack.Assembly.CreateInstance(TargetControlType) as Control;
                    }
                    catch { }
                }

                // The error Label is new on every call and is not cached, so a caller that places
                // it twice gets two labels.
                if (_childControlInstance == null) return new Label() { Content = "Unable to create control type: " + TargetControlType };


                return _childControlInstance;
            }
        }

		#endregion
		#region Override methods

		public override void OnApplyTemplate() 
        {
            // Clearing IsTabStop keeps keyboard focus from stopping on the tab header.
            this.IsTabStop = false;

            //Get the Root element
            try
            {
                _root = GetTemplateChild(PartRoot) as FrameworkElement;
            }
            catch { }

            // Get the unselected story
            try
            {
                // FindResource throws when the key is absent. The catch leaves the field null, so
                // Select and Unselect then change state without animating.
                _storyUnselected = FindResource(PartUnselected) as Storyboard;
            }
            catch { }

            // Get the selected story
            try
            {
                _storySelected = FindResource(PartSelected) as Storyboard;
            }
            catch { }

            this.ApplyTemplate();
        }

		#endregion
		#region Public methods

        /// <summary>
        /// Repeated calls are no-ops, so the selected storyboard is never restarted while the tab
        /// stays selected.
        /// </summary>
        public void Select()
        {
            if (this.IsSelected) return;

            if (_storySelected != null && _root != null)
                _root.BeginStoryboard(_storySelected);

            // The flag is set even when no animation ran, so the state stays correct for templates
            // without storyboards.
            this.IsSelected = true;
        }

        public void Unselect()
        {
            if (!this.IsSelected) return;

            if (_storyUnselected != null && _root != null)
                _root.BeginStoryboard(_storyUnselected);

            // Unselect mirrors Select: it returns early when not selected and clears the flag
            // whether or not it animated.
            this.IsSelected = false;
        }
		#endregion
    }
}
