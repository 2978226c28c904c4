/*
 * Menu item that opens the help page. It reads the HelpUrl application setting, falling back to a
 * built-in address, and passes the result to Process.Start.
 */
using System.ComponentModel.Composition;
using System.Diagnostics;

using MEFedMVVM.ViewModelLocator;

using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.ViewModel.Reference;

namespace DALLETRA.ViewModel.MenuItems
{
    [ExportViewModel("DALLETRA.ViewModel.ViewHelpMenuItemViewModel"), PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class ViewHelpMenuItemViewModel
        : MenuItemViewModelBase
    {
        #region Construction

        [ImportingConstructor]
        public
        ViewHelpMenuItemViewModel(
            IMediator mediator)
            : base(mediator)
        {
            this.Header = TextResources.MenuItem_ViewHelp_Name;
        }

        #endregion

        protected override void ExecuteCommand(object parameter)
        {
            string helpUrl = ConfigurationManagerHelper.GetAppSetting<string>("HelpUrl", "http://www.help-portal.example/help.aspx");
            // A URL string passed to Process.Start is opened through the shell, which uses the
            // default handler for that address.
            Process.Start(helpUrl);
        }

    }
}
