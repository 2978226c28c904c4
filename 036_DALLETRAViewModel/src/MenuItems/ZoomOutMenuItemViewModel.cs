namespace DALLETRA.ViewModel.MenuItems
{
    using System.ComponentModel.Composition;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.MvvmCore;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.Resources;
    using DALLETRA.ViewModel.OperationExecutionArbiters;
    using DALLETRA.ViewModel.Reference;
    using DALLETRA.ViewModel.Services.Contracts;

    /// <summary>
    /// Provides the methods and properties required for the operation
    /// of a view model for a menu item allowing the user to 
    /// zoom out.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.ZoomOutMenuItemViewModel")]
    internal sealed class ZoomOutMenuItemViewModel : MessageCacheMenuItemViewModel
    {
        /// <summary>
        /// Initializes a new instance of the ZoomOutMenuItemViewModel class
        /// with the provided mediator and cache objects.
        /// </summary>
        /// <param name="mediator">
        /// An object implementing IMediator through which communication with
        /// other components may be achieved.
        /// </param>
        /// <param name="cache">
        /// An object implementing IMostRecentMessageCache through which communication
        /// with other components may be achieved.
        /// </param>
        [ImportingConstructor]
        public ZoomOutMenuItemViewModel(
            IMediator mediator,
            IMostRecentMessageCache cache)
            : base(mediator, cache)
        {
            // Set the header property to the appropriate text
            Header = TextResources.MenuItem_ZoomOut_Name;
        }

        /// <summary>
        /// Gets an operation execution arbiter for use with the current instance.
        /// </summary>
        /// <param name="baseArbiter">Optional base arbiter to include within the new arbiter.</param>
        /// <returns>The new operation execution arbiter.</returns>
        protected override OperationExecutionArbiter GetArbiter(OperationExecutionArbiter baseArbiter)
        {
            // This must stay a CanZoomOutArbiterDecorator, because ExecuteCommand casts
            // CanExecuteCommandArbiter back to this type to read the zoomable message. The
            // decorator is built on the base arbiter, the mediator and the most-recent-message
            // cache.
            return new CanZoomOutArbiterDecorator(baseArbiter, Mediator, Cache);
        }

        /// <summary>
        /// Executes the command performed when the menu item view
        /// has been clicked.
        /// </summary>
        /// <param name="parameter">An optional data object.</param>
        protected override void ExecuteCommand(object parameter)
        {
            // Get the zoomable element
            var zoomable = (CanExecuteCommandArbiter as CanZoomOutArbiterDecorator).Message;

            // Should be valid, but just in case...
            if (zoomable != null)
            {
                // The message can be null when no zoomable has been cached, in which case the
                // click does nothing.
                zoomable.ZoomOut();
            }
        }
    }
}
