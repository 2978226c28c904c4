/*
 * Declares the basic contract by which a filter decides whether one data value passes.
 */
namespace DALLETRA.Filters
{
  public interface IFilter<T>
  {
    #region Methods

    bool Passed(
      T data);

    #endregion
  }
}
