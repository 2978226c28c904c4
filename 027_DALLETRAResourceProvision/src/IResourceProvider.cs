/*
 * Contract for an object that yields a resource of type T or a failure.
 */
namespace DALLETRA.ResourceProvision
{
    public interface IResourceProvider<T> : IResourceProviderDescriptor
    {
        ResourceProviderResult<T> GetResource();
    }
}
