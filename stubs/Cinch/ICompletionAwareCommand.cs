// Stand-in for Cinch v2, written from DALLETRA's callers: a command that tells when it has run.
using System;

namespace Cinch
{
    public interface ICompletionAwareCommand
    {
        /// <summary>
        /// Raised after each execution, with the parameter the command ran with.
        /// </summary>
        event Action<object> CommandCompleted;
    }
}
