/*
 * A View menu entry for the standard toolbar, with a localized header. Its ToolbarKey string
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

    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.StandardToolbarMenuItemViewModel")]
    internal sealed class StandardToolbarMenuItemViewModel : ToolbarMenuItemViewModel
    {
        [ImportingConstructor]
        public StandardToolbarMenuItemViewModel(IMediator mediator, IToolbarStatePersister persister)
            : base(mediator, persister)
        {
            this.Header = TextResources.MenuItem_View_StandardToolbar_Name;
        }

        protected override string ToolbarKey
        {
            get { return "StandardToolbar"; }
        }
    }
}
