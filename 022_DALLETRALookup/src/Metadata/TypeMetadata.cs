/*
 * Pairs a numeric type id used across the metadata with a type name.
 */
namespace DALLETRA.Lookup.Metadata {

    public sealed class TypeMetadata {

        public TypeMetadata() {
            
        }

        public int Id { get; set; }

        public string TypeName { get; set; }

    }

}
