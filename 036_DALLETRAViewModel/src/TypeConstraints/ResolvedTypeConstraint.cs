/*
 * Exposes a ResolvedTypeViewModel as a dependency constraint: CanSetType and ResolvedType read
 * straight from the view model, and its IsResolvedChanged and ResolvedTypeChanged events are
 * forwarded to the base notifications. The handlers attached in the constructor are removed on
 * discard, after the base discarding has run.
 */
using System;
using DALLETRA.Common;

namespace DALLETRA.ViewModel.TypeConstraints
{
	internal class ResolvedTypeConstraint : DependencyConstraint
	{
		#region Fields

		private ResolvedTypeViewModel m_viewModel;

		#endregion

		#region Constructor

		public ResolvedTypeConstraint(ResolvedTypeViewModel viewModel) : base()
		{
			ArgumentValidator.CheckForNullReference(viewModel, "viewModel");

			m_viewModel = viewModel;
			viewModel.IsResolvedChanged += this.ViewModel_IsResolvedChanged;
			viewModel.ResolvedTypeChanged += this.ViewModel_ResolvedTypeChanged;
		}

		private void ViewModel_IsResolvedChanged(object sender, EventArgs e)
		{
			OnCanSetTypeChanged();
		}

		private void ViewModel_ResolvedTypeChanged(object sender, EventArgs e)
		{
			OnResolvedTypeChanged();
		}

		#endregion

		#region Base Overrides

		public override bool IsReflexive
		{
			// This constraint never reports itself as reflexive, whatever the view model holds.
			get { return false; }
		}

		public override bool CanSetType
		{
			get { return m_viewModel.IsResolved; }
		}

		public override Type ResolvedType
		{
			get { return m_viewModel.ResolvedType; }
		}

		protected override void OnDiscarding()
		{
			base.OnDiscarding();

			m_viewModel.IsResolvedChanged -= this.ViewModel_IsResolvedChanged;
			m_viewModel.ResolvedTypeChanged -= this.ViewModel_ResolvedTypeChanged;
		}

		#endregion
	}
}
