/*
 * Menu entry that carries, besides its name, the workspace view model it stands for; the view
 * model is checked with ArgumentValidator and can only be read afterwards.
 */
using DALLETRA.Common;
using DALLETRA.MvvmCore.MenuItemProxies;

namespace DALLETRA.ViewModel.MenuItems
{
    public sealed class ActiveDocumentMenuItemEntry : MenuItemEntry
    {
        public ActiveDocumentMenuItemEntry(string name, WorkspaceViewModelBase viewModel)
            : base(name)
        {
            ArgumentValidator.CheckForNullReference(viewModel, "viewModel");
            this.ViewModel = viewModel;
        }

        public WorkspaceViewModelBase ViewModel { get; private set; }
    }
}
