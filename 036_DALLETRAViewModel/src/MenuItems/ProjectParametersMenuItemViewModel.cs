/*
 * Menu item whose command only broadcasts a ShowProjectParameters message with no payload, leaving
 * the work to its listeners.
 */
using System.ComponentModel.Composition;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;

namespace DALLETRA.ViewModel.MenuItems
{
    [ExportViewModel("DALLETRA.ViewModel.ProjectParametersMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class ProjectParametersMenuItemViewModel : MenuItemViewModelBase
    {
        [ImportingConstructor]
        public ProjectParametersMenuItemViewModel(IMediator mediator) : base(mediator)
        {
            Header = TextResources.MenuItem_ProjectParameters_Name;
        }
        
        protected override void ExecuteCommand(object parameter)
        {
            // The type argument is explicit because a bare null gives the compiler no type to
            // infer.
            Mediator.NotifyColleagues<object>("ShowProjectParameters", null);
        }
    }
}
