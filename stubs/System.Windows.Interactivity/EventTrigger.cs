// Stand-in for System.Windows.Interactivity (Blend SDK), written from DALLETRA's callers: a trigger
// that invokes its actions, with the event's arguments, whenever the named event of its associated
// object is raised (as in <i:EventTrigger EventName="MouseDoubleClick">).
using System.Reflection;

namespace System.Windows.Interactivity
{
    public class EventTrigger : TriggerBase<DependencyObject>
    {
        public static readonly DependencyProperty EventNameProperty =
            DependencyProperty.Register("EventName", typeof(string), typeof(EventTrigger),
                new FrameworkPropertyMetadata("Loaded", OnEventNameChanged));

        private static readonly MethodInfo s_onEventMethod =
            typeof(EventTrigger).GetMethod("OnEvent", BindingFlags.Instance | BindingFlags.NonPublic);

        private EventInfo m_event;
        private Delegate m_handler;

        public EventTrigger()
        {
        }

        public string EventName
        {
            get { return (string)GetValue(EventNameProperty); }
            set { SetValue(EventNameProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            RegisterEvent();
        }

        protected override void OnDetaching()
        {
            UnregisterEvent();
            base.OnDetaching();
        }

        private void RegisterEvent()
        {
            // The event is always taken from the associated object; the Blend SDK trigger can
            // instead listen on a SourceObject or SourceName.
            DependencyObject source = AssociatedObject;
            string eventName = EventName;
            if (source == null || string.IsNullOrEmpty(eventName))
                return;
            EventInfo eventInfo = source.GetType().GetEvent(eventName);
            if (eventInfo == null)
                throw new ArgumentException(string.Format("{0} has no public event named '{1}'.", source.GetType().Name, eventName));
            m_handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, s_onEventMethod);
            eventInfo.AddEventHandler(source, m_handler);
            m_event = eventInfo;
        }

        private void UnregisterEvent()
        {
            if (m_event != null)
                m_event.RemoveEventHandler(AssociatedObject, m_handler);
            m_event = null;
            m_handler = null;
        }

        private void OnEvent(object sender, EventArgs eventArgs)
        {
            InvokeActions(eventArgs);
        }

        private static void OnEventNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var trigger = (EventTrigger)d;
            if (trigger.AssociatedObject == null)
                return;
            trigger.UnregisterEvent();
            trigger.RegisterEvent();
        }
    }
}
