/*
 * View model for a connector visual that holds a binding point relative to its host and exposes
 * the connector's data type. Changing that point from one set value to a clearly different one
 * asks, through the mediator, for the connections attached to it to be rerouted.
 */
using System.Windows;

using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Server;

using System;
using DALLETRA.ViewModel.Extensions;
using DALLETRA.ViewModel.Services.Contracts;


namespace DALLETRA.ViewModel.Visuals
{
	public abstract class ConnectorVisualViewModel : FrameworkVisualViewModel
	{
		protected internal ConnectorVisualViewModel(IConnector connector, IUndoableActionAdder adder, IMediator mediator)
			: base(connector, adder, mediator) { }

		internal IConnector Connector { get { return Model as IConnector; } }

		public Type DataType { get { return Connector.DataType; } }

		private Point? m_bindingPointRelativeToHost;

		public Point RelativeConnectionBindingPoint
		{
			get
			{
				// A point that was never set reads as (0,0).
				if (!m_bindingPointRelativeToHost.HasValue)
				{
					return new Point();
				}
				return m_bindingPointRelativeToHost.Value;
			}
			set
			{
				var oldValue = m_bindingPointRelativeToHost;
				m_bindingPointRelativeToHost = value;
				// The first assignment never triggers a reroute, and neither does a new point that
				// Approximates the old one.
				bool reroute = oldValue.HasValue && !(oldValue.Value.Approximates(value));
				if (reroute)
				{
					Mediator.NotifyColleagues("RerouteAssociatedConnections", this);
				}
			}
		}

		public abstract Point ConnectionBindingPoint { get; }
	}
}
