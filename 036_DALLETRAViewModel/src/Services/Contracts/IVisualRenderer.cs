/*
 * Creates a WPF Visual for a visual view model.
 */
using DALLETRA.ViewModel.Visuals;
using System.Windows.Media;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IVisualRenderer
    {
        Visual Create(VisualViewModel viewModel);
    }
}
