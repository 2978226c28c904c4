using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using DALLETRA.MvvmCore;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.Visuals;
using System.ComponentModel;

namespace DALLETRA.Rendering.Visuals
{
    /// <summary>
    /// A base class for diagram hierarchies that have transforms between their
    /// children.
    /// </summary>
    class TransformDrawingVisual : DrawingVisual, IViewModelContainer
    {
        /// <summary>
        /// A <see cref="TransformDrawingVisual"/> is always instantiated for some
        /// <see cref="VisualViewModel"/>.
        /// <param name="viewModel">The view-model powering the viewual.</param>
        /// </summary>
        protected TransformDrawingVisual(VisualViewModel viewModel)
        {
            // Every derived visual reads its view-model back from ViewModel, so one must always be
            // given.
            if (viewModel == null)
                throw new ArgumentNullException("viewModel");

            this.ViewModel = viewModel;
        }
        #region IViewModelContainer implementation
        public object ViewModel { get; private set; }
        #endregion
        /// <summary>
        /// We watch for property changes on the view-model while this visual
        /// has a parent visual.  If it has no parent visual, we deregister the
        /// event handler, as the visual will be thrown away and should be
        /// garbage collected.
        /// </summary>
        /// <param name="oldParent">The previous parent visual of this visual.</param>
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
            VisualViewModel viewModel = this.ViewModel as VisualViewModel;
            if (viewModel == null)
                return;

            // The handler is attached only while parented, so a detached visual does not stay
            // reachable through the view-model's event. Being re-parented more than once without a
            // null parent in between adds the handler again.
            if (this.Parent == null)
                viewModel.PropertyChanged -= ViewModel_PropertyChanged;
            else
                viewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        /// <summary>
        /// Responds to property changes on the view-model.  Derived classes
        /// override this to update their rendering.
        /// </summary>
        protected virtual void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        { }

        #region Internal methods
        internal static T FindResource<T>(ResourceDictionary rd, object resourceKey)
        { return (T)rd[resourceKey]; }

        /// <summary>
        /// Freezing the pen and brush makes them read-only and shareable across every instance
        /// drawn from the same static resource.
        /// </summary>
        internal static Pen CreateFrozenPen(ResourceDictionary rd, 
                                            object brushResourceKey,
                                            object strokeThicknessResourceKey)
        {
            Brush brush = CreateFrozenBrush(rd, brushResourceKey);
            double thickness = FindResource<double>(rd, strokeThicknessResourceKey);
            Pen pen = new Pen(brush, thickness);
            pen.Freeze();
            return pen;
        }

        internal static Brush CreateFrozenBrush(ResourceDictionary rd,
                                            object brushResourceKey)
        {
            // The dictionary's own instance is frozen in place, so later edits to that resource
            // object fail.
            Brush brush = FindResource<Brush>(rd, brushResourceKey);
            brush.Freeze();
            return brush;
        }

        /// <summary>
        /// Return a <see cref="Geometry"/> grown by the given amount, as a
        /// frozen geometry.
        /// </summary>
        /// <param name="g">The geometry to grow.</param>
        /// <param name="twips">The twips to grow by.</param>
        /// <returns>The new geometry.</returns>
        public static Geometry Grow(Geometry g, double twips)
        {
            // Work on a copy so the caller's geometry, which may be frozen or shared, keeps its
            // own transform.
            g = g.Clone();

            double totalWidthIncrease = 2 * twips;
            // Scaling the width by (w + 2t) / w adds t on each side; with w = 100 and t = 5 the
            // scale is 1.1. A zero-width bounds divides by zero here.
            double scaleX = (g.Bounds.Width + totalWidthIncrease) / g.Bounds.Width;
            double oldLeft = g.Bounds.Left;
            // Moves the scaled left edge back to oldLeft - twips; with left = 10, scale 1.1 and t
            // = 5 this gives 10 - 5 - 11 = -6, and 10 * 1.1 - 6 = 5.
            double translateX = oldLeft - twips - oldLeft * scaleX;

            double totalHeightIncrease = 2 * twips;
            // Same rule vertically: the height grows by twips above and below.
            double scaleY = (g.Bounds.Height + totalHeightIncrease) / g.Bounds.Height;
            double oldTop = g.Bounds.Top;
            double translateY = oldTop - twips - oldTop * scaleY;

            ScaleTransform scale = new ScaleTransform(scaleX, scaleY);
            TranslateTransform trans = new TranslateTransform(translateX, translateY);
            // Scale first, then translate, since the translation is worked out for edges that were
            // already scaled.
            TransformGroup combined = new TransformGroup();
            combined.Children.Add(scale);
            combined.Children.Add(trans);
            g.Transform = combined;
            // A union with an empty geometry flattens the transform into a new path, so the result
            // carries no Transform.
            g = Geometry.Combine(g, Geometry.Empty,
                GeometryCombineMode.Union, null);
            // Freezing lets the geometry be shared between visuals and drawn without change
            // tracking.
            g.Freeze();

            return g;
        }

        #endregion
    }
}
