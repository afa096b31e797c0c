// Stand-in for the Microsoft.Xaml.Behaviors library, written from the program's calls (a view runs a
// view-model command on a control event, e.g. RelViewModel.GrandeursPhysiquesSelectionChanged on the
// SelectionChanged of selectionCible): EventTrigger and InvokeCommandAction.
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>Something a trigger does; Invoke gets the event's arguments.</summary>
    public abstract class TriggerAction : Freezable, IAttachedObject
    {
        public DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = dependencyObject;
        }

        public void Detach()
        {
            AssociatedObject = null;
        }

        internal void Executer(object parameter)
        {
            Invoke(parameter);
        }

        protected abstract void Invoke(object parameter);

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    public sealed class TriggerActionCollection : AttachableCollection<TriggerAction>
    {
        protected override Freezable CreateInstanceCore()
        {
            return new TriggerActionCollection();
        }
    }

    public sealed class TriggerCollection : AttachableCollection<EventTrigger>
    {
        protected override Freezable CreateInstanceCore()
        {
            return new TriggerCollection();
        }
    }

    /// <summary>Runs its Actions each time the element raises the event named EventName.</summary>
    [ContentProperty(nameof(Actions))]
    public class EventTrigger : Freezable, IAttachedObject
    {
        private static readonly DependencyPropertyKey ActionsPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(Actions), typeof(TriggerActionCollection), typeof(EventTrigger), new PropertyMetadata(null));

        public static readonly DependencyProperty ActionsProperty = ActionsPropertyKey.DependencyProperty;

        private EventInfo evenement;
        private Delegate gestionnaire;

        public EventTrigger()
        {
            SetValue(ActionsPropertyKey, new TriggerActionCollection());
        }

        public string EventName { get; set; }

        public TriggerActionCollection Actions => (TriggerActionCollection)GetValue(ActionsProperty);

        public DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = dependencyObject;
            // The event is looked up only on the element the trigger is attached to, while the
            // library's EventTrigger can also listen on another object named by SourceName or
            // SourceObject.
            evenement = dependencyObject.GetType().GetEvent(EventName ?? string.Empty)
                ?? throw new InvalidOperationException("No event '" + EventName + "' on " + dependencyObject.GetType().Name + ".");
            MethodInfo methode = typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance);
            gestionnaire = Delegate.CreateDelegate(evenement.EventHandlerType, this, methode);
            evenement.AddEventHandler(dependencyObject, gestionnaire);
            Actions.Attach(dependencyObject);
        }

        public void Detach()
        {
            Actions.Detach();
            evenement?.RemoveEventHandler(AssociatedObject, gestionnaire);
            evenement = null;
            gestionnaire = null;
            AssociatedObject = null;
        }

        protected override Freezable CreateInstanceCore()
        {
            return new EventTrigger();
        }

        private void OnEvent(object sender, EventArgs e)
        {
            foreach (TriggerAction action in Actions)
            {
                action.Executer(e);
            }
        }
    }

    /// <summary>Executes Command with CommandParameter, when the command can execute.</summary>
    public sealed class InvokeCommandAction : TriggerAction
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
            nameof(Command), typeof(ICommand), typeof(InvokeCommandAction), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
            nameof(CommandParameter), typeof(object), typeof(InvokeCommandAction), new PropertyMetadata(null));

        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }

        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        /// <summary>
        /// The command always receives CommandParameter, and this stub has no IsEnabled, whereas
        /// the library's InvokeCommandAction can pass the event arguments instead
        /// (PassEventArgsToCommand) and its TriggerAction skips disabled actions.
        /// </summary>
        protected override void Invoke(object parameter)
        {
            ICommand command = Command;
            if (command != null && command.CanExecute(CommandParameter))
            {
                command.Execute(CommandParameter);
            }
        }
    }
}
