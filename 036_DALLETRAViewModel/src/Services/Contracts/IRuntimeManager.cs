/*
 * Drives a project's runtime: Start launches it, Pause, Step, Resume and Stop control execution,
 * interrupts are set and cleared per component, and per-thread data is read and written.
 */
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Server.Services;
using DALLETRA.Common;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IRuntimeManager
    {
        bool Start(IProject project, bool withFeedback);
        /// <summary>
        /// Takes the same arguments as the other Start, plus startup data as a
        /// CommaSeparableString.
        /// </summary>
        bool Start(IProject project, CommaSeparableString startupData, bool withFeedback);
        void Pause();
        /// <summary>
        /// Step and Resume each come in three widths: the whole runtime, one component, or one
        /// component on one thread id.
        /// </summary>
        void Step();
        void Step(IHierarchicalComponent component);
        void Step(IHierarchicalComponent component, int threadId);
        void Resume();
        void Resume(IHierarchicalComponent component);
        void Resume(IHierarchicalComponent component, int threadId);
        void Stop();
        void SetInterrupt(IHierarchicalComponent component, IInterruptBehaviour behaviour);
        void ClearInterrupt(IHierarchicalComponent component);
        /// <summary>
        /// GetData returns one thread's data for a component, while GetPropertyValues returns an
        /// array for the children of a property named by its hierarchical path.
        /// </summary>
        ThreadData GetData(IHierarchicalComponent component, int threadId);
        ThreadData[] GetPropertyValues(IHierarchicalComponent component, int threadId, string[] hierarchicalParentPropertyName);
        /// <summary>
        /// The property is given as a path of names from the top down, the new value as a string,
        /// and the outcome comes back as a SetDataResult.
        /// </summary>
        SetDataResult SetData(IHierarchicalComponent component, int threadId, string[] hierarchicalPropertyName, string data);
    }
}
