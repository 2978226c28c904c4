using System;
using System.Text;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features.Collections
{
	/// <summary>
	/// A feature that provides similar functionality to the .NET <see cref="System.Text.StringBuilder"/> class.
	/// </summary>
	[Serializable]
	[FeatureConnectorDescription( "Append", typeof(TextResources), "FCD_StringBuilder_Append" )]
	[FeatureCategory( typeof(TextResources), "Category_Collections" )]
	[FeatureConnectorDescription( "Output", typeof(TextResources), "FCD_StringBuilder_Output" )]
	[Feature( ResourceType=typeof(TextResources), UserFacing=true, TemplateNameKey="Template_StringBuilder", DescriptionKey="Description_StringBuilder" )]
	[FeatureConnectorDescription( "Get", typeof(TextResources), "FCD_StringBuilder_Get" )]
	[FeatureConnectorDescription( "Clear", typeof(TextResources), "FCD_StringBuilder_Clear" )]
	public class StringBuilder : ConnectorHost
	{
		#region Construction

		/// <summary>
		/// Initialises a new instance of the <see cref="StringBuilder"/> class.
		/// </summary>
		public StringBuilder()
		{
		}

		/// <summary>
		/// Initialises a new instance of the <see cref="StringBuilder"/> class.
		/// </summary>
		/// <param name="name">The name.</param>
		public StringBuilder( string name )
			: base( name )
		{
		}

		#endregion

		#region Overrides of ConnectorHost

		protected override void InitialiseNonSerialisedState()
		{
			base.InitialiseNonSerialisedState();
			// Recreated with the other non-serialised state, so text collected before
			// serialisation is not kept.
			m_stringBuilder = new System.Text.StringBuilder();
		}

		protected override void AddDefaultPlugs()
		{
			base.AddDefaultPlugs();
			AddPlug<string>( "Append", Append );
			// Get takes no data; it is a pulse that sends the current text.
			AddPlug( "Get", Get );
			// Clear is a pulse too and empties the buffer without sending anything.
			AddPlug( "Clear", Clear );
		}

		protected override void AddDefaultSockets()
		{
			base.AddDefaultSockets();

			AddSocket<string>( "Output" );
		}

		#endregion

		[NonSerialized]
		private System.Text.StringBuilder m_stringBuilder;

		[NonSerialized]
		private ISocket m_outputSocket;

		/// <summary>
		/// Gets the <c>Output</c> socket.
		/// </summary>
		/// <value>The <c>Output</c> socket.</value>
		protected ISocket OutputSocket
		{
			get
			{
				if( m_outputSocket == null )
				{
					m_outputSocket = GetSocketByName( "Output" );
				}
				return m_outputSocket;
			}
		}

		/// <summary>
		/// Text accumulates until Clear; Get does not empty the buffer.
		/// </summary>
		protected virtual void Append( string data )
		{
			// Only append data if it isn't null; an empty string is fine
			if( data != null )
			{
				m_stringBuilder.Append( data );
			}
		}

		protected virtual void Get()
		{
			// An empty buffer sends an empty string, never null.
			var result = m_stringBuilder.ToString();

			// Send the result
			TriggerSocket( OutputSocket, result );
		}

		protected virtual void Clear()
		{
			// Only resets the buffer; the Output socket is not triggered.
			m_stringBuilder.Clear();
		}
	}
}
