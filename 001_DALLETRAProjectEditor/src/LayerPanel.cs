using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DALLETRA.Rendering;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.Visuals;
using MEFedMVVM.ViewModelLocator;

namespace DALLETRA.ProjectEditor
{
    /// <summary>
    /// Wpf component that only deals with the layout of a set of container components. 
    /// It will arrange a set of visuals as configured by attached properties.
    /// </summary>
    internal sealed class LayerPanel : Panel
    {
      /// <summary>
      /// Position of a child in panel coordinates, default (0,0). A change moves a DrawingVisual by
      /// its Offset and arranges anything else as a UIElement at its desired size, so the target
      /// must be one of the two.
      /// </summary>
      public static readonly DependencyProperty TopLeftProperty =
          DependencyProperty.RegisterAttached
          (
              "TopLeft",
              typeof(Point),
              typeof(LayerPanel),
              new FrameworkPropertyMetadata(new Point(0, 0), FrameworkPropertyMetadataOptions.None, OnTopLeftChanged)
          );

      private static void OnTopLeftChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
      {
        var visual = d as Visual;
        var value = (Point)e.NewValue;
        var drawingVisual = visual as DrawingVisual;
        if (drawingVisual != null)
        {
          drawingVisual.Offset = new Vector(value.X, value.Y);
        }
        else
        {
          var uiElement = (UIElement) visual;
          uiElement.Arrange(new Rect(value, uiElement.DesiredSize));
        }
      }

      public static Point GetTopLeft(Visual visual)
      {
        return (Point) visual.GetValue(TopLeftProperty);
      }

      public static void SetTopLeft(Visual element, Point value)
      {
          element.SetValue(TopLeftProperty, value);
      }

      public LayerPanel()
      {
          // The renderer comes from the MEF container, so the view model locator must be set up
          // before this panel is created.
          Renderer = ViewModelRepository.Instance.Resolver.Container.GetExport<IVisualRenderer>().Value;
      }

      private List<ViewModelVisualPair> m_topLevelVMVisualPairs = new List<ViewModelVisualPair>();

      public IVisualRenderer Renderer { get; private set; }

      /// <summary>
      /// Each visual gets its position and the model gets its measured size before the pair is
      /// inserted, so insertion uses the view model's ZOrder at that moment.
      /// </summary>
      public void AddComponents(IEnumerable<VisualViewModel> viewModels)
      {
          Visual visual;
          foreach (var viewModel in viewModels)
          {
              visual = Renderer.Create(viewModel);

              // Subscribe to notification so visual can keep model up to date.
              Subscribe(visual as INotifySizeChanged);

              // Subscribe to notification so we can keep visual up to date.
              Subscribe(viewModel);

              // Setup initial state of visuals.
              SetTopLeft(visual, viewModel.TopLeft);
              // For a UIElement this runs a measure with unlimited space, so the stored size is
              // the element's unconstrained desired size.
              viewModel.Size = GetVisualSize(visual);

              // Add pair.
              Add(new ViewModelVisualPair() { ViewModel = viewModel, Visual = visual });
          }
      }

      /// <summary>
      /// Subscribes the panel to changes in the visual's size.
      /// </summary>
      private void Subscribe(INotifySizeChanged obj)
      {
        if (obj != null)
          obj.SizeChanged += Visual_SizeChanged;
      }

      /// <summary>
      /// Subscribes the panel to changes in the view models properties.
      /// </summary>
      private void Subscribe(INotifyPropertyChanged obj)
      {
        if (obj != null)
          obj.PropertyChanged += ViewModel_PropertyChanged;
      }

      private void Unsubscribe(INotifySizeChanged obj)
      {
        if (obj != null)
          obj.SizeChanged -= Visual_SizeChanged;
      }

      private void Unsubscribe(INotifyPropertyChanged obj)
      {
        if (obj != null)
          obj.PropertyChanged -= ViewModel_PropertyChanged;
      }

      private void Visual_SizeChanged(object sender, EventArgs e)
      {
          var visual = sender as Visual;
          var viewModel = GetViewModel(visual);
          if (viewModel != null)
              viewModel.Size = GetVisualSize(visual);
      }

      private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
      {
        var viewModel = sender as VisualViewModel;
        var pair = GetPair(viewModel);
        var visual = pair.Visual;

        switch (e.PropertyName)
        {
          case "TopLeft":
            // TopLeft property is stored on visual therefore update it with model

            SetTopLeft(visual, viewModel.TopLeft);

            // If composite visual. Only its children can be changed.
            // The only property where the child can change its parent is TopLeft.

            if (viewModel.IsAdorningVisualViewModel == false) // Invalidate only if not an overlaid adorning visual.
                this.InvalidateMeasure(); // Invalidate this panel's measure cache
            break;

          case "ZOrder":
            // Only pairs already held by the panel are reordered.
            var index = m_topLevelVMVisualPairs.IndexOf(pair);
            if (index == -1)
              return;

            // Removing and reinserting re-sorts the pair by its new ZOrder. Measure is not
            // invalidated because the panel's bounds do not depend on drawing order.
            Remove(pair, false);
            Add(pair, false);

            break;

          case "Size":
            // Size is not stored in the visual, therefore just remeasure the panel.
            this.InvalidateMeasure();
            break;
        }
      }


      /// <summary>
      /// Every view model passed here must have been added before; its pair is removed from the
      /// panel before its handlers are detached.
      /// </summary>
      public void RemoveComponents(IEnumerable<VisualViewModel> viewModels)
      {
          ViewModelVisualPair pair;
          foreach (var viewModel in viewModels)
          {
              pair = GetPair(viewModel);
              Remove(pair);

              Unsubscribe(pair.Visual as INotifySizeChanged);
              Unsubscribe(viewModel);
          }
      }

      public VisualViewModel[] GetViewModels()
      {
        return m_topLevelVMVisualPairs.Select(p => p.ViewModel).ToArray();
      }

      private ViewModelVisualPair GetPair(VisualViewModel viewModel)
      {
          // Lookup is a linear search by reference; it returns null when the view model is not
          // held by the panel.
          return m_topLevelVMVisualPairs.FirstOrDefault(vmv => vmv.ViewModel == viewModel);
      }

      public ViewModelVisualPair GetPair(System.Windows.Media.Visual visual)
      {
          return m_topLevelVMVisualPairs.FirstOrDefault(vmv => vmv.Visual == visual);
      }

      private VisualViewModel GetViewModel(Visual visual)
      {
          return GetPair(visual).ViewModel;
      }

      protected override Geometry GetLayoutClip(Size layoutSlotSize)
      {
          // A null clip lets children draw outside the panel when ClipToBounds is off.
          if (ClipToBounds)
              return new RectangleGeometry(new Rect(RenderSize));
          return null; 
      }

      #region VisualCollection helper functions

      /// <summary>
      /// The list order is the drawing order, so later entries draw on top. The list is kept sorted
      /// by ascending ZOrder.
      /// </summary>
      protected override int VisualChildrenCount
      {
        get { return m_topLevelVMVisualPairs.Count; }
      }

      protected override Visual GetVisualChild(int index)
      {
          return m_topLevelVMVisualPairs[index].Visual;
      }

      private void Add(ViewModelVisualPair pair)
      {
          Add(pair, true);
      }
      private void Add(ViewModelVisualPair pair, bool invalidate)
      {
          if (pair.ViewModel == null || pair.Visual == null)
              throw new ArgumentException("All members of the supplied ViewModelVisualPair must be non-null");

          // Equal z orders go after the existing ones. For example, with z orders [0, 2, 2, 5],
          // inserting 2 gives index 3. In an empty panel the index is 0.
          var index = GetTargetIndexForZOrder(pair.ViewModel.ZOrder);
          m_topLevelVMVisualPairs.Insert(index, pair);

          // Without AddVisualChild the visual is neither rendered nor hit-tested as a child of
          // this panel.
          AddVisualChild(pair.Visual);
          AddLogicalChild(pair.Visual);   // Allows visual events such as mouse to be propagated to the parent, recursively.

          if (invalidate)
            InvalidateMeasure();
      }

      // Returns the index to insert the visual, given its z order. Assumes z orders are sorted in ascending order in the visual collection.
      private int GetTargetIndexForZOrder(int zOrder)
      {
          int count = m_topLevelVMVisualPairs.Count;
          for (int i = count - 1; i >= 0; i--)
          {
              if (zOrder >= m_topLevelVMVisualPairs[i].ViewModel.ZOrder)
                  return i + 1;
          }
          return 0;
      }

      private void Remove(ViewModelVisualPair pair)
      {
          Remove(pair, true);
      }
      private void Remove(ViewModelVisualPair pair, bool invalidate)
      {
          m_topLevelVMVisualPairs.Remove(pair);
          RemoveVisualChild(pair.Visual);
          RemoveLogicalChild(pair.Visual);  // Allows visual events such as mouse to be propagated to the parent, recursively.
          if (invalidate)
            InvalidateMeasure();
      }

      #endregion

      /// <summary>
      /// Children are not measured here and the constraint is ignored. The start rect is (0,0,0,0),
      /// not Rect.Empty, so the origin is always included. For example, one child at (50,50) sized
      /// 10x10 gives 60x60.
      /// </summary>
      protected override Size MeasureOverride(Size constraint)
      {
        // Get cumulative size of children.
        var bounds = new Rect();
        foreach (var pair in m_topLevelVMVisualPairs)
        {
          bounds.Union(pair.ViewModel.Bounds);
        }

        // Return the cumulative size of all the children. This is used to determine how much space to give the panel.
        return new Size(bounds.Width, bounds.Height); 
      }

      /// <summary>
      /// Only UIElements are arranged here. DrawingVisuals are positioned by their Offset when
      /// TopLeft changes. The panel keeps the whole size it is given.
      /// </summary>
      protected override Size ArrangeOverride(Size arrangeSize)
      {
        Visual visual;
        UIElement uiElement;
        Point topLeft;
        foreach (var pair in m_topLevelVMVisualPairs)
        {
          visual = pair.Visual;
          uiElement = visual as UIElement;
          if (uiElement != null)
          {
            topLeft = GetTopLeft(visual);
            uiElement.Arrange(new Rect(topLeft, uiElement.DesiredSize));
          }
        }

        return arrangeSize;
      }

      private static Size GetVisualSize(Visual visual)
      {
        double width, height;
        GetVisualWidthAndHeight(visual, out width, out height);
        return new Size(width, height);
      }

      /// <summary>
      /// Bounds are in the DrawingVisual's own coordinates, so its Offset does not affect the size.
      /// </summary>
      private static void GetVisualWidthAndHeight(Visual visual, out double width, out double height)
      {
        var drawingVisual = visual as DrawingVisual;
        if (drawingVisual != null)
        {
          var bounds = drawingVisual.ContentBounds;
          bounds.Union(drawingVisual.DescendantBounds);

          // Rect.Empty has negative infinite width and height, so a visual with no content is
          // reported as 0x0 instead.
          if (bounds == Rect.Empty)
            bounds = new Rect();

          width = bounds.Width;
          height = bounds.Height;
        }
        else
        {
          var uiElement = (UIElement)visual;

          // Here a phantom measure is executed on the visual to get its desired size.
          // The actual size given to the visual will result from another measure,
          // which takes into account how the parent plans on placing this particular visual.
          // For example, on the clone code adorner, the parent component would be a LayerPanel, a phantom measure is issued on the visual, which leads to a size of a 10x10 box.
          // This size is wrong however, because the LayerPanel intends to use the entire viewport. In essence, the code adorner is filling the viewport, which is why the clone highlighting effect
          // extends over the entire viewport and not just the canvas.
          // This is where layout and rendering are so tangled up together. Because of this tangle, it's impossible to measure a visual without rendering it.
          // Because we are not rendering the visual, it cannot be measured. Therefore such visuals MUST participate in layout.
          uiElement.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

          width = uiElement.DesiredSize.Width;
          height = uiElement.DesiredSize.Height;
        }
      }
    }// end class LayerPanel

}// end namespace DALLETRA.ProjectEditor
