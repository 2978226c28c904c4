/*
 * Flags that combine by bitwise or; Breakpoint | Enabled has value 3.
 */
using System;

namespace DALLETRA.ViewModel.Reference
{
    [Flags]
    public enum InterruptBehaviourStatus
    {
        None = 0x0,
        Breakpoint = 0x1,
        Enabled = 0x2,
        HasConditions = 0x4
    }
}
