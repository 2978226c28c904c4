using System;
using DALLETRA.Resources;

namespace DALLETRA.Filters
{
  /// <summary>
  /// Passes a value that every member passes; an empty group passes every value.
  /// </summary>
  [Serializable]
  [Filter(typeof(TextResources), "DisplayName_AndOperator", DescriptionKey = "Description_AndOperator")]
  public class AndOperator<T> : FilterGroup<T>
  {
    #region Properties

    public override string Name
    {
      get { return TextResources.Name_AndOperator; }
    }

    #endregion
    #region Methods

    protected override bool PassedInternal(int passedCount, int count)
    {
      return passedCount == count;
    }

    #endregion
  }
}
