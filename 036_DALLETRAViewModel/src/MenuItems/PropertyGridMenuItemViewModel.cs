/*
 * Menu item that broadcasts ShowPropertyGrid through the mediator with a null payload, leaving the
 * display to subscribers. Unlike the message-cache menu items, it uses no arbiter decorator or
 * cache.
 */
namespace DALLETRA.ViewModel.MenuItems
{
    #region Namespaces
    using System.ComponentModel.Composition;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.MvvmCore;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.Resources;
    #endregion


    [ExportViewModel("DALLETRA.ViewModel.PropertyGridMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class PropertyGridMenuItemViewModel : MenuItemViewModelBase
    {
        #region Constructors
        [ImportingConstructor]
        public PropertyGridMenuItemViewModel(IMediator mediator)
            : base(mediator)
        {
            Header = TextResources.MenuItem_PropertyGrid_Name;
        }
        #endregion


        #region Base class overrides
        protected override void ExecuteCommand(object parameter)
        {
            // The null argument is only a placeholder, because the message name alone carries the
            // request.
            Mediator.NotifyColleagues<object>("ShowPropertyGrid", null);
        }
        #endregion
    }
}
