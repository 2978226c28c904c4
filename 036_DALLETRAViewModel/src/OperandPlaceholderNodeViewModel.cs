/*
 * An operand node under an operator in an expression tree that provides no description.
 */
namespace DALLETRA.ViewModel
{
    using System.Diagnostics.CodeAnalysis;
    using DALLETRA.MathExpressions;

    public sealed class OperandPlaceholderNodeViewModel : OperandNodeViewModel
    {
        internal OperandPlaceholderNodeViewModel(ParameterScope scope, OperatorNodeViewModel parent)
            : base(scope, parent)
        {
        }

        /// <summary>
        /// Returns null instead of text, so callers of GetDescription must handle a null result.
        /// </summary>
        public override string GetDescription()
        {
            return null;
        }
    }
}
