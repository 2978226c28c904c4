/*
 * Lets an object hold a replaceable filter and report whether a given value passes it.
 */
namespace DALLETRA.Filters
{
  public interface ILimitable<TData>
  {
    #region Properties

    IFilter<TData> Filter { get; set; }

    #endregion
    #region Methods

    bool PassesFilter(
      TData value);

    #endregion
  }
}
