using System;
using System.ComponentModel.Composition;
using System.Windows;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.Services
{
    /// <summary>
    /// Snaps canvas points to the grid the canvases draw: cells of the "MaximumGridCellSize"
    /// setting, each divided "CellSubdivisionCount" times.
    /// </summary>
    [ExportService(ServiceType.Both, typeof(IVisualLocationHelper))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class VisualLocationHelper : IVisualLocationHelper
    {
        private IBaseSettingsStore m_store;

        [ImportingConstructor]
        public VisualLocationHelper(IBaseSettingsStore store)
        {
            ArgumentValidator.CheckForNullReference(store, "store");

            m_store = store;
        }

        /// <summary>
        /// Rounds each coordinate to the nearest subdivision of the grid; with no usable grid the
        /// point is returned as it is.
        /// </summary>
        public Point GetGridAlignedPoint(double x, double y)
        {
            double cellSize = m_store.GetValue<double>(UserSettingKeys.MaximumGridCellSize);
            int subdivisions = m_store.GetValue<int>(UserSettingKeys.CellSubdivisionCount);
            double step = subdivisions > 0 ? cellSize / subdivisions : cellSize;
            if (step <= 0)
            {
                return new Point(x, y);
            }
            return new Point(Math.Round(x / step) * step, Math.Round(y / step) * step);
        }
    }
}
