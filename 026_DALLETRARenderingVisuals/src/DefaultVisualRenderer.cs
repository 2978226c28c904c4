/*
 * Acts as a fallback renderer in a chain: a single shared MEF part with the lowest possible Rank,
 * always enabled, that accepts every view model. CreateInternal picks the drawing visual by
 * testing the view model's runtime type against a fixed list and returns the first match. It
 * throws when nothing matches.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Media;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.ViewModel.Services;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.Visuals;
using DALLETRA.Rendering.Visuals;
using DALLETRA.Resources;

namespace DALLETRA.Rendering
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [ExportService(ServiceType.Both, typeof(IChainedVisualRenderer))]
    internal sealed class DefaultVisualRenderer : ChainedVisualRendererBase
    {
        public DefaultVisualRenderer()
            : base()
        {
            Rank = Int32.MinValue;
        }
        public override string Name
        {
            get { return TextResources.VisualRenderer_Default_Name; }
        }
        /// <summary>
        /// Rank starts at Int32.MinValue, but the setter still lets it be changed later.
        /// </summary>
        public override int Rank { get; set; }
        /// <summary>
        /// Enabled always reports true, and assignments are discarded.
        /// </summary>
        public override Boolean Enabled
        {
            get { return true; }
            set { }
        }
        /// <summary>
        /// Claims every view model, so an unsupported type is not filtered here but reaches the
        /// throw at the end of CreateInternal.
        /// </summary>
        protected override bool CanProcessInternal(VisualViewModel viewModel)
        {
            return true;
        }
        /// <summary>
        /// The is-tests run in order and the first match returns. A view model whose type derives
        /// from one earlier in the list gets that earlier visual, so keep more specific types above
        /// their bases when adding entries.
        /// </summary>
        protected override Visual CreateInternal(VisualViewModel viewModel)
        {
            if (viewModel is ConnectionIndicatorViewModel)
                return new ConnectionIndicatorDrawingVisual(viewModel as ConnectionIndicatorViewModel);

            if (viewModel is SelectionRectangleViewModel)
                return new SelectionRectangleDrawingVisual(viewModel as SelectionRectangleViewModel);

            if (viewModel is SelectionDragOutlineViewModel)
                return new SelectionDragOutlineDrawingVisual(viewModel as SelectionDragOutlineViewModel);

            if (viewModel is FeatureVisualViewModel)
                return new FeatureDrawingVisual(viewModel as FeatureVisualViewModel);

            if (viewModel is ConnectionVisualViewModel)
                return new ConnectionDrawingVisual(viewModel as ConnectionVisualViewModel);

            if (viewModel is DraggableConnectionViewModel)
                return new DraggableConnectionDrawingVisual(viewModel as DraggableConnectionViewModel);

            if (viewModel is ProjectEntryPointVisualViewModel)
                return new ProjectEntryPointDrawingVisual(viewModel as ProjectEntryPointVisualViewModel);

            if (viewModel is ProjectExitPointVisualViewModel)
                return new ProjectExitPointDrawingVisual(viewModel as ProjectExitPointVisualViewModel);

            if (viewModel is GroupEntryPointVisualViewModel)
                return new GroupEntryPointDrawingVisual(viewModel as GroupEntryPointVisualViewModel);

            if (viewModel is GroupExitPointVisualViewModel)
                return new GroupExitPointDrawingVisual(viewModel as GroupExitPointVisualViewModel);

            if (viewModel is InwardFacingInputVisualViewModel)
                return new InwardFacingInputDrawingVisual(viewModel as InwardFacingInputVisualViewModel);

            if (viewModel is InwardFacingOutputVisualViewModel)
                return new InwardFacingOutputDrawingVisual(viewModel as InwardFacingOutputVisualViewModel);

            // Reached only when none of the twelve types matched, and the message carries the full
            // type name. A null view model fails every test and throws NullReferenceException at
            // GetType.
            throw new InvalidOperationException(String.Format("Cannot create a Visual for '{0}'.", viewModel.GetType().FullName));
        }

        /// <summary>
        /// Unchecked cast of the dictionary entry; an entry of another type throws
        /// InvalidCastException.
        /// </summary>
        private T FindResource<T>(ResourceDictionary rd, object resourceKey)
        {
            return (T)rd[resourceKey];
        }
    }
}
