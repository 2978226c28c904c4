/*
 * Keeps the application's open documents as a collection of workspace view models, seeded with
 * four fixed documents, and changes that collection in response to mediator messages. When a
 * project is set, every feature-group document is removed and discarded on a background thread,
 * the undo history and both caches are cleared, and a project document is added along with one
 * document for each nested feature group. Removed feature-group documents are stored in m_cache,
 * so that adding the same group again reuses them. Lookups and Show requests go through
 * GetDocument, which finds a document by type and optional predicate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Features.Utilities;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.FileSystem;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel
{
    /// <summary>
    /// NonShared means MEF builds a new instance for each import instead of sharing one.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.DocumentCollectionViewModel")]
    public class DocumentCollectionViewModel : MediatorViewModel
    {
        #region Interface

        [ImportingConstructor]
        public DocumentCollectionViewModel(IServiceContainer container)
            : base(container.Mediator)
        {
            ArgumentValidator.CheckForNullReference(container, "container");

            Container = container;

            // m_cache holds feature-group documents that have been removed, keyed by their group;
            // m_contentCache is handed to every content view model this class creates.
            m_cache = new ViewModelCache(Mediator);
            m_contentCache = new ViewModelCache(Mediator);

            this.Documents = new SynchronisedObservableCollection<WorkspaceViewModelBase>();

            // The fixed documents are added here so that GetDocument can later find each one by
            // its type; FilterEditor depends on the filter builder being present.
            this.Documents.Add(CreateStartPage(container));

            this.Documents.Add(CreateProjectSettings(container));
            this.Documents.Add(CreateFilterBuilder(container));
            this.Documents.Add(CreateLookupTableEditor(container));
        }

        #endregion
        #region MediatorViewModel - Overrides

        /// <summary>
        /// Each registration links a message name to a handler whose parameter type matches the
        /// message payload; the base registrations are added first.
        /// </summary>
        protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
        {
            base.AcquireMediatorMessageHandlerInfo(registrar);

            registrar.Add<object>("ShowStartPage", ShowStartPage);
            registrar.Add<object>("ShowProjectSettings", ShowProjectSettings);
            registrar.Add<object>("ShowFilterBuilder", ShowFilterBuilder);
            registrar.Add<object>("ShowLookupTableEditor", ShowLookupTableEditor);

            registrar.Add<SetCurrentProjectInfo>("SetCurrentProject", SetNewProject);
            registrar.Add<IFeatureGroup>("OpenFeatureGroupView", OpenFeatureGroupView);
            registrar.Add<IFeatureGroup>("FeatureGroupAdded", AddFeatureGroupContentViewModel);
            registrar.Add<FeatureGroupPair>("FeatureGroupRemoved", RemoveFeatureGroupContentViewModel);

            registrar.Add<bool>("ProjectRunning", SetProjectIsRunning);

            // Once a password has been supplied for a project, documents are added for its nested
            // feature groups.
            registrar.Add<IProject>("ProjectPasswordSupplied", AddChildViewModels);

            registrar.Add<FilePathAndContent>("ShowFileContent", ShowFileContent);
        }

        #endregion
        #region Factories

        private static StartPageViewModel CreateStartPage(IServiceContainer container)
        {
            // The start page is the only fixed document created already open.
            return new StartPageViewModel
                (
                    container.Mediator,
                    container.ProjectCreator,
                    container.ProjectOpener,
                    container.RecentProjectsSource,
                    container.SettingsStore,
                    container.MessageCache
                ) 
                { IsOpen = true, TypeBrowserScreeningBehaviorMonitor = container.TypeBrowserScreeningBehaviorMonitor };
        }

        private static FilterBuilderViewModel CreateFilterBuilder(IServiceContainer container)
        {
            return new FilterBuilderViewModel
                (
                    container.Mediator,
                    container.TypeEditorSource,
                    container.TypeSelector,                    
                    container.FilterTester,
                    container.ProjectUndoableActionAdder,
                    container.MessageBoxHelper,
                    container.CompositeFilterSource
                ) { Owner = WorkspaceOwners.Application, TypeBrowserScreeningBehaviorMonitor = container.TypeBrowserScreeningBehaviorMonitor };
        }

        private static ProjectSettingsViewModel CreateProjectSettings(IServiceContainer container)
        {
            return new ProjectSettingsViewModel
                (
                    container.WorkspaceResolver,
                    container.Mediator
                )
                { TypeBrowserScreeningBehaviorMonitor = container.TypeBrowserScreeningBehaviorMonitor };
        }

        private static LookupTableViewModel CreateLookupTableEditor(IServiceContainer container)
        {
            return new LookupTableViewModel
                (
                    container.Mediator,
                    container.TypeSelector,
                    container.MessageBoxHelper,
                    container.FileSelector,
                    container.LookupTableStore,
                    container.DirectoryCoordinator,
                    container.DirtyMonitorCollection,
                    container.LongOperationService,
                    container.Clipboard
                ) { TypeBrowserScreeningBehaviorMonitor = container.TypeBrowserScreeningBehaviorMonitor };
        }

        #endregion

        private IViewModelCache m_contentCache;
        private IViewModelCache m_cache;

        #region Properties

        internal IServiceContainer Container { get; private set; }
        /// <summary>
        /// These properties read through to Container on every access rather than caching the
        /// services.
        /// </summary>
        internal ITypeSelector TypeSelector { get { return Container.TypeSelector; } }
        internal IZoomService ZoomService { get { return Container.ZoomService; } }
        internal IUndoRedo ProjectUndoRedo { get { return ProjectUndoableActionAdder.UndoRedo; } }
        internal IMostRecentMessageCache MostRecentMessageCache { get { return Container.MessageCache; } }
        internal IUndoableActionAdder ProjectUndoableActionAdder { get { return Container.ProjectUndoableActionAdder; } }
        internal IWorkspaceResolver Resolver { get { return Container.WorkspaceResolver; } }
        internal IFeatureClipboard FeatureClipboard { get { return Container.FeatureClipboard; } }
        internal ILayoutHelper LayoutHelper { get { return Container.LayoutHelper; } }
        internal IPasswordPromptNegationManager PromptNegationManager { get { return Container.PromptNegationManager; } }
        internal IMessageBoxHelper MessageBoxHelper { get { return Container.MessageBoxHelper; } }
        internal IBatchManager BatchManager { get { return Container.BatchManager; } }
        internal IFeatureTransferer FeatureTransferer { get { return Container.FeatureTransferer; } }
        internal IFeatureReplacer FeatureReplacer { get { return Container.FeatureReplacer; } }
        internal IBaseSettingsStore SettingsStore { get { return Container.SettingsStore; } }
        internal MvvmCore.Contracts.IScreeningBehaviorMonitor TypeBrowserScreeningBehaviorMonitor { get { return Container.TypeBrowserScreeningBehaviorMonitor; } }
        internal IVisualLocationHelper LocationHelper { get { return Container.LocationHelper; } }        
        /// <summary>
        /// Returns the first FilterBuilderViewModel in Documents, or null if none is present; it is
        /// passed into each content view model created below.
        /// </summary>
        internal IFilterEditor FilterEditor { get { return GetDocument<FilterBuilderViewModel>(); } }
        public ICollection<WorkspaceViewModelBase> Documents { get; private set; }

        #endregion
        #region Commands - Actions

        private void ShowStartPage(object param)
        {
            GetAndShow<StartPageViewModel>();
        }

        private void ShowProjectSettings(object param)
        {
            GetAndShow<ProjectSettingsViewModel>();
        }

        private void ShowFilterBuilder(object param)
        {
            GetAndShow<FilterBuilderViewModel>();
        }
        private void ShowLookupTableEditor(object param)
        {
            GetAndShow<LookupTableViewModel>();
        }

        /// <summary>
        /// When no document of type T exists, GetDocument returns null and ShowDocument does
        /// nothing.
        /// </summary>
        private void GetAndShow<T>() where T : WorkspaceViewModelBase
        {
            T viewModel = GetDocument<T>();

            ShowDocument(viewModel);
        }

        private void ShowDocument(WorkspaceViewModelBase viewModel)
        {
            if (viewModel != null)
            {
                viewModel.Show();
            }
        }

        /// <summary>
        /// With a predicate, returns the first document of type T that matches it; otherwise
        /// returns the first of that type. Both return null when nothing matches.
        /// </summary>
        private T GetDocument<T>(Func<T, bool> predicate = null) where T : WorkspaceViewModelBase
        {
            IEnumerable<T> viewmodels = this.Documents.OfType<T>();

            if (predicate != null)
            {
                return viewmodels.FirstOrDefault(predicate);
            }

            return viewmodels.FirstOrDefault();
        }

        #endregion
        #region Commands - Actions

        /// <summary>
        /// The old project's documents are removed and discarded before the undo history and the
        /// caches are cleared, so nothing from the previous project survives. A null project leaves
        /// only the fixed documents.
        /// </summary>
        private void SetNewProject(SetCurrentProjectInfo info)
        {
            IProject project = SetCurrentProjectInfo.GetProject(info);            

            CloseAllFeatureGroupContentViewsPermanently();

            ProjectUndoRedo.Clear();

            m_cache.Clear();
            m_contentCache.Clear();

            if (project != null)
            {
                // Creation runs inside an undoable transaction, a prompt-free operation and a
                // batch, the same wrapping AddChildViewModels uses.
                ProjectUndoableActionAdder.PerformOperationWithinUndoableTransaction
                (
                    string.Empty,
                    true,
                    () =>
                    {
                        // This captured variable is assigned inside the batch delegate and read
                        // after PerformPromptFreeOperation returns; ShowDocument ignores null.
                        ProjectContentViewModel viewModel = default(ProjectContentViewModel);

                        PromptNegationManager.PerformPromptFreeOperation
                        (
                            () =>
                            {
                                BatchManager.Execute
                                (
                                    () =>
                                    {                                        
                                        viewModel = CreateProjectContentViewModel(project);
                                        Documents.Add(viewModel);
                                        // Adds documents for every nested group at any depth,
                                        // because AddFeatureGroupContentViewModel recurses back
                                        // into this method.
                                        AddExistingFeatureGroupViewModels(project);
                                    }
                                );
                            }
                        );

                        ShowDocument(viewModel);

                        return false;
                    }
                );
            }

        }

        private void CloseAllFeatureGroupContentViewsPermanently()
        {
            // ToArray takes a snapshot, so the loop does not enumerate Documents while Remove
            // changes it.
            FeatureGroupContentViewModel[] viewModels = this.Documents.OfType<FeatureGroupContentViewModel>().ToArray();

            foreach (FeatureGroupContentViewModel viewModel in viewModels)
            {
                // Remove is called directly, so these documents are not put into m_cache the way
                // RemoveFeatureGroupContentViewModel does.
                Remove(viewModel);
            }

            // Discard runs only after every document has left the collection, and runs off the
            // calling thread.
            DiscardAsync(viewModels);
        }

        private void DiscardAsync(FeatureGroupContentViewModel[] viewModels)
        {
            Thread thread = new Thread(DiscardViewModels);

            // A background thread does not keep the process alive at exit.
            thread.IsBackground = true;
            thread.Start(viewModels);
        }

        private void DiscardViewModels(object param)
        {
            // The array passed to Thread.Start arrives here as an object.
            FeatureGroupContentViewModel[] viewModels = (FeatureGroupContentViewModel[])param;

            foreach (FeatureGroupContentViewModel viewModel in viewModels)
            {
                viewModel.Discard();
            }
        }

        private ProjectContentViewModel CreateProjectContentViewModel(IProject project)
        {
            return new ProjectContentViewModel(project, Container, FilterEditor, m_contentCache);                        
        }

        private InputOutputGroupContentViewModel CreateInputOutputGroupContentViewModel(IInputOutputGroup group)
        {
            return new InputOutputGroupContentViewModel(group, Container, FilterEditor, m_contentCache);
        }

        private FeatureGroupContentViewModel CreateFeatureGroupContentViewModel(IFeatureGroup group)
        {
            return new FeatureGroupContentViewModel(group, Container, FilterEditor, m_contentCache);
        }

        private void OpenFeatureGroupView(IFeatureGroup featureGroup)
        {
            FeatureGroupContentViewModel viewModel = GetDocument<FeatureGroupContentViewModel>
            (
                vm => vm.FeatureGroup == featureGroup
            );

            ShowDocument(viewModel);
        }

        /// <summary>
        /// Walks the group tree depth-first and adds descendants before their parent. Example: a
        /// project holding group A, which holds B, adds B's document first and then A's.
        /// </summary>
        private void AddExistingFeatureGroupViewModels(IFeatureGroup parent)
        {
            foreach ( IFeatureGroup featureGroup in parent.GetFeatureGroups())
            {
                AddFeatureGroupContentViewModel(featureGroup);
            }
        }

        private void AddFeatureGroupContentViewModel(IFeatureGroup group)
        {
            FeatureGroupContentViewModel viewModel;

            // A document cached when its group was removed is reused; otherwise one is created to
            // match the group's kind.
            if (!m_cache.TryGetViewModel(group, out viewModel))
            {
                // IProject is tested before IInputOutputGroup, so that order decides which kind is
                // built when a group implements both.
                if (group is IProject)
                {
                    viewModel = CreateProjectContentViewModel(group as IProject);
                }
                else if (group is IInputOutputGroup)
                {
                    viewModel = CreateInputOutputGroupContentViewModel(group as IInputOutputGroup);
                }
                else
                {
                    viewModel = CreateFeatureGroupContentViewModel(group);
                }
            }

            // Children are added before the group's own document.
            AddExistingFeatureGroupViewModels(group);
            Documents.Add(viewModel);
        }

        private void AddChildViewModels(IProject project)
        {
            // Uses the same transaction, prompt-free and batch wrapping as SetNewProject, but adds
            // no project document and shows nothing.
            ProjectUndoableActionAdder.PerformOperationWithinUndoableTransaction
            (
                string.Empty,
                true,
                () =>
                {
                    PromptNegationManager.PerformPromptFreeOperation
                    (
                        () =>
                        {
                            BatchManager.Execute
                            (
                                () =>
                                {
                                    AddExistingFeatureGroupViewModels(project);
                                }
                            );
                        }
                    );

                    return false;
                }
            );            
        }

        /// <summary>
        /// Removes the child group's document, caches it under its group, then repeats for each
        /// nested group. Nested groups are visited even when the group itself had no open document.
        /// </summary>
        private void RemoveFeatureGroupContentViewModel(FeatureGroupPair pair)
        {
            IFeatureGroup featureGroup = pair.Child;

            // The predicate tests against the local featureGroup, which is read before the loop
            // below reassigns pair.Child.
            FeatureGroupContentViewModel featureGroupContentViewModel =
                GetDocument<FeatureGroupContentViewModel>(FgcvmPredicate);

            if (featureGroupContentViewModel != null)
            {
                Remove(featureGroupContentViewModel);   
                
                m_cache.Add(featureGroup, featureGroupContentViewModel);                
            }

            this.PromptNegationManager.PerformPromptFreeOperation
            (
                () =>
                {
                    foreach (var child in featureGroup.GetFeatureGroups())
                    {
                        // The same pair object is reused for each recursive call, so its Child
                        // ends up holding the last group visited.
                        pair.Child = child;
                        this.RemoveFeatureGroupContentViewModel(pair);
                    }
                }
            );
            
            bool FgcvmPredicate(FeatureGroupContentViewModel fgcvm)
            {
                return fgcvm.FeatureGroup == featureGroup;
            }
        }

        /// <summary>
        /// IsOpen is cleared before the document leaves the collection.
        /// </summary>
        private void Remove(WorkspaceViewModelBase viewModel)
        {
            viewModel.IsOpen = false;
            Documents.Remove(viewModel);
        }

        private void SetProjectIsRunning(bool isRunning)
        {
            // Undo and redo are turned off while the project runs and turned back on when it
            // stops.
            ProjectUndoRedo.Enabled = !isRunning;
        }
        
        /// <summary>
        /// Documents are keyed by file path: a matching document is reused and its content
        /// replaced; otherwise a new one is added. For example, showing the same path twice leaves
        /// a single document holding the newer content.
        /// </summary>
        private void ShowFileContent(FilePathAndContent fpc)
        {
            FileContentViewModel viewModel = this.GetDocument<FileContentViewModel>(vm => vm.Path == fpc.Path);

            if (viewModel == null)
            {
                viewModel = new FileContentViewModel(fpc.Path, this.Mediator);
                // Closing the document removes it from Documents through Remove, which also clears
                // IsOpen.
                viewModel.CloseAction = () => this.Remove(viewModel);
                this.Documents.Add(viewModel);
            }

            viewModel.Content = fpc.Content;
            viewModel.Show();
        }
        #endregion
    }
}
