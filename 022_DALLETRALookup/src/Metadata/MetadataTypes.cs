/*
 * Plain settable classes that describe a lookup table as data. They cover outputs with ids and
 * type ids, entries with a type id, operators and nested entries, and operators whose thresholds
 * are kept as text.
 */
using System.Collections.Generic;

namespace DALLETRA.Lookup.Metadata
{
    public sealed class TableOutput
    {
        public TableOutput()
        { }

        public int Id
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public int TypeId
        {
            get;
            set;
        }
    }

    public sealed class LookupOutputParameter
    {
        public LookupOutputParameter()
        { }

        /// <summary>
        /// Refers to a TableOutput by its Id; the value itself is kept as text.
        /// </summary>
        public int TableOutputId
        {
            get;
            set;
        }

        public string Value
        {
            get;
            set;
        }
    }

    public sealed class LookupEntryMetadata
        : LookupEntryMetadataContainer
    {
        public LookupEntryMetadata()
        {
            // Starts non-null, so exporters can AddRange onto it directly.
            this.Operators = new List<EntryOperator>();
        }

        public int TypeId
        {
            get;
            set;
        }

        public List<EntryOperator> Operators
        {
            get;
            set;
        }
    }

    public sealed class EntryOperator
    {
        public EntryOperator()
        { }

        public OperatorType Type
        {
            get;
            set;
        }

        /// <summary>
        /// Kept as text and turned into a typed threshold when
        /// LookupTableMetadataHelper.CreateOperator&lt;T&gt; rebuilds the operator.
        /// </summary>
        public string Threshold
        {
            get;
            set;
        }
    }
}
