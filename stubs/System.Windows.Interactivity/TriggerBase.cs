// Stand-in for System.Windows.Interactivity (Blend SDK), written from DALLETRA's callers:
// a trigger attached to an element that invokes its actions, which share its associated object.
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    [ContentProperty("Actions")]
    public abstract class TriggerBase : Animatable, IAttachedObject
    {
        private static readonly DependencyPropertyKey ActionsPropertyKey =
            DependencyProperty.RegisterReadOnly("Actions", typeof(TriggerActionCollection), typeof(TriggerBase), new PropertyMetadata(null));

        public static readonly DependencyProperty ActionsProperty = ActionsPropertyKey.DependencyProperty;

        private readonly Type m_associatedType;
        private DependencyObject m_associatedObject;

        internal TriggerBase(Type associatedType)
        {
            m_associatedType = associatedType;
            SetValue(ActionsPropertyKey, new TriggerActionCollection());
        }

        public TriggerActionCollection Actions
        {
            get { return (TriggerActionCollection)GetValue(ActionsProperty); }
        }

        protected DependencyObject AssociatedObject
        {
            get { return m_associatedObject; }
        }

        DependencyObject IAttachedObject.AssociatedObject
        {
            get { return m_associatedObject; }
        }

        protected void InvokeActions(object parameter)
        {
            // No PreviewInvoke event is raised first, unlike the Blend SDK, where a handler of it
            // can cancel the actions.
            foreach (TriggerAction action in Actions)
            {
                action.CallInvoke(parameter);
            }
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == m_associatedObject)
                return;
            if (m_associatedObject != null)
                throw new InvalidOperationException("The trigger is already attached to another object.");
            if (dependencyObject != null && !m_associatedType.IsInstanceOfType(dependencyObject))
                throw new InvalidOperationException(string.Format("{0} cannot be attached to a {1}; it needs a {2}.",
                    GetType().Name, dependencyObject.GetType().Name, m_associatedType.Name));
            m_associatedObject = dependencyObject;
            if (dependencyObject != null)
            {
                OnAttached();
                Actions.Attach(dependencyObject);
            }
        }

        public void Detach()
        {
            if (m_associatedObject == null)
                return;
            OnDetaching();
            Actions.Detach();
            m_associatedObject = null;
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    public abstract class TriggerBase<T> : TriggerBase where T : DependencyObject
    {
        protected TriggerBase()
            : base(typeof(T))
        {
        }

        protected new T AssociatedObject
        {
            get { return (T)base.AssociatedObject; }
        }
    }
}
