/*
 * Base for providers whose resource comes from a file path. Callers use the parameterless
 * GetResource, which reads FilePath and passes its Path to the subclass's path overload. Any
 * exception thrown on that route becomes a failed result instead of propagating. Every FilePath
 * the property returns has passed through EnsureDefaults, either when it was assigned or when it
 * was lazily created.
 */
using DALLETRA.Common;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;
using System;
using System.ComponentModel;


namespace DALLETRA.ResourceProvision
{
    [Serializable]
    public abstract class FileBasedResourceProvider<T> : IResourceProvider<T> 
    {
        #region Fields
        private FilePath m_filePath;
        #endregion

        #region Interface
        #region IResourceProvider
        [Browsable(false)]
        public abstract string Name {get;}

        [Browsable(false)]
        public abstract string Description {get;}


        protected abstract void EnsureDefaults(FilePath fp);

        protected abstract ResourceProviderResult<T> GetResource(string path);

		public abstract FileBasedResourceProvider<T> Clone();

        protected FileBasedResourceProvider()
        {
        }
        #endregion
        #endregion

        #region ImplementationDetails
        #region FileSelector
        [LocalizedDescription(typeof(TextResources), "LD_FileBasedResourceProvider_FilePath")]
        [DisplayName("Path")]
        public FilePath FilePath
        {
            get
            {
                // The backing field is created and given defaults on first read, so the getter
                // does not return null. Setting null only clears the field until the next read.
                GetFilePath(ref m_filePath);
                return m_filePath;
            }
            set
            {
                if (value != null)
                    EnsureDefaults(value);
                m_filePath = value;
            }
        }
        private void GetFilePath(ref FilePath fp)
        {
            if (fp == null)
            {
                fp = new FilePath();
                EnsureDefaults(fp);
            }
        }
        #endregion

        public ResourceProviderResult<T> GetResource()
        {
            // Errors from the subclass, including loading the file, come back as a failed result
            // that carries the exception message.
            try
            {
                FilePath fp = FilePath;
                if (fp == null)
                    return new ResourceProviderResult<T>(TextResources.ResourceProvider_FilePathNotSet);

                return GetResource(fp.Path);
            }
            catch (Exception exp)
            {
                return new ResourceProviderResult<T>(exp.Message);
            }
        }
        object System.ICloneable.Clone()
        {
            return Clone();
        }
        #endregion
    }
}
