using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features.Collections
{
	/// <summary>
	/// A feature which can be set with a readonly <see cref="Array"/> from which
	/// individual elements can be retrieved on request.
	/// </summary>
	/// <typeparam name="T">
	/// The <see cref="Type"/> of the elements in this set.
	/// </typeparam>
	[Feature( ResourceType = typeof( TextResources ), UserFacing = true, TemplateNameKey = "Template_IndexedSet", DescriptionKey = "Description_IndexedSet" )]
	[FeatureConnectorDescription( "Count", typeof( TextResources ), "FCD_IndexedSet_Count" )]
	[FeatureConnectorDescription( "Set", typeof( TextResources ), "FCD_IndexedSet_Set" )]
	[FeatureConnectorDescription( "Get", typeof( TextResources ), "FCD_IndexedSet_Get" )]
	[FeatureConnectorDescription( "Out", typeof( TextResources ), "FCD_IndexedSet_Out" )]
	[FeatureConnectorDescription( "InvalidIndex", typeof( TextResources ), "FCD_IndexedSet_InvalidIndex" )]
	[FeatureCategory( typeof( TextResources ), "Category_Collections" )]
	[GenericParameter( "T", typeof( TextResources ), "GPD_IndexedSet_T" )]
	[Serializable]
	public class IndexedSet<T> : ConnectorHost
	{
		#region Fields (5)

		[NonSerialized]
		private ISocket m_countSocket;
		[NonSerialized]
		private ISocket m_invalidIndexSocket;
		[NonSerialized]
		private ISocket m_outSocket;
		/// <summary>
		/// Volatile supports the lock-free read in List; the array itself is not serialized, so
		/// after a reload it starts empty until Set is called again.
		/// </summary>
		[NonSerialized]
		private volatile T[] m_list;
		/// <summary>
		/// Defaults to false, so by default Get treats index 1 as the first element.
		/// </summary>
		private Boolean m_useZeroBasedIndexing;

		#endregion Fields 

		#region Constructors (2)

		/// <summary>
		/// Initializes a new instance of the <see cref="IndexedSet&lt;T&gt;"/> class.
		/// </summary>
		public IndexedSet()
			: base()
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="IndexedSet&lt;T&gt;"/> class.
		/// </summary>
		/// <param name="name">
		/// A <see cref="String"/> containing the name of this instance.
		/// </param>
		public IndexedSet( String name )
			: base( name )
		{ }

		#endregion Constructors 

		#region Properties (5)
		[LocalizedCategory( typeof( TextResources ), "Category_Behaviour" )]
		[LocalizedDescription( typeof( TextResources ), "LD_IndexedSet_UseZeroBasedIndexing" )]
		[DefaultValue( false )]
		public Boolean UseZeroBasedIndexing
		{
			get { return m_useZeroBasedIndexing; }
			set { m_useZeroBasedIndexing = value; }
		}

		/// <summary>
		/// Gets the socket which is triggered when the size of the set changes.
		/// </summary>
		/// <value>The socket.</value>
		protected ISocket CountSocket
		{
			get
			{
				if ( m_countSocket == null )
					m_countSocket = GetSocketByName( "Count" );
				return m_countSocket;
			}
		}

		/// <summary>
		/// Gets the socket which is triggered when invalid indexes are passed in.
		/// </summary>
		/// <value>The socket.</value>
		protected ISocket InvalidIndexSocket
		{
			get
			{
				if ( m_invalidIndexSocket == null )
					m_invalidIndexSocket = GetSocketByName( "InvalidIndex" );
				return m_invalidIndexSocket;
			}
		}

		/// <summary>
		/// Gets the list of elements.
		/// </summary>
		/// <value>The list of elements.</value>
		protected T[] List
		{
			get
			{
				// Double-checked locking: the first test skips the lock once the array exists, and
				// the second test under the lock stops two threads from both creating it.
				if ( m_list == null )
				{
					lock ( SyncLock )
						if ( m_list == null )
							m_list = CreateEmptyList();
				}
				return m_list;
			}
		}

		/// <summary>
		/// Gets the socket which is triggered when elements are retrieved.
		/// </summary>
		/// <value>The socket.</value>
		protected ISocket OutSocket
		{
			get
			{
				if ( m_outSocket == null )
					m_outSocket = GetSocketByName( "Out" );
				return m_outSocket;
			}
		}

		#endregion Properties 

		#region Methods (6)

		/// <summary>
		/// Called when this instance is instantiated.
		/// </summary>
		protected override void AddDefaultPlugs()
		{
			base.AddDefaultPlugs();

			AddPlug( "Set", new GenericEventHandler<IEnumerable<T>>( Set ) );
			AddPlug( "Get", new GenericEventHandler<Int32>( Get ) );
		}

		/// <summary>
		/// Called when this instance is instantiated.
		/// </summary>
		protected override void AddDefaultSockets()
		{
			base.AddDefaultSockets();

			AddSocket<Int32>( "Count" );
			AddSocket<T>( "Out" );
			AddSocket<Int32>( "InvalidIndex" );
		}

		/// <summary>
		/// Routing through the virtual GetValidList lets derived classes decide what the empty list
		/// looks like.
		/// </summary>
		private T[] CreateEmptyList()
		{
			return GetValidList( null );
		}


		/// <summary>
		/// Gets the valid list corresponding to the specified list.
		/// </summary>
		/// <param name="list">The list.</param>
		protected virtual T[] GetValidList( IEnumerable<T> list )
		{
			// ToArray takes a snapshot, so later changes to the source collection do not affect
			// the stored elements.
			return list == null ? new T[ 0 ] : list.ToArray();
		}

		/// <summary>
		/// Gets the element at the specified index.
		/// </summary>
		/// <param name="index">
		/// The index of the element to retrieve; 1-based unless
		/// <see cref="UseZeroBasedIndexing"/> is set.
		/// </param>
		protected virtual void Get( Int32 index )
		{
			// For example, in 1-based mode index 1 maps to element 0, and index 0 becomes -1 and
			// is reported as invalid.
			Int32 zeroIndexedValue = UseZeroBasedIndexing ? index : index - 1;
			// The reference is read once so that a concurrent Set cannot change the array between
			// the bounds check and the element read.
			T[] list = List;
			if ( zeroIndexedValue < 0 || zeroIndexedValue >= list.Length )
				TriggerSocket( InvalidIndexSocket, index );
			else
				TriggerSocket( OutSocket, list[ zeroIndexedValue ] );
		}

		/// <summary>
		/// Sets the list from which this instance will retrieve elements.
		/// </summary>
		/// <param name="list">
		/// The data.
		/// </param>
		protected virtual void Set( IEnumerable<T> list )
		{
			Int32 count;
			lock ( SyncLock )
			{
				m_list = GetValidList( list );
				count = m_list.Length;
			}
			// The Count socket is triggered outside the lock so that downstream handlers do not
			// run while SyncLock is held.
			TriggerSocket( CountSocket, count );
		}

		#endregion Methods 
	}
}
