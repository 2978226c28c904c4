// Stand-in for System.Windows.Interactivity (Blend SDK), written from DALLETRA's callers:
// a behaviour attaches to one element, calling OnAttached/OnDetaching around its life there.
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    public abstract class Behavior : Animatable, IAttachedObject
    {
        private readonly Type m_associatedType;
        private DependencyObject m_associatedObject;

        internal Behavior(Type associatedType)
        {
            m_associatedType = associatedType;
        }

        protected DependencyObject AssociatedObject
        {
            get { return m_associatedObject; }
        }

        DependencyObject IAttachedObject.AssociatedObject
        {
            get { return m_associatedObject; }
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
                throw new InvalidOperationException("The behavior is already attached to another object.");
            if (dependencyObject != null && !m_associatedType.IsInstanceOfType(dependencyObject))
                throw new InvalidOperationException(string.Format("{0} cannot be attached to a {1}; it needs a {2}.",
                    GetType().Name, dependencyObject.GetType().Name, m_associatedType.Name));
            m_associatedObject = dependencyObject;
            if (dependencyObject != null)
                OnAttached();
        }

        public void Detach()
        {
            if (m_associatedObject == null)
                return;
            OnDetaching();
            m_associatedObject = null;
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior()
            : base(typeof(T))
        {
        }

        protected new T AssociatedObject
        {
            get { return (T)base.AssociatedObject; }
        }
    }
}
