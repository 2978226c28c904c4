using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.Services
{
    /// <summary>
    /// Lays entities out in columns by how data flows between them: an entity nothing feeds goes
    /// in the first column, and every other one in the column after the furthest entity feeding
    /// it. Within a column the entities keep their top-to-bottom order.
    /// </summary>
    [ExportService(ServiceType.Both, typeof(ILayoutHelper))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class LayoutHelper : ILayoutHelper
    {
        private const double s_margin = 20;
        private const double s_columnSpacing = 60;
        private const double s_rowSpacing = 30;

        /// <summary>
        /// Places the entities; with an anchor among them, the whole layout is shifted so that the
        /// anchor stays where it is.
        /// </summary>
        public void Layout(EntityConnections[] connections, ILocatable anchor = null)
        {
            if (connections == null || connections.Length == 0)
            {
                return;
            }

            var columns = GetColumns(connections);
            var positions = new Dictionary<ILocatable, Point>();
            double x = s_margin;
            foreach (var column in columns.GroupBy(pair => pair.Value).OrderBy(g => g.Key))
            {
                double y = s_margin;
                double width = 0;
                foreach (var entity in column.Select(pair => pair.Key).OrderBy(e => e.TopLeft.Y).ThenBy(e => e.TopLeft.X))
                {
                    positions[entity] = new Point(x, y);
                    y += entity.Size.Height + s_rowSpacing;
                    width = Math.Max(width, entity.Size.Width);
                }
                x += width + s_columnSpacing;
            }

            Vector shift = new Vector();
            Point anchorPosition;
            if (anchor != null && positions.TryGetValue(anchor, out anchorPosition))
            {
                shift = anchor.TopLeft - anchorPosition;
            }
            // Nothing is moved above or left of the panel's origin.
            shift.X = Math.Max(shift.X, -positions.Values.Min(p => p.X));
            shift.Y = Math.Max(shift.Y, -positions.Values.Min(p => p.Y));

            foreach (var pair in positions)
            {
                pair.Key.TopLeft = pair.Value + shift;
            }
        }

        /// <summary>
        /// The column of each entity: one more than the furthest of those feeding it. Feedback
        /// loops are cut by never going beyond one column per entity.
        /// </summary>
        private static Dictionary<ILocatable, int> GetColumns(EntityConnections[] connections)
        {
            var columns = connections.ToDictionary(c => c.Entity, c => 0);
            int limit = connections.Length - 1;
            bool changed = true;
            for (int pass = 0; changed && pass < connections.Length; pass++)
            {
                changed = false;
                foreach (var entry in connections)
                {
                    if (entry.InputEntities == null)
                    {
                        continue;
                    }
                    foreach (var input in entry.InputEntities)
                    {
                        int inputColumn;
                        if (input.Other != null && columns.TryGetValue(input.Other, out inputColumn))
                        {
                            int column = Math.Min(inputColumn + 1, limit);
                            if (column > columns[entry.Entity])
                            {
                                columns[entry.Entity] = column;
                                changed = true;
                            }
                        }
                    }
                }
            }
            return columns;
        }
    }
}
