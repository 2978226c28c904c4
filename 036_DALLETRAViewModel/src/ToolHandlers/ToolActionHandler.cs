/*
 * Base for tool handlers that turn mouse and key events into canvas actions: selection rectangles,
 * drag outlines, connection path editing and cursor changes. Shared state lives on the injected
 * IToolServiceProvider. Subclasses add mediator handlers through
 * AcquireMediatorMessageHandlerInfo, and those handlers are registered during construction. Escape
 * resets the provider's transient state and then calls ResetInternal. Moves go through the
 * undoable action adder, and discarding the handler clears its mediator registrations.
 */
using System;
using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.MvvmCore.MenuItemProxies;
using DALLETRA.Resources;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.Visuals;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Windows;
using System.Windows.Input;

namespace DALLETRA.ViewModel.ToolHandlers
{
	internal abstract class ToolActionHandler : Discardable
	{
		private MediatorRegistrar m_registrar;

		protected ToolActionHandler(
			IToolServiceProvider provider,
			IFrameworkVisualSelectionManager selectionManager,
			IUndoableActionAdder adder,
			IMediator mediator)
		{
			ArgumentValidator.CheckForNullReference(provider, "provider");
			ArgumentValidator.CheckForNullReference(selectionManager, "selectionManager");
			ArgumentValidator.CheckForNullReference(adder, "adder");
			ArgumentValidator.CheckForNullReference(mediator, "mediator");

			Provider = provider;
			SelectionManager = selectionManager;
			UndoableActionAdder = adder;
			Mediator = mediator;

			// The virtual Acquire call runs before any derived constructor body, so derived
			// overrides must not rely on fields that body sets.
			m_registrar = new MediatorRegistrar(mediator);
			AcquireMediatorMessageHandlerInfo(m_registrar);
			m_registrar.Register();
		}

		public IToolServiceProvider Provider
		{
			get;
			private set;
		}

		public IFrameworkVisualSelectionManager SelectionManager
		{
			get;
			private set;
		}

		public IUndoableActionAdder UndoableActionAdder
		{
			get;
			private set;
		}

		public IMediator Mediator
		{
			get;
			private set;
		}

		protected virtual void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
		{
			registrar.Add<EventInfoBase>("Tool_All_PreviewKeyPress", ResetIfEscapePressed);
			registrar.Add<bool>("ProjectRunning", SetProjectIsRunning);
		}

		protected bool ProjectIsRunning
		{
			get;
			private set;
		}

		private void SetProjectIsRunning(bool isRunning)
		{
			ProjectIsRunning = isRunning;
		}

		/// <summary>
		/// RouteKeyEventsToPlacementTarget is set, so key events in the menu go to its placement
		/// target.
		/// </summary>
		protected internal static ContextMenuProxy CreateBaseProxy()
		{
			return new ContextMenuProxy()
			{
				RouteKeyEventsToPlacementTarget = true
			};
		}
		
		protected bool EventInfoRelatesToProvider(EventInfoBase info)
		{
			return info.Target == this.Provider;
		}

		protected FrameworkVisualViewModel GetTopLevelViewModel(EventInfoBase info)
		{
			// The cast requires info.EventArgs to be a MouseEventArgs.
			return Provider.GetTopLevelViewModel((MouseEventArgs)info.EventArgs);
		}

		protected Point GetPanelPoint(EventInfoBase info)
		{
			// Requires info to be a MouseEventInfo; the position is converted to panel coordinates
			// by the provider.
			MouseEventInfo mouseInfo = (MouseEventInfo)info;
			return Provider.GetPanelPoint(mouseInfo.Position);
		}

		protected bool SelectionManagerContains(FrameworkVisualViewModel viewModel)
		{
			return this.SelectionManager.SelectedItems.Contains(viewModel);
		}
		
		protected void ProcessSelectionRectangle(Point panelPoint)
		{
			// The rectangle is created on the first call at panelPoint and reused afterwards. Each
			// call, including the first, moves only its BottomRight to the current point.
			SelectionRectangleViewModel rectangle = Provider.SelectionRectangle;
			if (rectangle == null)
			{
				rectangle = new SelectionRectangleViewModel(panelPoint)
				{
					ZoomFactor = Provider.ZoomFactor,
					ZOrder = int.MaxValue
				};
				Provider.SelectionRectangle = rectangle;
			}

			rectangle.BottomRight = panelPoint;
		}

		protected void ProcessSelectionDragOutline(Point panelPoint)
		{
			SelectionDragOutlineViewModel outline = Provider.SelectionDragOutline;
			if (outline == null)
			{
				// The outline is created only if the selection contains draggable items. Otherwise
				// nothing happens on this call, and creation is tried again on the next one.
				FrameworkVisualViewModel[] draggables = FrameworkVisualViewModel.FilterDraggableViewModels(this.SelectionManager.SelectedItems);
				if (draggables.Length > 0)
				{
					outline = new SelectionDragOutlineViewModel(Provider.LastMouseLeftButtonDownPanelPoint, draggables)
					{
						ZoomFactor = Provider.ZoomFactor,
						ZOrder = int.MaxValue
					};
					Provider.SelectionDragOutline = outline;
				}
			}

			if (outline != null)
			{
				// Worked example: drag started at (100,50), mouse now at (80,70), StartingTopLeft
				// (10,5). The offset is (-20,20), giving x -10, clamped to 0, and y 25.
				Vector pointDifference = new Vector(panelPoint.X - outline.StartingDragPoint.X, panelPoint.Y - outline.StartingDragPoint.Y);

				double unalignedX = outline.StartingTopLeft.X + pointDifference.X;
				if (unalignedX < 0)
				{
					unalignedX = 0;
				}

				double unalignedY = outline.StartingTopLeft.Y + pointDifference.Y;
				if (unalignedY < 0)
				{
					unalignedY = 0;
				}

				SetSelectionDragOutlineTopLeft(outline, unalignedX, unalignedY);
			}
		}

		protected virtual void SetSelectionDragOutlineTopLeft(SelectionDragOutlineViewModel viewModel, double unalignedX, double unalignedY)
		{
			// The unaligned point snaps to the grid through the provider; derived handlers may
			// override this to place the outline differently.
			viewModel.TopLeft = Provider.GetGridAlignedPoint(unalignedX, unalignedY);
		}

		protected void ProcessDraggableConnection(DraggableConnectionViewModel vm, Point panelPoint)
		{
			//Make sure that we we are not stuck outside the boundaries of the scaled panel
            if (panelPoint.X < 0)
            {
                // Point is a struct, so the clamping changes only this local copy before
                // MovePathSegment receives it.
                panelPoint.X = 0;
            }

            if (panelPoint.Y < 0)
            {
                panelPoint.Y = 0;
            }
            
			vm.MovePathSegment(panelPoint);
		}

		protected void MoveSelectedViewModels(SelectionDragOutlineViewModel viewModel)
		{
			// All moves share one undoable transaction, so undo reverts the whole group.
			UndoableActionAdder.PerformOperationWithinUndoableTransaction(TextResources.UndoableAction_MoveItems, true, () =>
			{
				// Computed from TopLeft, already grid-aligned, minus StartingTopLeft, so every
				// item moves by the same snapped offset.
				Vector difference = new Vector(
					viewModel.TopLeft.X - viewModel.StartingTopLeft.X,
					viewModel.TopLeft.Y - viewModel.StartingTopLeft.Y);

				FrameworkVisualViewModel[] draggableViewModels = viewModel.SelectedItems;
				foreach (FrameworkVisualViewModel selectedViewModel in draggableViewModels)
				{
					selectedViewModel.TopLeft += difference;
				}

				Provider.PerformPostMoveActions(draggableViewModels);

				return true;
			});
		}

		protected void UpdateCursorNameForConnection(ConnectionVisualViewModel viewModel, Point panelPoint, string defaultCursorName)
		{
			string cursorName = defaultCursorName;

			// The default cursor is kept when there is no connection or it is not selected.
			if (viewModel != null &&
				viewModel.IsSelected)
			{
				viewModel.UpdateMouseRelatedProperties(panelPoint);
				// Segment orientations other than these two keep the default cursor.
				switch (viewModel.SegmentOrientation)
				{
					// A vertical segment is moved sideways, hence the west-east sizing cursor;
					// horizontal segments get north-south.
					case ConnectionLineSegmentOrientation.Vertical:
						cursorName = "SizeWE";
						break;

					case ConnectionLineSegmentOrientation.Horizontal:
						cursorName = "SizeNS";
						break;
				}
			}

			Provider.UpdateCursorName(cursorName);
		}

		protected Point[] ExtractDistinctPoints(DraggableConnectionViewModel viewModel)
		{
			// Works on a copy, so the view model's Points are not changed. The four points from
			// FirstDragPointIndex-1 to +2 must exist.
			List<Point> points = new List<Point>(viewModel.Points);
			double zoomFactor = Provider.ZoomFactor;

			int firstDragPointIndex = viewModel.FirstDragPointIndex;
			Point startDragStartPoint = points[firstDragPointIndex - 1];
			Point startDragEndPoint = points[firstDragPointIndex];
			Point endDragStartPoint = points[firstDragPointIndex + 1];
			Point endDragEndPoint = points[firstDragPointIndex + 2];

			if (viewModel.ConnectionVisualViewModel.SegmentOrientation == ConnectionLineSegmentOrientation.Vertical)
			{
				// Lengths are scaled by zoom, so the threshold is in screen units. For example,
				// zoom 2 and an X gap of 1 give 2, which is at most 3, so the leading segment is
				// merged.
				if (Math.Abs(startDragStartPoint.X - startDragEndPoint.X) * zoomFactor <= s_pointConsolidationThreshold)
				{
					// If the path re-aligns on both sides, the whole jog is removed. That is four
					// points, or only the two drag points when the list has just four.
					if (startDragStartPoint.X == endDragEndPoint.X)
					{
						if (points.Count > 4)
						{
							points.RemoveRange(firstDragPointIndex - 1, 4);
						}
						else
						{
							points.RemoveRange(firstDragPointIndex, 2);
						}
					}
					else
					{
						// Point is a struct, so the adjusted copy must be written back into the
						// list.
						endDragStartPoint.X = startDragStartPoint.X;
						points[firstDragPointIndex + 1] = endDragStartPoint;
						// At index 1 the first point is the connection's start and is kept, so
						// only the drag start point goes.
						if (firstDragPointIndex == 1)
						{
							points.RemoveAt(firstDragPointIndex);
						}
						else
						{
							points.RemoveRange(firstDragPointIndex - 1, 2);
						}
					}
				}
				else if (Math.Abs(endDragEndPoint.X - endDragStartPoint.X) * zoomFactor <= s_pointConsolidationThreshold)
				{
					startDragEndPoint.X = endDragEndPoint.X;
					points[firstDragPointIndex] = startDragEndPoint;
					// When the drag end point is the last point it is the connection's end and is
					// kept, so only index+1 is removed.
					if (firstDragPointIndex == points.Count - 3)
					{
						points.RemoveAt(firstDragPointIndex + 1);
					}
					else
					{
						points.RemoveRange(firstDragPointIndex + 1, 2);
					}
				}
			}
			else
			{
				// Mirrors the vertical case using Y coordinates.
				if (Math.Abs(startDragStartPoint.Y - startDragEndPoint.Y) * zoomFactor <= s_pointConsolidationThreshold)
				{
					if (startDragStartPoint.Y == endDragEndPoint.Y)
					{
						if (points.Count > 4)
						{
							points.RemoveRange(firstDragPointIndex - 1, 4);
						}
						else
						{
							points.RemoveRange(firstDragPointIndex, 2);
						}
					}
					else
					{
						endDragStartPoint.Y = startDragStartPoint.Y;
						points[firstDragPointIndex + 1] = endDragStartPoint;
						if (firstDragPointIndex == 1)
						{
							points.RemoveAt(firstDragPointIndex);
						}
						else
						{
							points.RemoveRange(firstDragPointIndex - 1, 2);
						}
					}
				}
				else if (Math.Abs(endDragEndPoint.Y - endDragStartPoint.Y) * zoomFactor <= s_pointConsolidationThreshold)
				{
					startDragEndPoint.Y = endDragEndPoint.Y;
					points[firstDragPointIndex] = startDragEndPoint;
					if (firstDragPointIndex == points.Count - 3)
					{
						points.RemoveAt(firstDragPointIndex + 1);
					}
					else
					{
						points.RemoveRange(firstDragPointIndex + 1, 2);
					}
				}
			}

			return points.ToArray();
		}

		private void ResetIfEscapePressed(EventInfoBase info)
		{
			if (EventInfoRelatesToProvider(info))
			{
				KeyEventInfo keyInfo = info as KeyEventInfo;
				// A key event that is not Escape, or Escape being released, leaves the state
				// untouched.
				if (EscapeKeyPressed(keyInfo))
				{
					this.Reset();
				}
			}
		}

		private static bool EscapeKeyPressed(KeyEventInfo keyEventInfo)
		{
			return keyEventInfo.Key == Key.Escape && keyEventInfo.IsDown;
		}

		public void Reset()
		{
			// Clears every transient interaction object on the provider and the mouse state before
			// the subclass resets its own state.
			Provider.SelectionRectangle = null;
			Provider.SelectionDragOutline = null;
			Provider.ConnectionIndicator = null;
			Provider.DraggableConnection = null;
			Provider.LeftMouseButtonIsDown = false;
			Provider.TopmostClickPointViewModel = null;
			Provider.UpdateCursorName(null);
			this.Provider.ContextMenuSource = null;
			ResetInternal();
		}

		protected override void OnDiscarding()
		{
			// Drops the mediator registrations made in the constructor, so this handler no longer
			// receives messages.
			m_registrar.Clear();
		}

		protected abstract void ResetInternal();

		/// <summary>
		/// Compared against coordinate gaps multiplied by the zoom factor in ExtractDistinctPoints.
		/// </summary>
		private static readonly double s_pointConsolidationThreshold = 3;
	}
}
