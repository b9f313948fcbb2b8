// Replacement for the Blend SDK's System.Windows.Interactivity behaviors: a behavior is attached to one
// object, whose OnAttached/OnDetaching then run. Triggers: Interaction.Triggers on an element holds
// EventTriggers; when the element raises the named event, each trigger's InvokeCommandAction runs its command
// with its CommandParameter. Triggers and actions are freezables held in dependency properties, so their
// bindings see the element's DataContext, as in the Blend SDK.
using System;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

namespace System.Windows.Interactivity
{
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
        protected T AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            if (AssociatedObject != null) throw new InvalidOperationException("The behavior is already attached.");
            AssociatedObject = (T)dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            if (AssociatedObject == null) return;
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached() { }

        protected virtual void OnDetaching() { }
    }

    public static class Interaction
    {
        private static readonly DependencyProperty TriggersProperty = DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction));

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            var triggers = (TriggerCollection)obj.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection(obj);
                obj.SetValue(TriggersProperty, triggers);
            }
            return triggers;
        }
    }

    public sealed class TriggerCollection : FreezableCollection<TriggerBase>
    {
        private readonly DependencyObject host;

        internal TriggerCollection(DependencyObject host)
        {
            this.host = host;
            ((INotifyCollectionChanged)this).CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null) foreach (TriggerBase trigger in e.NewItems) trigger.Attach(this.host);
            };
        }

        protected override Freezable CreateInstanceCore() { return new TriggerCollection(host); }
    }

    public sealed class TriggerActionCollection : FreezableCollection<TriggerAction>
    {
        protected override Freezable CreateInstanceCore() { return new TriggerActionCollection(); }
    }

    [ContentProperty("Actions")]
    public abstract class TriggerBase : Freezable
    {
        public static readonly DependencyProperty ActionsProperty = DependencyProperty.Register("Actions", typeof(TriggerActionCollection), typeof(TriggerBase));

        protected TriggerBase() { SetValue(ActionsProperty, new TriggerActionCollection()); }

        public TriggerActionCollection Actions { get { return (TriggerActionCollection)GetValue(ActionsProperty); } }

        protected DependencyObject AssociatedObject { get; private set; }

        internal void Attach(DependencyObject obj)
        {
            AssociatedObject = obj;
            OnAttached();
        }

        protected virtual void OnAttached() { }

        protected void InvokeActions(object parameter)
        {
            foreach (TriggerAction action in Actions) action.CallInvoke(parameter);
        }
    }

    public class EventTrigger : TriggerBase
    {
        private string eventName;

        public EventTrigger() { }

        public EventTrigger(string eventName) { this.eventName = eventName; }

        public string EventName
        {
            get { return eventName; }
            set { eventName = value; OnAttached(); }
        }

        protected override void OnAttached()
        {
            if (AssociatedObject == null || string.IsNullOrEmpty(eventName)) return;
            EventInfo info = AssociatedObject.GetType().GetEvent(eventName);
            if (info == null) throw new ArgumentException("No event " + eventName + " on " + AssociatedObject.GetType().Name);
            MethodInfo handler = typeof(EventTrigger).GetMethod("OnEvent", BindingFlags.NonPublic | BindingFlags.Instance);
            info.AddEventHandler(AssociatedObject, Delegate.CreateDelegate(info.EventHandlerType, this, handler));
        }

        private void OnEvent(object sender, EventArgs e) { InvokeActions(e); }

        protected override Freezable CreateInstanceCore() { return new EventTrigger(); }
    }

    public abstract class TriggerAction : Freezable
    {
        internal void CallInvoke(object parameter) { Invoke(parameter); }

        protected abstract void Invoke(object parameter);
    }

    public sealed class InvokeCommandAction : TriggerAction
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(InvokeCommandAction));
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(InvokeCommandAction));

        public ICommand Command { get { return (ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }

        public object CommandParameter { get { return GetValue(CommandParameterProperty); } set { SetValue(CommandParameterProperty, value); } }

        protected override void Invoke(object parameter)
        {
            if (Command != null && Command.CanExecute(CommandParameter)) Command.Execute(CommandParameter);
        }

        protected override Freezable CreateInstanceCore() { return new InvokeCommandAction(); }
    }
}
