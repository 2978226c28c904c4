/*
 * Builds an orthogonal visibility graph over rectangular obstacles and connection points, then
 * finds obstacle-avoiding routes made only of horizontal and vertical segments between registered
 * points. CreateOrthogonalVisibilityGraph maps every distinct arena, obstacle and point coordinate
 * to an integer grid index. It then sweeps the grid for free vertical and horizontal lines that
 * touch graph points, and links neighbouring points along those lines with direction-tagged
 * PathVectors. CreateRoute works only after that build; it runs a best-first search ordered by
 * each point's Tariff, where GetTariff weighs turns by TurningPointTariff and distance by
 * DistanceTariff. The coordinate maps and m_graphPoints persist between calls, while the queue and
 * the current start and end belong to one search and are read by the internal tariff helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace DALLETRA.OrthogonalRouter
{
  /// <summary>
  /// One instance holds one graph. A search writes instance fields (the queue and the current start
  /// and end points), so two searches running on one instance at the same time would share them.
  /// </summary>
  public class RouteMaker
  {
    /// <summary>
    /// Static, so it is shared by all instances; CreateArena reads it once per graph build, and a
    /// change affects only graphs built afterwards.
    /// </summary>
    private static double s_obstacleMargin = 10;
    public static double ObstacleMargin
    {
      get { return s_obstacleMargin; }
      set
      {
        // Zero is allowed and leaves the arena touching the outermost obstacle or point; only
        // negative values are rejected.
        if (value < 0) throw new ArgumentOutOfRangeException("value", "must be greater than or equal to zero");
        s_obstacleMargin = value;
      }
    }

    /// <summary>
    /// With these defaults one turn costs as much as 750 units of distance, so the search favours
    /// long straight runs over shorter paths with extra corners.
    /// </summary>
    static RouteMaker()
    {
      TurningPointTariff = 750;
      DistanceTariff = 1;
    }

    /// <summary>
    /// Static auto-properties with no range checks, so a change applies to every instance's next
    /// search.
    /// </summary>
    public static double TurningPointTariff { get; set; }
    public static double DistanceTariff { get; set; }

    /// <summary>
    /// Grid index i is the i-th smallest distinct coordinate. The reverse maps are keyed on exact
    /// double values, so a lookup succeeds only for a coordinate that was collected when the graph
    /// was built.
    /// </summary>
    Dictionary<int, double> m_gridToDoubleXIndexes;
    Dictionary<int, double> m_gridToDoubleYIndexes;
    Dictionary<double, int> m_doubleToGridXIndexes;
    Dictionary<double, int> m_doubleToGridYIndexes;

    /// <summary>
    /// All graph points by grid position, kept for routing. The two lists by column (X index) and
    /// by row (Y index) are working data for the build, dropped by ClearWorkingData.
    /// </summary>
    Dictionary<RouterPoint, GraphPoint> m_graphPoints;
    Dictionary<int, List<GraphPoint>> m_graphPointsAtHorizontalPosition;
    Dictionary<int, List<GraphPoint>> m_graphPointsAtVerticalPosition;

    #region CreateOrthogonalVisibilityGraph
    public RouteMaker()
    {
      GraphCreated = false;
    }

    /// <summary>
    /// Set only as the last step of CreateOrthogonalVisibilityGraph; CreateRoute refuses to run
    /// while it is false.
    /// </summary>
    bool GraphCreated { get; set; }

    /// <summary>
    /// The steps must run in this order: grid indices before router objects, graph points and
    /// proxies before the sweeps that look them up by row and column, and intersection points
    /// before path vectors so every point on an edge exists when neighbours are linked. Fewer than
    /// two connection points are rejected before any state changes.
    /// </summary>
    public void CreateOrthogonalVisibilityGraph(Rect[] obstacles, Point[] connectionPoints)
    {
      if (connectionPoints == null || connectionPoints.Length < 2)
        throw new ArgumentException("There must be at least two connection points");

      Rect arena = CreateArena(obstacles, connectionPoints);
      double[] xCoordinates, yCoordinates;
      GetSortedUniqueXYCoordinates(arena, obstacles, connectionPoints, out xCoordinates, out yCoordinates);
      CreateIndices(xCoordinates, yCoordinates);
      InitialiseDictionaries();

      RouterRect routerArena;
      RouterRect[] routerObstacles;
      RouterPoint[] routerConnectionPoints;
      CreateRouterObjects(arena, obstacles, connectionPoints, out routerArena, out routerObstacles, out routerConnectionPoints);
      CreateGraphPoints(ref routerArena, routerObstacles, routerConnectionPoints);
      // Uses the original double values, before they are dropped, because it measures real
      // distances to obstacle sides; proxies join the row and column lists so the sweeps below
      // give them visibility edges.
      CreateProxiesForOccludedConnectionPoints(obstacles, connectionPoints);
      obstacles = null; //Don't need these from now
      connectionPoints = null; //Don't need these from now

      Dictionary<int, List<HorizontalEdge>> northEdges, southEdges;
      Dictionary<int, List<VerticalEdge>> eastEdges, westEdges;
      CreateRectEdges(routerObstacles, out northEdges, out southEdges, out eastEdges, out westEdges);
      VerticalEdge[] vEdges = CreateVerticalVisibilityEdges(eastEdges, westEdges);
      HorizontalEdge[] hEdges = CreateHorizontalVisibilityEdges(northEdges, southEdges);
      CreateGraphPointsAtEdgeIntersections(vEdges, hEdges);
      CreatePathVectors(vEdges, hEdges);
      ClearWorkingData();
      GraphCreated = true;
    }

    /// <summary>
    /// Bounding box of all obstacles and points, grown by ObstacleMargin on every side so routes
    /// can pass around the outermost obstacles. With no obstacles the obstacle extents default to
    /// 0, so the box then also reaches the origin. Example: obstacle (10,10,20,20), points (5,40)
    /// and (50,15), margin 10: box x 5..50, y 10..40, inflated to x -5..60, y 0..50.
    /// </summary>
    static Rect CreateArena(Rect[] obstacles, Point[] connectionPoints)
    {
      bool appropriateToComputeExtentsOfObstacles = obstacles.Any();

      double minObstacleX = appropriateToComputeExtentsOfObstacles ? obstacles.Min(r => r.X) : 0;
      double minContactPointX = connectionPoints.Min(p => p.X);
      double minX = (minObstacleX < minContactPointX) ? minObstacleX : minContactPointX;

      double minObstacleY = appropriateToComputeExtentsOfObstacles ? obstacles.Min(r => r.Y) : 0;
      double minContactPointY = connectionPoints.Min(p => p.Y);
      double minY = (minObstacleY < minContactPointY) ? minObstacleY : minContactPointY;

      double maxObstacleX = appropriateToComputeExtentsOfObstacles ? obstacles.Max(r => r.X + r.Width) : 0;
      double maxContactPointX = connectionPoints.Max(p => p.X);
      double maxX = (maxObstacleX > maxContactPointX) ? maxObstacleX : maxContactPointX;

      double maxObstacleY = appropriateToComputeExtentsOfObstacles ? obstacles.Max(r => r.Y + r.Height) : 0;
      double maxContactPointY = connectionPoints.Max(p => p.Y);
      double maxY = (maxObstacleY > maxContactPointY) ? maxObstacleY : maxContactPointY;

      Rect arena = new Rect(minX, minY, maxX - minX, maxY - minY);
      double margin = ObstacleMargin;
      arena.Inflate(margin, margin);
      return arena;
    }

    /// <summary>
    /// Collects two corners of the arena, two opposite corners of each obstacle and each connection
    /// point, then removes duplicates and sorts ascending so array position becomes grid index.
    /// Capacity example: 3 obstacles and 2 points give 2*(1+3)+2 = 10 slots, exactly filled.
    /// </summary>
    void GetSortedUniqueXYCoordinates(Rect arena, Rect[] obstacles, Point[] points, out double[] xCoordinates, out double[] yCoordinates)
    {
      int capacity = 2 * (1 + obstacles.Length) + points.Length; // 2 * to create two points for each rectangle
      double[] x = new double[capacity];
      double[] y = new double[capacity];

      // add the arena
      int i = 0;
      AddRectXYs(arena, x, y, ref i);

      // add the rectangles
      foreach (var rect in obstacles)
        AddRectXYs(rect, x, y, ref i);

      // add the connection points
      foreach (var point in points)
      {
        x[i] = point.X;
        y[i++] = point.Y;
      }

      xCoordinates = x.Distinct().OrderBy((d => d)).ToArray();
      yCoordinates = y.Distinct().OrderBy((d => d)).ToArray();
    }

    /// <summary>
    /// Writes the top-left and bottom-right coordinates and advances index by two. The far side is
    /// computed as X + Width and Y + Height, the same expressions CreateRouterObjects uses, so the
    /// double keys match exactly on lookup.
    /// </summary>
    void AddRectXYs(Rect r, double[] xs, double[] ys, ref int index)
    {
      xs[index] = r.X;
      ys[index++] = r.Y;
      xs[index] = r.X + r.Width;
      ys[index++] = r.Y + r.Height;
    }

    /// <summary>
    /// Fills both directions of each map from the sorted arrays. Example: xCoordinates {-5, 10, 30}
    /// gives grid 0 to -5, 1 to 10, 2 to 30 and back.
    /// </summary>
    void CreateIndices(double[] xCoordinates, double[] yCoordinates)
    {
      int xCount = xCoordinates.Length;
      int yCount = yCoordinates.Length;
      m_gridToDoubleXIndexes = new Dictionary<int, double>(xCount);
      m_gridToDoubleYIndexes = new Dictionary<int, double>(yCount);
      m_doubleToGridXIndexes = new Dictionary<double, int>(xCount);
      m_doubleToGridYIndexes = new Dictionary<double, int>(yCount);

      for (int i = 0; i < xCount; i++)
      {
        double x = xCoordinates[i];
        m_gridToDoubleXIndexes[i] = x;
        m_doubleToGridXIndexes[x] = i;
      }
      for (int i = 0; i < yCount; i++)
      {
        double y = yCoordinates[i];
        m_gridToDoubleYIndexes[i] = y;
        m_doubleToGridYIndexes[y] = i;
      }
    }

    /// <summary>
    /// New dictionaries on every build so points from an earlier graph are not carried into this
    /// one; the row and column maps are sized by the number of grid lines.
    /// </summary>
    void InitialiseDictionaries()
    {
      m_graphPoints = new Dictionary<RouterPoint, GraphPoint>();
      m_graphPointsAtHorizontalPosition = new Dictionary<int, List<GraphPoint>>(m_gridToDoubleXIndexes.Count);
      m_graphPointsAtVerticalPosition = new Dictionary<int, List<GraphPoint>>(m_gridToDoubleYIndexes.Count);
    }
    #endregion CreateOrthogonalVisibilityGraph

    #region Create router objects

    /// <summary>
    /// Converts everything to grid indices, X1/Y1 being the left/top line and X2/Y2 the
    /// right/bottom. Each lookup finds its key because the same inputs, with the same arithmetic,
    /// fed GetSortedUniqueXYCoordinates; an unknown value would throw KeyNotFoundException.
    /// </summary>
    void CreateRouterObjects(Rect arena, Rect[] obstacles, Point[] connectionPoints, out RouterRect routerArena, out RouterRect[] routerObstacles, out RouterPoint[] routerConnectionPoints)
    {
      double x = arena.X, y = arena.Y;
      routerArena = new RouterRect
      {
        X1 = GetXIndex(x),
        Y1 = GetYIndex(y),
        X2 = GetXIndex(x + arena.Width),
        Y2 = GetYIndex(y + arena.Height),
      };

      int count = obstacles.Length;
      routerObstacles = new RouterRect[count];
      for (int i = 0; i < count; i++)
      {
        Rect r = obstacles[i];
        x = r.X; y = r.Y;
        routerObstacles[i] = new RouterRect
        {
          X1 = GetXIndex(x),
          Y1 = GetYIndex(y),
          X2 = GetXIndex(x + r.Width),
          Y2 = GetYIndex(y + r.Height),
        };
      }

      count = connectionPoints.Length;
      routerConnectionPoints = new RouterPoint[count];
      for (int i = 0; i < count; i++)
      {
        Point p = connectionPoints[i];
        routerConnectionPoints[i] = new RouterPoint
        {
          X = GetXIndex(p.X),
          Y = GetYIndex(p.Y)
        };
      }
    }

    int GetXIndex(double x)
    {
      return m_doubleToGridXIndexes[x];
    }

    int GetYIndex(double y)
    {
      return m_doubleToGridYIndexes[y];
    }

    /// <summary>
    /// Graph points go at the four corners of the arena and of every obstacle and at every
    /// connection point; each is also listed under its column and row so the sweeps know which free
    /// ranges to turn into edges.
    /// </summary>
    void CreateGraphPoints(ref RouterRect routerArena, RouterRect[] routerObstacles, RouterPoint[] routerConnectionPoints)
    {
      // create graph points for the arena and add an edge for each
      CreateGraphPoints(routerArena);

      // create graph points for the rects and add an edge for each
      foreach (var rp in routerObstacles)
      {
        CreateGraphPoints(rp);
      }

      // create graph points for the connection points and add an edge for each
      foreach (var rp in routerConnectionPoints)
      {
        CreateGraphPointAndAddToEdgeDictionaries(rp);
      }
    }

    void CreateGraphPoints(RouterRect rect)
    {
      CreateGraphPointAndAddToEdgeDictionaries(new RouterPoint
      {
        X = rect.X1,
        Y = rect.Y1
      });

      CreateGraphPointAndAddToEdgeDictionaries(new RouterPoint
      {
        X = rect.X2,
        Y = rect.Y1
      });

      CreateGraphPointAndAddToEdgeDictionaries(new RouterPoint
      {
        X = rect.X1,
        Y = rect.Y2
      });

      CreateGraphPointAndAddToEdgeDictionaries(new RouterPoint
      {
        X = rect.X2,
        Y = rect.Y2
      });
    }

    /// <summary>
    /// Creates and stores without checking, replacing any point already at that position; callers
    /// that must keep existing points use GetOrCreateGraphPoint or test GraphPointExists first.
    /// </summary>
    GraphPoint CreateGraphPoint(RouterPoint p)
    {
      var pt = new GraphPoint(this) { X = p.X, Y = p.Y };
      m_graphPoints[p] = pt;
      return pt;
    }

    /// <summary>
    /// A shared position, such as two obstacles meeting at one corner or a connection point on an
    /// obstacle corner, resolves to a single GraphPoint.
    /// </summary>
    GraphPoint GetOrCreateGraphPoint(RouterPoint p)
    {
      GraphPoint pt;
      if (!m_graphPoints.TryGetValue(p, out pt))
        pt = CreateGraphPoint(p);
      return pt;
    }

    bool GraphPointExists(RouterPoint p)
    {
      return m_graphPoints.ContainsKey(p);
    }

    /// <summary>
    /// Column list keyed by X index, row list by Y index. AddGraphPointToDictionary skips a point
    /// already listed, so a shared corner appears once per row and once per column.
    /// </summary>
    GraphPoint CreateGraphPointAndAddToEdgeDictionaries(RouterPoint p)
    {
      GraphPoint pt = GetOrCreateGraphPoint(p);
      AddGraphPointToDictionary(pt.X, pt, m_graphPointsAtHorizontalPosition);
      AddGraphPointToDictionary(pt.Y, pt, m_graphPointsAtVerticalPosition);
      return pt;
    }

    static void AddGraphPointToDictionary(int key, GraphPoint gp, Dictionary<int, List<GraphPoint>> dic)
    {
      List<GraphPoint> gps;
      if (!dic.TryGetValue(key, out gps))
      {
        gps = new List<GraphPoint>();
        dic[key] = gps;
      }
      if (!gps.Contains(gp))
        gps.Add(gp);
    }

    // For any connection points that are inside one of the obstacles (i.e. that obstacle's edge is occluded from
    // the connection point by the obstacle) we must add a 'proxy' graph point.  This new point is placed on the nearest x or y edge
    // of the occluding obstacle.  We connect this new proxy point to the occluded connection point and then to the grid point closest
    // to the proxy point that is not occluded.
    void CreateProxiesForOccludedConnectionPoints(Rect[] obstacles, Point[] connectionPoints)
    {
      int obstacleCount = obstacles.Length;
      int connectionPointCount = connectionPoints.Length;
      for (int i = 0; i < connectionPointCount; i++)
      {
        Point connectionPoint = connectionPoints[i];
        // The chain starts at the connection point's own graph point, created earlier by
        // CreateGraphPoints.
        GraphPoint lastProxy = GetGraphPointAt(GetXIndex(connectionPoint.X), GetYIndex(connectionPoint.Y));

        int o = 0; //index of the next obstacle to inspect
        CardinalDirection directionFromPreviousProxy = CardinalDirection.None;
        // Scans obstacles until none holds the current point strictly inside. After each proxy the
        // scan restarts at the first obstacle, so a proxy that lands inside another obstacle gets
        // a further proxy.
        while (o < obstacleCount)
        {
          Rect obstacle = obstacles[o++];

          // if the connection point is inside this obstacle then we need to add a proxy point.
          if (Borders(connectionPoint, obstacle))
            continue;

          // find the nearest edge points
          CardinalDirection nearestPointToDirection;
          // Only a point strictly inside the obstacle reaches here, because Borders is true on or
          // outside the boundary. The side the chain just came through is excluded so the next
          // proxy cannot step straight back.
          Point nearestPoint = NearestEdgePoint(connectionPoint, obstacle, directionFromPreviousProxy, out nearestPointToDirection);

          // Create the new proxy graph point and connect the last proxy graph point to it:
          var proxyPoint = new RouterPoint()
          {
            X = GetXIndex(nearestPoint.X),
            Y = GetYIndex(nearestPoint.Y),
          };
          // One coordinate of the proxy is the obstacle side and the other is the current point's,
          // both already on the grid, so the index lookups succeed. Listing it by row and column
          // lets the sweeps connect it to the rest of the graph.
          GraphPoint proxyGraphPoint = CreateGraphPointAndAddToEdgeDictionaries(proxyPoint);

          // A PathVector in a point's Connections names a neighbour and the heading of travel from
          // that neighbour to the point, as in CreatePathVectors. Example: leaving through the
          // north side puts the proxy north of lastProxy, so lastProxy records travel South from
          // the proxy and the proxy records travel North from lastProxy.
          directionFromPreviousProxy = OppositeDirection(nearestPointToDirection);

          lastProxy.Connections.Add(new PathVector
          {
            FromGraphPoint = proxyGraphPoint,
            Direction = directionFromPreviousProxy
          });

          proxyGraphPoint.Connections.Add(new PathVector
          {
            FromGraphPoint = lastProxy,
            Direction = nearestPointToDirection
          });

          lastProxy = proxyGraphPoint;
          // The next round measures from the proxy's real position.
          connectionPoint = nearestPoint;
          o = 0; //start looking for obstacles which intersect the new proxy point
        }
      }
    }

    /// <summary>
    /// None, and any value not listed, maps to None.
    /// </summary>
    static CardinalDirection OppositeDirection(CardinalDirection direction)
    {
      switch (direction)
      {
        case CardinalDirection.North: return CardinalDirection.South;
        case CardinalDirection.South: return CardinalDirection.North;
        case CardinalDirection.East: return CardinalDirection.West;
        case CardinalDirection.West: return CardinalDirection.East;
        default: return CardinalDirection.None;
      }
    }

    /// <summary>
    /// Turns a heading a quarter to the left or right, left of North being West. Any PathDirection
    /// other than Ahead or Left is treated as Right, and None stays None.
    /// </summary>
    static CardinalDirection GetPathDirection(CardinalDirection currentDirection, PathDirection pathDirection)
    {
      switch (pathDirection)
      {
        case PathDirection.Ahead:
          return currentDirection;
        case PathDirection.Left:
          switch (currentDirection)
          {
            case CardinalDirection.North:
              return CardinalDirection.West;
            case CardinalDirection.South:
              return CardinalDirection.East;
            case CardinalDirection.East:
              return CardinalDirection.North;
            case CardinalDirection.West:
              return CardinalDirection.South;
            default:
              return CardinalDirection.None;
          }
        default:
          switch (currentDirection)
          {
            case CardinalDirection.North:
              return CardinalDirection.East;
            case CardinalDirection.South:
              return CardinalDirection.West;
            case CardinalDirection.East:
              return CardinalDirection.South;
            case CardinalDirection.West:
              return CardinalDirection.North;
            default:
              return CardinalDirection.None;
          }
      }
    }

    /// <summary>
    /// True when the point is on the rectangle's boundary or outside it; false only strictly
    /// inside.
    /// </summary>
    static bool Borders(Point p, Rect r)
    {
      return p.X <= r.Left || p.X >= r.Right || p.Y <= r.Top || p.Y >= r.Bottom;
    }

    /// <summary>
    /// Distances to the sides in the order north, south, east, west; OrderBy is stable, so ties
    /// keep that order. The nearest side not excluded wins and the result is the perpendicular foot
    /// on it. Example: p (12,15), r (10,10,20,20): distances 5, 15, 18, 2, so the west side wins at
    /// (10,15); with West excluded, north wins at (12,10).
    /// </summary>
    static Point NearestEdgePoint(Point p, Rect r, CardinalDirection excludedDirection, out CardinalDirection finalDirection)
    {
      var distances = new double[]
      {
        p.Y - r.Top,
        r.Bottom - p.Y,
        r.Right - p.X,
        p.X - r.Left
      };

      var sorteddistances = distances.Select((distance, index) => new { distance, index }).OrderBy(t => t.distance).ToArray();
      for (int i = 0; i < 4; i++)
      {
        switch (sorteddistances[i].index)
        {
          case 0: //north edge
            if (excludedDirection != CardinalDirection.North)
            {
              finalDirection = CardinalDirection.North;
              return new Point { X = p.X, Y = r.Top };
            }
            continue;
          case 1: //south edge
            if (excludedDirection != CardinalDirection.South)
            {
              finalDirection = CardinalDirection.South;
              return new Point { X = p.X, Y = r.Bottom };
            }
            continue;
          case 2: //east edge
            if (excludedDirection != CardinalDirection.East)
            {
              finalDirection = CardinalDirection.East;
              return new Point { X = r.Right, Y = p.Y };
            }
            continue;
          case 3: //west edge
            if (excludedDirection != CardinalDirection.West)
            {
              finalDirection = CardinalDirection.West;
              return new Point { X = r.Left, Y = p.Y };
            }
            continue;
        }
      }
      throw new ApplicationException("Failed to find a nearest edge point");
    }
    #endregion Create router objects

    #region CreateVisibilityEdges
    /// <summary>
    /// Splits each obstacle into four sides keyed by the grid line they lie on: north at Y1, south
    /// at Y2, east at X2, west at X1, each spanning the other pair of indices. Several obstacles
    /// can share one line, hence the lists.
    /// </summary>
    void CreateRectEdges
    (
      RouterRect[] routerObstacles,
      out Dictionary<int, List<HorizontalEdge>> northEdges,
      out Dictionary<int, List<HorizontalEdge>> southEdges,
      out Dictionary<int, List<VerticalEdge>> eastEdges,
      out Dictionary<int, List<VerticalEdge>> westEdges
    )
    {
      int count = routerObstacles.Length;
      northEdges = new Dictionary<int, List<HorizontalEdge>>(count);
      southEdges = new Dictionary<int, List<HorizontalEdge>>(count);
      eastEdges = new Dictionary<int, List<VerticalEdge>>(count);
      westEdges = new Dictionary<int, List<VerticalEdge>>(count);

      for (int i = 0; i < count; i++)
      {
        AddHorizontalEdge(routerObstacles[i].Y1, routerObstacles[i].X1, routerObstacles[i].X2, northEdges);
        AddHorizontalEdge(routerObstacles[i].Y2, routerObstacles[i].X1, routerObstacles[i].X2, southEdges);
        AddVerticalEdge(routerObstacles[i].X2, routerObstacles[i].Y1, routerObstacles[i].Y2, eastEdges);
        AddVerticalEdge(routerObstacles[i].X1, routerObstacles[i].Y1, routerObstacles[i].Y2, westEdges);
      }
    }

    static void AddHorizontalEdge(int y, int x1, int x2, Dictionary<int, List<HorizontalEdge>> dic)
    {
      List<HorizontalEdge> list;
      if (!dic.TryGetValue(y, out list))
      {
        list = new List<HorizontalEdge>();
        dic[y] = list;
      }
      list.Add(new HorizontalEdge { Y = y, X1 = x1, X2 = x2 });
    }

    static void AddVerticalEdge(int x, int y1, int y2, Dictionary<int, List<VerticalEdge>> dic)
    {
      List<VerticalEdge> list;
      if (!dic.TryGetValue(x, out list))
      {
        list = new List<VerticalEdge>();
        dic[x] = list;
      }
      list.Add(new VerticalEdge { X = x, Y1 = y1, Y2 = y2 });
    }

    /// <summary>
    /// Sweeps columns left to right. The monitor is sized one fewer than the number of row lines,
    /// and an obstacle spanning rows Y1..Y2 is recorded as Y1..Y2-1 (Y1 = 2, Y2 = 5 records 2..4).
    /// Obstacles whose east side is on this column are unblocked before edges are emitted, and
    /// those whose west side is here are blocked only after, so only the columns strictly inside an
    /// obstacle are blocked and both its sides stay routable.
    /// </summary>
    VerticalEdge[] CreateVerticalVisibilityEdges(Dictionary<int, List<VerticalEdge>> eastEdges, Dictionary<int, List<VerticalEdge>> westEdges)
    {
      List<VerticalEdge> vEdgeList = new List<VerticalEdge>();
      int pointXCount = m_gridToDoubleXIndexes.Count;
      var monitor = new BlockedRangeMonitor(m_gridToDoubleYIndexes.Count - 1);

      for (int i = 0; i < pointXCount; i++)
      {
        List<VerticalEdge> edges;
        if (eastEdges.TryGetValue(i, out edges))
        {
          foreach (var edge in edges)
            monitor.RemoveBlock(new ChannelRange { FromChannel = edge.Y1, ToChannel = edge.Y2 - 1 });
        }

        ChannelRange[] freeRanges = monitor.GetFreeRanges();
        List<GraphPoint> gps;
        // A free range becomes a vertical edge only if some graph point in this column lies within
        // it; the break stops at the first such point so each range yields at most one edge.
        if (m_graphPointsAtHorizontalPosition.TryGetValue(i, out gps))
        {
          foreach (var range in freeRanges)
          {
            foreach (var point in gps)
            {
              if (range.FromChannel <= point.Y && range.ToChannel >= point.Y)
              {
                vEdgeList.Add(new VerticalEdge { X = i, Y1 = range.FromChannel, Y2 = range.ToChannel });
                break;
              }
            }
          }
        }

        if (westEdges.TryGetValue(i, out edges))
        {
          foreach (var edge in edges)
            monitor.AddBlock(new ChannelRange { FromChannel = edge.Y1, ToChannel = edge.Y2 - 1 });
        }
      }

      return vEdgeList.ToArray();
    }

    /// <summary>
    /// The same sweep turned sideways: rows top to bottom, south sides unblocked before edges are
    /// emitted and north sides blocked after, over a monitor sized one fewer than the number of
    /// column lines.
    /// </summary>
    HorizontalEdge[] CreateHorizontalVisibilityEdges(Dictionary<int, List<HorizontalEdge>> northEdges, Dictionary<int, List<HorizontalEdge>> southEdges)
    {
      List<HorizontalEdge> hEdgeList = new List<HorizontalEdge>();
      int pointYCount = m_gridToDoubleYIndexes.Count;
      var monitor = new BlockedRangeMonitor(m_gridToDoubleXIndexes.Count - 1);

      for (int i = 0; i < pointYCount; i++)
      {
        List<HorizontalEdge> edges;
        if (southEdges.TryGetValue(i, out edges))
        {
          foreach (var edge in edges)
            monitor.RemoveBlock(new ChannelRange { FromChannel = edge.X1, ToChannel = edge.X2 - 1 });
        }

        ChannelRange[] freeRanges = monitor.GetFreeRanges();
        List<GraphPoint> gps;
        if (m_graphPointsAtVerticalPosition.TryGetValue(i, out gps))
        {
          foreach (var range in freeRanges)
          {
            foreach (var point in gps)
            {
              if (range.FromChannel <= point.X && range.ToChannel >= point.X)
              {
                hEdgeList.Add(new HorizontalEdge { Y = i, X1 = range.FromChannel, X2 = range.ToChannel });
                break;
              }
            }
          }
        }

        if (northEdges.TryGetValue(i, out edges))
        {
          foreach (var edge in edges)
            monitor.AddBlock(new ChannelRange { FromChannel = edge.X1, ToChannel = edge.X2 - 1 });
        }
      }

      return hEdgeList.ToArray();
    }

    /// <summary>
    /// Each crossing of a vertical and a horizontal edge, end points included, gets a graph point
    /// so the two edges can be linked there; existing points are kept. All pairs are checked, so
    /// work grows with the product of the two edge counts. These points skip the row and column
    /// lists, which the sweeps no longer need.
    /// </summary>
    void CreateGraphPointsAtEdgeIntersections(VerticalEdge[] vEdges, HorizontalEdge[] hEdges)
    {
      int vCount = vEdges.Length;
      int hCount = hEdges.Length;

      for (int i = 0; i < vCount; i++)
      {
        VerticalEdge vEdge = vEdges[i];
        for (int j = 0; j < hCount; j++)
        {
          HorizontalEdge hEdge = hEdges[j];
          if (hEdge.X1 <= vEdge.X && hEdge.X2 >= vEdge.X
            && vEdge.Y1 <= hEdge.Y && vEdge.Y2 >= hEdge.Y)
          {
            RouterPoint rp = new RouterPoint { X = vEdge.X, Y = hEdge.Y };
            if (!GraphPointExists(rp))
              CreateGraphPoint(rp);
          }
        }
      }
    }

    /// <summary>
    /// Walks each edge one grid index at a time and links each graph point to the previous one
    /// found on it, both ways, so only adjacent points along the edge are joined and empty indices
    /// are skipped. A larger Y index counts as further South here (as GetMinimumRemainingTurns also
    /// treats it), so the lower point records travel North from the higher one; horizontally the
    /// lower X index records travel West from the higher.
    /// </summary>
    void CreatePathVectors(VerticalEdge[] vEdges, HorizontalEdge[] hEdges)
    {
      int vCount = vEdges.Length;
      for (int i = 0; i < vCount; i++)
      {
        VerticalEdge vEdge = vEdges[i];
        // Null when no graph point sits at the edge's start; nothing is linked until a first point
        // has been found.
        GraphPoint previousPoint = GetGraphPointAt(vEdge.X, vEdge.Y1);
        for (int j = vEdge.Y1 + 1; j <= vEdge.Y2; j++)
        {
          GraphPoint currentPoint = GetGraphPointAt(vEdge.X, j);
          if (currentPoint != null)
          {
            if (previousPoint != null)
            {
              previousPoint.Connections.Add(new PathVector
              {
                FromGraphPoint = currentPoint,
                Direction = CardinalDirection.North
              });

              currentPoint.Connections.Add(new PathVector
              {
                FromGraphPoint = previousPoint,
                Direction = CardinalDirection.South
              });
            }
            previousPoint = currentPoint;
          }
        }
      }

      int hCount = hEdges.Length;
      for (int i = 0; i < hCount; i++)
      {
        HorizontalEdge hEdge = hEdges[i];
        GraphPoint startPoint = GetGraphPointAt(hEdge.X1, hEdge.Y);
        for (int j = hEdge.X1 + 1; j <= hEdge.X2; j++)
        {
          GraphPoint currentPoint = GetGraphPointAt(j, hEdge.Y);
          if (currentPoint != null)
          {
            if (startPoint != null)
            {
              startPoint.Connections.Add(new PathVector
              {
                FromGraphPoint = currentPoint,
                Direction = CardinalDirection.West
              });

              currentPoint.Connections.Add(new PathVector
              {
                FromGraphPoint = startPoint,
                Direction = CardinalDirection.East
              });
            }
            startPoint = currentPoint;
          }
        }
      }
    }

    /// <summary>
    /// Returns null instead of throwing for an empty grid position; callers use this to detect gaps
    /// and unregistered points.
    /// </summary>
    GraphPoint GetGraphPointAt(int x, int y)
    {
      var p = new RouterPoint { X = x, Y = y };
      GraphPoint gp;
      if (m_graphPoints.TryGetValue(p, out gp))
        return gp;
      return null;
    }

    /// <summary>
    /// Only the row and column lists are dropped; m_graphPoints and the four index maps stay,
    /// because CreateRoute and the tariff helpers read them.
    /// </summary>
    void ClearWorkingData()
    {
      m_graphPointsAtHorizontalPosition = null;
      m_graphPointsAtVerticalPosition = null;
    }
    #endregion CreateVisibilityEdges

    #region GetRoute
    /// <summary>
    /// Both points must match, as exact doubles, coordinates collected at build time and must be
    /// graph points. Points on the same grid position return a two-point route at once, without a
    /// search.
    /// </summary>
    public Point[] CreateRoute(Point startPoint, Point endPoint)
    {
      if (!GraphCreated)
        throw new InvalidOperationException("An orthogonal visibility graph has not yet been created for this RouteMaker");

      int startX, startY, endX, endY;
      bool found = m_doubleToGridXIndexes.TryGetValue(startPoint.X, out startX);
      // The &= still runs the second lookup, so both out values are assigned; found ends false if
      // either coordinate is unknown.
      found &= m_doubleToGridYIndexes.TryGetValue(startPoint.Y, out startY);
      if (!found) ThrowPointNotFoundException("startPoint");
      found = m_doubleToGridXIndexes.TryGetValue(endPoint.X, out endX);
      found &= m_doubleToGridYIndexes.TryGetValue(endPoint.Y, out endY);
      if (!found) ThrowPointNotFoundException("endPoint");
      if (startX == endX && startY == endY)
        return new Point[] { startPoint, endPoint };
      GraphPoint startGraphPoint = GetGraphPointAt(startX, startY);
      if (startGraphPoint == null)
        ThrowPointNotFoundException("startPoint");
      GraphPoint endGraphPoint = GetGraphPointAt(endX, endY);
      if (endGraphPoint == null)
        ThrowPointNotFoundException("endPoint");

      // Each GraphPoint keeps values the search reads, such as Tariff, TurnsToHere and
      // PreviousPathPoint; Clear is applied to every point before a new search.
      Clear();
      return GetRoute(startGraphPoint, endGraphPoint);
    }

    void ThrowPointNotFoundException(string argumentName)
    {
      throw new ArgumentException(argumentName + " could not be found in the orthogonal visibility graph.  Call CreateOrthogonalVisibilityGraph() to register all connection points.");
    }

    void Clear()
    {
      foreach (var p in m_graphPoints.Values)
        p.Clear();
    }

    /// <summary>
    /// Set only for the duration of GetRoute and reset to null in its finally block; the tariff
    /// helpers dereference CurrentRouteEndPoint, so they belong only inside a search.
    /// </summary>
    GraphPoint CurrentRouteStartPoint { get; set; }
    GraphPoint CurrentRouteEndPoint { get; set; }
    /// <summary>
    /// Pending points, inserted in ascending Tariff order; the search takes from the front.
    /// </summary>
    List<GraphPoint> m_queuedPathPoints;

    /// <summary>
    /// Seeds the queue with the start's neighbours, then expands the cheapest queued point until
    /// the end is taken from the queue or the queue runs dry. The finally block clears the current
    /// start and end even if the search throws.
    /// </summary>
    Point[] GetRoute(GraphPoint startPoint, GraphPoint endPoint)
    {
      m_queuedPathPoints = new List<GraphPoint>();
      CurrentRouteStartPoint = startPoint;
      CurrentRouteEndPoint = endPoint;

      try
      {
        InspectConnectedPoints(startPoint);
        return ContinueRoute();
      }
      finally
      {
        CurrentRouteStartPoint = null;
        CurrentRouteEndPoint = null;
      }
    }

    /// <summary>
    /// Looks ahead, right and left, never straight back. When the opposite of DirectionToHere is
    /// None, East and West are both tried, then North and South as West's right and left, so all
    /// four neighbours are examined.
    /// </summary>
    void InspectConnectedPoints(GraphPoint p)
    {
      // A vector tagged d leads to the neighbour from which travel in d reaches this point, so the
      // tag used here is the opposite of the incoming one.
      CardinalDirection directionForward = OppositeDirection(p.DirectionToHere);
      if (directionForward == CardinalDirection.None)
      {
        directionForward = CardinalDirection.East;
        ProcessVector(p, directionForward);
        directionForward = CardinalDirection.West;
      }
      ProcessVector(p, directionForward);
      CardinalDirection directionRight = GetPathDirection(directionForward, PathDirection.Right);
      ProcessVector(p, directionRight);
      CardinalDirection directionLeft = GetPathDirection(directionForward, PathDirection.Left);
      ProcessVector(p, directionLeft);
    }

    void ProcessVector(GraphPoint fromPoint, CardinalDirection direction)
    {
      // Only the first vector with the tag is used; any other vector with the same tag is ignored.
      PathVector pv = fromPoint.Connections.FirstOrDefault(pathVect => pathVect.Direction == direction);
      if (pv != null)
        QueueIfBetter(fromPoint, pv.FromGraphPoint);
    }

    void QueueIfBetter(GraphPoint fromPoint, GraphPoint toPoint)
    {
      // The start is never queued again; SetTariff decides whether reaching toPoint from fromPoint
      // is worth queueing.
      if (!ReferenceEquals(toPoint, CurrentRouteStartPoint) && toPoint.SetTariff(fromPoint))
        Queue(toPoint);
    }

    void Queue(GraphPoint nextPoint)
    {
      // The new point goes before the first one whose Tariff is equal or higher, or at the end if
      // none is. Example: tariffs [5, 8, 8, 12] and a new 8 give index 1, so among equal tariffs
      // the newest is taken first.
      int targetIndex = GetTargetIndex(nextPoint);
      if (targetIndex == -1)
        m_queuedPathPoints.Add(nextPoint);
      else
        m_queuedPathPoints.Insert(targetIndex, nextPoint);
    }

    int GetTargetIndex(GraphPoint p)
    {
      double tariff = p.Tariff;
      return m_queuedPathPoints.FindIndex(r => r.Tariff >= tariff);
    }

    /// <summary>
    /// Stops when the end point is taken from the queue rather than when it is first reached, so a
    /// cheaper path queued earlier still wins. If the queue empties first, nextPoint is null and
    /// CreatePathPoints builds a direct route.
    /// </summary>
    Point[] ContinueRoute()
    {
      GraphPoint nextPoint = GetNextPathPoint();
      while (nextPoint != null)
      {
        if (ReferenceEquals(nextPoint, CurrentRouteEndPoint))
          break;
        InspectConnectedPoints(nextPoint);
        nextPoint = GetNextPathPoint();
      }
      return CreatePathPoints(nextPoint);
    }

    GraphPoint GetNextPathPoint()
    {
      if (m_queuedPathPoints.Count == 0)
        return null;
      GraphPoint next = m_queuedPathPoints[0];
      m_queuedPathPoints.RemoveAt(0);
      return next;
    }

    Point[] CreatePathPoints(GraphPoint toGraphPoint)
    {
      Point[] route;
      // No path was found, so the route ignores obstacles: a straight line if start and end share
      // a row or column, otherwise three segments with the middle one at the midpoint of the
      // longer span. Example: start (0,0), end (10,40): the X span is shorter, so the route is
      // (0,0), (0,20), (10,20), (10,40).
      if (toGraphPoint == null)
      {
        GraphPoint from = CurrentRouteStartPoint;
        toGraphPoint = CurrentRouteEndPoint;
        Point start = new Point(m_gridToDoubleXIndexes[from.X], m_gridToDoubleYIndexes[from.Y]);
        Point end = new Point(m_gridToDoubleXIndexes[toGraphPoint.X], m_gridToDoubleYIndexes[toGraphPoint.Y]);
        if (from.X != toGraphPoint.X && from.Y != toGraphPoint.Y)
        {
          Point intermediateStart, intermediateEnd;
          if (Math.Abs(end.X - start.X) < Math.Abs(end.Y - start.Y))
          {
            intermediateStart = new Point(start.X, start.Y + (end.Y - start.Y) / 2);
            intermediateEnd = new Point(end.X, intermediateStart.Y);
          }
          else
          {
            intermediateStart = new Point(start.X + (end.X - start.X) / 2, start.Y);
            intermediateEnd = new Point(intermediateStart.X, end.Y);
          }
          route = new Point[]
          {
            start,
            intermediateStart,
            intermediateEnd,
            end
          };
        }
        else
        {
          route = new Point[] { start, end };
        }
      }
      else
      {
        // The array holds the end, one corner per turn and the start. Walking back through
        // PreviousPathPoint, the first point whose TurnsToHere differs from the current count is
        // where that turn was made; it is recorded and its count is taken. The walk ends once a
        // zero-turn corner is recorded, then the start is added and the array reversed. Example: 2
        // turns at the end give four points.
        int count = toGraphPoint.TurnsToHere;
        route = new Point[count + 2];
        route[0] = new Point(m_gridToDoubleXIndexes[toGraphPoint.X], m_gridToDoubleYIndexes[toGraphPoint.Y]);

        int i = 1;
        while (count > 0)
        {
          toGraphPoint = toGraphPoint.PreviousPathPoint;
          if (toGraphPoint.TurnsToHere != count)
          {
            route[i++] = new Point(m_gridToDoubleXIndexes[toGraphPoint.X], m_gridToDoubleYIndexes[toGraphPoint.Y]);
            count = toGraphPoint.TurnsToHere;
          }
        }
        route[i] = new Point(m_gridToDoubleXIndexes[CurrentRouteStartPoint.X], m_gridToDoubleYIndexes[CurrentRouteStartPoint.Y]);
        route = route.Reverse().ToArray();
      }
      return route;
    }
    #endregion GetRoute

    #region Tariff methods

    /// <summary>
    /// Lower bound on the turns still needed from fromPoint to the current end given its incoming
    /// heading. The direction to the end is built from at most one horizontal and one vertical
    /// flag, a larger X being East and a larger Y South; a point at the end gives None and zero
    /// turns.
    /// </summary>
    internal int GetMinimumRemainingTurns(GraphPoint fromPoint, CardinalDirection incomingDirection)
    {
      int minimumRemainingTurns = 0;
      CardinalDirection directionToEndPoint = CardinalDirection.None;
      GraphPoint endPoint = CurrentRouteEndPoint;
      if (fromPoint.X < endPoint.X)
        directionToEndPoint |= CardinalDirection.East;
      else if (fromPoint.X > endPoint.X)
        directionToEndPoint |= CardinalDirection.West;
      if (fromPoint.Y < endPoint.Y)
        directionToEndPoint |= CardinalDirection.South;
      else if (fromPoint.Y > endPoint.Y)
        directionToEndPoint |= CardinalDirection.North;
      if (directionToEndPoint != CardinalDirection.None)
        minimumRemainingTurns = GetMinimumRemainingTurns(incomingDirection, directionToEndPoint);
      return minimumRemainingTurns;
    }

    /// <summary>
    /// Already heading toward the end, 0; end partly ahead with a sideways offset, 1; straight
    /// behind on the same line, 3; straight to one side, 1; behind and to one side, 2. Example:
    /// heading East with the end North-East gives North|East, which contains East, so 1; with the
    /// end North-West it is 2.
    /// </summary>
    private int GetMinimumRemainingTurns(CardinalDirection currentDirection, CardinalDirection directionToEndPoint)
    {
      int minimumRemainingTurns = 0;
      if (directionToEndPoint != currentDirection)
      {
        if ((directionToEndPoint & currentDirection) == currentDirection)
          minimumRemainingTurns = 1;
        else if (directionToEndPoint == OppositeDirection(currentDirection))
          minimumRemainingTurns = 3;
        else if (Enum.IsDefined(typeof(CardinalDirection), directionToEndPoint)) //then only one bit is set
          minimumRemainingTurns = 1;
        else //two adjacent direction bits are set
          minimumRemainingTurns = 2;
      }
      return minimumRemainingTurns;
    }

    /// <summary>
    /// Valid only during a search, since CurrentRouteEndPoint is null otherwise.
    /// </summary>
    internal double GetManhattanDistanceToEndPoint(GraphPoint fromPoint)
    {
      return GetManhattanDistance(fromPoint, CurrentRouteEndPoint);
    }

    /// <summary>
    /// Measured in real coordinates looked up from the grid indices, so uneven grid spacing does
    /// not distort it. Example: points at (-5,0) and (30,50) give 35 + 50 = 85.
    /// </summary>
    internal double GetManhattanDistance(GraphPoint fromPoint, GraphPoint toPoint)
    {
      double x1 = m_gridToDoubleXIndexes[fromPoint.X];
      double y1 = m_gridToDoubleYIndexes[fromPoint.Y];
      double x2 = m_gridToDoubleXIndexes[toPoint.X];
      double y2 = m_gridToDoubleYIndexes[toPoint.Y];
      return Math.Abs(x1 - x2) + Math.Abs(y1 - y2);
    }

    /// <summary>
    /// With the default tariffs, 2 turns and 120 units of distance cost 2*750 + 120*1 = 1620.
    /// </summary>
    internal double GetTariff(int pathTurns, double pathDistance)
    {
      return pathTurns * TurningPointTariff + pathDistance * DistanceTariff;
    }
    #endregion Tariff methods
  }
}
