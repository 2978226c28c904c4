/*
 * Narrows file-based provision to assemblies. The selected path is loaded for reflection only, and
 * the resulting Assembly is passed to a subclass, which must produce the resource.
 */
using System;
using System.Reflection;
using DALLETRA.Common;
using DALLETRA.Resources;

namespace DALLETRA.ResourceProvision
{
    [Serializable]
    public abstract class AssemblyBasedResourceProvider<T> : FileBasedResourceProvider<T>
    {
        #region Fields
        #endregion

        #region Interface
        #region IResourceProvider

        protected abstract ResourceProviderResult<T> GetResource(Assembly assembly);

        protected AssemblyBasedResourceProvider()
        {

        }
		#endregion
		#endregion

		#region Implementation
		#region IResourceProvider

        /// <summary>
        /// Gives the file selector its description and limits it to dll and exe files. The base
        /// class runs this on every FilePath it creates or is given.
        /// </summary>
        protected override void EnsureDefaults(FilePath fp)
        {
            fp.Description = TextResources.AssemblyBasedProjectProviderFileSelectorDialog_Filter;
            fp.Extensions = new string[] { "dll", "exe" };
        }

        protected sealed override ResourceProviderResult<T> GetResource(string path)
        {
            Assembly asembly = Assembly.ReflectionOnlyLoadFrom(path);
            return GetResource(asembly);
        }

        
        #endregion
        #endregion
    }
}
