/*
 * Menu item that reuses the node-moving behaviour of MoveNodeMenuItemViewModel. It supplies only
 * its resource header and the Advance operation, and MEF creates a new instance for each import.
 */
namespace DALLETRA.ViewModel.MenuItems
{
    using System.ComponentModel.Composition;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.Resources;
    using DALLETRA.ViewModel.Reference;
    using DALLETRA.ViewModel.Services.Contracts;


    [ExportViewModel("DALLETRA.ViewModel.AdvanceNodeMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class AdvanceNodeMenuItemViewModel : MoveNodeMenuItemViewModel
    {
        [ImportingConstructor]
        public AdvanceNodeMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache)
            : base(mediator, cache)
        {
            Header = TextResources.MenuItem_AdvanceNode_Name;
        }


        /// <summary>
        /// Selects which move the base class performs; the Demote and Promote items differ only
        /// here and in their header.
        /// </summary>
        protected override NodeMoveOperations TargetMoveOperation
        {
            get { return NodeMoveOperations.Advance; }
        }
    }
}
