using System;
using DALLETRA.Common;
using DALLETRA.Filters.Extensions;

namespace DALLETRA.Filters
{
  /// <summary>
  /// Pairs a filter with the data type it tests, or holds only a data type when no filter is
  /// chosen; editors take it as their value.
  /// </summary>
  [Serializable]
  public sealed class FilterAndType
  {
    #region Constructors and Finalizer

    public FilterAndType(object filter)
    {
      ArgumentValidator.CheckForNullReference(filter, "filter");
      Type dataType;
      if (!filter.GetType().IsFilter(out dataType))
        throw new InvalidOperationException(string.Format("The supplied object does not implement {0}.", typeof(IFilter<>).FullName));

      Filter = filter;
      DataType = dataType;
    }

    public FilterAndType(Type dataType)
    {
      ArgumentValidator.CheckForNullReference(dataType, "dataType");
      Filter = null;
      DataType = dataType;
    }

    #endregion
    #region Properties

    public object Filter { get; private set; }

    public Type DataType { get; private set; }

    #endregion
    #region Methods

    public override string ToString()
    {
      object filter = Filter;
      return filter != null ? filter.ToString() : string.Empty;
    }

    #endregion
  }
}
