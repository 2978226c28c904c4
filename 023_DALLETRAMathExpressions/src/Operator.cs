/*
 * Base for nodes with a fixed number of child operands. It owns the slot array and checks indexes,
 * and it derives completeness and parameters from the children. It builds its text by formatting
 * the children's contained forms into the subclass's RepresentationStringFormat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace DALLETRA.MathExpressions
{
    [Serializable()]
    public abstract class Operator : Operand
    {
        private int m_operandCount;
        private Operand[] m_operands;

        /// <summary>
        /// Slots start out null, so a new operator is incomplete until every slot is filled.
        /// </summary>
        protected Operator(int operandCount) {
            if (operandCount < 1) {
                throw new ArgumentOutOfRangeException("operandCount");
            }
            this.OperandCount = operandCount;
            m_operands = new Operand[operandCount];
        }
        public int OperandCount {
            get { return m_operandCount; }
            private set { m_operandCount = value; }
        }
        public Operand this[int index] {
            get {
                CheckIndex(index);
                return m_operands[index];
            }
            set {
                CheckIndex(index);
                m_operands[index] = value;
            }
        }
        public string GetPlaceholderName(int index) {
            CheckIndex(index);
            return this.GetPlaceholderNameInternal(index);
        }
        /// <summary>
        /// Default names: a single slot is "operand", otherwise the slots are "operand0",
        /// "operand1" and so on.
        /// </summary>
        protected virtual string GetPlaceholderNameInternal(int index) {
            string name = "operand";
            if (this.OperandCount == 1) {
                return name;
            }
            return string.Format("{0}{1}", name, index);
        }
        private void CheckIndex(int index) {
            // Valid indexes run from 0 to OperandCount - 1, so a binary operator accepts only 0
            // and 1.
            if (index < 0 || index > this.OperandCount - 1) {
                throw new ArgumentOutOfRangeException("index");
            }
        }
        public override bool IsComplete {
            get {
                // A null slot makes the node incomplete, and completeness is checked recursively
                // down the whole tree.
                return m_operands.All((Operand o) => { return o == null ? false : o.IsComplete; });
            }
        }
        public override string Representation {
            get{
                // Children are formatted in contained form so that bracketing subclasses get
                // wrapped: an Add inside a Multiply gives "(a + b) × c".
                return string.Format(RepresentationStringFormat, this.GetOperandRepresentations(true));
            }
        }
        public override string ContainedRepresentation {
            get {
                return string.Format(this.ContainedRepresentationStringFormat, this.GetOperandRepresentations(true));
            }
        }
        protected virtual string ContainedRepresentationStringFormat {
            get { return this.RepresentationStringFormat; }
        }
        protected string[] GetOperandRepresentations(bool asContained) {
            return m_operands.Select((Operand o) => { return this.GetRepresentation(o, asContained); }).ToArray();
        }
        public override IEnumerable<Parameter> IdentifyParameters() {
            // Null slots are skipped, and Distinct removes repeats of the same Parameter object,
            // so x used twice counts once.
            return m_operands.Where((Operand o) => { return o != null; }).SelectMany((Operand o) => { return o.IdentifyParameters(); }).Distinct();
        }
        protected abstract string RepresentationStringFormat { get; }
    }
}
