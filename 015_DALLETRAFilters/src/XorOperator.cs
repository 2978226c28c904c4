using System;
using DALLETRA.Resources;

namespace DALLETRA.Filters
{
  /// <summary>
  /// Passes a value that an odd number of members pass, as the members' results joined by exclusive or.
  /// </summary>
  [Serializable]
  [Filter(typeof(TextResources), "DisplayName_XorOperator", DescriptionKey = "Description_XorOperator")]
  public class XorOperator<T> : FilterGroup<T>
  {
    #region Properties

    public override string Name
    {
      get { return TextResources.Name_XorOperator; }
    }

    #endregion
    #region Methods

    protected override bool PassedInternal(int passedCount, int count)
    {
      return passedCount % 2 == 1;
    }

    #endregion
  }
}
