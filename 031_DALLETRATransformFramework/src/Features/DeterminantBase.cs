/*
 * Lets a subclass supply a yes/no check, Evaluate, on a Target and chain it into a
 * CascadingFunction<bool>. Register builds that function from Receive and the given function.
 * Receive yields true only when Evaluate passes and the given function then returns true.
 */
namespace DALLETRA.TransformFramework.Features
{
    using Events;
    using System;

    [Serializable]
    public abstract class DeterminantBase<T> : IDeterminant
    {
        protected DeterminantBase()
        {
        }

        public virtual T Target { get; set; }

        protected abstract bool Evaluate();

        public CascadingFunction<bool> Register(CascadingFunction<bool> function)
        {
            return new CascadingFunction<bool>(this.Receive, function);
        }

        protected virtual bool Receive(CascadingFunction<bool> function)
        {
            // The && short-circuits, so when Evaluate returns false the given function is never
            // invoked.
            return (this.Evaluate() && function.Invoke());
        }
    }
}
