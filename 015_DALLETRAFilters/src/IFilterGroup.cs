/*
 * Extends a filter into a named, editable group of child filters, exposed as an array.
 */
namespace DALLETRA.Filters
{
  public interface IFilterGroup<T> : IFilter<T>
  {
    #region Properties

    string Name { get; }
    IFilter<T>[] Filters { get; }

    #endregion
    #region Methods

    void Add(IFilter<T> filter);
    bool Remove(IFilter<T> filter);
    void Clear();

    #endregion
  }
}
