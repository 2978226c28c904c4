/*
 * Supplies a shared, MEF-exported category of types for a type browser, in which the sealed class
 * adds a view model only for types where IsMI2Type returns true. The abstract base wraps those
 * items in a collection view that is sorted, grouped by namespace and filtered. The constructor
 * builds the view, seeds the resolved-type filter from the most recent cached
 * "SelectedResolvedTypeChanged" message, and then subscribes to mediator messages for search text
 * and resolved-type changes. Each of those handlers stores its value and refreshes the view. UI
 * selection arrives through SelectedCategoryItemChangedCommand, and OnDiscarding removes the
 * mediator handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Data;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.Extensions;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.ViewModel.Contracts;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.Services
{
    /// <summary>
    /// Shared creation policy makes the container hand out a single instance of this source.
    /// </summary>
    [ExportService(ServiceType.Runtime, typeof(ICategorisedTypeSource)), PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class MI2TypeSource : CategorisedTypeSource
    {
        [ImportingConstructor]
        public MI2TypeSource(IAssemblySource assemblySource, IMediator mediator, IMostRecentMessageCache cache)
            : base(assemblySource, mediator, cache)
        {
        }

        public override string CategoryName
        {
            get { return TextResources.MI2TypeSourceCategoryName; }
        }

        public override int SequenceNumber
        {
            get { return 1000; }
        }

        protected override void AddItems(Type type)
        {
            // Types that fail IsMI2Type are skipped, so they never appear in this category.
            if (type.IsMI2Type())
            {
                CreateAndAddViewModel(type);
            }
        }
    }

    internal abstract class CategorisedTypeSource : TypeSource<TypeBrowserTypeViewModel>, ICategorisedTypeSource
    {
        protected CategorisedTypeSource(IAssemblySource assemblySource, IMediator mediator, IMostRecentMessageCache cache)
            : base(assemblySource)
        {
            ArgumentValidator.CheckForNullReference(mediator, "mediator");
            ArgumentValidator.CheckForNullReference(cache, "cache");

            // The mediator is stored before CreateItemsView runs, so any view model created from
            // then on by CreateAndAddViewModel receives it.
            m_mediator = mediator;
            SelectedCategoryItemChangedCommand = new Cinch.SimpleCommand<object, Cinch.EventToCommandArgs>(ExecuteSelectedCategoryItemChangedCommand);

            // Order matters: the view must exist before the handlers registered on the next lines
            // can call RefreshCollection on ItemsView.
            CreateItemsView();
            SetSelectedResolvedType(cache);
            Register(mediator);
        }

        private void SetSelectedResolvedType(IMostRecentMessageCache cache)
        {
            ResolvedTypeViewModel resolvedType;
            // If no message has been cached yet, the resolved-type filter stays null and only the
            // search text filters items.
            if (cache.GetMostRecentMessage("SelectedResolvedTypeChanged", out resolvedType))
            {
                m_selectedResolvedType = resolvedType;
            }
        }

        protected virtual void Register(IMediator mediator)
        {
            mediator.RegisterHandler<string>("TypeBrowserSearchTextSet", SetSearchTextFilter);
            mediator.RegisterHandler<ResolvedTypeViewModel>("SelectedResolvedTypeChanged", SetResolvedTypeConstraintsFilter);
        }

        protected virtual void Deregister(IMediator mediator)
        {
            mediator.UnregisterHandler<string>("TypeBrowserSearchTextSet", SetSearchTextFilter);
            mediator.UnregisterHandler<ResolvedTypeViewModel>("SelectedResolvedTypeChanged", SetResolvedTypeConstraintsFilter);
        }

        public abstract string CategoryName { get; }

        public abstract int SequenceNumber { get; }

        public System.Windows.Input.ICommand SelectedCategoryItemChangedCommand { get; private set; }

        private void ExecuteSelectedCategoryItemChangedCommand(Cinch.EventToCommandArgs args)
        {
            RoutedPropertyChangedEventArgs<object> changedArgs = args.EventArgs as RoutedPropertyChangedEventArgs<object>;

            // Arguments of another type, or a new value that is not a TypeBrowserTypeViewModel,
            // clear the selection to null.
            SelectedItem = changedArgs == null ? null : changedArgs.NewValue as TypeBrowserTypeViewModel;
        }

        public bool IsActiveCategory { get; set; }

        public TypeBrowserTypeViewModel SelectedItem
        {
            get { return m_selectedItem; }
            // Every assignment raises SelectedItemChanged, even when the value is unchanged.
            private set
            {
                m_selectedItem = value;
                OnSelectedItemChanged(EventArgs.Empty);
            }
        }

        protected virtual void OnSelectedItemChanged(EventArgs e)
        {
            EventHandler handler = SelectedItemChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public event EventHandler SelectedItemChanged;

        protected TypeBrowserTypeViewModel CreateAndAddViewModel(Type type)
        {
            TypeBrowserTypeViewModel vm = new TypeBrowserTypeViewModel(type, m_mediator);
            Add(vm);
            return vm;
        }

        public ICollectionView ItemsView { get; private set; }

        private void CreateItemsView()
        {
            m_viewSource = new CollectionViewSource();
            m_viewSource.Source = ItemsSource;

            (m_viewSource.View as ListCollectionView).CustomSort = GetCustomSorter();

            foreach (GroupDescription gd in GetGroupDescriptions())
            {
                m_viewSource.GroupDescriptions.Add(gd);
            }

            ICollectionView itemsView = m_viewSource.View;
            itemsView.Filter = FilterItems;
            ItemsView = itemsView;

            RegisterWithAssemblyMonitorIfNecessary();
        }

        protected virtual IEnumerable<GroupDescription> GetGroupDescriptions()
        {
            // Groups items by their Namespace property, so each namespace gets its own header in
            // the view.
            yield return new PropertyGroupDescription("Namespace");
        }

        protected virtual System.Collections.IComparer GetCustomSorter()
        {
            return new DefaultTypeSorter();
        }

        protected void SetSearchTextFilter(string searchText)
        {
            // Null becomes empty and surrounding whitespace is dropped, so "  Foo " filters on
            // "Foo" and "   " disables the text filter.
            m_searchText = (searchText ?? String.Empty).Trim();
            RefreshCollection();
        }

        protected void SetResolvedTypeConstraintsFilter(ResolvedTypeViewModel vm)
        {
            m_selectedResolvedType = vm;
            RefreshCollection();
        }

        private void RefreshCollection()
        {
            ICollectionView c = ItemsView;
            // Refresh re-runs FilterItems on every item and re-applies the sort and grouping.
            lock (c)
            {
                c.Refresh();
            }
        }

        private bool FilterItems(object item)
        {
            TypeBrowserTypeViewModel vm = item as TypeBrowserTypeViewModel;
            if (vm == null)
                return false;

            bool filterPassed;
            // Each field is read once into a local, so a single evaluation uses one consistent
            // value.
            string searchText = m_searchText;
            if (String.IsNullOrEmpty(searchText))
            {
                filterPassed = true;
            }
            else
            {
                // Matching runs on the qualified name. With namespace "A.B" and name "Widget" the
                // text is "A.B.Widget", so the search "b.wid" matches because case is ignored.
                string itemName = String.Format("{0}.{1}", vm.Namespace, vm.Name);
                filterPassed = itemName.Contains(searchText, StringComparison.InvariantCultureIgnoreCase);
            }

            ResolvedTypeViewModel resolvedType = m_selectedResolvedType;
            if (resolvedType != null)
            {
                // When a resolved type is selected, an item must also pass the text test, and the
                // resolved type must be settable, not immutable, and accept the item's Type under
                // its constraints.
                filterPassed = filterPassed && resolvedType.CanSetType && !resolvedType.IsImmutable
                    && resolvedType.ConstraintsSatisfied(vm.Type);
            }

            return filterPassed;
        }

        protected override void OnDiscarding()
        {
            base.OnDiscarding();
            // The base cleanup runs first, then the mediator handlers are removed so no further
            // messages refresh this view.
            Deregister(m_mediator);
        }

        protected class DefaultTypeSorter : System.Collections.IComparer
        {
            public DefaultTypeSorter()
            {
            }

            public int Compare(object x, object y)
            {
                TypeBrowserTypeViewModel x2 = x as TypeBrowserTypeViewModel;
                TypeBrowserTypeViewModel y2 = y as TypeBrowserTypeViewModel;

                // Orders by Namespace first and uses Name only to break ties, which matches the
                // namespace grouping.
                int comparison = x2.Namespace.CompareTo(y2.Namespace);
                if (comparison == 0)
                {
                    comparison = x2.Name.CompareTo(y2.Name);
                }

                return comparison;
            }
        }

        private IMediator m_mediator;
        private TypeBrowserTypeViewModel m_selectedItem;
        private CollectionViewSource m_viewSource;
        private string m_searchText;
        private ResolvedTypeViewModel m_selectedResolvedType;
    }
}
