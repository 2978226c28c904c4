/*
 * Hosts a project whose entry takes a plain signal and whose exit delivers values of T, and
 * re-emits each exit value on this feature's ExitSocket. CreateEntryAndExitHandlers binds the
 * entry plug and wraps the exit socket in a SocketDataHandler. EnterProject then signals the
 * project, and CloseExitHandler releases the exit handler.
 */
using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeBrowser;
using DALLETRA.TransformFramework.Connections;
using System;
using System.Diagnostics.CodeAnalysis;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.Transforms
{
    [Serializable]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true,
        TemplateNameKey = "Template_DataOutputProjectHost", DescriptionKey = "Description_DataOutputProjectHost")]
    [GenericParameter("T", typeof(TextResources), "GPD_DataOutputProjectHost_T")]
    public class DataOutputProjectHost<T> : ProjectHostBase
    {
        [NonSerialized] private ISignalPlug m_entryPoint;
        [NonSerialized] private SocketDataHandler<T> m_exitDataHandler;

        public DataOutputProjectHost()
        {
        }

        public DataOutputProjectHost(string name)
            : base(name)
        {
        }

        protected override IPlug CreateEntryPoint(string name)
        {
            return CreatePlug(name, EnterProject);
        }

        protected override ISocket CreateExitPoint(string name)
        {
            return CreateSocket<T>(name);
        }

        protected override void CloseExitHandler()
        {
            // The field is read once into a local, so the null check and the Close call use the
            // same handler even if the field is replaced in between.
            var exitDataHandler = m_exitDataHandler;
            if (exitDataHandler != null)
            {
                exitDataHandler.Close();
            }
        }

        protected override bool CreateEntryAndExitHandlers(IPlug entryPoint, ISocket exitPoint)
        {
            // Cleared first, so a rejected project leaves no entry into the project being killed.
            m_entryPoint = null;
            // An exit point with no data type is refused, and no handlers are built.
            var handlersCreated = (exitPoint.DataType != null);
            if (handlersCreated)
            {
                // The entry plug is cast to ISignalPlug because the entry carries no data.
                m_entryPoint = (ISignalPlug) entryPoint;
                m_exitDataHandler = new SocketDataHandler<T>(exitPoint, HandleExitData);
                // If the handler is not operable, it is discarded together with the entry and
                // false is returned. EnterProject then reports that no project is loaded.
                if (!m_exitDataHandler.IsOperable)
                {
                    m_exitDataHandler = null;
                    m_entryPoint = null;
                    handlersCreated = false;
                }
            }
            return handlersCreated;
        }

        protected virtual void EnterProject()
        {
            // A local copy, for the same reason as in CloseExitHandler.
            var entryPoint = m_entryPoint;
            if (entryPoint == null)
            {
                Throw(TextResources.ErrMsg_NoLoadedProject, true);
            }
            entryPoint.Receive();
        }

        private void HandleExitData(T data)
        {
            TriggerSocket(ExitSocket, data);
        }
    }
}
