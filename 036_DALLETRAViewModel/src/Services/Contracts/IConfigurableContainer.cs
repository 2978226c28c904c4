/*
 * Holds a single settable IConfigurable value for whatever implements this contract.
 */
using DALLETRA.Configuration;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IConfigurableContainer
    {
        IConfigurable Configurable { get; set; }
    }
}
