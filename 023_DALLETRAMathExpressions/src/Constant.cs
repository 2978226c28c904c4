/*
 * Base for fixed-value operands: it holds a double set at construction, reports itself complete
 * and compiles to a constant node.
 */
using System;
using System.Linq.Expressions;

namespace DALLETRA.MathExpressions {
    [Serializable()]
    public abstract class Constant : Operand {
        private double m_value;
        protected Constant(double value) {
            m_value = value;
        }
        public double Value {
            get { return m_value; }
        }
        public override bool IsComplete {
            get { return true; }
        }
        /// <summary>
        /// Constants declare no parameters, so a tree made only of constants compiles with
        /// CompileForZeroParams.
        /// </summary>
        public override Expression CreateExpression() {
            return Expression.Constant(this.Value);
        }
    }
}
