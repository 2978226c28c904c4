/*
 * Root of a three-output lookup tree. The constructors validate and format the three output names
 * through the base FormatOutputNames. The table returns itself as Table, so entries added anywhere
 * below it register their inputs in its own ParameterRegister, created on the first registration.
 * InputParameters and OutputParameters describe the table's inputs and outputs as name and type
 * pairs.
 */
using System;
using System.Collections.Generic;

namespace DALLETRA.Lookup {
    
    [Serializable]
    public sealed class LookupTable<O1, O2, O3> : Lookup<O1, O2, O3>, ILookupTable {

        private ParameterRegister m_register;

        public LookupTable(string name, string outputName1, string outputName2, string outputName3) : base(name) {
            SetOutputNames(outputName1, outputName2, outputName3);
        }

        public LookupTable(string name, string outputName1, string outputName2, string outputName3, O1 defaultValue1, O2 defaultValue2, O3 defaultValue3) : base(name, defaultValue1, defaultValue2, defaultValue3) {
            SetOutputNames(outputName1, outputName2, outputName3);
        }

        /// <summary>
        /// The params array is formatted in place, so the properties get the formatted names; a
        /// duplicate or blank name throws from the constructor.
        /// </summary>
        private void SetOutputNames(params string[] outputNames) {

            FormatOutputNames(outputNames);

            OutputName1 = outputNames[0];
            OutputName2 = outputNames[1];
            OutputName3 = outputNames[2];

        }

        public string OutputName1 { get; private set; }

        public string OutputName2 { get; private set; }

        public string OutputName3 { get; private set; }

        protected override LookupTable<O1, O2, O3> Table {
            get { return this; }
        }

        internal ParameterRegister GetRegister() {
            if (m_register == null) {
                m_register = new ParameterRegister();
            }
            return m_register;
        }

        /// <summary>
        /// Empty until the first Add creates the register; otherwise a snapshot of the registered
        /// names and types.
        /// </summary>
        public KeyValuePair<string, System.Type>[] InputParameters {
            get {

                return m_register != null
                           ? m_register.RegisteredParameters
                           : new KeyValuePair<string, Type>[0];

            }
        }

        /// <summary>
        /// Built fresh on each read, pairing each formatted output name with its generic type in
        /// declaration order.
        /// </summary>
        public KeyValuePair<string, System.Type>[] OutputParameters {
            get {
                return new[] {
                                 new KeyValuePair<string, System.Type>(OutputName1, typeof(O1)),
                                 new KeyValuePair<string, System.Type>(OutputName2, typeof(O2)),
                                 new KeyValuePair<string, System.Type>(OutputName3, typeof(O3))
                             };
            }
        }

    }

}
