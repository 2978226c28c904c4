/*
 * Shows the current search matches as a sorted list and lets the user step through them. Matches
 * come from ISearchCoordinator. The constructor wraps them in view models inside a collection view
 * sorted by HierarchicalName, and each MatchesChanged event reconciles that collection in place.
 * Selecting or stepping to a match sends a mediator message to select the item, pan and zoom to
 * it, or both, depending on AutoSelect and AutoPanAndZoom. Changing project discards and clears
 * the list, and OnDiscarding drops the coordinator and mediator subscriptions made in the
 * constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Data;
using System.Linq.Expressions;
using System.Windows.Input;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.Resources;

namespace DALLETRA.ViewModel
{
    [ExportViewModel("DALLETRA.ViewModel.FindResultsViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class FindResultsViewModel : ActionableItemsViewModel
    {
        /// <summary>
        /// Backing list of view models. MatchingItems is a sorted view over it, so additions and
        /// removals are made here.
        /// </summary>
        private SynchronisedObservableCollection<MatchInfoViewModel> m_matchingItems;
        private ISearchCoordinator m_coordinator;
        private IMostRecentMessageCache m_cache;
        private MatchInfoViewModel m_selectedItem;

        [ImportingConstructor]
        public FindResultsViewModel(IMediator mediator, ISearchCoordinator coordinator, IMostRecentMessageCache cache)
            : base(mediator)
        {
            ArgumentValidator.CheckForNullReference(coordinator, "coordinator");
            ArgumentValidator.CheckForNullReference(cache, "cache");
            m_coordinator = coordinator;
            m_cache = cache;
            Title = TextResources.Title_FindResults;

            SetCommands();

            m_matchingItems = new SynchronisedObservableCollection<MatchInfoViewModel>();
            // The view is created before the initial matches are added, so those items also pass
            // through the view's sort.
            MatchingItems = CreateView(m_matchingItems);
            foreach (var viewModel in CreateViewModels(coordinator.Matches))
            {
                m_matchingItems.Add(viewModel);
            }

            coordinator.MatchesChanged += Coordinator_MatchesChanged;

            // Registered by hand here and unregistered in OnDiscarding, unlike the ShowFindResults
            // handler, which is supplied through AcquireMediatorMessageHandlerInfo.
            mediator.RegisterHandler<SetCurrentProjectInfo>(
                "SetCurrentProject", SetCurrentProject);
        }

        private void SetCommands()
        {
            RefreshCommand = new RelayCommand(o => Refresh());
        }

        public ICommand RefreshCommand { get; private set; }

        private void Refresh()
        {
            m_coordinator.PerformLastSearch();
        }

        /// <summary>
        /// The CustomSort comparer orders the view by HierarchicalName. The navigation methods use
        /// this view order, not the order of m_matchingItems.
        /// </summary>
        private ICollectionView CreateView(IEnumerable<MatchInfoViewModel> viewModels)
        {
            var source = new CollectionViewSource();
            source.Source = viewModels;

            var sorter = new MatchInfoViewModelSorter();
            (source.View as ListCollectionView).CustomSort = sorter;

            return source.View;
        }

        protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
        {
            base.AcquireMediatorMessageHandlerInfo(registrar);

            registrar.Add("ShowFindResults", new Action<object>(Show));
        }

        public ICollectionView MatchingItems { get; private set; }

        private IEnumerable<MatchInfoViewModel> CreateViewModels(IMatchInfo[] infos)
        {
            foreach (var info in infos)
            {
                yield return CreateViewModel(info);
            }
        }

        private MatchInfoViewModel CreateViewModel(IMatchInfo info)
        {
            return new MatchInfoViewModel(info, PerformItemAction);
        }

        /// <summary>
        /// Reconciles the list by item identity instead of rebuilding it; pairs are equal when
        /// their Info.Item is the same reference. Example: existing matches for items A and B and
        /// new matches for B and C. B's view model is updated with the new info, A's is removed and
        /// a view model is created for C.
        /// </summary>
        private void Coordinator_MatchesChanged(object sender, EventArgs e)
        {
            var existingItems = (from vm in m_matchingItems
                                 select new InfoViewModelPair { Info = vm.MatchInfo, ViewModel = vm }).ToArray();
            var newItems = (from i in m_coordinator.Matches
                            select new InfoViewModelPair { Info = i, ViewModel = null }).ToArray();

            // Intersect returns elements of the first sequence. So common holds the existing pairs
            // with their view models, while otherCommon holds the matching new pairs with the
            // fresh IMatchInfo.
            var common = existingItems.Intersect(newItems);
            var otherCommon = newItems.Intersect(existingItems);

            var dropped = existingItems.Except(newItems);
            var added = newItems.Except(existingItems);

            foreach (var pair in common)
            {
                var otherPair = otherCommon.First(p => p.Equals(pair));
                pair.ViewModel.Update(otherPair.Info);
            }
            foreach (var pair in dropped)
            {
                m_matchingItems.Remove(pair.ViewModel);
            }
            foreach (var pair in added)
            {
                m_matchingItems.Add(CreateViewModel(pair.Info));
            }
        }

        public MatchInfoViewModel SelectedItem
        {
            get
            {
                return m_selectedItem;
            }
            set
            {
                SetProperty(ref m_selectedItem, value, () => SelectedItem);
            }
        }

        protected override Boolean CanActionItem => SelectedItem != null;

        protected override void GoToCurrent()
        {
            var selectedVM = SelectedItem;
            if (selectedVM != null)
                PerformItemAction(selectedVM.MatchInfo);
        }

        /// <summary>
        /// Moves the selection one step up the sorted view, wrapping from the first item to the
        /// last, then acts on the new selection. Example: with three items and the first selected,
        /// the third becomes selected.
        /// </summary>
        protected override void GoToPrevious()
        {
            var selectedVM = SelectedItem;
            if (selectedVM == null)
                return;

            var items = MatchingItems.Cast<MatchInfoViewModel>().ToList();
            if (selectedVM == items[0])
                SelectedItem = items.Last();
            else
            {
                int index = items.IndexOf(selectedVM);
                SelectedItem = items[index - 1];
            }

            PerformItemAction(SelectedItem.MatchInfo);
        }

        /// <summary>
        /// Mirror of GoToPrevious: steps down the view and wraps from the last item to the first.
        /// </summary>
        protected override void GoToNext()
        {
            var selectedVM = SelectedItem;
            if (selectedVM == null)
                return;

            List<MatchInfoViewModel> items = MatchingItems.Cast<MatchInfoViewModel>().ToList();
            if (selectedVM == items.Last())
                SelectedItem = items[0];
            else
            {
                int index = items.IndexOf(selectedVM);
                SelectedItem = items[index + 1];
            }

            PerformItemAction(SelectedItem.MatchInfo);
        }

        private void PerformItemAction(IMatchInfo info)
        {
            object model = info.Item;
            PerformItemAction(model, Mediator, AutoPanAndZoom, AutoSelect);
        }

        /// <summary>
        /// Sends at most one message, with the single model wrapped in an array. Both flags give
        /// PanZoomAndSelectObjects, and one flag alone gives PanAndZoomToObjects or SelectObjects.
        /// Neither flag, or a null item, sends nothing.
        /// </summary>
        private static void PerformItemAction(object model, IMediator mediator, bool autoPanAndZoom, bool autoSelect)
        {
            if (model == null)
                return;

            var modelArray = new[] { model };
            if (!autoPanAndZoom && !autoSelect)
                return;

            if (autoPanAndZoom && autoSelect)
            {
                mediator.NotifyColleagues("PanZoomAndSelectObjects", modelArray);
                return;
            }
            if (autoPanAndZoom)
            {
                mediator.NotifyColleagues("PanAndZoomToObjects", modelArray);
                return;
            }
            if (autoSelect)
            {
                mediator.NotifyColleagues("SelectObjects", modelArray);
            }
        }

        /// <summary>
        /// The info argument is not used. Any project change discards the view models that
        /// implement IDiscardable and empties the list.
        /// </summary>
        private void SetCurrentProject(SetCurrentProjectInfo info)
        {
            foreach (var discardable in m_matchingItems.OfType<IDiscardable>())
            {
                discardable.Discard();
            }
            m_matchingItems.Clear();
        }

        protected override void OnDiscarding()
        {
            base.OnDiscarding();

            // Removes the handlers attached in the constructor, so the coordinator and mediator
            // stop calling into this discarded instance.
            m_coordinator.MatchesChanged -= Coordinator_MatchesChanged;
            Mediator.UnregisterHandler<SetCurrentProjectInfo>(
                "SetCurrentProject", SetCurrentProject);
        }

        /// <summary>
        /// Orders view models by comparing their HierarchicalName values with CompareTo.
        /// </summary>
        private sealed class MatchInfoViewModelSorter : IComparer
        {
            public int Compare(object x, object y)
            {
                var vmA = x as MatchInfoViewModel;
                var vmB = y as MatchInfoViewModel;
                return vmA.HierarchicalName.CompareTo(vmB.HierarchicalName);
            }
        }

        /// <summary>
        /// Used by the set operations in Coordinator_MatchesChanged. Equality and the hash code
        /// depend only on Item, so equal pairs can carry different Info and ViewModel values.
        /// </summary>
        private struct InfoViewModelPair
        {
            public IMatchInfo Info { get; set; }

            public Object Item => Info.Item;

            public MatchInfoViewModel ViewModel { get; set; }

            public override Boolean Equals(Object obj)
            {
                if (obj is InfoViewModelPair)
                {
                    // Since Item is typed as object, this is a reference comparison of the two
                    // items.
                    return ((InfoViewModelPair)obj).Item == Item;
                }
                return false;
            }

            public override Int32 GetHashCode()
            {
                // A null item hashes to 0, which stays consistent with Equals treating two null
                // items as equal.
                return Item?.GetHashCode() ?? 0;
            }
        }
    }
}
