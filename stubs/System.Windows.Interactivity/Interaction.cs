// Stand-in for System.Windows.Interactivity, the Blend SDK's library, which can't be had here.
// Written from EldaNo's callers: triggers and actions attached to an element through
// Interaction.Triggers in a pack's XAML, with only the members that EldaNo calls.
using System.Collections.Specialized;
using System.Windows.Markup;

namespace System.Windows.Interactivity
{
    public enum CustomPropertyValueEditor
    {
        Element
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class CustomPropertyValueEditorAttribute : Attribute
    {
        public CustomPropertyValueEditorAttribute(CustomPropertyValueEditor customPropertyValueEditor)
        {
            CustomPropertyValueEditor = customPropertyValueEditor;
        }

        public CustomPropertyValueEditor CustomPropertyValueEditor { get; private set; }
    }

    public interface IAttachedObject
    {
        void Attach(DependencyObject dependencyObject);
        void Detach();
    }

    public static class Interaction
    {
        private static readonly DependencyProperty TriggerCollectionProperty =
            DependencyProperty.RegisterAttached("TriggerCollection", typeof(AttachableCollection<TriggerBase>), typeof(Interaction));

        public static AttachableCollection<TriggerBase> GetTriggers(DependencyObject obj)
        {
            var triggers = (AttachableCollection<TriggerBase>)obj.GetValue(TriggerCollectionProperty);
            if (triggers == null)
            {
                triggers = new AttachableCollection<TriggerBase>();
                obj.SetValue(TriggerCollectionProperty, triggers);
                triggers.Attach(obj);
            }
            return triggers;
        }
    }

    /// <summary>
    /// Attaches each item to the collection's element: those it holds when it is attached,
    /// and those added later; an item removed is detached.
    /// </summary>
    public class AttachableCollection<T> : FreezableCollection<T> where T : DependencyObject, IAttachedObject
    {
        private DependencyObject _associatedObject;

        public AttachableCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        public void Attach(DependencyObject dependencyObject)
        {
            _associatedObject = dependencyObject;
            foreach (T item in this)
                item.Attach(dependencyObject);
        }

        public void Detach()
        {
            foreach (T item in this)
                item.Detach();
            _associatedObject = null;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_associatedObject == null) return;
            if (e.OldItems != null)
                foreach (T item in e.OldItems)
                    item.Detach();
            if (e.NewItems != null)
                foreach (T item in e.NewItems)
                    item.Attach(_associatedObject);
        }

        protected override Freezable CreateInstanceCore()
        {
            return new AttachableCollection<T>();
        }
    }

    [ContentProperty("Actions")]
    public abstract class TriggerBase : Freezable, IAttachedObject
    {
        protected TriggerBase()
        {
            Actions = new AttachableCollection<TriggerAction>();
            OnFreezablePropertyChanged(null, Actions);
        }

        public AttachableCollection<TriggerAction> Actions { get; private set; }

        protected DependencyObject AssociatedObject { get; private set; }

        /// <summary>
        /// Unlike the Blend SDK, which throws InvalidOperationException when a trigger already
        /// attached to another element is attached again or when the element's type breaks the
        /// trigger's type constraint, this stub simply reassigns without either check.
        /// </summary>
        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = dependencyObject;
            Actions.Attach(dependencyObject);
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            Actions.Detach();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        /// <summary>
        /// Unlike the Blend SDK, no PreviewInvoke event is raised first, so handlers cannot cancel
        /// the actions.
        /// </summary>
        protected void InvokeActions(object parameter)
        {
            foreach (TriggerAction action in Actions)
                action.CallInvoke(parameter);
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    public abstract class TriggerBase<T> : TriggerBase where T : DependencyObject
    {
        protected new T AssociatedObject
        {
            get { return (T)base.AssociatedObject; }
        }
    }

    public abstract class TriggerAction : Freezable, IAttachedObject
    {
        protected DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = dependencyObject;
        }

        public void Detach()
        {
            AssociatedObject = null;
        }

        /// <summary>
        /// The Blend SDK skips Invoke when the action's IsEnabled is false; this stub has no
        /// IsEnabled and always invokes.
        /// </summary>
        internal void CallInvoke(object parameter)
        {
            Invoke(parameter);
        }

        protected abstract void Invoke(object parameter);

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected new T AssociatedObject
        {
            get { return (T)base.AssociatedObject; }
        }
    }
}
