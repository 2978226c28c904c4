using System;
using DALLETRA.Resources;

namespace DALLETRA.Filters
{
  /// <summary>
  /// Passes a value that at least one member passes; an empty group passes none.
  /// </summary>
  [Serializable]
  [Filter(typeof(TextResources), "DisplayName_OrOperator", DescriptionKey = "Description_OrOperator")]
  public class OrOperator<T> : FilterGroup<T>
  {
    #region Properties

    public override string Name
    {
      get { return TextResources.Name_OrOperator; }
    }

    #endregion
    #region Methods

    protected override bool PassedInternal(int passedCount, int count)
    {
      return passedCount > 0;
    }

    #endregion
  }
}
