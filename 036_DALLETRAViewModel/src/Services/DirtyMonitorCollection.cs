using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;



namespace DALLETRA.ViewModel.Services
{
	/// <summary>
	/// Provides a collection of IDirtyMonitor instances, which
	/// may be polled to determine whether changes have been made 
	/// in a pertinent portion of the application.
	/// </summary>
	[PartCreationPolicy(CreationPolicy.Shared)]
	[ExportService(ServiceType.Both, typeof(IDirtyMonitorCollection))]
    sealed class DirtyMonitorCollection : IDirtyMonitorCollection
    {
        /// <summary>
        /// The default project monitor is always first, so it is asked before any registered
        /// monitor.
        /// </summary>
        List<IDirtyMonitor> m_monitors = new List<IDirtyMonitor>();


		/// <summary>
		///		Create an instance of this class.
		///		</summary>
		/// <param name="monitor">
		///	The default monitor that tracks updates to project and models.
		///	</param>
        [ImportingConstructor]
        public DirtyMonitorCollection(
            [Import("DirtyProjectMonitor", typeof(IDirtyMonitor))]
            IDirtyMonitor monitor
        )
        {
            ArgumentValidator.CheckForNullReference(monitor, "monitor");

            m_monitors.Add(monitor);
        }

        #region IDirtyMonitorCollection implementation

        /// <inheritdoc />
        public void Register(IDirtyMonitor monitor)
        {
            // Null monitors and duplicates are ignored, so no monitor is asked twice.
            if (monitor == null || m_monitors.Contains(monitor))
            {
                return;
            }

            m_monitors.Add(monitor);
        }

        /// <inheritdoc />
        public bool CanClose()
        {
			bool result = true;

			foreach (IDirtyMonitor monitor in m_monitors)
			{
				// With &&, once one monitor returns false the remaining monitors are not asked at
				// all.
				result = result && monitor.CanClose();
			}

			return result;
        }

        #endregion
    }
}
