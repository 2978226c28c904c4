/*
 * Menu item that opens the feature group view for the current project. GetArbiter wraps the base
 * arbiter in a ProjectExistsArbiterDecorator. ExecuteCommand reads the project back from that
 * decorator and broadcasts it as the OpenFeatureGroupView message.
 */
namespace DALLETRA.ViewModel.MenuItems
{
    using System.ComponentModel.Composition;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.MvvmCore;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.Resources;
    using DALLETRA.TransformFramework.Server;
    using DALLETRA.ViewModel.OperationExecutionArbiters;
    using DALLETRA.ViewModel.Services.Contracts;


    [ExportViewModel("DALLETRA.ViewModel.ProjectViewMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class ProjectViewMenuItemViewModel : MessageCacheMenuItemViewModel
    {
        [ImportingConstructor]
        public ProjectViewMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache)
            : base(mediator, cache)
        {
            Header = TextResources.MenuItem_ProjectView_Name;
        }


        protected override OperationExecutionArbiter GetArbiter(OperationExecutionArbiter baseArbiter)
        {
            return new ProjectExistsArbiterDecorator(baseArbiter, Mediator, Cache);
        }

        protected override void ExecuteCommand(object parameter)
        {
            // Depends on CanExecuteCommandArbiter being the decorator returned by GetArbiter. The
            // project is sent on as found, with no check of its own here.
            IProject project = (CanExecuteCommandArbiter as ProjectExistsArbiterDecorator).Project;
            Mediator.NotifyColleagues<IProject>("OpenFeatureGroupView", project);
        }
    }
}
