/*
 * Base for event payloads sent to tool handlers: it holds a target fixed at construction and event
 * arguments that only subclasses can set.
 */
namespace DALLETRA.ViewModel.Services.Contracts
{
    public class EventInfoBase
    {
        protected EventInfoBase(object target)
        {
            Target = target;
        }

        public object Target
        {
            get;
            private set;
        }

        public System.EventArgs EventArgs
        {
            get;
            protected set;
        }
    }
}
