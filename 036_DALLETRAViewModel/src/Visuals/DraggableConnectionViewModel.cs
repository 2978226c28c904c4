/*
 * Builds an editable copy of a connection's shape points so the segment under the mouse can be
 * dragged. The constructor copies the points and, depending on which ends of that segment are
 * fixed, inserts extra points so a movable pair exists, recording where the pair starts in
 * FirstDragPointIndex. MovePathSegment then moves that pair across the segment's axis. The drawn
 * thickness is divided by the zoom factor.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace DALLETRA.ViewModel.Visuals
{
	public class DraggableConnectionViewModel : AdorningVisualViewModel
	{
		public DraggableConnectionViewModel(ConnectionVisualViewModel viewModel)
		{
			ConnectionVisualViewModel = viewModel;

			CreatePoints(viewModel);

			TopLeft = viewModel.TopLeft;
		}

		#region methods

		private void CreatePoints(ConnectionVisualViewModel viewModel)
		{
			List<Point> points = new List<Point>(viewModel.ShapePoints);

			int preIndex = viewModel.MousePositionPrePointIndex;
			int postIndex = preIndex + 1;
			// Signed length of the segment along its own axis. A vertical segment from Y 10 to Y
			// 40 gives 30.
			double dist = (viewModel.SegmentOrientation == ConnectionLineSegmentOrientation.Vertical) ?
				points[postIndex].Y - points[preIndex].Y : points[postIndex].X - points[preIndex].X;

			// Wee need to create new points!
			if (viewModel.PrePointIsFixed && viewModel.PostPointIsFixed)
			{
				// Both ends fixed: two copies of the point at one third and two copies of the
				// point at two thirds are inserted after preIndex. With preIndex 2, start Y 10 and
				// dist 30, indices 3 to 6 get Y 20, 20, 30 and 30, and the pair at 4 and 5
				// (preIndex + 2) becomes the drag pair.
				Point[] newPoints = new Point[4];

				if (viewModel.SegmentOrientation == ConnectionLineSegmentOrientation.Vertical)
				{
					newPoints[0] = new Point(points[preIndex].X, points[preIndex].Y + (1.0 * dist) / 3);
					newPoints[1] = newPoints[0];
					newPoints[2] = new Point(points[preIndex].X, points[preIndex].Y + 2.0 * (dist / 3));
					newPoints[3] = newPoints[2];
				}
				else
				{
					newPoints[0] = new Point(points[preIndex].X + (1.0 * dist) / 3, points[preIndex].Y);
					newPoints[1] = newPoints[0];
					newPoints[2] = new Point(points[preIndex].X + 2.0 * (dist / 3), points[preIndex].Y);
					newPoints[3] = newPoints[2];
				}

				points.InsertRange(postIndex, newPoints);

				FirstDragPointIndex = preIndex + 2;
			}
			else if (viewModel.PrePointIsFixed || viewModel.PostPointIsFixed)
			{
				// One end fixed: two copies of the segment midpoint are inserted after preIndex,
				// so the segment splits into a part that stays and a part that moves.
				Point[] newPoints = new Point[2];

				if (viewModel.SegmentOrientation == ConnectionLineSegmentOrientation.Vertical)
				{
					newPoints[0] = new Point(points[preIndex].X, points[preIndex].Y + (1.0 * dist) / 2);
					newPoints[1] = newPoints[0];
				}
				else
				{
					newPoints[0] = new Point(points[preIndex].X + (1.0 * dist) / 2, points[preIndex].Y);
					newPoints[1] = newPoints[0];
				}

				points.InsertRange(postIndex, newPoints);

				// With a fixed start, the drag pair is the second midpoint copy and the original
				// end point (preIndex + 2 and + 3). With a fixed end, it is the start point and
				// the first copy (preIndex and + 1). Either way the fixed end keeps its position.
				FirstDragPointIndex = (viewModel.PrePointIsFixed) ? preIndex + 2 : preIndex;
			}
			else
			{
				// With neither end fixed, no points are added and the segment's own two points
				// form the drag pair.
				FirstDragPointIndex = preIndex;
			}

			Points = points.ToArray();
		}

		public int FirstDragPointIndex
		{
			get;
			private set;
		}




		public ConnectionVisualViewModel ConnectionVisualViewModel
		{
			get;
			private set;
		}

		public Point[] Points
		{
			get;
			private set;
		}

		/// <summary>
		/// toPoint is shifted into coordinates relative to TopLeft. A vertical segment is moved
		/// sideways by setting X on both drag points, and a horizontal one by setting Y. Because
		/// array elements are variables, the Point structs change in place, and the Points
		/// notification is then raised so bindings redraw.
		/// </summary>
		public void MovePathSegment(Point toPoint)
		{
			Point topLeft = this.TopLeft;

			toPoint.Offset(-topLeft.X, -TopLeft.Y);

			if (ConnectionVisualViewModel.SegmentOrientation == ConnectionLineSegmentOrientation.Vertical)
			{
				Points[FirstDragPointIndex].X = toPoint.X;
				Points[FirstDragPointIndex + 1].X = toPoint.X;
			}
			else
			{
				Points[FirstDragPointIndex].Y = toPoint.Y;
				Points[FirstDragPointIndex + 1].Y = toPoint.Y;
			}

			OnPropertyChanged(() => Points);
		}


		#endregion

		#region notifications

		protected override void OnZoomFactorChanged()
		{
			base.OnZoomFactorChanged();
			OnPropertyChanged(() => Thickness);
		}

		#endregion

		#region properties

		public double Thickness
		{
			// For example, a zoom factor of 2 gives a thickness of 0.5.
			get { return 1 / ZoomFactor; }
		}


		#endregion


	}
}
