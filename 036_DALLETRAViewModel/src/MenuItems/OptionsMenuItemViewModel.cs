/*
 * Menu item that opens the user settings editor supplied by MEF. The constructor stores the editor
 * and sets the resource header, and ExecuteCommand just calls Open on that editor.
 */
namespace DALLETRA.ViewModel.MenuItems
{
    #region Namespaces
    using System.ComponentModel.Composition;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.Common;
    using DALLETRA.MvvmCore;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.Resources;
    using DALLETRA.ViewModel.Services.Contracts;
    #endregion


    [ExportViewModel("DALLETRA.ViewModel.OptionsMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class OptionsMenuItemViewModel : MenuItemViewModelBase
    {
        #region Fields
        /// <summary>
        /// Checked for null in the constructor and never reassigned in this class, so
        /// ExecuteCommand can use it without a further check.
        /// </summary>
        IUserSettingsEditor m_editor;
        #endregion


        #region Constructors
        [ImportingConstructor]
        public OptionsMenuItemViewModel(IMediator mediator, IUserSettingsEditor editor)
            : base(mediator)
        {
            ArgumentValidator.CheckForNullReference(editor, "editor");

            m_editor = editor;
            Header = TextResources.MenuItem_Tools_Options_Name;
        }
        #endregion


        #region Base class overrides
        protected override void ExecuteCommand(object parameter)
        {
            m_editor.Open();
        }
        #endregion
    }
}
