/*
 * Records which hierarchical component and thread an interruptible event concerns.
 */
namespace DALLETRA.TransformFramework.Server
{
    public struct InterruptibleEventInfo
    {
        public IHierarchicalComponent HierarchicalComponent { get; set; }
        public int ThreadId { get; set; }
    }
}
