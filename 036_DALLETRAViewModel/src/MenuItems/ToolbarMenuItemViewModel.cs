using System.ComponentModel.Composition;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Reference;
using DALLETRA.Common;
using DALLETRA.ViewModel.Services.Contracts;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Resources;

namespace DALLETRA.ViewModel.MenuItems
{
    /// <summary>
    /// A base class for MenuItemViewModelBase documents that give persistable "visibility" state 
    /// to derived classes.
    /// </summary>
    internal abstract class ToolbarMenuItemViewModel : MenuItemViewModelBase
    {
        /// <summary>
        /// Gets the unique key used to identify the toolbar.
        /// </summary>
        protected abstract string ToolbarKey { get; }

        /// <summary>
        /// Constructs a new ToolbarMenuItemViewModel
        /// </summary>
        /// <param name="mediator">The IMediator used for messaging</param>
        /// <param name="persister">The IToolbarStatePersister used to persist toolbar visibility states</param>
        public ToolbarMenuItemViewModel(IMediator mediator, IToolbarStatePersister persister)
            : base(mediator)
        {
            ArgumentValidator.CheckForNullReference(persister, "persister");
            // Set before IsChecked so that the item behaves as a check item.
            IsCheckable = true;
            // ToolbarKey is abstract and read inside this constructor, so overrides must return a
            // constant. This assignment goes through the IsChecked override and sends
            // SetToolbarVisibility if the persisted state differs from the default.
            IsChecked = persister.IsVisible(ToolbarKey);
        }

        /// <summary>
        /// Populates the message registrar
        /// </summary>
        protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
        {
            base.AcquireMediatorMessageHandlerInfo(registrar);
            // All toolbar items share this key; SetVisibility filters by ToolbarKey.
            registrar.Add<ToolbarVisibility>("SetToolbarVisibility", SetVisibility);
        }

        /// <summary>
        /// Sets the visibility state based on a sent message.
        /// </summary>
        /// <param name="visibility">The ToolbarVisibility state to set.</param>
        void SetVisibility(ToolbarVisibility visibility)
        {
            // Only messages for this toolbar apply. An item that receives its own broadcast finds
            // the state unchanged and does not send again.
            if (visibility.ToolbarKey == ToolbarKey)
            {
                IsChecked = visibility.IsVisible;
            }
        }

        /// <summary>
        /// Executes the ICommand functionality.
        /// </summary>
        /// <param name="parameter">The command parameter</param>
        protected override void ExecuteCommand(object parameter)
        {
        }

        /// <summary>
        /// Gets or sets a flag indicating whether or not the item should be checked
        /// </summary>
        public override bool IsChecked
        {
            get
            {
                return base.IsChecked;
            }
            set
            {
                bool oldValue = base.IsChecked;
                base.IsChecked = value;

                // Compares the state after the set, so a message goes out only on a real change.
                // Without this, handling a received visibility message would re-send it in an
                // endless loop.
                if (IsChecked != oldValue)
                {
                    Mediator.NotifyColleagues("SetToolbarVisibility", new ToolbarVisibility()
                    {
                        ToolbarKey = this.ToolbarKey,
                        IsVisible = value
                    });
                }
            }
        }
    }

    /// <summary>
    /// A IMenuItemViewModel implementation that controls the visibility of the RuntimeToolbar.
    /// </summary>
    [ExportViewModel("DALLETRA.ViewModel.RuntimeToolbarMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class RuntimeToolbarMenuItemViewModel : ToolbarMenuItemViewModel
    {
        [ImportingConstructor]
        public RuntimeToolbarMenuItemViewModel(IMediator mediator, IToolbarStatePersister persister) : base(mediator, persister)
        {
            Header = TextResources.MenuItem_View_RuntimeToolbar_Name;
        }

        /// <summary>
        /// Gets the unique key used to identify the RuntimeToolbar.
        /// </summary>
        protected override string ToolbarKey
        {
            get
            {
                // Must be unique among toolbars and match the key the persister and the views use.
                return "RuntimeToolbar";
            }
        }
    }

    /// <summary>
    /// A IMenuItemViewModel implementation that controls the visibility of the RuntimeOutput pane.
    /// </summary>
    [ExportViewModel("DALLETRA.ViewModel.RuntimeOutputMenuItemViewModel")]
    [PartCreationPolicy( CreationPolicy.NonShared )]
    internal sealed class RuntimeOutputMenuItemViewModel : MenuItemViewModelBase
    {
        [ImportingConstructor]
        public RuntimeOutputMenuItemViewModel(IMediator mediator) : base(mediator)
        {
            Header = TextResources.MenuItem_RuntimeOutput_Name;
        }

        /// <summary>
        /// Executes the ICommand using the received command parameter
        /// </summary>
        /// <param name="parameter">The command parameter</param>
        protected override void ExecuteCommand(object parameter)
        {
            // The cast gives the null payload a type, so the generic call can infer object.
            Mediator.NotifyColleagues("ShowRuntimeOutput", (object)null);
        }
    }
}
