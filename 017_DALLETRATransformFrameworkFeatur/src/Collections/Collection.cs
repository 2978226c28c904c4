using System;
using System.Collections.Generic;
using System.Linq;
using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features.Collections
{
	/// <summary>
	/// A feature which can be set with a readonly <see cref="IEnumerable&lt;T&gt;"/> which can
	/// iterate over the set's elements one at a time.
	/// </summary>
	/// <typeparam name="T">
	/// The <see cref="Type"/> of the elements in this set.
	/// </typeparam>
	[Feature( ResourceType = typeof( TextResources ), UserFacing = true, TemplateNameKey = "Template_Collection", DescriptionKey = "Description_Collection" )]
	[FeatureConnectorDescription( "Set", typeof( TextResources ), "FCD_Collection_Set" )]
	[GenericParameter( "T", typeof( TextResources ), "GPD_Collection_T" )]
	[Serializable]
	public class Collection<T> : Iterator<T>
	{
		#region Fields (2)

		/// <summary>
		/// Iteration state is not serialized, so after a reload the position restarts at 0 and the
		/// list starts empty.
		/// </summary>
		[NonSerialized]
		private Int32 m_index;
		[NonSerialized]
		private T[] m_list;

		#endregion Fields 

		#region Constructors (2)

		/// <summary>
		/// Initializes a new instance of the <see cref="Collection&lt;T&gt;"/> class.
		/// </summary>
		public Collection()
			: base()
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="Collection&lt;T&gt;"/> class.
		/// </summary>
		/// <param name="name">
		/// A <see cref="String"/> containing the name of this instance.
		/// </param>
		public Collection( String name )
			: base( name )
		{ }
		#endregion Constructors 

		#region Properties (1)

		/// <summary>
		/// Gets the list.
		/// </summary>
		/// <value>The list.</value>
		protected T[] List
		{
			get
			{
				T[] retVal;
				// Unlike IndexedSet, every read takes the lock; SyncLock is re-entrant, so GetNext
				// can call List while already holding it.
				lock ( SyncLock )
				{
					if ( m_list == null )
						m_list = CreateEmptyList();
					retVal = m_list;
				}
				return retVal;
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
		}

		private T[] CreateEmptyList()
		{
			return GetValidList( null );
		}

		/// <summary>
		/// Moves the instance to the next element in the list.
		/// </summary>
		/// <param name="data">
		/// The data.
		/// </param>
		/// <returns>
		/// <strong>True</strong> if the state of this instance is such that
		/// iteration is currently operating on a valid list; otherwise,
		/// <strong>false</strong>.
		/// </returns>
		protected override bool GetNext( out T data )
		{
			lock ( SyncLock )
			{
				var list = List;
				if ( m_index < list.Length )
				{
					// The position moves forward only when an element is returned, so once the end
					// is reached every further call returns false until Reset.
					data = list[ m_index++ ];
					return true;
				}
			}
			// Only reached when the list has no more elements; data is set to default(T).
			data = default( T );
			return false;
		}

		/// <summary>
		/// Gets the valid list corresponding to the specified list.
		/// </summary>
		/// <param name="list">The list.</param>
		protected virtual T[] GetValidList( IEnumerable<T> list )
		{
			return list == null ? new T[ 0 ] : list.ToArray();
		}

		/// <summary>
		/// Sets the iterator to the specified list.
		/// </summary>
		/// <param name="list">The list.</param>
		public virtual void Set( IEnumerable<T> list )
		{
			lock ( SyncLock )
				m_list = GetValidList( list );
			// Reset runs after the lock is released and sets the position back to 0 so iteration
			// starts over on the new list.
			Reset();
		}

		/// <summary>
		/// Causes the iterator to reset.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			m_index = 0;
		}

		#endregion Methods 
	}
}
