/*
 * One level of a two-output lookup tree. Add registers the input name on the table returned by
 * Table, creates a child LookupEntry for it and appends that child to this level's nested list,
 * which Find searches in order. DefaultValues builds this level's fallback set under the table's
 * two output names, stamped with this level's RowNumber.
 */
using System;

namespace DALLETRA.Lookup {

    [Serializable]
    public abstract class Lookup<O1, O2> : Lookup {

        /// <summary>
        /// Left null by the name-only constructor; the tuple is what separates having no defaults
        /// from having defaults that happen to equal default(O1) and default(O2).
        /// </summary>
        private Tuple<O1, O2> m_defaultValues;

        internal Lookup(string name) : base(name) {
        }

        internal Lookup(string name, O1 defaultValue1, O2 defaultValue2) : base(name) {
            m_defaultValues = new Tuple<O1, O2>(defaultValue1, defaultValue2);
        }

        protected abstract LookupTable<O1, O2> Table { get; }

        private string Register<T>(string parameterName) {

            var pr = Table.GetRegister();
            return pr.RegisterParameter<T>(parameterName);

        }

        public LookupEntry<T, O1, O2> Add<T>(string parameterName, Operator<T> op) where T : IComparable<T> {
            parameterName = Register<T>(parameterName);

            var lookup = new LookupEntry<T, O1, O2>(Table, parameterName, op);
            AddNestedLookup(lookup);
            
            return lookup;
        }

        public LookupEntry<T, O1, O2> Add<T>(string parameterName, Operator<T> op, O1 defaultValue1, O2 defaultValue2) where T : IComparable<T> {
            // The entry is created with the name returned by the register, not with the caller's
            // argument.
            parameterName = Register<T>(parameterName);

            var lookup = new LookupEntry<T, O1, O2>(Table, parameterName, op, defaultValue1, defaultValue2);
            AddNestedLookup(lookup);
            
            return lookup;
        }

        public override OutputParameterSet DefaultValues {
            get {

                OutputParameterSet ops = null;

                if (m_defaultValues != null) {
                    ops = new OutputParameterSet(RowNumber);
                    ops.Add(Table.OutputName1, m_defaultValues.Item1);
                    ops.Add(Table.OutputName2, m_defaultValues.Item2);
                }

                return ops;
            }
        }

        public Lookup<O1, O2>[] GetNestedLookups() {
            return GetNestedLookups<Lookup<O1, O2>>();
        }
    }

}
