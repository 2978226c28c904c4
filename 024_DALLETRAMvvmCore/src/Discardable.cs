/*
 * Base class for objects with an explicit teardown step. Discard runs the subclass's OnDiscarding
 * and then sets Discarded, and it sets Discarded even if OnDiscarding throws.
 */
using System.ComponentModel;
using DALLETRA.MvvmCore.Contracts;

namespace DALLETRA.MvvmCore
{
    public abstract class Discardable : IDiscardable
    {
        protected abstract void OnDiscarding();

        protected Discardable()
        {
        }

        public void Discard()
        {
            // Nothing stops a second call from running OnDiscarding again. An exception from
            // OnDiscarding still propagates after the flag is set.
            try
            {
                OnDiscarding();
            }
            finally
            {
                Discarded = true;
            }
        }

        /// <summary>
        /// Browsable(false) hides this property from property grids.
        /// </summary>
        [Browsable(false)]
        public bool Discarded { get; private set;  }
    }
}
