/*
 * Base for undoable actions whose subclasses supply the undo and redo steps; after each step it
 * sends a "RefreshPropertyGrid" message with a null payload through the mediator.
 */
using DALLETRA.Common;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.MvvmCore.UndoRedo;

namespace DALLETRA.ViewModel.UndoableActions
{
    abstract class PropertyGridRefreshingUndoableAction : UndoableActionBase
    {
        private IMediator m_mediator;

        protected PropertyGridRefreshingUndoableAction(string name, IMediator mediator)
            : base(name)
        {
            // Null is rejected here because Redo and Undo call the mediator without checking it.
            ArgumentValidator.CheckForNullReference(mediator, "mediator");
            m_mediator = mediator;
        }

        /// <override />
        public override void Redo()
        {
            this.RedoInternal();
            // The refresh is sent only after RedoInternal returns, so listeners read the changed
            // state; if it throws, no refresh goes out.
            m_mediator.NotifyColleagues<object>("RefreshPropertyGrid", null);
        }

        protected abstract void RedoInternal();

        /// <override />
        public override void Undo()
        {
            this.UndoInternal();
            m_mediator.NotifyColleagues<object>("RefreshPropertyGrid", null);
        }

        protected abstract void UndoInternal();
    }
}
