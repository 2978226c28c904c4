/*
 * Declares the WCF contracts a client and the transform server use to run and debug a project.
 * IBasicProjectService loads a binary-encoded project with a signature and invokes it with or
 * without data, and its duplex callback pushes signals, output bytes and errors back.
 * IInterruptService pauses, steps and resumes execution, sets and clears interrupts, and reads or
 * edits a blocked thread's data; its callback reports when an interruptible blocks or releases.
 * Both service contracts require a session, and every operation asks for encrypted, signed
 * messages.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace DALLETRA.TransformFramework.Server.Services
{
    #region IErrorServiceCallback

    /// <summary>
    /// ICallbackRelayer and IBasicProjectServiceCallback both extend this contract, so one Error
    /// type reaches clients through either callback path.
    /// </summary>
    [ServiceContract]
    public interface IErrorServiceCallback
	{
        /// <summary>
        /// One-way: the sender does not wait for a reply, and a failure in the client's handler is
        /// not reported back to the caller.
        /// </summary>
        [OperationContract(
			Name = "OnError",
			Action = "http://www.vendor.example/transforms/2009/01/Controller/OnError",
			IsOneWay = true,
			ProtectionLevel = System.Net.Security.ProtectionLevel.EncryptAndSign)]
        void OnError(Error error);
	}
    #endregion

    #region IInterruptService
    /// <summary>
    /// Note: This isn't a normal service - it's implemented in the client, and may be used by the server
    /// to set and clear permanent interrupts, work with temporarily blocked threads and pause/resume all
    /// threads.  This service is implemented in every project, since every project can interrupt (all the 
    /// project's children).
    /// </summary>
    [ServiceContract(
        Name = "IInterruptService",
		Namespace = "http://www.vendor.example/transforms/2009/01",
        CallbackContract = typeof(IInterruptServiceCallback),
        SessionMode = SessionMode.Required)]
    public interface IInterruptService
    {
        // Operations used to pause and resume the current Project execution

        /// <summary>
        /// Pause the current (whole project) flow execution just prior to the next interruptible element.
        /// </summary>
        [OperationContract(
            Action = "http://www.vendor.example/transforms/2009/01/Controller/Pause",
            ReplyAction = "http://www.vendor.example/transforms/2009/01/Controller/PauseResponse",
            IsOneWay = false,
            IsInitiating = false,
            IsTerminating = false,
            ProtectionLevel = System.Net.Security.ProtectionLevel.EncryptAndSign)]
        void Pause();

        /// <summary>
        /// Step, StepSingle and StepSingleThread are overloads of one C# name. WCF needs a unique
        /// operation name per contract, so each overload gets its own Name and Action. With no
        /// arguments the call covers the whole project, and the others narrow it to one
        /// interruptible by hierarchical name, then to one thread.
        /// </summary>
        [OperationContract(
            Name = "Step",
            Action = "http://www.vendor.example/transforms/2009/01/Controller/Step",
            ReplyAction = "http://www.vendor.example/transforms/2009/01/Controller/StepResponse",
            IsOneWay = false,
            IsInitiating = false,
            IsTerminating = false,
            ProtectionLevel = System.Net.Security.ProtectionLevel.EncryptAndSign)]
        void Step();

        [OperationContract(
            Name = "StepSingle",
            Action = "http://www.vendor.example/transforms/2009/01/Controller/StepSingle",
            ReplyAction = "http://www.vendor.example/transforms/2009/01/Controller/StepSingleResponse",
            IsOneWay = false,
            IsInitiating = false,
            IsTerminating = false,
            ProtectionLevel = System.Net.Security.ProtectionLevel.EncryptAndSign)]
        void Step(string[] hierarchicalInterruptibleName);

		/// <summary>
		/// Mirrors the IThreadDebuggable Step overload that takes an interruptible and a thread id.
		/// </summary>
		[OperationContract(
            Name = "StepSingleThread",
            Action = "http://www.vendor.example/transforms/2009/01/Controller/StepSingleThread",
            ReplyAction = "http://www.vendor.example/transforms/2009/01/Controller/StepSingleThreadResponse",
            IsOneWay = false,
            IsInitiating = false,
            IsTerminating = false,
            ProtectionLevel = System.Net.Security.ProtectionLevel.EncryptAndSign)]
		void Step(string[] hierarchicalInterruptibleName, int threadId);

		/// <summary>
		/// Resume, ResumeSingle and ResumeSingleThread follow the same naming pattern as Step. Like
		/// every operation in this contract they are two-way with IsInitiating false, so each
		/// returns a reply and cannot be the first call of a session.
		/// </summary>
		[OperationContract(
            Name = "Resume",
			Action = "http://www.vendor.example/transforms/2009/01/Controller/Resume",
			ReplyAction = "http://www.vendor.example/transforms/2009/01/Controller/ResumeResponse",
            IsOneWay = false,
            IsInitiating = false,
            IsTerminating = false,
			ProtectionLevel = System.Net.Security.ProtectionLevel.EncryptAndSign)]
		void Resume();

        [OperationContract(
            Name = "ResumeSingle",
            Action = "http://www.vendor.example/transforms/2009/01/Controller/ResumeSingle",
            ReplyAction = "http://www.vendor.example/transforms/2009/01/Controller/ResumeSingleResponse",
            IsOneWay = false,
            IsInitiating = false,
            IsTerminating = false,
            ProtectionLevel = System.Net.Security.ProtectionLevel.EncryptAndSign)]
        void Resume(string[] hierarchicalInterruptibleName);

		[OperationContract(
            Name = "ResumeSingleThread",
            Action = "http://www.vendor.example/transforms/2009/01/Controller/ResumeSingleThread",
            ReplyAction = "http://www.vendor.example/transforms/2009/01/Controller/ResumeSingleThreadResponse",
            IsOneWay = false,
            IsInitiating = false,
            IsTerminating = false,
            ProtectionLevel = System.Net.Security.ProtectionLevel.EncryptAndSign)]
		void Resume(string[] hierarchicalInterruptibleName, int threadId);


        // Operations used to manage interrupts
        [OperationContract(
			Action = "http://www.vendor.example/transforms/2009/01/Controller/SetInterrupt",
			ReplyAction = "http://www.vendor.example/transforms/2009/01/Controller/SetInterruptResponse",
            IsOneWay = false,
            IsInitiating = false,
            IsTerminating = false,
			ProtectionLevel = System.Net.Security.ProtectionLevel.EncryptAndSign)]
		void SetInterrupt(string[] hierarchicalInterruptibleName, byte[] binaryEncodedInterruptBehaviour);

		/// <summary>
		/// ClearInterrupt takes only the name, while SetInterrupt also carries the interrupt
		/// behaviour as an opaque byte array.
		/// </summary>
		[OperationContract(
			Action = "http://www.vendor.example/transforms/2009/01/Controller/ClearInterrupt",
			ReplyAction = "http://www.vendor.example/transforms/2009/01/Controller/ClearInterruptResponse",
            IsOneWay = false,
            IsInitiating = false,
            IsTerminating = false,
			ProtectionLevel = System.Net.Security.ProtectionLevel.EncryptAndSign)]
		void ClearInterrupt(string[] hierarchicalInterruptibleName);


        // Operations used to monitor individual threads
		[OperationContract(
			Action = "http://www.vendor.example/transforms/2009/01/Controller/GetData",
			ReplyAction = "http://www.vendor.example/transforms/2009/01/Controller/GetDataResponse",
            IsOneWay = false,
            IsInitiating = false,
            IsTerminating = false,
			ProtectionLevel = System.Net.Security.ProtectionLevel.EncryptAndSign)]
		ThreadData GetData(string[] hierarchicalInterruptibleName, int threadId);

		/// <summary>
		/// Returns, for one thread, the entries below the property path in
		/// hierarchicalParentPropertyName. Each ThreadData carries its own name, type, value text,
		/// and read-only and null flags.
		/// </summary>
		[OperationContract(
			Action = "http://www.vendor.example/transforms/2009/01/Controller/GetPropertyValues",
			ReplyAction = "http://www.vendor.example/transforms/2009/01/Controller/GetPropertyValuesResponse",
            IsOneWay = false,
            IsInitiating = false,
            IsTerminating = false,
			ProtectionLevel = System.Net.Security.ProtectionLevel.EncryptAndSign)]
		ThreadData[] GetPropertyValues(string[] hierarchicalInterruptibleName, int threadId, string[] hierarchicalParentPropertyName);

		/// <summary>
		/// Writes a string value at a property path for one thread. SetDataResult reports whether
		/// the write succeeded, plus the stored value and its formatted form.
		/// </summary>
		[OperationContract(
			Action = "http://www.vendor.example/transforms/2009/01/Controller/SetData",
			ReplyAction = "http://www.vendor.example/transforms/2009/01/Controller/SetDataResponse",
            IsOneWay = false,
            IsInitiating = false,
            IsTerminating = false,
			ProtectionLevel = System.Net.Security.ProtectionLevel.EncryptAndSign)]
		SetDataResult SetData(string[] hierarchicalInterruptibleName, int threadId, string[] hierarchicalPropertyName, string data);
    }


    /// <summary>
	/// Note: this service is implemented by client (Editor, Transmogrifier and Debugger) only. The interrupt service
	/// can be invoked by the server to notify a client when a project has paused.
	/// </summary>
	[ServiceContract]
	public interface IInterruptServiceCallback
	{
		/// <summary>
		/// One-way, so the thread that blocks does not wait on the client. The name and thread id
		/// are the same pair a client passes to StepSingleThread or ResumeSingleThread.
		/// </summary>
		[OperationContract(
			IsOneWay = true,
			Name = "OnInterruptBlocked",
			Action = "http://www.vendor.example/transforms/2009/01/Controller/OnInterruptBlocked",
			ProtectionLevel = System.Net.Security.ProtectionLevel.EncryptAndSign)]
        void OnInterruptBlocked(string[] hierarchicalInterruptibleName, int threadId);

		/// <summary>
		/// Pairs with OnInterruptBlocked through the same hierarchical name and thread id.
		/// </summary>
		[OperationContract(
			IsOneWay = true,
			Name = "OnInterruptReleased",
			Action = "http://www.vendor.example/transforms/2009/01/Controller/OnInterruptReleased",
			ProtectionLevel = System.Net.Security.ProtectionLevel.EncryptAndSign)]
        void OnInterruptReleased(string[] hierarchicalInterruptibleName, int threadId);
    }
    #endregion

    #region IBasicProjectService

    /// <summary>
    /// Duplex and session-bound: the client must supply an IBasicProjectServiceCallback.
    /// EncryptAndSign on every operation needs a binding that can encrypt and sign, or WCF will not
    /// open the endpoint.
    /// </summary>
    [ServiceContract(
		Name = "IBasicProjectService",
		Namespace = "http://www.vendor.example/transforms/2009/01",
		CallbackContract = typeof(IBasicProjectServiceCallback),
		SessionMode = SessionMode.Required)]
	public interface IBasicProjectService : ILoaderService, ILimitedProjectService, IErrorService, IOutputService, ISessionEndService, IPingService
	{
		/// <summary>
		/// Within this interface, this is the only operation with IsInitiating true, so a session
		/// starts here and Invoke calls follow on it. The explicit SignedLoad name gives this
		/// overload its own wire operation name.
		/// </summary>
		[OperationContract(
			Name = "SignedLoad",
			Action = "http://www.vendor.example/transforms/2009/01/Controller/SignedLoad",
			ReplyAction = "http://www.vendor.example/transforms/2009/01/Controller/SignedLoadResponse",
			IsOneWay = false,
			IsInitiating = true,
			IsTerminating = false,
			ProtectionLevel = System.Net.Security.ProtectionLevel.EncryptAndSign)]
		void Load(ClientMode mode, byte[] binaryEncodedProject, string signature);

		/// <summary>
		/// SignalInvoke and DataInvoke give the two Invoke overloads distinct wire names. The
		/// signal form sends no payload.
		/// </summary>
		[OperationContract(
			Name = "SignalInvoke",
			Action = "http://www.vendor.example/transforms/2009/01/Controller/SignalInvoke",
			ReplyAction = "http://www.vendor.example/transforms/2009/01/Controller/SignalInvokeResponse",
			IsOneWay = false,
			IsInitiating = false,
			IsTerminating = false,
			ProtectionLevel = System.Net.Security.ProtectionLevel.EncryptAndSign)]
		void Invoke();

		/// <summary>
		/// Two-way, so the caller gets control back only after the service has processed the call,
		/// unlike the one-way output callbacks.
		/// </summary>
		[OperationContract(
			Name = "DataInvoke",
			Action = "http://www.vendor.example/transforms/2009/01/Controller/DataInvoke",
			ReplyAction = "http://www.vendor.example/transforms/2009/01/Controller/DataInvokeResponse",
			IsOneWay = false,
			IsInitiating = false,
			IsTerminating = false,
			ProtectionLevel = System.Net.Security.ProtectionLevel.EncryptAndSign)]
		void Invoke(byte[] data);
	}

	/// <summary>
	/// Every operation declared directly here is one-way, so pushing output never waits on the
	/// client.
	/// </summary>
	[ServiceContract]
	public interface IBasicProjectServiceCallback : IErrorServiceCallback, IOutputServiceCallback, ISessionEndServiceCallback, IPingService
	{
		[OperationContract(
			Name = "OnSignalReceived",
			Action = "http://www.vendor.example/transforms/2009/01/Controller/OnSignalReceived",
			IsOneWay = true,
			ProtectionLevel = System.Net.Security.ProtectionLevel.EncryptAndSign)]
		void OnSignalReceived();

		/// <summary>
		/// Carries output as raw bytes, whereas OnSignalReceived carries nothing.
		/// </summary>
		[OperationContract(
			Name = "OnDataReceived",
			Action = "http://www.vendor.example/transforms/2009/01/Controller/OnDataReceived",
			IsOneWay = true,
			ProtectionLevel = System.Net.Security.ProtectionLevel.EncryptAndSign)]
		void OnDataReceived(byte [] outputData);
	}

	#endregion

    #region ClientMode
    /// <summary>
    /// Aliases share numbers with the values above: ST and Batch are 0, Operation, GraphicsClient
    /// and Interactive are 1, and Unknown is 2. Because values repeat, ToString on 1 may return any
    /// of its names, and a switch cannot list an alias and its original as separate cases.
    /// </summary>
    public enum ClientMode
	{
		Batch,
		Interactive,
		Unknown,

		// Names the callers use for the values above.
		ST = Batch,
		Operation = Interactive,
		GraphicsClient = Interactive
	}
    #endregion
}
