/*
 * Menu item, exported through MEF with a new instance for each import, that adds one entry to a
 * lookup table editor. It only supplies its resource header and the PerformEditorAction hook of
 * its base class.
 */
namespace DALLETRA.ViewModel.MenuItems
{
    using System.ComponentModel.Composition;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.Resources;
    using DALLETRA.ViewModel.Services.Contracts;


    [ExportViewModel("DALLETRA.ViewModel.AddLookupEntryMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class AddLookupEntryMenuItemViewModel : ActiveLookupTableMenuItemViewModelBase
    {
        [ImportingConstructor]
        public AddLookupEntryMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache)
            : base(mediator, cache)
        {
            Header = TextResources.MenuItem_AddLookupEntry_Name;
        }


        /// <summary>
        /// Adds a single entry to the editor passed in.
        /// </summary>
        protected override void PerformEditorAction(ILookupTableEditor editor)
        {
            editor.AddLookupEntry();
        }
    }
}
