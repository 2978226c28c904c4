/*
 * Records a connection's shape points before and after a reshape so that undo and redo swap
 * between them. The constructor takes viewModel.ShapePoints as the redo state, so it must be built
 * after the view model already holds the new shape. After each undo or redo completes, it
 * broadcasts EnsureConnectionEndpointBinding with the view model.
 */
using System.Windows;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.MvvmCore.UndoRedo;
using DALLETRA.Resources;
using DALLETRA.ViewModel.Visuals;
using DALLETRA.ViewModel.Workspace;

namespace DALLETRA.ViewModel.UndoableActions
{
	internal sealed class ReshapeConnectionUndoableAction : UndoableActionBase, IUndoRedoCallback
	{
		#region Fields

		private ConnectionVisualViewModel m_viewModel;
		private Point[] m_newShapePoints;
		private Point[] m_oldShapePoints;
		private IMediator m_mediator;

		#endregion

		#region Constructor

		public ReshapeConnectionUndoableAction(
			ConnectionVisualViewModel viewModel, 
			Point[] oldShapePoints,
			IMediator mediator) : base(string.Format(TextResources.UndoableAction_ReshapeConnection))
		{
			m_viewModel = viewModel;
			// Taken from the view model at construction, which becomes the state Redo restores.
			m_newShapePoints = viewModel.ShapePoints;
			m_oldShapePoints = oldShapePoints;
			m_mediator = mediator;
		}

		#endregion

		#region Base Overrides

		public override void Redo()
		{
			m_viewModel.ShapePoints = m_newShapePoints;
		}

		public override void Undo()
		{
			m_viewModel.ShapePoints = m_oldShapePoints;
		}

		// Ensures ConnectionVisualViewModel has its EndpointEdge properly set
		private void EnsureConnectionEndpointBinding()
		{
			m_mediator.NotifyColleagues("EnsureConnectionEndpointBinding", m_viewModel);
		}

		#endregion

		#region IUndoRedoCallback Members

		/// <summary>
		/// Runs after the undo or redo has finished, so the endpoint message sees the shape points
		/// already restored.
		/// </summary>
		public void OnUndoRedoComplete()
		{
			EnsureConnectionEndpointBinding();
		}

		#endregion
	}
}
