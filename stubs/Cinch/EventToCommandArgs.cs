// Stand-in for Cinch v2, written from DALLETRA's callers: what an EventToCommandTrigger hands its
// command: the element whose event fired, the trigger's CommandParameter and the event's arguments.
using System;

namespace Cinch
{
    public class EventToCommandArgs
    {
        public EventToCommandArgs(object sender, object commandParameter, EventArgs eventArgs)
        {
            Sender = sender;
            CommandParameter = commandParameter;
            EventArgs = eventArgs;
        }

        public object Sender { get; private set; }

        public object CommandParameter { get; private set; }

        public EventArgs EventArgs { get; private set; }
    }
}
