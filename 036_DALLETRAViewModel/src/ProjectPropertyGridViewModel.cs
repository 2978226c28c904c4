/*
 * Edits a project's properties in a property grid and blocks edits while the project runs. The
 * running state comes only from the "ProjectRunning" mediator message, which is registered
 * alongside the base handlers. While that flag is set, each property change is cancelled with an
 * information message. The base class's own cancellation message is suppressed at the same time.
 */
using System.ComponentModel.Composition;
using Cinch;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeEditor.Wpf;
using DALLETRA.ViewModel.Services.Contracts;
using PropertyTools.Wpf;

namespace DALLETRA.ViewModel
{
    [ExportViewModel("DALLETRA.ViewModel.ProjectPropertyGridViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class ProjectPropertyGridViewModel : PropertyGridViewModel
    {
        /// <summary>
        /// Set only by the "ProjectRunning" message, so it is false until that message first
        /// arrives.
        /// </summary>
        private bool m_projectIsRunning;

        [ImportingConstructor]
        public ProjectPropertyGridViewModel(IMediator mediator, ITypeEditorSource source, IMessageBoxHelper helper, IBatchManager manager)
            : base(mediator, source, helper, manager)
        {
        }

        protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
        {
            base.AcquireMediatorMessageHandlerInfo(registrar);

            registrar.Add<bool>("ProjectRunning", SetProjectIsRunning);
        }

        private void SetProjectIsRunning(bool isRunning)
        {
            m_projectIsRunning = isRunning;
        }

        protected override void PropertyChangingExecuted(EventToCommandArgs args)
        {
            base.PropertyChangingExecuted(args);

            PropertyValueChangingEventArgs propertyValueChangingEventArgs = args.EventArgs as PropertyValueChangingEventArgs;

            // The base handler runs first, then the change is cancelled regardless of what the
            // base did.
            if (m_projectIsRunning)
            {
                propertyValueChangingEventArgs.Cancel = true;
                IssueCannotEditPropertyValueMessage();
            }
        }

        private void IssueCannotEditPropertyValueMessage()
        {
            MessageBoxHelper.Show("MessageBox_Info_Ok", TextResources.MessageBox_Caption_Properties, TextResources.MessageBox_Text_CannotEditPropertyValues);
        }

        protected override void IssuePropertyChangeOperationCancelledMessage()
        {
            // While running, the cannot-edit message has already been shown, so the base message
            // is skipped.
            if (!m_projectIsRunning) base.IssuePropertyChangeOperationCancelledMessage();
        }
    }
}
