using System;
using DALLETRA.Resources;

namespace DALLETRA.Filters
{
  /// <summary>
  /// Passes a value that at least one member fails; an empty group passes none.
  /// </summary>
  [Serializable]
  [Filter(typeof(TextResources), "DisplayName_NandOperator", DescriptionKey = "Description_NandOperator")]
  public class NandOperator<T> : FilterGroup<T>
  {
    #region Properties

    public override string Name
    {
      get { return TextResources.Name_NandOperator; }
    }

    #endregion
    #region Methods

    protected override bool PassedInternal(int passedCount, int count)
    {
      return passedCount < count;
    }

    #endregion
  }
}
