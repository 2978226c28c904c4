using System;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using DALLETRA.Common.Attributes;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.Text {
    /// <summary>
    ///     Represent an iterative pattern matching operation over the set of mutable elements of type
    ///     String.
    /// </summary>
    [Serializable]
    [FeatureCategory(typeof(TextResources), "Category_Text")]
    [FeatureConnectorDescription("SetExpression", typeof(TextResources), "FCD_MatchBase_SetExpression")]
    [FeatureConnectorDescription("In", typeof(TextResources), "FCD_MatchBase_In")]
    public abstract class MatchBase : ConnectorHost {
        // serialised state
        [OptionalField]
        private Regex m_expression;

        /// <summary>Initializes a new instance of the <see cref="MatchBase"/> class.</summary>
        protected MatchBase() {}
        
        /// <summary>Initializes a new instance of the <see cref="MatchBase"/> class.</summary>
        /// <param name="name">The least qualified name of the object.</param>
        protected MatchBase(string name) : base(name) {}

        /// <summary>Adds the default plugs.</summary>
        protected override void AddDefaultPlugs() {
            base.AddDefaultPlugs();
            // The expression can be supplied at run time through this plug or at design time
            // through the Expression property.
            AddPlug<Regex>("SetExpression", SetExpression);
            AddPlug<string>("In", SetString);
        }

        /// <summary>Gets or sets the regular expression to match against.</summary>
        [LocalizedCategory(typeof(TextResources), "Category_Behaviour")]
        [LocalizedDescription(typeof(TextResources), "LD_MatchBase_Expression")]
        public Regex Expression {
            get { return m_expression; }
            set { m_expression = value; }
        }

        /// <summary>Sets the regular expression to match against.</summary>
        /// <param name="expression">The regular expression to match against.</param>
        protected virtual void SetExpression(Regex expression) {
            Expression = expression;
        }

        /// <summary>Sets the <paramref name="value"/> to test.</summary>
        /// <param name="value">The input string.</param>
        protected virtual void SetString(string value) {
            Regex expression = Expression;
            // If Throw does not halt, Apply is still called with a null expression.
            if (expression == null)
                Throw(TextResources.ErrMsg_RegularExpressionNotSet, true);

            // A null value is passed on, and implementations have to handle it.
            Apply(value, expression);
        }

        /// <summary>Applies the specified pattern to the <paramref name="value"/> string.</summary>
        /// <param name="value">The string to match against; may be null.</param>
        /// <param name="expression">The pattern to match.</param>
        protected abstract void Apply(string value, Regex expression);
    }
}
