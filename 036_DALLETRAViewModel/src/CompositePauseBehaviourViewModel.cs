using System;

using DALLETRA.TransformFramework.InterruptBehaviours;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Common;
using DALLETRA.Events;
using DALLETRA.MvvmCore;

namespace DALLETRA.ViewModel
{
    /// <summary>
    /// Wrapper around <see cref="CompositePauseBehaviour"/>.
    /// </summary>
    public sealed class CompositePauseBehaviourViewModel : ViewModelBase
    {
        /// <summary>
        /// Creates a new view model wrapper instance around
        /// a supplied <see cref="CompositePauseBehaviour"/> instance.
        /// </summary>
        /// <param name="behaviour">The behaviour.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="behaviour"/> is a null reference.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// The supplied instance, <paramref name="behaviour"/>, is not of the correct type.
        /// </exception>
        public CompositePauseBehaviourViewModel(IInterruptBehaviour behaviour)
        {
            // The null check runs before the type check, so a null argument gives
            // ArgumentNullException rather than ArgumentException.
            ArgumentValidator.CheckForNullReference(behaviour, "behaviour");
            CheckValidBehaviourType(behaviour);
            // The cast cannot fail here because the type check above has already thrown for any
            // other implementation.
            InterruptBehaviour = (CompositePauseBehaviour) behaviour;
        }

        /// <summary>
        /// The <see cref="CompositePauseBehaviour"/> whose settings can be reconfigured through
        /// the associated user interface.
        /// </summary>
        public CompositePauseBehaviour InterruptBehaviour { get; private set; }

        /// <summary>
        /// Throws ArgumentException naming the required type when the behaviour is any other
        /// IInterruptBehaviour implementation.
        /// </summary>
        private void CheckValidBehaviourType(IInterruptBehaviour behaviour)
        {
            if (!(behaviour is CompositePauseBehaviour))
            {
                throw new ArgumentException(string.Format("The supplied IInterruptBehaviour must be of type {0}",
                    typeof (CompositePauseBehaviour).FullName));
            }
        }
    }
}
