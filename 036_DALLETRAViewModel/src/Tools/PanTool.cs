using System.ComponentModel.Composition;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.Tools
{
    /// <summary>
    /// A tool for panning.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [ExportService(ServiceType.Both, typeof(ITool))]
    class PanTool : ToolbarTool
    {
        /// <summary>
        /// Initializes the pan tool.
        /// </summary>
        /// <param name="toolRegister">The register from which related tools are obtained.</param>
        /// <param name="mediator">The mediator for communication.</param>
        [ImportingConstructor]
        public PanTool(IToolRegister toolRegister, IMediator mediator)
            : base(TextResources.Tool_PanToolName, "Hand", toolRegister, mediator)
        {
            // Same wheel handler as the pointer tool, so vertical wheel scrolling behaves the same
            // whichever of the two is active.
            Register(ToolAction.PreviewMouseWheel, "Tool_VerticalScroll_PreviewWheel");
            Register(ToolAction.PreviewMouseLeftButtonDown, "Tool_Pan_PreviewMouseLeftButtonDown");
            Register(ToolAction.PreviewMouseMove, "Tool_Pan_PreviewMouseMove");
            Register(ToolAction.PreviewMouseLeftButtonUp, "Tool_Pan_PreviewMouseLeftButtonUp");
        }

        /// <summary>
        /// Gets the default cursor name.
        /// </summary>
        public override string DefaultCursorName
        {
            // This cursor is shown while the tool is idle, while the "Hand" name passed to the
            // base is the tool's other cursor name.
            get { return "AltHand"; }
        }

        /// <summary>
        /// Gets tools that should be enabled when this tool is active.  For example, Zoom tools etc.
        /// </summary>
        public override ITool[] ToolModifiers
        {
            // While panning, the horizontal scroll tool is also enabled, adding its own wheel
            // handler next to the vertical one above.
            get { return new ITool[] { ToolRegister.GetTool<HorizontalScrollTool>() }; }
        }

        /// <summary>
        /// Gets the sequencing of the tool within the toolbar.
        /// </summary>
        public override int Sequence
        {
            get { return 90; }
        }
    }
}
