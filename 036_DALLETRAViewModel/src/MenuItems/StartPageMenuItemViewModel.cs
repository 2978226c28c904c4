/*
 * Menu item whose header comes from the start-page text resource and which, when run, broadcasts
 * "ShowStartPage" with a null payload over the mediator. The export is non-shared, so each import
 * gets a fresh instance.
 */
using System.ComponentModel.Composition;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;

namespace DALLETRA.ViewModel.MenuItems
{
    [ExportViewModel("DALLETRA.ViewModel.StartPageMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    sealed class StartPageMenuItemViewModel : MenuItemViewModelBase
    {
        [ImportingConstructor]
        public StartPageMenuItemViewModel(IMediator mediator)
            : base(mediator)
        {
            Header = TextResources.MenuItem_StartPage_Name;
        }

        protected override void ExecuteCommand(object parameter)
        {
            Mediator.NotifyColleagues<object>("ShowStartPage", null);
        }
    }
}
