using System;
using System.Windows.Input;
using System.Windows.Threading;
using DALLETRA.Common;
using DALLETRA.Events;
using DALLETRA.MvvmCore;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.OperationExecutionArbiters
{
    // Checks that the service process for project engine interaction is available.  This process is
    // used for deployment, for starting any of the project debugger processes, for stepping the project,
    // etc.  Therefore, quite a lot of operations are restricted when this process is unavailable.
    internal sealed class RuntimeProcessAvailabilityArbiterDecorator : ArbiterDecoratorBase
    {
        private readonly Dispatcher m_dispatcher;
        /// <summary>
        /// Cached so that CanExecuteInternal never has to query the manager.
        /// </summary>
        private bool m_serviceAvailable;

        public RuntimeProcessAvailabilityArbiterDecorator(OperationExecutionArbiter arbiter, IServiceHostProcessManager manager) : base(arbiter)
        {
            ArgumentValidator.CheckForNullReference(manager, "manager");
            // Subscribing before reading the initial value means a change raised in between is
            // still caught by the handler.
            manager.ServiceAvailabilityChanged += Manager_ServiceAvailabilityChanged;
            m_serviceAvailable = manager.ServiceAvailable;
            // Captures the dispatcher of the constructing thread, so this decorator must be built
            // on the UI thread for the requery to reach the menus.
            m_dispatcher = Dispatcher.CurrentDispatcher;
        }

        private void Manager_ServiceAvailabilityChanged(object sender, EventArgs<bool> e)
        {
            // e.Data being true denotes available.  See the class IServiceHostProcessManager for used convention.
            m_serviceAvailable = e.Data;
            // The event may arrive on a background thread, so the requery is posted asynchronously
            // to the captured dispatcher rather than run here.
            Action action = () =>
                {
                    // Causes the WPF System to refresh the state of its menus revisit the Executable
                    // delegates.  Executable is the delegate WPF computes when it initially receives a
                    // command with every pass of the WPF Message Pump.  It then uses this computation
                    // to determine whether any menu items associated with the command are clickable in
                    // the case of a menu.
                    CommandManager.InvalidateRequerySuggested();
                };

            // WPF is thread-agile, so it may be the case that in calling the method above on the main
            // thread that the main thread has recently made a command update.  If that is the case,
            // the main thread will need to process its message pump once more in order to see the
            // effects of the update made by the background thread.  If no such change is made, no
            // processing is necessary.

            m_dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// Reads only the cached flag, which keeps it cheap during frequent WPF requery passes.
        /// </summary>
        protected override bool CanExecuteInternal(object param)
        {
            return m_serviceAvailable;
        }
    }
}
