/*
 * Sends each incoming signal to the next numbered output socket in turn, wrapping back to the
 * first after the last.
 */
using System;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;

namespace DALLETRA.TransformFramework.Features.Routing
{
    [Serializable]
    [Feature(ResourceType = typeof(TextResources),
        UserFacing = true,
        TemplateNameKey = "Template_CyclicRouter",
        DescriptionKey = "Description_CyclicRouter")]
    public class CyclicRouter : SignalRouter
    {
        public CyclicRouter()
            : base()
        {
        }
        public CyclicRouter(string name)
            : base(name)
        {
        }

        protected override void Signal()
        {
            int currentIndex, nextIndex;

            lock (SyncLock)
            {
                currentIndex = CurrentOutputIndex;
                // Example with three outputs: current 1 fires socket 1 and stores 2, while current
                // 3 fires socket 3 and stores 1. The read and the advance happen under the lock,
                // so concurrent signals take different positions; the trigger runs outside it.
                nextIndex = (currentIndex >= VariableOutputCount) ? 1 : currentIndex + 1;
                CurrentOutputIndex = nextIndex;
            }

            string socketName = GetSocketName(OutputPrefix, currentIndex);
            TriggerSocket(socketName);
        }
    }
}
