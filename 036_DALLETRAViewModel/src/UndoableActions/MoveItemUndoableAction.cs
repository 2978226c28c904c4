namespace DALLETRA.ViewModel.UndoableActions
{
    using System.Windows;
    using DALLETRA.MvvmCore.UndoRedo;
    using DALLETRA.Resources;
    using DALLETRA.ViewModel.Visuals;

    /// <summary>
    /// Represents an undoable action that allows a user to undo or redo a change instigated
    /// by the user while changing the location of an object.
    /// </summary>
    internal sealed class MoveItemUndoableAction : UndoableActionBase
    {
        /// <summary>
        /// Defines the view model containing the changed feature-related view model.
        /// </summary>
        private readonly FrameworkVisualViewModel m_viewModel;

        /// <summary>
        /// Defines the original location of the feature within its parent diagram.
        /// </summary>
        private readonly Point m_oldTopLeft;

        /// <summary>
        /// Defines the new location of the feature within its parent diagram.
        /// </summary>
        private readonly Point m_newTopLeft;

        /// <summary>
        /// Initializes a new instance of the MoveItemUndoableAction class.
        /// </summary>
        /// <param name="viewModel">The view model to which this action relates.</param>
        /// <param name="oldTopLeft">The old location of the object.</param>
        public MoveItemUndoableAction(FrameworkVisualViewModel viewModel, Point oldTopLeft)
            : base(TextResources.UndoableAction_MoveItem)
        {
            m_viewModel = viewModel;
            m_oldTopLeft = oldTopLeft;
            // The new location is read from the view model at construction. Create this action
            // only after the move has been applied, and pass the location from before the move as
            // oldTopLeft.
            m_newTopLeft = viewModel.TopLeft;
        }

        /// <summary>
        /// Redoes the action.
        /// </summary>
        public override void Redo()
        {
            // Redo and undo assign the stored locations directly, whatever the visual's current
            // position is.
            m_viewModel.TopLeft = m_newTopLeft;
        }

        /// <summary>
        /// Undoes the action.
        /// </summary>
        public override void Undo()
        {
            m_viewModel.TopLeft = m_oldTopLeft;
        }
    }
}
