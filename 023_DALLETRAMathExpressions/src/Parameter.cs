/*
 * Named variable node, made through ParameterScope. It reports itself complete, lists itself as
 * its only parameter and compiles to a ParameterExpression of type double.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

using DALLETRA.Resources;


namespace DALLETRA.MathExpressions {
    [Serializable()]
    [OperandAttribute(typeof(TextResources), "Operand_Parameter")]
    public sealed class Parameter : Operand {
        private string m_representation;
        /// <summary>
        /// Not serialised, so a deserialised Parameter builds a fresh expression on first use.
        /// </summary>
        [NonSerialized()]
        private Expression m_expression;
        internal Parameter(string representation) {
            m_representation = representation;
        }
        public override bool IsComplete {
            get { return true; }
        }
        public override string Representation {
            get { return m_representation; }
        }
        public override IEnumerable<Parameter> IdentifyParameters() {
            yield return this;
        }
        public override Expression CreateExpression() {
            // The expression is cached so that every occurrence of this parameter, and the
            // lambda's parameter list, share one ParameterExpression object. Expression trees bind
            // parameters by reference, so separate objects would be left unbound and compiling
            // would fail.
            if (m_expression == null) {
                m_expression = Expression.Parameter(typeof(double), this.Representation);
            }
            return m_expression;
        }
    }
}
