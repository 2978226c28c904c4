/*
 * Menu item exported by its string key, with a new instance per import. Its header comes from the
 * text resources. Executing it ignores the command parameter and broadcasts "ShowFeatureTray" with
 * a null payload through the mediator.
 */
using System.ComponentModel.Composition;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;

namespace DALLETRA.ViewModel.MenuItems
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.FeatureTrayMenuItemViewModel")]
    internal sealed class FeatureTrayMenuItemViewModel : MenuItemViewModelBase
    {
        [ImportingConstructor]
        public FeatureTrayMenuItemViewModel(IMediator mediator)
            : base(mediator)
        {
            this.Header = Resources.TextResources.MenuItem_FeatureTray_Name;
        }

        protected override void ExecuteCommand(object parameter)
        {
            base.Mediator.NotifyColleagues<object>("ShowFeatureTray", null);
        }
    }
}
