/*
 * Keeps the set of selected FrameworkVisualViewModel items, keeps each item's IsSelected flag in
 * step with that set, and raises SelectionChanged when the set changes. Each public mutator
 * combines the private Add, RemoveInternal and EnsureValidState helpers, each of which reports
 * whether the set changed. The non-short-circuit | operator is used so every step runs. While the
 * attached batch manager reports InBatch, notifications are held back, and one is raised when the
 * batch ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.Visuals
{
    internal sealed class FrameworkVisualSelectionManager : IFrameworkVisualSelectionManager
    {
        public FrameworkVisualSelectionManager()
        {
        }

        private HashSet<FrameworkVisualViewModel> m_selectedItems = new HashSet<FrameworkVisualViewModel>();

        /// <summary>
        /// Occurs when the selected items have changed. NB: Can occur more than once,
        /// even if the user performs a single "selection" action.
        /// </summary>
        public event EventHandler SelectionChanged;

        public IBatchManager BatchManager
        {
            get { return m_batchManager; }
            set
            {
                // Returning early on the same instance prevents the handler from being subscribed
                // twice.
                if (ReferenceEquals(m_batchManager, value))
                    return;

                if (m_batchManager != null)
                {
                    m_batchManager.Unsubscribe(BatchManager_InBatchChanged);
                }

                m_batchManager = value;

                if (m_batchManager != null)
                {
                    m_batchManager.Subscribe(BatchManager_InBatchChanged, false);
                }

                // Re-reads the state because the new manager may already be in a batch. A null
                // manager ends any batch and flushes a pending notification.
                SetInBatch();
            }
        }

        private void SetInBatch()
        {
            IBatchManager batchManager = m_batchManager;
            SetInBatch(batchManager != null && batchManager.InBatch);
        }

        private void SetInBatch(bool inBatch)
        {
            // Only a transition has an effect. Leaving a batch with a change pending raises one
            // deferred notification.
            if (m_inBatch != inBatch)
            {
                m_inBatch = inBatch;

                if (!m_inBatch && m_selectionChanged)
                {
                    OnSelectionChanged();
                }
            }
        }
        private void BatchManager_InBatchChanged(object sender, EventArgs e)
        {
            SetInBatch();
        }

        private IBatchManager m_batchManager;
        private bool m_inBatch;
        private bool m_selectionChanged;

        public void SetSelection(FrameworkVisualViewModel[] items)
        {
            if (Replace(items) | EnsureValidState())
            {
                OnSelectionChanged();
            }
        }

        public void ToggleSelection(FrameworkVisualViewModel[] items)
        {
            // If A and B are selected and B and C are toggled, B is removed and C is added,
            // leaving A and C.
            FrameworkVisualViewModel[] alreadySelected = m_selectedItems.Intersect(items).ToArray();
            IEnumerable<FrameworkVisualViewModel> newlySelected = items.Except(alreadySelected);

            if (RemoveInternal(alreadySelected)
                | Add(newlySelected)
                | EnsureValidState())
            {
                OnSelectionChanged();
            }
        }

        private bool EnsureValidState()
        {
            bool hasChanged = false;
            // Mixed selections are not kept. Every item whose CanBePositioned differs from the
            // first item the set enumerates is dropped, so all remaining items agree on that flag.
            if (m_selectedItems.Count > 1)
            {
                FrameworkVisualViewModel[] toRemove = null;
                bool firstCanBePositioned = m_selectedItems.First().CanBePositioned;
                toRemove = m_selectedItems.Where(i => i.CanBePositioned != firstCanBePositioned).ToArray();

                hasChanged = RemoveInternal(toRemove);
            }

            return hasChanged;
        }

        private void OnSelectionChanged()
        {
            if (m_inBatch)
            {
                m_selectionChanged = true; // This may be overwritten by another call (when not in a batch)
                return;
            }

            // The pending flag is cleared before the event is raised, so a later batch starts with
            // a clean state.
            m_selectionChanged = false;
            
            EventHandler handler = SelectionChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public void ClearSelection()
        {
            if (Replace(new FrameworkVisualViewModel[0]))
            {
                OnSelectionChanged();
            }
        }

        private bool Replace(IEnumerable<FrameworkVisualViewModel> viewModels)
        {
            // Items not in the new list are removed. Add then marks every listed item as selected,
            // but counts a change only for items that were not already in the set.
            FrameworkVisualViewModel[] toRemove = m_selectedItems.Except(viewModels).ToArray();
            return RemoveInternal(toRemove) | Add(viewModels);
        }

        private bool Add(IEnumerable<FrameworkVisualViewModel> viewModels)
        {
            // Items that can be positioned are inserted first.
            var orderedByCanPosition = viewModels.OrderByDescending(vm => vm.CanBePositioned);

            bool hasChanged = false;
            foreach (var viewModel in orderedByCanPosition)
            {
                hasChanged |= m_selectedItems.Add(viewModel);
                // IsSelected is set on every listed item, including those already in the set.
                viewModel.IsSelected = true;
            }

            return hasChanged;
        }

        public void Remove(FrameworkVisualViewModel viewModel)
        {
            if (RemoveInternal(viewModel))
            {
                OnSelectionChanged();
            }
        }

        public void Remove(IEnumerable<FrameworkVisualViewModel> viewModels)
        {
            if (RemoveInternal(viewModels))
            {
                OnSelectionChanged();
            }
        }

        private bool RemoveInternal(IEnumerable<FrameworkVisualViewModel> viewModels)
        {
            bool hasChanged = false;
            foreach (var viewModel in viewModels)
            {
                hasChanged |= RemoveInternal(viewModel);
            }

            return hasChanged;
        }

        private bool RemoveInternal(FrameworkVisualViewModel viewModel)
        {
            bool hasChanged = m_selectedItems.Remove(viewModel);
            // The flag is cleared even when the item was not in the set, and in that case no
            // change is reported.
            viewModel.IsSelected = false;
            return hasChanged;
        }

        public FrameworkVisualViewModel[] SelectedItems
        {
            // Returns a new array each time, so callers cannot modify the internal set through it.
            get { return m_selectedItems.ToArray(); }
        }
    }
}
