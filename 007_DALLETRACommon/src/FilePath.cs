using System;
using System.ComponentModel;
using System.IO;

namespace DALLETRA.Common
{
    /// <summary>
    /// A class representing a path to a file (or non-existing file ready to be created) used by a UI component for extension-aware save and load operations.
    /// </summary>
    /// <remarks>
    /// This class is used for file saving and loading scenarios, not for understanding what a file really is.
    /// </remarks>
    [Serializable]
    [TypeConverter(typeof(FilePathConverter))]
    public sealed class FilePath
    {
        #region Fields

        /// <summary>
        /// The path to the file which may or may not exist.
        /// </summary>
        private String m_path;

        /// <summary>
        /// The initial directory for a file using this path.
        /// </summary>        
        private String m_initialDirectory;

        /// <summary>
        /// A description of a selected file to be stored.
        /// </summary>
        private String m_description;

        /// <summary>
        /// Gets a list of extensions which are valid for the given filter (should match the selected filter).
        /// </summary>        
        private String[] m_extensions;

        #endregion

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public FilePath()
        {
        }

        #region Properties

        /// <summary>
        /// Gets and sets the path to a loaded-in file.
        /// </summary>
        public String Path
        {
            get { return m_path; }
            set
            {
                m_path = value;
                // Only a non-blank path that parses updates the initial directory; otherwise the
                // earlier value is kept.
                SetInitialDirectory(value);
            }
        }

        /// <summary>
        /// Sets the initial directory on the instance.
        /// </summary>
        /// <param name="path"></param>
        private void SetInitialDirectory(String path)
        {
            if (String.IsNullOrWhiteSpace(path))
            {
                return;
            }

            try
            {
                // For a root path GetDirectoryName returns null, which clears the initial
                // directory.
                InitialDirectory = System.IO.Path.GetDirectoryName(path);
            }
            catch (System.IO.PathTooLongException)
            {
                // No initial directory
            }
            catch (ArgumentException)
            {
                // No initial directory due to invalid path; i.e. once Path it set, 
                // it may become invalid because it's not a fixed two-way mirror
            }
        }

        /// <summary>
        /// Converts the value of the current <see cref="FilePath "/> object to its equivalent <see cref="String"/> representation.
        /// </summary>
        /// <returns>The equivalent <see cref="String"/> representation of the value of the <see cref="FilePath "/> object.</returns>
        public override String ToString()
        {
            // Never returns null, so callers and converters can use the text directly.
            return this.Path ?? String.Empty;
        }

        /// <summary>
        /// Gets the initial directory for a file using this path.
        /// </summary>
        public String InitialDirectory
        {
            get { return m_initialDirectory; }
            private set { m_initialDirectory = value; }
        }

        /// <summary>
        /// Gets or sets the description of the file.
        /// </summary>
        public String Description 
        {
            get { return m_description; }
            set { m_description = value; }
        }

        /// <summary>
        /// Gets or sets the extensions which are valid for this file, without wildcard characters.
        /// </summary>
        public String[] Extensions 
        { 
            get { return m_extensions; } 
            set { m_extensions = value; }
        }

        /// <summary>
        /// Clones the instance and returns a copy.
        /// </summary>
        /// <returns>A copy of the instance.</returns>
        public FilePath Clone()
        {
            // The initial directory is rebuilt from Path by its setter; Extensions shares the same
            // array with the original.
            return new FilePath
            {
                Path = this.Path,
                Description = this.Description,
                Extensions = this.Extensions
            };
        }

        #endregion
    }
}
