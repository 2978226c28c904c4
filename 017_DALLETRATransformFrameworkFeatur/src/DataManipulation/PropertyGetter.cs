using System;
using System.Linq;
using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TypeBrowser;
using System.ComponentModel;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Common;
using DALLETRA.Common.Attributes;

namespace DALLETRA.TransformFramework.Features.DataManipulation
{
	/// <summary>
	/// A feature which triggers a socket with the value of a specified 
	/// property of the an object passed to it.
	/// </summary>
	/// <typeparam name="T">
	/// The <see cref="Type"/> of object containing the property to get.
	/// </typeparam>
	/// <typeparam name="U">
	/// The <see cref="Type"/> of the property value returned.
	/// </typeparam>
	[Feature( ResourceType = typeof( TextResources ), UserFacing = true, TemplateNameKey = "Template_PropertyGetter", DescriptionKey = "Description_PropertyGetter" )]
	[FeatureCategory( typeof( TextResources ), "Category_DataManipulation" )]
	[FeatureConnectorDescription( "Error", typeof( TextResources ), "FCD_PropertyGetter_Error" )]
	[FeatureConnectorDescription( "PropertyValue", typeof( TextResources ), "FCD_PropertyGetter_PropertyValue" )]
	[FeatureConnectorDescription( "Input", typeof( TextResources ), "FCD_PropertyGetter_Input" )]
	[GenericParameter( "U", typeof( TextResources ), "GPD_PropertyGetter_U" )]
	[GenericParameter( "T", typeof( TextResources ), "GPD_PropertyGetter_T" )]
	[Serializable]
	public class PropertyGetter<T, U> : ConnectorHost
	{
		#region Fields (2)

		/// <summary>
		/// Unlike the socket fields, the accessor is serialized, so the chosen property survives a
		/// save and reload.
		/// </summary>
		private PropertyAccessor<T, U> m_accessor;
		[NonSerialized]
		private ISocket m_propertyValueSocket;

		#endregion Fields 

		#region Constructors (2)
		/// <summary>
		/// Initializes a new instance of the <see cref="PropertyGetter&lt;T, U&gt;"/> class.
		/// </summary>
		public PropertyGetter()
			: base()
		{ }

		/// <summary>
		/// Initializes a new instance of the <see cref="PropertyGetter&lt;T, U&gt;"/> class.
		/// </summary>
		/// <param name="name">
		/// A <see cref="String"/> containing the name of this instance.
		/// </param>
		public PropertyGetter( String name )
			: base( name )
		{ }
		#endregion Constructors 

		#region Properties (2)
		/// <summary>
		/// Gets or sets the name of the property to get.
		/// </summary>
		/// <value>
		/// The name of the property to get.
		/// </value>
		[LocalizedDescription( typeof( TextResources ), "LD_PropertyGetter_PropertyName" )]
		[DefaultValue( "" )]
		[TypeConverter( typeof( PropertyGetterPropertyListingConverter ) )]
		public String PropertyName
		{
			// With no accessor set, an empty string is reported, matching the DefaultValue of "".
			get { return m_accessor == null ? String.Empty : m_accessor.PropertyName; }
			set
			{
				// Null, empty or whitespace names clear the accessor, which turns Input into a
				// no-op instead of failing on a blank name.
				if ( String.IsNullOrWhiteSpace( value ) )
					m_accessor = null;
				else
					m_accessor = new PropertyAccessor<T, U>( value );
			}
		}

		/// <summary>
		/// Gets the socket which is triggered when the property value is available.
		/// </summary>
		/// <value>The socket.</value>
		protected ISocket PropertyValueSocket
		{
			get
			{
				if ( m_propertyValueSocket == null )
					m_propertyValueSocket = GetSocketByName( "PropertyValue" );
				return m_propertyValueSocket;
			}
		}

		#endregion Properties 

		#region Methods (3)

		/// <summary>
		/// Retrieves the named property's value from the specified data and 
		/// triggers the value out the <see cref="PropertyValueSocket"/>.
		/// </summary>
		/// <param name="data">
		/// The data from which to retrieve the value.
		/// </param>
		protected virtual void Input( T data )
		{
			// A local copy is taken so that a concurrent PropertyName change cannot swap the
			// accessor between the null check and its use.
			PropertyAccessor<T, U> info = m_accessor;
			if ( info != null )
			{
				// Null input is ignored and no socket fires, so a null object never produces a
				// default property value downstream.
				if ( data != null )
				{
					U value = default( U );
					try
					{
						value = info.GetFunc( data );
					}
					catch ( Exception ex )
					{
						// After reporting the failure, execution continues and default(U) is still
						// sent out PropertyValue, e.g. null for reference types or 0 for Int32.
						Throw( String.Format( TextResources.ErrMsg_GetPropertyValueFailed, info.PropertyName ), ex, true );
					}
					TriggerSocket( PropertyValueSocket, value );
				}
			}
		}

		/// <summary>
		/// Called when this instance is instantiated.
		/// </summary>
		protected override void AddDefaultPlugs()
		{
			base.AddDefaultPlugs();

			AddPlug( "Input", new GenericEventHandler<T>( Input ) );
		}

		/// <summary>
		/// Called when this instance is instantiated.
		/// </summary>
		protected override void AddDefaultSockets()
		{
			base.AddDefaultSockets();

			// PropertyValue is typed U, so it can only connect to inputs that accept the
			// property's value type.
			AddSocket<U>( "PropertyValue" );
		}

		#endregion Methods 
	}
}
