/*
 * Defines the five arithmetic nodes. Each reads its two operands through the indexer, turns them
 * into expression trees and joins them with the matching Expression factory. As parenthesised
 * binary operators they put themselves in brackets whenever they sit inside another operator, so
 * an Add under a Multiply shows as "(a + b) × c".
 */
using System;
using System.Linq.Expressions;

using DALLETRA.Resources;


namespace DALLETRA.MathExpressions
{
    [Serializable()]
    [OperandAttribute(typeof(TextResources), "Operand_Add")]
    public sealed class Add : ParenthesisedBinaryOperator
    {
        protected override string RepresentationStringFormat
        {
            get { return "{0} + {1}"; }
        }

        /// <summary>
        /// Both slots must be filled, or a null slot throws here; the compile path checks
        /// IsComplete first to catch this.
        /// </summary>
        public override Expression CreateExpression()
        {
            Expression addend = this[0].CreateExpression();
            Expression augend = this[1].CreateExpression();
            return Expression.Add(addend, augend);
        }
    }

    [Serializable()]
    [OperandAttribute(typeof(TextResources), "Operand_Divide")]
    public sealed class Divide : ParenthesisedBinaryOperator
    {
        /// <summary>
        /// Only 0 or 1 reach this method because GetPlaceholderName checks the index first, so the
        /// default branch stands for index 1.
        /// </summary>
        protected override string GetPlaceholderNameInternal(int index)
        {
            switch (index) {
                case (0):
                    return "numerator";
                default: //(1)
                    return "denominator";
            }
        }

        protected override string RepresentationStringFormat
        {
            get { return "{0} / {1}"; }
        }

        /// <summary>
        /// On double operands Expression.Divide follows floating-point rules, so dividing by zero
        /// gives infinity or NaN rather than an exception.
        /// </summary>
        public override Expression CreateExpression()
        {
            Expression dividend = this[0].CreateExpression();
            Expression divisor = this[1].CreateExpression();
            return Expression.Divide(dividend, divisor);
        }
    }

    [Serializable()]
    [OperandAttribute(typeof(TextResources), "Operand_Modulus")]
    public sealed class Modulus : ParenthesisedBinaryOperator
    {
        protected override string RepresentationStringFormat
        {
            get { return "{0} MOD {1}"; }
        }

        /// <summary>
        /// Expression.Modulo gives a remainder with the sign of the dividend, as C#'s % does: -7
        /// MOD 3 is -1, and 7.5 MOD 2 is 1.5.
        /// </summary>
        public override Expression CreateExpression()
        {
            Expression dividend = this[0].CreateExpression();
            Expression divisor = this[1].CreateExpression();
            return Expression.Modulo(dividend, divisor);
        }
    }

    [Serializable()]
    [OperandAttribute(typeof(TextResources), "Operand_Multiply")]
    public sealed class Multiply : ParenthesisedBinaryOperator
    {
        /// <summary>
        /// As in Divide, index 1 reaches the default branch only after the index has been checked.
        /// </summary>
        protected override string GetPlaceholderNameInternal(int index)
        {
            switch(index){
                case(0):
                    return "multiplicand";
                default://(1)
                    return "multiplier";
            }
        }

        protected override string RepresentationStringFormat
        {
            get { return "{0} × {1}"; }
        }

        public override Expression CreateExpression()
        {
            Expression multiplicand = this[0].CreateExpression();
            Expression multiplier = this[1].CreateExpression();
            return Expression.Multiply(multiplicand, multiplier);
        }
    }

    [Serializable()]
    [OperandAttribute(typeof(TextResources), "Operand_Subtract")]
    public sealed class Subtract : ParenthesisedBinaryOperator
    {
        protected override string RepresentationStringFormat
        {
            get { return "{0} - {1}"; }
        }

        /// <summary>
        /// Order matters: operand 0 is the minuend, so with 5 and 3 the result is 5 - 3 = 2.
        /// </summary>
        public override Expression CreateExpression()
        {
            Expression minuend = this[0].CreateExpression();
            Expression subtrahend = this[1].CreateExpression();
            return Expression.Subtract(minuend, subtrahend);
        }
    }
}
