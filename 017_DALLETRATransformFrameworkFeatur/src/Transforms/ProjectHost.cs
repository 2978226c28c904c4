/*
 * Hosts a loaded project whose entry point is a data-less signal. A signal on this feature's entry
 * plug makes the project's entry point receive, and the project's exit signal is relayed on this
 * feature's exit socket.
 */
using System;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Events;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.Transforms
{
	[Serializable]
	[Feature(ResourceType = typeof (TextResources), UserFacing = true, TemplateNameKey = Constants.Template_ProjectHost, DescriptionKey = Constants.Description_ProjectHost)]
	public class ProjectHost : ProjectHostBase
	{
		public ProjectHost() { }
		public ProjectHost(string name) : base(name) { }

		[NonSerialized] private ISignalPlug m_entryPoint;
		[NonSerialized] private SocketSignalHandler m_exitSignalHandler;

		protected override IPlug CreateEntryPoint(string name)
		{
			return CreatePlug(name, EnterProject);
		}
		protected override ISocket CreateExitPoint(string name)
		{
			return CreateSocket(name);
		}

		protected override void CloseExitHandler()
		{
			SocketSignalHandler handler = m_exitSignalHandler;
			if (handler != null)
				handler.Close();
		}

		protected override bool CreateEntryAndExitHandlers(IPlug entryPoint, ISocket exitPoint)
		{
			// Cleared first, so a rejected project leaves no entry into the project being killed.
			m_entryPoint = null;
			// Only entry points with no data type are accepted, which is what makes the
			// ISignalPlug cast below hold; a typed entry point means the project is rejected.
			bool success = entryPoint.DataType == null;
			if (success)
			{
				m_entryPoint = (ISignalPlug) entryPoint;
				m_exitSignalHandler = new SocketSignalHandler(exitPoint, HandleExitSignal);
			}
			return success;
		}

		protected virtual void EnterProject()
		{
			// Copied to a local so the check and the Receive call use the same reference.
			ISignalPlug entryPoint = m_entryPoint;
			if (entryPoint == null)
				Throw(TextResources.ErrMsg_NoLoadedProject, true);
			entryPoint.Receive();
		}
		private void HandleExitSignal()
		{
			TriggerSocket(ExitSocket);
		}
	}
}
