/*
 * A menu item that asks the application to quit. It shows a localized header and an Alt+F4 input
 * gesture. When run, it broadcasts the ExitApplication mediator message with a null payload and
 * leaves the shutdown to whoever handles that message.
 */
namespace DALLETRA.ViewModel.MenuItems
{
    using System.ComponentModel.Composition;
    using System.Windows.Input;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.MvvmCore;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.Resources;

    [ExportViewModel("DALLETRA.ViewModel.ExitMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class ExitMenuItemViewModel : MenuItemViewModelBase
    {
        [ImportingConstructor]
        public ExitMenuItemViewModel(IMediator mediator)
            : base(mediator)
        {
            this.Header = TextResources.MenuItem_Exit_Name;
            
            this.InputGestureModifierKeys = ModifierKeys.Alt;
            this.InputGestureKey = Key.F4;
        }

        protected override void ExecuteCommand(object parameter)
        {
            this.Mediator.NotifyColleagues<object>("ExitApplication", null);
        }
    }
}
