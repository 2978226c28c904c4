using System;
using DALLETRA.TypeBrowser;

namespace DALLETRA.Filters
{
  /// <summary>
  /// Limits the data type parameter T of a comparing filter to types that can be ordered.
  /// </summary>
  public class ComparableFilterTypeGenericParameterConstraintsAttribute : ProgrammaticGenericParameterConstraintsAttribute
  {
    #region Constructors and Finalizer

    /// <summary>
    /// Every filter of this part names its data type parameter T.
    /// </summary>
    public ComparableFilterTypeGenericParameterConstraintsAttribute()
      : base("T")
    {
    }

    #endregion
    #region Methods

    protected override bool IsEligibleInternal(Type candidate, string genericParameterName)
    {
      // Comparer<T>.Default, which the filters compare with, needs IComparable<T> or IComparable.
      return typeof(IComparable).IsAssignableFrom(candidate)
        || typeof(IComparable<>).MakeGenericType(candidate).IsAssignableFrom(candidate);
    }

    #endregion
  }
}
