using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.TypeConstraints;

namespace DALLETRA.ViewModel
{
    /// <summary>
    /// One node of the type being put together in the type browser. The node holds a type; when
    /// that type is a generic type definition, each of its generic parameters becomes a child
    /// node, and the node resolves to the closed type once every child has resolved.
    /// </summary>
    public class ResolvedTypeViewModel : ViewModelBase
    {
        #region Fields

        private readonly Constraint[] m_constraints;
        private readonly ObservableCollection<ResolvedGenericParameterTypeViewModel> m_children = new ObservableCollection<ResolvedGenericParameterTypeViewModel>();
        private Type m_type;
        private bool m_isImmutable;
        private bool m_isSelected;
        private Type m_lastResolvedType;

        #endregion

        #region Constructors

        /// <summary>
        /// Initialises a new instance of the <see cref="ResolvedTypeViewModel"/> class that accepts
        /// any type.
        /// </summary>
        public ResolvedTypeViewModel()
            : this(new Constraint[0])
        {
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="ResolvedTypeViewModel"/> class whose type
        /// must satisfy all the given constraints.
        /// </summary>
        /// <param name="constraints">The constraints.</param>
        public ResolvedTypeViewModel(Constraint[] constraints)
        {
            m_constraints = constraints ?? new Constraint[0];
            Children = new ReadOnlyObservableCollection<ResolvedGenericParameterTypeViewModel>(m_children);
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when <see cref="IsResolved"/> changes.
        /// </summary>
        public event EventHandler IsResolvedChanged;

        /// <summary>
        /// Raised when <see cref="ResolvedType"/> changes.
        /// </summary>
        public event EventHandler ResolvedTypeChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the type held by this node; a generic type definition gets one child per
        /// generic parameter.
        /// </summary>
        public Type Type
        {
            get
            {
                return m_type;
            }
            set
            {
                if (value == m_type)
                {
                    return;
                }
                m_type = value;
                CreateChildren(value);
                OnPropertyChanged(() => Type);
                OnResolutionMayHaveChanged();
            }
        }

        /// <summary>
        /// Gets the generic parameter nodes of the type held.
        /// </summary>
        public ICollection<ResolvedGenericParameterTypeViewModel> Children { get; private set; }

        /// <summary>
        /// Gets the type this node stands for: the type held, closed over the children's resolved
        /// types when it is a generic type definition, or null while something is unresolved.
        /// </summary>
        public Type ResolvedType
        {
            get
            {
                Type type = m_type;
                if (type == null || !type.IsGenericTypeDefinition)
                {
                    return type;
                }
                Type[] arguments = m_children.Select(c => c.ResolvedType).ToArray();
                if (arguments.Contains(null))
                {
                    return null;
                }
                try
                {
                    // The where-clauses of the definition are checked here as well: a violation
                    // leaves the node unresolved.
                    return type.MakeGenericType(arguments);
                }
                catch (ArgumentException)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this node has resolved to a type.
        /// </summary>
        public bool IsResolved
        {
            get { return ResolvedType != null; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the type held may not be changed.
        /// </summary>
        public bool IsImmutable
        {
            get
            {
                return m_isImmutable;
            }
            set
            {
                SetProperty(ref m_isImmutable, value, () => IsImmutable);
            }
        }

        /// <summary>
        /// Gets a value indicating whether a type can be set now; a root node always can.
        /// </summary>
        public virtual bool CanSetType
        {
            get { return true; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this node is selected in the view.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return m_isSelected;
            }
            set
            {
                SetProperty(ref m_isSelected, value, () => IsSelected);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Determines whether a type would satisfy every constraint on this node.
        /// </summary>
        /// <param name="type">The candidate type.</param>
        public virtual bool ConstraintsSatisfied(Type type)
        {
            return m_constraints.All(c => c.SatisfiesConstraint(type));
        }

        /// <summary>
        /// Fixes the named generic parameters to their preset types; a fixed parameter cannot be
        /// changed afterwards.
        /// </summary>
        /// <param name="infos">The preset parameters.</param>
        public void SetFixedGenericParameters(FixedGenericParameterInfo[] infos)
        {
            if (infos == null)
            {
                return;
            }
            foreach (var info in infos)
            {
                var child = m_children.FirstOrDefault(c => c.GenericArgumentType.Name == info.GenericParameterName);
                if (child != null)
                {
                    child.Type = info.PresetType;
                    child.IsImmutable = true;
                }
            }
        }

        private void CreateChildren(Type type)
        {
            DiscardChildren();
            if (type == null || !type.IsGenericTypeDefinition)
            {
                return;
            }
            var children = type.GetGenericArguments()
                .Select(a => new ResolvedGenericParameterTypeViewModel(a))
                .ToArray();
            // Constraints are added once every sibling exists, because a parameter may be
            // constrained by another.
            foreach (var child in children)
            {
                child.CreateConstraints(type, children);
                child.ResolvedTypeChanged += Child_ResolvedTypeChanged;
                m_children.Add(child);
            }
        }

        private void DiscardChildren()
        {
            foreach (var child in m_children)
            {
                child.ResolvedTypeChanged -= Child_ResolvedTypeChanged;
                child.Discard();
            }
            m_children.Clear();
        }

        private void Child_ResolvedTypeChanged(object sender, EventArgs e)
        {
            OnResolutionMayHaveChanged();
        }

        /// <summary>
        /// Compares the resolved type with the last one seen and raises the change events when it
        /// differs.
        /// </summary>
        protected void OnResolutionMayHaveChanged()
        {
            Type resolvedType = ResolvedType;
            if (resolvedType == m_lastResolvedType)
            {
                return;
            }
            bool wasResolved = m_lastResolvedType != null;
            m_lastResolvedType = resolvedType;
            OnPropertyChanged(() => ResolvedType);
            RaiseEvent(ResolvedTypeChanged);
            if (wasResolved != (resolvedType != null))
            {
                OnPropertyChanged(() => IsResolved);
                RaiseEvent(IsResolvedChanged);
            }
        }

        private void RaiseEvent(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Discards the children and the constraints that listen to other nodes.
        /// </summary>
        protected override void OnDiscarding()
        {
            base.OnDiscarding();
            DiscardChildren();
            foreach (var constraint in m_constraints.OfType<IDiscardable>())
            {
                constraint.Discard();
            }
        }

        #endregion
    }
}
