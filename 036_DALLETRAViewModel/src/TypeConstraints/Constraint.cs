/*
 * Abstract test of whether a given Type meets some condition.
 */
namespace DALLETRA.ViewModel.TypeConstraints
{
    using System;

    public abstract class Constraint
    {
        public abstract bool SatisfiesConstraint(Type type);
    }
}
