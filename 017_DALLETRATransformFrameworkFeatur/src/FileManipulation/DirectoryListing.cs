/*
 * Feature that lists the subdirectories or files of a configured path. The path comes from the
 * Path property or the "Path" plug, and the GetDirectories and GetFiles plugs each pass a listing
 * delegate to Output. Output resolves the full path, runs the listing, turns failures into errors,
 * and fires the Directories or Files socket with the resulting string array.
 */
using System;

using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using System.IO;
using DALLETRA.Resources;
using DALLETRA.Common.Attributes;

namespace DALLETRA.TransformFramework.Features.FileManipulation
{
	[Serializable]
	[Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_DirectoryListing", DescriptionKey = "Description_DirectoryListing")]
	[FeatureCategory(typeof(TextResources), "Category_FileManipulation")]
	[FeatureConnectorDescription("Path", typeof(TextResources), "FCD_DirectoryListing_Path")]
	[FeatureConnectorDescription("GetDirectories", typeof(TextResources), "FCD_DirectoryListing_GetDirectories")]
	[FeatureConnectorDescription("Directories", typeof(TextResources), "FCD_DirectoryListing_Directories")]
	[FeatureConnectorDescription("GetFiles", typeof(TextResources), "FCD_DirectoryListing_GetFiles")]
	[FeatureConnectorDescription("Files", typeof(TextResources), "FCD_DirectoryListing_Files")]
	[FeatureConnectorDescription("Error", typeof(TextResources), "FCD_DirectoryListing_Error")]
	public class DirectoryListing : BusyCoordinator
	{
		/// <summary>
		/// Both socket fields are filled by name on first use and are not serialised, so they are
		/// found again after deserialisation.
		/// </summary>
		[NonSerialized]
		private ISocket m_directoriesSocket;
		[NonSerialized]
		private ISocket m_filesSocket;

		/// <summary>
		/// The empty default makes Path.GetFullPath fail, so listing before a path is set reports
		/// the path-not-set error.
		/// </summary>
		private string m_path = String.Empty;
		/// <summary>
		/// When true, an access-denied listing yields an empty array and no error.
		/// </summary>
		private bool m_ignoreUnauthorisedAccessErrors = true;

		public DirectoryListing()
		{ }

		public DirectoryListing(string name)
			: base(name)
		{ }

		protected override void AddDefaultPlugs() {
		  base.AddDefaultPlugs();
		  this.AddPlug<string>("Path", this.SetPath);
		  this.AddPlug("GetDirectories", this.OutputDirectories);
		  this.AddPlug("GetFiles", this.OutputFiles);
		}

		protected override void AddDefaultSockets() {
		  base.AddDefaultSockets();
		  this.AddSocket<string[]>("Directories");
		  this.AddSocket<string[]>("Files");
		}

		protected ISocket DirectoriesSocket
		{
			get
			{
				if (m_directoriesSocket == null)
				{
					m_directoriesSocket = GetSocketByName("Directories");
				}

				return m_directoriesSocket;
			}
		}

		protected ISocket FilesSocket
		{
			get
			{
				if (m_filesSocket == null)
				{
					m_filesSocket = GetSocketByName("Files");
				}

				return m_filesSocket;
			}
		}

		[LocalizedDescription(typeof(TextResources), "LD_DirectoryListing_Path")]
		public string Path
		{
			get
			{
				return m_path;
			}

			set
			{
				SetPath(value);
			}
		}

		protected virtual void SetPath(string path)
		{
			// A null path is ignored and the previous path is kept.
			if (path != null)
			{
				m_path = path;
			}
		}

		[LocalizedDescription(typeof(TextResources), "LD_DirectoryListing_IgnoreUnauthorisedAccessErrors")]
		public bool IgnoreUnauthorisedAccessErrors
		{
			get
			{
				return m_ignoreUnauthorisedAccessErrors;
			}

			set
			{
				m_ignoreUnauthorisedAccessErrors = value;
			}
		}

		protected virtual void OutputDirectories()
		{
			Func<string, string[]> listing = (path) => Directory.GetDirectories(path);
			Output(listing, DirectoriesSocket);
		}

		protected virtual void OutputFiles()
		{
			Func<string, string[]> listing = (path) => Directory.GetFiles(path);
			Output(listing, FilesSocket);
		}

		private void Output(Func<string, string[]> listing, ISocket socket)
		{
			string path;
			// An empty or malformed path fails full-path resolution and is reported as not set.
			if (!GetFullPath(this.Path, out path))
			{
				Throw(TextResources.ErrMsg_PathNotSet, true);
			}

			string[] fileList = null;
			try
			{
				fileList = listing(path);
			}
			catch (UnauthorizedAccessException)
			{
				if (IgnoreUnauthorisedAccessErrors)
				{
					fileList = new string[0];
				}
				else
				{
					Throw(String.Format(TextResources.ErrMsg_UnauthorisedAccess, path), true);
				}
			}
			catch (Exception ex)
			{
				Throw(String.Format(TextResources.ErrMsg_GetDirectoryListingFailed, path), ex, true);
			}

			// The same string array type serves both sockets; only the delegate and the target
			// socket differ between GetDirectories and GetFiles.
			TriggerSocket(socket, fileList);
		}

		private bool GetFullPath(string path, out string fullPath)
		{
			// Every exception from GetFullPath, including one for a null or empty path, becomes
			// false with a null full path.
			try
			{
				fullPath = System.IO.Path.GetFullPath(path);
				return true;
			}
			catch
			{
				fullPath = null;
				return false;
			}
		}
	}
}
