/*
 * Saves and loads a project as two binary files sharing one directory and base name: the project
 * file with the project extension and a workspace file with the "apw" extension. Saving finds the
 * target either from the path the coordinator has recorded for the project or from a file
 * selection dialog. It then writes the project file first and the workspace file second through
 * the file action facilitator, and notifies colleagues through the mediator. Loading reads the
 * project through the facilitator, tries the shared normalising formatter first and falls back to
 * a plain generic binary formatter. It then loads the matching workspace inside a long operation
 * and refreshes the project. The formatter built in the constructor is shared by every save and by
 * the first attempt of every load.
 */
using System;
using System.ComponentModel.Composition;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ResourceProvision;
using DALLETRA.Serialization;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.Resources;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Common;
using DALLETRA.ViewModel.Workspace;
using DALLETRA.Security;
using System.Security;
using DALLETRA.TransformFramework.Features.Utilities;
using DALLETRA.ViewModel.Reference;
using System.ServiceModel;

namespace DALLETRA.ViewModel.Services
{
    /// <summary>
    /// Provides the ability to save and load projects.
    /// </summary>
    [ExportService(ServiceType.Both, typeof(IProjectStore))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class ProjectStore : LongOperationPerformer, IProjectStore
    {
        #region Constructor

        /// <summary>
        /// Initialises a new instance of the <see cref="ProjectStore"/> class.
        /// </summary>
        /// <param name="mediator">The mediator.</param>
        /// <param name="coordinator">The directory coordinator.</param>
        /// <param name="fileSelector">The file selector.</param>
        /// <param name="facilitator">The file action facilitator.</param>
        /// <param name="refreshService">The refresh service.</param>
        [ImportingConstructor]
        public ProjectStore(IMediator mediator, IDirectoryCoordinator coordinator, IFileSelector fileSelector,
            IFileActionFacilitator facilitator, IRefreshService refreshService)
        {
            // All five dependencies are checked before any is stored, so a null argument fails
            // construction before any field is assigned.
            ArgumentValidator.CheckForNullReference(mediator, "mediator");
            ArgumentValidator.CheckForNullReference(coordinator, "coordinator");
            ArgumentValidator.CheckForNullReference(fileSelector, "fileSelector");
            ArgumentValidator.CheckForNullReference(facilitator, "facilitator");
            ArgumentValidator.CheckForNullReference(refreshService, "refreshService");

            m_mediator = mediator;
            m_coordinator = coordinator;
            m_fileSelector = fileSelector;
            m_facilitator = facilitator;
            m_refreshService = refreshService;
            
            // The formatter is built once, with a File streaming context and the cross-platform
            // surrogate selector. Every save writes with it, while loads can also read files
            // written by a plain formatter without the selector.
            m_formatter = new GenericNormalisingBinaryFormatter();
            m_formatter.Context = new StreamingContext(StreamingContextStates.File);
            m_formatter.SurrogateSelector = new CrossPlatformSurrogateSelector();
        }

        #endregion            

        #region Data
        private IMediator m_mediator;
        private IDirectoryCoordinator m_coordinator;
        private IFileSelector m_fileSelector;
        private IFileActionFacilitator m_facilitator;
        private IRefreshService m_refreshService;
        private GenericNormalisingBinaryFormatter m_formatter;
        #endregion

        #region IProjectStore Members

        /// <summary>
        /// Saves the specified project.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="workspace">The uisettings that describe the current state of the user interface</param>
        /// <returns>A flag indicating whether the save was successful or not.</returns>
        public bool Save(IProject project, Workspace.Workspace workspace)
        {
            bool success = false;

            if (project != null)
            {
                // A null result means the coordinator has no recorded file for this project, so
                // the user is asked where to save it.
                string projectDirectory = m_coordinator.GetProjectPath(project);

                if (projectDirectory == null)
                {
                    //No project has been loaded
                    success = SaveAs(project, workspace, m_coordinator.CurrentDirectory, isCurrentProject: true);
                }
                else
                {
                    //A project is open
                    string path, fileName;

                    // The recorded value is treated as a full file path. For a hypothetical
                    // "C:\p\Demo.ext" this gives path "C:\p" and name "Demo", and the private Save
                    // adds the project and workspace extensions back on.
                    GetPathAndFileNameWithoutExtension(projectDirectory, out path, out fileName);
                    success = Save(project, workspace, path, fileName);
                }
            }

            return success;
        }

        /// <summary>
        /// Saves the specified project.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="workspace">The uisettings that describe the current state of the user interface</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="initialDirectory">the initial directory to visit in the save as dialog</param>
        /// <returns>A flag indicating whether the save was successful or not.</returns>
        public bool SaveAs(IProject project, Workspace.Workspace workspace, string initialDirectory, string fileName = null, bool isCurrentProject = true)
        {
            bool success = false;

            // When no name is given, the suggestion is built from project.Name. This method has no
            // null check of its own, so project must be non-null here.
            if (fileName == null)
            {
                fileName = string.Format("{0}.{1}", project.Name, ProjectExtensions.ProjectFileExtension);
            }

            FileSelectionResult result = m_fileSelector.SelectFile(initialDirectory, TextResources.ProjectFileSelectorDialog_Filter, fileName: fileName,
                extension: ProjectExtensions.ProjectFileExtension, forOpening: false);

            // If the dialog is cancelled, nothing is written, the current directory and recorded
            // path are left unchanged, and false is returned.
            if (result.FileSelected)
            {
                fileName = result.FilePathAndName;

                string path, fileNameWithoutExtension;
                GetPathAndFileNameWithoutExtension(fileName, out path, out fileNameWithoutExtension);

                success = Save(project, workspace, path, fileNameWithoutExtension);

                // The current directory and recorded project path are updated after the write
                // whatever its result, so they change even when saving failed.
                m_coordinator.CurrentDirectory = path;

                if (isCurrentProject)
                {
                    m_coordinator.SetCurrentProjectPath(project, fileName);
                }
            }

            return success;
        }

        private void GetPathAndFileNameWithoutExtension(string filePathAndName, out string path, out string fileNameWithoutExtension)
        {
            path = System.IO.Path.GetDirectoryName(filePathAndName);
            fileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(filePathAndName);
        }

        /// <summary>
        /// Writes the project file and then the workspace file into path, both named
        /// fileNameWithoutExtension with their own extension. The result reflects whether the
        /// workspace write succeeded.
        /// </summary>
        private bool Save(IProject project, Workspace.Workspace workspace, string path, string fileNameWithoutExtension)
        {
            string fileName = string.Format("{0}.{1}", fileNameWithoutExtension, ProjectExtensions.ProjectFileExtension);
            string pathAndFileName = System.IO.Path.Combine(path, fileName);

            // A failed project write returns at once. In that case no workspace file is written
            // and no ProjectSaved notification is sent.
            if (!m_facilitator.PerformWriteAction(() =>
            {
                FileSaver.Save(project, pathAndFileName, m_formatter);
            }, path, TextResources.MessageBox_Caption_FailedToSaveProject, TextResources.MessageBox_Text_ProjectSerialisationProblem))
            {
                return false;
            }

            // now save usersettings
            fileName = string.Format("{0}.{1}", fileNameWithoutExtension, WorkspaceFileExtension);
            pathAndFileName = System.IO.Path.Combine(path, fileName);

            // The same caption and text are passed for a workspace failure, so both failures are
            // reported the same way.
            bool success = m_facilitator.PerformWriteAction(() =>
            {
                FileSaver.Save(workspace, pathAndFileName, m_formatter);
            }, path, TextResources.MessageBox_Caption_FailedToSaveProject, TextResources.MessageBox_Text_ProjectSerialisationProblem);


            // This is reached whenever the project file was written, so colleagues hear
            // ProjectSaved even if the workspace write failed.
            m_mediator.NotifyColleagues<IProject>("ProjectSaved", project);

            return success;
        }
        
        /// <summary>
        /// Loads a project.
        /// </summary>
        /// <param name="filePath">The file path.</param>        
        /// <returns></returns>
        public OpenedProjectInfo Load(string filePath)
        {
            // Messages are not suppressed, so load errors are passed on to the facilitator.
            return Load(filePath, false);
        }

        /// <summary>
        /// Loads a project.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="suppressMessages">flag to decide whether we show the error messages accompanying IO errors</param>
        /// <returns></returns>
        public OpenedProjectInfo Load(string filePath, bool suppressMessages)
        {
            // The returned info is never null. When the project can't be read, Project is null and
            // FilePath and Workspace are left unset.
            OpenedProjectInfo info = new OpenedProjectInfo();

            info.Project = LoadProject(filePath, suppressMessages);

            if (info.Project != null)
            {
                PerformLongOperation(() =>
                    {
                        // FilePath is stored before the captured filePath is changed below, so it
                        // keeps the project file's path and not the workspace path.
                        info.FilePath = filePath;
                        // ChangeExtension swaps only the final extension, so "dir\Demo.x" becomes
                        // "dir\Demo.apw", the workspace file saved next to the project.
                        filePath = System.IO.Path.ChangeExtension(filePath, WorkspaceFileExtension);
                        info.Workspace = LoadWorkspace(filePath);
                    });
                
                //So the persistant ids are unique
                m_refreshService.Refresh(info.Project, RefreshStrategy.RebuildFromGraphOnly);
            }

            return info;
        }

        private IProject LoadProject(string filePathAndName, bool suppressMessages)
        {
            IProject project = null;
            string path = System.IO.Path.GetDirectoryName(filePathAndName);

            bool success = m_facilitator.PerformReadAction(() =>
            {
                // When messages are not suppressed, exceptions are rethrown into
                // PerformReadAction, and its result then decides the outcome. When they are
                // suppressed, errors are swallowed and a null project comes back.
                project = LoadProjectAndThrowIfRequired(filePathAndName, !suppressMessages);
            }, path, TextResources.MessageBox_Caption_FailedToLoadProject, TextResources.MessageBox_Text_ProjectDeserialisationProblem);

            // A failed read action yields null, even if project was assigned before the failure.
            if (!success) return null;
            
            return project;
        }

        private IProject LoadProjectAndThrowIfRequired(string filePath, bool throwOnError)
        {
            try
            {
                // The normalising attempt returns null on any exception, and only then is the file
                // read again with a plain formatter. Errors from that second read go to the catch
                // below.
                IProject project = AttemptLoadUsingNormalisingBinaryFomatter<IProject>(filePath);

                // If the normalising load returns null, the plain formatter reads the same file.
                return project ?? FileSaver.Load<IProject>(filePath, CreateBinaryFormatter());
            }
            catch (Exception exc)
            {
                if (throwOnError)
                {
                    throw exc;
                }
            }
                
            // This is reached only when loading threw and throwOnError was false.
            return null;
        }
       
        /// <summary>
        /// Shows an error message box through the mediator, by sending the message under the
        /// "MessageBox_Error_Ok" key with the load-failure caption.
        /// </summary>
        private void DisplayFailedToLoadProjectMessageBox(string text)
        {
            string caption = TextResources.MessageBox_Caption_FailedToLoadProject;

            MessageBoxMediatorMessage message = new MessageBoxMediatorMessage(caption, text);

            m_mediator.NotifyColleagues<object>("MessageBox_Error_Ok", message);
        }

        private Workspace.Workspace LoadWorkspace(string filePath)
        {
            // The workspace load never throws. A missing or unreadable workspace file gives null,
            // and the project can still load without it.
            Workspace.Workspace workspace = AttemptLoadUsingNormalisingBinaryFomatter<Workspace.Workspace>(filePath);

            try
            {
                return workspace ?? FileSaver.Load<Workspace.Workspace>(filePath, CreateBinaryFormatter());
            }
            catch
            {
                //do nothing
            }

            return null;
        }
        
        /// <summary>
        /// A new plain formatter is created for each fallback read. It has the File context but no
        /// surrogate selector, unlike the shared formatter.
        /// </summary>
        private static GenericBinaryFormatter CreateBinaryFormatter()
        {
            GenericBinaryFormatter formatter = new GenericBinaryFormatter();
            formatter.Context = new StreamingContext(StreamingContextStates.File);

            return formatter;
        }
        
        /// <summary>
        /// Any exception is swallowed and default(T) is returned. For the reference types used here
        /// that is null, which signals callers to try the fallback formatter.
        /// </summary>
        private T AttemptLoadUsingNormalisingBinaryFomatter<T>(string filePath)
        {
            try
            {
                return FileSaver.Load<T>(filePath, m_formatter);
            }
            catch
            {
                //do nothing
            }

            return default(T);
        }

        #endregion

        /// <summary>
        /// The persisted file extension of a workspace.
        /// </summary>
        public static readonly string WorkspaceFileExtension = "apw";
    }
}
