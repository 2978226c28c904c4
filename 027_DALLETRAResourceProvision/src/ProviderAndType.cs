/*
 * Pairs a provider with the resource type it yields, or records a resource type with no provider.
 * The provider constructor gets the type from the provider's implementation of the generic
 * IResourceProvider interface and throws for objects that fail that check. ToString shows the
 * provider's name, while equality and hash codes depend on both members.
 */
using System;
using DALLETRA.Common;
using DALLETRA.Extensions;
namespace DALLETRA.ResourceProvision
{
    public sealed class ProviderAndType
	{
		#region Interface
        public ProviderAndType(IResourceProviderDescriptor provider)
        {
            ArgumentValidator.CheckForNullReference(provider, "provider");
            Type resourceType;
            // The out value from IsResourceProvider becomes ResourceType. A descriptor that fails
            // the check throws instead of producing a half-filled pair.
            if (!IsResourceProvider(provider.GetType(), out resourceType))
                throw new InvalidOperationException(string.Format("The supplied object does not implement {0}.", typeof(IResourceProvider<>).FullName));

            Provider = provider;
            ResourceType = resourceType;
        }
        public ProviderAndType(Type resourceType)
        {
            ArgumentValidator.CheckForNullReference(resourceType, "resourceType");
            Provider = null;
            ResourceType = resourceType;
        }

        public static bool IsResourceProvider(Type objType, out Type resourceType)
        {
            return objType.ImplementsSingleGenArgInterface(typeof(IResourceProvider<>), out resourceType);
        }

        public IResourceProviderDescriptor Provider
        {
            get;
            private set;
        }

        public Type ResourceType
        {
            get;
            private set;
        }
		#endregion

		#region Implementation

		#region Overrides
        public override string ToString()
        {
            // An entry built from a bare type has no provider, so it displays as an empty string.
            IResourceProviderDescriptor provider = Provider;
            if (provider != null)
                return provider.Name;

            return string.Empty;
        }
        public override bool Equals(object obj)
        {
            ProviderAndType other = obj as ProviderAndType;
            if (other == null)
                return false;

            // Provider is compared with == on an interface type, which is reference equality. Two
            // distinct provider objects with the same settings therefore count as different.
            return other.ResourceType == ResourceType
                && other.Provider == Provider;
        }
        public override int GetHashCode()
        {
            return HashCodeHelper.GetHashCode(ResourceType, Provider);
        }
		#endregion
		#endregion
	}
}
