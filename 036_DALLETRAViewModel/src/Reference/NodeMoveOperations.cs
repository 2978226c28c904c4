/*
 * Combinable move flags; Advance | Promote gives 5, and None is 0.
 */
using System;

namespace DALLETRA.ViewModel.Reference
{
    [Flags]
    public enum NodeMoveOperations
    {
        None = 0x0,
        Advance = 0x1,
        Defer = 0x2,
        Promote = 0x4,
        Demote = 0x8
    }
}
