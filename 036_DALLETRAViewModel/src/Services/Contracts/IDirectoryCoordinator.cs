/*
 * Holds a settable current directory, gets and sets per-project paths with a change event carrying
 * a string, and gets and sets a lookup table path.
 */
using System;
using DALLETRA.Events;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IDirectoryCoordinator
    {
        string CurrentDirectory { get; set; }
        string GetProjectPath(IProject project);
        void SetCurrentProjectPath(IProject project, string path);
        event EventHandler<EventArgs<string>> CurrentProjectPathChanged;
        string GetLookupTablePath();
        void SetLookupTablePath(string path);
    }
}
