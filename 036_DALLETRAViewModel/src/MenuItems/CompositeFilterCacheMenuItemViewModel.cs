/*
 * Menu item that, when run, broadcasts the ShowCompositeFilterCache message through the mediator
 * with a null payload. Whatever colleagues subscribe to that message decide what happens next.
 */
namespace DALLETRA.ViewModel.MenuItems
{
    using System.ComponentModel.Composition;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.MvvmCore;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.Resources;


    [ExportViewModel("DALLETRA.ViewModel.CompositeFilterCacheMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class CompositeFilterCacheMenuItemViewModel : MenuItemViewModelBase
    {
        [ImportingConstructor]
        public CompositeFilterCacheMenuItemViewModel(IMediator mediator)
            : base(mediator)
        {
            Header = TextResources.MenuItem_CompositeFilterCache_Name;
        }


        protected override void ExecuteCommand(object parameter)
        {
            // The object type argument only types the null payload, so receivers tell this message
            // apart by its name alone.
            Mediator.NotifyColleagues<object>("ShowCompositeFilterCache", null);
        }
    }
}
