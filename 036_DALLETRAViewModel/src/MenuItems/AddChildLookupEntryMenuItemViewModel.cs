/*
 * Menu item that asks the active lookup-table editor to add a child lookup entry. The header comes
 * from text resources, and the editor comes from the base class, which is built from the mediator
 * and the most-recent message cache.
 */
namespace DALLETRA.ViewModel.MenuItems
{
    using System.ComponentModel.Composition;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.ViewModel.Services.Contracts;
    using res = DALLETRA.Resources;

    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.AddChildLookupEntryMenuItemViewModel")]
    internal sealed class AddChildLookupEntryMenuItemViewModel : ActiveLookupTableMenuItemViewModelBase
    {
        [ImportingConstructor]
        public AddChildLookupEntryMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache)
            : base(mediator, cache)
        {
            this.Header = res.TextResources.MenuItem_AddChildLookupEntry_Name;
        }

        /// <summary>
        /// Override hook that receives the editor and adds a child lookup entry to it.
        /// </summary>
        protected override void PerformEditorAction(ILookupTableEditor editor)
        {
            editor.AddChildLookupEntry();
        }
    }
}
