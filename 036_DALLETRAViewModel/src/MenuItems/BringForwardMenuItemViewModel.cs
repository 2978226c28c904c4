using System.ComponentModel.Composition;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.ViewModel.Services.Contracts;
using MEFedMVVM.ViewModelLocator;


namespace DALLETRA.ViewModel.MenuItems
{
    /// <summary>
    /// Defines the View Model for a bring forward menu item.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.BringForwardMenuItemViewModel")]
    internal sealed class BringForwardMenuItemViewModel : VisualOrderServiceMenuItemViewModel
    {
        #region Constructors and Finalizer

        /// <summary>
        /// Initializes a new instance of the <see cref="BringForwardMenuItemViewModel" /> class.
        /// </summary>
        /// <param name="mediator">The mediator.</param>
        /// <param name="cache">The cache of most recent messages.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="mediator" /> or <paramref name="cache" /> is <see langword="null" />.</exception>
        [ImportingConstructor]
        public BringForwardMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache)
            : base(mediator, cache)
        {
            this.Header = TextResources.MenuItem_BringForward_Name;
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
                // Steps the selected items forward in the drawing order instead of moving them to
                // the very front.
                service.BringSelectedItemsForward();
            }
        }

        #endregion
    }
}
