/*
 * Data form of a whole lookup table, adding the type list and the table output list to the shared
 * container shape. The static CreateMetadata overloads hand a one-, two- or three-output table to
 * the matching helper, and CreateLookupTable goes back through LookupTableMetadataHelper.
 */
using System;
using System.Collections.Generic;

namespace DALLETRA.Lookup.Metadata {

    public sealed class LookupTableMetadata : LookupEntryMetadataContainer {

        public LookupTableMetadata() {
            Types = new List<TypeMetadata>();
            TableOutputs = new List<TableOutput>();
        }

        public List<TypeMetadata> Types { get; set; }

        public List<TableOutput> TableOutputs { get; set; }

        public static LookupTableMetadata CreateMetadata<O>(LookupTable<O> lt) {
            return OneOutputLookupTableMetadataHelper.CreateMetadata(lt);
        }

        public static LookupTableMetadata CreateMetadata<O1, O2>(LookupTable<O1, O2> lt) {
            return TwoOutputLookupTableMetadataHelper.CreateMetadata(lt);
        }

        public static LookupTableMetadata CreateMetadata<O1, O2, O3>(LookupTable<O1, O2, O3> lt) {
            return ThreeOutputLookupTableMetadataHelper.CreateMetadata(lt);
        }

        public ILookupTable CreateLookupTable() {
            return LookupTableMetadataHelper.CreateLookupTable(this);
        }

        /// <summary>
        /// Working id maps: GetLookupEntryMetadata indexes TypeIds by the entry's input type and
        /// passes OutputIds on, so both must hold those keys before entries are converted.
        /// </summary>
        internal Dictionary<Type, int> TypeIds { get; set; }

        internal Dictionary<string, int> OutputIds { get; set; }

    }

}
