/*
 * A two-output lookup node that checks the input named like the entry, as a T, with one operator
 * before the search continues. Each constructor null-checks the owning table, exposed as Table,
 * and the operator, whose setter is private, then stores both. One constructor also passes two
 * default outputs to the base.
 */
using System;

using DALLETRA.Common;
using DALLETRA.Serialization;

namespace DALLETRA.Lookup
{
    [Serializable]
    public sealed class LookupEntry<T, O1, O2> : Lookup<O1, O2>
        where T : IComparable<T>
    {
        private LookupTable<O1, O2> m_table;

        internal LookupEntry(LookupTable<O1, O2> table, string name, Operator<T> op)
            : base(name)
        {
            this.SetProperties(table, op);
        }

        internal LookupEntry(LookupTable<O1, O2> table, string name, Operator<T> op, O1 defaultValue1, O2 defaultValue2)
            : base(name, defaultValue1, defaultValue2)
        {
            this.SetProperties(table, op);
        }

        private void SetProperties(LookupTable<O1, O2> table, Operator<T> op)
        {
            ArgumentValidator.CheckForNullReference(table, "table");
            ArgumentValidator.CheckForNullReference(op, "op");

            m_table = table;
            this.Operator = op;
        }

        protected override LookupTable<O1, O2> Table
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
            // Null unless the input exists under this name, was added as T, and passes the
            // operator, e.g. LessThan 10 rejects 10.
            if (!ips.GetParameter(this.Name, out value) || !this.Operator.Test(value))
            {
                return null;
            }

            return base.Find(ips);
        }
    }
}
