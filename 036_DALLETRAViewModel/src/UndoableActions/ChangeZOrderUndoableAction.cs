/*
 * Records a change to a visual's z-order so that it can be undone and redone by writing the old or
 * the new value back.
 */
using DALLETRA.MvvmCore.UndoRedo;
using DALLETRA.ViewModel.Visuals;
using DALLETRA.Resources;

namespace DALLETRA.ViewModel.UndoableActions
{
    sealed class ChangeZOrderUndoableAction : UndoableActionBase
    {
        private FrameworkVisualViewModel m_viewModel;
        private int m_oldZOrder;
        private int m_newZOrder;

        public ChangeZOrderUndoableAction(FrameworkVisualViewModel viewModel, int oldZOrder)
            : base(TextResources.UndoableAction_ChangeZOrder)
        {
            m_viewModel = viewModel;
            m_oldZOrder = oldZOrder;
            // The new value is read from the view model now, so the action must be created after
            // the z-order has changed.
            m_newZOrder = viewModel.ZOrder;
        }

        public override void Redo()
        {
            m_viewModel.ZOrder = m_newZOrder;
        }

        public override void Undo()
        {
            m_viewModel.ZOrder = m_oldZOrder;
        }
    }
}
