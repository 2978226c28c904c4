/*
 * Menu item view model that inherits all of its node-moving behaviour and only fixes its header
 * text and the kind of move it requests.
 */
namespace DALLETRA.ViewModel.MenuItems
{
    using System.ComponentModel.Composition;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.ViewModel.Reference;
    using DALLETRA.ViewModel.Services.Contracts;
    using DALLETRA.Resources;

    [ExportViewModel("DALLETRA.ViewModel.DeferNodeMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class DeferNodeMenuItemViewModel : MoveNodeMenuItemViewModel
    {
        [ImportingConstructor]
        public DeferNodeMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache) : base(mediator, cache)
        {
            Header = TextResources.MenuItem_DeferNode_Name;
        }

        /// <summary>
        /// Overrides the base class's move choice, so this item always asks for Defer and never for
        /// any other move operation.
        /// </summary>
        protected override NodeMoveOperations TargetMoveOperation
        {
            get
            {
                return NodeMoveOperations.Defer;
            }
        }
    }
}
