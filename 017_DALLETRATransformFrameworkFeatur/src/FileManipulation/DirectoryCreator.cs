/*
 * Exposes a Create plug that takes a path string, creates that directory on disk and then sends
 * the same path out of the Created socket. The plug and socket are registered by the default-plug
 * and default-socket overrides, and the socket is looked up by name on first use and cached in a
 * non-serialized field. File-system exceptions are turned into localized messages passed to Throw.
 */
using System;
using System.IO;
using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.FileManipulation
{
    [Serializable]
	[FeatureCategory(typeof(TextResources), "Category_FileManipulation")]
	[FeatureConnectorDescription("Created", typeof(TextResources), "FCD_DirectoryCreator_Created")]
	[Feature(
		ResourceType = typeof(TextResources),
		UserFacing = true,
		TemplateNameKey = "Template_DirectoryCreator",
		DescriptionKey = "Description_DirectoryCreator")
	]
	[FeatureConnectorDescription("Create", typeof(TextResources), "FCD_DirectoryCreator_Create")]
	public class DirectoryCreator : BusyCoordinator
    {
        #region Members

        /// <summary>
        /// The socket that the created directory path is sent to.
        /// </summary>
        [NonSerialized]
        private ISocket m_createdSocket;

        #endregion


        #region Ctors

        public DirectoryCreator()
        {

        }

        public DirectoryCreator(string name) : base(name)
        {

        }

        #endregion


        #region Overrides

        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();
            this.AddPlug<string>("Create", this.CreateDirectory);
        }

        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();
            AddSocket<string>("Created");
        }

        #endregion


        #region Properties (Private)

        /// <summary>
        /// Gets the Created path directory socket.
        /// </summary>
        /// <value>The "Created path" socket.</value>
		protected ISocket CreatedSocket
		{
			// The cached field is not serialized, so after deserialization it starts as null and
			// is looked up by name again here.
			get { return (m_createdSocket = m_createdSocket ?? GetSocketByName("Created")); }
		}

        #endregion


        #region Behaviour

        protected virtual void CreateDirectory(string path)
        {
            try 
            { 
                // Directory.CreateDirectory also creates missing parent directories and does not
                // fail when the directory already exists.
                Directory.CreateDirectory(path); 
            } 
            catch (ArgumentException) 
            {
                // A null, empty or whitespace path lands here, because ArgumentNullException
                // derives from ArgumentException.
                Throw(TextResources.ErrMsg_PathNotSet, true);
            }
            catch (PathTooLongException) 
            {
                this.Throw(String.Format(TextResources.ErrMsg_PathTooLong, path), true);
            }
            catch (DirectoryNotFoundException) 
            {
                this.Throw(String.Format(TextResources.ErrMsg_PathInvalid, path), true);
            }
            catch (IOException) 
            {
                // This catch must follow the PathTooLongException and DirectoryNotFoundException
                // catches, since both derive from IOException; it covers the remaining IO errors,
                // such as a file already occupying the path.
                this.Throw(String.Format(TextResources.ErrMsg_DirIsFileOrNetworkUnknown, path), true);
            }
            catch (UnauthorizedAccessException) 
            {
                this.Throw(TextResources.ErrMsg_InsufficientPermission, true);
            }
            catch (System.NotSupportedException)
            {
                this.Throw(String.Format(TextResources.ErrMsg_PathInvalid, path), true);
            }

            // The path sent is the input string as given, not a normalized or full path.
            TriggerSocket(this.CreatedSocket, path);
        }

        #endregion
    }
}
