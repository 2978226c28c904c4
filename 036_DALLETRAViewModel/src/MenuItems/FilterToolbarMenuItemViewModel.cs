/*
 * Toolbar show or hide menu item for the filter builder toolbar. Everything except the header and
 * the key is inherited from ToolbarMenuItemViewModel, which also receives the toolbar state
 * persister.
 */
namespace DALLETRA.ViewModel.MenuItems
{
    using System.ComponentModel.Composition;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.Common;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.ViewModel.Services.Contracts;
    using res = DALLETRA.Resources;

    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.FilterToolbarMenuItemViewModel")]
    internal sealed class FilterToolbarMenuItemViewModel : ToolbarMenuItemViewModel
    {
        [ImportingConstructor]
        public FilterToolbarMenuItemViewModel(IMediator mediator, IToolbarStatePersister persister)
            : base(mediator, persister)
        {
            this.Header = res.TextResources.MenuItem_View_FilterToolbar_Name;
        }

        /// <summary>
        /// Key that identifies this toolbar to the base class and its persister; changing it
        /// separates this item from state stored under the old key.
        /// </summary>
        protected override string ToolbarKey
        {
            get
            {
                return "FilterBuilderToolbar";
            }
        }
    }
}
