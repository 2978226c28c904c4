using System.ComponentModel.Composition;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.Tools
{
    /// <summary>
    /// A tool for selecting and dragging features.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [ExportService(ServiceType.Both, typeof(ITool))]
    class PointerTool : ToolbarTool
    {
        /// <summary>
        /// Initializes the pointer tool.
        /// </summary>
        /// <param name="toolRegister">The register from which related tools are obtained.</param>
        /// <param name="mediator">The mediator for communication.</param>
        [ImportingConstructor]
        public PointerTool(IToolRegister toolRegister, IMediator mediator)
            : base(TextResources.Tool_PointerToolName, "BlackPointer", toolRegister, mediator)
        {
            // The mouse wheel scrolls vertically while this tool is active; horizontal scrolling
            // comes from the pan tool's modifier.
            Register(ToolAction.PreviewMouseWheel, "Tool_VerticalScroll_PreviewWheel");
            Register(ToolAction.PreviewMouseLeftButtonDown, "Tool_Pointer_PreviewMouseLeftButtonDown");
            Register(ToolAction.PreviewMouseRightButtonDown, "Tool_Pointer_PreviewMouseRightButtonDown");
            Register(ToolAction.PreviewMouseLeftButtonDoubleClick, "Tool_Pointer_PreviewMouseLeftButtonDoubleClick");
            Register(ToolAction.PreviewMouseMove, "Tool_Pointer_PreviewMouseMove");
            Register(ToolAction.PreviewMouseLeftButtonUp, "Tool_Pointer_PreviewMouseLeftButtonUp");
            Register(ToolAction.PreviewMouseRightButtonUp, "Tool_Pointer_PreviewMouseRightButtonUp");
        }

        /// <summary>
        /// Gets tools that should be enabled when this tool is active.  For example, Zoom tools etc.
        /// </summary>
        public override ITool[] ToolModifiers
        {
            // A new array is built on every read, and each tool is looked up in the register each
            // time rather than held in a field.
            get { return new ITool[] { ToolRegister.GetTool<MultiSelectPointerTool>(), ToolRegister.GetTool<ZoomInTool>(), ToolRegister.GetTool<ConnectionTool>(), ToolRegister.GetTool<PanTool>() }; }
        }

        /// <summary>
        /// Gets the sequencing of the tool within the toolbar.
        /// </summary>
        public override int Sequence
        {
            // The highest possible sequence value, so this tool sorts after every tool with a
            // smaller sequence, such as the pan tool at 90.
            get { return int.MaxValue; }
        }
    }
}
