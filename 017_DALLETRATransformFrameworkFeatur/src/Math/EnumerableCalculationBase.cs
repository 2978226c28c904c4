using System;
using System.Collections.Generic;
using System.Linq;
using DALLETRA.Extensions;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features.Math
{
	/// <summary>
	/// Serves as the base class for feature classes that perform some calculation on <see cref="IEnumerable{T}"/> data.
	/// </summary>
	/// <typeparam name="T">The type of data to operate on.</typeparam>
	[Serializable]
	[FeatureConnectorDescription( "Result", typeof(TextResources), "FCD_EnumerableCalculationBase_Result" )]
	[GenericParameter( "T", typeof(TextResources), "GPD_EnumerableCalculationBase_T" )]
	[FeatureConnectorDescription( "Values", typeof(TextResources), "FCD_EnumerableCalculationBase_Values" )]
	[FeatureCategory( typeof(TextResources), "Category_Math" )]
	public abstract class EnumerableCalculationBase<T> : ConnectorHost
	{
		#region Construction

		/// <summary>
		/// Initialises a new instance of the <see cref="EnumerableCalculationBase&lt;T&gt;"/> class.
		/// </summary>
		protected EnumerableCalculationBase()
		{
		}

		/// <summary>
		/// Initialises a new instance of the <see cref="EnumerableCalculationBase&lt;T&gt;"/> class.
		/// </summary>
		/// <param name="name">The name.</param>
		protected EnumerableCalculationBase( string name )
			: base( name )
		{
		}

		/// <summary>
		/// Adds the default plugs.
		/// </summary>
		protected override void AddDefaultPlugs()
		{
			// Base plugs are added first so derived plugs extend rather than replace them.
			base.AddDefaultPlugs();
			// The Values plug drives the whole calculation; each arriving sequence produces one
			// result.
			AddPlug<IEnumerable<T>>( "Values", SetValues );
		}

		/// <summary>
		/// Adds the default sockets.
		/// </summary>
		protected override void AddDefaultSockets()
		{
			base.AddDefaultSockets();
			// The socket is typed T, so a calculation must yield a single value of the element
			// type.
			AddSocket<T>( "Result" );
		}

		#endregion

		/// <summary>
		/// Socket references are not serialised and are looked up lazily after deserialisation.
		/// </summary>
		[NonSerialized]
		private ISocket m_resultSocket;

		/// <summary>
		/// Gets the result socket.
		/// </summary>
		protected ISocket ResultSocket
		{
			// Looks the socket up by name once and caches it for later triggers.
			get { return m_resultSocket ?? (m_resultSocket = GetSocketByName( "Result" )); }
		}

		/// <summary>
		/// Performs the calculation on the given data.
		/// </summary>
		/// <param name="values">The set of <c>T</c> values to op on.</param>
		/// <returns>The result of the calculation.</returns>
		protected abstract T Calculate( IEnumerable<T> values );

		/// <summary>
		/// Sets the values.
		/// </summary>
		/// <param name="values">A set of <typeparamref name="T"/> on which to perform the calculation.</param>
		protected virtual void SetValues( IEnumerable<T> values )
		{
			// First we need to check we actually have values to calculate from
			if( values != null && values.Any() )
			{
				// Calculate only runs on a non-null, non-empty sequence, so implementations need
				// not check for either.
				T result = Calculate( values );

				// Trigger the outputsocket with the result of this calculation
				TriggerSocket( ResultSocket, result );
			}
			else
			{
				// Null and empty input both raise the same error and no result is triggered.
				Throw( TextResources.ErrMsg_NoValuesForCalculation, true );
			}
		}
	}
}
