/*
 * Lets XAML turn any named event of a view into an ICommand call. On attach, the event is looked
 * up by name through reflection and hooked with a delegate built from OnEvent. The behavior keeps
 * its BindingContext equal to the view's, so bindings on Command and CommandParameter resolve
 * against the view's data. Detaching unhooks both handlers, and the check subclass adds a gate
 * through the CanSend override.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Valbedor
{
    /// <summary>
    /// Runs Command with CommandParameter when the view raises the event named by EventName. The
    /// behavior takes the view's BindingContext, so its Command binds to the view model.
    /// </summary>
    public class EventToCommandBehavior : Behavior<View>
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

        public string EventName { get => (string)GetValue(EventNameProperty); set => SetValue(EventNameProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        private View view;
        private EventInfo eventInfo;
        private Delegate handler;

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            view = bindable;
            // Xamarin.Forms does not pass a view's BindingContext on to its behaviors, so it is
            // copied here at attach and again on every change.
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnViewBindingContextChanged;
            // EventName must be set before attaching. The lookup uses the view's runtime type, so
            // events declared on subclasses are found too. An unknown name gives null here, and
            // the next line then fails.
            eventInfo = bindable.GetType().GetRuntimeEvent(EventName);
            // OnEvent takes (object, EventArgs). CreateDelegate binds it to this instance with the
            // event's own handler type, which works for handlers whose arguments derive from
            // EventArgs, e.g. EventHandler<TextChangedEventArgs>.
            handler = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent)).CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(bindable, handler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            eventInfo.RemoveEventHandler(bindable, handler);
            bindable.BindingContextChanged -= OnViewBindingContextChanged;
            view = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnViewBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = view.BindingContext;
        }

        /// <summary>
        /// This is always true here; EventToCommandCheckBehavior ties it to a bindable flag.
        /// </summary>
        protected virtual bool CanSend => true;

        private void OnEvent(object sender, EventArgs e)
        {
            // The command runs only if the gate, a set Command and its CanExecute all allow it;
            // otherwise the event is dropped without notice.
            if (CanSend && Command != null && Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }
        }
    }

    /// <summary>
    /// An EventToCommandBehavior that sends only while CanSendCommand is true (a validator's IsValid).
    /// </summary>
    public class EventToCommandCheckBehavior : EventToCommandBehavior
    {
        /// <summary>
        /// Defaults to true, so the subclass acts like the base until this is bound, for instance
        /// to a validator's IsValid, which starts false.
        /// </summary>
        public static readonly BindableProperty CanSendCommandProperty = BindableProperty.Create(nameof(CanSendCommand), typeof(bool), typeof(EventToCommandCheckBehavior), true);

        public bool CanSendCommand { get => (bool)GetValue(CanSendCommandProperty); set => SetValue(CanSendCommandProperty, value); }

        protected override bool CanSend => CanSendCommand;
    }
}
