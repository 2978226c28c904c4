/*
 * Extends the service host process manager with interactive project runs. BeginExecute and
 * EndExecute follow the asynchronous Begin/End pattern: BeginExecute takes a user callback and a
 * state object and returns a keyed result, which EndExecute accepts to give an operation result.
 * Pause, Step, Resume and Stop act on an int run id. Step and Resume can be narrowed to a
 * component and then to one thread. Reading and setting thread data, and setting or clearing a
 * component's interrupt behaviour, also take the run id.
 */
using System;
using DALLETRA.FrameworkAdapter;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Server.Services;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IInteractiveRuntimeService : IServiceHostProcessManager
    {
        IKeyedAsyncResult BeginExecute(IProject project, bool withFeedback, IProjectInteractionCallback serviceCallback, AsyncCallback userCallback, object stateObject);
        IKeyedAsyncResult BeginExecute(IProject project, object data, bool withFeedback, IProjectInteractionCallback serviceCallback, AsyncCallback userCallback, object stateObject);
        IOperationResult EndExecute(IKeyedAsyncResult result);

        void Pause(int id);

        void Step(int id);
        void Step(int id, IHierarchicalComponent component);
        void Step(int id, IHierarchicalComponent component, int threadId);

        void Resume(int id);
        void Resume(int id, IHierarchicalComponent component);
        void Resume(int id, IHierarchicalComponent component, int threadId);

        ThreadData GetData(int id, IHierarchicalComponent component, int threadId);
        ThreadData[] GetPropertyValues(int id, IHierarchicalComponent component, int threadId, string[] hierarchicalParentPropertyName);

        SetDataResult SetData(int id, IHierarchicalComponent component, int threadId, string[] hierarchicalPropertyName, string data);

        void SetInterrupt(int id, IHierarchicalComponent component, IInterruptBehaviour behaviour);
        void ClearInterrupt(int id, IHierarchicalComponent component);

        void Stop(int id);
    }
}
