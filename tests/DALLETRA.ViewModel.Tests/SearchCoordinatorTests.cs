using System.Linq;
using DALLETRA.MvvmCore;
using DALLETRA.TransformFramework.Features.LogicGates;
using DALLETRA.TransformFramework.Features.Projects;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services;
using DALLETRA.ViewModel.Services.Contracts;
using Xunit;

namespace DALLETRA.ViewModel.Tests
{
    public class SearchCoordinatorTests
    {
        private readonly Mediator m_mediator = new Mediator();
        private readonly SearchCoordinator m_coordinator;
        private readonly Project m_project = new Project("Root");

        public SearchCoordinatorTests()
        {
            var cache = new MostRecentMediatorMessageCache(m_mediator);
            cache.Register<SetCurrentProjectInfo>("SetCurrentProject");
            m_coordinator = new SearchCoordinator(cache, new PasswordPromptNegationManager(new DecliningPasswordProvider()));
            m_mediator.NotifyColleagues("SetCurrentProject", new SetCurrentProjectInfo(m_project));
        }

        private IHierarchicalComponent[] Search(string text, bool matchWholeWord = false)
        {
            m_coordinator.PerformSearch(new SearchOptions { Scope = SearchScope.Project, SearchText = text, MatchWholeWord = matchWholeWord });
            // Each match wraps a component, so the tests compare components rather than match
            // objects.
            return m_coordinator.Matches.Select(m => m.Item).ToArray();
        }

        [Fact]
        public void ProjectSearchFindsFeaturesInNestedGroups()
        {
            var inner = new Project("Inner");
            var inverter = new Inverter { Name = "Gate" };
            inner.Add(inverter);
            m_project.Add(inner);

            // The lowercase query must still find "Gate" two levels down, so the search is
            // case-insensitive and recurses into nested groups.
            Assert.Contains<IHierarchicalComponent>(inverter, Search("gate"));
        }

        [Fact]
        public void WholeWordSearchSkipsPartialNames()
        {
            m_project.Add(new Inverter { Name = "Gateway" });

            // With whole-word matching, "Gate" is only a prefix of "Gateway" and must not match,
            // while the full name on the next line must.
            Assert.DoesNotContain(Search("Gate", true), c => c is Inverter);
            Assert.Contains(Search("Gateway", true), c => c is Inverter);
        }
    }
}
