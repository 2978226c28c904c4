/*
 * Presents the current project as a tree in an explorer workspace and lets the user select and
 * delete its nodes. Mediator messages drive it: SetCurrentProject replaces the single root node,
 * while ProjectRunning and TypeBrowserScreeningRequired set flags that block deletion. Selection
 * arrives through SelectedItemChangedCommand, which stores the node and then refreshes the
 * property grid from GetSelectedObjects. The Delete binding in BindingCollection hands the
 * selected node the project-level undoable action adder, and that same adder supplies this
 * workspace's undo/redo service.
 */
namespace DALLETRA.ViewModel
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Windows.Input;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.Common;
    using DALLETRA.MvvmCore;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.Resources;
    using DALLETRA.TransformFramework.Server;
    using DALLETRA.ViewModel.Properties;
    using DALLETRA.ViewModel.Reference;
    using DALLETRA.ViewModel.Services.Contracts;

    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.ExplorerViewModel")]
    internal sealed class ExplorerViewModel : WorkspaceViewModelBase
    {
        /// <summary>
        /// Wraps the creation of the root node and is also passed on to that node.
        /// </summary>
        private IPasswordPromptNegationManager m_manager;
        private INameChanger m_nameChanger;
        private IUndoableActionAdder m_adder;
        private IMessageBoxHelper m_helper;

        /// <summary>
        /// Both flags are set only by mediator messages, and while either is true the Delete
        /// command stays disabled.
        /// </summary>
        private bool m_projectIsRunning;
        private bool m_typeBrowserIsOpen;

        private ObservableCollection<ExplorerNodeViewModel> m_rootNodes = new ObservableCollection<ExplorerNodeViewModel>();

        /// <summary>
        /// MEF supplies the adder by the contract name ProjectUndoableActionAdder, so deletions and
        /// GetActiveUndoRedoService use one adder. The mediator is not checked here and goes
        /// straight to the base class.
        /// </summary>
        [ImportingConstructor]
        public ExplorerViewModel(IPasswordPromptNegationManager manager, INameChanger nameChanger, [Import("ProjectUndoableActionAdder", typeof(IUndoableActionAdder))]IUndoableActionAdder adder, IMediator mediator, IMessageBoxHelper helper)
            : base(mediator)
        {
            ArgumentValidator.CheckForNullReference(manager, "manager");
            ArgumentValidator.CheckForNullReference(nameChanger, "nameChanger");
            ArgumentValidator.CheckForNullReference(adder, "adder");
            ArgumentValidator.CheckForNullReference(helper, "helper");

            m_manager = manager;
            m_nameChanger = nameChanger;
            m_adder = adder;
            m_helper = helper;

            this.Title = TextResources.Title_Explorer;
            this.SelectedItemChangedCommand = new Cinch.SimpleCommand<object, Cinch.EventToCommandArgs>(this.SetSelectedItemAndUpdatePropertyGrid);

            this.CreateBindingCollection();
        }

        public CommandBindingCollection BindingCollection
        {
            get;
            private set;
        }

        private void CreateBindingCollection()
        {
            var collection = new CommandBindingCollection();

            // Routed Delete runs only when CanDeleteSelectedItem allows it, so DeleteSelectedItem
            // can assume a node is selected.
            collection.Add(new CommandBinding(ApplicationCommands.Delete, this.DeleteSelectedItem, this.CanDeleteSelectedItem));

            this.BindingCollection = collection;
        }

        private void CanDeleteSelectedItem(object sender, CanExecuteRoutedEventArgs args)
        {
            var selectedItem = this.SelectedItem;
            // Deletion is refused while the project runs, while the type browser is open, when
            // nothing is selected, or when the node itself forbids it.
            args.CanExecute = (!m_projectIsRunning && !m_typeBrowserIsOpen && selectedItem != null && selectedItem.CanDelete);
        }

        private void DeleteSelectedItem(object sender, ExecutedRoutedEventArgs args)
        {
            this.SelectedItem.PerformDeletionOnModel(m_adder);
        }

        protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
        {
            base.AcquireMediatorMessageHandlerInfo(registrar);

            // ShowExplorer goes to the inherited Show. The other three messages replace the tree
            // or set the flags that block deletion.
            registrar.Add<object>("ShowExplorer", this.Show);
            registrar.Add<SetCurrentProjectInfo>("SetCurrentProject", this.SetCurrentProject);
            registrar.Add<bool>("ProjectRunning", this.SetProjectIsRunning);
            registrar.Add<bool>("TypeBrowserScreeningRequired", this.SetTypeBrowserIsOpen);
        }

        private void SetCurrentProject(SetCurrentProjectInfo info)
        {
            var project = SetCurrentProjectInfo.GetProject(info);

            // The old root is discarded before the collection is cleared, because RootProjectNode
            // reads it from the collection. In the reverse order the old node would never be
            // discarded. A null project leaves the tree empty.
            this.DiscardRootNode();
            m_rootNodes.Clear();

            if (project != null)
            {
                // The root node is created and added inside the manager's prompt-free operation,
                // and it starts expanded.
                m_manager.PerformPromptFreeOperation(() =>
                {
                    ExplorerProjectNodeViewModel node = new ExplorerProjectNodeViewModel(project, null, m_nameChanger, base.Mediator, m_helper, m_manager);
                    node.IsExpanded = true;
                    m_rootNodes.Add(node);
                }
                );
            }
        }

        private void SetProjectIsRunning(bool isRunning)
        {
            m_projectIsRunning = isRunning;
        }

        private void SetTypeBrowserIsOpen(bool isOpen)
        {
            m_typeBrowserIsOpen = isOpen;
        }

        private void DiscardRootNode()
        {
            // Only the first node needs discarding, since SetCurrentProject never leaves more than
            // one in the collection.
            var root = this.RootProjectNode;
            if (root != null)
                root.Discard();
        }

        internal ExplorerNodeViewModel RootProjectNode
        {
            get
            {
                return m_rootNodes.FirstOrDefault();
            }
        }

        public ICollectionView RootNodes
        {
            get
            {
                // WPF returns the same default view for the same collection, so the tree's view
                // stays tied to m_rootNodes across Clear and Add.
                return System.Windows.Data.CollectionViewSource.GetDefaultView(m_rootNodes);
            }
        }

        public ICommand SelectedItemChangedCommand
        {
            get;
            private set;
        }

        private void SetSelectedItemAndUpdatePropertyGrid(Cinch.EventToCommandArgs args)
        {
            // A parameter that is not an ExplorerNodeViewModel sets the selection to null instead
            // of throwing.
            this.SelectedItem = args.CommandParameter as ExplorerNodeViewModel;
            this.UpdatePropertyGrid();
        }

        public override object[] GetSelectedObjects()
        {
            // Casting to object makes the null test a plain reference check. With no selection, or
            // a node without a model, the result is null rather than an empty array.
            object model = (object)this.SelectedItem == null ? null : this.SelectedItem.Model;
            if (model != null)
                return new object[] { model };

            return null;
        }

        protected override Services.Contracts.IUndoRedo GetActiveUndoRedoService()
        {
            // Undo and redo for this workspace use the same adder that deletions receive.
            return m_adder.UndoRedo;
        }

        public ExplorerNodeViewModel SelectedItem
        {
            get;
            private set;
        }
    }
}
