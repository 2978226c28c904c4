/*
 * File and help menu item view models exported to MEFedMVVM under fixed names. Each
 * MessageCacheMenuItemViewModel subclass builds its can-execute arbiter in GetArbiter by wrapping
 * the base arbiter in decorators. ExecuteCommand then casts CanExecuteCommandArbiter to the
 * outermost decorator's type to read its Message. Changing the outermost decorator therefore
 * requires changing the matching cast. Import project edits through an undoable transaction; close
 * project and find client act through mediator messages; add filter calls the selected limitable
 * directly. The about item derives from MenuItemViewModelBase and only shows a viewer.
 */
using System.ComponentModel.Composition;
using System.ServiceModel;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.OperationExecutionArbiters;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.MenuItems
{
    /// <summary>
    /// Import project uses a Shared creation policy, unlike the NonShared items below.
    /// </summary>
    [ExportViewModel("DALLETRA.ViewModel.ImportProjectMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class ImportProjectMenuItemViewModel : MessageCacheMenuItemViewModel
    {
        #region CTOR

        /// <summary>
        /// The undoable action adder is imported by the contract name "ProjectUndoableActionAdder".
        /// </summary>
        [ImportingConstructor]
        public ImportProjectMenuItemViewModel([Import("ProjectUndoableActionAdder")] IUndoableActionAdder projectAdder, IPasswordPromptNegationManager promptNegationManager,
            IProjectImporter projectImporter, IMediator mediator, IMostRecentMessageCache cache)
            : base(mediator, cache)
        {
            ArgumentValidator.CheckForNullReference(projectAdder, "projectAdder");
            ArgumentValidator.CheckForNullReference(promptNegationManager, "promptNegationManager");
            ArgumentValidator.CheckForNullReference(projectImporter, "projectImporter");

            Header = TextResources.MenuItem_ImportProject_Name;

            m_projectAdder = projectAdder;
            m_promptNegationManager = promptNegationManager;
            m_projectImporter = projectImporter;
        }

        #endregion

        #region Overrides

        protected override OperationExecutionArbiter GetArbiter(OperationExecutionArbiter baseArbiter)
        {
            IMediator mediator = Mediator;
            IMostRecentMessageCache cache = Cache;
            // Outermost is the active feature group content check, wrapping the
            // project-not-running check; ExecuteCommand's cast relies on this order.
            return new ActiveFeatureGroupContentArbiterDecorator(new ProjectIsNotRunningArbiterDecorator(baseArbiter, mediator, cache), mediator, cache);
        }

        protected override void ExecuteCommand(object parameter)
        {
            // With no active feature group content, nothing is imported.
            FeatureGroupContentViewModel vm = ((ActiveFeatureGroupContentArbiterDecorator)CanExecuteCommandArbiter).Message;
            if (vm != null)
            {
                // The delegate's return value reports whether a project was actually added.
                m_projectAdder.PerformOperationWithinUndoableTransaction(TextResources.UndoableAction_ImportProject, true, delegate
                {
                    bool addedProject = false;
                    // The import runs inside PerformPromptFreeOperation, and its result reaches
                    // the transaction through the captured local.
                    m_promptNegationManager.PerformPromptFreeOperation(
                        delegate { addedProject = m_projectImporter.ImportProject(vm.FeatureGroup); });
                    return addedProject;
                });
            }
        }

        #endregion

        #region Fields

        private IUndoableActionAdder m_projectAdder;
        private IPasswordPromptNegationManager m_promptNegationManager;
        private IProjectImporter m_projectImporter;

        #endregion
    }

    [ExportViewModel("DALLETRA.ViewModel.FindClientMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class FindClientMenuItemViewModel : MessageCacheMenuItemViewModel
    {
        #region CTOR

        [ImportingConstructor]
        public FindClientMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache) 
            : base(mediator, cache)
        {
            Header = TextResources.MenuItem_FindClient_Name;
        }

        #endregion

        #region Overrides

        protected override OperationExecutionArbiter GetArbiter(OperationExecutionArbiter baseArbiter)
        {
            // The predicate passed here accepts a client only when it is an IFeature.
            return new FilterBuilderWithClientArbiterDecorator(baseArbiter, Mediator, Cache, LimitableClientIsFeature);
        }

        private bool LimitableClientIsFeature(object value)
        {
            return value is IFeature;
        }

        protected override void ExecuteCommand(object parameter)
        {
            IFilterBuilder builder = ((FilterBuilderWithClientArbiterDecorator)CanExecuteCommandArbiter).Message;
            if (builder != null)
            {
                // The "as" cast yields null for a client that is not a feature, and that null is
                // still sent.
                IFeature client = builder.LimitableClient as IFeature;
                Mediator.NotifyColleagues<IFeature>("PanAndZoomToObject", client);
            }
        }

        #endregion
    }

    [ExportViewModel("DALLETRA.ViewModel.CloseProjectMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class CloseProjectMenuItemViewModel : MessageCacheMenuItemViewModel
    {
        /// <summary>
        /// Imported by the contract name "DirtyProjectMonitor".
        /// </summary>
        private IDirtyMonitor m_monitor;

        #region CTOR

        [ImportingConstructor]
        public CloseProjectMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache, [Import("DirtyProjectMonitor", typeof(IDirtyMonitor))] IDirtyMonitor monitor) 
            : base(mediator, cache)
        {
            ArgumentValidator.CheckForNullReference(monitor, "monitor");
            m_monitor = monitor;

            Header = TextResources.MenuItem_CloseProject_Name;
        }

        #endregion

        #region Overrides

        protected override OperationExecutionArbiter GetArbiter(OperationExecutionArbiter baseArbiter)
        {
            return new ProjectIsNotRunningArbiterDecorator(baseArbiter, Mediator, Cache);
        }

        protected override void ExecuteCommand(object parameter)
        {
            // If the monitor's CanClose returns false, the project stays open and no message is
            // sent.
            if (m_monitor.CanClose())
            {
               // Closing is expressed as setting the current project to a default-constructed
               // SetCurrentProjectInfo.
               Mediator.NotifyColleagues<SetCurrentProjectInfo>("SetCurrentProject",
                    new SetCurrentProjectInfo());
            }
        }

        #endregion
    }

    [ExportViewModel("DALLETRA.ViewModel.AddFilterMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class AddFilterMenuItemViewModel : MessageCacheMenuItemViewModel
    {
        #region CTOR

        [ImportingConstructor]
        public AddFilterMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache) 
            : base(mediator, cache)
        {
            Header = TextResources.MenuItem_AddFilter_Name;
        }

        #endregion

        #region Overrides

        protected override OperationExecutionArbiter GetArbiter(OperationExecutionArbiter baseArbiter)
        {
            IMediator mediator = Mediator;
            IMostRecentMessageCache cache = Cache;
            // Outermost is the limitable filter check, with CanExecuteWhenFilterIsNull set to
            // true, wrapping the project-not-running check.
            return new LimitableFilterArbiterDecorator(new ProjectIsNotRunningArbiterDecorator(baseArbiter, mediator, cache), mediator, cache)
            {
                CanExecuteWhenFilterIsNull = true
            };
        }

        protected override void ExecuteCommand(object parameter)
        {
            ILimitableService limitable = ((LimitableFilterArbiterDecorator)CanExecuteCommandArbiter).Message;
            // A null service or no selected limitable object means no filter is added.
            LimitableObject limitableObject = limitable == null ? null : limitable.GetSelectedLimitable();
            if (limitableObject != null)
                limitableObject.AddFilter();
        }

        #endregion
    }

    [ExportViewModel("DALLETRA.ViewModel.AboutMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class AboutMenuItemViewModel : MenuItemViewModelBase
    {
        private IHelpAboutViewer m_viewer;

        #region CTOR

        [ImportingConstructor]
        public AboutMenuItemViewModel(IMediator mediator, IHelpAboutViewer viewer) 
            : base(mediator)
        {
            // The viewer is required here, so ExecuteCommand can call Show without a null check.
            ArgumentValidator.CheckForNullReference(viewer, "viewer");
            m_viewer = viewer;
            Header = TextResources.MenuItem_About_Name;
        }

        #endregion

        #region Overrides

        protected override void ExecuteCommand(object parameter)
        {
            m_viewer.Show();
        }

        #endregion
    }
}
