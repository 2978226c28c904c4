/*
 * Root of a single-output lookup tree, acting as its own Table so all nested entries register
 * their inputs in this table's lazily created ParameterRegister. The output name is checked and
 * formatted before use.
 */
using System;
using System.Collections.Generic;

namespace DALLETRA.Lookup {

    [Serializable]
    public sealed class LookupTable<O1> : Lookup<O1>, ILookupTable {

        private ParameterRegister m_register;

        public LookupTable(string name, string outputName) : base(name) {
            SetOutputName(outputName);
        }

        public LookupTable(string name, string outputName, O1 defaultValue) : base(name, defaultValue) {
            SetOutputName(outputName);
        }

        private void SetOutputName(string outputName) {

            // The name is wrapped in an array so the shared FormatOutputNames can validate and
            // rewrite it in place; the formatted value is then read back.
            var names = new[] {outputName};

            FormatOutputNames(names);

            OutputName = names[0];

        }

        public string OutputName { get; private set; }

        protected override LookupTable<O1> Table {
            get { return this; }
        }

        internal ParameterRegister GetRegister() {
            if (m_register == null) {
                m_register = new ParameterRegister();
            }
            return m_register;
        }

        public KeyValuePair<string, System.Type>[] InputParameters {
            get {

                // No register means no entry was ever added, giving an empty array.
                return m_register != null 
                           ? m_register.RegisteredParameters 
                           : new KeyValuePair<string, Type>[0];

            }
        }

        public KeyValuePair<string, System.Type>[] OutputParameters {
            get {
                return new[] { new KeyValuePair<string, System.Type>(OutputName, typeof(O1)) };
            }
        }

    }

}
