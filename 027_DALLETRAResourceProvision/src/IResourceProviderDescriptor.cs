/*
 * Cloneable name and description shared by resource providers.
 */
using System;
namespace DALLETRA.ResourceProvision
{
    public interface IResourceProviderDescriptor : ICloneable
    {
        string Name
        {
            get;
        }

        string Description
        {
            get;
        }

    }
}
