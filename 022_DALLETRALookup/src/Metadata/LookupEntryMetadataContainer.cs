/*
 * Plain data shape shared by table and entry metadata: a name, default output values and nested
 * entries, with both lists starting empty rather than null.
 */
using System.Collections.Generic;

namespace DALLETRA.Lookup.Metadata {
    
    public abstract class LookupEntryMetadataContainer {

        protected LookupEntryMetadataContainer() {
            DefaultValues = new List<LookupOutputParameter>();
            LookupEntries = new List<LookupEntryMetadata>();
        }

        public string Name { get; set; }

        public List<LookupOutputParameter> DefaultValues { get; set; }

        public List<LookupEntryMetadata> LookupEntries { get; set; }

    }

}
