/*
 * A one-output lookup node guarded by one operator on the input that shares the entry's name, read
 * as a T. Its constructors, one of which adds a default output for the base, null-check the owning
 * table and the operator and store them for Table and Operator.
 */
using System;

using DALLETRA.Common;
using DALLETRA.Serialization;

namespace DALLETRA.Lookup
{
    [Serializable]
    public sealed class LookupEntry<T, O1> : Lookup<O1>
        where T : IComparable<T>
    {
        private LookupTable<O1> m_table;

        internal LookupEntry(LookupTable<O1> table, string name, Operator<T> op)
            : base(name)
        {
            this.SetProperties(table, op);
        }

        internal LookupEntry(LookupTable<O1> table, string name, Operator<T> op, O1 defaultValue)
            : base(name, defaultValue)
        {
            this.SetProperties(table, op);
        }

        private void SetProperties(LookupTable<O1> table, Operator<T> op)
        {
            ArgumentValidator.CheckForNullReference(table, "table");
            ArgumentValidator.CheckForNullReference(op, "op");

            m_table = table;
            this.Operator = op;
        }

        protected override LookupTable<O1> Table
        {
            get { return m_table; }
        }

        [StateSignature(true)]
        internal Operator<T> Operator
        {
            get;
            private set;
        }

        public override OutputParameterSet Find(InputParameterSet ips)
        {
            T value;
            // Returns null on a missing input, a type mismatch or a failed test, e.g. Equal 5 with
            // input 6; otherwise base.Find decides.
            if (!ips.GetParameter(this.Name, out value) || !this.Operator.Test(value))
            {
                return null;
            }

            return base.Find(ips);
        }
    }
}
