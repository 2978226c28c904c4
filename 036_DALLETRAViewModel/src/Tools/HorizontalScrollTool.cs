using System.ComponentModel.Composition;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.Tools
{
    /// <summary>
    /// A tool for scrolling horizontally.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [ExportService(ServiceType.Both, typeof(ITool))]
    class HorizontalScrollTool : Tool
    {
        /// <summary>
        /// Initializes the horizontal scroll tool.
        /// </summary>
        /// <param name="toolRegister">The register from which related tools are obtained.</param>
        /// <param name="mediator">The mediator for communication.</param>
        [ImportingConstructor]
        public HorizontalScrollTool(IToolRegister toolRegister, IMediator mediator)
            : base(toolRegister, mediator)
        {
            // This tool has no toolbar entry of its own; it only contributes a wheel handler when
            // another tool lists it as a modifier.
            Register(ToolAction.PreviewMouseWheel, "Tool_HorizontalScroll_PreviewWheel");
        }
    }
}
