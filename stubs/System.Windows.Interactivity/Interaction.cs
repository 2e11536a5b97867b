// Replacement for System.Windows.Interactivity (not served here): attached triggers that run actions on an element's event.
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

[assembly: System.Windows.Markup.XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]

namespace System.Windows.Interactivity
{
    public static class Interaction
    {
        private static readonly DependencyProperty TriggersProperty = DependencyProperty.RegisterAttached(
            "ShadowTriggers", typeof(TriggerCollection), typeof(Interaction));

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

    public class TriggerCollection : ObservableCollection<TriggerBase>
    {
        private readonly DependencyObject associatedObject;

        internal TriggerCollection(DependencyObject associatedObject) => this.associatedObject = associatedObject;

        protected override void InsertItem(int index, TriggerBase item)
        {
            base.InsertItem(index, item);
            item.Attach(associatedObject);
        }
    }

    [Markup.ContentProperty("Actions")]
    public abstract class TriggerBase : DependencyObject
    {
        public Collection<TriggerAction> Actions { get; } = new Collection<TriggerAction>();

        protected DependencyObject AssociatedObject { get; private set; }

        public virtual void Attach(DependencyObject obj)
        {
            AssociatedObject = obj;
            foreach (var action in Actions) action.Attach(obj);
            OnAttached();
        }

        protected virtual void OnAttached() { }

        protected void InvokeActions(object parameter)
        {
            foreach (var action in Actions) action.CallInvoke(parameter);
        }
    }

    public class EventTrigger : TriggerBase
    {
        public string EventName { get; set; } = "Loaded";

        protected override void OnAttached()
        {
            var evt = AssociatedObject.GetType().GetEvent(EventName);
            if (evt == null) throw new ArgumentException($"'{EventName}' is not an event of {AssociatedObject.GetType().Name}");
            var handler = Delegate.CreateDelegate(evt.EventHandlerType, this,
                typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance));
            evt.AddEventHandler(AssociatedObject, handler);
        }

        private void OnEvent(object sender, EventArgs e) => InvokeActions(e);
    }

    public abstract class TriggerAction : DependencyObject
    {
        protected DependencyObject AssociatedObject { get; private set; }

        internal void Attach(DependencyObject obj) => AssociatedObject = obj;

        internal void CallInvoke(object parameter) => Invoke(parameter);

        protected abstract void Invoke(object parameter);
    }

    public class InvokeCommandAction : TriggerAction
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(InvokeCommandAction));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        protected override void Invoke(object parameter)
        {
            if (Command != null && Command.CanExecute(parameter)) Command.Execute(parameter);
        }
    }
}
