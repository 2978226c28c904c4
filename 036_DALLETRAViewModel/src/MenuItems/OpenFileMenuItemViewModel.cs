using System.ComponentModel.Composition;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.FileSystem;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.MenuItems
{
    /// <summary>
    /// The <see cref="OpenFileMenuItemViewModel"/> type.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.OpenFileMenuItemViewModel")]
    internal sealed class OpenFileMenuItemViewModel : MessageCacheMenuItemViewModel
    {
        #region Fields

        private IFileContentPresenter m_presenter;

        #endregion
        #region Interface

        /// <summary>
        /// Initializes a new instance of the <see cref="OpenFileMenuItemViewModel"/> class.
        /// </summary>
        /// <param name="presenter">
        /// The presenter to use to display the file contents.
        /// </param>
        /// <param name="mediator">
        /// The mediator for inter-ViewModel communication.
        /// </param>
        /// <param name="cache">
        /// The cache.
        /// </param>
        [ImportingConstructor]
        public OpenFileMenuItemViewModel(
            IFileContentPresenter presenter, 
            IMediator mediator, 
            IMostRecentMessageCache cache)
            : base(mediator, cache)
        {
            // Rejected here so that ExecuteCommand can use the presenter without a null check.
            ArgumentValidator.CheckForNullReference(presenter, "presenter");

            m_presenter = presenter;

            this.Header = DALLETRA.Resources.TextResources.MenuItem_Open_Name;
        }

        #endregion
        #region MessageCacheMenuItemViewModel - Overrides

        /// <summary>
        /// Shows the contents of the file represented by the parameter.
        /// </summary>
        /// <param name="parameter">The file view model to open.</param>
        protected override void ExecuteCommand(object parameter)
        {
            // Any parameter that is not a FileViewModel, including null, is ignored.
            FileViewModel viewModel = parameter as FileViewModel;

            if (viewModel != null)
            {
                m_presenter.Show(viewModel.FullPath);
                // Cleared only after the presenter has been asked to show the file, so a file that
                // was never opened keeps its flag.
                viewModel.Updated = false;
            }
        }

        #endregion
    }
}
