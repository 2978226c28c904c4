/*
 * Starts a search. It asks the scope assessor which scopes are available and shows the search
 * option selector as a modal dialog owned by the main window. On acceptance it stores the chosen
 * options, broadcasts "ShowFindResults" through the mediator and then hands the selector view
 * model to the search coordinator; cancelling does nothing.
 */
namespace DALLETRA.ProjectEditor.Services
{
    using System.ComponentModel.Composition;
    using System.Windows;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.Common;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.ViewModel.Services.Contracts;

    [ExportService(ServiceType.Runtime, typeof(ISearchInitiator))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class SearchInitiator : ISearchInitiator
    {
        [ImportingConstructor]
        public SearchInitiator(
            ISearchScopeAssessor assessor,
            ISearchCoordinator coordinator,
            IMediator mediator
        )
        {
            // Each dependency is checked before it is stored, and Initiate then uses all three
            // without further null checks.
            ArgumentValidator.CheckForNullReference(assessor, "assessor");
            ArgumentValidator.CheckForNullReference(coordinator, "coordinator");
            ArgumentValidator.CheckForNullReference(mediator, "mediator");

            m_assessor = assessor;
            m_coordinator = coordinator;
            m_mediator = mediator;
        }

        public void Initiate()
        {
            SearchScope scope = m_assessor.GetSearchScopeOptions();
            SearchOptionSelectorWindow view = new SearchOptionSelectorWindow();
            view.Owner = Application.Current.MainWindow;
            // The dialog's DataContext is used as the selector; the same object receives the scope
            // options and is later passed to PerformSearch.
            ISearchOptionSelector viewModel = view.DataContext as ISearchOptionSelector;

            viewModel.SetScopeOptions(scope);

            bool? choice = view.ShowDialog();

            if (choice == true)
            {
                // The options are stored and the results view is requested before the search runs,
                // so both are in place by the time PerformSearch starts.
                viewModel.StoreState();
                m_mediator.NotifyColleagues<object>("ShowFindResults", null);
                m_coordinator.PerformSearch(viewModel);
            }
        }

        private ISearchScopeAssessor m_assessor;
        private ISearchCoordinator m_coordinator;
        private IMediator m_mediator;
    }
}
