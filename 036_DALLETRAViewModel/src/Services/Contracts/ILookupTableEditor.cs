/*
 * Declares four parameterless operations for editing a lookup table and its entries.
 */
namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface ILookupTableEditor
    {
        void Clear();
        void OpenLookupTable();
        void AddLookupEntry();
        void AddChildLookupEntry();
    }
}
