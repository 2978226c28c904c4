using System.ComponentModel.Composition;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.Services
{
    /// <summary>
    /// Manages the ability to persist the state of toolbars.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [ExportService(ServiceType.Both, typeof(IToolbarStatePersister))]
    internal sealed class ToolbarStatePersister : IToolbarStatePersister
    {
        /// <summary>
        /// Initializes the state persister.
        /// </summary>
        public ToolbarStatePersister()
        {
        }

        /// <summary>
        /// Determines whether the specified toolbar should be visible.
        /// </summary>
        /// <param name="toolbarKey">The toolbar key.</param>
        /// <returns>
        /// True if the toolbar should be visible otherwise false.
        /// </returns>
        public bool IsVisible(string toolbarKey)
        {
            // Only these three toolbars are hidden by default; any other key, including an unknown
            // one, is shown.
            switch (toolbarKey)
            {
                case "FilterBuilderToolbar":
                case "LookupTableToolbar":
                case "NodeHierarchyToolbar":
                    return false;
            }

            return true;
        }
    }
}
