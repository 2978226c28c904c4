using System.ComponentModel.Composition;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.Tools
{
    /// <summary>
    /// The dropper the type browser puts on the canvas while it samples a connector's data type.
    /// It has no toolbar entry; the type browser data sampler sets it as the overriding tool.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [ExportService(ServiceType.Both, typeof(ITool))]
    internal class ConnectorDataTypeSamplerTool : Tool
    {
        [ImportingConstructor]
        public ConnectorDataTypeSamplerTool(IToolRegister toolRegister, IMediator mediator)
            : base(toolRegister, mediator)
        {
            // Moving shows whether the connector under the pointer can be sampled; a left press
            // samples it.
            Register(ToolAction.PreviewMouseMove, "Tool_ConnectorDataTypeSampler_PreviewMouseMove");
            Register(ToolAction.PreviewMouseLeftButtonDown, "Tool_ConnectorDataTypeSampler_PreviewMouseLeftButtonDown");
        }

        public override string DefaultCursorName
        {
            // The move handler switches to GreenDropper or RedDropper over a connector.
            get { return "RedDropper"; }
        }
    }
}
