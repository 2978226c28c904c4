using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DALLETRA.Common.Attributes;
using DALLETRA.Filters;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features.Collections
{
	/// <summary>
	/// Serves as the base class for feature classes that get the first or last member of an <see cref="IEnumerable{T}"/> data that passes an optional <see cref="IFilter{T}"/>.
	/// </summary>
	/// <typeparam name="T">The type of data to get.</typeparam>
	[Serializable]
	[FeatureConnectorDescription( "NotFound", typeof(TextResources), "FCD_FirstOrLastOf_NotFound" )]
	[Feature( ResourceType=typeof(TextResources), UserFacing=true, TemplateNameKey="Template_FirstOrLastOf", DescriptionKey="Description_FirstOrLastOf" )]
	[FeatureCategory( typeof(TextResources), "Category_Collections" )]
	[GenericParameter( "T", typeof(TextResources), "GPD_FirstOrLastOf_T" )]
	public abstract class FirstOrLastOf<T> : ConnectorHost, ILimitable<T>
	{
		#region Construction

		/// <summary>
		/// Initialises a new instance of the <see cref="FirstOrLastOf&lt;T&gt;"/> class.
		/// </summary>
		protected FirstOrLastOf()
		{
		}

		/// <summary>
		/// Initialises a new instance of the <see cref="FirstOrLastOf&lt;T&gt;"/> class.
		/// </summary>
		/// <param name="name">The name of the feature.</param>
		protected FirstOrLastOf( string name )
			: base( name )
		{
		}

		#endregion

		#region Overrides of FeatureBase

		/// <summary>
		/// Adds the default plugs.
		/// </summary>
		protected override void AddDefaultPlugs()
		{
			// The In plug carries the whole sequence to search.
			base.AddDefaultPlugs();
			AddPlug<IEnumerable<T>>( "In", Set );
		}

		/// <summary>
		/// Adds the default sockets.
		/// </summary>
		protected override void AddDefaultSockets()
		{
			base.AddDefaultSockets();
			AddSocket<T>( "Out" );
			// NotFound carries no data; it only signals that nothing matched.
			AddSocket( "NotFound" );
		}

		#endregion

		#region Public members

		#region FilterAndType

		/// <summary>
		/// Gets or sets a value indicating whether the filter on this feature.
		/// </summary>
		/// <value>The filter.</value>
		[Browsable( false )]
		public IFilter<T> Filter { get; set; }

		/// <summary>
		/// Gets or sets the filter together with its type specifier.
		/// </summary>
		[DisplayName( "Filter" )]
		[LocalizedDescription( typeof(TextResources), "LD_FirstOrLastOf_FilterAndType" )]
		public FilterAndType FilterAndType
		{
			// With no filter set, an empty descriptor for T is returned so the property grid still
			// knows the element type.
			get
			{
				IFilter<T> filter = Filter;

				if( filter == null )
				{
					return new FilterAndType( typeof(T) );
				}
				return new FilterAndType( filter );
			}
			// A filter for a different element type fails the cast and leaves Filter null, which
			// means every item passes.
			set { Filter = value.Filter as IFilter<T>; }
		}

		#endregion

		#endregion

		#region Protected members

		#region Socket references

		[NonSerialized]
		private ISocket m_outSocket;

		/// <summary>
		/// Gets the 'Out' socket.
		/// </summary>
		/// <value>The 'Out' socket.</value>
		protected ISocket OutSocket
		{
			get
			{
				if( m_outSocket == null )
				{
					m_outSocket = GetSocketByName( "Out" );
				}
				return m_outSocket;
			}
		}

		[NonSerialized]
		private ISocket m_notFoundSocket;

		/// <summary>
		/// Gets the 'NotFound' socket.
		/// </summary>
		/// <value>The 'NotFound' socket.</value>
		protected ISocket NotFoundSocket
		{
			get
			{
				if( m_notFoundSocket == null )
				{
					m_notFoundSocket = GetSocketByName( "NotFound" );
				}
				return m_notFoundSocket;
			}
		}

		#endregion

		/// <summary>
		/// Called when the value for this instance is set.
		/// </summary>
		/// <param name="list">The set of values to choose from.</param>
		protected virtual void Set( IEnumerable<T> list )
		{
			// Null checking here produces expected feature behaviour on Null in various contexts & for real-world usability
			// I.E. DataReader.Parameters.Values.GetEnumerator outputs a null value
			// I have also left null checking out of the execution func bodies...as they are required by this
			//   base-class anyway

			// If null then throw...
			if( list == null )
			{
				// After reporting a null sequence, execution continues to the filter step, which
				// relies on Throw not returning here.
				Throw( TextResources.ErrMsg_NullEnumerableSequence, true );
			}

			IFilter<T> filter = Filter;

			// Filtered results are copied to an array so Any and the selection function do not run
			// the filter twice.
			IEnumerable<T> matchingValues = (filter == null) ? list : list.Where( t => PassesFilter( filter, t ) ).ToArray();

			// First we need to check we actually have values to operate on
			if( matchingValues.Any() )
			{
				// Derived classes supply the selection; it always receives at least one item.
				Func<IEnumerable<T>, T> func = GetFunction();

				T result = func( matchingValues );

				// Trigger the appropriate output socket with the requested value
				TriggerSocket( OutSocket, result );
			}
			else
			{
				// An empty input or one where no item passed the filter triggers NotFound instead
				// of Out.
				TriggerSocket( NotFoundSocket );
			}
		}

		#endregion

		#region Private members

		/// <summary>
		/// Returns an <see cref="Func{IEnumerable{T},T}"/> that will be used to get the required.
		/// </summary>
		/// <returns>An <see cref="Func{IEnumerable{T},T}"/> that will be used to get the required value.</returns>
		protected abstract Func<IEnumerable<T>, T> GetFunction();

		#endregion

		#region Private helpers

		#region Filter helper methods

		/// <summary>
		/// Determines whether the supplied <paramref name="value"/> passes this instance's filter.
		/// </summary>
		/// <param name="value">The value to test.</param>
		/// <returns><c>true</c> if the value passes the filter or no filter has been set; otherwise <c>false</c>.</returns>
		public bool PassesFilter( T value )
		{
			// Here a missing filter counts as a pass, unlike the gate feature where it counts as a
			// fail.
			IFilter<T> filter = Filter;
			return (filter == null || PassesFilter( filter, value ));
		}

		/// <summary>
		/// Determines whether the supplied <paramref name="value"/> passes the given <paramref name="filter"/>.
		/// </summary>
		/// <param name="filter">The filter to test the <paramref name="value"/> against.</param>
		/// <param name="value">The value to test.</param>
		/// <returns><c>true</c> if the value passes the filter; otherwise <c>false</c>.</returns>
		static bool PassesFilter( IFilter<T> filter, T value )
		{
			// The filter is passed in so a single read of Filter is used for a whole sequence.
			return filter.Passed( value );
		}

		#endregion

		#endregion
	}
}
