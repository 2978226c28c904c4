// Stand-in for System.Windows.Interactivity (Blend SDK), written from DALLETRA's callers:
// an action a trigger invokes; the targeted form acts on TargetObject, or on the associated
// object when no TargetObject is set, and reports each change of target.
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    public abstract class TriggerAction : Animatable, IAttachedObject
    {
        private DependencyObject m_associatedObject;

        protected DependencyObject AssociatedObject
        {
            get { return m_associatedObject; }
        }

        DependencyObject IAttachedObject.AssociatedObject
        {
            get { return m_associatedObject; }
        }

        /// <summary>
        /// This stub always invokes; the Blend SDK skips the action when its IsEnabled is false.
        /// </summary>
        internal void CallInvoke(object parameter)
        {
            Invoke(parameter);
        }

        protected abstract void Invoke(object parameter);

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
                throw new InvalidOperationException("The action is already attached to another object.");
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

    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected new T AssociatedObject
        {
            get { return (T)base.AssociatedObject; }
        }
    }

    public abstract class TargetedTriggerAction : TriggerAction
    {
        public static readonly DependencyProperty TargetObjectProperty =
            DependencyProperty.Register("TargetObject", typeof(object), typeof(TargetedTriggerAction),
                new PropertyMetadata(null, OnTargetObjectChanged));

        private object m_target;

        public object TargetObject
        {
            get { return GetValue(TargetObjectProperty); }
            set { SetValue(TargetObjectProperty, value); }
        }

        protected object Target
        {
            get { return m_target; }
        }

        internal abstract void RaiseTargetChanged(object oldTarget, object newTarget);

        // The target is TargetObject when set, otherwise the associated object.
        private void ResolveTarget()
        {
            // Only TargetObject is consulted here; the Blend SDK also resolves a TargetName.
            object newTarget = AssociatedObject == null ? null : (TargetObject ?? AssociatedObject);
            object oldTarget = m_target;
            if (!Equals(oldTarget, newTarget))
            {
                m_target = newTarget;
                RaiseTargetChanged(oldTarget, newTarget);
            }
        }

        private static void OnTargetObjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TargetedTriggerAction)d).ResolveTarget();
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            ResolveTarget();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            object oldTarget = m_target;
            m_target = null;
            if (oldTarget != null)
                RaiseTargetChanged(oldTarget, null);
        }
    }

    public abstract class TargetedTriggerAction<T> : TargetedTriggerAction where T : class
    {
        protected new T Target
        {
            get { return base.Target as T; }
        }

        internal override void RaiseTargetChanged(object oldTarget, object newTarget)
        {
            OnTargetChanged(oldTarget as T, newTarget as T);
        }

        protected virtual void OnTargetChanged(T oldTarget, T newTarget)
        {
        }
    }
}
