/*
 * Holds the current project's settings (startup data and a visual-feedback flag) and computes a
 * project signature in the background. Mediator messages drive it: "SetCurrentProject" loads
 * settings through Configure, "AcquireWorkspace" writes them back into a WorkspaceInfo, and
 * "RefreshRequested" recomputes the signature while the view is the active document. Every
 * effective settings change is broadcast as "ProjectSettingsUpdated" with this instance as
 * payload. The signature is computed off the UI thread and posted back through the Dispatcher
 * captured when the calculation starts. RecalculatingSignature blocks further recalculations and
 * disables the copy-to-clipboard command until that result arrives.
 */
namespace DALLETRA.ViewModel
{
    using DALLETRA.Common;
    using DALLETRA.MvvmCore;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.Resources;
    using DALLETRA.Serialization;
    using DALLETRA.TransformFramework;
    using DALLETRA.TransformFramework.Features.Utilities;
    using DALLETRA.TransformFramework.Server;
    using DALLETRA.ViewModel.Reference;
    using DALLETRA.ViewModel.Services.Contracts;
    using DALLETRA.ViewModel.Workspace;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;

    public sealed class ProjectSettingsViewModel : WorkspaceViewModelBase
    {
        private IWorkspaceResolver m_resolver;
        private IProject m_project;
        private CommaSeparableString m_startupData;
        private bool m_startupDataAllowed;
        private bool m_enableVisualFeedback;
        /// <summary>
        /// True from the start of a signature calculation until its result is posted back. While it
        /// is set, RecalculateSignature starts nothing new and the copy command is disabled.
        /// </summary>
        private bool m_recalculatingSignature;
        private ISignatureProvider m_sp = new SignatureProvider();
        private string m_signature;

        /// <summary>
        /// Guards only the test-and-set of RecalculatingSignature in RecalculateSignature, so two
        /// callers cannot both start a calculation.
        /// </summary>
        private object m_lockObj = new object();

        [ImportingConstructor]
        public ProjectSettingsViewModel(IWorkspaceResolver resolver, IMediator mediator)
            : base(mediator)
        {
            ArgumentValidator.CheckForNullReference(resolver, "resolver");
            this.m_resolver = resolver;
            this.Title = TextResources.Title_ProjectSettings;
            this.CopyToClipboardCommand = new RelayCommand(this.ExecuteCopyToClipboardCommand, this.CanExecuteCopyToClipboardCommand);
            // Broadcasts the initial state once, before any project has been configured.
            this.AnnounceUpdatedSettings();
        }

        protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
        {
            base.AcquireMediatorMessageHandlerInfo(registrar);
            registrar.Add<SetCurrentProjectInfo>("SetCurrentProject", this.Configure);
            registrar.Add<WorkspaceInfo>("AcquireWorkspace", this.AddWorkspaceProperties);
            registrar.Add<object>("RefreshRequested", this.RecalculateSignatureIfNecessary);
        }

        private void Configure(SetCurrentProjectInfo info)
        {
            IProject project = SetCurrentProjectInfo.GetProject(info);
            this.m_project = project;
            // A null project closes this workspace instead of loading settings.
            if (project == null)
            {
                base.IsOpen = false;
            }
            else
            {
                // Stays set while loading, so handlers of the "ProjectSettingsUpdated" broadcasts
                // fired by each setter below can tell them from user edits. The finally block
                // clears it even if loading throws.
                this.Configuring = true;
                try
                {
                    IPlug entryPoint = project.EntryPoint;
                    // Startup data is allowed only when the project has an entry point with a
                    // non-null DataType.
                    if (entryPoint == null)
                    {
                        this.StartupDataAllowed = false;
                    }
                    else
                    {
                        this.StartupDataAllowed = entryPoint.DataType != null;
                    }
                    // Restores settings saved for this project. When none exist, startup data is
                    // cleared and visual feedback is turned off, so values from the previous
                    // project do not carry over.
                    ProjectSettingsWorkspaceProperties workspaceProperties = this.m_resolver.GetWorkspaceProperties<ProjectSettingsWorkspaceProperties>(project);
                    if (workspaceProperties != null)
                    {
                        this.StartupData = workspaceProperties.StartupData;
                        this.EnableVisualFeedback = workspaceProperties.EnableVisualFeedback;
                    }
                    else
                    {
                        this.StartupData = null;
                        this.EnableVisualFeedback = false;
                    }
                    // The signature is recalculated for every newly configured project, whether or
                    // not this view is active.
                    this.RecalculateSignature();
                }
                finally
                {
                    this.Configuring = false;
                }
            }
        }

        public bool Configuring { get; private set; }

        public CommaSeparableString StartupData
        {
            get
            {
                // The stored value is kept while startup data is disallowed and becomes visible
                // again once StartupDataAllowed turns true.
                if (this.StartupDataAllowed)
                {
                    return this.m_startupData;
                }
                return CommaSeparableString.Empty;
            }
            set
            {
                // SetProperty returns true only when the value changed, so an unchanged assignment
                // broadcasts nothing.
                if (base.SetProperty<CommaSeparableString>(ref this.m_startupData, value, () => this.StartupData))
                {
                    this.AnnounceUpdatedSettings();
                }
            }
        }

        public bool StartupDataAllowed
        {
            get
            {
                return this.m_startupDataAllowed;
            }
            private set
            {
                if (base.SetProperty<bool>(ref this.m_startupDataAllowed, value, () => this.StartupDataAllowed))
                {
                    // The StartupData getter depends on this flag, so its change notification is
                    // raised too.
                    this.OnPropertyChanged<CommaSeparableString>(() => this.StartupData);
                    this.AnnounceUpdatedSettings();
                }
            }
        }

        public bool EnableVisualFeedback
        {
            get
            {
                return this.m_enableVisualFeedback;
            }
            set
            {
                if (base.SetProperty<bool>(ref this.m_enableVisualFeedback, value, () => this.EnableVisualFeedback))
                {
                    this.AnnounceUpdatedSettings();
                }
            }
        }

        private void AnnounceUpdatedSettings()
        {
            base.Mediator.NotifyColleagues<ProjectSettingsViewModel>("ProjectSettingsUpdated", this);
        }

        /// <summary>
        /// Answers "AcquireWorkspace" by adding a ProjectSettingsWorkspaceProperties for the
        /// current project, but only if one of the workspace's feature groups is the project or an
        /// ancestor of it. The break limits this to one item even when several groups match.
        /// StartupData is read through its getter, so Empty is saved while startup data is
        /// disallowed.
        /// </summary>
        private void AddWorkspaceProperties(WorkspaceInfo wi)
        {
            IProject project = this.m_project;
            if (project != null)
            {
                IEnumerable<IFeatureGroup> enumerable = wi.Features.OfType<IFeatureGroup>();
                foreach (IFeatureGroup group in enumerable)
                {
                    if (project.IsOrIsDescendantOf(group))
                    {
                        ProjectSettingsWorkspaceProperties item = new ProjectSettingsWorkspaceProperties(project);
                        item.StartupData = this.StartupData;
                        item.EnableVisualFeedback = this.EnableVisualFeedback;
                        wi.Add(item);
                        break;
                    }
                }
            }
        }

        public override bool IsActiveDocument
        {
            get
            {
                return base.IsActiveDocument;
            }
            set
            {
                // Recalculates only on a transition from inactive to active, not when an already
                // active document is set active again.
                bool isActiveDocument = base.IsActiveDocument;
                base.IsActiveDocument = value;
                if (value && !isActiveDocument)
                {
                    this.RecalculateSignature();
                }
            }
        }

        /// <summary>
        /// Refresh requests are ignored while the view is inactive; becoming active recalculates
        /// anyway.
        /// </summary>
        private void RecalculateSignatureIfNecessary(object param)
        {
            if (this.IsActiveDocument)
            {
                this.RecalculateSignature();
            }
        }

        /// <summary>
        /// Starts a background signature calculation unless one is already running. The flag is set
        /// under the lock and cleared only on the dispatcher thread after the result is stored.
        /// Requests that arrive in between are dropped, not queued.
        /// </summary>
        private void RecalculateSignature()
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.m_lockObj, ref lockTaken);
                if (!this.RecalculatingSignature)
                {
                    this.RecalculatingSignature = true;
                    // Makes the copy command re-evaluate CanExecute, which returns false while
                    // calculating.
                    CommandManager.InvalidateRequerySuggested();
                    // Captured on the calling thread so that the result and the flag reset are
                    // applied back on that thread.
                    Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
                    IProject project = this.m_project;
                    Action action = null;
                    action = delegate
                    {
                        // Runs on a thread-pool thread through the delegate's BeginInvoke;
                        // the project is captured beforehand, so clearing m_project does not affect it.
                        string sig = null;
                        try
                        {
                            sig = project.GetSignature<ISignatureProvider>(this.m_sp);
                        }
                        catch (Exception)
                        {
                            sig = null;
                        }
                        dispatcher.BeginInvoke(new Action(delegate
                        {
                            this.RecalculatingSignature = false;
                            this.Signature = sig;
                            CommandManager.InvalidateRequerySuggested();
                        }), new object[0]);
                    };
                    action.BeginInvoke(delegate(IAsyncResult i)
                    {
                        // EndInvoke completes the asynchronous call and rethrows any exception
                        // from the worker here. If GetSignature throws, the signature is cleared
                        // and RecalculatingSignature is still reset.
                        action.EndInvoke(i);
                    }, action);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.m_lockObj);
                }
            }
        }

        public bool RecalculatingSignature
        {
            get
            {
                return this.m_recalculatingSignature;
            }
            private set
            {
                base.SetProperty<bool>(ref this.m_recalculatingSignature, value, () => this.RecalculatingSignature);
            }
        }

        public string Signature
        {
            get
            {
                return this.m_signature;
            }
            private set
            {
                base.SetProperty<string>(ref this.m_signature, value, () => this.Signature);
            }
        }

        public ICommand CopyToClipboardCommand { get; private set; }

        /// <summary>
        /// Copying needs a finished calculation with a non-null result. A failed calculation leaves
        /// Signature null and keeps the command disabled.
        /// </summary>
        private bool CanExecuteCopyToClipboardCommand(object param)
        {
            return (!this.RecalculatingSignature && (this.Signature != null));
        }

        private void ExecuteCopyToClipboardCommand(object param)
        {
            Clipboard.SetData(DataFormats.Text, this.Signature);
        }
    }
}
