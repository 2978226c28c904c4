/*
 * Wraps a numeric Literal operand as an editable node of an expression tree. Each change to Value
 * replaces the held Literal and asks for the description to refresh, and Build hands the current
 * Literal to whatever assembles the expression.
 */
using System.Linq.Expressions;
using DALLETRA.MathExpressions;

namespace DALLETRA.ViewModel
{
    public sealed class LiteralNodeViewModel : DefinedOperandNodeViewModel
    {
        private Literal m_literal;
        private double m_value;

        internal LiteralNodeViewModel(string displayName, ParameterScope scope, OperatorNodeViewModel parent)
            : base(displayName, scope, parent)
        {
            // Starts at 0.0, which matches m_value's default, so Value and the built Literal agree
            // before any edit.
            m_literal = new Literal(default(double));
        }

        internal LiteralNodeViewModel(Literal op, ParameterScope scope, OperatorNodeViewModel parent) :
            base(GetDisplayName(op), scope, parent)
        {
            m_literal = op;
            m_value = m_literal.Value;
        }

        public double Value
        {
            get { return m_value; }
            set
            {
                // When SetProperty reports a change, a new Literal replaces the old one; assigning
                // an equal number leaves both untouched.
                if (SetProperty(ref m_value, value, () => Value))
                {
                    m_literal = new Literal(value);
                    RequestDescriptionUpdate();
                }
            }
        }

        public override string GetDescription()
        {
            return m_literal.Representation;
        }

        public override Operand Build()
        {
            return m_literal;
        }
    }
}
