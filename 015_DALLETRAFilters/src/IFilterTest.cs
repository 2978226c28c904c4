/*
 * Describes a named filter that tests data against a settable operand, which may differ in type.
 */
namespace DALLETRA.Filters
{
  public interface IFilterTest<TData, TOperand> : IFilter<TData>
  {
    #region Properties

    string Name { get; }
    TOperand TestOperand { get; set; }

    #endregion
  }
}
