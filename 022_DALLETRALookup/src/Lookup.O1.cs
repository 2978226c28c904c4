/*
 * Single-output level of a lookup tree. Add validates and registers an input name on the owning
 * table, wraps it with an operator in a child entry and appends the child here. DefaultValues
 * turns the stored default into a one-item set named by the table's OutputName.
 */
using System;

namespace DALLETRA.Lookup {

    [Serializable]
    public abstract class Lookup<O1> : Lookup {

        private Tuple<O1> m_defaultValues;

        internal Lookup(string name) : base(name) {
        }

        /// <summary>
        /// A null O1 default still counts as a default, since only the tuple itself is checked for
        /// null.
        /// </summary>
        internal Lookup(string name, O1 defaultValue) : base(name) {
            m_defaultValues = new Tuple<O1>(defaultValue);
        }

        protected abstract LookupTable<O1> Table { get; }

        private string Register<T>(string parameterName) {

            var pr = Table.GetRegister();
            return pr.RegisterParameter<T>(parameterName);

        }

        public LookupEntry<T, O1> Add<T>(string parameterName, Operator<T> op) where T : IComparable<T> {
            parameterName = Register<T>(parameterName);

            var lookup = new LookupEntry<T, O1>(Table, parameterName, op);
            AddNestedLookup(lookup);
            
            return lookup;
        }

        public LookupEntry<T, O1> Add<T>(string parameterName, Operator<T> op, O1 defaultValue) where T : IComparable<T> {
            parameterName = Register<T>(parameterName);

            var lookup = new LookupEntry<T, O1>(Table, parameterName, op, defaultValue);
            AddNestedLookup(lookup);
            
            return lookup;
        }

        public override OutputParameterSet DefaultValues {
            get {

                OutputParameterSet ops = null;

                if (m_defaultValues != null) {
                    // The set carries RowNumber, which stays 0 until AssignRowNumbers has run over
                    // the tree.
                    ops = new OutputParameterSet(RowNumber);
                    ops.Add(Table.OutputName, m_defaultValues.Item1);
                }

                return ops;
            }
        }

        public Lookup<O1>[] GetNestedLookups() {
            return GetNestedLookups<Lookup<O1>>();
        }
    }

}
