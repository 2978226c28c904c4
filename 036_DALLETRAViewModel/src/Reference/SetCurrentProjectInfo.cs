/*
 * Carries a project and a justification, defaulting to ProjectJustification.NewProject, as one
 * payload. The shorter constructors chain to the two-argument one, so a bare instance holds a null
 * project. GetProject reads the project from a payload that may itself be null.
 */
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.Reference
{
    internal sealed class SetCurrentProjectInfo
    {
        public SetCurrentProjectInfo()
            : this(null)
        {
        }

        public SetCurrentProjectInfo(IProject project)
            : this(project, ProjectJustification.NewProject)
        {
        }

        public SetCurrentProjectInfo(IProject project, ProjectJustification justification)
        {
            Project = project;
            Justification = justification;
        }

        /// <summary>
        /// Gets the project instance. Assumes ownership of the instance.
        /// </summary>
        public IProject Project { get; private set; }

        public ProjectJustification Justification { get; private set; }

        /// <summary>
        /// Returns null both for a null payload and for a payload built without a project, so
        /// callers cannot tell the two apart.
        /// </summary>
        public static IProject GetProject(SetCurrentProjectInfo info)
        {
            if (info != null)
            {
                return info.Project;
            }
            return null;
        }
    }
}
