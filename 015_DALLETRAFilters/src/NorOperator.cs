using System;
using DALLETRA.Resources;

namespace DALLETRA.Filters
{
  /// <summary>
  /// Passes a value that every member fails; an empty group passes every value.
  /// </summary>
  [Serializable]
  [Filter(typeof(TextResources), "DisplayName_NorOperator", DescriptionKey = "Description_NorOperator")]
  public class NorOperator<T> : FilterGroup<T>
  {
    #region Properties

    public override string Name
    {
      get { return TextResources.Name_NorOperator; }
    }

    #endregion
    #region Methods

    protected override bool PassedInternal(int passedCount, int count)
    {
      return passedCount == 0;
    }

    #endregion
  }
}
