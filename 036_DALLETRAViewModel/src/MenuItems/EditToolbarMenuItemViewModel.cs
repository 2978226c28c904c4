/*
 * A View menu entry for the edit toolbar, with a localized header. Its ToolbarKey string
 * identifies this toolbar to the ToolbarMenuItemViewModel base class, which also receives the
 * toolbar state persister.
 */
namespace DALLETRA.ViewModel.MenuItems
{
    using System.ComponentModel.Composition;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.Resources;
    using DALLETRA.ViewModel.Services.Contracts;
    [ExportViewModel("DALLETRA.ViewModel.EditToolbarMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class EditToolbarMenuItemViewModel : ToolbarMenuItemViewModel
    {
        [ImportingConstructor]
        public EditToolbarMenuItemViewModel(IMediator mediator, IToolbarStatePersister persister)
            : base(mediator, persister)
        {
            this.Header = TextResources.MenuItem_View_EditToolbar_Name;
        }

        protected override string ToolbarKey
        {
            get { return "EditToolbar"; }
        }
    }
}
