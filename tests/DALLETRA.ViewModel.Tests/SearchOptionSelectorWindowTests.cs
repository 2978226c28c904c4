using DALLETRA.MvvmCore;
using DALLETRA.Resources;
using DALLETRA.ViewModel.Services;
using DALLETRA.ViewModel.Services.Contracts;
using Xunit;

namespace DALLETRA.ViewModel.Tests
{
    public class SearchOptionSelectorWindowTests
    {
        [Fact]
        public void HistoryScopeNotOfferedGivesTheScopeOfTheSelectedName()
        {
            // The last search was of the active group view; this dialog offers only the project.
            var history = new SearchStateCacheHistory { Scope = SearchScope.ActiveGroupView };

            var dialog = new SearchOptionSelectorWindowViewModel(new UnshownView(), new Mediator(), history);

            Assert.Equal(TextResources.SearchScopeName_Project, dialog.SelectedSearchOptionName);
            Assert.Equal(SearchScope.Project, dialog.Scope);
        }
    }
}
