using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.Services
{
    /// <summary>
    /// A service that provides zoom-related features.
    /// </summary>
    [ExportService(ServiceType.Both, typeof(IZoomService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class ZoomService : IZoomService
    {
        /// <summary>
        /// A collection of the permitted zoom values.
        /// </summary>
        private static List<double> s_permittedZoomValues = new List<double>()
        {
            0.125, 0.25, 0.5, 1.0, 2.0, 4.0, 8.0, 16.0
        };

        //===============================================================================================
        // Constructors
        //===============================================================================================

        /// <summary>
        /// Initializes a new instance of the <see cref="ZoomService"/> class.
        /// </summary>
        public ZoomService()
        {
        }

        //===============================================================================================
        // Properties
        //===============================================================================================

        /// <summary>
        /// Gets the zoom factors.
        /// </summary>
        public double[] ZoomFactors
        {
            get
            {
                // A copy is returned so callers cannot change the shared list of allowed values.
                return s_permittedZoomValues.ToArray();
            }
        }

        /// <summary>
        /// Gets the minimum zoom factor.
        /// </summary>
        public double MinimumZoomFactor
        {
            get
            {
                // The list is in ascending order, so the first entry is the minimum (0.125) and
                // the last the maximum (16).
                return s_permittedZoomValues[0];
            }
        }

        /// <summary>
        /// Gets the maximum zoom factor.
        /// </summary>
        public double MaximumZoomFactor
        {
            get
            {
                return s_permittedZoomValues[s_permittedZoomValues.Count - 1];
            }
        }

        //===============================================================================================
        // Methods
        //===============================================================================================

        /// <summary>
        /// Ensures that the given value coerces withing the acceptable bounds
        /// for the zoom factor. 
        /// </summary>
        /// <param name="candidateValue">The candidate value.</param>
        public void CoerceZoomFactor(ref double candidateValue)
        {
            // Values are only clamped to the range, not snapped to the listed steps; 3.0 stays 3.0
            // and 20.0 becomes 16.0.
            if (candidateValue < MinimumZoomFactor)
            {
                candidateValue = MinimumZoomFactor;
            }
            else if (candidateValue > MaximumZoomFactor)
            {
                candidateValue = MaximumZoomFactor;
            }
        }
    }
}
