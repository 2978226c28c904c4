/*
 * Base of every lookup tree level: a validated name, an ordered list of child lookups created on
 * first Add, and a row number. Find returns the first child's non-null result, else this level's
 * DefaultValues. AssignRowNumbers numbers descendants only, so the root keeps RowNumber 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALLETRA.Serialization;

namespace DALLETRA.Lookup {
    
    [Serializable]
    public abstract class Lookup : ILookup {
        
        [StateSignature(true, OrderedEnumerable = true)]
        private List<Lookup> m_lookups;

        protected Lookup(string name) {

            if (string.IsNullOrWhiteSpace(name)) {
                throw new ArgumentException("Name can be neither null nor empty.");
            }
            Name = name;

        }

        public string Name { get; private set; }

        /// <summary>
        /// Blank names are rejected before formatting; uniqueness is checked after the in-place
        /// formatting with CaseAgnosticStringComparer, so two names that format alike throw.
        /// </summary>
        protected static void FormatOutputNames(string[] outputNames) {

            if (outputNames.Any(n => string.IsNullOrWhiteSpace(n))) {
                throw new ArgumentException("Output names can be neither null nor empty.");
            }

            for (int i = 0; i < outputNames.Length; i++) {
                outputNames[i] = ParameterRegister.FormatName(outputNames[i]);
            }

            var comparer = new CaseAgnosticStringComparer();
            if (outputNames.Length != outputNames.Distinct(comparer).Count()) {
                throw new ArgumentException("Output names must be unique.");
            }

        }

        protected void AddNestedLookup(Lookup lookup) {

            var lookups = GetNestedLookupList();
            lookups.Add(lookup);

        }

        private List<Lookup> GetNestedLookupList() {

            if (m_lookups == null) {
                m_lookups = new List<Lookup>();
            }
            return m_lookups;

        }

        /// <summary>
        /// Returns a new array on each call, empty when nothing was added; the Cast throws if a
        /// child is not a T.
        /// </summary>
        protected T[] GetNestedLookups<T>() where T : Lookup {

            return m_lookups == null 
                       ? s_noLookups.Cast<T>().ToArray()
                       : m_lookups.Cast<T>().ToArray();

        }

        /// <summary>
        /// With children A and B, if A returns null and B returns a set, B's set wins and later
        /// children are skipped; if all return null, the level's own DefaultValues, possibly null,
        /// is returned.
        /// </summary>
        public virtual OutputParameterSet Find(InputParameterSet ips) {

            OutputParameterSet ops = null;

            if (m_lookups != null) {
            
                for (int i = 0; i < m_lookups.Count; i++) {
                    ops = m_lookups[i].Find(ips);
                    if (ops != null) {
                        break;
                    }
                }

            }

            return ops ?? DefaultValues;
        }
      
        public abstract OutputParameterSet DefaultValues { get; }

        public int RowNumber { get; private set; }

        public void AssignRowNumbers() {

            var index = 1;

            AssignRowNumbers(ref index);

        }

        /// <summary>
        /// Pre-order numbering through the shared ref counter: children A (with child A1) and B
        /// become A=1, A1=2, B=3.
        /// </summary>
        void AssignRowNumbers(ref int index) {
            
            foreach (var l in GetNestedLookups<Lookup>()) {
                l.RowNumber = index++;

                l.AssignRowNumbers(ref index);
            }

        }

        private static readonly Lookup[] s_noLookups = new Lookup[0];

    }

}
