/*
 * Four compass directions as bit flags, with None for no direction.
 */
using System;

namespace DALLETRA.OrthogonalRouter {
    [Flags]
    internal enum CardinalDirection {
        None = 0x0,
        North = 0x1,
        South = 0x2,
        East = 0x4,
        West = 0x8
    }
}
