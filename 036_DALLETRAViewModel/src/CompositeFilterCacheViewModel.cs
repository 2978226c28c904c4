using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Cinch;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.ViewModel.Extensions;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel
{
    /// <summary>
    /// The pane listing the cached composite filters. A filter node dropped on the pane is added
    /// to the cache, one dropped on an entry replaces it (see <see cref="CompositeFilterViewModel"/>),
    /// and an entry can be renamed, deleted, or dragged onto a limitable feature.
    /// </summary>
    [ExportViewModel("DALLETRA.ViewModel.CompositeFilterCacheViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class CompositeFilterCacheViewModel : WorkspaceViewModelBase
    {
        #region Fields

        private ICompositeFilterSource m_source;
        private IMessageBoxHelper m_helper;
        /// <summary>
        /// Holds one view model per filter in the source. It stays in arrival order; ItemsView does
        /// the sorting.
        /// </summary>
        private ObservableCollection<CompositeFilterViewModel> m_items = new ObservableCollection<CompositeFilterViewModel>();
        private CompositeFilterViewModel m_selectedItem;

        #endregion

        #region Constructor

        [ImportingConstructor]
        public CompositeFilterCacheViewModel(IMediator mediator, ICompositeFilterSource source, IMessageBoxHelper helper)
            : base(mediator)
        {
            ArgumentValidator.CheckForNullReference(source, "source");
            ArgumentValidator.CheckForNullReference(helper, "helper");

            m_source = source;
            m_helper = helper;
            Title = TextResources.Title_CompositeFilterCache;

            // Filters already in the source are wrapped here. Later additions and removals arrive
            // through Items_CollectionChanged.
            foreach (var cf in source.Items)
            {
                AddViewModel(cf);
            }
            // The source's collection is observable; the entries follow it for as long as the pane
            // lives.
            var observable = source.Items as INotifyCollectionChanged;
            if (observable != null)
            {
                observable.CollectionChanged += Items_CollectionChanged;
            }

            var viewSource = new CollectionViewSource { Source = m_items };
            // "Name" must stay a property of CompositeFilterViewModel. The view sorts on add and
            // refresh, so an entry renamed in place keeps its position until then.
            viewSource.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
            ItemsView = viewSource.View;

            DragOverCommand = new SimpleCommand<object, EventToCommandArgs>(DragOverCommandExecuted);
            DropCommand = new SimpleCommand<object, EventToCommandArgs>(DropCommandExecuted);
            CreateBindingCollection();
        }

        #endregion

        #region Mediator messages

        protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
        {
            base.AcquireMediatorMessageHandlerInfo(registrar);

            registrar.Add<object>("ShowCompositeFilterCache", Show);
        }

        #endregion

        #region Items

        /// <summary>
        /// Gets the cached composite filters, sorted by name.
        /// </summary>
        public ICollectionView ItemsView { get; private set; }

        public CompositeFilterViewModel SelectedItem
        {
            get { return m_selectedItem; }
            set { SetProperty(ref m_selectedItem, value, () => SelectedItem); }
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Synchronise(() =>
            {
                if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    // A Reset carries no item lists, so every entry is rebuilt from the source.
                    // ToArray copies first because RemoveViewModel changes m_items.
                    foreach (var vm in m_items.ToArray())
                    {
                        RemoveViewModel(vm);
                    }
                    foreach (var cf in m_source.Items)
                    {
                        AddViewModel(cf);
                    }
                    return;
                }
                // A Replace or a Move fills both lists. Old entries go first, so a moved filter
                // gets a new view model and loses its selection.
                if (e.OldItems != null)
                {
                    foreach (CompositeFilter cf in e.OldItems)
                    {
                        // A filter with no entry is skipped.
                        var vm = m_items.FirstOrDefault(i => i.CompositeFilter == cf);
                        if (vm != null)
                        {
                            RemoveViewModel(vm);
                        }
                    }
                }
                if (e.NewItems != null)
                {
                    foreach (CompositeFilter cf in e.NewItems)
                    {
                        AddViewModel(cf);
                    }
                }
            });
        }

        private void AddViewModel(CompositeFilter cf)
        {
            m_items.Add(new CompositeFilterViewModel(Mediator, m_source, m_helper, cf));
        }

        private void RemoveViewModel(CompositeFilterViewModel vm)
        {
            // The selection is cleared before removal, so SelectedItem never refers to an entry
            // that is no longer listed.
            if (vm == SelectedItem)
            {
                SelectedItem = null;
            }
            m_items.Remove(vm);
            vm.Discard();
        }

        #endregion

        #region Delete

        public CommandBindingCollection BindingCollection { get; private set; }

        private void CreateBindingCollection()
        {
            var collection = new CommandBindingCollection();
            collection.Add(new CommandBinding(ApplicationCommands.Delete, DeleteSelectedItem, CanDeleteSelectedItem));
            BindingCollection = collection;
        }

        private void CanDeleteSelectedItem(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = SelectedItem != null;
        }

        private void DeleteSelectedItem(object sender, ExecutedRoutedEventArgs args)
        {
            var selectedItem = SelectedItem;
            if (selectedItem != null)
            {
                // Only the source is changed. The entry disappears through the source's
                // CollectionChanged; a source that is not observable leaves it listed.
                m_source.Remove(selectedItem.CompositeFilter);
            }
        }

        #endregion

        #region Drag and drop

        /// <summary>
        /// Gets the filter node wrapper a drag carries, or null.
        /// </summary>
        internal static FilterNodeViewModelWrapper GetWrapper(IDataObject data)
        {
            FilterNodeViewModelWrapper wrapper;
            // Null data gives null.
            return data != null && data.GetData(out wrapper) ? wrapper : null;
        }

        /// <summary>
        /// Wired to the pane's PreviewDragOver: a filter node is accepted as a copy.
        /// </summary>
        public ICommand DragOverCommand { get; private set; }

        private void DragOverCommandExecuted(EventToCommandArgs args)
        {
            DragEventArgs e = args.EventArgs as DragEventArgs;
            FilterNodeViewModelWrapper wrapper = GetWrapper(e.Data);
            object node = (wrapper == null) ? null : wrapper.FilterNode;
            e.Effects = (node == null) ? DragDropEffects.None : DragDropEffects.Copy;
            // Marking the event handled keeps later handlers from resetting Effects.
            e.Handled = true;
        }

        /// <summary>
        /// Wired to the pane's Drop: the dropped filter node is added to the cache as a new
        /// composite filter.
        /// </summary>
        public ICommand DropCommand { get; private set; }

        private void DropCommandExecuted(EventToCommandArgs args)
        {
            DragEventArgs e = args.EventArgs as DragEventArgs;
            FilterNodeViewModelWrapper wrapper = GetWrapper(e.Data);
            object node = (wrapper == null) ? null : wrapper.FilterNode;
            if (node == null)
            {
                e.Effects = DragDropEffects.None;
            }
            else
            {
                e.Effects = DragDropEffects.Copy;
                // The new entry appears when the source raises CollectionChanged, not here.
                FilterNodeViewModelHelper.AddCompositeFilterToCache(node, m_source, m_helper);
            }
            e.Handled = true;
        }

        #endregion

        #region Discarding

        protected override void OnDiscarding()
        {
            base.OnDiscarding();
            // The handler is detached because the subscription lets the source keep the pane alive
            // and keep feeding discarded entries.
            var observable = m_source.Items as INotifyCollectionChanged;
            if (observable != null)
            {
                observable.CollectionChanged -= Items_CollectionChanged;
            }
            foreach (var vm in m_items)
            {
                vm.Discard();
            }
            m_items.Clear();
        }

        #endregion
    }
}
