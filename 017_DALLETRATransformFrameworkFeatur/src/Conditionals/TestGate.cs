using System;
using System.ComponentModel;
using DALLETRA.Common.Attributes;
using DALLETRA.Filters;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features.Conditionals
{
	/// <summary>
	/// A feature that sets the date held by itself to its true socket if the filtered Trigger passes, or its false socket otherwise.
	/// De facto inverse of <see cref="MatchGate{T,U}"/>.
	/// </summary>
	[Serializable]
	[Feature( ResourceType=typeof(TextResources), UserFacing=true, TemplateNameKey="Template_TestGate", DescriptionKey="Description_TestGate" )]
	[GenericParameter( "U", typeof(TextResources), "GPD_TestGate_U" )]
	[FeatureConnectorDescription( "True", typeof(TextResources), "FCD_TestGate_True" )]
	[FeatureConnectorDescription( "False", typeof(TextResources), "FCD_TestGate_False" )]
	[FeatureCategory( typeof(TextResources), "Category_Conditionals" )]
	[FeatureCategory( typeof(TextResources), "Category_Synchronisation" )]
	[FeatureConnectorDescription( "Trigger", typeof(TextResources), "FCD_TestGate_Trigger" )]
	[FeatureConnectorDescription( "DataIn", typeof(TextResources), "FCD_TestGate_DataIn" )]
	[GenericParameter( "T", typeof(TextResources), "GPD_TestGate_T" )]
	public class TestGate<T, U> : ConnectorHost, ILimitable<U>
	{
		#region Construction

		/// <summary>
		/// Without a filter the gate always routes data to False until one is set.
		/// </summary>
		public TestGate()
		{
		}

		public TestGate( string name )
			: this( name, null )
		{
		}

		/// <summary>
		/// The filter can be given at construction instead of through the property grid.
		/// </summary>
		public TestGate( string name, IFilter<U> filter )
			: base( name )
		{
			Filter = filter;
		}

		#endregion

		#region Overrides of FeatureBase

		protected override void AddDefaultPlugs()
		{
			base.AddDefaultPlugs();
			// DataIn only stores the value; nothing is sent until Trigger arrives.
			AddPlug<T>( "DataIn", SetData );
			// Trigger is tested against the filter and decides which socket the stored data goes
			// to.
			AddPlug<U>( "Trigger", Trigger );
		}

		/// <summary>
		/// Adds the default sockets.
		/// </summary>
		protected override void AddDefaultSockets()
		{
			base.AddDefaultSockets();
			AddSocket<T>( "True" );
			AddSocket<T>( "False" );
		}

		#endregion

		#region Public members

		#region Test

		/// <summary>
		/// Gets or sets a value indicating whether the filter on this feature.
		/// </summary>
		/// <value>The filter.</value>
		[Browsable( false )]
		public IFilter<U> Filter { get; set; }

		/// <summary>
		/// Gets or sets the filter together with its type specifier.
		/// </summary>
		[DisplayName( "Filter" )]
		[LocalizedDescription( typeof(TextResources), "LD_TestGate_FilterAndType" )]
		public FilterAndType FilterAndType
		{
			get
			{
				var filter = Filter;

				if( filter == null )
				{
					return new FilterAndType( typeof(U) );
				}
				return new FilterAndType( filter );
			}
			// A filter for a different type fails the cast and leaves Filter null, which routes
			// everything to False.
			set { Filter = value.Filter as IFilter<U>; }
		}

		#endregion

		#endregion

		#region Protected members

		#region Socket references

		/// <summary>
		/// Gets the 'True' socket.
		/// </summary>
		/// <value>The 'True' socket.</value>
		[NonSerialized]
		private ISocket m_trueSocket;

		protected ISocket TrueSocket
		{
			get
			{
				if( m_trueSocket == null )
				{
					m_trueSocket = GetSocketByName( "True" );
				}
				return m_trueSocket;
			}
		}

		/// <summary>
		/// Gets the 'False' socket.
		/// </summary>
		/// <value>The 'False' socket.</value>
		[NonSerialized]
		private ISocket m_falseSocket;

		protected ISocket FalseSocket
		{
			get
			{
				if( m_falseSocket == null )
				{
					m_falseSocket = GetSocketByName( "False" );
				}
				return m_falseSocket;
			}
		}

		#endregion

		#region CachedData

		/// <summary>
		/// The cached value is runtime-only and reverts to the default of T after deserialisation.
		/// </summary>
		[NonSerialized]
		private T m_cachedData;

		/// <summary>
		/// Gets or sets the cached data that will be triggered on the 'True' or 'False' socket, depending on the filter test.
		/// </summary>
		/// <value>The cached data.</value>
		protected virtual T CachedData
		{
			get { return m_cachedData; }
			set { m_cachedData = value; }
		}

		#endregion

		/// <summary>
		/// Each new value replaces the previous one; only the latest is sent on the next trigger.
		/// </summary>
		public virtual void SetData( T data )
		{
			CachedData = data;
		}

		protected virtual void Trigger( U data )
		{
			// Read once so both branches send the same value even if new data arrives meanwhile.
			T cachedData = CachedData;

			// Necessary to consider only the filter, and hence trigger either 'True' or 'False' socket, not the two filters used in v1 of
			// this feature.
			if( PassesFilter( data ) )
			{
				TriggerSocket( TrueSocket, cachedData );
			}
			else
			{
				TriggerSocket( FalseSocket, cachedData );
			}
		}

		#endregion

		#region Private helpers

		#region Filter helper methods

		/// <summary>
		/// Determines whether the supplied <paramref name="value"/> passes this instance's filter.
		/// </summary>
		/// <param name="value">The value to test.</param>
		/// <returns><c>true</c> if a filter has been set and the value passes it; otherwise <c>false</c>.</returns>
		public bool PassesFilter( U value )
		{
			IFilter<U> filter = Filter;
			// A missing filter counts as a fail, so the gate sends to False rather than True.
			return (filter != null && filter.Passed( value ));
		}

		#endregion

		#endregion
	}
}
