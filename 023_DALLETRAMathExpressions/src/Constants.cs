/*
 * Supplies the fixed operands e and ln(10), each shown by a fixed symbol, and Literal for
 * arbitrary numbers, which is shown through the double's ToString.
 */
using System;

using DALLETRA.Resources;

namespace DALLETRA.MathExpressions
{
    [Serializable()]
    [OperandAttribute(typeof(TextResources), "Operand_E")]
    public sealed class E : Constant
    {
        public E()
            : base(Math.E)
        {
        }
        public override string Representation
        {
            get { return "e";}
        }
    }

    [Serializable()]
    [OperandAttribute(typeof(TextResources), "Operand_Ln10")]
    public sealed class Ln10 : Constant
    {
        public Ln10()
            : base(CoreValue)
        {
        }
        /// <summary>
        /// A static property is used because the base constructor's argument must be computed
        /// before the instance exists; Math.Log(10) is about 2.302585.
        /// </summary>
        private static double CoreValue
        {
            get { return Math.Log(10); }
        }
        public override string Representation
        {
            get { return "ln(10)"; }
        }
    }

    [Serializable()]
    [OperandAttribute(typeof(TextResources), "Operand_Literal")]
    public sealed class Literal : Constant
    {
        public Literal(double value)
            : base(value)
        {
        }
        public override string Representation
        {
            // double.ToString() formats with the current culture, so 1.5 may appear as "1,5" under
            // a culture that uses a decimal comma.
            get { return this.Value.ToString(); }
        }
    }
}
