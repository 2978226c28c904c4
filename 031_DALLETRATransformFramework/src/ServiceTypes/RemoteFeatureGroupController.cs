using System;
using System.Diagnostics;
using DALLETRA.Events;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Features;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Server.Services;
using DALLETRA.LoggingApplicationBlockHelper;

namespace DALLETRA.TransformFramework.ServiceTypes
{
    /// <summary>
    /// The controller that governs the execution of a <see cref="IRemoteFeatureGroup"/>.
    /// </summary>
    public class RemoteFeatureGroupController : Controller, IRemoteFeatureGroupService
    {
        /// <summary>
        /// Initialises a new <see cref="RemoteFeatureGroupController"/>.
        /// </summary>
        public RemoteFeatureGroupController()
        {
        }

        #region Overrides of Controller

        /// <summary>
        /// Provides the remote feature group to the <see cref="Controller{TAction,TFacade}.Finder"/> property.
        /// </summary>
        /// <returns>The remote feature group hosted by the controller.</returns>
        protected override IHierarchicalComponentFinder Finder
        {
            // This is null until Load has run.
            get { return m_remoteFeatureGroup; }
        }

        #endregion

        // Category used to identify log messages from this class.
        private static readonly string s_labCategory = "RemoteFeatureGroupController";

        #region Implementation of IRemoteFeatureGroupService

        /// <summary>
        /// Loads the specified remote feature group into the current controller ready to be executed.
        /// </summary>
        /// <param name="mode">The mode that the controller should run in after loading.</param>
        /// <param name="binaryEncodedFeature">The bytes that were read from a remote feature group
        /// object that was serialized via <see cref="SerializationService.SerializeFeature"/>.</param>
        public override void Load(ClientMode mode, byte[] binaryEncodedFeature)
        {
            ClientMode = mode;
            // The steps below assume the deserialized group is non-null. All of the wiring happens
            // before IsRunning is set to true.
            m_remoteFeatureGroup = Deserialize<IRemoteFeatureGroup>(binaryEncodedFeature);
            WriteProjectStartingMessage(m_remoteFeatureGroup);

            // Notify when data is received.
            m_remoteFeatureGroup.OutputReceived += RemoteFeatureGroup_OutputReceived;

            // Register the Facilitator in the Relayer position.
            var facilitator = m_remoteFeatureGroup as ICallbackFacilitator;
            // The group must implement ICallbackFacilitator; if it does not, the cast gives null
            // and this line throws NullReferenceException.
            facilitator.CallbackRelayer = this;

            InitialiseInterrupts(m_remoteFeatureGroup);

            // Start the coordinator.
            var coordinator = Coordinator;
            // Send depends on the coordinator to start its worker threads.
            coordinator.Start();

            // Mark the remote feature group as being ready to run.
	        m_remoteFeatureGroup.IsRunning = true;
        }

        private void RemoteFeatureGroup_OutputReceived(object sender, EventArgs e)
        {
            // The handler expects EventArgs<RemoteFeatureGroupSendReceiveInfo>; any other args
            // type leaves args null, and the next line throws.
            var args = e as EventArgs<RemoteFeatureGroupSendReceiveInfo>;
            var info = args.Data;

            // Notify the client.
            PerformFacadeAction(f =>
            {
                // Is this data or just a signal?
                if (info.HasData)
                {
                    // Data.
                    f.EmitSocketData(info.ConnectorName, info.Data);
                }
                else
                {
                    // Just a signal.
                    f.EmitSocketSignal(info.ConnectorName);
                }
            });
        }

        /// <summary>
        /// Unloads any feature previously loaded via a call to <see cref="Load"/>.
        /// </summary>
        public override void Unload()
        {
            var remoteFeatureGroup = m_remoteFeatureGroup;
            // The handler is detached first, so no output is forwarded to the client while the
            // group aborts.
            remoteFeatureGroup.OutputReceived -= RemoteFeatureGroup_OutputReceived;
            remoteFeatureGroup.IsRunning = false;
            Abort(remoteFeatureGroup);

            // Prevent interrupts from being raised again.
            InterruptManager.AllDisabled = true;
            // Interrupts are disabled before cleanup, so none are raised against a group being
            // torn down.
            CleanupInterrupts(m_remoteFeatureGroup);

            // Get the controller back into the Resume state.
            Resume();
        }

        #endregion

        #region Implementation of IRemoteFeatureGroupService

        /// <summary>
        /// Pushes a signal to the remote feature group via its downlink socket with the specified name.
        /// </summary>
        /// <param name="socketName">The name of the downlink socket to push the signal to.</param>
        public void Send(string socketName)
        {
            var coordinator = Coordinator;
            // Send needs to happen on a separate thread,
            // otherwise it will be blocking until the signal has been processed by the remote feature group.
            if (coordinator != null)
            {
                // Record the data to send and get the message transformer to perform the forward action on a separate thread.
                var info = new RemoteFeatureGroupSendReceiveInfo(socketName);
                // If there is no coordinator, the signal is dropped without notice.
                coordinator.StartNewThread(Send, info);
            }
        }

        /// <summary>
        /// Pushes the specified data via the remote feature group's downlink socket with the specified name.
        /// </summary>
        /// <param name="socketName">The name of the downlink socket to push the data via.</param>
        /// <param name="data">The data to pass to the remote feature group.</param>
        public void Send(string socketName, byte[] data)
        {
            var coordinator = Coordinator;
            // Send needs to happen on a separate thread,
            // otherwise it will be blocking until the signal has been processed by the remote feature group.
            if (coordinator != null)
            {
                // Record the data to send and get the message transformer to perform the forward action on a separate thread.
                var info = new RemoteFeatureGroupSendReceiveInfo(socketName, data);
                // If there is no coordinator, the data is dropped without notice.
                coordinator.StartNewThread(Send, info);
            }
        }

        private void Send(object state)
        {
            var info = state as RemoteFeatureGroupSendReceiveInfo;
            // Log it.
            WriteReceivingSignalOrDataMessage(info);
            // HasData selects which Send overload on the group to call, matching which public Send
            // queued the info.
            if (info.HasData)
            {
                m_remoteFeatureGroup.Send(info.ConnectorName, info.Data);
            }
            else
            {
                m_remoteFeatureGroup.Send(info.ConnectorName);
            }
        }

        #endregion

        #region Implementation of IDisposable

        /// <summary>
        /// Called when <see cref="IDisposable.Dispose"/> is executed.
        /// </summary>
        /// <param name="disposing">Whether this is being called from the <see cref="IDisposable.Dispose"/> call in a user's code.</param>
        protected override void Dispose(bool disposing)
        {
            // Unload runs inside try, so the base disposal and the disposal of the group still
            // happen if it throws.
            try
            {
                if (disposing)
                {
                    // Unload is skipped when called from a finalizer.
                    Unload();
                }
            }
            finally
            {
                base.Dispose(disposing);
                m_remoteFeatureGroup.Dispose();
            }
        }

        #endregion

        private static void WriteProjectStartingMessage(IRemoteFeatureGroup group)
        {
            LabHelper.Write(string.Format("Loading remote feature group '{0}'.", group.Name),
                s_labCategory, 5, 1, TraceEventType.Information);
        }

        private static void WriteReceivingSignalOrDataMessage(RemoteFeatureGroupSendReceiveInfo info)
        {
            string message;
            if (info.HasData)
            {
                message = string.Format("Data received for connector '{0}'.", info.ConnectorName);
            }
            else
            {
                message = string.Format("Signal received for connector '{0}'.", info.ConnectorName);
            }

            LabHelper.Write(message, s_labCategory, 5, 2, TraceEventType.Verbose);
        }

        #region Private Members

        private IRemoteFeatureGroup m_remoteFeatureGroup;

        #endregion
    }
}
