/*
 * Hosts a project that takes TIn values and produces TOut values, passing values in and out.
 * CreateEntryAndExitHandlers wraps the entry plug in a Pipe and the exit socket in a
 * SocketDataHandler. EnterProject sends each incoming value through the pipe, HandleExitData
 * re-emits each exit value on ExitSocket, and CloseExitHandler releases the exit handler.
 */
using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeBrowser;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.Resources;
using System;
using System.Diagnostics.CodeAnalysis;

namespace DALLETRA.TransformFramework.Features.Transforms
{
    [Serializable]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true,
        TemplateNameKey = "Template_DataProjectHost", DescriptionKey = "Description_DataProjectHost")]
    [GenericParameter("TIn", typeof(TextResources), "GPD_DataProjectHost_TIn")]
    [GenericParameter("TOut", typeof(TextResources), "GPD_DataProjectHost_TOut")]
    public class DataProjectHost<TIn, TOut> : ProjectHostBase
    {
        [NonSerialized] private Pipe<TIn> m_entryPointPipe;
        [NonSerialized] private SocketDataHandler<TOut> m_exitDataHandler;

        public DataProjectHost()
        {
        }
        public DataProjectHost(string name) : base(name) { }
        
        protected override IPlug CreateEntryPoint(string name)
        {
            return CreatePlug<TIn>(name, EnterProject);
        }

        protected override ISocket CreateExitPoint(string name)
        {
            return CreateSocket<TOut>(name);
        }

        protected override void CloseExitHandler()
        {
            // The field is read once, so a replacement of the field cannot fall between the null
            // check and Close.
            var exitDataHandler = m_exitDataHandler;
            if (exitDataHandler != null)
            {
                exitDataHandler.Close();
            }
        }

        protected override bool CreateEntryAndExitHandlers(IPlug entryPoint, ISocket exitPoint)
        {
            // Cleared first, so a rejected project leaves no entry into the project being killed.
            m_entryPointPipe = null;
            // A null pipe means the entry could not be wired, and the project is refused.
            var inPipe = Pipe<TIn>.Create(entryPoint);
            var handlersCreated = inPipe != null;
            if (handlersCreated)
            {
                m_entryPointPipe = inPipe;
                m_exitDataHandler = new SocketDataHandler<TOut>(exitPoint, HandleExitData);
                // If the exit handler is not operable, both handlers are dropped and false is
                // returned. EnterProject then reports that no project is loaded.
                if (!m_exitDataHandler.IsOperable)
                {
                    m_exitDataHandler = null;
                    m_entryPointPipe = null;
                    handlersCreated = false;
                }
            }
            return handlersCreated;
        }

        protected virtual void EnterProject(TIn data)
        {
            // The field is read once, so the check and Transmit use the same pipe even if the
            // field is replaced in between.
            var pipe = m_entryPointPipe;
            if (pipe == null)
            {
                Throw(TextResources.ErrMsg_NoLoadedProject, true);
            }
            pipe.Transmit(data);
        }

        private void HandleExitData(TOut data)
        {
            TriggerSocket(ExitSocket, data);
        }
    }
}
