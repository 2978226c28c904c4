/*
 * Draws a group's entry point with the shape and behaviour of InnerEntryPointDrawingVisual,
 * supplying only the triangle symbol's fill brush, InputSymbolFillBrush.
 */
using System.Windows.Media;
using DALLETRA.Rendering.Visuals;
using DALLETRA.ViewModel.Visuals;
using System.Windows;
namespace DALLETRA.Rendering.Visuals
{
    internal class GroupEntryPointDrawingVisual : InnerEntryPointDrawingVisual
    {
        public GroupEntryPointDrawingVisual(GroupEntryPointVisualViewModel viewModel)
            : base(viewModel)
        {
        }

        protected override Brush GetSymbolFillBrush()
        {
            return InputSymbolFillBrush;
        }
    }
}
