/*
 * Holds the scope, match-case and match-whole-word search settings; the history variant adds a
 * read-only array of past search texts and a call to add one.
 */
namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface ISearchStateCache
    {
        SearchScope Scope { get; set; }
        bool MatchCase { get; set; }
        bool MatchWholeWord { get; set; }
    }

    public interface ISearchStateCacheHistory : ISearchStateCache
    {
        string[] SearchTextHistory { get; }

        void AddToHistory(string searchtext);
    }
}
