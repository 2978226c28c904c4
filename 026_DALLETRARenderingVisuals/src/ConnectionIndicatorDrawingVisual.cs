/*
 * Draws one straight line from the visual's own origin to the view model's drag point, offset by
 * its TopLeft, with a single pen that all instances share. The constructor sets the pen thickness
 * and draws once. After that, the view model's change notifications either retune the pen or
 * redraw the line.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using DALLETRA.ViewModel.Visuals;

namespace DALLETRA.Rendering.Visuals
{
    internal class ConnectionIndicatorDrawingVisual : TransformDrawingVisual
    {
        private static readonly Pen s_connectionIndicatorPen;

        /// <summary>
        /// Clone gives a modifiable copy of the resource pen, which the Thickness assignments below
        /// need.
        /// </summary>
        static ConnectionIndicatorDrawingVisual()
        {
            // Load the clone of the pen from the resource dictionary and cache it
            s_connectionIndicatorPen = FindResource<Pen>(new ResourceDictionary
            {
                Source = new Uri("pack://application:,,,/DALLETRA.Rendering;component/Resources/ConnectionIndicator.xaml")
            }, "ConnectionIndicatorPen").Clone();
        }
        public ConnectionIndicatorDrawingVisual(ConnectionIndicatorViewModel viewModel)
            : base (viewModel)
        {
            ConnectionIndicatorPen.Thickness = viewModel.Thickness;
            Render(viewModel);
        }
        public virtual Pen ConnectionIndicatorPen
        {
            get { return s_connectionIndicatorPen; }
        }
        /// <summary>
        /// Points are relative to TopLeft: with TopLeft (100,50) and DragPoint (160,90), the line
        /// runs from (0,0) to (60,40).
        /// </summary>
        private void Render(ConnectionIndicatorViewModel viewModel)
        {
            using (DrawingContext context = RenderOpen())
                context.DrawLine(ConnectionIndicatorPen, new Point(), new Point(
                    viewModel.DragPoint.X - viewModel.TopLeft.X, 
                    viewModel.DragPoint.Y - viewModel.TopLeft.Y));
        }
        protected override void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.ViewModel_PropertyChanged(sender, e);

            var vm = ViewModel as ConnectionIndicatorViewModel;
            switch (e.PropertyName)
            {
                // A thickness change only updates the pen; it does not call Render.
                case "Thickness":
                    ConnectionIndicatorPen.Thickness = vm.Thickness;
                    break;
                case "DragPoint":
                    Render(vm);
                    break;
            }
        }
    }
}
