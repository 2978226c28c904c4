namespace DALLETRA.ViewModel.MenuItems
{
    using System.ComponentModel.Composition;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.MvvmCore;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.Resources;

    /// <summary>
    /// Provides the methods and properties required for the operation
    /// of a view model for a menu item allowing the user to view the
    /// application's log file.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.LogFileListingMenuItemViewModel")]
    internal sealed class LogFileListingMenuItemViewModel : MenuItemViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the LogFileListingMenuItemViewModel class
        /// with the provided mediator object.
        /// </summary>
        /// <param name="mediator">
        /// An object implementing IMediator through which communication with
        /// other components may be achieved.
        /// </param>
        [ImportingConstructor]
        public LogFileListingMenuItemViewModel(IMediator mediator)
            : base(mediator)
        {
            // Set the header property to the appropriate text
            Header = TextResources.MenuItem_LogFileListing_Name;
        }

        /// <summary>
        /// Executes the command performed when the menu item view
        /// has been clicked.
        /// </summary>
        /// <param name="parameter">An optional data object.</param>
        protected override void ExecuteCommand(object parameter)
        {
            // Instruct the shell to show the log file window
            Mediator.NotifyColleagues<object>("ShowLogFileListing", null);
        }
    }
}
