namespace DALLETRA.ViewModel.MenuItems
{
    using System.ComponentModel.Composition;

    using MEFedMVVM.ViewModelLocator;

    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.Resources;
    using DALLETRA.ViewModel.Services.Contracts;

    /// <summary>
    /// The <see cref="LookupTableToolbarMenuItemViewModel"/> type.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.LookupTableToolbarMenuItemViewModel")]
    internal sealed class LookupTableToolbarMenuItemViewModel : ToolbarMenuItemViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LookupTableToolbarMenuItemViewModel "/> class.
        /// </summary>
        /// <param name="mediator">
        /// The mediator for inter-ViewModel communication.
        /// </param>
        /// <param name="persister">
        /// The persister.
        /// </param>
        [ImportingConstructor]
        public LookupTableToolbarMenuItemViewModel(IMediator mediator, IToolbarStatePersister persister)
            : base(mediator, persister)
        {
            // Menu item for the lookup table toolbar; its behaviour comes from
            // ToolbarMenuItemViewModel and the persister passed to it.
            this.Header = TextResources.MenuItem_View_LookupTableToolbar_Name;
        }

        /// <summary>
        /// Gets the toolbar key. 
        /// </summary>
        protected override string ToolbarKey
        {
            get
            {
                // Fixed key that ties this item to its toolbar. Renaming it loses any state
                // already kept under the old key.
                return "LookupTableToolbar";
            }
        }
    }
}
