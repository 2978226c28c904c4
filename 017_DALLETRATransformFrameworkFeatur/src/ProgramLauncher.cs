/*
 * Starts external programs from the stored FileName and Arguments. Each launch gets a fresh Guid,
 * which is sent on ProcessId. Later Close, Kill and KillAll inputs refer to running processes only
 * through these Guids, via a Guid-to-Process dictionary. Every read or write of that dictionary
 * locks on the dictionary itself. Closing or killing a process removes its entry even when the
 * action fails. Abort kills every tracked process and empties the map.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features
{
  /// <summary>
  /// Launches a program.
  /// </summary>
  [Feature(TemplateNameKey = "Template_ProgramLauncher", DescriptionKey = "Description_ProgramLauncher",
    UserFacing = true, ResourceType = typeof(TextResources)), FeatureConnectorDescription("FileName",
    typeof(TextResources), "FCD_ProgramLauncher_FileName"), FeatureConnectorDescription("Arguments",
    typeof(TextResources), "FCD_ProgramLauncher_Arguments"), FeatureConnectorDescription("Launch", typeof(TextResources),
    "FCD_ProgramLauncher_Launch"), FeatureConnectorDescription("Close", typeof(TextResources),
    "FCD_ProgramLauncher_Close"), FeatureConnectorDescription("Kill", typeof(TextResources),
    "FCD_ProgramLauncher_Kill"), FeatureConnectorDescription("ProcessId", typeof(TextResources),
    "FCD_ProgramLauncher_ProcessId"), FeatureConnectorDescription("KillAll", typeof(TextResources),
    "FCD_ProgramLauncher_KillAll")]
  [Serializable]
  public class ProgramLauncher : BusyCoordinator
  {
    /// <summary>
    /// Serialized settings that the FileName and Arguments plugs overwrite. Launch reads them at
    /// call time, so later changes affect only later launches.
    /// </summary>
    private string m_fileName;
    private string m_arguments;

    [NonSerialized]
    private ISocket m_processIdSocket;

    /// <summary>
    /// Holds only processes this instance started and has not yet closed or killed. It is
    /// non-serialized and rebuilt empty in InitialiseNonSerialisedState, so restored instances
    /// track nothing.
    /// </summary>
    [NonSerialized]
    private Dictionary<Guid, Process> m_extantProcesses;

    public ProgramLauncher()
      : base()
    {
    }

    public ProgramLauncher(string name)
      : base(name)
    {
    }

    protected override void InitialiseNonSerialisedState()
    {
      base.InitialiseNonSerialisedState();
      m_extantProcesses = new Dictionary<Guid, Process>();
    }

    [LocalizedCategory(typeof(TextResources), "Category_Operation"), LocalizedDescription(typeof(TextResources),
      "LD_ProgramLauncher_FileName")]
    public string FileName
    {
      get { return m_fileName; }
      set { m_fileName = value; }
    }

    [LocalizedCategory(typeof(TextResources), "Category_Operation"), LocalizedDescription(typeof(TextResources),
      "LD_ProgramLauncher_Arguments")]
    public string Arguments
    {
      get { return m_arguments; }
      set { m_arguments = value; }
    }

    protected override void AddDefaultPlugs()
    {
      base.AddDefaultPlugs();
      this.AddPlug<string>("FileName", SetFileName);
      this.AddPlug<string>("Arguments", SetArguments);
      this.AddPlug("Launch", Launch);
      this.AddPlug<Guid>("Close", CloseProcess);
      this.AddPlug<Guid>("Kill", KillProcess);
      this.AddPlug("KillAll", KillAllProcesses);
    }

    protected override void AddDefaultSockets()
    {
      base.AddDefaultSockets();
      this.AddSocket<Guid>("ProcessId");
    }

    protected ISocket ProcessIdSocket
    {
      get
      {
        if (m_processIdSocket == null)
        {
          m_processIdSocket = GetSocketByName("ProcessId");
        }

        return m_processIdSocket;
      }
    }

    protected virtual void SetFileName(string fileName)
    {
      FileName = fileName;
    }

    protected virtual void SetArguments(string arguments)
    {
      Arguments = arguments;
    }

    protected virtual void Launch()
    {
      Process process = new Process();
      ProcessStartInfo startInfo = process.StartInfo;
      startInfo.FileName = FileName;
      startInfo.Arguments = Arguments;

      Guid processId = Guid.NewGuid();
      try
      {
        process.Start();

        lock (m_extantProcesses)
        {
          // Registered only after Start succeeds, so a failed launch leaves no entry to close or
          // kill.
          m_extantProcesses[processId] = process;
        }
      }
      catch (Exception e)
      {
        // The original exception is passed along with a message naming the file and arguments.
        Throw(string.Format(TextResources.ErrMsg_ProgramLaunchFailed, startInfo.FileName, startInfo.Arguments), e,
          true);
      }

      TriggerSocket(ProcessIdSocket, processId);
    }

    protected virtual void CloseProcess(Guid processId)
    {
      ActionProcess(processId, (p) =>
      {
        // CloseMainWindow only asks a windowed program to exit. Close then frees the Process
        // object's resources without waiting for the program to end.
        p.CloseMainWindow();
        p.Close();
      });
    }

    protected virtual void KillProcess(Guid processId)
    {
      ActionProcess(processId, (p) =>
      {
        p.Kill();
      });
    }

    private void ActionProcess(Guid processId, Action<Process> action)
    {
      // An unknown or already removed Guid makes the call do nothing.
      Process process = GetProcess(processId);

      if (process != null)
      {
        try
        {
          try
          {
            // Any exception from the action is swallowed. The finally block still drops the entry,
            // so a Guid can be acted on at most once.
            action(process);
          }
          catch { }
        }
        finally
        {
          lock (m_extantProcesses)
          {
            m_extantProcesses.Remove(processId);
          }
        }
      }
    }

    protected Process GetProcess(Guid processId)
    {
      Process process;
      lock (m_extantProcesses)
      {
        return m_extantProcesses.TryGetValue(processId, out process) ? process : null;
      }
    }

    public override void Abort()
    {
      base.Abort();
      // Runs after the base abort so no started program outlives the aborted instance.
      KillAllProcesses();
    }

    protected virtual void KillAllProcesses()
    {
      lock (m_extantProcesses)
      {
        foreach (var process in m_extantProcesses.Values)
        {
          try
          {
            // Failures such as an already exited process are ignored, so one bad entry does not
            // stop the others from being killed.
            process.Kill();
          }
          catch { }
        }
        m_extantProcesses.Clear();
      }
    }
  }
}
