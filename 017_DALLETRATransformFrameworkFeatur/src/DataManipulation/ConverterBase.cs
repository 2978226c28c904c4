using System;
using System.Linq;
using DALLETRA.Events;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TypeBrowser;
using DALLETRA.Resources;
using DALLETRA.Common.Attributes;

namespace DALLETRA.TransformFramework.Features.DataManipulation
{
	/// <summary>
	/// Base type for features which convert data from one type to another.
	/// </summary>
	/// <typeparam name="TFrom">
	/// The <see cref="Type"/> of data being converted.
	/// </typeparam>
	/// <typeparam name="TTo">
	/// The <see cref="Type"/> of converted data.
	/// </typeparam>
	[FeatureCategory( typeof( TextResources ), "Category_DataManipulation" )]
	[FeatureConnectorDescription( "Convert", typeof( TextResources ), "FCD_ConverterBase_Convert" )]
	[FeatureConnectorDescription( "Out", typeof( TextResources ), "FCD_ConverterBase_Out" )]
	[FeatureConnectorDescription( "Failed", typeof( TextResources ), "FCD_ConverterBase_Failed" )]
	[GenericParameter( "TFrom", typeof( TextResources ), "GPD_ConverterBase_TFrom" )]
	[GenericParameter( "TTo", typeof( TextResources ), "GPD_ConverterBase_TTo" )]
	[Serializable]
	public abstract class ConverterBase<TFrom, TTo> : ConnectorHost
	{
		#region Fields (2)

		/// <summary>
		/// Socket references are not serialized; after deserialization they are null and get looked
		/// up again by name on first use.
		/// </summary>
		[NonSerialized]
		private ISocket m_failedSocket;
		[NonSerialized]
		private ISocket m_outSocket;

		#endregion Fields 

		#region Constructors (2)

		/// <summary>
		/// Initializes a new instance of the <see cref="ConverterBase&lt;TFrom, TTo&gt;"/> class.
		/// </summary>
		protected ConverterBase()
			: base()
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="ConverterBase&lt;TFrom, TTo&gt;"/> class.
		/// </summary>
		/// <param name="name">
		/// A <see cref="String"/> containing the name of this instance.
		/// </param>
		protected ConverterBase( String name )
			: base( name )
		{ }

		#endregion Constructors 

		#region Properties (3)
		/// <summary>
		/// Gets a value indicating whether conversions have become 
		/// impossible for some reason.
		/// </summary>
		/// <value>
		/// If <strong>true</strong>, conversions have become impossible; otherwise, <strong>false</strong>.
		/// </value>
		[LocalizedCategory( typeof( TextResources ), "Category_Status" )]
		[LocalizedDescription( typeof( TextResources ), "LD_ConverterBase_ConversionsImpossible" )]
		public abstract Boolean ConversionsImpossible { get; }

		/// <summary>
		/// Gets the socket which is triggered when conversions fail.
		/// </summary>
		/// <value>The socket.</value>
		protected ISocket FailedSocket
		{
			get
			{
				// Lazy lookup caches the socket found under "Failed"; it stays null only if no
				// socket by that name exists, in which case every access repeats the lookup.
				if ( m_failedSocket == null )
					m_failedSocket = GetSocketByName( "Failed" );
				return m_failedSocket;
			}
		}

		/// <summary>
		/// Gets the socket which is triggered when conversions succeed.
		/// </summary>
		/// <value>The socket.</value>
		protected ISocket OutSocket
		{
			get
			{
				// Same lazy cache for the "Out" socket; the name must match the one given to
				// AddSocket in AddDefaultSockets.
				if ( m_outSocket == null )
					m_outSocket = GetSocketByName( "Out" );
				return m_outSocket;
			}
		}

		#endregion Properties 

		#region Methods (3)
		/// <summary>
		/// Converts the specified <typeparamref name="TFrom"/> to a <typeparamref name="TTo"/>.
		/// </summary>
		/// <param name="data">
		/// The data to convert.
		/// </param>
		protected abstract void Convert( TFrom data );

		/// <summary>
		/// Called when this instance is instantiated.
		/// </summary>
		protected override void AddDefaultPlugs()
		{
			base.AddDefaultPlugs();

			// The plug name "Convert" must match the FeatureConnectorDescription key on this class
			// so the editor can show its description.
			AddPlug( "Convert", new GenericEventHandler<TFrom>( Convert ) );
		}

		/// <summary>
		/// Called when this instance is instantiated.
		/// </summary>
		protected override void AddDefaultSockets()
		{
			base.AddDefaultSockets();

			// "Out" carries the converted TTo value, while "Failed" is typed TFrom so the
			// unconverted input can be passed on when conversion fails.
			AddSocket<TTo>( "Out" );
			AddSocket<TFrom>( "Failed" );
		}
		#endregion Methods 
	}
}
