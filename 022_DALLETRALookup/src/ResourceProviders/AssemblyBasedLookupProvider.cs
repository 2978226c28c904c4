using System;
using System.Linq;
using System.Text;
using DALLETRA.ResourceProvision;
using DALLETRA.Serialization;
using DALLETRA.Lookup.Metadata;
using DALLETRA.Resources;

namespace DALLETRA.Lookup.ResourceProviders
{
    /// <summary>
    /// Defines a lookup provider which instantiates a lookup table from an assembly resource (embedded or linked).
    /// </summary>
    [Serializable]
    public sealed class AssemblyBasedLookupProvider : AssemblyBasedNamedResourceProvider<ILookupTable>
    {
        /// <summary>
        /// Constructs a new instance of the AssemblyBasedLookupProvider class.
        /// </summary>
        public AssemblyBasedLookupProvider()
        {
        }

        /// <summary>
        /// Gets the name of the provider.
        /// </summary>
        public override string Name
        {
            get
            {
                return TextResources.RPName_AssemblyBasedLookupProvider;
            }
        }

        /// <summary>
        /// Gets a string description of the provider.
        /// </summary>
        public override string Description
        {
            get
            {
                return TextResources.RPDescription_AssemblyBasedLookupProvider;
            }
        }

        /// <summary>
        /// Returns the lookup table captured in a block of XML bytes.
        /// </summary>
        /// <param name="bytes">The XML as an array if bytes.</param>
        protected override ResourceProviderResult<ILookupTable> GetResource(byte[] bytes)
        {
            // Resource bytes are read as UTF-8 and then parsed exactly as a file-based table would
            // be.
            var xml = System.Text.Encoding.UTF8.GetString(bytes);

            return FileBasedLookupProvider.Convert(xml);
        }

        /// <summary>
        /// Creates a clone of the provider.
        /// </summary>
        public override FileBasedResourceProvider<ILookupTable> Clone()
        {
            // Only FilePath and ResourceName are copied; any other state starts out fresh in the
            // clone.
            return new AssemblyBasedLookupProvider { FilePath = FilePath, ResourceName = ResourceName };
        }
    }
}
