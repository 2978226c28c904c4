using System.Windows;
using System.Windows.Interactivity;

namespace DALLETRA.MvvmCore.AttachedBehaviors
{
	// A collection of Behavior objects declared in this assembly so that it can be set through a binding.
	public class BlendBehaviorCollection : FreezableCollection<Behavior>
    {
        /// <summary>
        /// When implemented in a derived class, creates a new instance of the <see cref="T:System.Windows.Freezable"/> derived class.
        /// </summary>
        /// <returns>
        /// The new instance.
        /// </returns>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            // Freezable cloning calls this, so clones stay BlendBehaviorCollection rather than the
            // base type.
            return new BlendBehaviorCollection();
        }
    }
}
