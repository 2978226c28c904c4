/*
 * Accepts a type when it can stand in for a target type that a subclass resolves. A null candidate
 * always passes, and an unresolved target rejects every non-null type. Two events tell listeners
 * when the target or its settability changes. Discard runs the subclass hook before it sets the
 * flag.
 */
namespace DALLETRA.ViewModel.TypeConstraints
{
    using System;
    using MvvmCore.Contracts;
    using DALLETRA.Extensions;

    internal abstract class DependencyConstraint : Constraint, IDiscardable
    {
        public event EventHandler CanSetTypeChanged;
        protected void OnCanSetTypeChanged()
        {
            RaiseEvent(CanSetTypeChanged);
        }

        public event EventHandler ResolvedTypeChanged;
        protected void OnResolvedTypeChanged()
        {
            RaiseEvent(ResolvedTypeChanged);
        }

        /// <summary>
        /// The delegate is passed by value, so the null check and the call use the same snapshot of
        /// subscribers.
        /// </summary>
        private void RaiseEvent(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected DependencyConstraint()
        {
            Discarded = false;
        }

        public abstract bool IsReflexive { get; }
        public abstract bool CanSetType { get; }
        public abstract Type ResolvedType { get; }

        public override bool SatisfiesConstraint(Type type)
        {
            if (type == null)
            {
                return true;
            }
            Type resolvedType = ResolvedType;
            if (resolvedType == null)
            {
                return false;
            }

            return SatisfiesConstraint(type, resolvedType);
        }

        /// <summary>
        /// Plain assignability fails for an open generic definition, so those go to an extension
        /// that checks whether the definition can resolve to the target.
        /// </summary>
        protected bool SatisfiesConstraint(Type incomingType, Type resolvedType)
        {
            if (resolvedType.IsAssignableFrom(incomingType))
            {
                return true;
            }
            return incomingType.IsGenericTypeDefinition && incomingType.GenericTypeDefinitionCanResolveToType(resolvedType);
        }

        public void Discard()
        {
            // The hook runs while Discarded is still false.
            OnDiscarding();
            Discarded = true;
        }
        protected virtual void OnDiscarding() { }

        public bool Discarded { get; private set; }
    }
}
