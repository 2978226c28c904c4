/*
 * Entry-point visual that keeps its base drawing unchanged except for supplying
 * EntrySymbolFillBrush as the symbol fill.
 */
using System.Windows.Media;
using DALLETRA.ViewModel.Visuals;

namespace DALLETRA.Rendering.Visuals
{
    internal class ProjectEntryPointDrawingVisual : InnerEntryPointDrawingVisual
    {
        public ProjectEntryPointDrawingVisual(ProjectEntryPointVisualViewModel viewModel) : base(viewModel)
        {
        }

        protected override Brush GetSymbolFillBrush()
        {
            return EntrySymbolFillBrush;
        }
    }
}
