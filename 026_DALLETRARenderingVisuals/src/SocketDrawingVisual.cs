/*
 * Socket connector visual that adds breakpoint and blocked-thread markers on top of the hosted
 * connector drawing, redrawing whenever either value changes in the view model.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using DALLETRA.ViewModel.Visuals;

namespace DALLETRA.Rendering.Visuals
{
    internal class SocketDrawingVisual : HostedConnectorDrawingVisual
    {
        public SocketDrawingVisual(SocketVisualViewModel viewModel) : base(viewModel)
        {
        }

        public override Point GetConnectionBindingPoint()
        {
            // Lies on the x-axis half a stroke beyond ConnectorRadius; radius 5 with thickness 2
            // gives (6, 0).
            return new Point(ConnectorRadius + ConnectorStrokeThickness / 2, 0);
        }

        protected override void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The base handles all other properties; only the two marker inputs need an extra
            // redraw here.
            base.ViewModel_PropertyChanged(sender, e);

            switch (e.PropertyName)
            {
                case "BreakpointStatus":
                case "IsBlocking":
                    Render();
                    break;
            }
        }

        protected override void Render(DrawingContext c)
        {
            // Drawn first so the markers paint over the connector.
            base.Render(c);

            var socketVM = (SocketVisualViewModel) ViewModel;
            BreakpointRenderer.Render(c, Centre, socketVM.BreakpointStatus, socketVM.IsBlocking);
        }
    }
}
