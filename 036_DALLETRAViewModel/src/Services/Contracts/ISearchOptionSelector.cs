/*
 * Defines search scopes and the selector that adds search text, scope options and state storing to
 * the cached search settings.
 */
using System;

namespace DALLETRA.ViewModel.Services.Contracts
{
    /// <summary>
    /// The members take implicit values: Project is 0, ActiveGroupView is 1 and
    /// ActiveGroupViewSelectedItems is 2.
    /// </summary>
    [Flags]
    public enum SearchScope
    {
        Project,
        ActiveGroupView,
        ActiveGroupViewSelectedItems
    }

    public interface ISearchOptionSelector : ISearchStateCache
    {
        void SetScopeOptions(SearchScope options);

        string SearchText { get; set; }
        void StoreState();
    }
}
