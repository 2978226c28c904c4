/*
 * A node of a route search that remembers the cheapest way found so far to reach it. SetTariff is
 * offered a predecessor, scores the path through it as cost so far plus a RouteMaker estimate of
 * the cost still to come, and keeps that predecessor only if the score beats the stored one. Turns
 * and distance build on the values already stored in the predecessor, so those should be set
 * before it is offered; Clear resets everything for a new search.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DALLETRA.OrthogonalRouter {
    internal sealed class GraphPoint {
        /// <summary>
        /// Null until a first predecessor has been scored.
        /// </summary>
        private double? m_tariff;

        public GraphPoint(RouteMaker routeMaker) {
            this.RouteMaker = routeMaker;
            Connections = new List<PathVector>(4);
        }

        public RouteMaker RouteMaker { get; private set; }
        public int X { get; set; }
        public int Y { get; set; }

        public bool SetTariff(GraphPoint previousPathPoint) {
            CardinalDirection directionToHere;
            int turnsToHere;
            double distanceToHere;
            double tariff = GetTariff(previousPathPoint, out directionToHere, out turnsToHere, out distanceToHere);

            // A strictly lower score wins, so on a tie the earlier predecessor stays; the returned
            // flag tells the caller whether the point improved.
            if(!m_tariff.HasValue || tariff < m_tariff.Value) {
                m_tariff = tariff;
                DirectionToHere = directionToHere;
                TurnsToHere = turnsToHere;
                DistanceToHere = distanceToHere;
                PreviousPathPoint = previousPathPoint;
                return true;
            }

            return false;
        }

        private double GetTariff(GraphPoint previousPathPoint, out CardinalDirection directionToHere, out int turnsToHere, out double distanceToHere) {
            double tariffToHere = GetTariffToHere(previousPathPoint, out directionToHere, out turnsToHere, out distanceToHere);
            double remainingTariff = GetRemainingTariff(directionToHere);

            // Rounding to four decimals keeps tiny floating point differences from deciding
            // between equally good paths.
            return Math.Round(tariffToHere + remainingTariff, 4);
        }

        private double GetTariffToHere(GraphPoint previousPathPoint, out CardinalDirection directionToHere, out int turnsToHere, out double distanceToHere) {
            // First throws InvalidOperationException when no connection comes from this
            // predecessor.
            PathVector fromPathVector = Connections.First(pv => pv.FromGraphPoint == previousPathPoint);
            directionToHere = fromPathVector.Direction;

            turnsToHere = previousPathPoint.TurnsToHere;

            CardinalDirection directionToPrevious = previousPathPoint.DirectionToHere;

            // The start point has no direction, so its first step never counts as a turn; a
            // predecessor reached heading East with 1 turn, followed by a step going North, gives
            // 2.
            if(directionToPrevious != CardinalDirection.None && directionToPrevious != directionToHere) {
                turnsToHere++;
            }

            double d = RouteMaker.GetManhattanDistance(previousPathPoint, this);
            distanceToHere = previousPathPoint.DistanceToHere + d;

            return RouteMaker.GetTariff(turnsToHere, distanceToHere);
        }

        private double GetRemainingTariff(CardinalDirection directionToHere) {
            int minimumRemainingTurns = RouteMaker.GetMinimumRemainingTurns(this, directionToHere);
            double manhattanDistanceToEndPoint = RouteMaker.GetManhattanDistanceToEndPoint(this);

            return RouteMaker.GetTariff(minimumRemainingTurns, manhattanDistanceToEndPoint);
        }

        public double Tariff {
            get { return m_tariff == null ? 0 : m_tariff.Value; }
        }

        public void Clear() {
            m_tariff = null;
            PreviousPathPoint = null;
            DirectionToHere = CardinalDirection.None;
            TurnsToHere = 0;
            DistanceToHere = 0;
        }

        public List<PathVector> Connections { get; private set; }
        public GraphPoint PreviousPathPoint { get; private set; }
        public CardinalDirection DirectionToHere { get; private set; }
        public int TurnsToHere { get; private set; }
        public double DistanceToHere { get; private set; }
    }
}
