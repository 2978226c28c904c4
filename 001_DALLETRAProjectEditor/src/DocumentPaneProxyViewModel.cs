/*
 * Keeps AvalonDock document tabs in step with the DocumentCollectionViewModel's Documents
 * collection. The element is hidden, gets that view model as DataContext through the MEFedMVVM
 * locator, and on its first Loaded event finds its DockingManager, wraps the documents already
 * present and then follows Add and Remove notifications. Each view model is wrapped as a
 * ContentControl inside a DocumentContent. Title, IsOpen, IsActive and, for feature groups, the
 * lock state flow one way from view model to tab, while event handlers copy the tab's active,
 * visible and closed state back to the view model. m_documents holds the tracked tabs so a removed
 * view model can be matched to its tab by reference.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using MEFedMVVM.ViewModelLocator;
using AvalonDock;
using DALLETRA.ViewModel;
using DALLETRA.ProjectEditor.AttachedBehaviors;
using DALLETRA.ProjectEditor.Triggers;
using DALLETRA.ProjectEditor.BlendBehaviors;
using DALLETRA.ProjectEditor.TriggerActions;
using DALLETRA.WpfCommon;
using DALLETRA.ViewModel.Services.Contracts;
using Cinch;
using Blend = System.Windows.Interactivity;

namespace DALLETRA.ProjectEditor
{
    /// <summary>
    /// This class has a DocumentCollectionViewModel as its data context. As the
    /// DocumentCollectionViewModel.Documents collection changes, its change notification serves as the
    /// trigger to add and remove DocumentContent instances (i.e. for each ViewModel that is added to the
    /// inner collection, a DocumentContent instance wrapping a ContentControl is created and tracked,
    /// and for each ViewModel that is removed from the inner collection, its corresponding instance is
    /// closed and no longer tracked).
    /// </summary>
    [ExportViewModel("DALLETRA.ProjectEditor.DocumentPaneProxyViewModel")]
    [System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    internal sealed class DocumentPaneProxyViewModel : FrameworkElement
    {
        #region Constructor
        /// <summary>
        /// Placed, hidden, inside the main window's docking manager. The document collection view
        /// model is attached at once, so it follows the mediator from the start; the tabs are
        /// created once the proxy is loaded and its docking manager can be found.
        /// </summary>
        public DocumentPaneProxyViewModel()
        {
            m_documents = new List<DocumentContent>();
            // Collapsed so the proxy takes no space in the docking manager's layout.
            Visibility = Visibility.Collapsed;
            // Set in the constructor so UnderlyingViewModel is already available when Loaded runs.
            SetDataContext();
            Loaded += DocumentPaneProxyViewModel_Loaded;
        }

        private void DocumentPaneProxyViewModel_Loaded(object sender, RoutedEventArgs e)
        {
            // Unhooked at once so the setup below runs a single time even if the element is loaded
            // again, which would otherwise wrap every document twice.
            Loaded -= DocumentPaneProxyViewModel_Loaded;
            // The proxy must sit inside a DockingManager's visual tree; every tab created later is
            // tied to this manager.
            DockingManager = this.FirstAncestor<DockingManager>();
            DockingManager.ActiveContentChanged += ActivateActiveDocumentIfActiveContentIsNull;
            AddDocumentsCollectionChangedHandler();
        }
        #endregion // Constructor

        #region Renderer
        public IVisualRenderer Renderer { get; private set; }
        #endregion // Renderer

        #region DockingManager
        /// <summary>
        /// Get or set the docking manager.
        /// </summary>
        internal DockingManager DockingManager { get; private set; }

        // This method will make sure that when docking manager
        // Loses the ActiveContent it will activate the ActiveDocument
        private void ActivateActiveDocumentIfActiveContentIsNull(object sender, EventArgs e)
        {
            if (DockingManager.ActiveContent == null)
            {
                ManagedContent document = DockingManager.ActiveDocument;
                // Only a document whose pane belongs to this same manager is reactivated; a
                // document without a container pane is left alone.
                if (document != null && document.ContainerPane != null &&
                    document.ContainerPane.GetManager() == DockingManager)
                {
                    document.Activate();
                }
            }
        }
        #endregion // DockingManager

        /// <summary>
        /// Attach the document collection view model as the data context.
        /// </summary>
        private void SetDataContext()
        {
            MEFedMVVM.ViewModelLocator.ViewModelLocator.SetViewModel(this, "DALLETRA.ViewModel.DocumentCollectionViewModel");
        }

        /// <summary>
        /// Add notification of DocumentChanged.
        /// </summary>
        private void AddDocumentsCollectionChangedHandler()
        {
            DocumentCollectionViewModel documentCollection = UnderlyingViewModel;
            // Documents already in the collection get tabs first, then the subscription covers
            // later additions.
            AddDocuments(documentCollection.Documents);

            INotifyCollectionChanged inotify = documentCollection.Documents as INotifyCollectionChanged;
            if (inotify != null)
            {
                inotify.CollectionChanged += Documents_CollectionChanged;
            }
        }

        private void Documents_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove create or close tabs; Replace, Move and Reset notifications are
            // ignored.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AddDocuments(e.NewItems.Cast<WorkspaceViewModelBase>());
                    break;

                case NotifyCollectionChangedAction.Remove:
                    RemoveDocuments(e.OldItems.Cast<WorkspaceViewModelBase>());
                    break;

                default:
                    break;
            }
        }

        private void AddDocuments(IEnumerable<WorkspaceViewModelBase> viewModels)
        {
            foreach (WorkspaceViewModelBase viewModel in viewModels)
            {
                AddDocument(viewModel);
            }
        }

        private void AddDocument(WorkspaceViewModelBase viewModel)
        {
            // The two-level nesting is what GetEncapsulatedViewModel and
            // GetEncapsulatingDocumentContent rely on: DocumentContent.Content is this
            // ContentControl, whose Content is the view model, letting WPF render it through its
            // data template.
            ContentControl template = new ContentControl()
            {
                Content = viewModel,
                DataContext = viewModel,
                Focusable = false,
                IsTabStop = false
            };

            DocumentContent document = new DocumentContent()
            {
                Content = template,
                Focusable = false,
                IsTabStop = false
            };
            // Both activity events share one handler, which recomputes IsActiveDocument and
            // IsActive together.
            document.IsActiveContentChanged += DocumentContent_IsActiveChanged;
            document.IsActiveDocumentChanged += DocumentContent_IsActiveChanged;
            document.IsVisibleChanged += DocumentContent_IsVisibleChanged;

            // These one-way bindings carry view model state to the tab; changes made on the tab
            // reach the view model only through the event handlers.
            document.SetBinding(ManagedContent.TitleProperty, new Binding() { Source = viewModel, Path = new PropertyPath("Title"), Mode = BindingMode.OneWay });
            DocumentBehaviors.SetDockingManager(document, DockingManager);
            document.SetBinding(DocumentBehaviors.OpenProperty, new Binding() { Source = viewModel, Path = new PropertyPath("IsOpen"), Mode = BindingMode.OneWay });
            document.SetBinding(DocumentBehaviors.ActiveProperty, new Binding() { Source = viewModel, Path = new PropertyPath("IsActive"), Mode = BindingMode.OneWay });
            // The as-cast yields null for view models that are not feature groups, and
            // BindIsLockedProperty then adds no binding.
            BindIsLockedProperty(document, viewModel as FeatureGroupContentViewModel);
            AddBehaviorsAndTriggers(document, viewModel);

            // Waits for the inner ContentControl to load, since its view's elements must exist
            // before a default element can be found.
            MonitorDocumentLoad(document, true);

            document.Closed += DocumentContent_Closed;
            m_documents.Add(document);
        }

        private void AddBehaviorsAndTriggers(DocumentContent dc, WorkspaceViewModelBase vm)
        {
            // Add Behaviors
            Blend.BehaviorCollection behaviors = Blend.Interaction.GetBehaviors(dc);
            behaviors.Add(new FloatingDocumentBehavior() { ViewModel = vm });

            // Add Triggers
            Blend.TriggerCollection triggers = Blend.Interaction.GetTriggers(dc);
            // The trigger watches the view model's CloseCommand as an ICompletionAwareCommand
            // (null if it is another kind of command), and its action targets this tab.
            CommandCompletionTrigger cct = new CommandCompletionTrigger()
            {
                Command = vm.CloseCommand as ICompletionAwareCommand
            };
            cct.Actions.Add(new CloseWorkspaceAction() { TargetObject = dc });
            triggers.Add(cct);
        }

        private void BindIsLockedProperty(DocumentContent dc, FeatureGroupContentViewModel viewModel)
        {
            if (viewModel != null)
            {
                // The tab is locked for as long as the feature group's project is running.
                dc.SetBinding(ManagedContent.IsLockedProperty,
                    new Binding() { Source = viewModel, Path = new PropertyPath("ProjectIsRunning"), Mode = BindingMode.OneWay });
            }
        }

        private void MonitorDocumentLoad(DocumentContent dc, bool subscribe)
        {
            ContentControl cc = (ContentControl)dc.Content;
            if (subscribe)
            {
                cc.Loaded += DocumentContentControl_Loaded;
            }
            else
            {
                cc.Loaded -= DocumentContentControl_Loaded;
            }
        }

        private void DocumentContentControl_Loaded(object sender, RoutedEventArgs e)
        {
            ContentControl cc = (ContentControl)sender;
            // The parent is the DocumentContent, because AddDocument put this ContentControl in as
            // its Content.
            DocumentContent dc = (DocumentContent)cc.Parent;
            dc.DefaultElement = FindFirstInputElementInTree(cc);
        }

        private IInputElement FindFirstInputElementInTree(ContentControl cc)
        {
            // Object.Equals compares the Tag by value, so a string Tag of DefaultElement set in
            // XAML matches; the first match in Descendants order wins, and null is stored when
            // none exists.
            var descendants = from fe in cc.Descendants<FrameworkElement>().Cast<FrameworkElement>()
                              where Object.Equals(fe.Tag, "DefaultElement")
                              select fe;
            return descendants.FirstOrDefault();
        }

        private void DocumentContent_Closed(object sender, EventArgs e)
        {
            DocumentContent dc = sender as DocumentContent;
            WorkspaceViewModelBase vm = GetEncapsulatedViewModel(dc);
            // RemoveDocument calls Close while this handler is still attached, so closing a
            // removed document also clears these flags.
            vm.IsOpen = false;
            vm.IsActiveDocument = false;
            vm.IsActive = false;
        }

        private void DocumentContent_IsActiveChanged(object sender, EventArgs e)
        {
            DocumentContent dc = sender as DocumentContent;
            WorkspaceViewModelBase vm = GetEncapsulatedViewModel(dc);
            vm.IsActiveDocument = dc.IsActiveDocument;
            // IsActive needs both conditions: a tab that is the active document while focus sits
            // in another pane gives IsActiveDocument true and IsActive false.
            vm.IsActive = dc.IsActiveDocument && dc.IsActiveContent;
        }

        private void DocumentContent_IsVisibleChanged(object sender,
            DependencyPropertyChangedEventArgs e)
        {
            DocumentContent dc = sender as DocumentContent;
            WorkspaceViewModelBase vm = GetEncapsulatedViewModel(dc);
            // The view model's IsDocument follows the tab's visibility.
            vm.IsDocument = (bool)e.NewValue;
        }

        private WorkspaceViewModelBase GetEncapsulatedViewModel(DocumentContent dc)
        {
            ContentControl first = dc.Content as ContentControl;
            WorkspaceViewModelBase vm = first.Content as WorkspaceViewModelBase;
            return vm;
        }

        private void RemoveDocuments(IEnumerable<WorkspaceViewModelBase> viewModels)
        {
            foreach (WorkspaceViewModelBase viewModel in viewModels)
            {
                RemoveDocument(viewModel);
            }
        }

        private void RemoveDocument(WorkspaceViewModelBase viewModel)
        {
            // Matches the tab by the view model it wraps, among the tabs in m_documents.
            DocumentContent dc = GetEncapsulatingDocumentContent(viewModel);
            // The load handler is removed before closing; Close then runs with the Closed handler
            // still attached, and only afterwards are the event handlers, tracking and bindings
            // removed.
            MonitorDocumentLoad(dc, false);
            dc.Close();
            dc.IsActiveDocumentChanged -= DocumentContent_IsActiveChanged;
            dc.IsActiveContentChanged -= DocumentContent_IsActiveChanged;
            dc.IsVisibleChanged -= DocumentContent_IsVisibleChanged;
            dc.Closed -= DocumentContent_Closed;
            m_documents.Remove(dc);
            BindingOperations.ClearBinding(dc, DocumentBehaviors.OpenProperty);
            BindingOperations.ClearBinding(dc, DocumentBehaviors.ActiveProperty);
            BindingOperations.ClearBinding(dc, DocumentBehaviors.DockingManagerProperty);
        }

        internal DocumentCollectionViewModel UnderlyingViewModel
        {
            get
            {
                return DataContext as DocumentCollectionViewModel;
            }
        }

        private DocumentContent GetEncapsulatingDocumentContent(WorkspaceViewModelBase content)
        {
            // The comparison is on object references, so the tab found is the one created for this
            // exact view model instance.
            return m_documents.FirstOrDefault(d => (d.Content as ContentControl).Content == content);
        }

        private List<DocumentContent> m_documents;
    }
}
