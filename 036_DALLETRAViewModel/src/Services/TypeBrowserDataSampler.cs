/*
 * Shared service that switches a data-sampling mode on and off purely through mediator messages.
 * StartSampling installs the registered ConnectorDataTypeSamplerTool as the overriding tool and
 * turns type-browser screening on. EndSampling sends the same two messages with a null tool and
 * false, which undoes StartSampling's settings.
 */
using System.ComponentModel.Composition;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Common;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.Tools;

namespace DALLETRA.ViewModel.Services
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [ExportService(ServiceType.Both, typeof(ITypeBrowserDataSampler))]
    internal sealed class TypeBrowserDataSampler : ITypeBrowserDataSampler
    {
        private readonly IMediator m_mediator;
        private readonly IToolRegister m_toolRegister;
        [ImportingConstructor]
        public TypeBrowserDataSampler(IMediator mediator, IToolRegister toolRegister)
        {
            // Both dependencies are checked up front because the sampling methods use them without
            // further checks.
            ArgumentValidator.CheckForNullReference(mediator, "mediator");
            ArgumentValidator.CheckForNullReference(toolRegister, "toolRegister");
            m_mediator = mediator;
            m_toolRegister = toolRegister;
        }

        public void StartSampling()
        {
            var overridingTool = m_toolRegister.GetTool<ConnectorDataTypeSamplerTool>();
            // The overriding tool is sent before screening is enabled, and EndSampling keeps the
            // same message order.
            m_mediator.NotifyColleagues("SetOverridingTool", overridingTool);
            m_mediator.NotifyColleagues("TypeBrowserScreeningRequired", true);
        }

        public void EndSampling()
        {
            // Note: While executing this code we set null as the overriding tool.
            m_mediator.NotifyColleagues<ToolViewModel>("SetOverridingTool", null);
            m_mediator.NotifyColleagues("TypeBrowserScreeningRequired", false);
        }
    }
}
