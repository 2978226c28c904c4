namespace DALLETRA.ViewModel.Visuals
{
    /// <summary>
    /// Internal contract for a socket's visual, with calls to signal breakpoint and blocking
    /// changes.
    /// </summary>
    interface ISocketVisualViewModel
    {
        DALLETRA.TransformFramework.Server.ISocket Socket { get; }
        void BreakpointStatusPropertyChanged();
        void IsBlockingPropertyChanged();
    }
}
