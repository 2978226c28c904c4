/*
 * Writes incoming values into a named property of a stored target object. "Target" stores the
 * object, and each value on "Set" is written through a property accessor built from PropertyName.
 * Nothing is written while either the target or the accessor is missing. A failed write is
 * reported through Throw with the property name.
 */
using System;
using System.ComponentModel;

using DALLETRA.Common;
using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features.DataManipulation
{
  [FeatureAttribute(
      ResourceType = typeof(TextResources),
      UserFacing = true,
      TemplateNameKey = "Template_PropertySetter",
      DescriptionKey = "Description_PropertySetter")]
  [FeatureCategoryAttribute(typeof(TextResources), "Category_DataManipulation")]
  [GenericParameter("T", typeof(TextResources), "GPD_PropertySetter_T")]
  [GenericParameter("U", typeof(TextResources), "GPD_PropertySetter_U")]
  [FeatureConnectorDescription("Target", typeof(TextResources), "FCD_PropertySetter_Target")]
  [FeatureConnectorDescription("Set", typeof(TextResources), "FCD_PropertySetter_Set")]
  [FeatureConnectorDescription("Error", typeof(TextResources), "FCD_PropertySetter_Error")]
  [Serializable]
  public class PropertySetter<T, U>
    : ConnectorHost
  {
    /// <summary>
    /// Not serialized, so the target has to be plugged again after deserialization.
    /// </summary>
    [NonSerialized]
    private T m_target;


    private PropertyAccessor<T, U> m_accessor;


    public PropertySetter()
    { }


    public PropertySetter(string name)
      : base(name)
    { }


    protected override void AddDefaultPlugs()
    {
      base.AddDefaultPlugs();

      AddPlug<T>("Target", Target);
      AddPlug<U>("Set", SetValue);
    }


    protected virtual void Target(T data)
    {
      m_target = data;
    }

    protected virtual void SetValue(U value)
    {
      // Both fields are read into locals once, so the null check and the write use the same target
      // and accessor.
      var d = m_target;
      var accessor = m_accessor;

      // A value is dropped without notice if no target has arrived or PropertyName has never been
      // set. For a value-type T, d is never null.
      if (d != null && accessor != null)
      {
        try
        {
          accessor.SetAction(d, value);
        }
        catch (Exception ex)
        {
          // The localized message is formatted with the property name, and the original exception
          // is passed along with it.
          string message = String.Format(
            TextResources.ErrMsg_SetPropertyValueFailed, accessor.PropertyName
          );
          Throw(message, ex, true);
        }
      }
    }


    [LocalizedDescription(typeof(TextResources), "LD_PropertySetter_PropertyName")]
    [TypeConverter(typeof(PropertySetterPropertyListingConverter))]
    [DefaultValue("")]
    public string PropertyName
    {
      get
      {
        // Returns an empty string until PropertyName is first assigned.
        var accessor = m_accessor;
        if (accessor != null)
        {
          return accessor.PropertyName;
        }
        return String.Empty;
      }
      set
      {
        // Each assignment replaces the accessor with a new one for T and U built from the given
        // name. The getter reads the name back from that accessor.
        m_accessor = new PropertyAccessor<T, U>(value);
      }
    }
  }
}
