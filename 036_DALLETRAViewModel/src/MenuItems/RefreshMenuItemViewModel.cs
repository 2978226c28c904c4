/*
 * Menu command that refreshes the current project's graph and geometry. Its enablement arbiter is
 * wrapped in a ProjectIsNotRunningArbiterDecorator, and that decorator's message supplies the
 * project when the command runs. After the user confirms a warning that the step can't be undone,
 * the refresh runs inside an undoable transaction. Colleagues are then told through the mediator
 * to refresh and to update the property grid.
 */
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.OperationExecutionArbiters;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;

using System.ComponentModel.Composition;
using System.Windows;

namespace DALLETRA.ViewModel.MenuItems
{
    [ExportViewModel("DALLETRA.ViewModel.RefreshMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class RefreshMenuItemViewModel : MessageCacheMenuItemViewModel
    {
        [ImportingConstructor]
        public RefreshMenuItemViewModel(
            IMediator mediator,
            IMostRecentMessageCache cache,
            IMessageBoxHelper helper,
            [Import("ProjectUndoRedo", typeof(IUndoRedo))]
            IUndoRedo undoRedo,
            [Import("ProjectUndoableActionAdder", typeof(IUndoableActionAdder))]
            IUndoableActionAdder adder,
            IRefreshService refreshService)
            : base(mediator, cache)
        {
            ArgumentValidator.CheckForNullReference(helper, "helper");
            ArgumentValidator.CheckForNullReference(undoRedo, "undoRedo");
            ArgumentValidator.CheckForNullReference(adder, "adder");
            ArgumentValidator.CheckForNullReference(refreshService, "refreshService");

            m_helper = helper;
            m_undoRedo = undoRedo;
            m_adder = adder;
            m_refreshService = refreshService;

            this.Header = TextResources.MenuItem_Refresh_Name;
        }

        protected override OperationExecutionArbiter GetArbiter(OperationExecutionArbiter baseArbiter)
        {
            return new ProjectIsNotRunningArbiterDecorator(baseArbiter, Mediator, this.Cache);
        }

        protected override void ExecuteCommand(object parameter)
        {
            var arbiter = (this.CanExecuteCommandArbiter as ProjectIsNotRunningArbiterDecorator);
            var message = arbiter.Message;
            // If there is no message, or the message has no project, nothing happens and no
            // warning is shown.
            var project = message == null ? null : message.Project;

            // The && operator stops at the first false value, so the warning is shown only once a
            // project is known.
            if (project != null && DisplayWarning())
            {
                m_adder.PerformOperationWithinUndoableTransaction(
                    null,
                    false,
                    () =>
                    {
                        m_refreshService
                            .Refresh(project, RefreshStrategy.GraphAndGeometry);

                        return true;
                    });

                // These notifications are sent only after the transaction call has returned.
                Mediator.NotifyColleagues<object>("RefreshRequested", null);

                Mediator.NotifyColleagues<object>(
                    "RefreshPropertyGrid",
                    WorkspaceOwners.Application);

                // ProjectRefreshed is sent only when both the undo stack and the redo stack are
                // empty after the refresh.
                if (m_undoRedo.UndoStack.Count == 0 && m_undoRedo.RedoStack.Count == 0)
                {
                    Mediator.NotifyColleagues<object>("ProjectRefreshed", null);
                }
            }
        }

        private bool DisplayWarning()
        {
            string messageBoxTitle = TextResources.UIApplicationName;

            string messageBoxText = TextResources.MessageBox_Text_OperationNotUndoable;

            MessageBoxResult result = MessageBoxResult.None;

            // The callback records the chosen button. Any answer other than Yes makes this return
            // false, and so does a callback that hasn't run by the time Show returns, which leaves
            // result at None.
            m_helper.Show("MessageBox_Question_YesNoCancel", messageBoxTitle, messageBoxText, r => result = r);

            return (result == MessageBoxResult.Yes);
        }

        readonly IMessageBoxHelper m_helper;
        readonly IUndoRedo m_undoRedo;
        readonly IUndoableActionAdder m_adder;
        readonly IRefreshService m_refreshService;
    }
}
