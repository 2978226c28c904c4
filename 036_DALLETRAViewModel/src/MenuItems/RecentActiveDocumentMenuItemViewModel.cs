/*
 * Menu item that stands for one recently active workspace document. SetViewModel binds it to a
 * document and builds its header from the document's position in the recent documents source.
 * Executing makes that document active and then sends "UpdateActiveTool" with no payload.
 */
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;
using System.ComponentModel.Composition;

namespace DALLETRA.ViewModel.MenuItems
{
    [ExportViewModel("DALLETRA.ViewModel.RecentActiveDocumentMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public sealed class RecentActiveDocumentMenuItemViewModel : MenuItemViewModelBase
    {
        private IRecentActiveDocumentsSource m_source;
        private WorkspaceViewModelBase m_viewModel;

        [ImportingConstructor]
        public RecentActiveDocumentMenuItemViewModel(IMediator mediator, IRecentActiveDocumentsSource source)
            : base(mediator)
        {
            #region Assuming

            ArgumentValidator.CheckForNullReference(source, "source");

            #endregion

            m_source = source;
        }

        public void SetViewModel(WorkspaceViewModelBase viewModel)
        {
            m_viewModel = viewModel;
            if (viewModel != null)
            {
                // The rank shown is one more than the source's position. Position 0 gives a header
                // like "_1 Title", where the leading underscore makes the digit the menu access
                // key.
                int rank = m_source.GetPosition(viewModel) + 1;
                Header = string.Format("_{0} {1}", rank, viewModel.Title);
            }
        }

        protected override bool CanExecuteCommand(object parameter)
        {
            // The item stays disabled until a non-null document has been set.
            return (m_viewModel != null);
        }

        protected override void ExecuteCommand(object parameter)
        {
            m_viewModel.IsActive = true;
            Mediator.NotifyColleagues<object>("UpdateActiveTool", null);
        }
    } // class RecentActiveDocumentMenuItemViewModel
}
