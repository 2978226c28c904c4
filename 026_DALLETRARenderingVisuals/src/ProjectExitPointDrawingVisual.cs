using System.Windows.Media;
using System.Windows;
using DALLETRA.ViewModel.Visuals;

namespace DALLETRA.Rendering.Visuals
{
    /// <summary>
    /// A drawing visual for a project exit point.
    /// </summary>
    class ProjectExitPointDrawingVisual : InnerExitPointDrawingVisual
    {
        /// <summary>
        /// Create a new instance of the object.
        /// </summary>
        /// <param name="viewModel">The viewmodel that is driving this visual.</param>
        public ProjectExitPointDrawingVisual(ProjectExitPointVisualViewModel viewModel)
            : base(viewModel)
        { }

        /// <summary>
        /// Use the themed brush for exit points in projects.
        /// </summary>
        /// <returns>The symbol fill brush to use.</returns>
        protected override Brush GetSymbolFillBrush()
        {
            // Exit points in projects all share the themed exit brush from the inner connector
            // resources.
            return InnerConnectorDrawingVisual.ExitSymbolFillBrush;
        }
    }
}
