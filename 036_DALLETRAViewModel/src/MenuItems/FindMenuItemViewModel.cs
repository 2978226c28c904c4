using System.ComponentModel.Composition;
using System.Windows.Input;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.ViewModel.OperationExecutionArbiters;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.MenuItems
{
    /// <summary>
    /// The <see cref="FindMenuItemViewModel"/> type.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.FindMenuItemViewModel")]
    internal sealed class FindMenuItemViewModel : MessageCacheMenuItemViewModel
    {
        #region Fields

        private ISearchInitiator m_initiator;

        #endregion
        #region Interface

        /// <summary>
        /// Initializes a new instance of the <see cref="FindMenuItemViewModel"/>
        /// class.
        /// </summary>
        /// <param name="mediator">
        /// The mediator for inter-ViewModel communication.
        /// </param>
        /// <param name="cache">
        /// The cache.
        /// </param>
        /// <param name="initiator">
        /// The component a search can be initiated from.
        /// </param>
        [ImportingConstructor]
        public FindMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache, ISearchInitiator initiator)
            : base(mediator, cache)
        {
            // Rejected here so that ExecuteCommand can call the initiator without a null check.
            ArgumentValidator.CheckForNullReference(initiator, "initiator");

            m_initiator = initiator;

            this.Header = TextResources.MenuItem_Find_Name;
            // Together with Key.F this gives the Ctrl+F shortcut.
            this.InputGestureModifierKeys = ModifierKeys.Control;
            this.InputGestureKey = Key.F;
        }

        #endregion
        #region MessageCacheMenuItemViewModel - Overrides

        protected override OperationExecutionArbiter GetArbiter(OperationExecutionArbiter baseArbiter)
        {
            // Wraps the base arbiter rather than replacing it, so the base rules still apply and
            // the decorator adds its own check on top.
            return new ProjectExistsArbiterDecorator(baseArbiter, Mediator, Cache);
        }

        /// <summary>
        /// Initiates a search.
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        protected override void ExecuteCommand(object parameter)
        {
            // The parameter is ignored; every search starts from the injected initiator.
            m_initiator.Initiate();
        }

        #endregion
    }
}
