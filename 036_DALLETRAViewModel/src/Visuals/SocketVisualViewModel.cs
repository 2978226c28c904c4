using System.ComponentModel.Composition;
using System.Windows;

using DALLETRA.Common;
using DALLETRA.Extensions;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.UndoableActions;
using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Server;
using MEFedMVVM.ViewModelLocator;

namespace DALLETRA.ViewModel.Visuals
{
    /// <summary>
    /// Provides a view model for connection sockets.
    /// </summary>
    public class SocketVisualViewModel : HostedConnectorVisualViewModel, ISocketVisualViewModel
    {
        private SocketVisualViewModelCore m_core;

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="SocketVisualViewModel"/> class.
        /// </summary>
        /// <param name="undoableActionAdder">The undoable action adder.</param>
        /// <param name="batchManager">The batch manager.</param>
        /// <param name="mediator">Mediator used for communcation.</param>
        ///<param name="socket">The socket being wrapped.</param>
        internal SocketVisualViewModel(
            ISocket socket,
            IUndoableActionAdder undoableActionAdder,
            IBatchManager batchManager,
            IMediator mediator)
            : base(socket, undoableActionAdder, batchManager, mediator)
        {
            // Breakpoint and blocking state are kept in the core. The view model only relays them,
            // so the core is created last, once the base has set up Model.
            m_core = new SocketVisualViewModelCore(this, batchManager, mediator);
        }
        #endregion
        #region Properties
        internal ISocket Socket
        {
            // This is null if Model is not an ISocket.
            get { return Model as ISocket; }
        }

        ISocket ISocketVisualViewModel.Socket
        {
            get { return Socket; }
        }
        #endregion

        /// <summary>
        /// These methods are called from outside to raise notifications for properties whose values
        /// live in the core and cannot notify on their own.
        /// </summary>
        public void BreakpointStatusPropertyChanged()
        {
            OnPropertyChanged(() => BreakpointStatus);
        }

        public void IsBlockingPropertyChanged()
        {
            OnPropertyChanged(() => IsBlocking);
        }

        #region general_properties

        /// <summary>
        /// Gets the break point status.
        /// </summary>
        public InterruptBehaviourStatus BreakpointStatus
        {
            get { return m_core.BreakpointStatus; }
        }

        public bool IsBlocking
        {
            get { return m_core.IsBlocking; }
        }
        #endregion

        protected override void OnDiscarding()
        {
            // The core is discarded before the base so that it is released while the view model is
            // still intact.
            m_core.Discard();
            base.OnDiscarding();
        }
    }
}
