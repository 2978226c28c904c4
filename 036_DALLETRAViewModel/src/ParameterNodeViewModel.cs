namespace DALLETRA.ViewModel
{
    using DALLETRA.Extensions;
    using DALLETRA.MathExpressions;

    /// <summary>Represents an item in the expression editor tree view which wraps a Parameter.</summary>
    public sealed class ParameterNodeViewModel : DefinedOperandNodeViewModel
    {
        private static readonly string DefaultRepresentation = "x";
        /// <summary>
        /// Null until Build creates one or the second constructor supplies it. It is cleared
        /// whenever Representation changes, so the next Build asks Scope for a parameter with the
        /// new representation.
        /// </summary>
        private Parameter m_parameter;
        private string m_representation = DefaultRepresentation;

        /// <summary>Initializes a new instance of the ParameterNodeViewModel class.</summary>
        /// <param name="type">The System.Type instance to pass to the base class constructor.</param>
        /// <param name="displayName">The System.String instance to pass to the base class constructor.</param>
        /// <param name="scope">The DALLETRA.MathExpressions.ParameterScope instance to pass to the base class constructor.</param>
        /// <param name="parent">The DALLETRA.ViewModel.OperatorNodeViewModel instance to pass to the base class constructor.</param>
        internal ParameterNodeViewModel(System.Type type, string displayName, DALLETRA.MathExpressions.ParameterScope scope, OperatorNodeViewModel parent)
            : base(displayName, scope, parent)
        {
        }

        /// <summary>Initializes a new instance of the ParameterNodeViewModel class.</summary>
        /// <param name="op">
        /// The DALLETRA.MathExpressions.Parameter instance to use from which to initialize the Parameter property.
        /// </param>
        /// <param name="scope">
        /// The DALLETRA.MathExpressions.ParameterScope instance to pass to the base class constructor.
        /// </param>
        /// <param name="parent">
        /// The DALLETRA.ViewModel.OperatorNodeViewModel instance to pass to the base class constructor.
        /// </param>
        internal ParameterNodeViewModel(DALLETRA.MathExpressions.Parameter op, DALLETRA.MathExpressions.ParameterScope scope, OperatorNodeViewModel parent)
            : base(GetDisplayName(op), scope, parent)
        {
            // Assigned before Representation so that an invalid op.Representation falls back to
            // op's own value rather than "x".
            m_parameter = op;
            Representation = op.Representation;
            // The Representation setter drops the cached parameter, so op is kept again here.
            m_parameter = op;
        }

        /// <summary>Gets or sets the Representation property.</summary>
        public string Representation
        {
            get { return m_representation; }
            set
            {
                // The value is sanitised before comparing, so input that sanitises to the current
                // value raises no change and keeps the cached parameter.
                SantiseRepresentation(ref value);
                if (m_representation != value)
                {
                    m_representation = value;
                    OnPropertyChanged(() => Representation);
                    // Dropping the cached parameter forces Build to create a new one from Scope
                    // using the new representation.
                    m_parameter = null;
                    RequestDescriptionUpdate();
                }
            }
        }

        /// <summary>
        /// Null input, input that is empty once whitespace is removed, or input not starting with a
        /// letter is replaced by the existing parameter's representation, or by "x" when there is
        /// none. The replacement value is not checked again.
        /// </summary>
        private void SantiseRepresentation(ref string value)
        {
            if (value == null)
            {
                value = DefaultRepresentationOrExistingParameterRepresentation();
                return;
            }

            value = value.ExceptWhitespace();
            if (value == string.Empty)
            {
                value = DefaultRepresentationOrExistingParameterRepresentation();
                return;
            }

            if (!value.FirstCharacterIsAlpha())
            {
                value = DefaultRepresentationOrExistingParameterRepresentation();
            }
        }

        private string DefaultRepresentationOrExistingParameterRepresentation()
        {
            return (m_parameter != null)
                 ? m_parameter.Representation
                 : DefaultRepresentation;
        }

        /// <summary>Returns the DALLETRA.Extensions.MathExpressions.OperandExtensions.Representation property of the result of the DALLETRA.ViewModel.DefinabledOperandNodeViewModel.Build method.</summary>
        /// <returns>The DALLETRA.Extensions.MathExpressions.OperandExtensions.Representation property of the result of the DALLETRA.ViewModel.DefinabledOperandNodeViewModel.Build method.</returns>
        public override string GetDescription()
        {
            // Build caches its result in m_parameter, so asking for a description also fixes the
            // parameter that later builds return.
            var op = Build();
            return op.Representation;
        }

        /// <summary>Builds this visual node view-model.</summary>
        /// <returns>The built DALLETRA.MathExpressions.Operand instance.</returns>
        public override Operand Build()
        {
            // Scope is asked only when nothing is cached; the result is stored so repeated builds
            // return the same instance.
            Parameter op = m_parameter ?? Scope.Create(Representation);
            return m_parameter = op;
        }
    }
}
