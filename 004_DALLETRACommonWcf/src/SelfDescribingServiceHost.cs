/*
 * Hosts a WCF service configured in code, not the configuration file, with help pages off and
 * exception details in faults optional.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace DALLETRA.Common.Wcf
{
    public class SelfDescribingServiceHost : ServiceHost
    {
        public SelfDescribingServiceHost(Type serviceType) : base(serviceType)
        {
            // Defaults to keeping exception details out of faults sent to clients.
            this.AddBehaviours(false);
        }

        public SelfDescribingServiceHost(Type serviceType, bool includeExceptionDetailInFaults)
            : base(serviceType)
        {
            this.AddBehaviours(includeExceptionDetailInFaults);
        }

        /// <summary>
        /// The empty override skips reading this service's configuration file section.
        /// </summary>
        protected override void ApplyConfiguration()
        {
        }

        private void AddBehaviours(bool includeExceptionDetailInFaults)
        {
            var serviceDebugBehavior = new ServiceDebugBehavior
            {
                HttpHelpPageEnabled = false,
                HttpsHelpPageEnabled = false,
                IncludeExceptionDetailInFaults = includeExceptionDetailInFaults
            };
            // The collection holds one behaviour per type.
            this.Description.Behaviors.Add(serviceDebugBehavior);
        }
    }
}
