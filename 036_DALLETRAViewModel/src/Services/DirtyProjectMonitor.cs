/*
 * Tracks whether the current project has unsaved changes and lets a caller ask before closing.
 * Dirty is recomputed as the OR of sticky flags set by mediator messages (breakpoints, settings,
 * passwords, refresh, project type change) and of whether the undo stack's next action differs
 * from the one recorded at the last save. Saving or switching project resets the flags. The stored
 * state and the change event live in a DirtyHandler, which also receives Save as its callback.
 * OnDiscarding undoes the message and event subscriptions.
 */
using System;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.MvvmCore;
using MEFedMVVM.ViewModelLocator;
using System.ComponentModel.Composition;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Common;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Extensions;

namespace DALLETRA.ViewModel.Services
{
  [ExportService(ServiceType.Both, "DirtyProjectMonitor", typeof (IDirtyMonitor))]
  [PartCreationPolicy(CreationPolicy.Shared)]
  internal sealed class DirtyProjectMonitor : Discardable, IDirtyMonitor
  {
    private IMediator m_mediator;
    private IUndoRedo m_undoRedo;
    private IMessageBoxHelper m_helper;
    private IWorkspaceResolver m_resolver;
    private IProjectStore m_store;
    private IDirectoryCoordinator m_coordinator;

    // The dirty state handler.
    private DirtyHandler m_dirtyHandler;

    // The information regarding the currently loaded project.
    private IProject m_currentProject;
    /// <summary>
    /// Set only when a non-null project arrives with the ChangedProjectType justification, and
    /// cleared by a save.
    /// </summary>
    private bool m_projectTypeChanged;
    /// <summary>
    /// This flag and the three after it stay true until the project is saved or replaced; undoing
    /// does not clear them.
    /// </summary>
    private bool m_breakpointStatusIsDirty;
    private bool m_projectSettingsAreDirty;
    private bool m_passwordsChanged;
    private bool m_refreshed;

    /// <summary>
    /// Used to determine when a project has returned to a pre-existing undo state
    /// i.e., when it becomes un-dirty again.
    /// </summary>
    private IUndoableAction m_savePointUndoableAction;

    [ImportingConstructor]
    public DirtyProjectMonitor(IMediator mediator, 
                               [Import("ProjectUndoRedo", typeof(IUndoRedo))]
                               IUndoRedo undoRedo,
                               IMessageBoxHelper helper,
                               IWorkspaceResolver resolver,
                               IProjectStore store,
                               IDirectoryCoordinator coordinator)
    {
      ArgumentValidator.CheckForNullReference(mediator, "mediator");
      ArgumentValidator.CheckForNullReference(undoRedo, "undoRedo");
      ArgumentValidator.CheckForNullReference(helper, "helper");
      ArgumentValidator.CheckForNullReference(resolver, "resolver");
      ArgumentValidator.CheckForNullReference(store, "store");
      ArgumentValidator.CheckForNullReference(coordinator, "coordinator");

      m_mediator = mediator;
      m_undoRedo = undoRedo;
      m_helper = helper;
      m_resolver = resolver;
      m_store = store;
      m_coordinator = coordinator;

      // Set up to receive all relevant messages.
      mediator.RegisterHandler("SetCurrentProject", new Action<SetCurrentProjectInfo>(this.SetCurrentProject));
      mediator.RegisterHandler("ProjectSaved", new Action<IProject>(this.ProcessSavedProject));
      mediator.RegisterHandler("BreakpointSet", new Action<IInterruptible>(this.SetDirtyBreakpointStatus));
      mediator.RegisterHandler("BreakpointBehaviourChanged", new Action<IInterruptible>(this.SetDirtyBreakpointStatus));
      mediator.RegisterHandler("BreakpointCleared", new Action<IInterruptible>(this.SetDirtyBreakpointStatus));
      mediator.RegisterHandler("ProjectSettingsUpdated", new Action<ProjectSettingsViewModel>(this.ProjectSettingsUpdated));
      mediator.RegisterHandler("PasswordSet", new Action<IPasswordCoordinator>(this.PasswordSet));
      mediator.RegisterHandler("ProjectRefreshed", new Action<object>(this.ProjectRefreshed));

      // Watch for changes in the "next undo action" so as to recognize
      // when a user causes the current project to return to a "savepoint" state.

      undoRedo.NextUndoActionChanged += new EventHandler(this.UndoRedo_NextUndoActionChanged);

      // Set up the dirty event handling and the messaging.
      m_dirtyHandler = new DirtyHandler(helper, this.Save);
    }

    /// <summary>
    /// Resets state for a new or null project. All flags are cleared and the save point becomes
    /// null, so the project is clean only while the undo stack's next action is null.
    /// </summary>
    private void SetCurrentProject(SetCurrentProjectInfo info)
    {
      m_currentProject = SetCurrentProjectInfo.GetProject(info);
      m_projectTypeChanged = (m_currentProject != null && info.Justification == ProjectJustification.ChangedProjectType);
      m_savePointUndoableAction = null;
      m_breakpointStatusIsDirty = false;
      m_projectSettingsAreDirty = false;
      m_passwordsChanged = false;
      m_refreshed = false;
      this.UpdateIsDirty();
    }

    private void ProcessSavedProject(IProject project)
    {
      // Ignored unless the saved project is the same reference as the current one.
      if (m_currentProject == project)
      {
        m_projectTypeChanged = false;
        // Recording the next undo action as the save point lets undo return the project to clean.
        // Example: saved at X, an edit makes the next action Y (dirty), and undoing brings it back
        // to X (clean), unless a flag was set meanwhile.
        m_savePointUndoableAction = m_undoRedo.NextUndoAction;
        m_breakpointStatusIsDirty = false;
        m_projectSettingsAreDirty = false;
        m_passwordsChanged = false;
        m_refreshed = false;
        // Direct assignment gives the same result UpdateIsDirty would, since every flag is now
        // false and the save point equals the next undo action.
        this.IsDirty = false;
      }
    }

    private void SetDirtyBreakpointStatus(IInterruptible interruptible)
    {
      m_breakpointStatusIsDirty = true;
      this.UpdateIsDirty();      
    }

    private void ProjectSettingsUpdated(ProjectSettingsViewModel viewModel)
    {
      // Settings updates are ignored when there is no project or while the view model reports
      // Configuring.
      if (m_currentProject != null && !viewModel.Configuring)
      {
        m_projectSettingsAreDirty = true;
        this.UpdateIsDirty();
      }
    }

    private void PasswordSet(IPasswordCoordinator pc)
    {
      m_passwordsChanged = true;
      this.UpdateIsDirty();
    }

    private void ProjectRefreshed(object obj)
    {
      m_refreshed = true;
      this.UpdateIsDirty();
    }

    private void UndoRedo_NextUndoActionChanged(object sender, EventArgs e)
    {
      this.UpdateIsDirty();
    }

    /// <summary>
    /// Called any time the most recently projected undoable action changes OR
    /// the most recently saved undoable action is updated.
    /// </summary>
    private void UpdateIsDirty()
    {
      // Any one term makes the project dirty. Only the undo comparison can turn back to false
      // without a save or a project switch.
      this.IsDirty = m_projectTypeChanged || 
                     m_undoRedo.NextUndoAction != m_savePointUndoableAction || 
                     m_breakpointStatusIsDirty ||
                     m_projectSettingsAreDirty ||
                     m_passwordsChanged || 
                     m_refreshed;
    }

    public bool IsDirty
    {
      // The value is stored in the DirtyHandler, which owns it together with the change event
      // below.
      get { return m_dirtyHandler.IsDirty; }
      private set { m_dirtyHandler.IsDirty = value; }
    }
    
    /// <summary>
    /// This event fires when <see cref="IsDirty"/> changes state.
    /// </summary>
    public event EventHandler<Events.EventArgs<bool>> IsDirtyChanged
    {
      // Subscribers attach directly to the handler's event rather than to this class.
      add { m_dirtyHandler.IsDirtyChanged += value; }
      remove { m_dirtyHandler.IsDirtyChanged -= value; }
    }

    public bool CanClose()
    {
      IProject project = m_currentProject;
      // With no project, closing is allowed without asking. Otherwise the handler decides, using
      // the project's title.
      if (project == null) return true;
      string title = project.GetTitle(m_coordinator);
      return m_dirtyHandler.CanClose(title);
    }

    /// <summary>
    /// This is the save callback handed to the DirtyHandler in the constructor. It saves the
    /// current project into the workspace resolved for it and returns the store's result.
    /// </summary>
    private bool Save()
    {
      var ws = m_resolver.GetWorkspace(m_currentProject);
      return m_store.Save(m_currentProject, ws);
    }

    protected override void OnDiscarding()
    {
      m_mediator.UnregisterHandler("SetCurrentProject", new Action<SetCurrentProjectInfo>(this.SetCurrentProject));
      m_mediator.UnregisterHandler("ProjectSaved", new Action<IProject>(this.ProcessSavedProject));
      m_mediator.UnregisterHandler("BreakpointSet", new Action<IInterruptible>(this.SetDirtyBreakpointStatus));
      m_mediator.UnregisterHandler("BreakpointBehaviourChanged", new Action<IInterruptible>(this.SetDirtyBreakpointStatus));
      m_mediator.UnregisterHandler("BreakpointCleared", new Action<IInterruptible>(this.SetDirtyBreakpointStatus));
      m_mediator.UnregisterHandler("ProjectSettingsUpdated", new Action<ProjectSettingsViewModel>(this.ProjectSettingsUpdated));
      m_mediator.UnregisterHandler("PasswordSet", new Action<IPasswordCoordinator>(this.PasswordSet));
      m_mediator.UnregisterHandler("ProjectRefreshed", new Action<object>(this.ProjectRefreshed));
      
      // Removes the subscription made in the constructor, so the undo/redo service no longer calls
      // into this instance.
      m_undoRedo.NextUndoActionChanged -= new EventHandler(this.UndoRedo_NextUndoActionChanged);
    }
  }
}
