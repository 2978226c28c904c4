namespace DALLETRA.ViewModel.MenuItems
{
    using System.ComponentModel.Composition;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.MvvmCore;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.Resources;

    /// <summary>Represents a <see cref="MenuItemViewModelBase"/> to show the explorer.</summary>
    [ExportViewModel("DALLETRA.ViewModel.ExplorerMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class ExplorerMenuItemViewModel : MenuItemViewModelBase
    {
        /// <summary>Initialises a new instance of the <see cref="ExplorerMenuItemViewModel"/> class.</summary>
        /// <param name="mediator">The <see cref="IMediator"/> implementation to use.</param>
        /// <exception cref="System.ArgumentNullException">The <paramref name="mediator"/> argument is null.</exception>
        [ImportingConstructor]
        public ExplorerMenuItemViewModel(IMediator mediator)
            : base(mediator)
        {
            Header = TextResources.MenuItem_Explorer_Name;
        }

        /// <summary>Sends the ShowExplorer message.</summary>
        /// <param name="parameter">The command parameter.</param>
        protected override void ExecuteCommand(object parameter)
        {
            // The payload is null; receivers registered for "ShowExplorer" must not read it. No
            // arbiter is supplied here.
            Mediator.NotifyColleagues<object>("ShowExplorer", null);
        }
    }
}
