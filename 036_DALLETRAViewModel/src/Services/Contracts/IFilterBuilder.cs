/*
 * A node hierarchy that also selects a filter type, caches or tests the selected node, clears, and
 * updates its client.
 */
using DALLETRA.ViewModel.Reference;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IFilterBuilder : INodeHierarchy
    {
        void SelectFilterType();
        bool HasSelectedNode { get; }
        void AddSelectedItemToCache();
        void Clear();
        object LimitableClient { get; }
        void UpdateClient();
        void TestSelectedFilterNode();
    }
}
