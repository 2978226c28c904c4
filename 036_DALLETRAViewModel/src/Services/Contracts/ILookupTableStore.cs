/*
 * Save and SaveAs take lookup table metadata and return a bool; Load reads it from a file path.
 */
using DALLETRA.Lookup.Metadata;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface ILookupTableStore
    {
        bool Save(LookupTableMetadata metadata);
        bool SaveAs(LookupTableMetadata metadata);
        LookupTableMetadata Load(string filePath);
    }
}
