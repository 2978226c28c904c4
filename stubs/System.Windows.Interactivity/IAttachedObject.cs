// Stand-in for System.Windows.Interactivity (Blend SDK), written from DALLETRA's callers:
// the contract shared by behaviours, triggers, actions and their collections.
namespace System.Windows.Interactivity
{
    public interface IAttachedObject
    {
        DependencyObject AssociatedObject { get; }

        void Attach(DependencyObject dependencyObject);

        void Detach();
    }
}
