using System;

namespace DALLETRA.MvvmCore.Contracts
{
    /// <summary>
    /// Tells whether a screening behaviour (such as filtering a list) is switched on.
    /// </summary>
    public interface IScreeningBehaviorMonitor
    {
        bool IsScreening { get; }
        event EventHandler IsScreeningChanged;
    }
}
