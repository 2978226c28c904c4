/*
 * Runs projects interactively in an isolated host and requires the editor licence option. Each
 * BeginExecute builds a new one-time execution adapter of the status or plain kind, chosen by
 * withFeedback. It gives that adapter the interaction callback, turns off its operation timeout
 * and wraps it in an AdapterIntermediary. The wrapper is registered to obtain an integer id before
 * execution starts. The returned KeyedAsyncResult carries that id, and every later Pause, Step,
 * Resume, Stop, interrupt or data call uses it to look the wrapper up. EndExecute routes
 * registered wrappers to their own EndExecute and leaves any other adapter object to the base.
 */
using DALLETRA.LicenceFacilitator;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Server.Services;
using System;

namespace DALLETRA.FrameworkAdapter
{
#pragma warning disable 1591

    internal sealed class InteractiveRuntimeAdapter : IsolatedRuntimeAdapter
    {
        public InteractiveRuntimeAdapter()
            : base()
        { }

        /// <summary>
        /// Passes the host application path override through to the base.
        /// </summary>
        internal InteractiveRuntimeAdapter(String hostAppPathOverride)
            : base(hostAppPathOverride)
        { }

        #region Properties

        /// <summary>
        /// Using this adapter requires the editor licence option.
        /// </summary>
        internal override LicenceOption RequiredLicenceOption
        {
            get
            {
                return LicenceOption.EditorUsage;
            }
        }

        #endregion

        #region Execution

        /// <summary>
        /// The lambda defers the real BeginExecute until the private overload has created and
        /// registered the intermediary.
        /// </summary>
        public IKeyedAsyncResult BeginExecute(IProject project, 
            Boolean withFeedback, IProjectInteractionCallback serviceCallback, 
            AsyncCallback userCallback, Object stateObject)
        {
            Func<AdapterIntermediary, IAsyncResult> func = 
                (a) => a.BeginExecute(project, userCallback, stateObject);

            return BeginExecute(withFeedback, serviceCallback, func);
        }

        /// <summary>
        /// Matches the overload above, except that data is forwarded to the intermediary's
        /// data-taking BeginExecute.
        /// </summary>
        public IKeyedAsyncResult BeginExecute(
            IProject project, Object data, Boolean withFeedback, 
            IProjectInteractionCallback serviceCallback, 
            AsyncCallback userCallback, Object stateObject)
        {
            Func<AdapterIntermediary, IAsyncResult> func =
                (a) => a.BeginExecute(project, data, userCallback, stateObject);

            return BeginExecute(withFeedback, serviceCallback, func);
        }

        /// <summary>
        /// Registers the intermediary first and only then starts execution. This way the id exists
        /// before any callback of the run can fire.
        /// </summary>
        private IKeyedAsyncResult BeginExecute(Boolean withFeedback, 
            IProjectInteractionCallback callback,
            Func<AdapterIntermediary, IAsyncResult> func)
        {
            var adapterRegistration = RegisterAdapterIntermediary(
                withFeedback, callback);

            // Item1 is the registration id and Item2 is the intermediary that was registered.
            var adapterIntermediary = adapterRegistration.Item2;
            
            var result = func(adapterIntermediary);

            // Pairs the async result with the id. Callers need this key for every control method
            // below.
            return new KeyedAsyncResult(result, adapterRegistration.Item1);
        }

        private Tuple<Int32, AdapterIntermediary>
            RegisterAdapterIntermediary(Boolean withFeedback,
            IProjectInteractionCallback callback)
        {
            // Create adapter intermediary

            var adapterIntermediary = CreateAdapterIntermediary(
                withFeedback, callback);

            // Register adapter intermediary
            
            return RegisterAdapter<AdapterIntermediary>(adapterIntermediary);
        }

        /// <summary>
        /// Both branches configure the adapter the same way and differ only in which service the
        /// adapter uses.
        /// </summary>
        private AdapterIntermediary CreateAdapterIntermediary(
             Boolean withFeedback, IProjectInteractionCallback callback)
        {
            AdapterIntermediary adapterIntermediary = null;

            // With feedback, the status service is used; without it, the plain project service.
            if (withFeedback)
            {
                var adapter = CreateWithStatusOneTimeExecutionAdapter();
                adapter.Callback = callback;
                // Switches off the operation timeout for this adapter.
                adapter.UseOperationTimeout = false;

                adapterIntermediary = new 
                    AdapterIntermediary<WithStatusOneTimeExecutionAdapter,
                    IFullProjectStatusService>(adapter);
            }
            else
            {
                var adapter = CreateWithoutStatusOneTimeExecutionAdapter();
                adapter.Callback = callback;
                adapter.UseOperationTimeout = false;

                adapterIntermediary = new
                    AdapterIntermediary<WithoutStatusOneTimeExecutionAdapter,
                    IFullProjectService>(adapter);
            }

            return adapterIntermediary;
        }
    
        private WithStatusOneTimeExecutionAdapter 
            CreateWithStatusOneTimeExecutionAdapter()
        {
            // Passes a selector that reads the status service address and a true flag to the base
            // factory.
            return CreateAdapter<WithStatusOneTimeExecutionAdapter, IFullProjectStatusService>(
                m => m.FullProjectStatusServiceAddress, true);
        }

        private WithoutStatusOneTimeExecutionAdapter 
            CreateWithoutStatusOneTimeExecutionAdapter()
        {
            // Passes a selector that reads the plain project service address to the base factory.
            return CreateAdapter<WithoutStatusOneTimeExecutionAdapter, IFullProjectService>(
                m => m.FullProjectServiceAddress, true);
        }
       
        /// <summary>
        /// Receives the adapter object stored for this execution. Intermediaries are ended through
        /// their own EndExecute, and anything else is handed to the base.
        /// </summary>
        protected override IOperationResult
            EndExecute(IAsyncResult result, Object adapter)
        {
            IOperationResult rt = null;

            if (adapter is AdapterIntermediary)
            {
                rt = ((AdapterIntermediary)adapter).EndExecute(result);
            }
            else
            {
                rt = base.EndExecute(result, adapter);
            }

            return rt;
        }

        /// <summary>
        /// The id must come from a KeyedAsyncResult of this instance. If the registered item is not
        /// an AdapterIntermediary, the cast throws InvalidCastException.
        /// </summary>
        private AdapterIntermediary GetAdapterIntermediary(int id)
        {
            return (AdapterIntermediary)GetRegisteredItem(id);
        }

        /// <summary>
        /// Like every control method below, this looks up the intermediary by id and forwards the
        /// call with the id dropped.
        /// </summary>
        public void Pause(int id)
        {
            var adapterIntermediary = GetAdapterIntermediary(id);

            adapterIntermediary.Pause();
        }

        public void Step(int id)
        {
            var adapterIntermediary = GetAdapterIntermediary(id);

            adapterIntermediary.Step();
        }

        public void Step(int id, IHierarchicalComponent component)
        {
            var adapterIntermediary = GetAdapterIntermediary(id);

            adapterIntermediary.Step(component);
        }

        public void Step(int id, IHierarchicalComponent component, 
            Int32 threadId)
        {
            var adapterIntermediary = GetAdapterIntermediary(id);

            adapterIntermediary.Step(component, threadId);
        }

        public void Resume(int id)
        {
            var adapterIntermediary = GetAdapterIntermediary(id);

            adapterIntermediary.Resume();
        }

        public void Resume(int id, IHierarchicalComponent component)
        {
            var adapterIntermediary = GetAdapterIntermediary(id);

            adapterIntermediary.Resume(component);
        }

        public void Resume(int id, IHierarchicalComponent component, Int32 threadId)
        {
            var adapterIntermediary = GetAdapterIntermediary(id);

            adapterIntermediary.Resume(component, threadId);
        }

        /// <summary>
        /// Reaches Terminate on the wrapped adapter through the intermediary's Stop.
        /// </summary>
        public void Stop(int id)
        {
            var adapterIntermediary = GetAdapterIntermediary(id);

            adapterIntermediary.Stop();
        }

        public void SetInterrupt(int id, IHierarchicalComponent component,
            IInterruptBehaviour behaviour)
        {
            var adapterIntermediary = GetAdapterIntermediary(id);

            adapterIntermediary.SetInterrupt(component, behaviour);
        }

        public void ClearInterrupt(int id, IHierarchicalComponent component)
        {
            var adapterIntermediary = GetAdapterIntermediary(id);

            adapterIntermediary.ClearInterrupt(component);
        }

        public ThreadData GetData(int id, IHierarchicalComponent component,
            Int32 threadId)
        {
            var adapterIntermediary = GetAdapterIntermediary(id);

            return adapterIntermediary.GetData(component, threadId);
        }

        /// <summary>
        /// Forwards the parent property path unchanged and returns the values that the adapter
        /// reports.
        /// </summary>
        public ThreadData[] GetPropertyValues(int id, IHierarchicalComponent component,
            Int32 threadId, String[] hierarchicalParentPropertyName)
        {
            var adapterIntermediary = GetAdapterIntermediary(id);

            return (adapterIntermediary.GetPropertyValues(
                component, threadId, hierarchicalParentPropertyName));
        }

        /// <summary>
        /// Returns the adapter's SetDataResult unchanged, so a caller must inspect it to learn
        /// whether the write succeeded.
        /// </summary>
        public SetDataResult SetData(int id, IHierarchicalComponent component,
            Int32 threadId, String[] hierarchicalPropertyName, String data)
        {
            var adapterIntermediary = GetAdapterIntermediary(id);

            return (adapterIntermediary.SetData(
                component, threadId, hierarchicalPropertyName, data));
        }

        #endregion
    }

#pragma warning restore 1591
}
