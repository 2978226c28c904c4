/*
 * Supplies a menu item that MEF creates fresh for each import. Its label comes from text
 * resources, and its action opens a lookup table on the editor it is given.
 */
using MEFedMVVM.ViewModelLocator;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;
using System.ComponentModel.Composition;

namespace DALLETRA.ViewModel.MenuItems
{
    [ExportViewModel("DALLETRA.ViewModel.OpenLookupTableMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class OpenLookupTableMenuItemViewModel : ActiveLookupTableMenuItemViewModelBase
    {
        #region Constructors

        [ImportingConstructor]
        public OpenLookupTableMenuItemViewModel(
            IMediator mediator,
            IMostRecentMessageCache cache)
            : base(mediator, cache)
        {
            Header = DALLETRA.Resources.TextResources.MenuItem_OpenLookupTable_Name;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Overrides the base hook so that the action on the editor is opening a lookup table.
        /// </summary>
        protected override void PerformEditorAction(ILookupTableEditor editor)
        {
            editor.OpenLookupTable();
        }

        #endregion
    }
}
