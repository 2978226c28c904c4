/*
 * Declares Open, which receives the IConfigurable to be edited.
 */
using DALLETRA.Configuration;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IConfigurableEditor
    {
        void Open(IConfigurable configurable);
    }
}
