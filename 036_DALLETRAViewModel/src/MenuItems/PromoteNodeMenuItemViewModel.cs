/*
 * Menu item that reuses the node-moving behaviour of MoveNodeMenuItemViewModel. It supplies only
 * its resource header and the Promote operation, and MEF creates a new instance for each import.
 */
namespace DALLETRA.ViewModel.MenuItems
{
    using System.ComponentModel.Composition;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.Resources;
    using DALLETRA.ViewModel.Reference;
    using DALLETRA.ViewModel.Services.Contracts;


    [ExportViewModel("DALLETRA.ViewModel.PromoteNodeMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class PromoteNodeMenuItemViewModel : MoveNodeMenuItemViewModel
    {
        [ImportingConstructor]
        public PromoteNodeMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache)
            : base(mediator, cache)
        {
            Header = TextResources.MenuItem_PromoteNode_Name;
        }


        /// <summary>
        /// Selects which move the base class performs; the Advance and Demote items differ only
        /// here and in their header.
        /// </summary>
        protected override NodeMoveOperations TargetMoveOperation
        {
            get { return NodeMoveOperations.Promote; }
        }
    }
}
