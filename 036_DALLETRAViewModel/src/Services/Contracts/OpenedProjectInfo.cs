using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.Services.Contracts
{
    /// <summary>
    /// What a project store load gives back: the project, the file it came from and the workspace
    /// layout saved beside it. Project is null when the load failed; Workspace is null when no
    /// layout could be read.
    /// </summary>
    public sealed class OpenedProjectInfo
    {
        public string FilePath { get; set; }

        public IProject Project { get; set; }

        public Workspace.Workspace Workspace { get; set; }
    }
}
