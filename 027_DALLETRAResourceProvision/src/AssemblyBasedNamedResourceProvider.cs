/*
 * Loads a named manifest resource out of an assembly and hands its raw bytes to a subclass, which
 * turns them into a T. The base classes turn the selected path into an Assembly, this class finds
 * the resource inside it, and the abstract byte overload does the conversion.
 */
using System;
using System.IO;
using System.Reflection;
using DALLETRA.Common;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.ResourceProvision
{
	[Serializable]
    public abstract class AssemblyBasedNamedResourceProvider<T> : AssemblyBasedResourceProvider<T> 
    {
        #region Fields
        private string m_resourceName;
        #endregion

        #region Interface
        #region IResourceProvider
        [LocalizedDescription(typeof(TextResources), "LD_AssemblyBasedNamedResourceProvider_ResourceName")]
        public string ResourceName
        {
            get
            {
                return m_resourceName;
            }
            set
            {
                m_resourceName = value;
            }
        }

        protected abstract ResourceProviderResult<T> GetResource(byte[] bytes);

        protected AssemblyBasedNamedResourceProvider()
        {

        }
		#endregion
		#endregion

		#region Implementation

		#region IResourceProvider

        protected sealed override ResourceProviderResult<T> GetResource(Assembly assembly)
        {
            // The name is read once into a local. A null, empty or whitespace name becomes a
            // failed result without attempting a lookup.
            string resName = ResourceName;
            if (string.IsNullOrWhiteSpace(resName))
                return new ResourceProviderResult<T>(TextResources.ResourceProvider_ResourceNameNotSet);

            // The assembly's simple name is used as a prefix, so assembly Foo with ResourceName
            // Images.logo.png is looked up as Foo.Images.logo.png.
            Stream stream = assembly.GetManifestResourceStream(string.Format("{0}.{1}", assembly.GetName().Name, resName));
            if (stream == null)
                return new ResourceProviderResult<T>(string.Format(TextResources.ResourceProvider_CouldNotFindResource, resName, assembly.Location));

            byte[] bytes;
            // The whole stream is copied into a buffer, and the using block disposes the stream
            // before the subclass ever sees the bytes.
            using (stream)
            {
                bytes = new byte[stream.Length];
                stream.Read(bytes, 0, bytes.Length);
            }
            return GetResource(bytes);
        }
		#endregion
		#endregion
    }
}
