/*
 * TestFilter accepts a filter passed only as a plain object reference.
 */
namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IFilterTester
    {
        void TestFilter(object filter);
    }
}
