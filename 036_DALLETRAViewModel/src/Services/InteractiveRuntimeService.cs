/*
 * Puts one shared InteractiveRuntimeAdapter behind two exported contracts,
 * IInteractiveRuntimeService and IServiceHostProcessManager. Because the part is Shared, both
 * contracts resolve to the same instance. Every member forwards its arguments unchanged to the
 * adapter and adds no checks or state of its own. Discarding the service disposes the adapter.
 */
using System;
using DALLETRA.TransformFramework.Server;
using System.ComponentModel.Composition;
using DALLETRA.ViewModel.Reference;
using DALLETRA.Common;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Serialization;
using DALLETRA.Configuration;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.FrameworkAdapter;
using DALLETRA.OrthogonalRouter;
using DALLETRA.Events;
using DALLETRA.TransformFramework.Server.Services;
using DALLETRA.MvvmCore;
using DALLETRA.ResourceProvision;

namespace DALLETRA.ViewModel.Services
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IInteractiveRuntimeService))]
    [Export(typeof(IServiceHostProcessManager))]
    internal sealed class InteractiveRuntimeService : Discardable, IInteractiveRuntimeService, IServiceHostProcessManager
    {
        #region Private Members

        /// <summary>
        /// Created once in the constructor and owned by this service; it is disposed in
        /// OnDiscarding.
        /// </summary>
        private InteractiveRuntimeAdapter m_adapter;

        #endregion

        public InteractiveRuntimeService()
        {
            m_adapter = new InteractiveRuntimeAdapter();
        }

        public void Open()
        {
            m_adapter.Open();
        }

        public void Close()
        {
            m_adapter.Close();
        }

        public bool ServiceAvailable
        {
            get
            {
                return m_adapter.ServiceAvailable;
            }
        }

        /// <summary>
        /// Handlers are attached directly to the adapter's event, so the sender they receive is
        /// whatever the adapter passes, not this service.
        /// </summary>
        public event EventHandler<DALLETRA.Events.EventArgs<bool>> ServiceAvailabilityChanged
        {
            add
            {
                m_adapter.ServiceAvailabilityChanged += value;
            }
            remove
            {
                m_adapter.ServiceAvailabilityChanged -= value;
            }
        }

        /// <summary>
        /// Follows the Begin/End asynchronous pattern: the returned IKeyedAsyncResult is passed to
        /// EndExecute to obtain the IOperationResult.
        /// </summary>
        public IKeyedAsyncResult BeginExecute(IProject project, bool withFeedback, IProjectInteractionCallback serviceCallback, AsyncCallback userCallback, object stateObject)
        {
            return m_adapter.BeginExecute(project, withFeedback, serviceCallback, userCallback, stateObject);
        }

        /// <summary>
        /// Same as the overload above, but also passes an extra data object to the adapter.
        /// </summary>
        public IKeyedAsyncResult BeginExecute(IProject project, object data, bool withFeedback, IProjectInteractionCallback serviceCallback, AsyncCallback userCallback, object stateObject)
        {
            return m_adapter.BeginExecute(project, data, withFeedback, serviceCallback, userCallback, stateObject);
        }

        public IOperationResult EndExecute(IKeyedAsyncResult result)
        {
            return m_adapter.EndExecute(result);
        }

        /// <summary>
        /// Pause, Step and Resume each forward the int id. Their overloads also pass on a
        /// component, or a component and a thread id.
        /// </summary>
        public void Pause(int id)
        {
            m_adapter.Pause(id);
        }

        public void Step(int id)
        {
            m_adapter.Step(id);
        }

        public void Step(int id, IHierarchicalComponent component)
        {
            m_adapter.Step(id, component);
        }

        public void Step(int id, IHierarchicalComponent component, int threadId)
        {
            m_adapter.Step(id, component, threadId);
        }

        public void Resume(int id)
        {
            m_adapter.Resume(id);
        }

        public void Resume(int id, IHierarchicalComponent component)
        {
            m_adapter.Resume(id, component);
        }

        public void Resume(int id, IHierarchicalComponent component, int threadId)
        {
            m_adapter.Resume(id, component, threadId);
        }

        public ThreadData GetData(int id, IHierarchicalComponent component, int threadId)
        {
            return m_adapter.GetData(id, component, threadId);
        }

        /// <summary>
        /// The property-name array is passed to the adapter as is; one ThreadData is returned per
        /// value the adapter produces.
        /// </summary>
        public ThreadData[] GetPropertyValues(int id, IHierarchicalComponent component, int threadId, string[] hierarchicalParentPropertyName)
        {
            return m_adapter.GetPropertyValues(id, component, threadId, hierarchicalParentPropertyName);
        }

        public SetDataResult SetData(int id, IHierarchicalComponent component, int threadId, string[] hierarchicalPropertyName, string data)
        {
            return m_adapter.SetData(id, component, threadId, hierarchicalPropertyName, data);
        }

        /// <summary>
        /// Attaches the given interrupt behaviour to a component; ClearInterrupt below removes it
        /// by component alone.
        /// </summary>
        public void SetInterrupt(int id, IHierarchicalComponent component, IInterruptBehaviour behaviour)
        {
            m_adapter.SetInterrupt(id, component, behaviour);
        }

        public void ClearInterrupt(int id, IHierarchicalComponent component)
        {
            m_adapter.ClearInterrupt(id, component);
        }

        public void Stop(int id)
        {
            m_adapter.Stop(id);
        }

        #region Disposing

        /// <summary>
        /// Releases the adapter this service created in its constructor.
        /// </summary>
        protected override void OnDiscarding()
        {
            m_adapter.Dispose();
        }
        #endregion
    }
}
