/*
 * Runs a search from an option selector, can repeat the last one, and exposes the matches as an
 * array with a change event.
 */
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface ISearchCoordinator
    {
        void PerformSearch(ISearchOptionSelector selector);
        void PerformLastSearch();
        IMatchInfo[] Matches { get; }
        event System.EventHandler MatchesChanged;
    }
}
