using System;

namespace DALLETRA.MvvmCore.Contracts
{
    /// <summary>
    /// A view model asks its view to focus the element with the given name.
    /// </summary>
    public interface IFocusService
    {
        event Action<IFocusService, string> FocusRequested;
    }
}
