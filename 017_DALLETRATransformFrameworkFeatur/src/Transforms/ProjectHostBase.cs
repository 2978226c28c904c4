/*
 * Loads a project supplied as this feature's resource and runs it as an embedded child, with its
 * entry and exit exposed through a plug and socket that subclasses create. A signal on Load
 * fetches the resource and replaces any current project. The old exit handler is closed and the
 * old project is torn down on a background thread. The new project is then prepared, bound to the
 * subclass's handlers, enabled and started, with its callbacks relayed in batch mode and a
 * one-member HostGroup placed beneath this feature's parent.
 */
using System;
using System.Threading;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Server.Services;
using DALLETRA.Events;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.Transforms
{
	[Serializable]
	[FeatureCategory(typeof (TextResources), "Category_Transforms")]
	[FeatureConnectorDescription("Entry", typeof(TextResources), Constants.FCD_ProjectHostBase_Entry)]
	[FeatureConnectorDescription("Exit", typeof(TextResources), Constants.FCD_ProjectHostBase_Exit)]
	[FeatureConnectorDescription("Load", typeof(TextResources), Constants.FCD_ProjectHostBase_Load)]
	public abstract class ProjectHostBase : ResourceBase<IProject>
	{
		[NonSerialized] private ISocket m_exitSocket;
		[NonSerialized] private IProject m_project;
		/// <summary>
		/// Guards against overlapping loads; it is set under SyncLock and cleared when the load
		/// ends, whether the load succeeds or throws.
		/// </summary>
		[NonSerialized] private bool m_loadInProgress;
		[NonSerialized] private HostGroup m_hostGroup;

		protected ProjectHostBase() { }
		protected ProjectHostBase(string name) : base(name) { }

		protected override void AddDefaultPlugs()
		{
			base.AddDefaultPlugs();
			AddPlug(Constants.PlugName_Load, LoadProject);
			// The subclass decides the entry plug's type, and that type decides which projects it
			// can host.
			IPlug entryPoint = CreateEntryPoint(Constants.PlugName_Entry);
			AddPlug(entryPoint);
		}

		protected override void AddDefaultSockets()
		{
			base.AddDefaultSockets();
			ISocket exitPoint = CreateExitPoint(Constants.SocketName_Exit);
			AddSocket(exitPoint);
		}

		protected ISocket ExitSocket
		{
			get
			{
				return m_exitSocket ?? (m_exitSocket = GetSocketByName(Constants.SocketName_Exit));
			}
		}

		protected abstract IPlug CreateEntryPoint(string name);
		protected abstract ISocket CreateExitPoint(string name);
		protected abstract void CloseExitHandler();
		protected abstract bool CreateEntryAndExitHandlers(IPlug entryPoint, ISocket exitPoint);

		protected virtual void LoadProject()
		{
			IProject replacement = GetResource();
			// A null resource leaves the current project in place.
			if (replacement != null)
				LoadProject(replacement);
		}
		private void LoadProject(IProject replacement)
		{             
			bool begin = false;
			// Test-and-set under the lock lets only one caller begin a load; a concurrent second
			// caller gets the ProjectBeingLoaded error instead of waiting.
			lock (SyncLock)
				if (!m_loadInProgress)
					m_loadInProgress = begin = true;
			if (begin)
			{
				try
				{
					// Closing the old exit handler first stops the outgoing project from
					// triggering this feature's Exit socket while it is being killed.
					CloseExitHandler();
					KillAsync(m_project);
					m_project = null;
					replacement.PrepareForExecution();
					// Handlers are bound before m_project is set, so an incompatible project
					// leaves no project loaded, as the previous one is already being killed.
					if (!CreateEntryAndExitHandlers(replacement.EntryPoint, replacement.ExitPoint))
						Throw(TextResources.ErrMsg_ProjectIncompatibleWithHost, true);
					m_project = replacement;
					replacement.Enabled = true;

					ICallbackRelayer relayer = GetCallbackRelayer();
					// The project's errors and writes go on to this host's relayer, while the
					// wrapper reports itself as a batch client.
					replacement.CallbackRelayer = new BatchCallbackRelayer(relayer);

			// divert callback traffic to a fictitious feature group
					m_hostGroup = new HostGroup(Name, replacement) { Parent = Parent };
					replacement.InterruptManager.Enabled = false;
					replacement.IsRunning = true;
				}
				finally
				{
					m_loadInProgress = false;
				}
			}
			else
				Throw(TextResources.ErrMsg_ProjectBeingLoaded, true);
		}

		private static void KillAsync(IProject project)
		{
			if (project != null)
			{
				// A background thread lets the load go on without waiting for the old project to
				// abort, and it does not keep the process alive.
				var thread = new Thread(Kill) {IsBackground = true};
				thread.Start(project);
			}
		}
		private static void Kill(object state)
		{
			try
			{
				var project = (IProject) state;
				// Running state, callbacks and parent are detached before Abort and Dispose, so
				// the dying project no longer reports through this host.
				project.IsRunning = false;
				project.CallbackRelayer = null;
				project.Parent = null;
				project.Abort();
				project.Dispose();
			}
			catch (ThreadAbortException)
			{
				// Without ResetAbort the runtime would raise the abort again at the end of this
				// catch block.
				Thread.ResetAbort();
			}
		}

		/// <summary>
		/// A read-only group holding only the hosted project; its constructor makes it the
		/// project's parent, and Add, Remove and Clear throw NotSupportedException.
		/// </summary>
		private sealed class HostGroup : FeatureGroup
		{
			private readonly IProject m_project;

			public HostGroup(string name, IProject project) : base(name)
			{
				m_project = project;
				project.Parent = this;
			}

			public override bool Add(IFeature feature)
			{
				throw new NotSupportedException();
			}
			protected override IFeature[] GetFeaturesInternal()
			{
				return new IFeature[] { m_project };
			}
			public override IFeature GetFeature(string name)
			{
				return m_project.Name != name ? null : m_project;
			}
			public override bool Remove(IFeature feature)
			{
				throw new NotSupportedException();
			}
			public override void Clear()
			{
				throw new NotSupportedException();
			}
		}

		private sealed class BatchCallbackRelayer : ICallbackRelayer
		{
			private readonly ICallbackRelayer m_relayer;

			public BatchCallbackRelayer(ICallbackRelayer relayer)
			{
				m_relayer = relayer;
			}

			public ClientMode ClientMode
			{
				get { return ClientMode.Batch; }
			}

	// interrupt service
			public void OnInterruptBlocked(string[] hierarchicalInterruptibleName, int threadId)
			{
				throw new NotImplementedException();
			}
			public void OnInterruptReleased(string[] hierarchicalInterruptibleName, int threadId)
			{
				throw new NotImplementedException();
			}

	// error service
			public void OnError(Error error)
			{
				PerformCallbackAction(r => r.OnError(error));
			}

	// status service
			public void OnEnabledChanged(string[] hierarchicalFeatureName, bool enabled)
			{
				throw new NotImplementedException();
			}
			public void OnBusyChanged(string[] hierarchicalFeatureName, bool busy)
			{
				throw new NotImplementedException();
			}
			public void OnLoadedChanged(string[] hierarchicalFeatureGroupName, bool loaded)
			{
				throw new NotImplementedException();
			}

	// output service
			public void OnWrite(string value)
			{
				PerformCallbackAction(r => r.OnWrite(value));
			}

			private void PerformCallbackAction(Action<ICallbackRelayer> action)
			{
				// When the wrapped relayer is null, the callback is dropped.
				ICallbackRelayer r = m_relayer;
				if (r != null)
					action(r);
			}
		}
	}
}
