using System;
using System.Linq;
using DALLETRA.Common.Attributes;
using DALLETRA.ResourceProvision;
using DALLETRA.TransformFramework.Features.Utilities;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Resources;
using DALLETRA.Common;

namespace DALLETRA.TransformFramework.ResourceProviders
{
	/// <summary>
	/// Represents a provider of projects read from a file.
	/// </summary>
    [Serializable]
    public sealed class FileBasedProjectProvider : FileBasedResourceProvider<IProject>
    {

        public FileBasedProjectProvider() : base() { }

		/// <summary>
		/// Gets the name of the resource provider.
		/// </summary>
        public override string Name
        {
            get
            {
                return TextResources.RPName_FileBasedProjectProvider;
            }
        }

		/// <summary>
		/// Gets the description of the resource provider.
		/// </summary>
        public override string Description
        {
            get
            {
				return TextResources.RPDescription_FileBasedProjectProvider;
            }
        }

		/// <summary>
		/// Ensures the defaults.
		/// </summary>
		/// <param name="fp">The file path.</param>
        protected override void EnsureDefaults(Common.FilePath fp)
        {
            fp.Description = TextResources.ProjectFileSelectorDialog_Filter;
            // Limits the file selection to the project extension only.
            fp.Extensions = new string[] {ProjectExtensions.ProjectFileExtension};
        }

		/// <summary>
		/// Gets the resource.
		/// </summary>
		/// <param name="path">The path.</param>
		/// <returns>Returns the resource from file.</returns>
        protected override ResourceProviderResult<IProject> GetResource(string path)
        {
			// Any exception from Load propagates to the caller; no failure result is built here.
			IProject project = ProjectExtensions.Load(path);

            return new ResourceProviderResult<IProject>(project);
        }

		/// <summary>
		/// Clones this instance.
		/// </summary>
		/// <returns>Returns a <see cref="FileBasedProjectProvider"/> clone of this instance</returns>
		public override FileBasedResourceProvider<IProject> Clone()
        {
            // Only FilePath is copied into the clone; all other state starts fresh.
            return new FileBasedProjectProvider()
            {
                FilePath = this.FilePath
            };
        }
    }
}
