/*
 * Generic payload pairing an owner object with typed data of type T.
 */
namespace DALLETRA.ViewModel.Reference
{
    internal struct WorkspaceOwnerInfo<T>
    {
        public object Owner;
        public T Data;
    }
}
