/*
 * Base class that runs work under an optional long-operation service that MEF may or may not
 * supply. If no service is present, actions run directly on the calling thread and the Enter and
 * Exit calls are skipped, so subclasses never need to test for the service themselves.
 */
using System;
using System.ComponentModel.Composition;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.Reference
{
    public abstract class LongOperationPerformer
    {
        #region Construction

        protected LongOperationPerformer()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// AllowDefault lets composition succeed when nothing exports the service, leaving this
        /// property null.
        /// </summary>
        [Import(AllowDefault = true)]
        public ILongOperationService LongOperationService
        {
            get;
            set;
        }

        #endregion

        #region Protected

        protected void PerformLongOperation(Action action)
        {
            PerformLongOperation(action, null);
        }

        protected void PerformLongOperation(Action action, ILongOperationFeedbackProvider provider)
        {
            // Reading the property once into a local means the null check and the call see the
            // same service.
            ILongOperationService service = LongOperationService;
            if (service == null)
            {
                action();
                return;
            }

            if (provider == null)
            {
                // With no feedback provider, the single-argument Invoke overload is used rather
                // than passing null through.
                service.Invoke(action);
            }
            else
            {
                service.Invoke(action, provider);
            }
        }

        /// <summary>
        /// Enter and Exit are forwarded one at a time; callers must pair them themselves, because
        /// nothing here counts or checks nesting.
        /// </summary>
        protected void StartLongOperation()
        {
            ExecuteServiceAction(s => s.Enter());
        }

        protected void EndLongOperation()
        {
            ExecuteServiceAction(s => s.Exit());
        }

        private void ExecuteServiceAction(Action<ILongOperationService> action)
        {
            ILongOperationService service = LongOperationService;
            if (service != null)
            {
                action(service);
            }
        }

        #endregion
    }
}
