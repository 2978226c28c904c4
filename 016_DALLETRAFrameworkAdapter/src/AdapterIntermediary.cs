/*
 * Defines two concrete one-time execution adapters and a non-generic wrapper around them. One
 * adapter is built on the status-reporting project service and the other on the plain project
 * service. The abstract AdapterIntermediary declares the interactive operations without type
 * parameters. AdapterIntermediary<T, U> forwards each of them to a wrapped adapter, so callers can
 * hold either kind of adapter through one type. Every forward is one call on the wrapped adapter,
 * except Stop, which becomes Terminate.
 */
using DALLETRA.Common;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Server.Services;
using System;

namespace DALLETRA.FrameworkAdapter
{
    /// <summary>
    /// Closes the generic base over IFullProjectStatusService. Each constructor passes its
    /// arguments to the base unchanged.
    /// </summary>
    internal sealed class WithStatusOneTimeExecutionAdapter :
        InteractiveOneTimeExecutionAdapterBase<IFullProjectStatusService>
    {
        public WithStatusOneTimeExecutionAdapter()
            : base()
        { }

        /// <summary>
        /// The endpoint URI and binding go straight to the base, which connects with them.
        /// </summary>
        public WithStatusOneTimeExecutionAdapter(string hostEndpointUri, System.ServiceModel.Channels.Binding binding)
            : base(hostEndpointUri, binding)
        { }

        /// <summary>
        /// Here the endpoint is chosen by the name of an endpoint configuration instead of by URI
        /// and binding.
        /// </summary>
        public WithStatusOneTimeExecutionAdapter(string endpointConfigurationName)
            : base(endpointConfigurationName)
        { }
    }

    /// <summary>
    /// Has the same shape as the status adapter, but is closed over IFullProjectService.
    /// </summary>
    internal sealed class WithoutStatusOneTimeExecutionAdapter :
        InteractiveOneTimeExecutionAdapterBase<IFullProjectService>
    {
        public WithoutStatusOneTimeExecutionAdapter()
            : base()
        { }

        public WithoutStatusOneTimeExecutionAdapter(string hostEndpointUri, System.ServiceModel.Channels.Binding binding)
            : base(hostEndpointUri, binding)
        { }

        public WithoutStatusOneTimeExecutionAdapter(string endpointConfigurationName)
            : base(endpointConfigurationName)
        { }
    }

    /// <summary>
    /// Is non-generic, so code can store and fetch either closed AdapterIntermediary&lt;T, U&gt;
    /// through a single type without knowing T or U.
    /// </summary>
    internal abstract class AdapterIntermediary
    {
        /// <summary>
        /// Is one half of a Begin/End pair. The IAsyncResult returned here is what EndExecute must
        /// later receive.
        /// </summary>
        public abstract IAsyncResult BeginExecute(
            IProject project, AsyncCallback userCallback, object stateObject);

        public abstract IAsyncResult BeginExecute(IProject project, object data,
            AsyncCallback userCallback, object stateObject);

        public abstract void Pause();

        public abstract void Step();

        public abstract void Step(IHierarchicalComponent component);

        public abstract void Step(IHierarchicalComponent component, int threadId);

        public abstract void Resume();

        public abstract void Resume(IHierarchicalComponent component);

        public abstract void Resume(
            IHierarchicalComponent component, int threadId);

        public abstract void Stop();

        public abstract void SetInterrupt(IHierarchicalComponent component, 
            IInterruptBehaviour behaviour);

        public abstract void ClearInterrupt(IHierarchicalComponent component);

        public abstract ThreadData GetData(
            IHierarchicalComponent component, int threadId);

        public abstract ThreadData[] GetPropertyValues(
            IHierarchicalComponent component, int threadId,
            string[] hierarchicalParentPropertyName);

        public abstract SetDataResult SetData(IHierarchicalComponent component,
            int threadId, string[] hierarchicalPropertyName, string data);

        public abstract IOperationResult EndExecute(IAsyncResult result);
    }

    /// <summary>
    /// Because of the U constraint, IFullProjectStatusService can serve as U in the status variant
    /// only because it converts to IFullProjectService.
    /// </summary>
    internal sealed class AdapterIntermediary<T, U> : AdapterIntermediary
        where T : InteractiveOneTimeExecutionAdapterBase<U>
        where U : IFullProjectService
    {
        /// <summary>
        /// Is assigned once in the constructor and is never null afterwards, so the forwarding
        /// methods do no null checks.
        /// </summary>
        private T m_adapter;
    
        public AdapterIntermediary(T adapter)
        { 
            // Rejects a null adapter at construction, so the failure appears here and not on the
            // first forwarded call.
            ArgumentValidator.CheckForNullReference(adapter, "adapter");
            
            m_adapter = adapter;
        }

        public override IAsyncResult BeginExecute(
            IProject project, AsyncCallback userCallback, object stateObject)
        {
            return m_adapter.BeginExecute(
                project, userCallback, stateObject);
        }

        public override IAsyncResult BeginExecute(
            IProject project, object data, AsyncCallback userCallback, object stateObject)
        {
            return m_adapter.BeginExecute(
                    project, data, userCallback, stateObject);
        }

        public override void Pause()
        {
            m_adapter.Pause();
        }

        public override void Step()
        {
            m_adapter.Step();
        }

        public override void Step(IHierarchicalComponent component)
        {
            m_adapter.Step(component);
        }

        public override void Step(IHierarchicalComponent component, int threadId)
        {
            m_adapter.Step(component, threadId);
        }

        public override void Resume()
        {
            m_adapter.Resume();
        }

        public override void Resume(IHierarchicalComponent component)
        {
            m_adapter.Resume(component);
        }

        public override void Resume(
            IHierarchicalComponent component, int threadId)
        {
            m_adapter.Resume(component, threadId);
        }

        /// <summary>
        /// Stop has no direct counterpart on the adapter and is mapped to Terminate.
        /// </summary>
        public override void Stop()
        {
            m_adapter.Terminate();
        }

        public override void SetInterrupt(IHierarchicalComponent component, 
            IInterruptBehaviour behaviour)
        {
            m_adapter.SetInterrupt(component, behaviour);
        }

        public override void ClearInterrupt(IHierarchicalComponent component)
        {
            m_adapter.ClearInterrupt(component);
        }

        public override ThreadData GetData(
            IHierarchicalComponent component, int threadId)
        {
            return m_adapter.GetData(component, threadId);
        }

        public override ThreadData[] GetPropertyValues(
            IHierarchicalComponent component, int threadId,
            string[] hierarchicalParentPropertyName)
        {
            // The property path is passed through as given, and the returned array comes back
            // unchanged.
            return (m_adapter.GetPropertyValues(
                component, threadId, hierarchicalParentPropertyName));
        }

        public override SetDataResult SetData(IHierarchicalComponent component,
            int threadId, string[] hierarchicalPropertyName, string data)
        {
            return m_adapter.SetData(
                component, threadId, hierarchicalPropertyName, data);
        }

        /// <summary>
        /// Must run on the same wrapped adapter that began the execution, so the same intermediary
        /// has to be kept between the two calls.
        /// </summary>
        public override IOperationResult EndExecute(IAsyncResult result)
        {
            return m_adapter.EndExecute(result);
        }
    }
}
