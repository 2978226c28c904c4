/*
 * Exposes one text file to the transform framework through plugs. "Open" creates a StreamWriter
 * for a path, "Write" and "WriteLine" send text to it, and "Close" closes it and then fires the
 * "Closed" socket with that path. Every access to the writer happens under SyncLock, and an
 * instance holds at most one open file. Opening while a file is open, or writing or closing with
 * none open, is reported through Throw. Disposing closes any open writer, and any later plug call
 * then throws ObjectDisposedException.
 */
using System;
using System.IO;
using DALLETRA.Common;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.FileManipulation
{
	[Serializable]
	[Feature(ResourceType=typeof(TextResources), UserFacing=true, TemplateNameKey="Template_FileWriter", DescriptionKey="Description_FileWriter")]
	[FeatureCategory(typeof(TextResources), "Category_FileManipulation")]
	[FeatureConnectorDescription("Open", typeof(TextResources), "FCD_FileWriter_Open")]
	[FeatureConnectorDescription("Write", typeof(TextResources), "FCD_FileWriter_Write")]
	[FeatureConnectorDescription("WriteLine", typeof(TextResources), "FCD_FileWriter_WriteLine")]
	[FeatureConnectorDescription("Close", typeof(TextResources), "FCD_FileWriter_Close")]
	[FeatureConnectorDescription("Closed", typeof(TextResources), "FCD_FileWriter_Closed")]
	public class FileWriter : BusyCoordinator, IDisposable
	{
		[NonSerialized()] ISocket m_closedSocket;
		/// <summary>
		/// This is the only field without NonSerialized, so it is the only field that survives
		/// serialization; the writer, path and disposed flag come back at their defaults.
		/// </summary>
		bool m_overwriteIfExists;
		[NonSerialized()] StreamWriter m_sw;
		[NonSerialized()] string m_path;
		[NonSerialized()] bool m_disposed;

		#region Constructors

		public FileWriter()
		{
		}

		public FileWriter(string name) : base(name)
		{
		}

		#endregion

		#region Initialization

		protected override void AddDefaultPlugs()
		{
			base.AddDefaultPlugs();
			AddPlug< string >("Open", CreateOrOpenFile);
			AddPlug< string >("Write", WriteToFile);
			AddPlug< string >("WriteLine", WriteLineToFile);
			AddPlug("Close", CloseFile);
		}

		protected override void AddDefaultSockets()
		{
			base.AddDefaultSockets();
			AddSocket< string >("Closed");
		}

		#endregion

		#region Misc Members

		/// <summary>
		/// The socket is looked up by name on first use and then cached in m_closedSocket.
		/// </summary>
		protected ISocket ClosedSocket
		{
			get
			{
				if(m_closedSocket == null)
				{
					m_closedSocket = GetSocketByName("Closed");
				}
				return m_closedSocket;
			}
		}

		#endregion

		#region Properties

		[LocalizedDescription(typeof(TextResources), "LD_FileWriter_OverwriteIfExists")]
		public bool OverwriteIfExists
		{
			get
			{
				return m_overwriteIfExists;
			}
			set
			{
				m_overwriteIfExists = value;
			}
		}

		#endregion

		#region Functions

		protected virtual void CreateOrOpenFile(string path)
		{
			this.CheckDisposed();
			bool shouldThrow = false;
			try
			{
				lock(SyncLock)
				{
					//If a file is already open, do nothing.
					shouldThrow = m_sw == null;
					if(shouldThrow)
					{
						// The second argument is the append flag. With OverwriteIfExists false,
						// text is appended to an existing file; with it true, the file is
						// truncated. A missing file is created in either case.
						m_sw = new StreamWriter(path, !OverwriteIfExists);
						m_path = path;
					}
				}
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
				Throw(string.Format(TextResources.ErrMsg_DirectoryNotFound, path), true);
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

			// After any caught exception shouldThrow is already true, so only the already-open
			// case reaches this error; m_sw stays null after a failed open.
			if(!shouldThrow)
			{
				Throw(TextResources.ErrMsg_FileWritingInProgress);
			}
		}

		protected virtual void WriteToFile(string text)
		{
			this.CheckDisposed();
			Action<StreamWriter> act =
				(sw) =>
				{
					sw.Write(text);
				};
			this.PerformStreamWriterAction(act);
		}

		protected virtual void WriteLineToFile(string text)
		{
			this.CheckDisposed();
			Action<StreamWriter> act =
				(sw) =>
				{
					sw.WriteLine(text);
				};
			this.PerformStreamWriterAction(act);
		}

		/// <summary>
		/// Runs the action while holding the lock, so a write cannot overlap Close or Open. The
		/// no-file error is raised only after the lock is released.
		/// </summary>
		private void PerformStreamWriterAction(Action<StreamWriter> action)
		{
			bool shouldThrow = false;
			lock(SyncLock)
			{
				shouldThrow = m_sw != null;
				if(shouldThrow)
				{
					action(m_sw);
				}
			}

			if(!shouldThrow)
			{
				Throw(TextResources.ErrMsg_NoFileOpened, true);
			}
		}

		protected virtual void CloseFile()
		{
			this.CheckDisposed();
			bool shouldThrow = false;
			string path = null;

			lock(SyncLock)
			{
				StreamWriter sw = m_sw;
				shouldThrow = sw != null;
				if(shouldThrow)
				{
					path = m_path;
					// m_sw is cleared before Close is called, so a new Open can succeed even if
					// Close throws.
					m_sw = null;
					sw.Close();
				}
			}

			// The Closed socket is triggered outside the lock and receives the path that was just
			// closed.
			if(shouldThrow)
			{
				TriggerSocket(ClosedSocket, path);
			}
			else
			{
				Throw(TextResources.ErrMsg_NoFileOpened, true);
			}
		}

		protected void CheckDisposed()
		{
			if(m_disposed)
			{
				throw new ObjectDisposedException(GetType().Name);
			}
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Handles disposing of the FileWriter instance.
		/// </summary>
		/// <param name="disposing"><b>True</b> when called from Dispose; <b>False</b> when called from the destructor</param>
		protected virtual void Dispose(bool disposing)
		{
			// A second Dispose call does nothing. m_sw is not cleared here; CheckDisposed is what
			// blocks any further use.
			if(!m_disposed)
			{
				if(disposing)
				{
					IDisposable sw = m_sw;
					if(sw != null)
					{
						sw.Dispose();
					}
				}

				m_disposed = true;
			}
		}

		#endregion
	}
}
