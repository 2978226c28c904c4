/*
 * Holds a value as text for a given Type and keeps that text convertible to the type. Value
 * accepts only text that ConverterFactory converts without fallback, and it stores the converted
 * value's ToString. Changing Type re-converts the current text through the static Convert, falling
 * back to the new type's default text. Clone copies both fields directly, so no conversion runs.
 */
using System;
using System.Linq.Expressions;

using DALLETRA.Common;
using DALLETRA.Extensions;
using DALLETRA.MvvmCore;
using DALLETRA.TypeConversion;

namespace DALLETRA.ViewModel
{
  public sealed class StringRepresentationViewModel : ViewModelBase, ICloneable
  {
    #region Fields
    private Type m_type;
    private string m_value;
    #endregion

    #region Private constructor
    /// <summary>
    /// Used only by Clone, which fills the fields itself.
    /// </summary>
    private StringRepresentationViewModel()
    {
    }
    #endregion

    #region Public constructors
    public StringRepresentationViewModel(Type type)
      : this(type, null)
    {
    }

    public StringRepresentationViewModel(Type type, string value)
    {
      this.Type = type;
      this.Value = value;
    }
    #endregion

    #region Public properties
    public Type Type
    {
      get
      {
        return this.m_type;
      }
      set
      {
        ArgumentValidator.CheckForNullReference(value, "value");
        // The first assignment, made by the constructor, stores the default text directly without
        // raising PropertyChanged. The constructor's Value assignment then replaces it.
        if (this.m_type == null)
        {
          this.m_type = value;
          this.m_value = value.GetDefaultValueAsString();
        }
        else if (this.m_type != value)
        {
          var oldType = this.m_type;
          this.m_type = value;
          // The text is converted from the old type to the new one. Text that fails for either
          // type becomes the new type's default text.
          this.Value = Convert(this.Value, oldType, value);
        }
      }
    }

    public string Value
    {
      get
      {
        return this.m_value;
      }
      set
      {
        if (this.m_value != value)
        {
          // Test the conversion before assigning anything...
          bool usedFallback = false;
          var result = ConverterFactory.Convert(value, this.Type, out usedFallback);
          // Rejected text is not stored. Raising the event anyway makes the view re-read the
          // previous value.
          if (usedFallback)
          {
            // ... But if the fallback value was needed, we need to report it.
            this.OnPropertyChanged(() => Value);
          }
          else
          {
            // Stored text is normalised to the converted value's ToString. For example, if the
            // converter turned "007" into the int 7, Value would become "7".
            value = result == null ? null : result.ToString();
            base.SetProperty(ref this.m_value, value, () => Value);
          }
        }
      }
    }
    #endregion

    #region Public kit
    public static string Convert(string value, Type from, Type to)
    {
      bool usedFallback = false;
      // The string is first converted to the source type and only then to the target. Both steps
      // must succeed without fallback, or the default text is returned.
      object result = ConverterFactory.Convert(value, from, out usedFallback);
      if (!usedFallback)
      {
        result = ConverterFactory.Convert(result, to, out usedFallback);
      }
      if (usedFallback)
      {
        return to.GetDefaultValueAsString();
      }
      else
      {
        return result == null ? null : result.ToString();
      }
    }

    public StringRepresentationViewModel Clone()
    {
      return new StringRepresentationViewModel()
      {
        m_type = this.m_type,
        m_value = this.m_value,
      };
    }
    #endregion

    #region ICloneable Members
    object ICloneable.Clone()
    {
      return this.Clone();
    }
    #endregion
  }
}
