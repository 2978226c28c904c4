/*
 * Draws a group's exit point with the shape and behaviour of InnerExitPointDrawingVisual,
 * supplying only the symbol fill brush, OutputSymbolFillBrush.
 */
using System.Windows.Media;
using DALLETRA.Rendering.Visuals;
using DALLETRA.ViewModel.Visuals;

namespace DALLETRA.Rendering.Visuals
{
    internal class GroupExitPointDrawingVisual : InnerExitPointDrawingVisual
    {
        public GroupExitPointDrawingVisual(GroupExitPointVisualViewModel viewModel)
            : base(viewModel)
        {
        }

        protected override Brush GetSymbolFillBrush()
        {
            return OutputSymbolFillBrush;
        }
    }
}
