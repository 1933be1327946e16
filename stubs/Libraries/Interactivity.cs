/*
 * Stands in for System.Windows.Interactivity (Blend SDK): the attached Interaction.Triggers collection,
 * TriggerBase, an EventTrigger that listens to an event of its source (the associated element, or a bound
 * SourceObject) found by name, and TriggerAction<T> with AssociatedObject and Invoke.
 * Triggers and actions are Freezables so bindings inside them see the element's DataContext.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]

namespace System.Windows.Interactivity
{
    public static class Interaction
    {
        // Registered under another name so XAML always goes through GetTriggers and adds to the collection.
        private static readonly DependencyProperty TriggersProperty = DependencyProperty.RegisterAttached(
            "ShadowTriggers", typeof(TriggerCollection), typeof(Interaction), new FrameworkPropertyMetadata(null));

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            var triggers = (TriggerCollection)obj.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection();
                obj.SetValue(TriggersProperty, triggers);
                triggers.Attach(obj);
            }
            return triggers;
        }
    }

    public abstract class AttachableCollection<T> : FreezableCollection<T> where T : Freezable
    {
        protected DependencyObject AssociatedObject { get; private set; }

        protected AttachableCollection()
        {
            ((Collections.Specialized.INotifyCollectionChanged)this).CollectionChanged += (s, e) =>
            {
                if (AssociatedObject == null) return;
                if (e.OldItems != null) foreach (T item in e.OldItems) DetachItem(item);
                if (e.NewItems != null) foreach (T item in e.NewItems) AttachItem(item, AssociatedObject);
            };
        }

        internal void Attach(DependencyObject obj)
        {
            AssociatedObject = obj;
            foreach (T item in this) AttachItem(item, obj);
        }

        protected abstract void AttachItem(T item, DependencyObject obj);
        protected abstract void DetachItem(T item);
    }

    public sealed class TriggerCollection : AttachableCollection<TriggerBase>
    {
        protected override void AttachItem(TriggerBase item, DependencyObject obj) => item.Attach(obj);
        protected override void DetachItem(TriggerBase item) => item.Detach();
        protected override Freezable CreateInstanceCore() => new TriggerCollection();
    }

    public sealed class TriggerActionCollection : AttachableCollection<TriggerAction>
    {
        protected override void AttachItem(TriggerAction item, DependencyObject obj) => item.Attach(obj);
        protected override void DetachItem(TriggerAction item) => item.Attach(null);
        protected override Freezable CreateInstanceCore() => new TriggerActionCollection();
    }

    [ContentProperty("Actions")]
    public abstract class TriggerBase : System.Windows.Media.Animation.Animatable
    {
        // A dependency property, so the actions share the trigger's inheritance context (DataContext).
        private static readonly DependencyPropertyKey ActionsPropertyKey = DependencyProperty.RegisterReadOnly(
            "Actions", typeof(TriggerActionCollection), typeof(TriggerBase), new PropertyMetadata(null));

        protected TriggerBase() => SetValue(ActionsPropertyKey, new TriggerActionCollection());

        public TriggerActionCollection Actions => (TriggerActionCollection)GetValue(ActionsPropertyKey.DependencyProperty);

        protected DependencyObject AssociatedObject { get; private set; }

        /// <summary>
        /// Blend's TriggerBase throws when a trigger already attached to one element is attached to
        /// another. Here AssociatedObject is simply replaced.
        /// </summary>
        internal void Attach(DependencyObject obj)
        {
            AssociatedObject = obj;
            Actions.Attach(obj);
            OnAttached();
        }

        /// <summary>
        /// The actions stay attached here, whereas Blend's Detach also detaches the trigger's
        /// Actions.
        /// </summary>
        internal void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached() { }
        protected virtual void OnDetaching() { }

        protected void InvokeActions(object parameter)
        {
            foreach (TriggerAction action in Actions) action.CallInvoke(parameter);
        }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    public class EventTrigger : TriggerBase
    {
        public static readonly DependencyProperty EventNameProperty = DependencyProperty.Register(
            "EventName", typeof(string), typeof(EventTrigger), new PropertyMetadata("Loaded", (d, e) => ((EventTrigger)d).Subscribe()));
        public static readonly DependencyProperty SourceObjectProperty = DependencyProperty.Register(
            "SourceObject", typeof(object), typeof(EventTrigger), new PropertyMetadata(null, (d, e) => ((EventTrigger)d).Subscribe()));

        private object source;
        private EventInfo subscribedEvent;
        private Delegate handler;

        public EventTrigger() { }

        public EventTrigger(string eventName) { EventName = eventName; }

        public string EventName
        {
            get { return (string)GetValue(EventNameProperty); }
            set { SetValue(EventNameProperty, value); }
        }

        /// <summary>The object whose event is listened to; the associated element when unset.</summary>
        public object SourceObject
        {
            get { return GetValue(SourceObjectProperty); }
            set { SetValue(SourceObjectProperty, value); }
        }

        protected virtual string GetEventName() => EventName;

        protected virtual void OnEvent(EventArgs eventArgs) => InvokeActions(eventArgs);

        protected override void OnAttached() => Subscribe();

        protected override void OnDetaching() => Unsubscribe();

        private void Subscribe()
        {
            Unsubscribe();
            // Only SourceObject can redirect the source here. Blend's EventTrigger also accepts a
            // SourceName, looked up among the element's named elements.
            source = SourceObject ?? AssociatedObject;
            string name = GetEventName();
            if (source == null || string.IsNullOrEmpty(name)) return;
            subscribedEvent = source.GetType().GetEvent(name);
            if (subscribedEvent == null)
            {
                // An unresolved (or cleared) SourceObject binding falls back to the element, which may
                // lack the event: nothing to listen to yet. Only a set source must have the event.
                if (SourceObject == null) return;
                throw new ArgumentException($"{source.GetType().Name} has no event {name}");
            }
            MethodInfo method = typeof(EventTrigger).GetMethod(nameof(HandleEvent), BindingFlags.NonPublic | BindingFlags.Instance);
            handler = Delegate.CreateDelegate(subscribedEvent.EventHandlerType, this, method);
            subscribedEvent.AddEventHandler(source, handler);
        }

        private void Unsubscribe()
        {
            if (subscribedEvent != null) subscribedEvent.RemoveEventHandler(source, handler);
            subscribedEvent = null;
            handler = null;
        }

        private void HandleEvent(object sender, EventArgs e) => OnEvent(e);
    }

    public abstract class TriggerAction : System.Windows.Media.Animation.Animatable
    {
        internal DependencyObject AssociatedDependencyObject { get; private set; }

        internal virtual void Attach(DependencyObject obj) => AssociatedDependencyObject = obj;

        /// <summary>
        /// This always invokes. Blend's TriggerAction has an IsEnabled property and skips Invoke
        /// when it is false.
        /// </summary>
        internal void CallInvoke(object parameter) => Invoke(parameter);

        protected abstract void Invoke(object parameter);

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected T AssociatedObject => (T)AssociatedDependencyObject;

        internal override void Attach(DependencyObject obj)
        {
            if (obj != null && !(obj is T))
                throw new InvalidOperationException($"{GetType().Name} can only be attached to {typeof(T).Name}");
            base.Attach(obj);
        }
    }
}
