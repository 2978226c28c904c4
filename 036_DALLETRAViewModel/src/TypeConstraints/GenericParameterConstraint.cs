using System;
using System.Collections.Generic;
using System.Linq;
using DALLETRA.Common;
using DALLETRA.Extensions;
using DALLETRA.MvvmCore;

namespace DALLETRA.ViewModel.TypeConstraints
{
    /// <summary>
    /// Constrains a dependent type
    /// Ex: A GenericParameter<T1, int[]> has the constraint:
    ///     T1 where T1 \in Type.AllTypes and T1 is of type IEnumerable<T'>
    /// </summary>
    class GenericParameterConstraint : DependencyConstraint
    {
        private Type m_genericTypeDefinition;
        private bool m_genTypeDefIsInterface;
        private TypeWrapper[] m_wrappers;
        private bool m_lastCanSetType;
        private Type m_lastResolvedType;

        /// <summary>
        /// Creates a GenericParameterConstraint
        /// </summary>
        /// <param name="genericType"></param>
        /// <param name="viewModel"></param>
        /// <param name="siblings">All sibling viewmodels on which this object possibly depends on</param>
        public GenericParameterConstraint(Type genericType, ResolvedGenericParameterTypeViewModel viewModel, IEnumerable<ResolvedGenericParameterTypeViewModel> siblings)
        {
            if (!genericType.IsGenericType)
                throw new ArgumentException("Type must be a generic type", "genericType");
            ArgumentValidator.CheckForNullReference(siblings, "siblings");

            CreateWrappers(genericType, viewModel, siblings);

            // The definition is assigned before the snapshot below, which reads it through
            // ResolvedType.
            m_genericTypeDefinition = genericType.GetGenericTypeDefinition();
            m_genTypeDefIsInterface = m_genericTypeDefinition.IsInterface;

            // Snapshots the initial state so Wrapper_StateChanged raises events only on a real
            // change; the wrappers must already exist here because both properties read
            // m_wrappers.
            m_lastCanSetType = this.CanSetType;
            m_lastResolvedType = this.ResolvedType;
        }

        /// <summary>
        /// Generates TypeWrappers for the different types the desired type depends on.
        /// (ie for Nullable<int[]>, the wrappers will wrap int[] and int)
        /// </summary>
        /// <param name="genericType"></param>
        /// <param name="viewModel"></param>
        /// <param name="siblings"></param>
        private void CreateWrappers(Type genericType, ResolvedGenericParameterTypeViewModel viewModel, IEnumerable<ResolvedGenericParameterTypeViewModel> siblings)
        {
            var list = new List<TypeWrapper>();

            foreach (var genArg in genericType.GetGenericArguments())
            {
                TypeWrapper wrapper;

                if (genArg.IsGenericParameter)
                {
                    // Matches siblings by parameter name only, so two parameters with the same
                    // name from different declarations resolve to the same sibling; First throws
                    // if no sibling carries the name.
                    var sibling = siblings.First(rt => rt.GenericArgumentType.Name == genArg.Name);

                    // The parameter being resolved occurs inside its own constraint, so its value
                    // is the candidate type under test rather than a committed sibling value.
                    if (sibling == viewModel) // This viewmodel is commited to the ResolvedType of its sibling
                        wrapper = new ReflexiveTypeWrapper(genArg, sibling);
                    else // Depends on a resolved generic parameter
                        wrapper = new ResolvedTypeWrapper(genArg, sibling);
                }
                else if (genArg.ContainsGenericParameters) // A resolved generic type (GenericParameter<T> for example)
                    wrapper = new ResolvedGenericTypeWrapper(genArg, viewModel, siblings);
                else // A concrete type (List<int> for example) - can't be changed
                    wrapper = new ConcreteTypeWrapper(genArg);

                // The handler stays attached until OnDiscarding, which unsubscribes and discards
                // every wrapper in m_wrappers.
                wrapper.StateChanged += this.Wrapper_StateChanged;
                list.Add(wrapper);
            }

            m_wrappers = list.ToArray();
        }

        /// <summary>
        /// The state of a a wrapper changed
        /// </summary>
        private void Wrapper_StateChanged(object sender, EventArgs e)
        {
            // CanSetType and ResolvedType are compared separately, so one wrapper change can raise
            // both events, in this order.
            bool newCanSetType = this.CanSetType;
            if (newCanSetType != m_lastCanSetType)
            {
                m_lastCanSetType = newCanSetType;
                this.OnCanSetTypeChanged();
            }

            var newResolvedType = this.ResolvedType;
            // Reference comparison suffices because MakeGenericType returns the same Type instance
            // for the same definition and arguments.
            if (newResolvedType != m_lastResolvedType)
            {
                m_lastResolvedType = newResolvedType;
                this.OnResolvedTypeChanged();
            }
        }

        public override bool IsReflexive
        {
            get { return m_wrappers.Any(w => w.IsReflexive); }
        }


        public override bool CanSetType
        {
            // One wrapper without a resolved type blocks the whole constraint; a generic type with
            // zero arguments never reaches here because the constructor requires IsGenericType.
            get { return m_wrappers.All(w => w.CanSetType); }
        }

        public override Type ResolvedType
        {
            get
            {
                var wrapperTypes = GetWrapperTypes();
                var resolved = GetGenericType(m_genericTypeDefinition, wrapperTypes);
                return resolved;
            }
        }

        private Type[] GetWrapperTypes()
        {
            return m_wrappers.Select(w => w.ResolvedType).ToArray();
        }

        private static Type GetGenericType(Type typeDef, Type[] genArgTypes)
        {
            Type resolved;

            // A null argument means some sibling is still unresolved, so no closed type is built
            // yet.
            if (genArgTypes.Contains(null))
                resolved = null;
            else
                resolved = MakeGenericType(typeDef, genArgTypes.ToArray());

            return resolved;
        }

        private static Type MakeGenericType(Type typeDef, Type[] typeArgs)
        {
            try
            {
                // MakeGenericType throws when an argument violates the definition's where-clauses;
                // that is treated as "no valid type" and returns null.
                return typeDef.MakeGenericType(typeArgs);
            }
            catch { }

            return null;
        }

        public override bool SatisfiesConstraint(Type type)
        {
            // A null candidate means nothing is chosen yet and is always accepted.
            if (type == null)
                return true;

            if (IsReflexive)
                return this.CanSetType ? ResolveReflexiveWrappers(type) : false;
            return base.SatisfiesConstraint(type);
        }

        /// <summary>
        /// Resolve wrapper in the case that they depends on this constraint
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private bool ResolveReflexiveWrappers(Type type)
        {
            bool satisfiesConstraints;
            // Interfaces are searched through implemented interfaces, classes through the
            // base-type chain; a class definition never appears in a type's interface list.
            if (m_genTypeDefIsInterface)
                satisfiesConstraints = type.ImplementsGenericInterface(m_genericTypeDefinition);
            else
                satisfiesConstraints = type.IsOfGenericBaseTypeDefinition(m_genericTypeDefinition);

            // Open candidates pass on the definition check alone, since substituting them would
            // not give a closed type to compare.
            if (satisfiesConstraints && !type.ContainsGenericParameters)
            {
                // Reflexive wrappers return the candidate and the others their committed type. Ex:
                // for IEnumerable<T1> with T1 reflexive, candidate int gives IEnumerable<int>.
                var typeArgs = m_wrappers.Select(w => w.GetResolvedType(type)).ToArray();
                var generic = GetGenericType(m_genericTypeDefinition, typeArgs);
                satisfiesConstraints = generic != null && SatisfiesConstraint(type, generic);
            }

            return satisfiesConstraints;
        }


        /// <summary>
        /// Get's called when this object is discarded
        /// </summary>
        protected override void OnDiscarding()
        {
            base.OnDiscarding();

            foreach (var wrapper in m_wrappers)
            {
                // Unsubscribing before Discard keeps a wrapper from calling back into this
                // constraint while it is torn down.
                wrapper.StateChanged -= this.Wrapper_StateChanged;
                wrapper.Discard();
            }
        }

        /// <summary>
        /// Represents a type argument of a generic type, to which the wrapper depends on to resolve its type
        /// </summary>
        private abstract class TypeWrapper : Discardable
        {
            protected TypeWrapper(Type type)
            {
                this.WrappedType = type;
            }

            /// <summary>
            /// The type that this object wraps
            /// </summary>
            public Type WrappedType { get; private set; }
            public virtual bool CanSetType { get { return ResolvedType != null; } }
            public abstract Type ResolvedType { get; }
            public abstract bool IsReflexive { get; }

            /// <summary>
            /// Returns the type that this wrapper is commited to.
            /// When the wrapper depends on the type this is passed in, then that's the ResolvedType.
            /// When not, it returns ResolvedType.
            /// </summary>
            /// <param name="type"></param>
            /// <returns></returns>
            public virtual Type GetResolvedType(Type type)
            {
                return this.ResolvedType;
            }

            private EventHandler m_stateChanged;
            /// <summary>
            /// Raised when the ResolvedType or CanSetTypeValue value of this object changes
            /// </summary>
            public event EventHandler StateChanged
            {
                add
                {
                    EventHandler oldHandler;
                    EventHandler newHandler;
                    // Lock-free add: retries until no other thread swapped the delegate between
                    // the read and the exchange, so no concurrent subscription is lost.
                    do
                    {
                        oldHandler = m_stateChanged;
                        newHandler = (EventHandler)Delegate.Combine(oldHandler, value);
                    } while (System.Threading.Interlocked.CompareExchange(ref m_stateChanged, newHandler, oldHandler) != oldHandler);
                }
                remove
                {
                    EventHandler oldHandler;
                    EventHandler newHandler;
                    do
                    {
                        oldHandler = m_stateChanged;
                        newHandler = (EventHandler)Delegate.Remove(oldHandler, value);
                    } while (System.Threading.Interlocked.CompareExchange(ref m_stateChanged, newHandler, oldHandler) != oldHandler);
                }
            }

            protected void OnStateChanged()
            {
                // Copies the delegate first so a concurrent unsubscribe between the null check and
                // the call cannot cause a null invocation.
                var handlers = m_stateChanged;
                if (handlers != null)
                    handlers(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// An inner type that depends on a a generic parameter, while this type is dependent on this parameter.
        /// Ex: T1 of Wrapper<T1, int[]> where T1 \in Types: ElementType of T1: IEnumerable<T'> and IsAssignableToGenericInterface(type, Wrapper<T, T2>) == true .
        /// </summary>
        private class ResolvedTypeWrapper : TypeWrapper
        {
            private ResolvedGenericParameterTypeViewModel m_dependentSibling;

            public ResolvedTypeWrapper(Type type, ResolvedGenericParameterTypeViewModel dependentSibling)
                : base(type)
            {
                m_dependentSibling = dependentSibling;
                // Holds the sibling's event until OnDiscarding; a wrapper that is never discarded
                // is kept alive by the sibling.
                dependentSibling.ResolvedTypeChanged += this.DependentSibling_ResolvedTypeChanged;
            }

            private void DependentSibling_ResolvedTypeChanged(object sender, EventArgs e)
            {
                this.OnStateChanged();
            }

            public override Type ResolvedType
            {
                get { return m_dependentSibling.ResolvedType; }
            }

            public override bool IsReflexive
            {
                get { return false; }
            }

            protected override void OnDiscarding()
            {
                m_dependentSibling.ResolvedTypeChanged -= this.DependentSibling_ResolvedTypeChanged;
            }
        }

        /// <summary>
        /// A wrapper in the case that its resolved type depends on the resolved type of its parent generic constraint
        /// </summary>
        private class ReflexiveTypeWrapper : ResolvedTypeWrapper
        {
            public ReflexiveTypeWrapper(Type type, ResolvedGenericParameterTypeViewModel dependentViewModel)
                : base(type, dependentViewModel) { }

            public override bool IsReflexive
            {
                get { return true; }
            }

            /// <summary>
            /// Always settable, because its value comes from the candidate passed to
            /// GetResolvedType, not from a committed type.
            /// </summary>
            public override bool CanSetType
            {
                get { return true; }
            }

            /// <summary>
            /// Returns the type this wrapper is commited to based on the possible parent type "type"
            /// </summary>
            /// <param name="type"></param>
            /// <returns></returns>
            public override Type GetResolvedType(Type type)
            {
                return type;
            }
        }

        /// <summary>
        /// An inner generic type that depends on a generic parameter, while this type is dependent on this parameter.
        /// Ex: T1 of Wrapper<T0, int[]> where T0 \in Types: T0 is IEnumerable<T1> and IsAssignableToGenericInterface(type, Wrapper<T, T2>) == true .
        /// So the inner type IEnumerable<T1> depends on T1 which is dependent of the same parameter.
        /// </summary>
        private class ResolvedGenericTypeWrapper : TypeWrapper
        {
            private Type m_genericTypeDefinition;
            private TypeWrapper[] m_wrappers;
            private bool m_lastCanSetType;
            private Type m_lastResolvedType;

            public ResolvedGenericTypeWrapper(Type type, ResolvedGenericParameterTypeViewModel viewModel, IEnumerable<ResolvedGenericParameterTypeViewModel> siblings)
                : base(type)
            {
                CreateWrappers(type, viewModel, siblings);

                // As in the outer constraint, the definition is set before the snapshot.
                m_genericTypeDefinition = type.GetGenericTypeDefinition();

                m_lastCanSetType = this.CanSetType;
                m_lastResolvedType = this.ResolvedType;
            }

            private void CreateWrappers(Type genericType, ResolvedGenericParameterTypeViewModel viewModel, IEnumerable<ResolvedGenericParameterTypeViewModel> siblings)
            {
                var list = new List<TypeWrapper>();

                foreach (var genArg in genericType.GetGenericArguments())
                {
                    TypeWrapper wrapper;

                    if (genArg.IsGenericParameter)
                    {
                        var sibling = siblings.First(rt => rt.GenericArgumentType.Name == genArg.Name);

                        if (sibling == viewModel) // This viewmodel is commited to the ResolvedType of its sibling
                            wrapper = new ReflexiveTypeWrapper(genArg, sibling);
                        else // Depends on a resolved generic parameter
                            wrapper = new ResolvedTypeWrapper(genArg, sibling);
                    }
                    else if (genArg.ContainsGenericParameters) // A resolved generic type (GenericParameter<T> for example)
                        wrapper = new ResolvedGenericTypeWrapper(genArg, viewModel, siblings);
                    else // A concrete type (List<int> for example) - can't be changed
                        wrapper = new ConcreteTypeWrapper(genArg);

                    wrapper.StateChanged += this.Wrapper_StateChanged;
                    list.Add(wrapper);
                }

                m_wrappers = list.ToArray();
            }

            /// <summary>
            /// The state of a a wrapper changed
            /// </summary>
            private void Wrapper_StateChanged(object sender, EventArgs e)
            {
                bool newCanSetType = this.CanSetType;
                var newResolvedType = this.ResolvedType;

                // One combined StateChanged is raised when either value changes, and the parent
                // compares both again.
                if (newCanSetType != m_lastCanSetType ||
                    newResolvedType != m_lastResolvedType)
                {
                    m_lastCanSetType = newCanSetType;
                    m_lastResolvedType = newResolvedType;
                    this.OnStateChanged();
                }
            }

            public override Type ResolvedType
            {
                get
                {
                    var wrapperTypes = GetWrapperTypes();

                    // Stops at the first unresolved nested argument instead of trying to build a
                    // partial type.
                    if (wrapperTypes.Contains(null))
                        return null;
                    return MakeGenericType(m_genericTypeDefinition, wrapperTypes.ToArray());
                }
            }

            public override bool IsReflexive
            {
                get { return m_wrappers.Any(w => w.IsReflexive); }
            }

            public override bool CanSetType
            {
                get { return m_wrappers.All(w => w.CanSetType); }
            }

            public override Type GetResolvedType(Type type)
            {
                var wrappers = m_wrappers.Select(w => w.GetResolvedType(type)).ToArray();
                return GetGenericType(m_genericTypeDefinition, wrappers);
            }

            private IEnumerable<Type> GetWrapperTypes()
            {
                foreach (var wrapper in m_wrappers)
                    yield return wrapper.ResolvedType;
            }

            protected override void OnDiscarding()
            {
                foreach (var wrapper in m_wrappers)
                {
                    wrapper.StateChanged -= this.Wrapper_StateChanged;
                    wrapper.Discard();
                }
            }
        }

        /// <summary>
        /// A nonvariant type. An int for example.
        /// </summary>
        private class ConcreteTypeWrapper : TypeWrapper
        {
            public ConcreteTypeWrapper(Type type)
                : base(type) { }

            public override Type ResolvedType
            {
                get { return WrappedType; }
            }

            public override bool IsReflexive
            {
                get { return false; }
            }

            /// <summary>
            /// Has no subscriptions, so there is nothing to release.
            /// </summary>
            protected override void OnDiscarding()
            {
                return;
            }
        }
    }
}
