// Stand-in for System.Windows.Interactivity (Blend SDK), written from DALLETRA's callers:
// the per-element behaviour and trigger collections, created on first request and attached to
// the element they belong to.
namespace System.Windows.Interactivity
{
    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction),
                new FrameworkPropertyMetadata(null, OnCollectionChanged));

        private static readonly DependencyProperty TriggersProperty =
            DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction),
                new FrameworkPropertyMetadata(null, OnCollectionChanged));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");
            var triggers = (TriggerCollection)obj.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection();
                obj.SetValue(TriggersProperty, triggers);
            }
            return triggers;
        }

        private static void OnCollectionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var oldCollection = e.OldValue as IAttachedObject;
            var newCollection = e.NewValue as IAttachedObject;
            if (oldCollection != null && oldCollection.AssociatedObject != null)
                oldCollection.Detach();
            if (newCollection != null && obj != null)
                newCollection.Attach(obj);
        }
    }
}
