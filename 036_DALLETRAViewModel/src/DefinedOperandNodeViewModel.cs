/*
 * Tree node for an operand with a fixed display name that can build an Operand; GetDisplayName
 * takes the name from the operand type's OperandAttribute, or uses an unknown-operand text when
 * there is none.
 */
using System.Linq;
using DALLETRA.MathExpressions;
using DALLETRA.Extensions;

namespace DALLETRA.ViewModel
{
    public abstract class DefinedOperandNodeViewModel : OperandNodeViewModel
    {
        public abstract Operand Build();

        protected DefinedOperandNodeViewModel(string displayName, ParameterScope scope, OperatorNodeViewModel parent)
            : base(scope, parent)
        {
            DisplayName = displayName;
        }

        protected static string GetDisplayName(Operand op)
        {
            var type = op.GetType();
            // Inherited attributes are not looked up, so a subclass without its own
            // OperandAttribute gets the unknown text.
            var attribute = type.GetCustomAttributes<OperandAttribute>(false).FirstOrDefault();

            if (attribute != null)
                return attribute.DisplayName;

            return Resources.TextResources.Operand_Unknown;
        }
    }
}
