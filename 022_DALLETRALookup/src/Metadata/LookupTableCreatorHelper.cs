using System;
using System.Collections.Generic;
using System.Linq;

namespace DALLETRA.Lookup.Metadata
{
    /// <summary>
    /// Caches id lookups for one rebuild; null results are cached too, so a missing id is only
    /// searched once.
    /// </summary>
    sealed class LookupTableCreatorHelper
    {
        private Dictionary<int, Type> m_indexedTypes = new Dictionary<int, Type>();
        private Dictionary<int, TableOutput> m_indexedTableOutputs = new Dictionary<int, TableOutput>();

        public Type GetTypeForId(LookupTableMetadata metadata, int typeId)
        {
            Type type;
            if (!(m_indexedTypes.TryGetValue(typeId, out type)))
            {
                var md = metadata.Types.FirstOrDefault(m => m.Id == typeId);
                // Null when no type has this id or the stored name is found in no loaded
                // assembly.
                type = (md == null) ? null : FindType(md.TypeName);
                m_indexedTypes[typeId] = type;
            }
            return type;
        }

        /// <summary>
        /// The name is stored without its assembly, so a type that Type.GetType cannot find, such
        /// as a user's enum, is looked up in the assemblies already loaded.
        /// </summary>
        private static Type FindType(string typeName)
        {
            return Type.GetType(typeName) ??
                AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null);
        }

        public TableOutput GetTableOutputForId(LookupTableMetadata metadata, int tableOutputId)
        {
            TableOutput to;
            if (!(m_indexedTableOutputs.TryGetValue(tableOutputId, out to)))
            {
                // Null when no output has this id, and that null is cached as well.
                to = metadata.TableOutputs.FirstOrDefault(t => t.Id == tableOutputId);
                m_indexedTableOutputs[tableOutputId] = to;
            }
            return to;
        }
    }
}
