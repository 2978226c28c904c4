using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel
{
    /// <summary>
    /// Explorer node for a project, the root of the tree or a nested project: besides the features,
    /// it lists the project's entry point and exit point as proxy connector nodes.
    /// </summary>
    public sealed class ExplorerProjectNodeViewModel : ViewOpeningExplorerNodeViewModel
    {
        // Constructor for MEF.
        public ExplorerProjectNodeViewModel()
        {
            // Intentionally left blank
        }

        internal ExplorerProjectNodeViewModel(
            IProject project, ExplorerNodeViewModel parent, INameChanger nameChanger, IMediator mediator,
            IMessageBoxHelper helper, IPasswordPromptNegationManager promptNegationManager)
            : base(project, parent, nameChanger, mediator, helper, promptNegationManager)
        {
            Children.Add(new ExplorerProjectEntryPointProxyNodeViewModel(project.EntryPoint, this, NameChanger, Mediator, Helper));
            Children.Add(new ExplorerProjectExitPointProxyNodeViewModel(project.ExitPoint, this, NameChanger, Mediator, Helper));
        }

        /// <summary>
        /// Key of the icon shown for this node.
        /// </summary>
        public override string ImageName
        {
            get { return "Project"; }
        }
    }
}
