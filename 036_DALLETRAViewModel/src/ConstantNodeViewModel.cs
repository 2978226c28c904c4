/*
 * Wraps a Constant operand as a node of an expression tree. The constant is either created from
 * its type or taken as given. Its Representation serves as the description, and Build returns that
 * same instance.
 */
using System;
using DALLETRA.MathExpressions;

namespace DALLETRA.ViewModel
{
    public sealed class ConstantNodeViewModel : DefinedOperandNodeViewModel
    {
        private Constant m_constant;

        internal ConstantNodeViewModel(Type type, String displayName, ParameterScope scope, OperatorNodeViewModel parent)
            :
        base (displayName, scope, parent)
        {
            // Activator.CreateInstance needs an accessible parameterless constructor, and the cast
            // needs the type to be a Constant.
            m_constant = (Constant) (Activator.CreateInstance(type));
        }

        internal ConstantNodeViewModel(Constant op, ParameterScope scope, OperatorNodeViewModel parent)
            :
        base (GetDisplayName (op), scope, parent)
        {
            m_constant = op;
        }

        public override String GetDescription()
        {
            return (m_constant.Representation);
        }

        public override Operand Build()
        {
            return (m_constant);
        }
    }
}
