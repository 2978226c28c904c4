using System;
using System.Linq;

using System.ServiceModel;
using System.Runtime.Serialization;
using System.Security.Principal;
using System.Security.Permissions;
using System.Net.Security;


namespace DALLETRA.TransformFramework.Server.Services
{
    /// <summary>
    /// Provides methods to start and stop a project on the Remote Server.</summary>
    [ServiceContract(Namespace = "http://www.transforms.example/transforms/2009/01", Name = "ILimitedProjectService",
        SessionMode = SessionMode.Required)]
    public interface ILimitedProjectService
    {
        /// <summary>Starts the transformation framework with the given mode and 
        /// project.</summary>
        /// <param name="mode">Mode of operation.</param>
        /// <param name="binaryEncodedProject">The project, binary encoded.</param>
        [OperationContract(Name = "Start",
            Action = "http://www.transforms.example/transforms/2009/01/Controller/Start",
            ReplyAction = "http://www.transforms.example/transforms/2009/01/Controller/StartResponse",
            IsOneWay = false, IsInitiating = true, IsTerminating = false,
            ProtectionLevel = ProtectionLevel.EncryptAndSign)]
        void Start(ClientMode mode, Byte[] binaryEncodedProject);

        /// <summary>Starts the transformation framework with the given mode and 
        /// signed project.</summary>
        /// <param name="mode">Mode of operation.  Cannot have the value ClientMode.Forward.
        /// </param>
        /// <param name="binaryEncodedProject">The project, binary encoded.</param>
        /// <param name="signature">The client's signature for the project.</param>
        [OperationContract(Name = "SignedStart",
            Action = "http://www.transforms.example/transforms/2009/01/Controller/SignedStart",
            ReplyAction = "http://www.transforms.example/transforms/2009/01/Controller/SignedStartResponse",
            IsOneWay = false, IsInitiating = true, IsTerminating = false,
            ProtectionLevel = ProtectionLevel.EncryptAndSign)]
        void Start(ClientMode mode, Byte[] binaryEncodedProject, String signature);

        /// <summary>Starts the transformation framework with the given mode, project, and
        /// start-up data.</summary>
        /// <param name="mode">Mode of operation.</param>
        /// <param name="binaryEncodedProject">The project, binary encoded.</param>
        /// <param name="inputData">Start-up data.</param>
        [OperationContract(Name = "StartWithData",
            Action = "http://www.transforms.example/transforms/2009/01/Controller/StartWithData",
            ReplyAction = "http://www.transforms.example/transforms/2009/01/Controller/StartWithDataResponse",
            IsOneWay = false, IsInitiating = true, IsTerminating = false,
            ProtectionLevel = ProtectionLevel.EncryptAndSign)]
        void Start(ClientMode mode, Byte[] binaryEncodedProject, Byte[] inputData);

        /// <summary>Starts the transformation framework with the given mode, signed
        /// project, and start-up data.</summary>
        /// <param name="mode">Mode of operation.  Cannot have the value ClientMode.Forward.
        /// </param>
        /// <param name="binaryEncodedProject">The project, binary encoded.</param>
        /// <param name="inputData">Start-up data.</param>
        /// <param name="signature">The client's signature for the project.</param>
        [OperationContract(Name = "SignedStartWithData",
            Action = "http://www.transforms.example/transforms/2009/01/Controller/SignedStartWithData",
            ReplyAction = "http://www.transforms.example/transforms/2009/01/Controller/SignedStartWithDataResponse",
            IsOneWay = false, IsInitiating = true, IsTerminating = false,
            ProtectionLevel = ProtectionLevel.EncryptAndSign)]
        void Start(ClientMode mode, Byte[] binaryEncodedProject, Byte[] inputData, 
            String signature);

        /// <summary>Stops the transformation framework.</summary>
        /// <exception cref="InvalidOperationException"/>
        [OperationContract(
            Action = "http://www.transforms.example/transforms/2009/01/Controller/Stop",
            ReplyAction = "http://www.transforms.example/transforms/2009/01/Controller/StopResponse",
            IsOneWay = false, IsInitiating = false, IsTerminating = true,
            ProtectionLevel = ProtectionLevel.EncryptAndSign)]
        void Stop();
    }

    /// <summary>Interface for loading and unloading feature groups on a Remote Server.</summary>
    [ServiceContract(Namespace = "http://www.transforms.example/transforms/2009/01", Name = "ILoaderService",
        SessionMode = SessionMode.Required)]
    public interface ILoaderService
    {
        /// <summary>Unloads the currently loaded FeatureGroup, if any, and loads a new
        /// one into the Remote Server.</summary>
        /// <param name="mode">The client's mode.</param>
        /// <param name="binaryEncodedFeature">The serialized FeatureGroup.
        /// </param>
        /// <exception cref="FaultException"/>
        [OperationContract(Name = "Load",
            Action = "http://www.transforms.example/transforms/2009/01/Controller/Load",
            ReplyAction = "http://www.transforms.example/transforms/2009/01/Controller/LoadResponse",
            IsOneWay = false, IsInitiating = true, IsTerminating = false,
            ProtectionLevel = ProtectionLevel.EncryptAndSign)]
        void Load(ClientMode mode, Byte[] binaryEncodedFeature);

        /// <summary>Unloads the currently loaded FeatureGroup from the Remote Server.</summary>
        /// <exception cref="FaultException"/>
        [OperationContract(Name = "Unload",
            Action = "http://www.transforms.example/transforms/2009/01/Controller/Unload",
            ReplyAction = "http://www.transforms.example/transforms/2009/01/Controller/UnloadResponse",
            IsOneWay = false, IsInitiating = false, IsTerminating = true,
            ProtectionLevel = ProtectionLevel.EncryptAndSign)]
        void Unload();
    }

    /// <summary>Interface that the Remote Server's output service client will implement.</summary>
    [ServiceContract]
    public interface IOutputServiceCallback
    {
        /// <summary>Writes an output string.</summary>
        /// <param name="value">The string value to write.</param>
        [OperationContract(Name = "OnWrite",
            Action = "http://www.transforms.example/transforms/2009/01/Controller/OnWrite",
            IsOneWay = true, ProtectionLevel = ProtectionLevel.EncryptAndSign)]
        void OnWrite(String value);
    }

    /// <summary>Interface for checking that the other end of a session is alive.</summary>
    [ServiceContract(Namespace = "http://www.transforms.example/transforms/2009/01", Name = "IPingService",
        SessionMode = SessionMode.Required, CallbackContract = typeof(IPingService))]
    public interface IPingService
    {
        /// <summary>Pings the other end of the session.</summary>
        [OperationContract(
            Action = "http://www.transforms.example/transforms/2009/01/Controller/Ping",
            ReplyAction = "http://www.transforms.example/transforms/2009/01/Controller/PingResponse",
            IsOneWay = false, IsInitiating = false, IsTerminating = false,
            ProtectionLevel = ProtectionLevel.EncryptAndSign)]
        void Ping();
    }

    /// <summary>Interface for communicating with a Remote Server's DataForward or 
    /// SignalForward.</summary>
    [ServiceContract(Namespace = "http://www.transforms.example/transforms/2009/01", Name = "IRemoteFeatureGroupService",
        SessionMode = SessionMode.Required,
        CallbackContract = typeof(IRemoteFeatureGroupServiceCallback))]
    public interface IRemoteFeatureGroupService: 
            ILoaderService, IPingService, IInterruptService, IErrorService, 
            IStatusService, IOutputService, ISessionEndService
    {
        /// <summary>Sends a signal data item to the remote server.</summary>
        /// <param name="socketName">The name of the socket over which to transmit a data item.
        /// </param>
        /// <exception cref="FaultException"/>
        [OperationContract(Name = "SendSignal",
            Action = "http://www.transforms.example/transforms/2009/01/Controller/SendSignal",
            ReplyAction = "http://www.transforms.example/transforms/2009/01/Controller/SendSignalResponse",
            IsOneWay = false, IsInitiating = false, IsTerminating = false,
            ProtectionLevel = ProtectionLevel.EncryptAndSign)]
        void Send(String socketName);

        /// <summary>Sends a normal data item to the remote server.</summary>
        /// <param name="socketName">The name of the socket over which to transmit a data item.
        /// </param>
        /// <param name="data">The data item to transmit.</param>
        /// <exception cref="FaultException"/>
        [OperationContract(Name = "SendData",
            Action = "http://www.transforms.example/transforms/2009/01/Controller/SendData",
            ReplyAction = "http://www.transforms.example/transforms/2009/01/Controller/SendDataResponse",
            IsOneWay = false, IsInitiating = false, IsTerminating = false,
            ProtectionLevel = ProtectionLevel.EncryptAndSign)]
        void Send(String socketName, Byte[] data);
    }

    /// <summary>Interface for communicating with a Client's DataForward or SignalForward 
    /// callbacks.</summary>
    public interface IRemoteFeatureGroupServiceCallback: 
            IInterruptServiceCallback, IErrorServiceCallback, 
            IStatusServiceCallback, IOutputServiceCallback, ISessionEndServiceCallback, 
            IPingService
    {
        /// <summary>Notifies the client of a signal data item.</summary>
        /// <param name="socketName">The name of the local socket from which to get the data item.
        /// </param>
        [OperationContract(Name = "OnReceiveSignal",
            Action = "http://www.transforms.example/transforms/2009/01/Controller/OnReceiveSignal",
            IsOneWay = true, ProtectionLevel = ProtectionLevel.EncryptAndSign)]
        void OnReceive(String socketName);

        /// <summary>Notifies the client of a normal data item.</summary>
        /// <param name="socketName">The name of the local socket from which to get the data item.
        /// </param>
        /// <param name="data">The data item that was transmitted.</param>
        [OperationContract(Name = "OnReceiveData",
            Action = "http://www.transforms.example/transforms/2009/01/Controller/OnReceiveData",
            IsOneWay = true, ProtectionLevel = ProtectionLevel.EncryptAndSign)]
        void OnReceive(String socketName, Byte[] data);
    }

    /// <summary>Interface that a Remote Server's session end client will implement.</summary>
    [ServiceContract]
    public interface ISessionEndServiceCallback
    {
        /// <summary>Handler invoked when the session ends.</summary>
        /// <param name="reason">The reason the session is ending.</param>
        [OperationContract(Name = "OnSessionEnded",
            Action = "http://www.transforms.example/transforms/2009/01/Controller/OnSessionEnded",
            IsOneWay = true, ProtectionLevel = ProtectionLevel.EncryptAndSign)]
        void OnSessionEnded(SessionEndReason reason);
    }

    /// <summary>Interface that a Remote Server's status client will implement.</summary>
    [ServiceContract]
    public interface IStatusServiceCallback
    {
        /// <summary>Enabled status callback.</summary>
        /// <param name="hierarchicalFeatureName">The name of the Feature whose Enabled status
        /// has changed.</param>
        /// <param name="enabled">The Feature's new Enabled status.</param>
        [OperationContract(Name = "OnEnabledChanged",
            Action = "http://www.transforms.example/transforms/2009/01/Controller/OnEnabledChanged",
            IsOneWay = true, ProtectionLevel = ProtectionLevel.EncryptAndSign)]
        void OnEnabledChanged(String[] hierarchicalFeatureName, Boolean enabled);

        /// <summary>Busy status callback.</summary>
        /// <param name="hierarchicalFeatureName">The name of the Feature whose Busy status
        /// has changed.</param>
        /// <param name="busy">The Feature's new Busy status.</param>
        [OperationContract(Name = "OnBusyChanged",
            Action = "http://www.transforms.example/transforms/2009/01/Controller/OnBusyChanged",
            IsOneWay = true, ProtectionLevel = ProtectionLevel.EncryptAndSign)]
        void OnBusyChanged(String[] hierarchicalFeatureName, Boolean busy);

        /// <summary>Feature group Loaded status callback.</summary>
        /// <param name="hierarchicalFeatureGroupName">The name of the FeatureGroup whose
        /// Loaded status has changed.</param>
        /// <param name="loaded">The Feature group's new Loaded status.</param>
        [OperationContract(Name = "OnLoadedChanged",
            Action = "http://www.transforms.example/transforms/2009/01/Controller/OnLoadedChanged",
            IsOneWay = true, ProtectionLevel = ProtectionLevel.EncryptAndSign)]
        void OnLoadedChanged(String[] hierarchicalFeatureGroupName, Boolean loaded);
    }

    /// <summary>Service through which a Remote Server reports errors to its client.</summary>
    [ServiceContract(Namespace = "http://www.transforms.example/transforms/2009/01", Name = "IErrorService",
        SessionMode = SessionMode.Required, CallbackContract = typeof(IErrorServiceCallback))]
    public interface IErrorService
    {
    }

    /// <summary>Service through which a Remote Server reports feature status to its client.</summary>
    [ServiceContract(Namespace = "http://www.transforms.example/transforms/2009/01", Name = "IStatusService",
        SessionMode = SessionMode.Required, CallbackContract = typeof(IStatusServiceCallback))]
    public interface IStatusService
    {
    }

    /// <summary>Service through which a Remote Server writes output to its client.</summary>
    [ServiceContract(Namespace = "http://www.transforms.example/transforms/2009/01", Name = "IOutputService",
        SessionMode = SessionMode.Required, CallbackContract = typeof(IOutputServiceCallback))]
    public interface IOutputService
    {
    }

    /// <summary>Service through which a Remote Server tells its client that the session ended.</summary>
    [ServiceContract(Namespace = "http://www.transforms.example/transforms/2009/01", Name = "ISessionEndService",
        SessionMode = SessionMode.Required, CallbackContract = typeof(ISessionEndServiceCallback))]
    public interface ISessionEndService
    {
    }

    /// <summary>Project service with interrupt (debugging) operations.</summary>
    [ServiceContract(Namespace = "http://www.transforms.example/transforms/2009/01", Name = "IFullProjectService",
        SessionMode = SessionMode.Required, CallbackContract = typeof(IFullProjectServiceCallback))]
    public interface IFullProjectService : IBasicProjectService, IInterruptService
    {
    }

    /// <summary>Callbacks of the <see cref="IFullProjectService"/>.</summary>
    [ServiceContract]
    public interface IFullProjectServiceCallback : IBasicProjectServiceCallback, IInterruptServiceCallback
    {
    }

    /// <summary>Project service with interrupt operations and status callbacks.</summary>
    [ServiceContract(Namespace = "http://www.transforms.example/transforms/2009/01", Name = "IFullProjectStatusService",
        SessionMode = SessionMode.Required, CallbackContract = typeof(IFullProjectStatusServiceCallback))]
    public interface IFullProjectStatusService : IFullProjectService, IStatusService
    {
    }

    /// <summary>Callbacks of the <see cref="IFullProjectStatusService"/>.</summary>
    [ServiceContract]
    public interface IFullProjectStatusServiceCallback : IFullProjectServiceCallback, IStatusServiceCallback
    {
    }

    /// <summary>The remote service reasons a session may end.</summary>
    [DataContract(Namespace = "http://schemas.transforms.example/transforms/2009/01")]
    public enum SessionEndReason
    {
        /// <summary>Unknown reason</summary>
        [EnumMember]
        Unknown,
        /// <summary>Project stopped running on its own</summary>
        [EnumMember]
        ProjectEnded,
        /// <summary>Session timed out</summary>
        [EnumMember]
        TimedOut,
        /// <summary>Error iteration limit was exceeded</summary>
        [EnumMember]
        ErrorIterationsExceeded,
        /// <summary>Project/framework was aborted</summary>
        [EnumMember]
        Aborted,
        /// <summary>The startup-time data component is null when required</summary>
        [EnumMember]
        StartupDataMissing,
        /// <summary>The startup time data component cannot be converted to the project's
        /// input data type</summary>
        [EnumMember]
        StartupDataConversionProblem,
        /// <summary>The remote feature group to which send/receive occurs is unloaded.</summary>
        [EnumMember]
        RemoteGroupUnloaded,
        /// <summary>The local (client) Project has been invoked (run/start/etc) a second 
        /// time after a Start(..) remote call has already been made.</summary>
        [EnumMember]
        ProjectInvokedAfterStart,

        // Names the callers use for the values above.
        None = Unknown,
        Completed = ProjectEnded,
        ProjectTimedOut = TimedOut,
        Stopped = Aborted,
        InputError = StartupDataMissing,
        RuntimeError = StartupDataConversionProblem
    }
}
