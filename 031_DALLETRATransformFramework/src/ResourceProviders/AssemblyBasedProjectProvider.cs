using System;
using System.Runtime.Serialization;
using DALLETRA.ResourceProvision;
using DALLETRA.Serialization;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.ResourceProviders
{
    /// <summary>
    /// A resource provider that presents all projects from the resources stored in the current recipe.
    /// </summary>
    [Serializable]
    public sealed class AssemblyBasedProjectProvider : AssemblyBasedNamedResourceProvider<IProject>
    {
        /// <summary>
        /// Instantiates a new <see cref="AssemblyBasedProjectProvider"/>.
        /// </summary>
        public AssemblyBasedProjectProvider()
        {
        }

        #region Implementation of ResourceProvider

        /// <summary>
        /// Gets the name of the provider.
        /// </summary>
        public override string Name
        {
            get { return TextResources.RPName_AssemblyBasedProjectProvider; }
        }

        /// <summary>
        /// Gets the description of the resource provider.
        /// </summary>
        public override string Description
        {
            get { return TextResources.RPDescription_AssemblyBasedProjectProvider; }
        }

        /// <summary>
        /// When overridden in a derived class, gets the resource at the <see cref="BinaryBasedResourceProvider.FilePath"/>.
        /// </summary>
        /// <param name="bytes">The bytes to convert to a <see cref="ISerializable"/> resource.</param>
        /// <returns>The prepared resource.</returns>
        protected override ResourceProviderResult<IProject> GetResource(byte[] bytes)
        {
            var formatter = new GenericNormalisingBinaryFormatter();
            // The context and surrogate selector must be set before deserializing to take effect.
            // The File state is what serialization callbacks see as the stream context.
            formatter.Context = new StreamingContext(StreamingContextStates.File);
            formatter.SurrogateSelector = new CrossPlatformSurrogateSelector();

            // The deserialized project is wrapped as it comes back, without a null check.
            var recipe = bytes.DeserializeFromBytes<IProject>(formatter);
            return new ResourceProviderResult<IProject>(recipe);
        }

        /// <summary>
        /// Creates a duplicate copy of the current resource provider.
        /// </summary>
        /// <returns>A duplicate copy of the current resource provider.</returns>
        public override FileBasedResourceProvider<IProject> Clone()
        {
            // Only FilePath and ResourceName are carried over to the copy.
            var retValue = new AssemblyBasedProjectProvider();
            retValue.FilePath = FilePath;
            retValue.ResourceName = ResourceName;
            return retValue;
        }

        #endregion
    }
}
