using System;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.OperationExecutionArbiters
{
	/// <summary>
	/// Deterimines if a <see cref="Cinch.UICommand"/> should be enabled depending
	/// on whether an <see cref="IConnectorService" /> is selected.
	/// </summary>
	internal class ActiveConnectorServiceArbiterDecorator :
		NullReferenceArbiterDecorator<IConnectorService>
	{
		/// <summary>
		/// True requires a single selected connector; false accepts any non-empty selection.
		/// </summary>
		private Boolean m_soleSelectedConnector;

		public ActiveConnectorServiceArbiterDecorator(
			OperationExecutionArbiter arbiter,
			IMediator mediator,
			IMostRecentMessageCache cache)
			: this(true, arbiter, mediator, cache)
		{
		}

		public ActiveConnectorServiceArbiterDecorator(
			Boolean soleSelectedConnector,
			OperationExecutionArbiter arbiter,
			IMediator mediator,
			IMostRecentMessageCache cache)
			: base(arbiter, mediator, cache)
		{
			m_soleSelectedConnector = soleSelectedConnector;
		}

		/// <summary>
		/// Name of the mediator message whose most recent payload supplies the connector service.
		/// </summary>
		protected override String MessageKey
		{
			get
			{
				return "SetActiveConnectorService";
			}
		}

		public IConnector SelectedConnector
		{
			get
			{
				var service = this.Message;

				return service == null ? null : service.SelectedConnector;
			}
		}

		public IConnector[] SelectedConnectors
		{
			get
			{
				var service = this.Message;

				// An empty array rather than null so callers can test Length without a null check.
				return service == null ? new IConnector[0] : service.SelectedConnectors;
			}
		}

		/// <summary>
		/// The base check must also pass, so a missing service disables the command in both modes.
		/// </summary>
		protected override Boolean CanExecuteInternal(Object param)
		{
			// If we're not forcing the arbiter to be satisfied by
			// selection of a single connector (as opposed to
			// multiple selected connectors) then the arbiter is
			// satisfied, if the number of selected connectors is AT
			// LEAST one.
			return base.CanExecuteInternal(param) &&
				(
					m_soleSelectedConnector && this.SelectedConnector != null
					|| !m_soleSelectedConnector && this.SelectedConnectors.Length > 0
				);
		}
	}
}
