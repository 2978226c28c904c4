/*
 * Defines a filter that accepts a value only when it compares strictly greater than the stored
 * test operand, using the default comparer for T.
 */
using System;
using System.Collections.Generic;
using DALLETRA.Resources;

namespace DALLETRA.Filters
{
  [Serializable]
  [Filter(typeof(TextResources), "DisplayName_GreaterThan", DescriptionKey = "Description_GreaterThan")]
  [ComparableFilterTypeGenericParameterConstraints]
  public class GreaterThan<T> : FilterTest<T, T>
  {
    #region Constructors and Finalizer

    public GreaterThan() { }
    public GreaterThan(T testOperand) : base(testOperand) { }

    #endregion
    #region Properties

    public override string Name
    {
      get { return TextResources.Name_GreaterThan; }
    }

    #endregion
    #region Methods

    protected override bool PassedInternal(T data)
    {
      // Strictly greater: with operand 5, data 5 fails and data 6 passes.
      return Comparer<T>.Default.Compare(data, TestOperand) > 0;
    }

    #endregion
  }
}
