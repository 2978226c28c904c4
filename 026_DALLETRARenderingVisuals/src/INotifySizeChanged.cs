/*
 * Exposes a plain SizeChanged event with no size data in its arguments.
 */
using System;

namespace DALLETRA.Rendering
{
    public interface INotifySizeChanged
    {
        event EventHandler SizeChanged;
    }
}
