/*
 * Base view model for a workspace pane or document that keeps its open, active, document and
 * floating state and reports changes to other view models through mediator messages. When it
 * becomes active it publishes itself as the property-grid selection source and publishes its
 * undo/redo service, each tagged with Owner so listeners can tell which owner's workspace sent it.
 * Subclasses supply the data through GetSelectedObjects and GetActiveUndoRedoService. Show opens
 * and activates the workspace, and discarding clears the active-document, active and open flags in
 * that order.
 */
using System.ComponentModel.Composition;
using System.Windows.Input;
using Cinch;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel
{
    public class WorkspaceViewModelBase : ListeningDiscardableViewModel, ISelectedObjectsProvider
    {
        string m_title;
        /// <summary>
        /// With AllowDefault set, MEF leaves this property null when no export matches the contract
        /// name, so callers must handle null.
        /// </summary>
        [Import("TypeBrowserScreeningBehaviorMonitor", AllowDefault = true)]
        public IScreeningBehaviorMonitor TypeBrowserScreeningBehaviorMonitor { get; set; }

        protected WorkspaceViewModelBase(IMediator mediator) : base(mediator)
        {
            // Owner goes out with the property-grid and undo/redo messages; subclasses may set a
            // different owner.
            Owner = WorkspaceOwners.Application;
            // The close command does nothing itself; the editor closes the document when it
            // completes.
            CloseCommand = new SimpleCommand<object, object>(o => { });
            IsWindowListParticipant = true;
        }

        public string Title
        {
            get { return m_title; }
            set { SetProperty(ref m_title, value, () => Title); }
        }

        bool m_isOpen;
        public virtual bool IsOpen
        {
            get { return m_isOpen; }
            set { SetProperty(ref m_isOpen, value, () => IsOpen); }
        }

        bool m_isActive;
        public virtual bool IsActive
        {
            get { return m_isActive; }
            set
            {
                // The follow-up work runs only when SetProperty reports a change. On deactivation
                // both helpers return early, so only the command requery runs.
                if (SetProperty(ref m_isActive, value, () => IsActive))
                {
                    UpdatePropertyGrid();
                    SetActiveUndoRedoService();
                    // This asks WPF to re-evaluate CanExecute, so commands pick up the undo/redo
                    // service just published.
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        bool m_isActiveDocument;
        public virtual bool IsActiveDocument
        {
            get { return m_isActiveDocument; }
            set
            {
                if (SetProperty(ref m_isActiveDocument, value, () => IsActiveDocument))
                {
                    // The message carries this instance so listeners can see which workspace
                    // changed.
                    Mediator.NotifyColleagues("IsActiveDocumentChanged", this);
                }
            }
        }

        public bool IsWindowListParticipant { get; set; }

        bool m_isDocument;
        public bool IsDocument
        {
            get { return m_isDocument; }
            set
            {
                if (SetProperty(ref m_isDocument, value, () => IsDocument))
                {
                    Mediator.NotifyColleagues("IsDocumentChanged", this);
                }
            }
        }

        bool m_isFloating;
        public bool IsFloating
        {
            get { return m_isFloating; }
            set
            {
                if (SetProperty(ref m_isFloating, value, () => IsFloating))
                {
                    Mediator.NotifyColleagues("IsFloatingChanged", this);
                }
            }
        }

        public object Owner { get; set; }

        protected virtual void UpdatePropertyGrid()
        {
            // An inactive workspace sends nothing, so deactivating never clears the grid; the next
            // workspace to activate replaces the selection.
            if (!IsActive)
            {
                return;
            }
            // Data is this object, so listeners can call GetSelectedObjects later to read the
            // current selection.
            WorkspaceOwnerInfo<ISelectedObjectsProvider> selectedObjectsProviderInfo = new WorkspaceOwnerInfo<ISelectedObjectsProvider>() { Owner = Owner, Data = this };
            Mediator.NotifyColleagues("PropertyGridSelectionChanged", selectedObjectsProviderInfo);
        }

        public virtual object[] GetSelectedObjects()
        {
            // The base returns null, which stands for no selected objects until a subclass
            // overrides this.
            return null;
        }

        protected virtual void SetActiveUndoRedoService()
        {
            if (IsActive)
            {
                // Unless overridden this returns null, so the message still goes out but carries a
                // null service.
                IUndoRedo undoRedoService = GetActiveUndoRedoService();
                WorkspaceOwnerInfo<IUndoRedo> undoRedoServiceInfo = new WorkspaceOwnerInfo<IUndoRedo>() { Owner = Owner, Data = undoRedoService};
                Mediator.NotifyColleagues("SetActiveUndoRedoService", undoRedoServiceInfo);
            }
        }

        protected virtual IUndoRedo GetActiveUndoRedoService()
        {
            return null;
        }

        #region Show
        protected void Show(object param)
        {
            Show();
        }

        public void Show()
        {
            // IsOpen is set first so that IsActive copies true, which then sends the grid and
            // undo/redo messages.
            IsOpen = true;
            IsActive = IsOpen; // Although only the IsActiveDocument should be responsible for getting the PropertyGrid Selection
        }
        #endregion Show

        #region ShowToolbars
        protected void ShowToolbars(params string[] toolbarKeys)
        {
            foreach (string toolbarKey in toolbarKeys)
            {
                // Each key gets its own message; an empty argument list sends nothing.
                Mediator.NotifyColleagues("SetToolbarVisibility", new ToolbarVisibility { IsVisible = true, ToolbarKey = toolbarKey});
            }
        }
        #endregion ShowToolbars

        #region Close Command
        public ICommand CloseCommand { get; private set; }
        public void Close()
        {
            // This runs whatever CloseCommand holds, which in this class is the no-op command from
            // the constructor.
            CloseCommand.Execute(null);
        }
        #endregion Close Command

        #region OnDiscarding
        protected override void OnDiscarding()
        {
            // Clearing IsActiveDocument first sends IsActiveDocumentChanged before the active and
            // open flags drop.
            base.OnDiscarding();
            IsActiveDocument = false;
            IsActive = false;
            IsOpen = false;
        }
        #endregion OnDiscarding
    }

}
