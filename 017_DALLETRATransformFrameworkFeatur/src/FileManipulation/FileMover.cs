using System;
using System.IO;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features.FileManipulation
{
	/// <summary>
	/// A feature that moves (renames) a file.
	/// </summary>
	[Serializable]
	[FeatureCategory( typeof(TextResources), "Category_FileManipulation" )]
	[Feature( ResourceType=typeof(TextResources), UserFacing=true, TemplateNameKey="Template_FileMover", DescriptionKey="Description_FileMover" )]
	[FeatureConnectorDescription( "Source", typeof(TextResources), "FCD_FileMover_Source" )]
	[FeatureConnectorDescription( "MoveTo", typeof(TextResources), "FCD_FileMover_MoveTo" )]
	[FeatureConnectorDescription( "Moved", typeof(TextResources), "FCD_FileMover_Moved" )]
	public class FileMover : BusyCoordinator
	{
		#region Construction

		/// <summary>
		/// Initialises a new unnamed instance of the <see cref="FileMover"/> class.
		/// </summary>
		public FileMover()
		{
		}

		/// <summary>
		/// Initialises a new named instance of the <see cref="FileMover"/> class.
		/// </summary>
		/// <param name="name">The name.</param>
		public FileMover( string name )
			: base( name )
		{
		}

		#endregion

		#region Overrides of ConnectorHost

		/// <summary>
		/// Adds the default plugs.
		/// </summary>
		protected override void AddDefaultPlugs()
		{
			// Source only stores the path; the move happens when MoveTo arrives, so Source must be
			// set first.
			base.AddDefaultPlugs();
			AddPlug<string>( "Source", SetSource );
			// Each value on MoveTo moves the last stored source file to that destination.
			AddPlug<string>( "MoveTo", MoveTo );
		}

		/// <summary>
		/// Adds the default sockets.
		/// </summary>
		protected override void AddDefaultSockets()
		{
			base.AddDefaultSockets();
			AddSocket<string>( "Moved" );
		}

		#endregion

		[NonSerialized]
		private ISocket m_movedSocket;

		/// <summary>
		/// Gets the moved socket.
		/// </summary>
		/// <value>The moved socket.</value>
		protected ISocket MovedSocket
		{
			get
			{
				if( m_movedSocket == null )
				{
					m_movedSocket = GetSocketByName( "Moved" );
				}
				return m_movedSocket;
			}
		}

		#region SourceFileName

		string m_sourceFileName;

		/// <summary>
		/// Stores the path without checking it; problems surface when the move is attempted.
		/// </summary>
		protected virtual void SetSource( string sourceFileName )
		{
			m_sourceFileName = sourceFileName;
		}

		#endregion

		/// <summary>
		/// The source is copied to a local so the error messages name the path actually used.
		/// </summary>
		protected virtual void MoveTo( string destFileName )
		{
			// Cache the source name
			string sourceFileName = m_sourceFileName;

			// Try and move the source file, which may throw exceptions
			try
			{
				// Errors are mapped to localised messages; more specific exception types are
				// caught before IOException, which they derive from.
				File.Move( sourceFileName, destFileName );
			}
			catch( ArgumentException )
			{
				Throw( TextResources.ErrMsg_EitherPathNotSet, true );
			}
			catch( PathTooLongException )
			{
				Throw( string.Format( TextResources.ErrMsg_EitherPathTooLong, sourceFileName, destFileName ), true );
			}
			catch( DirectoryNotFoundException )
			{
				Throw( string.Format( TextResources.ErrMsg_EitherPathInvalid, sourceFileName, destFileName ), true );
			}
			catch( NotSupportedException )
			{
				Throw( string.Format( TextResources.ErrMsg_EitherPathInvalid, sourceFileName, destFileName ), true );
			}
			catch(IOException )
			{
				Throw( string.Format( TextResources.ErrMsg_TargetFileOrNoSourceFile, sourceFileName, destFileName ), true );
			}
			catch(UnauthorizedAccessException )
			{
				Throw(TextResources.ErrMsg_InsufficientPermission, true);
			}

			// Success so trigger the Moved notification socket, sending the new name of the file
			TriggerSocket( MovedSocket, destFileName );
		}
	}
}
