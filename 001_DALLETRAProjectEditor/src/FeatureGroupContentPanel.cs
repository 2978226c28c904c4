/*
 * Shows the visual view models of a FeatureGroupContentViewModel in two stacked LayerPanel
 * children, one holding connection view models and one holding everything else, with Rank deciding
 * which layer draws on top. When DataContext changes, the panel unhooks the old VisualViewModels
 * collection, swaps the presented visuals inside the new view model's PerformActionWithoutUndo,
 * and subscribes to the new collection's change events. Each later add, remove or refresh is split
 * by type and sent to the matching layer. Through IVisualMappingFilter, Map turns a hit visual
 * back into its view model by asking the connections layer first and then the other layer.
 */
using DALLETRA.ProjectEditor.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DALLETRA.ViewModel.Visuals;
using DALLETRA.ViewModel;
using DALLETRA.ViewModel.Reference;
using System.Collections.Specialized;

namespace DALLETRA.ProjectEditor
{
    sealed class FeatureGroupContentPanel : Panel, IVisualMappingFilter
    {
        static FeatureGroupContentPanel()
        {
            // Default rank is OthersAboveConnections, so connections start out drawn beneath the other
            // elements; changing Rank rebuilds the child order.
            RankProperty = DependencyProperty.Register("Rank", typeof(VisualRank), typeof(FeatureGroupContentPanel), new FrameworkPropertyMetadata(VisualRank.OthersAboveConnections, OnRankChanged));
            // DataContext metadata is overridden only so this panel gets a change callback; the
            // view model itself is read through the ViewModel property.
            DataContextProperty.OverrideMetadata(typeof(FeatureGroupContentPanel), new FrameworkPropertyMetadata(OnDataContextChanged));
        }

        private static void OnRankChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            FeatureGroupContentPanel fgc = (FeatureGroupContentPanel)d;
            fgc.ArrangeLayers();
        }

        private static void OnDataContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            FeatureGroupContentPanel fgc = (FeatureGroupContentPanel)d;
            FeatureGroupContentViewModel oldVm = args.OldValue as FeatureGroupContentViewModel;
            if (oldVm != null)
            {
                INotifyCollectionChanged oldCollection = oldVm.VisualViewModels as INotifyCollectionChanged;
                if (oldCollection != null)
                {
                    oldCollection.CollectionChanged -= fgc.VisualViewModels_CollectionChanged;
                }
            }
            fgc.AcquireViewModelState();
        }
        
        private static void OnZoomFactorChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            var contentPanel = d as FeatureGroupContentPanel;
            double newZoomFactor = (double)args.NewValue;
            contentPanel.LayoutTransform = new ScaleTransform(newZoomFactor, newZoomFactor);
        }

        #region Constructor

        public FeatureGroupContentPanel()
        {
            CreateRenderLayers();
        }

        private void CreateRenderLayers()
        {
            ConnectionsLayer = new LayerPanel { AllowDrop = true };
            NonConnectionsLayer = new LayerPanel { AllowDrop = true };

            ArrangeLayers();
        }

        private void ArrangeLayers()
        {
            // Both layers are removed before being added again, so calling this again after a Rank
            // change never leaves a layer parented twice. The add order follows GetVisualChild for
            // the same Rank.
            RemoveVisualChild(ConnectionsLayer);
            RemoveLogicalChild(ConnectionsLayer);
            RemoveVisualChild(NonConnectionsLayer);
            RemoveLogicalChild(NonConnectionsLayer);

            if (Rank == VisualRank.OthersAboveConnections)
            {
                AddVisualChild(ConnectionsLayer);
                AddLogicalChild(ConnectionsLayer);
                AddVisualChild(NonConnectionsLayer);
                AddLogicalChild(NonConnectionsLayer);
            }
            else
            {
                AddVisualChild(NonConnectionsLayer);
                AddLogicalChild(NonConnectionsLayer);
                AddVisualChild(ConnectionsLayer);
                AddLogicalChild(ConnectionsLayer);
            }
        }
        #endregion

        private LayerPanel ConnectionsLayer { get; set; }

        private LayerPanel NonConnectionsLayer { get; set; }

        #region View model construction

        public FeatureGroupContentViewModel ViewModel
        {
            get { return this.DataContext as FeatureGroupContentViewModel; }
        }

        private void AcquireViewModelState()
        {
            FeatureGroupContentViewModel vm = this.ViewModel;
            if (vm == null) return;

            // The old visuals are put into a list before removal, so RemoveComponents works on a
            // fixed set and not on a live query over the layers it is changing.
            vm.PerformActionWithoutUndo(() =>
            {
                // Drop visuals of any previous view model before acquiring state:
                this.RemoveComponents(ConnectionsLayer.GetViewModels().Concat(NonConnectionsLayer.GetViewModels()).ToList());
                // Acquire state:
                this.AddComponents(vm.VisualViewModels);
            });

            // Add handler for changes:
            INotifyCollectionChanged notifiableCollection = vm.VisualViewModels as INotifyCollectionChanged;
            // The old collection's handler is removed in OnDataContextChanged before this runs, so
            // each view model has at most one subscription from this panel.
            if (notifiableCollection != null)
            {
                notifiableCollection.CollectionChanged += VisualViewModels_CollectionChanged;
            }
        }

        private void VisualViewModels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Add and Remove carry their items and are forwarded directly. Replace, Move and Reset
            // go through RefreshComponents, which compares the whole collection with what the
            // layers present, because Reset gives no item lists.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AddComponents(e.NewItems.Cast<VisualViewModel>());
                    break;
                case NotifyCollectionChangedAction.Remove:
                    RemoveComponents(e.OldItems.Cast<VisualViewModel>());
                    break;
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                case NotifyCollectionChangedAction.Reset:
                    RefreshComponents();
                    break;

            }
        }

        private void AddComponents(IEnumerable<VisualViewModel> viewModels)
        {
            // Routing is by runtime type. For example, a connection view model A and another view
            // model B in one batch send A to ConnectionsLayer and B to NonConnectionsLayer through
            // Except.
            IEnumerable<ConnectionVisualViewModel> connectionViewModels = viewModels.OfType<ConnectionVisualViewModel>();
            ConnectionsLayer.AddComponents(connectionViewModels);

            IEnumerable<VisualViewModel> nonConnectionViewModels = viewModels.Except(connectionViewModels);
            NonConnectionsLayer.AddComponents(nonConnectionViewModels);
        }

        private void RemoveComponents(IEnumerable<VisualViewModel> viewModels)
        {
            IEnumerable<ConnectionVisualViewModel> connectionViewModels = viewModels.OfType<ConnectionVisualViewModel>();
            ConnectionsLayer.RemoveComponents(connectionViewModels);

            IEnumerable<VisualViewModel> nonConnectionViewModels = viewModels.Except(connectionViewModels);
            NonConnectionsLayer.RemoveComponents(nonConnectionViewModels);
        }

        private void RefreshComponents()
        {
            ICollection<VisualViewModel> viewModels = ViewModel.VisualViewModels;
            IEnumerable<VisualViewModel> presentedViewModels = ConnectionsLayer.GetViewModels().Concat(NonConnectionsLayer.GetViewModels());
            // stale means items in the view model that are not yet shown, and culled means items
            // that are shown but no longer in the view model. For example, a view model holding
            // {A, B} while {B, C} is presented removes C and adds A.
            IEnumerable<VisualViewModel> stale = viewModels.Except(presentedViewModels);
            IEnumerable<VisualViewModel> culled = presentedViewModels.Except(viewModels);
            RemoveComponents(culled);
            AddComponents(stale);
        }
        #endregion


        protected override Geometry GetLayoutClip(Size layoutSlotSize)
        {
            // The clip is the panel's own render size when ClipToBounds is set; otherwise there is
            // no clip, so layer content can draw outside the panel.
            if (ClipToBounds) return new RectangleGeometry(new Rect(RenderSize));
            return null;
        }


        protected override int VisualChildrenCount
        {
            // The count is fixed at 2 because the panel's only visual children are the two layers;
            // individual visuals live inside them.
            get { return 2; }
        }

        protected override Visual GetVisualChild(int index)
        {
            if (index > 1) throw new ArgumentOutOfRangeException();
            // Index 0 is drawn first and so sits behind index 1.
            if (Rank == VisualRank.OthersAboveConnections)
            {
                //First layer will be ConnectionsLayer which is all Lines and is behind all non-connections
                //Second layer is all non-connections so is physically in front of ConnectionsLayer
                return (index == 0) ? ConnectionsLayer : NonConnectionsLayer;
            }
            else
            {
                //First layer will be non-connections which is physically behind ConnectionsLayer
                //Second layer is ConnectionsLayer which is is physically in front of non-connections
                return (index == 0) ? NonConnectionsLayer : ConnectionsLayer;
            }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            double w, h;

            // Each layer is measured with the full constraint, and the panel asks for the larger
            // width and the larger height. For example, connections at 300x200 and others at
            // 250x400 give 300x400.
            LayerPanel layerPanel = ConnectionsLayer;
            layerPanel.Measure(constraint);
            Size desiredSize = layerPanel.DesiredSize;
            w = desiredSize.Width;
            desiredSize = layerPanel.DesiredSize;
            h = desiredSize.Height;

            layerPanel = NonConnectionsLayer;
            layerPanel.Measure(constraint);
            w = Math.Max(w, layerPanel.DesiredSize.Width);
            h = Math.Max(h, layerPanel.DesiredSize.Height);

            return new Size(w, h);
        }


        protected override Size ArrangeOverride(Size arrangeSize)
        {
            // Both layers are placed at the origin at their own desired size, not stretched to
            // arrangeSize, so they overlap with the same coordinates. The full arrangeSize is
            // still reported as the panel's size.
            Arrange(ConnectionsLayer);
            Arrange(NonConnectionsLayer);

            return arrangeSize;
        }

        private void Arrange(LayerPanel lp)
        {
            lp.Arrange(new Rect(0, 0, lp.DesiredSize.Width, lp.DesiredSize.Height));
        }

        #region IVisualMappingFilter Members

        /// <summary>
        /// The static constructor assigns this field, with OthersAboveConnections as the default.
        /// </summary>
        public static readonly DependencyProperty RankProperty;
        public VisualRank Rank
        {
            get { return (VisualRank)GetValue(RankProperty); }
            set { SetValue(RankProperty, value); }
        }


        VisualViewModel GetViewModel(Visual visual)
        {
            // A ViewModel of null from the connections pair means the visual was not found there,
            // so the non-connections layer is tried next.
            var pair = ConnectionsLayer.GetPair(visual);
            return pair.ViewModel ?? NonConnectionsLayer.GetPair(visual).ViewModel;
        }

        public bool Map(Visual visual, out object obj)
        {
            // Map returns true only when either layer resolves the visual; otherwise obj is null.
            obj = GetViewModel(visual);
            return obj != null;
        }

        #endregion
    }
}
