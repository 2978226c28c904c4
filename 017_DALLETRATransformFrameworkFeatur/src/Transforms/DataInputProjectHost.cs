/*
 * Hosts a loaded project whose entry point takes data of type T. Values arriving on this feature's
 * entry plug are passed through a Pipe into the project, and the project's exit signal is relayed
 * on this feature's exit socket. The base class calls CreateEntryAndExitHandlers during each load
 * and calls CloseExitHandler before replacing a project.
 */
using System;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Events;
using DALLETRA.TypeBrowser;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.Transforms
{
	[Serializable]
	[GenericParameter("T", typeof(TextResources), Constants.GPD_DataInputProjectHost_T)]
	[Feature(ResourceType = typeof (TextResources), UserFacing = true, TemplateNameKey = Constants.Template_DataInputProjectHost, DescriptionKey = Constants.Description_DataInputProjectHost)]
	public class DataInputProjectHost<T> : ProjectHostBase
	{
		public DataInputProjectHost() { }
		public DataInputProjectHost(string name) : base(name) { }

		[NonSerialized] private Pipe<T> m_entryPointPipe;
		[NonSerialized] private SocketSignalHandler m_exitSignalHandler;

		protected override IPlug CreateEntryPoint(string name)
		{
			return CreatePlug<T>(name, EnterProject);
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
			m_entryPointPipe = null;
			Pipe<T> pipe = Pipe<T>.Create(entryPoint);
			// A null pipe from Create means the project's entry point cannot take T; returning
			// false leaves no pipe and no new exit handler bound.
			bool success = pipe != null;
			if (success)
			{
				m_entryPointPipe = pipe;
				m_exitSignalHandler = new SocketSignalHandler(exitPoint, HandleExitSignal);
			}
			return success;
		}

		protected virtual void EnterProject(T data)
		{
			// Read once into a local so the null check and the transmit see the same pipe, even if
			// a load replaces the field in the meantime.
			Pipe<T> entryPointPipe = m_entryPointPipe;
			if (entryPointPipe == null)
				Throw(TextResources.ErrMsg_NoLoadedProject, true);
			entryPointPipe.Transmit(data);
		}
		private void HandleExitSignal()
		{
			TriggerSocket(ExitSocket);
		}
	}
}
