namespace DALLETRA.TransformFramework.Features.FileManipulation
{
    using System;
    using System.IO;

    using DALLETRA.Events;
    using DALLETRA.Resources;
    using DALLETRA.TransformFramework.Attributes;
    using DALLETRA.TransformFramework.Server;

    /// <summary>
    /// Represents a component whose operation is to delete a specified disk 
    /// file synchronously when it receives a 'Delete' event.
    /// </summary>
    [Serializable]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_FileDeleter", DescriptionKey = "Description_FileDeleter")]
    [FeatureConnectorDescription("Delete", typeof(TextResources), "FCD_FileDeleter_Delete")]
    [FeatureConnectorDescription("Deleted", typeof(TextResources), "FCD_FileDeleter_Deleted")]
    [FeatureCategory(typeof(TextResources), "Category_FileManipulation")]
    public class FileDeleter : BusyCoordinator
    {
        /// <summary>
        /// Stores the deleted output socket.
        /// </summary>
        [NonSerialized]
        private ISocket m_deletedSocket;

        /// <summary>
        /// Initializes a new instance of the FileDeleter class.
        /// </summary>
        public FileDeleter()
        { }

        /// <summary>
        /// Initializes a new instance of the FileDeleter class.
        /// </summary>
        /// <param name="name">The name of the instance.</param>
        public FileDeleter(string name)
            : base(name)
        { }

        /// <summary>
        /// Gets the output socket.
        /// </summary>
        protected ISocket DeletedSocket
        {
            get
            {
                // The socket is looked up by name once and then cached. The field is not
                // serialized, so after deserialization the lookup runs again.
                if (m_deletedSocket == null)
                    m_deletedSocket = GetSocketByName("Deleted");
                return m_deletedSocket;
            }
        }

        /// <summary>
        /// Creates plugs that the component supports by default.
        /// </summary>
        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();
            // The plug receives the path of the file to delete as a string.
            AddPlug<string>("Delete", DeleteFile);
        }

        /// <summary>
        /// Creates the default sockets.
        /// </summary>
        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();
            AddSocket<string>("Deleted");
        }

        /// <summary>
        /// Deletes the file at the specified path.
        /// </summary>
        /// <param name="path">The path to the file to be deleted.</param>
        protected virtual void DeleteFile(string path)
        {
            // The catch order matters because PathTooLongException and DirectoryNotFoundException
            // derive from IOException. If the IOException handler came first, they would get the
            // file-in-use message. ArgumentException also covers a null path, since
            // ArgumentNullException derives from it, and an empty path. File.Delete does not throw
            // for a missing file, only for a missing directory.
            try
            {
                File.Delete(path);
            }
            catch(ArgumentException)
            {
                Throw(TextResources.ErrMsg_PathNotSet, true);
            }
            catch(PathTooLongException)
            {
                Throw(string.Format(TextResources.ErrMsg_PathInvalid, path), true);
            }
            catch(DirectoryNotFoundException)
            {
                Throw(string.Format(TextResources.ErrMsg_FileNotFound, path), true);
            }
            catch(NotSupportedException)
            {
                Throw(string.Format(TextResources.ErrMsg_PathInvalid, path), true);
            }
            catch(IOException)
            {
                Throw(string.Format(TextResources.ErrMsg_FileInUse, path), true);
            }
            catch(UnauthorizedAccessException)
            {
                Throw(TextResources.ErrMsg_InsufficientPermission, true);
            }

            // The same path is passed on so downstream components know which file was handled.
            TriggerSocket(DeletedSocket, path);
        }
    }
}
