/*
 * Converts lookup table metadata to and from JSON text with JavaScriptSerializer, turning any
 * serializer exception into a null result. Create chains parsing and table building, returning
 * null when the text does not deserialize.
 */
using System;
using System.Web.Script.Serialization;

namespace DALLETRA.Lookup.Metadata {
    
    public sealed class LookupTableMetadataJsonConverter {

        public static readonly string FileExtension = "json";

        private readonly JavaScriptSerializer m_serializer = new JavaScriptSerializer();

        public LookupTableMetadataJsonConverter() {
            
        }

        /// <summary>
        /// Any exception, including one from malformed JSON, yields null instead of propagating.
        /// </summary>
        public LookupTableMetadata Convert(string input) {

            try {
                return m_serializer.Deserialize<LookupTableMetadata>(input);
            }
            catch {
                return null;
            }

        }

        public string Convert(LookupTableMetadata metadata) {
            
            try {
                return m_serializer.Serialize(metadata);
            }
            catch {
                return null;
            }
            
        }

        /// <summary>
        /// Only the conversion is guarded; exceptions from CreateLookupTable reach the caller.
        /// </summary>
        public static ILookupTable Create(string json) {
            var ltmc = new LookupTableMetadataJsonConverter();
            
            var lts = ltmc.Convert(json);
            var lt = lts == null
                         ? null
                         : lts.CreateLookupTable();

            return lt;
        }

    }

}
