/*
 * Provides a one-time execution adapter whose licence check requires the ServiceMonitorTransform
 * option; all other behaviour comes from OneTimeExecutionAdapter.
 */
using System.ServiceModel.Channels;
using DALLETRA.LicenceFacilitator;

namespace DALLETRA.FrameworkAdapter
{
	internal sealed class ServiceMonitorExecutionAdapter : OneTimeExecutionAdapter
	{
		public ServiceMonitorExecutionAdapter(string hostEndpointUri, Binding binding)
			: base(hostEndpointUri, binding)
		{
		}


		internal override LicenceOption RequiredLicenceOption
		{
			get { return LicenceOption.ServiceMonitorTransform; }
		}
	}
}
