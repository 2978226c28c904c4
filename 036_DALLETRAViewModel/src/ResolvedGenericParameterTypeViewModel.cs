using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DALLETRA.Common;
using DALLETRA.TypeBrowser;
using DALLETRA.ViewModel.TypeConstraints;

namespace DALLETRA.ViewModel
{
    /// <summary>
    /// The node for one generic parameter of a generic type definition in the type browser. Its
    /// type must meet the parameter's where-clauses, which may depend on its siblings, and the
    /// programmatic constraints the definition carries as attributes.
    /// </summary>
    public sealed class ResolvedGenericParameterTypeViewModel : ResolvedTypeViewModel
    {
        #region Fields

        private readonly List<Constraint> m_constraints = new List<Constraint>();
        private ProgrammaticGenericParameterConstraintsAttribute[] m_programmaticConstraints = new ProgrammaticGenericParameterConstraintsAttribute[0];

        #endregion

        #region Constructor

        /// <summary>
        /// Initialises a new instance of the <see cref="ResolvedGenericParameterTypeViewModel"/>
        /// class.
        /// </summary>
        /// <param name="genericArgumentType">The generic parameter.</param>
        public ResolvedGenericParameterTypeViewModel(Type genericArgumentType)
        {
            ArgumentValidator.CheckForNullReference(genericArgumentType, "genericArgumentType");

            GenericArgumentType = genericArgumentType;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the generic parameter this node resolves.
        /// </summary>
        public Type GenericArgumentType { get; private set; }

        /// <summary>
        /// Gets a value indicating whether a type can be set: not while a sibling this parameter
        /// depends on is unresolved.
        /// </summary>
        public override bool CanSetType
        {
            get { return m_constraints.OfType<DependencyConstraint>().All(c => c.CanSetType); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds the constraints of the parameter from its attributes and where-clauses.
        /// </summary>
        /// <param name="genericTypeDefinition">The definition that declares the parameter.</param>
        /// <param name="siblings">The nodes of all the definition's parameters, this one included.</param>
        internal void CreateConstraints(Type genericTypeDefinition, IEnumerable<ResolvedGenericParameterTypeViewModel> siblings)
        {
            Type parameter = GenericArgumentType;
            m_constraints.Add(new GenericParameterAttributesConstraint(parameter.GenericParameterAttributes & GenericParameterAttributes.SpecialConstraintMask));
            foreach (Type constraintType in parameter.GetGenericParameterConstraints())
            {
                Constraint constraint;
                if (constraintType.IsGenericParameter)
                {
                    // where T2 : T1 -- follows what the sibling resolves to.
                    constraint = new ResolvedTypeConstraint(siblings.First(s => s.GenericArgumentType.Name == constraintType.Name));
                }
                else if (constraintType.ContainsGenericParameters)
                {
                    constraint = new GenericParameterConstraint(constraintType, this, siblings);
                }
                else
                {
                    constraint = new TypeConstraint(constraintType);
                }
                var dependency = constraint as DependencyConstraint;
                if (dependency != null)
                {
                    dependency.CanSetTypeChanged += Dependency_CanSetTypeChanged;
                }
                m_constraints.Add(constraint);
            }
            m_programmaticConstraints = (ProgrammaticGenericParameterConstraintsAttribute[])genericTypeDefinition.GetCustomAttributes(typeof(ProgrammaticGenericParameterConstraintsAttribute), true);
        }

        private void Dependency_CanSetTypeChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(() => CanSetType);
        }

        /// <summary>
        /// Determines whether a type would satisfy the parameter's constraints.
        /// </summary>
        /// <param name="type">The candidate type.</param>
        public override bool ConstraintsSatisfied(Type type)
        {
            return base.ConstraintsSatisfied(type)
                && m_constraints.All(c => c.SatisfiesConstraint(type))
                && (type == null || m_programmaticConstraints.All(a => a.IsEligible(type, GenericArgumentType.Name)));
        }

        /// <summary>
        /// Detaches from and discards the constraints that listen to the siblings.
        /// </summary>
        protected override void OnDiscarding()
        {
            base.OnDiscarding();
            foreach (var dependency in m_constraints.OfType<DependencyConstraint>())
            {
                dependency.CanSetTypeChanged -= Dependency_CanSetTypeChanged;
                dependency.Discard();
            }
        }

        #endregion
    }
}
