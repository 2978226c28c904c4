using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Events;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.Services
{
    /// <summary>
    /// Keeps the file each project was loaded from or saved to, the file of the lookup table being
    /// edited, and the directory file dialogs start in.
    /// </summary>
    [ExportService(ServiceType.Both, typeof(IDirectoryCoordinator))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class DirectoryCoordinator : IDirectoryCoordinator
    {
        private readonly Dictionary<IProject, string> m_projectPaths = new Dictionary<IProject, string>();
        private string m_lookupTablePath;

        public DirectoryCoordinator()
        {
            CurrentDirectory = Environment.CurrentDirectory;
        }

        public string CurrentDirectory { get; set; }

        /// <summary>
        /// Raised with the new path whenever a project is given a file.
        /// </summary>
        public event EventHandler<EventArgs<string>> CurrentProjectPathChanged;

        /// <summary>
        /// Returns the full path of the project's file, or null for a project never saved.
        /// </summary>
        public string GetProjectPath(IProject project)
        {
            string path;
            return project != null && m_projectPaths.TryGetValue(project, out path) ? path : null;
        }

        /// <summary>
        /// Records the project's file; file dialogs then start in its directory. A null path (a
        /// new project) forgets any earlier file and raises nothing.
        /// </summary>
        public void SetCurrentProjectPath(IProject project, string path)
        {
            if (project == null)
            {
                return;
            }
            if (path == null)
            {
                m_projectPaths.Remove(project);
                return;
            }
            m_projectPaths[project] = path;
            string directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory))
            {
                CurrentDirectory = directory;
            }
            var handler = CurrentProjectPathChanged;
            if (handler != null)
            {
                handler(this, new EventArgs<string>(path));
            }
        }

        public string GetLookupTablePath()
        {
            return m_lookupTablePath;
        }

        public void SetLookupTablePath(string path)
        {
            m_lookupTablePath = path;
        }
    }
}
