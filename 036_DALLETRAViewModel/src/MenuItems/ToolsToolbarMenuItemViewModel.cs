/*
 * Menu item for the tools toolbar, built on the toolbar menu item base with a mediator and a
 * toolbar state persister. It adds only its header text and the key that names its toolbar.
 */
namespace DALLETRA.ViewModel.MenuItems
{
    using System.ComponentModel.Composition;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.MvvmCore;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.ViewModel.Services.Contracts;
    using DALLETRA.Resources;

    [ExportViewModel("DALLETRA.ViewModel.ToolsToolbarMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class ToolsToolbarMenuItemViewModel : ToolbarMenuItemViewModel
    {
        [ImportingConstructor]
        public ToolsToolbarMenuItemViewModel(IMediator mediator, IToolbarStatePersister persister) : 
            base(mediator, persister)
        {
            Header = TextResources.MenuItem_View_ToolsToolbar_Name;
        }

        /// <summary>
        /// The key is a literal rather than a resource, so it stays the same in every UI language,
        /// unlike the header.
        /// </summary>
        protected override string ToolbarKey
        {
            get
            {
                return "ToolsToolbar";
            }
        }
    }
}
