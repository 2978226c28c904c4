/*
 * Splits a path string into its root, directory, file name without extension, and extension, and
 * sends each on its own socket. A string on the Path plug triggers SetPath, which uses the
 * System.IO.Path helpers. Invalid or overlong paths are reported through Throw, with the path
 * included in the message. The four socket references are looked up by name on first use and
 * cached in fields that are not serialized.
 */
using System;
using System.IO;
using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.FileManipulation
{
    [Serializable]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_PathInfoExtractor", DescriptionKey = "Description_PathInfoExtractor")]
    [FeatureConnectorDescription("Path", typeof(TextResources), "FCD_PathInfoExtractor_Path")]
    [FeatureConnectorDescription("Root", typeof(TextResources), "FCD_PathInfoExtractor_Root")]
    [FeatureConnectorDescription("Extension", typeof(TextResources), "FCD_PathInfoExtractor_Extension")]
    [FeatureCategory(typeof(TextResources), "Category_FileManipulation")]
    [FeatureConnectorDescription("Directory", typeof(TextResources), "FCD_PathInfoExtractor_Directory")]
    [FeatureConnectorDescription("FileName", typeof(TextResources), "FCD_PathInfoExtractor_FileName")]
    public class PathInfoExtractor : ConnectorHost
    {
        #region Fields

        /// <summary>
        /// The four socket fields below are filled lazily by the properties. They are not
        /// serialized, so they are null after deserialization and get looked up again.
        /// </summary>
        [NonSerialized]
        private ISocket m_rootSocket;

        [NonSerialized]
        private ISocket m_directorySocket;

        [NonSerialized]
        private ISocket m_fileNameSocket;

        [NonSerialized]
        private ISocket m_extensionSocket;

        #endregion

        public PathInfoExtractor()
        {
        }

        public PathInfoExtractor(string name) : base(name)
        {
        }

        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();

            AddPlug<string>("Path", SetPath);
        }

        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();

            AddSocket<string>("Root");
            AddSocket<string>("Directory");
            AddSocket<string>("FileName");
            AddSocket<string>("Extension");
        }

        #region Properties

        protected ISocket RootSocket
        {
            get
            {
                if (null == m_rootSocket)
                    m_rootSocket = GetSocketByName("Root");

                return m_rootSocket;
            }
        }

        protected ISocket DirectorySocket
        {
            get
            {
                if (null == m_directorySocket)
                    m_directorySocket = GetSocketByName("Directory");

                return m_directorySocket;
            }
        }

        protected ISocket FileNameSocket
        {
            get
            {
                if (null == m_fileNameSocket)
                    m_fileNameSocket = GetSocketByName("FileName");

                return m_fileNameSocket;
            }
        }

        protected ISocket ExtensionSocket
        {
            get
            {
                if (null == m_extensionSocket)
                    m_extensionSocket = GetSocketByName("Extension");

                return m_extensionSocket;
            }
        }

        #endregion


        /// <summary>
        /// On Windows, "C:\data\report.txt" gives root "C:\", directory "C:\data", file name
        /// "report" and extension ".txt". A name without a dot gives an empty extension, and a null
        /// path gives null for all four parts.
        /// </summary>
        protected virtual void SetPath(string path)
        {
            // Each part starts as null, so a socket receives null for any part not computed before
            // an exception was caught.
            string root = null;
            string directory = null;
            string fileName = null;
            string extension = null;
            try
            {
                root = Path.GetPathRoot(path);
                directory = Path.GetDirectoryName(path);
                fileName = Path.GetFileNameWithoutExtension(path);
                extension = Path.GetExtension(path);
            }
            catch (ArgumentException)
            {
                Throw(string.Format(TextResources.ErrMsg_PathInvalid, path), true);
            }
            catch (PathTooLongException)
            {
                Throw(string.Format(TextResources.ErrMsg_PathTooLong, path), true);
            }

            // The sockets fire in a fixed order: root, directory, file name, extension. Receivers
            // wired to later sockets therefore get their value after the earlier ones have fired.
            TriggerSocket(RootSocket, root);
            TriggerSocket(DirectorySocket, directory);
            TriggerSocket(FileNameSocket, fileName);
            TriggerSocket(ExtensionSocket, extension);
        }
    }
}
