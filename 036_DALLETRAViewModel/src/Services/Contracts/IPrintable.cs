/*
 * Declares a parameterless Print call, with no result, for anything that can be printed.
 */
namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IPrintable
    {
        void Print();
    }
}
