/*
 * Base for visuals that wrap a model object, record moves and z-order changes as undoable actions,
 * and take part in selection. The constructor requires a model, an undo adder and a mediator, and
 * it registers for the "AcquireWorkspace" message. OnDiscarding unregisters that handler and
 * clears Model. The static FilterDraggableViewModels reduces a selection to what can be dragged
 * together: every positionable non-connection visual, plus each connection whose two ends are both
 * in the selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media;

using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Server;

using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.Extensions;
using DALLETRA.ViewModel.UndoableActions;


namespace DALLETRA.ViewModel.Visuals
{
	public abstract class FrameworkVisualViewModel : VisualViewModel
	{
		#region Construction and Initialisation

		protected FrameworkVisualViewModel(object model, IUndoableActionAdder adder, IMediator mediator)
		{
			ArgumentValidator.CheckForNullReference(model, "model");
			ArgumentValidator.CheckForNullReference(adder, "adder");
			ArgumentValidator.CheckForNullReference(mediator, "mediator");

			Model = model;
			UndoableActionAdder = adder;
			Mediator = mediator;

			// The same delegate must be passed to UnregisterHandler in OnDiscarding, or this view
			// model stays registered after discard.
			mediator.RegisterHandler<Workspace.WorkspaceInfo>("AcquireWorkspace", AddWorkspaceProperties);
		}

		protected abstract void AddWorkspaceProperties(Workspace.WorkspaceInfo wi);

		#endregion

		#region Model, Undoable actions, Mediator

		public abstract bool CanBePositioned { get; }

		public object Model { get; private set; }

		protected IUndoableActionAdder UndoableActionAdder { get; private set; }

		protected IMediator Mediator { get; private set; }

		#endregion

		#region Property Overrides

		public override Point TopLeft
		{
			get
			{
				return base.TopLeft;
			}
			set
			{
				Point old = TopLeft;
				base.TopLeft = value;
				// The comparison is made after the base setter runs, so an assignment the base
				// ignores or alters back to the old point records no undo action.
				if (old != base.TopLeft)
				{
					UndoableActionAdder.TryAddUndoableAction<MoveItemUndoableAction>(this, old);
				}
			}
		}

		public override int ZOrder
		{
			get
			{
				return base.ZOrder;
			}
			set
			{
				int old = ZOrder;
				base.ZOrder = value;
				// Undo entries for z-order follow the same rule as TopLeft: an action is recorded
				// only if the base value really changed.
				if (old != base.ZOrder)
				{
					UndoableActionAdder.TryAddUndoableAction<ChangeZOrderUndoableAction>(this, old);
				}
			}
		}

		#endregion

		#region Event Handling

		protected void CheckModelAndEventSenderMatch(object sender)
		{
			if (sender != this.Model)
			{
				throw new ArgumentException("The sender must be the object whose event was originally subscribed to");
			}
		}

		#endregion

		#region Selection
		private bool m_isSelected;
		public bool IsSelected
		{
			get
			{
				return this.m_isSelected;
			}
			set
			{
				this.SetProperty(ref this.m_isSelected, value, () => this.IsSelected);
			}
		}

		public Geometry SelectionGeometry { get; set; }

		protected override void OnZoomFactorChanged()
		{
			base.OnZoomFactorChanged();
			OnPropertyChanged(() => SelectionOutlineThickness);
		}

		public double SelectionOutlineThickness
		{
			// The result is the inverse of the zoom, so the outline keeps a constant on-screen
			// width. For example, zoom 2 gives thickness 0.5.
			get { return 1 / ZoomFactor; }
		}

		#endregion

		#region Misc Overrides

		public override bool IsAdorningVisualViewModel
		{
			get { return false; }
		}

		#endregion

		#region Helper Methods

		/// <summary>
		/// For example, a selection holding features A and B with connections A→B and A→C returns
		/// A, B and A→B. Connections are not filtered by CanBePositioned, and Union removes
		/// duplicates.
		/// </summary>
		public static FrameworkVisualViewModel[] FilterDraggableViewModels(FrameworkVisualViewModel[] viewModels)
		{
			var connVMs = viewModels.OfType<ConnectionVisualViewModel>();
			var nonConnVMs = viewModels.Where(vm => vm.CanBePositioned).Except(connVMs);
			var featureVMs = nonConnVMs.OfType<FeatureVisualViewModel>();
			var icVMs = nonConnVMs.OfType<InnerConnectorVisualViewModel>();
			var innerVMs = connVMs.Where(vm => BothConnectionEndsExist(vm, featureVMs, icVMs));
			return nonConnVMs.Union(innerVMs).ToArray();
		}

		/// <summary>
		/// An end counts as present if a selected feature visual hosts it or a selected
		/// inner-connector visual wraps that exact plug or socket. The result is true only when
		/// both the plug end and the socket end are present.
		/// </summary>
		private static bool BothConnectionEndsExist(ConnectionVisualViewModel viewModel,
			IEnumerable<FeatureVisualViewModel> featureVMs, IEnumerable<InnerConnectorVisualViewModel> icVMs)
		{
			IFeature plugHost, socketHost;
			GetHosts(viewModel.Connection, out plugHost, out socketHost);
			bool result = featureVMs.FirstOrDefault(vm => vm.Feature == plugHost) != null;
			result |= icVMs.FirstOrDefault(vm =>
			{
				IPlug target = vm.Connector as IPlug;
				return target == viewModel.Connection.Plug;
			}) != null;
			bool result2 = featureVMs.FirstOrDefault(vm => vm.Feature == socketHost) != null;
			result2 |= icVMs.FirstOrDefault(vm =>
			{
				ISocket target = vm.Connector as ISocket;
				return target == viewModel.Connection.Socket;
			}) != null;
			return (result && result2);
		}

		private static void GetHosts(Connection connection, out IFeature plugHost, out IFeature socketHost)
		{
			plugHost = connection.Plug.Host;
			socketHost = connection.Socket.Host;
		}

		protected override void OnDiscarding()
		{
			base.OnDiscarding();
			// Model is cleared last, so derived overrides that need Connector or Socket must
			// finish their own work before calling this base.
			Mediator.UnregisterHandler<Workspace.WorkspaceInfo>("AcquireWorkspace", AddWorkspaceProperties);
			Model = null;
		}

		#endregion
	}
}
