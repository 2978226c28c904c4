using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Cinch;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.Extensions;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel
{
    /// <summary>
    /// Abstraction of a user interface element that allows a user to view and select
    /// CLR types from any of a set of categorised type sets, which are reified as
    /// instances of <see cref="ICategorisedTypeSource"/>.
    /// </summary>
    [ExportViewModel("DALLETRA.ViewModel.TypeBrowserViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public sealed class TypeBrowserViewModel: DialogViewModelBase
    {
        private ICollection<ICategorisedTypeSource> m_source;
        private readonly object m_lock = new object();
        private volatile ICollectionView m_categories;
        private ObservableCollection<ResolvedTypeViewModel> m_selectedTypes;
        private ICategorisedTypeSource m_selectedCategory;
        private TypeBrowserTypeViewModel m_selectedCategoryItem;
        private string m_searchText;
        private DelayedDispatcherAction<string> m_delayedSearch;
        private ResolvedTypeViewModel m_selectedResolvedTypeViewModel;

        /// <summary>
        /// Initialises a new instance of the <see cref="TypeBrowserViewModel"/> class.
        /// </summary>
        [ImportingConstructor]
        public TypeBrowserViewModel(IViewAwareStatus status, IMediator mediator, ITypeSource<ICategorisedTypeSource> source, IMostRecentMessageCache cache): base(status, mediator)
        {
            ArgumentValidator.CheckForNullReference(source, "source");
            ArgumentValidator.CheckForNullReference(cache, "cache");
            // Only the item collection is kept; the categories view over it is built lazily the
            // first time Categories is read.
            m_source = source.Items;
            // Restores the last search text sent on the mediator, bypassing the SearchText setter
            // so that nothing is queued for searching during construction.
            SetSearchText(cache);
            // Must run before any Initialise call, which clears and refills the collection created
            // here.
            CreateSelectedTypesCollection();
            CreateCommands();
            // Typed search text is queued through this action, while the Search command runs it
            // straight away.
            m_delayedSearch = new DelayedDispatcherAction<string>(s => PerformSearch(s), null);
        }

        private void SetSearchText(IMostRecentMessageCache cache)
        {
            string textFromCache;
            if (cache.GetMostRecentMessage("TypeBrowserSearchTextSet", out textFromCache))
            {
                m_searchText = textFromCache;
            }
        }

        /// <summary>
        /// Gets or sets the service facilitating the performance of long-running operations.
        /// </summary>
        [Import(AllowDefault = true)]
        public ILongOperationService Service { get; set; }

        /// <summary>
        /// Called when the view is loaded.
        /// </summary>
        protected override void ViewLoaded()
        {
            base.ViewLoaded();
            // Moves focus to the search box once the view has loaded, so the user can start typing
            // immediately.
            OnFocusRequested("SearchBox");
        }

        /// <summary>
        /// Typical of the methods called from the constructor to facilitate the
        /// setting up of mediator registrations to allow this instance to receive the
        /// various messages sent by other instances through an implementation of
        /// <see cref="IMediator"/>, in this case to receive the various notifications that
        /// drive type browser operation.
        /// </summary>
        /// <param name="registrar">Utility for performing the mediator registration.</param>
        protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
        {
            base.AcquireMediatorMessageHandlerInfo(registrar);
            registrar.Add<TypeBrowserTypeViewModel>("SetTypeBrowserType", SetType);
            registrar.Add<ConnectorDataTypeTestInfo>("PerformConnectorDataTypeTest", TestSampledDataType);
            registrar.Add<Type>("ConnectorDataTypeSampled", SetType);
        }

        /// <summary>
        /// Gets the available type categories.
        /// </summary>
        /// <value>The available type categories.</value>
        public ICollectionView Categories
        {
            get
            {
                // Double-checked lock: the volatile field lets later reads skip the lock, and the
                // second check stops two callers from building the view twice.
                if (m_categories == null)
                {
                    lock (m_lock)
                    {
                        if (m_categories == null)
                        {
                            CreateCategoriesView(m_source);
                            // A category already flagged active keeps its selection; otherwise the
                            // first category in sorted order becomes current.
                            if (!SetSelectedCategory(m_source))
                            {
                                m_categories.MoveCurrentToFirst();
                            }
                        }
                    }
                }
                return m_categories;
            }
        }

        private void CreateCategoriesView(ICollection<ICategorisedTypeSource> items)
        {
            CollectionViewSource collectionView = new CollectionViewSource();
            collectionView.Source = items;
            // Categories are sorted by SequenceNumber first, and CategoryName only breaks ties
            // between equal sequence numbers.
            collectionView.SortDescriptions.Add(new SortDescription("SequenceNumber", ListSortDirection.Ascending));
            collectionView.SortDescriptions.Add(new SortDescription("CategoryName", ListSortDirection.Ascending));
            m_categories = collectionView.View;
        }

        private void CreateSelectedTypesCollection()
        {
            m_selectedTypes = new ObservableCollection<ResolvedTypeViewModel>();
            var rootViewModel = new ResolvedTypeViewModel();
            m_selectedTypes.Add(rootViewModel);
            SelectedTypes = new ReadOnlyObservableCollection<ResolvedTypeViewModel>(m_selectedTypes);
            // Starts with an unconstrained root entry so that ResolvedType, which reads the first
            // entry, has something to read before initialisation.
            SelectFirstUpdatableResolvedTypeViewModel(rootViewModel);
        }

        /// <summary>
        /// Selects the root when it can take a type; otherwise selects the first settable
        /// descendant found depth first, falling back to the root when there is none.
        /// </summary>
        private void SelectFirstUpdatableResolvedTypeViewModel(ResolvedTypeViewModel root)
        {
            if (root == null)
            {
                return;
            }
            if (!root.IsImmutable && root.CanSetType)
            {
                SetSelectedResolvedTypeViewModel(root);
            }
            else
            {
                if (!SelectFirstUpdatableResolvedTypeViewModel(root.Children))
                {
                    SetSelectedResolvedTypeViewModel(root);
                }
            }
        }

        /// <summary>
        /// Depth first and pre-order: a settable child wins before its own children are searched,
        /// and the search stops at the first match.
        /// </summary>
        private bool SelectFirstUpdatableResolvedTypeViewModel(ICollection<ResolvedGenericParameterTypeViewModel> collection)
        {
            foreach (var child in collection)
            {
                if (!child.IsImmutable && child.CanSetType)
                {
                    SetSelectedResolvedTypeViewModel(child);
                    return true;
                }
                if (SelectFirstUpdatableResolvedTypeViewModel(child.Children))
                {
                    return true;
                }
            }
            return false;
        }

        private void SetSelectedResolvedTypeViewModel(ResolvedTypeViewModel vm)
        {
            vm.IsSelected = true;
            SelectedResolvedTypeViewModel = vm;
        }

        /// <summary>
        /// Gets or sets the currently selected category.
        /// </summary>
        /// <value>The currently selected category.</value>
        public ICategorisedTypeSource SelectedCategory
        {
            get { return m_selectedCategory; }
            set
            {
                // Unhooks the old category and clears its active flag, so only one category
                // listens and is marked active at a time.
                if (m_selectedCategory != null)
                {
                    m_selectedCategory.SelectedItemChanged -= SelectedCategory_SelectedItemChanged;
                    m_selectedCategory.IsActiveCategory = false;
                }
                m_selectedCategory = value;
                if (value != null)
                {
                    value.SelectedItemChanged += SelectedCategory_SelectedItemChanged;
                    value.IsActiveCategory = true;
                }
                // Mirrors the new category's current item immediately rather than waiting for its
                // next change event.
                SelectedCategoryItem = value == null ? null : value.SelectedItem;
                OnPropertyChanged(() => SelectedCategory);
            }
        }

        private bool SetSelectedCategory(ICollection<ICategorisedTypeSource> items)
        {
            foreach (var categoryViewModel in items)
            {
                if (categoryViewModel.IsActiveCategory)
                {
                    SelectedCategory = categoryViewModel;
                    return true;
                }
            }
            return false;
        }

        private void SelectedCategory_SelectedItemChanged(object sender, EventArgs e)
        {
            var category = sender as ICategorisedTypeSource;
            SelectedCategoryItem = category.SelectedItem;
        }

        /// <summary>
        /// Gets the selected item in the currently selected category.
        /// </summary>
        public TypeBrowserTypeViewModel SelectedCategoryItem
        {
            get { return m_selectedCategoryItem; }
            private set
            {
                SetProperty(ref m_selectedCategoryItem, value, () => SelectedCategoryItem);
            }
        }

        /// <summary>
        /// Gets or sets the text currently used for searching.
        /// </summary>
        public string SearchText
        {
            get { return m_searchText; }
            set
            {
                m_searchText = value;
                OnPropertyChanged(() => SearchText);
                // Each keystroke is queued, so a burst of typing results in a single delayed
                // search.
                m_delayedSearch.Queue(value);
            }
        }

        private void CreateCommands()
        {
            CancelCommand = new RelayCommand(o =>
            {
                DialogResult = false;
            });
            SearchCommand = new SimpleCommand<object, EventToCommandArgs>(ExecuteSearchCommand);
            SelectedResolvedTypeViewModelChangedCommand = new SimpleCommand<object, EventToCommandArgs>(ExecuteSelectedResolvedTypeViewModelChangedCommand);
        }

        /// <summary>
        /// Gets the Cancel command that can be bound to the cancel button in the view.
        /// </summary>
        public ICommand CancelCommand { get; private set; }

        /// <summary>
        /// Gets the Search command that can be bound to the search button in
        /// the view.
        /// </summary>
        public ICommand SearchCommand { get; private set; }

        private void ExecuteSearchCommand(EventToCommandArgs args)
        {
            m_delayedSearch.Execute(SearchText);
        }

        private void PerformSearch(string searchText)
        {
            Mediator.NotifyColleagues("TypeBrowserSearchTextSet", searchText);
        }

        /// <summary>
        /// Gets a value indicating whether a type can be proceeded with.
        /// </summary>
        /// <param name="param">Unused.</param>
        /// <returns><see langword="true"/> if the type can be proceeded with, <see langword="false"/> otherwise.</returns>
        protected override bool CanProceed(object param = null)
        {
            // Proceeding is allowed only once the first selected entry has resolved to a type.
            return this.ResolvedType != null;
        }

        /// <summary>
        /// Gets the type that was resolved in the browser,
        /// or <see langword="null"/> if there is no selected item.
        /// </summary>
        public Type ResolvedType
        {
            // First() throws if SelectedTypes is empty; the clear-then-add steps in the Initialise
            // methods keep exactly one entry after they finish.
            get { return this.SelectedTypes.First().ResolvedType; }
        }

        /// <summary>
        /// Gets the currently selected types.
        /// </summary>
        public ICollection<ResolvedTypeViewModel> SelectedTypes { get; private set; }

        /// <summary>
        /// Initialises the type browser to select a type that must implement or derive
        /// from all of the passed types.
        /// </summary>
        /// <param name="implementedTypes">The types that must be implemented or derived from by any selected type.</param>
        public void InitialiseForSelection(params Type[] implementedTypes)
        {
            InitialiseForSelection(null, implementedTypes);
        }

        /// <summary>
        /// Initialises the type browser to select a type that must implement or derive
        /// from all of the passed types.
        /// </summary>
        /// <param name="initialType">The initial type to be selected (can be null).</param>
        /// <param name="implementedTypes">The types that must be implemented or derived from by any selected type.</param>
        public void InitialiseForSelection(Type initialType, params Type[] implementedTypes)
        {
            // Validates before anything is cleared, so a bad initial type leaves the current
            // selection untouched.
            CheckInitialTypeImplementsTypes(initialType, implementedTypes);
            Mediator.NotifyColleagues("RefreshTypeBrowserCategoriesIfNecessary", null);
            var constraints = new List<DALLETRA.ViewModel.TypeConstraints.Constraint>();
            // Null entries in the implemented types are skipped when constraints are built,
            // although the assignability check above does not skip them.
            foreach (var type in implementedTypes.Where((Type t)=>t != null))
            {
                constraints.Add(new DALLETRA.ViewModel.TypeConstraints.TypeConstraint(type));
            }
            // Old entries are discarded before the list is cleared, so they can release what they
            // hold.
            ClearSelectedTypes();
            ResolvedTypeViewModel vm = new ResolvedTypeViewModel(constraints.ToArray());
            vm.Type = initialType;
            m_selectedTypes.Add(vm);
            SelectFirstUpdatableResolvedTypeViewModel(vm);
        }

        private static void CheckInitialTypeImplementsTypes(Type initialType, Type[] implementedTypes)
        {
            if (initialType != null)
            {
                foreach (var t in implementedTypes)
                {
                    if (!t.IsAssignableFrom(initialType))
                    {
                        throw new InvalidOperationException("The initial Type must be assignable to all of the implemented Types.");
                    }
                }
            }
        }

        /// <summary>
        /// Initialises the object to pick type arguments for the passed open
        /// generic Type.
        /// </summary>
        /// <param name="genericTypeDefinition">The open generic type definition.</param>
        /// <param name="infos">Informational objects about any
        /// generic type parameters that have already been fixed to
        /// a particular type argument.</param>
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="genericTypeDefinition"/> is a null reference.</para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <para><paramref name="genericTypeDefinition"/> does not represent a generic type definition.</para>
        /// </exception>
        public void InitialiseForGenericTypeResolution(Type genericTypeDefinition, params FixedGenericParameterInfo[] infos)
        {
            ArgumentValidator.CheckForNullReference(genericTypeDefinition, "genericTypeDefinition");
            if (!genericTypeDefinition.IsGenericTypeDefinition)
            {
                throw new ArgumentException("Type must be a generic type definition", "genericTypeDefinition");
            }
            Mediator.NotifyColleagues("RefreshTypeBrowserCategoriesIfNecessary", null);
            ClearSelectedTypes();
            var vm = new ResolvedTypeViewModel();
            vm.Type = genericTypeDefinition;
            // The definition itself is marked immutable, so the selection falls through to one of
            // its generic parameters.
            vm.IsImmutable = true;
            vm.SetFixedGenericParameters(infos);
            m_selectedTypes.Add(vm);
            SelectFirstUpdatableResolvedTypeViewModel(vm);
        }

        private void ClearSelectedTypes()
        {
            DiscardSelectedTypes();
            m_selectedTypes.Clear();
        }

        private void DiscardSelectedTypes()
        {
            foreach (var vm in m_selectedTypes)
            {
                vm.Discard();
            }
        }

        /// <summary>
        /// Gets the (dynamically created at construction)
        /// command instance to associate with the commanding-style event
        /// transformation.
        /// </summary>
        /// <value>Command implementation.</value>
        public ICommand SelectedResolvedTypeViewModelChangedCommand { get; private set; }

        /// <summary>
        /// Handler for commanding-style event invocations, where the event
        /// is one of a set configured to trigger the
        /// <see cref="SelectedResolvedTypeViewModelChangedCommand"/>.
        /// </summary>
        /// <param name="args">Arguments object, which among other things
        /// offers access to the event arguments for the raised event.</param>
        private void ExecuteSelectedResolvedTypeViewModelChangedCommand(EventToCommandArgs args)
        {
            var eventArgs = args.EventArgs as RoutedPropertyChangedEventArgs<object>;
            // Any event that is not a routed property change clears the selection to null.
            SelectedResolvedTypeViewModel = eventArgs == null ? null : eventArgs.NewValue as ResolvedTypeViewModel;
        }

        /// <summary>
        /// Gets the currently selected item in the tree view.
        /// </summary>
        public ResolvedTypeViewModel SelectedResolvedTypeViewModel
        {
            get
            {
                return m_selectedResolvedTypeViewModel;
            }
            private set
            {
                // Captured before the change so that the category item selected at that moment is
                // selected again after the announcement.
                var selectedCategoryItem = SelectedCategoryItem;
                m_selectedResolvedTypeViewModel = value;
                AnnounceSelectedResolvedTypeChanged(value);
                if (selectedCategoryItem != null)
                {
                    selectedCategoryItem.IsSelected = true;
                }
            }
        }

        private void AnnounceSelectedResolvedTypeChanged(ResolvedTypeViewModel vm)
        {
            Action action = delegate()
            {
                Mediator.NotifyColleagues("SelectedResolvedTypeChanged", vm);
            };
            // Without the optional long-operation service the announcement runs synchronously on
            // the calling thread.
            if (Service == null)
            {
                action();
            }
            else
            {
                Service.Invoke(action);
            }
        }

        private void TestSampledDataType(ConnectorDataTypeTestInfo info)
        {
            // Only ever clears the eligibility flag; it never sets it to true, so other handlers
            // can also veto the type.
            if (!this.CanSetType(info.ConnectorDataType))
            {
                info.IsEligibleDataType = false;
            }
        }

        private bool CanSetType(Type type)
        {
            return CanSetType(type, SelectedResolvedTypeViewModel);
        }

        private static bool CanSetType(Type type, ResolvedTypeViewModel viewModel)
        {
            return viewModel != null && !viewModel.IsImmutable &&
                   viewModel.CanSetType && viewModel.ConstraintsSatisfied(type);
        }

        private void SetType(TypeBrowserTypeViewModel vm)
        {
            Type t = vm == null ? null : vm.Type;
            SetType(t);
        }

        /// <summary>
        /// The type is applied and announced only when the selected node is present, mutable,
        /// settable and its constraints accept the type; otherwise the call is silently ignored.
        /// </summary>
        private void SetType(Type type)
        {
            ResolvedTypeViewModel vm = SelectedResolvedTypeViewModel;
            if (TypeBrowserViewModel.CanSetType(type, vm))
            {
                vm.Type = type;
                Mediator.NotifyColleagues<Type>("TypeBrowserTypeSelected", type);
            }
        }

        /// <summary>
        /// Called when this instance is being discarded.
        /// </summary>
        protected override void OnDiscarding()
        {
            base.OnDiscarding();
            // Releases the selected type entries when the dialog is discarded, in addition to the
            // base cleanup.
            DiscardSelectedTypes();
        }
    }
}
