using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features.DataManipulation
{
	/// <summary>
	/// Serves as the base class for feature classes that manipulate objects via attached properties.
	/// </summary>
	/// <typeparam name="T">The type of the value to set to attached property.</typeparam>
	[Serializable]
	[FeatureConnectorDescription( "PropertyName", typeof(TextResources), "FCD_AttachedPropertyCoordinator_PropertyName" )]
	[FeatureCategory( typeof(TextResources), "Category_DataManipulation" )]
	[FeatureConnectorDescription( "Target", typeof(TextResources), "FCD_AttachedPropertyCoordinator_Target" )]
	[GenericParameter( "T", typeof(TextResources), "GPD_AttachedPropertyCoordinator_T" )]
	public abstract class AttachedPropertyCoordinator<T> : ConnectorHost
	{
		#region Construction

		/// <summary>
		/// Initialises a new instance of the <see cref="AttachedPropertyCoordinator&lt;T&gt;"/> class.
		/// </summary>
		protected AttachedPropertyCoordinator()
		{
		}

		/// <summary>
		/// Initialises a new instance of the <see cref="AttachedPropertyCoordinator&lt;T&gt;"/> class.
		/// </summary>
		/// <param name="name">The name.</param>
		protected AttachedPropertyCoordinator( string name )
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
			// Base plugs are added first so these two extend the inherited set.
			base.AddDefaultPlugs();
			AddPlug<string>( "PropertyName", SetPropertyName );
			// Typed as object so any reference target can be wired in; value types are rejected
			// when set.
			AddPlug<object>( "Target", SetTarget );
		}

		#endregion

		#region Private members

		#region PropertyName

		/// <summary>
		/// Serialised with the feature, unlike the target, which is runtime-only.
		/// </summary>
		private string m_propertyName;

		/// <summary>
		/// Gets or sets the name of the dependency property.
		/// </summary>
		/// <value>The name of the dependency property.</value>
		[LocalizedDescription( typeof(TextResources), "LD_AttachedPropertyCoordinator_PropertyName" )]
		public string PropertyName
		{
			get { return m_propertyName; }
			set { m_propertyName = value; }
		}

		/// <summary>
		/// Sets the name of the dependency property.
		/// </summary>
		/// <param name="name">The name of the dependency property to set.</param>
		protected virtual void SetPropertyName( string name )
		{
			PropertyName = name;
		}

		#endregion

		#region Target

		/// <summary>
		/// The target is a live object and is not serialised; it is empty again after
		/// deserialisation.
		/// </summary>
		[NonSerialized]
		private object m_target;

		/// <summary>
		/// Gets the target.
		/// </summary>
		/// <value>The target.</value>
		protected object Target
		{
			get { return m_target; }
			private set { m_target = value; }
		}

		/// <summary>
		/// Sets the target that will have its dependency property coordinated.
		/// </summary>
		/// <param name="target">The target to operate on.</param>
		protected virtual void SetTarget( object target )
		{
			// A null target is accepted and simply clears the stored target.
			if( target != null )
			{
				Type targetType = target.GetType();

				// Ensure the target is legal
				if( targetType.IsValueType )
				{
					// Value types are refused because a boxed copy would be changed, not the
					// caller's value.
					Throw( string.Format( TextResources.ErrMsg_ValueTypesNotAllowed, targetType.FullName ), true );
				}
			}

			// Store the target
			Target = target;
		}

		#endregion

		#endregion
	}
}
