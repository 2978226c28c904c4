/*
 * A visual renderer with a name, settable rank and enabled flag, and a per-view-model CanProcess
 * test.
 */
using DALLETRA.ViewModel.Visuals;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IChainedVisualRenderer : IVisualRenderer
    {
        string Name { get; }
        int Rank { get; set; }
        bool Enabled { get; set; }
        bool CanProcess(VisualViewModel viewModel);
    }
}
