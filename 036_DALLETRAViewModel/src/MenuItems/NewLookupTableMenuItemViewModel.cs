/*
 * A menu item for starting a new lookup table. It works by clearing the lookup table editor that
 * the ActiveLookupTableMenuItemViewModelBase passes to PerformEditorAction. The base also receives
 * the most recent message cache.
 */
namespace DALLETRA.ViewModel.MenuItems
{
    using System.ComponentModel.Composition;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.Resources;
    using DALLETRA.ViewModel.Services.Contracts;

    [ExportViewModel("DALLETRA.ViewModel.NewLookupTableMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class NewLookupTableMenuItemViewModel : ActiveLookupTableMenuItemViewModelBase
    {
        [ImportingConstructor]
        public NewLookupTableMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache)
            : base(mediator, cache)
        {
            this.Header = TextResources.MenuItem_NewLookupTable_Name;
        }

        protected override void PerformEditorAction(ILookupTableEditor editor)
        {
            editor.Clear();
        }
    }
}
