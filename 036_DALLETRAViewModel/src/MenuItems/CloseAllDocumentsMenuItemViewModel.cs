/*
 * Menu command that closes each document returned by the injected recent-active-documents source.
 * It is enabled only while that source returns at least one document.
 */
using System.ComponentModel.Composition;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.Resources;

namespace DALLETRA.ViewModel.MenuItems
{
    [ExportViewModel("DALLETRA.ViewModel.CloseAllDocumentsMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public sealed class CloseAllDocumentsMenuItemViewModel : MenuItemViewModelBase
    {
        private readonly IRecentActiveDocumentsSource m_source;

        [ImportingConstructor]
        public CloseAllDocumentsMenuItemViewModel(IMediator mediator, IRecentActiveDocumentsSource source) : base(mediator)
        {
            // A null source fails here, at construction, rather than at the first CanExecute
            // query.
            ArgumentValidator.CheckForNullReference(source, "source");
            m_source = source;

            Header = TextResources.MenuItem_CloseAllDocuments_Name;
        }

        protected override bool CanExecuteCommand(object parameter)
        {
            // Fetch runs on every CanExecute query, so the enabled state follows the current set
            // of documents.
            return m_source.Fetch().Length > 0;
        }

        protected override void ExecuteCommand(object parameter)
        {
            foreach (WorkspaceViewModelBase document in m_source.Fetch())
            {
                document.Close();
            }
        }
    }
}
