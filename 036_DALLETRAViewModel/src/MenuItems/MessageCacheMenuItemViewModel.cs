/*
 * Holds the IMostRecentMessageCache that derived menu items hand to their arbiter decorators,
 * which read the latest cached messages when they are built. The two constructors differ only in
 * whether an ICommand is passed to the base class. The cache is stored without a null check.
 */
using System.ComponentModel.Composition;
using System.Windows.Input;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.MvvmCore;
using DALLETRA.ViewModel.OperationExecutionArbiters;
using DALLETRA.ViewModel.Reference;
using DALLETRA.Common;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.ViewModel.Properties;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Resources;

namespace DALLETRA.ViewModel.MenuItems
{
    /// <summary>
    /// A base class for menu items that gives properties and constructors to derived classes.
    /// </summary>
    internal abstract class MessageCacheMenuItemViewModel : MenuItemViewModelBase
    {
        public MessageCacheMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache) : base(mediator)
        {
            Cache = cache;
        }

        public MessageCacheMenuItemViewModel(ICommand command, IMediator mediator, IMostRecentMessageCache cache) : base(command, mediator)
        {
            Cache = cache;
        }

        /// <summary>
        /// Set only by the constructors. The private setter fixes it for the item's lifetime, so
        /// every arbiter a subclass builds sees the same cache.
        /// </summary>
        internal IMostRecentMessageCache Cache { get; private set; }
    }
}
