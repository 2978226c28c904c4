using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.WpfCommon;
using MEFedMVVM.ViewModelLocator;

namespace DALLETRA.ProjectEditor.Services
{
    /// <summary>
    /// Runs long operations on the caller's thread under the wait cursor. With a feedback provider,
    /// a LongOperationMonitor shows its dialog for as long as the operation lasts. Enter and Exit
    /// hold the wait cursor between them and may nest.
    /// </summary>
    [ExportService(ServiceType.Both, typeof(ILongOperationService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class LongOperationService : ILongOperationService
    {
        public void Invoke(Action action)
        {
            using (new ApplicationWaitCursor())
            {
                action();
            }
        }

        public void Invoke(Action action, ILongOperationFeedbackProvider provider)
        {
            using (new LongOperationMonitor(provider))
            {
                action();
            }
        }

        public void Enter()
        {
            lock (m_cursors)
            {
                m_cursors.Push(new ApplicationWaitCursor());
            }
        }

        public void Exit()
        {
            lock (m_cursors)
            {
                if (m_cursors.Count > 0)
                {
                    m_cursors.Pop().Dispose();
                }
            }
        }

        private readonly Stack<ApplicationWaitCursor> m_cursors = new Stack<ApplicationWaitCursor>();
    }
}
