/*
 * A menu item that broadcasts the ShowRuntimeData mediator message with a null payload when it
 * runs. A new instance is created for each import, and its header comes from localized resources.
 */
namespace DALLETRA.ViewModel.MenuItems
{
    using System.ComponentModel.Composition;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.MvvmCore;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.Resources;

    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.RuntimeDataMenuItemViewModel")]
    internal sealed class RuntimeDataMenuItemViewModel : MenuItemViewModelBase
    {
        [ImportingConstructor]
        public RuntimeDataMenuItemViewModel(IMediator mediator)
            : base(mediator)
        {
            this.Header = TextResources.MenuItem_RuntimeData_Name;
        }

        protected override void ExecuteCommand(object parameter)
        {
            this.Mediator.NotifyColleagues<object>("ShowRuntimeData", null);
        }
    }
}
