using System;
using System.Windows;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.OperationExecutionArbiters;
using DALLETRA.ViewModel.Services;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.MenuItems
{
    /// <summary>
    /// Provides a default base implementation for view models that perform an operation in
    /// response to menu selections based on the most recently updates editor cache messages.
    /// </summary>
    /// <seealso cref="MessageCacheMenuItemViewModel"/>
    internal abstract class ActiveLookupTableMenuItemViewModelBase : MessageCacheMenuItemViewModel
    {
        #region Constructors.

        /// <summary>
        /// Initializes a new instance of the <see cref="ActiveLookupTableMenuItemViewModelBase"/>
        /// class.
        /// </summary>
        /// <param name="mediator">
        /// The object that mediates communications amongst view models and enforces
        /// their sometimes complex dependencies for updating views.  Must not be
        /// <c>null</c>.
        /// </param>
        /// <param name="cache">
        /// The most recently received <c>IMessage</c> messages.  Must not be
        /// <c>null</c>.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="mediator"/> and/or <paramref name="cache"/> is <c>null</c>.
        /// </exception>
        protected ActiveLookupTableMenuItemViewModelBase(IMediator mediator, IMostRecentMessageCache cache) :
            base(mediator, cache) { }

        #endregion // Constructors.

        #region Base class overrides.

        /// <summary>
        /// Creates an operation execution arbiter that gates on the most recently received
        /// <see cref="ILookupTableEditor"/> and the state of the inherited
        /// <see cref="MenuItemViewModel.IsEnabled"/> property.
        /// </summary>
        /// <param name="baseArbiter">
        /// An operation execution arbiter that gates on the state of the inherited
        /// <see cref="MenuItemViewModel.CanExecuteCommand"/> property.  Must not be
        /// <c>null</c>.
        /// </param>
        /// <returns>
        /// An operation execution arbiter that gates on the most recently received
        /// <see cref="ILookupTableEditor"/> and the state of the inherited
        /// <see cref="MenuItemViewModel.IsEnabled"/> property.  Will not be <c>null</c>.
        /// </returns>
        /// <exception cref="ArgumentNullException"><paramref name="baseArbiter"/> is
        /// <c>null</c>.
        /// </exception>
        protected sealed override OperationExecutionArbiter GetArbiter(OperationExecutionArbiter baseArbiter)
        {
            // Sealed because Editor reads the editor back from this decorator type; a different
            // arbiter would make Editor always null, so ExecuteCommand would do nothing.
            return new ActiveLookupTableEditorArbiterDecorator(baseArbiter, Mediator, Cache);
        }

        /// <summary>
        /// Gets the most recently received lookup table editor.
        /// </summary>
        /// <value>
        /// The <see cref="ILookupTableEditor"/> most recently received in a message and
        /// retained in the message cache.  Can be <c>null</c> if no lookup table editor
        /// has yet been received. 
        /// </value>
        /// <remarks>
        /// Note that using this property requires that the semantics of 
        /// <see cref="IsEnabled"/> be the same (i.e. the logical union of) 
        /// <c>GetArbiter(new TrueArbiter()).CanExecuteCommand</c> and the inherited
        /// <see cref="MenuItemViewModel.IsEnabled"/> property.
        /// </remarks>
        protected ILookupTableEditor Editor
        {
            get
            {
                // The as cast gives null instead of throwing when the arbiter is null or not this
                // decorator, so callers see "no editor" rather than an exception.
                var arbiter = CanExecuteCommandArbiter as ActiveLookupTableEditorArbiterDecorator;
                return arbiter != null ? arbiter.Message : null;
            }
        }

        /// <summary>
        /// Performs the view model action in response to selection of the corresponding
        /// menu item.
        /// </summary>
        /// <param name="parameter">
        /// A value that is not used in any way by this method.
        /// </param>
        protected override void ExecuteCommand(object parameter)
        {
            // Read Editor once into a local, since each read goes back to the arbiter and its
            // message may be replaced between the null check and the call.
            var editor = Editor;
            // The command can still be invoked before any editor has been received; returning
            // quietly keeps PerformEditorAction's non-null precondition without throwing.
            if (editor == null)
                return;

            // Derived classes only ever receive a non-null editor here, so they need no null check
            // of their own.
            PerformEditorAction(editor);
        }

        #endregion // Base class overrides.

        #region Abstract methods.

        /// <summary>
        /// When implemented in a derived class, performs the view model action in response 
        /// to selection of the corresponding menu item using the specified lookup table
        /// editor.
        /// </summary>
        /// <param name="editor">
        /// The lookup table editor to use. Must not be <c>null</c>.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="editor"/> is <c>null</c>.
        /// </exception>
        protected abstract void PerformEditorAction(ILookupTableEditor editor);

        #endregion // Abstract methods.
    }
}
