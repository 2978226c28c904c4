/*
 * A menu item that broadcasts ShowLookupTableEditor with a null payload through the mediator. Its
 * Shared creation policy means MEF hands every importer one common instance, unlike the other menu
 * items here.
 */
namespace DALLETRA.ViewModel.MenuItems
{
    using System.ComponentModel.Composition;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.MvvmCore;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.Resources;

    [ExportViewModel("DALLETRA.ViewModel.LookupTableEditorMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class LookupTableEditorMenuItemViewModel : MenuItemViewModelBase
    {
        [ImportingConstructor]
        public LookupTableEditorMenuItemViewModel(IMediator mediator)
            : base(mediator)
        {
            this.Header = TextResources.MenuItem_LookupTableEditor_Name;
        }

        protected override void ExecuteCommand(object parameter)
        {
            this.Mediator.NotifyColleagues<object>("ShowLookupTableEditor", null);
        }
    }
}
