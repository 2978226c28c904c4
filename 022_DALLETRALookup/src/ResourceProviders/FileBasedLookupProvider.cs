/*
 * Resource provider that loads a lookup table from a JSON metadata file. GetResource reads the
 * file's text and Convert builds the table through the JSON converter, wrapping either the table
 * or an error message in a ResourceProviderResult.
 */
using System;
using DALLETRA.Common;
using DALLETRA.Lookup.Metadata;
using DALLETRA.ResourceProvision;
using DALLETRA.Resources;
using DALLETRA.Serialization;

namespace DALLETRA.Lookup.ResourceProviders {

    [Serializable]
    public sealed class FileBasedLookupProvider : FileBasedResourceProvider<ILookupTable> {

        public FileBasedLookupProvider() {

        }

        public override string Name { get { return TextResources.RPName_FileBasedLookupProvider; } }

        public override string Description { get { return TextResources.RPDescription_FileBasedLookupProvider; } }

        protected override void EnsureDefaults(FilePath fp) {
            fp.Description = TextResources.LookupTableFileSelectorDialog_Filter;
            // Sets the file filter description and the single allowed extension to the JSON
            // converter's extension.
            fp.Extensions = new[] { LookupTableMetadataJsonConverter.FileExtension };
        }

        protected override ResourceProviderResult<ILookupTable> GetResource(string path) {

            var json = FileSaver.LoadString(path);

            return Convert(json);

        }

        internal static ResourceProviderResult<ILookupTable> Convert(string json) {

            ResourceProviderResult<ILookupTable> result;

            var lt = LookupTableMetadataJsonConverter.Create(json);

            // A null from Create, whether the JSON failed to deserialize or no table was built,
            // becomes an error result formatted with the full JSON text as its argument.
            if (lt == null) {
                result = new ResourceProviderResult<ILookupTable>(string.Format(TextResources.ResourceProvider_CouldNotConvertLookupTableMetadata, json));
            }
            else {
                result = new ResourceProviderResult<ILookupTable>(lt);
            }

            return result;

        }

        public override FileBasedResourceProvider<ILookupTable> Clone() {
            // Sets the same FilePath on a new provider.
            return new FileBasedLookupProvider { FilePath = FilePath };
        }

    }

}
