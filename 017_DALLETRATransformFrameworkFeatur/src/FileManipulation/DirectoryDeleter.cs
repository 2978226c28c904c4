/*
 * Exposes a Delete plug that takes a directory path and reports it on one of two sockets. With
 * DeleteIfNotEmpty off, a directory holding any files or subdirectories is left in place and its
 * path goes to NotDeleted. With the flag on, the directory is removed recursively together with
 * its contents. Sockets are resolved by name on first use and cached in non-serialized fields,
 * while the flag field is serialized with the feature.
 */
using System;
using System.IO;
using System.Linq;
using System.ComponentModel;
using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.FileManipulation
{
    [Serializable]
	[FeatureCategory(typeof(TextResources), "Category_FileManipulation")]
	[FeatureConnectorDescription("Deleted", typeof(TextResources), "FCD_DirectoryDeleter_Deleted")]
	[FeatureConnectorDescription("NotDeleted", typeof(TextResources), "FCD_DirectoryDeleter_NotDeleted")]
	[Feature(
		ResourceType = typeof(TextResources),
		UserFacing = true,
		TemplateNameKey = "Template_DirectoryDeleter",
		DescriptionKey = "Description_DirectoryDeleter")
	]
    [FeatureConnectorDescription("Delete", typeof(TextResources), "FCD_DirectoryDeleter_Delete")]
    public class DirectoryDeleter : BusyCoordinator
    {
        #region Members

        /// <summary>
        /// The socket that the deleted directory path is sent to.
        /// </summary>
        [NonSerialized]
        private ISocket m_deletedSocket;

        /// <summary>
        /// The socket that the non deleted directory path is sent to.
        /// </summary>
        [NonSerialized]
        private ISocket m_notDeletedSocket;

        /// <summary>
        /// Backing field for DeleteIfNotEmpty; unlike the cached sockets it is not marked
        /// NonSerialized, so it is kept when the feature is serialized.
        /// </summary>
        private bool m_deleteContents;

        #endregion


        #region Ctors

        public DirectoryDeleter()
        {

        }

        public DirectoryDeleter(string name) : base(name)
        {

        }

        #endregion


        #region Overrides

        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();
            this.AddPlug<string>("Delete", this.DeleteDirectory);
        }

        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();
            AddSocket<string>("Deleted");
            AddSocket<string>("NotDeleted");
        }

        #endregion


        #region Properties (Private)

        /// <summary>
        /// Gets the Deleted directory socket.
        /// </summary>
        /// <value>The "Deleted" socket.</value>
		protected ISocket DeletedSocket
		{
			get { return (m_deletedSocket = m_deletedSocket ?? GetSocketByName("Deleted")); }
		}

        /// <summary>
        /// Gets the Not Deleted directory socket.
        /// </summary>
        /// <value>The "Not Deleted'" socket.</value>
		protected ISocket NotDeletedSocket
		{
			get { return (m_notDeletedSocket = m_notDeletedSocket ?? GetSocketByName("NotDeleted")); }
		}

        #endregion


        #region Behaviour

        protected virtual void DeleteDirectory(string path)
        {
            bool deleted = false;
            try
            {
                // Read once so that the emptiness decision and the recursive flag passed to
                // Directory.Delete use the same value.
                bool deleteContents = this.DeleteIfNotEmpty;
                // Example: with the flag false and a folder holding one file, ContainsItems is
                // true, so deleted is false, Delete is skipped and the path goes to NotDeleted.
                // With the flag true, the || short-circuits and ContainsItems is never called.
                deleted = deleteContents || !ContainsItems(path);

                if (deleted)
                    Directory.Delete(path, deleteContents);
            }
            catch (UnauthorizedAccessException)
            {
                Throw(TextResources.ErrMsg_InsufficientPermission, true);
            }
            catch (ArgumentException)
            {
                // A null or malformed path raises ArgumentException (ArgumentNullException is a
                // subclass) from ContainsItems or Directory.Delete.
                Throw(TextResources.ErrMsg_TargetNotSet, true);
            }
            catch (PathTooLongException)
            {
                Throw(String.Format(TextResources.ErrMsg_PathTooLong, path), true);
            }
            catch (DirectoryNotFoundException)
            {
                // With the flag off, a missing directory is already reported by GetDirectories in
                // ContainsItems, before Delete is reached.
                Throw(String.Format(TextResources.ErrMsg_DirectoryNotFound, path), true);
            }
            catch (IOException)
            {
                // This catch comes after PathTooLongException and DirectoryNotFoundException
                // because both derive from IOException; it covers other IO failures, such as a
                // directory in use.
                Throw(String.Format(TextResources.ErrMsg_CannotDeleteDirectory, path), true);
            }

            if (deleted)
                TriggerSocket(this.DeletedSocket, path);
            else
                TriggerSocket(this.NotDeletedSocket, path);
        }

        private bool ContainsItems(string path)
        {
            // Subdirectories are checked first, and the || skips the file listing as soon as one
            // is found.
            return Directory.GetDirectories(path).Any() || Directory.GetFiles(path).Any();
        }

        #endregion


        #region Properties

        /// <summary>
        /// DefaultValue(false) matches the field's initial value, which property editors use to
        /// tell whether the setting was changed.
        /// </summary>
        [DefaultValue(false)]
		[LocalizedDescription(typeof(TextResources), "LD_DirectoryDeleter_DeleteIfNotEmpty")]
		[LocalizedCategory(typeof(TextResources), "Category_Behaviour")]
        public bool DeleteIfNotEmpty
        {
            get { return m_deleteContents; }
            set { m_deleteContents = value; }
        }

        #endregion
    }
}
