/*
 * Root of the expression model. Every node supplies a text form, a completeness flag, the
 * parameters it depends on and an expression tree. The CompileFor methods combine these: they
 * check completeness, build the body, collect the parameters in the order IdentifyParameters
 * yields them, and compile a lambda whose arguments follow that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace DALLETRA.MathExpressions {
    [Serializable()]
    public abstract class Operand {
        public abstract string Representation { get; }
        /// <summary>
        /// Form used when this node sits inside another operator; operators override it to add
        /// brackets where needed.
        /// </summary>
        public virtual string ContainedRepresentation {
            get { return this.Representation; }
        }
        /// <summary>
        /// Empty operator slots print as "?", so incomplete trees can still be shown: an Add with
        /// operand a and no second operand shows "a + ?".
        /// </summary>
        protected string GetRepresentation(Operand operand, bool asContained) {
            if (operand == null) {
                return "?";
            }
            else if(asContained){
                return operand.ContainedRepresentation;
            }
            else{
                return operand.Representation;
            }
        }
        public override string ToString() {
            return this.Representation;
        }
        public abstract bool IsComplete { get; }
        /// <summary>
        /// Leaves without parameters yield nothing; Operator and Parameter override this.
        /// </summary>
        public virtual IEnumerable<Parameter> IdentifyParameters() {
            yield break;
        }
        public abstract Expression CreateExpression();
        /// <summary>
        /// Each typed variant needs the tree to hold exactly that many distinct parameters;
        /// otherwise Expression.Lambda throws ArgumentException because the delegate signature does
        /// not match.
        /// </summary>
        public Func<double> CompileForZeroParams() {
            return this.Compile<Func<double>>();
        }
        public Func<double, double> CompileForOneParam() {
            return this.Compile<Func<double, double>>();
        }
        public Func<double, double, double> CompileForTwoParams() {
            return this.Compile<Func<double, double, double>>();
        }
        public Func<double, double, double, double> CompileForThreeParams() {
            return this.Compile<Func<double, double, double, double>>();
        }
        public Func<double, double, double, double, double> CompileForFourParams() {
            return this.Compile<Func<double, double, double, double, double>>();
        }
        public Func<double, double, double, double, double, double> CompileForFiveParams() {
            return this.Compile<Func<double, double, double, double, double, double>>();
        }
        public Func<double, double, double, double, double, double, double> CompileForSixParams() {
            return this.Compile<Func<double, double, double, double, double, double, double>>();
        }
        public Func<double, double, double, double, double, double, double, double> CompileForSevenParams() {
            return this.Compile<Func<double, double, double, double, double, double, double, double>>();
        }
        public Func<double, double, double, double, double, double, double, double, double> CompileForEightParams() {
            return this.Compile<Func<double, double, double, double, double, double, double, double, double>>();
        }
        public Func<double, double, double, double, double, double, double, double, double, double> CompileForNineParams() {
            return this.Compile<Func<double, double, double, double, double, double, double, double, double, double>>();
        }
        public Func<double, double, double, double, double, double, double, double, double, double, double> CompileForTenParams() {
            return this.Compile<Func<double, double, double, double, double, double, double, double, double, double, double>>();
        }
        public Func<double, double, double, double, double, double, double, double, double, double, double, double> CompileForElevenParams() {
            return this.Compile<Func<double, double, double, double, double, double, double, double, double, double, double, double>>();
        }
        public Func<double, double, double, double, double, double, double, double, double, double, double, double, double> CompileForTwelveParams() {
            return this.Compile<Func<double, double, double, double, double, double, double, double, double, double, double, double, double>>();
        }
        /// <summary>
        /// Lets Expression.Lambda infer the delegate type from the parameter count, for callers
        /// that don't know it ahead of time; the result must be cast or invoked dynamically.
        /// </summary>
        public Delegate CompileForMultipleParams() {
            Expression expression;
            ParameterExpression[] parameterExpressions;
            CreateExpression(out expression, out parameterExpressions);
            return Expression.Lambda(expression, parameterExpressions).Compile();
        }
        private T Compile<T>() {
            Expression expression;
            ParameterExpression[] parameterExpressions;
            CreateExpression(out expression, out parameterExpressions);
            return Expression.Lambda<T>(expression, parameterExpressions).Compile();
        }
        /// <summary>
        /// Completeness is checked first, so null slots raise a clear InvalidOperationException
        /// instead of failing inside some node's CreateExpression. The body and the parameter list
        /// share ParameterExpression objects because Parameter caches its expression, and the Cast
        /// succeeds because Parameter creates ParameterExpression nodes.
        /// </summary>
        private void CreateExpression(out Expression expression, out ParameterExpression[] parameterExpressions) {
            CheckIsComplete();
            expression = this.CreateExpression();
            parameterExpressions = this.IdentifyParameters().Select((p) => p.CreateExpression()).Cast<ParameterExpression>().ToArray();
        }
        private void CheckIsComplete() {
            if (!this.IsComplete) {
                throw new InvalidOperationException("This operand cannot be compiled because it is not fully formed.");
            }
        }
        /// <summary>
        /// Walks the tree on every read, and unlike GetParameterNames it also works on incomplete
        /// trees, since null slots are skipped.
        /// </summary>
        public int ParameterCount {
            get { return this.IdentifyParameters().Count(); }
        }
        /// <summary>
        /// Builds the whole expression just to read the names, so it throws on an incomplete tree;
        /// the names come back in the compiled delegate's argument order.
        /// </summary>
        public string[] GetParameterNames() {
            Expression expression;
            ParameterExpression[] parameterExpressions;
            this.CreateExpression(out expression, out parameterExpressions);
            return parameterExpressions.Select((pe) => pe.Name).ToArray();
        }
    }
}
