namespace DALLETRA.TransformFramework.Features.FileManipulation
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Security;
    using Attributes;
    using Common.Attributes;
    using Events;
    using Resources;
    using Server;

    /// <summary>
    /// Recursively copies the contents of a directory to a new location, triggering the Copied socket when finished.
    /// </summary>
    [Serializable]
    [FeatureCategory(typeof(TextResources), "Category_FileManipulation")]
    [Feature(
        ResourceType = typeof(TextResources),
        UserFacing = true,
        TemplateNameKey = "Template_DirectoryCopier",
        DescriptionKey = "Description_DirectoryCopier"
        )]
    [FeatureConnectorDescription("Source", typeof(TextResources),
        "FCD_DirectoryCopier_Source")]
    [FeatureConnectorDescription("CopyTo", typeof(TextResources),
        "FCD_DirectoryCopier_CopyTo")]
    [FeatureConnectorDescription("Copied", typeof(TextResources),
        "FCD_DirectoryCopier_Copied")]
    public class DirectoryCopier : BusyCoordinator
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryCopier"/> class.
        /// </summary>
        public DirectoryCopier()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryCopier"/> class with the given name.
        /// </summary>
        /// <param name="name">The name of the new feature.</param>
        public DirectoryCopier(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Adds plugs to this feature.
        /// </summary>
        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();

            this.AddPlug<string>("Source", SetSource);
            this.AddPlug<string>("CopyTo", CopyTo);
        }
        /// <summary>
        /// Adds sockets to this feature.
        /// </summary>
        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();

            this.AddSocket<string>("Copied");
        }

        /// <summary>
        /// The "Copied" socket.
        /// </summary>
        protected ISocket CopiedSocket
        {
            get
            {
                if (m_copiedSocket == null)
                {
                    m_copiedSocket = GetSocketByName("Copied");
                }
                return m_copiedSocket;
            }
        }
        [NonSerialized]
        private ISocket m_copiedSocket;

        /// <summary>
        /// A default handler that updates <see cref="SourceDirectoryName"/>.
        /// </summary>
        /// <param name="sourceDirectoryName">The new source directory name.</param>
        protected virtual void SetSource(string sourceDirectoryName)
        {
            m_sourceDirName = sourceDirectoryName;
        }

        /// <summary>
        /// Copies the directory contents to the specified destination and triggers the Copied socket.
        /// </summary>
        /// <param name="destDirName">The destination to copy the directory to.</param>
        protected virtual void CopyTo(string destDirName)
        {
            // The copy runs synchronously and any failure raised through Throw happens before the
            // socket fires, so "Copied" signals a completed copy.
            DirectoryCopy(SourceDirectoryName, destDirName, OverwriteFiles);
            // The destination path, not the source, is passed on so downstream features can work
            // on the copy.
            TriggerSocket(CopiedSocket, destDirName);
        }

        /// <summary>
        /// Copies a directory to a new destination.
        /// </summary>
        /// <param name="sourceDirName">The source directory.</param>
        /// <param name="destDirName">The destination to copy the directory to.</param>
        /// <param name="overwrite"><see langword="true"/> to overwrite any files that already exist in the target, else <see langword="false"/>.</param>
        private void DirectoryCopy(string sourceDirName, string destDirName, bool overwrite)
        {
            // Get the subdirectories for the specified directory.
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);
            // Subdirectories are listed before the destination is created so that copying a
            // directory into itself does not list the new folder as a source.
            DirectoryInfo[] dirs = GetSubDirectories(dir);

            // Directory.CreateDirectory does nothing if the directory already exists, so copying
            // into an existing folder merges contents.
            CreateDirectory(destDirName);

            // Get the files in the directory and copy them to the new location.
            FileInfo[] files = dir.GetFiles();
            foreach (FileInfo file in files)
            {
                // The file keeps its name and only the folder part changes.
                string temppath = Path.Combine(destDirName, file.Name);
                CopyFile(file, temppath, overwrite);
            }

            // Copy subdirectories
            foreach (DirectoryInfo subdir in dirs)
            {
                string temppath = Path.Combine(destDirName, subdir.Name);
                // Recursion has no depth limit, so very deep trees or a destination nested inside
                // the source can grow the stack.
                DirectoryCopy(subdir.FullName, temppath, overwrite);
            }
        }

        /// <summary>
        /// Gets all subdirectories from the given starting point.
        /// </summary>
        /// <param name="dir">The starting point for the retrieval of subdirectories.</param>
        /// <returns>The found subdirectories.</returns>
        private DirectoryInfo[] GetSubDirectories(DirectoryInfo dir)
        {
            try
            {
                return dir.GetDirectories();
            }
            catch (DirectoryNotFoundException)
            {
                // Passing true to Throw makes every error path here report the problem; the null
                // return below is reached only if Throw returns.
                Throw(string.Format(TextResources.ErrMsg_DirectoryNotFound, dir.FullName), true);
            }
            catch (SecurityException)
            {
                Throw(TextResources.ErrMsg_InsufficientPermission, true);
            }
            catch (UnauthorizedAccessException)
            {
                Throw(TextResources.ErrMsg_InsufficientPermission, true);
            }
            return null;
        }

        /// <summary>
        /// Creates a directory at a given path.
        /// </summary>
        /// <param name="path">The path of the new directory.</param>
        private void CreateDirectory(string path)
        {
            try
            {
                Directory.CreateDirectory(path);
            }
            catch (UnauthorizedAccessException)
            {
                Throw(TextResources.ErrMsg_InsufficientPermission, true);
            }
            catch (ArgumentException)
            {
                // ArgumentException covers null, empty or whitespace paths, reported as an unset
                // target.
                Throw(TextResources.ErrMsg_TargetNotSet, true);
            }
            catch (PathTooLongException)
            {
                Throw(string.Format(TextResources.ErrMsg_PathTooLong, path), true);
            }
            catch (DirectoryNotFoundException)
            {
                Throw(string.Format(TextResources.ErrMsg_PathInvalid, path), true);
            }
            catch (IOException)
            {
                // IOException is caught after its subclasses PathTooLongException and
                // DirectoryNotFoundException, so it only sees the remaining cases such as the path
                // naming a file.
                Throw(string.Format(TextResources.ErrMsg_DirIsFileOrNetworkUnknown, path), true);
            }
            catch (NotSupportedException)
            {
                Throw(string.Format(TextResources.ErrMsg_PathInvalid, path), true);
            }
        }

        /// <summary>
        /// Copies a file to the given destination.
        /// </summary>
        /// <param name="file">The file to copy.</param>
        /// <param name="path">The target location of the copy operation.</param>
        /// <param name="overwrite"><see langword="true"/> to overwrite any existing files in the target location, else <see langword="false"/>.</param>
        private void CopyFile(FileInfo file, string path, bool overwrite)
        {
            try
            {
                // With overwrite off an existing target is skipped silently instead of failing.
                if (overwrite || (!File.Exists(path)))
                {
                    file.CopyTo(path, overwrite);
                }
            }
            catch (UnauthorizedAccessException)
            {
                Throw(TextResources.ErrMsg_InsufficientPermission, true);
            }
            catch (ArgumentException)
            {
                Throw(TextResources.ErrMsg_TargetNotSet, true);
            }
            catch (PathTooLongException)
            {
                Throw(string.Format(TextResources.ErrMsg_PathTooLong, path), true);
            }
            catch (DirectoryNotFoundException)
            {
                Throw(string.Format(TextResources.ErrMsg_DirectoryNotFound, path), true);
            }
            catch (IOException)
            {
                // Without overwrite an IOException is ignored only when the target appeared after
                // the existence check, like the skip above.
                if (overwrite || !File.Exists(path))
                {
                    Throw(string.Format(TextResources.ErrMsg_UnspecifiedFileError), true);
                }
            }
            catch (NotSupportedException)
            {
                Throw(string.Format(TextResources.ErrMsg_PathInvalid, path), true);
            }
            catch (SecurityException)
            {
                Throw(TextResources.ErrMsg_InsufficientPermission, true);
            }
        }

        /// <summary>
        /// The name of the source directory.
        /// </summary>
        [LocalizedCategory(typeof(TextResources), "Category_Operation")]
        [LocalizedDescription(typeof(TextResources), "LD_DirectoryCopier_SourceDirectoryName")]
        public string SourceDirectoryName
        {
            get { return m_sourceDirName; }
            set { m_sourceDirName = value; }
        }
        
        /// <summary>
        /// <see langword="true"/> to overwrite existing files in a target location with similar file names, <see langword="false"/> to throw an exception if object(s) with similar name(s) already exist in the target location.
        /// </summary>
        [LocalizedCategory(typeof(TextResources), "Category_Behaviour")]
        [DefaultValue(false)]
        [LocalizedDescription(typeof(TextResources), "LD_DirectoryCopier_OverwriteFiles")]
        public bool OverwriteFiles
        {
            get { return m_overwriteFiles; }
            set { m_overwriteFiles = value; }
        }
        private string m_sourceDirName;
        private bool m_overwriteFiles;
    }
}
