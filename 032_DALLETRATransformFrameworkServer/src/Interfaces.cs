using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.ComponentModel;
using DALLETRA.Events;
using DALLETRA.Filters;
using System.Security;
using System.Text.RegularExpressions;

namespace DALLETRA.TransformFramework.Server
{
    #region IAbortable

    /// <summary>
	/// Common interface implemented by all Features that can be aborted.
	/// </summary>
	public interface IAbortable
	{
		bool Aborted { get; }
		void Abort();
		void Reset();
    }
    #endregion

    #region ICallbackRelayer
    /// <summary>
    /// A single object that receives every server callback on behalf of a project and carries the
    /// client mode.
    /// </summary>
    public interface ICallbackRelayer : Services.IInterruptServiceCallback, Services.IErrorServiceCallback, Services.IStatusServiceCallback, Services.IOutputServiceCallback
	{
		Services.ClientMode ClientMode { get; }
    }

	#endregion

	#region IConfigurableFeatureGroup
	public interface IConfigurableFeatureGroup : IFeatureGroup, IRefreshable, IKeyedEventPublisher<ConfigurableGroupEvent>
	{
        /// <summary>
        /// Gets a value indicating whether this group can be configured.
        /// A group can always be configured unless it and all
        /// its descendents are read-only IConfigurableFeatureGroups.
        /// </summary>
        /// <value><c>true</c> if configurable; otherwise, <c>false</c>.</value>
		bool CanConfigure { get; }

		bool AddGatewayPlug(string name);
		bool AddGatewayPlug<T>(string name);
		bool AddGatewaySocket(string name);
		bool AddGatewaySocket<T>(string name);

		IPlug[] InnerPlugs { get; }
		ISocket[] InnerSockets { get; }
        /// <summary>
        /// A proxy connector faces the opposite way from the connector it stands for: inside the
        /// group, a gateway socket appears as a plug and a gateway plug as a socket.
        /// </summary>
        IPlug[] InnerSocketProxies { get; }
        ISocket[] InnerPlugProxies { get; }

		bool Include(IConnector[] connectors);
		bool Exclude(IConnector[] connectors);

        /// <summary>
        /// These two methods map in opposite directions between a proxy and the inner connector
        /// behind it.
        /// </summary>
        IConnector GetUnderlyingConnector(IConnector proxy);
        IConnector GetProxyConnector(IConnector inner);
	}

	#endregion

	#region IConnectable
	public interface IConnectable : IKeyedEventPublisher<ConnectableEvent>
    {
		ISocket[] GetSockets();
		IPlug[] GetPlugs();
		ISocket GetSocket(string userName);
		IPlug GetPlug(string userName);

		bool Disconnect();

		int GetPosition(ISocket socket);
		/// <summary>
		/// Positions here are the order within this feature, which is the order Move changes.
		/// </summary>
		int GetPosition(IPlug plug);

		// - moving the internal order of the connectors does not mean
		//   other features will see the change (may affect plug/socket visibility),
		//   but will affect multithreaded code
		void Move(ISocket socket, int position);
		void Move(IPlug plug, int position);
    }
	#endregion

	#region IConnector
    [TypeConverter(typeof(TypeConverter))]
	public interface IConnector : IHierarchicalComponent, IKeyedEventPublisher<ConnectorEvent>
	{
		string Name { get; }

		string UserName { get; set; }
        string InitialUserName { get; }

		Type DataType { get; }
        IFeature Host { get; set; }
	}
	#endregion

	#region IDataPlug
	public interface IDataPlug<T> : IPlug
	{
		void Receive(T data);
	}
	#endregion

	#region IDataSocket
	public interface IDataSocket<T> : ISocket
	{
		void Send(T data);
	}
	#endregion

	#region IDebuggable
	public interface IDebuggable
	{
		void Pause();
		void Step();
		void Resume();
	}
	#endregion

    #region IError

    /// <summary>
    /// This interface is implemented by errors raised by the transform framework.
    /// Errors can later be accessed via the OnError event.  Errors are passed to 
    /// the Project's OnError handler as soon as they are constructed, which in turn
    /// triggers the Project's Error event (visible in the Editor).
    /// If an exception is thrown by a project, it will appear as a thrown event and the
    /// project's feature group that threw the exception triggers its Aborted event (so the
    /// Editor can display the error somehow).
    /// </summary>
	public interface IError
	{
		string TypeName { get; }
		string[] SourceName { get; set; }
		string Description { get; }
    }
    #endregion

	#region IFeatureGroup
	public interface IFeatureGroup : IActiveFeature, IRefreshable, IAbortable, IDisposable, IKeyedEventPublisher<FeatureGroupEvent>
	{
		bool Add(IFeature feature);
		IFeature[] GetFeatures();
		IFeature GetFeature(string name);

		bool Remove(IFeature feature);
		void Clear();

		void RegisterInterruptManagers();
		void DeregisterInterruptManagers();
		void SecureInterruptFacilitators(bool secured);
	}
	#endregion

	#region IHierarchicalName
	public interface IHierarchicalName : IComparable<IHierarchicalName>
	{
		void AppendLeaf(string name);
		void AppendRoot(string name);

		string DefaultSeparator { get; }

		ElementOrder Order { get; set; }

		void Clear();

		string[] ToArray();

		string ToString(string separator);
		string ToString();
	}
	#endregion

    #region IInterruptBehaviour
    public interface IInterruptBehaviour
    {
        bool Enabled { get; set; }
        /// <summary>
        /// Returns true when the thread should block. Expired set to true means this behaviour is
        /// finished and ReplacementBehaviour takes over.
        /// </summary>
        bool Test(out bool expired);
        bool Test<T>(T data, out bool expired);
        
        IInterruptBehaviour ReplacementBehaviour { get; }
        string Description { get; }

        /// <summary>
        /// These two let a manager skip calling Test for behaviours whose result is fixed.
        /// </summary>
        bool WillAlwaysBlockWhenEnabled { get; }
        bool WillNeverBlockWhenEnabled { get; }
    }
    #endregion

	#region IInterruptFacilitator

	/// <summary>
	/// This is the client-facing interface to an interrupt manager.
	/// </summary>
	public interface IInterruptFacilitator
	{
		IInterruptManager InterruptManager { get; }

		/// <summary>
		/// Each interruptible gets its own waiting room, and that is where its blocked threads
		/// wait.
		/// </summary>
		IThreadWaitingRoom CreateWaitingRoom(IInterruptible interruptible);

		bool InterruptTestingDisabled { get; }

		bool Secured { get; set; }
	}
	#endregion

	#region IInterruptManager
	/// <summary>
	/// This is the internal interface implemented by all interrupt managers (there's one of
	/// these per IProject).
	/// </summary>
	public interface IInterruptManager : IDebuggable, IThreadDebuggable, IKeyedEventSubscriber<InterruptibleEvent>
	{
		bool Enabled { get; set; }
		void Register(IInterruptible interruptible);
		void Deregister(IInterruptible interruptible);
		void SetBehaviour(IInterruptible interruptible, IInterruptBehaviour behaviour);
		IInterruptBehaviour GetBehaviour(IInterruptible interruptible);
		KeyValuePair<IInterruptible, IInterruptBehaviour>[] GetBehaviours();
		/// <summary>
		/// Runs the behaviour registered for the interruptible and may block the calling thread
		/// there.
		/// </summary>
		void Test<T>(IInterruptible interruptible, T data);
		void Test(IInterruptible interruptible);
	}
	#endregion

	#region IInterruptible
	public interface IInterruptible : IKeyedEventPublisher<InterruptibleEvent>
	{
		void Block();
		void Release();
		/// <summary>
		/// Releases one thread and leaves the rest blocked.
		/// </summary>
		void Release(int threadId);

		IInterruptBehaviour InterruptBehaviour { get; set; }

        Services.ThreadData GetData(int threadId);
        Services.ThreadData[] GetPropertyValues(int threadId, string[] hierarchicalParentPropertyName);
        Services.SetDataResult SetData(int threadId, string[] hierarchicalPropertyName, string data);
	}
	#endregion

    #region IMatchInfo
    /// <summary>
    /// Minimal database query data
    /// </summary>
    public interface IMatchInfo
    {
        IHierarchicalComponent Item { get; }
        KeyValuePair<string, string>[] Data { get; }
    }
    #endregion

    #region IPasswordCoordinator
    public interface IPasswordCoordinator
	{
		bool PasswordSet { get; }
		bool SetPassword(SecureString newPassword, SecureString oldPassword);
		bool TestPassword(SecureString password);
		bool TestPassword();
    }
    #endregion

	#region IPasswordRequester
	public interface IPasswordRequester : IKeyedEventPublisher<PasswordRequesterEvent>
    {
		/// <summary>
		/// The name of the group that controls the password
		/// </summary>
		string RequesterName { get; }
		void SetPasswordProvider(IPasswordProvider provider);
		IPasswordProvider GetPasswordProvider();
    }
    #endregion


	#region IPasswordProvider
	public interface IPasswordProvider
    {
		/// <summary>
		/// When declined is true, the user gave no password and the returned value should be
		/// ignored.
		/// </summary>
		SecureString GetPassword(IPasswordRequester requester, out bool declined);
		bool AutoDecline { get; set; }
    }
    #endregion

	#region IPlug
    public interface IPlug : IConnector
    {
        /// <summary>
        /// Determines whether the specified socket can connect.
		/// Does not check whether plug is already connected to that socket.
        /// </summary>
        /// <param name="socket">The socket.</param>
        /// <returns><c>true</c> if [can connect] [the specified socket]; otherwise, <c>false</c>.</returns>
		bool CanConnect(ISocket socket);

		/// <summary>
		/// Check to see if a connection would be possible and whether or not
		/// the sending socket would guarantee transmission to this plug
		/// </summary>
		/// <param name="socket"></param>
		/// <returns></returns>
		CanConnectResult GetCanConnectResult(ISocket socket);

        bool Connect(ISocket socket);
        ISocket[] GetSockets();

        bool Disconnect(ISocket socket);
        ISocket[] Disconnect();
    }
    #endregion

	#region IProjectParameter
	public interface IProjectParameter
    {
		bool Exposed { get; set; }

		string ParameterName { get; set; }
        string ParameterDescription { get; set; }

		object ParameterValue { get; set; }

		Type ParameterType { get; }

        FilterAndType Constraints { get; set; }
    }
    #endregion

	#region IRefreshable
	public interface IRefreshable
	{
		void Refresh(RefreshStrategy strategy);
        void Refresh(RefreshStrategy strategy, Func<bool> cancel);
	}
    #endregion

	#region IRemoteFeatureGroup
	public interface IRemoteFeatureGroup : IFeatureGroup, IRefreshable, IAbortable, IDisposable, IKeyedEventPublisher<FeatureGroupEvent>, ICallbackFacilitator, IInterruptFacilitator
    {
        event EventHandler OutputReceived;

		void Send(string socketName);
		void Send(string socketName, byte [] data);
	}
	#endregion

	#region ISignalPlug
	public interface ISignalPlug : IPlug
	{
		void Receive();
	}
	#endregion

	#region ISignalSocket
	public interface ISignalSocket : ISocket
    {
		void Send();
    }
	#endregion

	#region ISocket
	public interface ISocket : IConnector, IKeyedEventPublisher<SocketEvent>, IKeyedEventPublisher<InterruptibleEvent>
	{
        bool CanConnect(IPlug plug);

		/// <summary>
		/// Check to see if a connection would be possible and whether or not
		/// this socket guarantees transmission to the specified plug
		/// </summary>
		/// <param name="plug"></param>
		/// <returns></returns>
		CanConnectResult GetCanConnectResult(IPlug plug);

		bool Connect(IPlug plug);
		/// <summary>
		/// Position sets the index among this socket's plugs, which is the order MovePlug changes.
		/// </summary>
		bool Connect(int position, IPlug plug);
		IPlug[] GetPlugs();
		int GetPosition(IPlug plug);
		void MovePlug(int fromPosition, int toPosition);
		/// <summary>
		/// With multithreading, connected plugs can receive data concurrently, so plug order no
		/// longer fixes the order of delivery.
		/// </summary>
		bool UseMultithreading { get; set; }

		bool TransmissionGuaranteed(IPlug plug);

		bool Disconnect(IPlug plug);
        IPlug[] Disconnect();
	}
	#endregion

    #region ISocketHost
    public interface ISocketHost
    {
        /// <summary>
        /// Called when the socket could not deliver data to a plug, for example a plug whose
        /// transmission is not guaranteed.
        /// </summary>
        void NotifyFailedTransmission<T>(ISocket from, IPlug to, T data);
    }
    #endregion

    #region IThreadDebuggable
    public interface IThreadDebuggable
	{
		void Step(IInterruptible interruptible);
		void Step(IInterruptible interruptible, int threadId);
		void Resume(IInterruptible interruptible);
		void Resume(IInterruptible interruptible, int threadId);
	}
    #endregion

	#region IThreadWaitingRoom
	public interface IThreadWaitingRoom : IKeyedEventPublisher<InterruptibleEvent>, IInterruptible
	{
		void Enter(IInterruptManager manager, string interruptibleName);
		/// <summary>
		/// Returns data, which may have been changed through SetData while the thread was blocked,
		/// so callers should use the returned value.
		/// </summary>
		T Enter<T>(IInterruptManager manager, T data, string interruptibleName);
	}
	#endregion

    #region IHierarchicalComponent and related interfaces

    /// <summary>
    /// Common interface implemented by all Features that have an associated User Name.
    /// </summary>
    public interface IHierarchicalComponent
    {
        IHierarchicalName GetHierarchicalName();

        IHierarchicalName GetHierarchicalName(object root);

        KeyValuePair<string, string>[] GetMatchInfo(Regex regex);
    }

    public interface IHierarchicalComponentFinder
    {
        T Find<T>(string[] names) where T : class;

        /// <summary>
        /// A depth parameter limits how far the search descends through the hierarchy.
        /// </summary>
        IMatchInfo[] Find(Regex regex, bool includeEmbeddedElements, bool includeContainedElements, int depth);
    }
    #endregion
}
