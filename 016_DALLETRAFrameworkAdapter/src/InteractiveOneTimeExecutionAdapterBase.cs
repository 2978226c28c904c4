/*
 * Adds interactive runs of an in-memory project on top of the one-time execution adapter. It
 * reports Interactive mode and the editor-usage licence option, lets an IProject be run
 * asynchronously with or without data, and forwards debug commands to the service channel.
 * Components are addressed on the wire by the array form of their hierarchical name. Each host
 * callback is first handled by the base class and then relayed to the optional Callback.
 * EndExecute ends project runs started here and passes any other result to the base EndExecute.
 */
#region Using Directives

using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

using DALLETRA.LicenceFacilitator;
using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Server.Services;

#endregion

namespace DALLETRA.FrameworkAdapter
{
	internal abstract class InteractiveOneTimeExecutionAdapterBase<T> : OneTimeExecutionAdapterBase<T> where T : IFullProjectService
	{
		#region Fields

		/// <summary>
		/// Stored by the matching BeginExecute overload so EndExecute can call EndInvoke on the
		/// same delegate instance that BeginInvoke was called on; null when no such run awaits its
		/// EndExecute.
		/// </summary>
		private Func<IProject, IOperationResult> m_executeProjectNoDataNoSigFunc;
		private Func<IProject, object, IOperationResult> m_executeProjectWithDataNoSigFunc;

		#endregion

		#region Constructors

		protected InteractiveOneTimeExecutionAdapterBase()
		{ }

		protected InteractiveOneTimeExecutionAdapterBase(string hostEndpointUri, Binding binding)
			: base(hostEndpointUri, binding)
		{ }

		protected InteractiveOneTimeExecutionAdapterBase(string endpointConfigurationName)
			: base(endpointConfigurationName)
		{ }

		#endregion

		#region Overridden Properties

		internal override LicenceOption RequiredLicenceOption
		{
			get { return LicenceOption.EditorUsage; }
		}

		/// <summary>
		/// Passed as the first argument of every channel.Start call in the base class.
		/// </summary>
		internal override ClientMode Mode
		{
			get { return ClientMode.Interactive; }
		}

		#endregion

		#region Execute

		// Async Execute project with no data and no signature

		public IAsyncResult BeginExecute(IProject project, AsyncCallback userCallback, object stateObject)
		{
			// Throws InvalidOperationException while an earlier run still holds an initiate
			// handle, which lasts until that run has sent Start, so the clash surfaces on the
			// caller's thread instead of inside the pooled call.
			CreateInitiateOpWaitHandle();

			// The one-parameter delegate type binds to the base class's internal
			// Execute(IProject), not to the private two-parameter overload below.
			m_executeProjectNoDataNoSigFunc = Execute;

			// BeginInvoke runs Execute on a thread-pool thread and calls userCallback when it
			// returns; the result must be collected through EndExecute.
			return m_executeProjectNoDataNoSigFunc.BeginInvoke(project, userCallback, stateObject);
		}

		// Async Execute project with data and no signature

		public IAsyncResult BeginExecute(IProject project, object data, AsyncCallback userCallback, object stateObject)
		{
			CreateInitiateOpWaitHandle();

			// Binds to the private Execute(IProject, object) below.
			m_executeProjectWithDataNoSigFunc = Execute;

			return m_executeProjectWithDataNoSigFunc.BeginInvoke(project, data, userCallback, stateObject);
		}

		// Execute project with data and no signature

		private IOperationResult Execute(IProject project, object data)
		{
			// The base data overload calls this acquirer after creating its wait handles,
			// serialises data, sends both byte arrays to channel.Start, then blocks until the run
			// concludes.
			return base.Execute(delegate
			{
				return LoadProject(project);
			}, data);
		}

		#endregion
		
		#region EndExecute

		public override IOperationResult EndExecute(IAsyncResult result)
		{
			// Local copies keep the null checks and the EndInvoke call on the same delegates.
			Func<IProject, IOperationResult> executeProjectNoDataNoSigFunc = m_executeProjectNoDataNoSigFunc;
			Func<IProject, object, IOperationResult> executeProjectWithDataNoSigFunc = m_executeProjectWithDataNoSigFunc;

			// For example, a run begun with BeginExecute(filePath, userCallback, stateObject)
			// leaves both fields null, so the base class ends it, and the base throws when it has
			// no execution in progress either.
			if (executeProjectNoDataNoSigFunc == null && executeProjectWithDataNoSigFunc == null)
				return base.EndExecute(result);
		    
            IOperationResult operationResult;

			try
			{
				// If both fields are set, the no-data delegate is the one ended.
				if (executeProjectNoDataNoSigFunc != null)
					operationResult = executeProjectNoDataNoSigFunc.EndInvoke(result);
				else
					operationResult = executeProjectWithDataNoSigFunc.EndInvoke(result);
			}
			finally
			{
				// Cleared only after EndInvoke completes, so while the run is still going a second
				// EndExecute also reaches EndInvoke.
				m_executeProjectNoDataNoSigFunc = null;
				m_executeProjectWithDataNoSigFunc = null;
			}

	        return operationResult;
		}

		#endregion

		#region Debug Operations

		public void Pause()
		{
			PerformServiceAction(delegate(T channel) { channel.Pause(); });
		}

		public void Step()
		{
			PerformServiceAction(delegate(T channel) { channel.Step(); });
		}

		/// <summary>
		/// The component's hierarchical name is sent as an array; the overloads taking a thread id
		/// pass it along as well.
		/// </summary>
		public void Step(IHierarchicalComponent component)
		{
			PerformServiceAction(delegate(T channel) { channel.Step(component.GetHierarchicalName().ToArray()); });
		}

		public void Step(IHierarchicalComponent component, int threadId)
		{
			PerformServiceAction(delegate(T channel) { channel.Step(component.GetHierarchicalName().ToArray(), threadId); });
		}

		public void Resume()
		{
			PerformServiceAction(delegate(T channel) { channel.Resume(); });
		}

		public void Resume(IHierarchicalComponent component)
		{
			PerformServiceAction(delegate(T channel) { channel.Resume(component.GetHierarchicalName().ToArray()); });
		}

		public void Resume(IHierarchicalComponent component, int threadId)
		{
			PerformServiceAction(delegate(T channel) { channel.Resume(component.GetHierarchicalName().ToArray(), threadId); });
		}

		/// <summary>
		/// Terminate returns at once when no run holds a wait handle; otherwise it waits for Start
		/// to have been sent, up to OperationTimeout, before sending channel.Stop.
		/// </summary>
		public void Stop()
		{
			Terminate();
		}

		public void SetInterrupt(IHierarchicalComponent component, IInterruptBehaviour behaviour)
		{
			// The behaviour travels to the host binary encoded.
			PerformServiceAction(delegate(T channel)
			    {
					channel.SetInterrupt(component.GetHierarchicalName().ToArray(), Serialise(behaviour));
			    });
		}

		public void ClearInterrupt(IHierarchicalComponent component)
		{
			PerformServiceAction(delegate(T channel) { channel.ClearInterrupt(component.GetHierarchicalName().ToArray()); });
		}

		public ThreadData GetData(IHierarchicalComponent component, int threadId)
		{
			ThreadData td = null;
			// The anonymous method assigns the captured local, so null is returned if
			// PerformServiceAction never invokes it.
			PerformServiceAction(delegate(T channel) { td = channel.GetData(component.GetHierarchicalName().ToArray(), threadId); });

			return td;
		}

		public ThreadData[] GetPropertyValues(IHierarchicalComponent component, int threadId, string[] hierarchicalParentPropertyName)
		{
			ThreadData[] tds = null;
			PerformServiceAction(delegate(T channel) { tds = channel.GetPropertyValues(component.GetHierarchicalName().ToArray(), threadId, hierarchicalParentPropertyName); });

			return tds;
		}

		public SetDataResult SetData(IHierarchicalComponent component, int threadId, string[] hierarchicalPropertyName, string data)
		{
			// Stays default(SetDataResult) if the delegate is not invoked.
			SetDataResult result = default(SetDataResult);
			PerformServiceAction(delegate(T channel) { result = channel.SetData(component.GetHierarchicalName().ToArray(), threadId, hierarchicalPropertyName, data); });

			return result;
		}

		#endregion

		#region Callback Event Handlers

		/// <summary>
		/// Each handler runs the base handler first, so base-class handling happens before the
		/// Callback consumer is notified.
		/// </summary>
		protected override void OnWrite(string value)
		{
			base.OnWrite(value);
			PerformCallbackAction(delegate(IProjectInteractionCallback c)
			                      	{
			                      		c.OnWrite(value);
			                      	});
		}

		protected override void OnInterruptBlocked(string[] hierarchicalInterruptibleName, int threadId)
		{
			base.OnInterruptBlocked(hierarchicalInterruptibleName, threadId);
			PerformCallbackAction(delegate(IProjectInteractionCallback c)
			                      	{
			                      		c.OnInterruptBlocked(hierarchicalInterruptibleName, threadId);
			                      	});
		}

		protected override void OnInterruptReleased(string[] hierarchicalInterruptibleName, int threadId)
		{
			base.OnInterruptReleased(hierarchicalInterruptibleName, threadId);
			PerformCallbackAction(delegate(IProjectInteractionCallback c)
			                      	{
			                      		c.OnInterruptReleased(hierarchicalInterruptibleName, threadId);
			                      	});
		}

		protected override void OnEnabledChanged(string[] hierarchicalFeatureName, bool enabled)
		{
			base.OnEnabledChanged(hierarchicalFeatureName, enabled);
			PerformCallbackAction(delegate(IProjectInteractionCallback c)
			                      	{
			                      		c.OnEnabledChanged(hierarchicalFeatureName, enabled);
			                      	});
		}

		protected override void OnBusyChanged(string[] hierarchicalFeatureName, bool busy)
		{
			base.OnBusyChanged(hierarchicalFeatureName, busy);
			PerformCallbackAction(delegate(IProjectInteractionCallback c)
			                      	{
			                      		c.OnBusyChanged(hierarchicalFeatureName, busy);
			                      	});
		}

		protected override void OnLoadedChanged(string[] hierarchicalFeatureGroupName, bool loaded)
		{
			base.OnLoadedChanged(hierarchicalFeatureGroupName, loaded);
			PerformCallbackAction(delegate(IProjectInteractionCallback c)
			                      	{
			                      		c.OnLoadedChanged(hierarchicalFeatureGroupName, loaded);
			                      	});
		}

		#endregion

		#region Callback Operations

		/// <summary>
		/// Optional consumer of host events; while null, the handlers above only do the base
		/// handling.
		/// </summary>
		public IProjectInteractionCallback Callback
		{
			get;
			set;
		}

		private void PerformCallbackAction(Action<IProjectInteractionCallback> action)
		{
			// Read once into a local so a concurrent change of Callback between the null check and
			// the call cannot hand the action a null.
			IProjectInteractionCallback callback = Callback;

			if (callback != null)
				action(callback);
		}

		#endregion
	}
}
