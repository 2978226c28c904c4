/*
 * Works out the available search scopes from the most recent cached messages. The project scope is
 * always included. The active group view is added when one has been set, and its selected items
 * are added when the active feature or connector service has a selection.
 */
using System.ComponentModel.Composition;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.Common;

namespace DALLETRA.ViewModel.Services
{
  [PartCreationPolicy(CreationPolicy.Shared)]
  [ExportService(ServiceType.Both, typeof(ISearchScopeAssessor))]
  internal sealed class SearchScopeAssessor : ISearchScopeAssessor
  {
    private IMostRecentMessageCache m_cache;

    [ImportingConstructor]
    public SearchScopeAssessor(IMostRecentMessageCache cache)
    {
      ArgumentValidator.CheckForNullReference(cache, "cache");

      m_cache = cache;
    }

    public SearchScope GetSearchScopeOptions()
    {
      SearchScope scope = SearchScope.Project;
      FeatureGroupContentViewModel fgcvm;
      bool b = m_cache.GetMostRecentMessage("SetActiveFeatureGroupContentViewModel", out fgcvm);

      // A selection only counts when an active group view exists. Either service having a
      // selection is enough, and setting the flag twice changes nothing.
      if (b)
      {
        scope |= SearchScope.ActiveGroupView;
        IFeatureService fs;
        if (m_cache.GetMostRecentMessage("SetActiveFeatureService", out fs))
        {
          if (fs.SelectedFeatures.Length > 0)
            scope |= SearchScope.ActiveGroupViewSelectedItems;
        }

        IConnectorService cs;
        if (m_cache.GetMostRecentMessage("SetActiveConnectorService", out cs))
        {
          if (cs.SelectedConnectors.Length > 0)
            scope |= SearchScope.ActiveGroupViewSelectedItems;
        }
      }
      
      return scope;
    }
  }
}
