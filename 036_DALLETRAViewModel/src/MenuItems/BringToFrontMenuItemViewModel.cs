using System.ComponentModel.Composition;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.ViewModel.Services.Contracts;
using MEFedMVVM.ViewModelLocator;


namespace DALLETRA.ViewModel.MenuItems
{
    /// <summary>
    /// Defines the View Model for a bring to front menu item.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.BringToFrontMenuItemViewModel")]
    internal sealed class BringToFrontMenuItemViewModel : VisualOrderServiceMenuItemViewModel
    {
        #region Constructors and Finalizer

        /// <summary>
        /// Initializes a new instance of the <see cref="BringToFrontMenuItemViewModel" /> class.
        /// </summary>
        /// <param name="mediator">The mediator.</param>
        /// <param name="cache">The cache of most recent messages.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="mediator" /> or <paramref name="cache" /> is <see langword="null" />.</exception>
        [ImportingConstructor]
        public BringToFrontMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache)
            : base(mediator, cache)
        {
            this.Header = TextResources.MenuItem_BringToFront_Name;
        }

        #endregion


        #region Methods

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="parameter">No parameter used.</param>
        protected override void ExecuteCommand(object parameter)
        {
            // Service is read once, so the null check and the call use the same value.
            IVisualOrderService service = this.Service;
            // If no visual order service is available, the command does nothing and shows no
            // message.
            if (service != null)
            {
                // Moves all selected items to the top of the drawing order, unlike BringForward,
                // which steps them forward.
                service.BringSelectedItemsToFront();
            }
        }

        #endregion
    }
}
