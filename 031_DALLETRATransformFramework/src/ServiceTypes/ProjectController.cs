/*
 * Runs one deserialized project per session on a coordinator thread, in one of two modes. Start
 * runs it once: m_oneTimeExecution is set, and the first exit output closes the session as
 * Completed. Load prepares interrupts, the coordinator and the exit handler without running
 * anything. Invoke then sends input, and each exit output marks the project idle and is forwarded
 * to the facade, so Invoke can be called again. Both modes go through PreStart. A signal goes to
 * entry points with no data type, typed input goes through Pipe, and missing or unconvertible
 * input is logged before the session closes with an error reason.
 */
namespace DALLETRA.TransformFramework.ServiceTypes {

using System;
using System.Reflection;
using System.ServiceModel;
using System.Diagnostics;
using System.Threading;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Server.Services;
using DALLETRA.TransformFramework.Features;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.Events;
using DALLETRA.TypeBrowser;
using DALLETRA.Filters;
using DALLETRA.TransformFramework.Features.Utilities;
using FacadeAction = System.Action<ControllerFacade>;
using DALLETRA.LoggingApplicationBlockHelper;
using DALLETRA.Extensions;

public class ProjectController : Controller
					      , IFullProjectStatusService
                          , IFullProjectService
						  , IBasicProjectService
						  , ILoaderService
						  , ILimitedProjectService
						  , IErrorService
						  , IOutputService
						  , ISessionEndService
                          , IPingService
                          , IInterruptService
                          , IStatusService {

    public ProjectController() {
    }

    /// <summary>
    /// Resolves through the loaded project, so it is null until PreStart has run.
    /// </summary>
    protected override IHierarchicalComponentFinder Finder {
        get { return m_project; }
    }

    public override void Load(ClientMode mode, byte[] binaryEncodedFeature) {
        Load(mode, binaryEncodedFeature, null);
    }

    /// <summary>
    /// PreStart must run first because InitialiseInterrupts and Prepare both use the m_project it
    /// sets.
    /// </summary>
    public void Load(ClientMode mode, byte[] binaryEncodedProject, string signature) {
        PreStart(mode, binaryEncodedProject, signature);
        InitialiseInterrupts(m_project);
        
        Prepare(m_project);
        WriteProjectLoadedMessage(m_project);
    }
    public void Invoke() {
        if (CheckCanInvoke()) {
            if (m_project.EntryPoint.DataType == null) {
                ProjectStartInfo info = new ProjectStartInfo(m_project);
                Invoke(info);
            } else { //project needs data
                WriteMissingStartupData();
                CloseService(SessionEndReason.InputError);
            }
        }
    }

    public void Invoke(byte[] data) {
        if (CheckCanInvoke()) {
            ProjectStartInfo info;
            // When the entry point has no data type, a signal is sent and any supplied data is
            // ignored. Null data for a typed entry point closes the session with InputError.
            bool requiresSignal = m_project.EntryPoint.DataType == null;
            if (data == null && !requiresSignal) {
                WriteMissingStartupData();
                CloseService(SessionEndReason.InputError);
                return;
            }
            if (requiresSignal)
                info = new ProjectStartInfo(m_project);
            else {
                // Input is deserialized as a plain object; conversion to the entry point's type
                // happens later in SendData on the worker thread.
                object o = Deserialize<object>(data);
                info = new ProjectStartInfo(m_project, o);
            }
            Invoke(info);
        }
    }

    /// <summary>
    /// Start sets m_oneTimeExecution and Prepare clears it, so invoking is allowed only after Load.
    /// After Start, an invoke closes the session with ProjectInvokedAfterStart.
    /// </summary>
    private bool CheckCanInvoke() {
        bool result = !m_oneTimeExecution;
        if (!result) {
            WriteCannotInvokeStartedProject();
            CloseService(SessionEndReason.ProjectInvokedAfterStart);
        }
        return result;
    }

    public bool ProjectIsRunning {
        get { return m_project != null && m_project.IsRunning; }
    }

    /// <summary>
    /// Unlike Start(ProjectStartInfo), this does not call coordinator.Start, because Prepare
    /// already did during Load. With no coordinator nothing is sent and IsRunning is left
    /// unchanged.
    /// </summary>
    private void Invoke(ProjectStartInfo info) {
        ThreadCoordinator coordinator = Coordinator;
        if (coordinator != null) {
            coordinator.StartNewThread(new WaitCallback(Send), info);
            IProject project = info.Project;
            project.IsRunning = true;
        }
    }

    public override void Unload() {
        // Might call this method, followed by Load(...) with a different project. Must not close the session.
    }

    public void Start(ClientMode mode, byte[] binaryEncodedProject) {
        Start(mode, binaryEncodedProject, (string)null);
    }

	public void Start(ClientMode mode, byte[] binaryEncodedProject, string signature) {
        PreStart(mode, binaryEncodedProject, signature);

        // Interrupts are initialised only on the signal path here; a project that needs data
        // closes with InputError before anything runs.
        if (m_project.EntryPoint.DataType == null) {
		    InitialiseInterrupts(m_project);
            Start(m_project);
		} else {//project needs data
            WriteMissingStartupData();
            CloseService(SessionEndReason.InputError);
		}
    }
	
    public void Start(ClientMode mode, byte[] binaryEncodedProject, byte[] inputData) {
        Start(mode, binaryEncodedProject, inputData, null);
    }
	
	public void Start(ClientMode mode, byte[] binaryEncodedProject, byte[] inputData, string signature) {
        // Without input data this falls back to the signature overload, which handles both the
        // signal case and the missing-data case.
        if (inputData == null) {
            Start(mode, binaryEncodedProject, signature);
            return;
        }
        PreStart(mode, binaryEncodedProject, signature);
        InitialiseInterrupts(m_project);

        if (m_project.EntryPoint.DataType == null)
            Start(m_project);
		else {
			object o = Deserialize<object>(inputData);
			Start(m_project, o);
		}
    }

    protected static void CheckSignature(IProject project, string signature) {
        // Plain string comparison, so any difference, including case, fails the load with
        // InvalidOperationException.
        if (project.GetSignature() != signature)
            throw new InvalidOperationException("The project signature does not match the expected value.");
    }
	
	/// <summary>
	/// Steps run in order: the project is deserialized, its signature is checked only when one is
	/// given, and it is prepared and enabled. CallbackRelayer is set last so that project callbacks
	/// such as OnInterruptBlocked reach this controller.
	/// </summary>
	private void PreStart(ClientMode mode, byte[] binaryEncodedProject, string signature) {
        ClientMode = mode;
		m_project = Deserialize<IProject>(binaryEncodedProject);
        if (signature != null)
            CheckSignature(m_project, signature);
        m_project.PrepareForExecution();
		m_project.Enabled = true;
        m_project.CallbackRelayer = this;
	}

    public void Stop() {
        // Stop also runs from Dispose and works on a local copy of the current project.
        IProject project = m_project;
        Abort(project);
        InterruptManager.AllDisabled = true;
        CleanupInterrupts(project);
        Resume();
    }

    private void Start(IProject project) {
        ProjectStartInfo info = new ProjectStartInfo(project);
        Start(info);
    }

    private void Start(IProject project, object data) {
        ProjectStartInfo info = new ProjectStartInfo(project, data);
        Start(info);
    }

    private void Start(ProjectStartInfo info) {
        // The flag is set before the output handler exists, so an exit from this run takes the
        // close-session path.
        m_oneTimeExecution = true;
        IProject project = info.Project;
        WriteProjectStartingMessage(project);
        // The exit handler is created before the worker thread sends input, so output produced by
        // the run has a handler waiting.
        m_outputHandler = CreateProjectOutputHandler(project);
        ThreadCoordinator coordinator = Coordinator;
        coordinator.Start();
        coordinator.StartNewThread(new WaitCallback(Send), info);
        project.IsRunning = true;
    }

    /// <summary>
    /// This mirrors Start without sending input, leaving the project loaded until Invoke is called.
    /// </summary>
    private void Prepare(IProject project) {
        m_oneTimeExecution = false;
        WriteProjectLoadedMessage(project);
        m_outputHandler = CreateProjectOutputHandler(project);
        ThreadCoordinator coordinator = Coordinator;
        coordinator.Start();
    }

    private static void WriteProjectStartingMessage(IProject project) {
        LabHelper.Write(string.Format("Starting project '{0}'.", project.Name), s_labCategory,
                        5, 1, TraceEventType.Information);
    }
    private static void WriteProjectLoadedMessage(IProject project) {
        LabHelper.Write(string.Format("Project '{0}' has been loaded.", project.Name), s_labCategory,
                        5, 1, TraceEventType.Information);
    }
    private static void WriteOutputSignalReceived(IProject project) {
        LabHelper.Write(string.Format("Received exit signal from project '{0}'.", project.Name), s_labCategory,
                        5, 2, TraceEventType.Information);
    }
    private static void WriteOutputDataReceived(IProject project, object data) {
        LabHelper.Write(string.Format("Received exit data '{0}' from project '{1}'.", data, project.Name), s_labCategory,
                        5, 2, TraceEventType.Information);
    }
    private static void WriteMissingStartupData() {
        LabHelper.Write("Required project startup data was not supplied.", s_labCategory,
                        5, 3, TraceEventType.Information);
    }
    private static void WriteNotPossibleToConvertStartupData() {
        LabHelper.Write("It is not possible to convert the startup data to the type required by the project's entry point.", s_labCategory,
                        5, 4, TraceEventType.Information);
    }
    private static void WriteFailedToConvertStartupData() {
        LabHelper.Write("Failed to convert the startup data to the type required by the project's entry point.", s_labCategory,
                        5, 5, TraceEventType.Information);
    }
    private static void WriteCannotInvokeStartedProject() {
        LabHelper.Write("An attempt was made to invoke a started project.  If project invocation is required, the project must be loaded and not started.", s_labCategory,
                        5, 6, TraceEventType.Information);
    }


    private object CreateProjectOutputHandler(IProject project) {
        ISocket socket = project.ExitPoint;
        Type dataType = socket.DataType;
        // An exit point with no data type gets a signal handler. Otherwise reflection closes the
        // generic helper over the socket's type, so a DataType of int yields
        // CreateSocketDataHandler<int> with OutputDataHandler<int>.
        if (dataType == null) {
            return new SocketSignalHandler(socket, OutputSignalHandler);
        } else {
            // The lookup is by method name string, so renaming CreateSocketDataHandler makes mi
            // null.
            MethodInfo mi = typeof(ProjectController).GetMethod("CreateSocketDataHandler", BindingFlags.Instance | BindingFlags.NonPublic);
            MethodInfo mic = mi.MakeGenericMethod(dataType);
            return mic.Invoke(this, new object[] { socket });
        }
    }
    private object CreateSocketDataHandler<T>(ISocket socket) {
        Type type = typeof(SocketDataHandler<T>);
        GenericEventHandler<T> eh = new GenericEventHandler<T>(OutputDataHandler);
        return Activator.CreateInstance(type, socket, eh);
    }

    /// <summary>
    /// Runs on the coordinator thread; the state is the ProjectStartInfo passed by Start or Invoke.
    /// </summary>
    private void Send(object state) {
        ProjectStartInfo info = state as ProjectStartInfo;
        if (info.Project.EntryPoint.DataType == null)
            SendSignal(info.Project);
        else
            SendData(info.Project, info.Data);
    }

    private void SendSignal(IProject project) {
        // A signal entry point is expected to be an ISignalPlug; its Receive starts the run.
        ISignalPlug plug = project.EntryPoint as ISignalPlug;
        plug.Receive();
    }

    private void SendData(IProject project, object data) {
        IPlug plug = project.EntryPoint;
        Type t = data.GetType();

        MethodInfo convertReceiveMI;
        // Pipe.Create picks a conversion from the data's runtime type to the plug. It returns null
        // when none exists, and the MethodInfo it gives back returns whether conversion succeeded.
        object pipe = Pipe.Create(t, plug, out convertReceiveMI);

        if (pipe == null) {//can't send data of that type
            WriteNotPossibleToConvertStartupData();
            CloseService(SessionEndReason.RuntimeError);
        } else {
            bool result = (bool)convertReceiveMI.Invoke(pipe, new object[] { data });
            if (!result) { //conversion failed
                WriteFailedToConvertStartupData();
                CloseService(SessionEndReason.RuntimeError);
            }
        }
    }

    private void OutputSignalHandler() {
        WriteOutputSignalReceived(m_project);
        FacadeAction action = f => f.EmitProjectSignal();
        // In one-time mode the session closes as Completed and the emit runs as part of closing.
        // When loaded, the project is marked idle and the session stays open for another Invoke.
        if (m_oneTimeExecution) 
            CloseService(SessionEndReason.Completed, action);
        else {
            m_project.IsRunning = false;
            PerformFacadeAction(action);
        }
    }

    private void OutputDataHandler<T>(T data) {
        WriteOutputDataReceived(m_project, data);
        // The data is captured by the lambda and emitted when the facade action runs.
        FacadeAction action = f => f.EmitProjectData(data);
        if (m_oneTimeExecution)
            CloseService(SessionEndReason.Completed, action);
        else {
            m_project.IsRunning = false;
            PerformFacadeAction(action);
        }
    }
    
    public override void OnInterruptBlocked(string[] hierarchicalInterruptibleName, int threadId) {
        // All interrupts are paused before the base class reports the block.
        InterruptManager.PauseAll();
        base.OnInterruptBlocked(hierarchicalInterruptibleName, threadId);
    }

    protected override void Dispose(bool disposing) {
        // Stop runs only when disposing, while base disposal and project disposal run in finally
        // even if Stop throws.
        try {
            if (disposing)
                Stop(); //destructors in project might need to be called
        } finally {
            base.Dispose(disposing);
            m_project.Dispose();
        }
    }

    private IProject m_project;
    private object m_outputHandler;
    /// <summary>
    /// True after Start and false after Load; this decides whether exit output ends the session and
    /// whether Invoke is allowed.
    /// </summary>
    private bool m_oneTimeExecution;

    private static readonly string s_labCategory = "ProjectController";
}
}
