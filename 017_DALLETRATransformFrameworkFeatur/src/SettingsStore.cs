using System;
using System.Collections.Generic;
using System.Linq;
using DALLETRA.Events;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features
{
	/// <summary>
	/// A feature which provides independent instances of a
	/// <see cref="Dictionary&lt;String, Object&gt;"/>.
	/// </summary>
	[Feature( ResourceType = typeof( TextResources ), UserFacing = true, TemplateNameKey = "Template_SettingsStore", DescriptionKey = "Description_SettingsStore" )]
	[FeatureConnectorDescription( "Clear", typeof( TextResources ), "FCD_SettingsStore_Clear" )]
	[FeatureConnectorDescription( "Add", typeof( TextResources ), "FCD_SettingsStore_Add" )]
	[FeatureConnectorDescription( "Append", typeof( TextResources ), "FCD_SettingsStore_Append" )]
	[FeatureConnectorDescription( "Remove", typeof( TextResources ), "FCD_SettingsStore_Remove" )]
	[FeatureConnectorDescription( "Set", typeof( TextResources ), "FCD_SettingsStore_Set" )]
	[Serializable]
	public class SettingsStore<K, V> : SettingsStoreBase<Guid, K, V>
	{
		#region Fields (1)

		/// <summary>
		/// Access is synchronised by locking on this instance, since Set can replace this field.
		/// </summary>
		private Dictionary<K, V> m_dictionary = new Dictionary<K, V>();

		#endregion Fields 

		#region Constructors (2)

		/// <summary>
		/// Initializes a new instance of the <see cref="SettingsStore&lt;K, V&gt;"/> class.
		/// </summary>
		public SettingsStore()
			: base()
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="SettingsStore&lt;K, V&gt;"/> class.
		/// </summary>
		/// <param name="name">
		/// A <see cref="String"/> containing the name of this instance.
		/// </param>
		public SettingsStore( String name )
			: base( name )
		{ }
		#endregion Constructors 

		#region Methods (7)
		/// <summary>
		/// Adds the specified key/value <see cref="KeyValuePair&lt;K, V&gt;"/>.
		/// </summary>
		/// <param name="kvp">
		/// The key-value pair.
		/// </param>
		public void Add( KeyValuePair<K, V> kvp )
		{
			lock ( this )
				m_dictionary[ kvp.Key ] = kvp.Value;
		}

		/// <summary>
		/// Called when this instance is instantiated.
		/// </summary>
		protected override void AddDefaultPlugs()
		{
			base.AddDefaultPlugs();

			AddPlug( "Set", new GenericEventHandler<Dictionary<K, V>>( Set ) );
			AddPlug( "Append", new GenericEventHandler<Dictionary<K, V>>( Append ) );
			AddPlug( "Add", new GenericEventHandler<KeyValuePair<K, V>>( Add ) );
			AddPlug( "Remove", new GenericEventHandler<K>( Remove ) );
			AddPlug( "Clear", new GenericEventHandler( Clear ) );
		}

		/// <summary>
		/// Called to obtain the value associated with the specified key.
		/// </summary>
		/// <param name="key">
		/// The key.
		/// </param>
		/// <param name="value">
		/// The value associated with the key, if it exists.
		/// </param>
		/// <returns>
		/// <strong>True</strong> if the value was obtained, or <strong>false</strong> 
		/// if it wasn't.
		/// </returns>
		protected override bool GetValue( K key, out V value )
		{
			// This read takes the same lock as the writers.
			lock ( this )
			{
				if ( m_dictionary.ContainsKey( key ) )
				{
					value = m_dictionary[ key ];
					return true;
				}
				value = default( V );
				return false;
			}
		}

		/// <summary>
		/// Sets the store with the passed-in values.
		/// </summary>
		/// <param name="dictionary">
		/// Dictionary of key-value pairs.
		/// </param>
		public void Set( Dictionary<K, V> dictionary )
		{
			lock ( this )
			{
				// A null argument clears the store; otherwise the caller's dictionary becomes the
				// store without being copied, so later changes the caller makes to it show up
				// here.
				if ( dictionary == null )
					m_dictionary.Clear();
				else
					m_dictionary = dictionary;
			}
		}

		/// <summary>
		/// Appends the specified key/value <see cref="System.Collections.Generic.Dictionary`2"/>.
		/// existing values.
		/// </summary>
		/// <param name="dictionary">
		/// The dictionary whose values will be appended to this instance's backing <see cref="Dictionary&lt;K,V&gt;"/>.
		/// </param>
		public void Append( Dictionary<K, V> dictionary )
		{
			lock ( this )
			{
				if ( dictionary != null )
				{
					// Incoming entries overwrite existing values that have the same key.
					foreach ( var kvp in dictionary )
						m_dictionary[ kvp.Key ] = kvp.Value;
				}
			}
		}

		/// <summary>
		/// Removes the specified key/value <see cref="System.Collections.Generic.KeyValuePair`2"/>.
		/// </summary>
		/// <param name="key">
		/// The key whose value will the removed
		/// </param>
		public void Remove( K key )
		{
			lock ( this )
				m_dictionary.Remove( key );
		}

		/// <summary>
		/// Removes all key/value pairs from this instance.
		/// </summary>
		public void Clear()
		{
			lock ( this )
				m_dictionary.Clear();
		}

		#endregion Methods 
	}
}
