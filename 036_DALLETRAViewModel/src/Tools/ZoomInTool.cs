using MEFedMVVM.ViewModelLocator;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;

using System.ComponentModel.Composition;

using Resources = DALLETRA.Resources;

namespace DALLETRA.ViewModel.Tools
{
    /// <summary>
    /// Tool to conveniently zoom in on diagram elements.
    /// </summary>
    [ExportService(ServiceType.Both, typeof(ITool))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class ZoomInTool: ToolbarTool
    {
        /// <summary>
        /// .ctor
        /// </summary>
        /// <param name="toolRegister">The tool register.</param>
        /// <param name="mediator">The mediator</param>
        [ImportingConstructor]
        public ZoomInTool(IToolRegister toolRegister, IMediator mediator)
            : base(Resources.TextResources.Tool_ZoomToolName, "ZoomHS", toolRegister, mediator)
        {
            // Wheel, right-button and move handlers are shared with the other zoom tool, while the
            // left-button handlers are specific to zooming in.
            Register(ToolAction.PreviewMouseWheel, "Tool_Zoom_PreviewScrollWheel");
            Register(ToolAction.PreviewMouseRightButtonDown, "Tool_Zoom_PreviewMouseRightButtonDown");
            Register(ToolAction.PreviewMouseLeftButtonDown, "Tool_ZoomIn_PreviewMouseLeftButtonDown");
            Register(ToolAction.PreviewMouseMove, "Tool_Zoom_PreviewMouseMove");
            Register(ToolAction.PreviewMouseLeftButtonUp, "Tool_ZoomIn_PreviewMouseLeftButtonUp");
        }

        /// <summary>
        /// Name of default mouse cursor, which is used when mouse hover is in the diagram area.
        /// </summary>
        public override string DefaultCursorName
        {
            get { return "ZoomIn"; }
        }

        /// <summary>
        /// Gets sequence to enlist tool in the toolbar (lower numbers are more to the left).
        /// </summary>
        /// <value>The sequence.</value>
        public override int Sequence
        {
            // 100 places this tool to the right of tools with lower numbers, such as the
            // connection tool at 70.
            get { return 100; }
        }

        /// <summary>
        /// Gets all common user interface tools which are active when this tool is selected.
        /// </summary>
        /// <value>List of tools; the first two entries are empty.</value>
        public override ITool[] ToolModifiers
        {
            get
            {
                // A new array is built on every read; the two leading null slots mean no modifier
                // is active for those positions.
                return new ITool[]
                {
                    null,
                    null,
                    base.ToolRegister.GetTool<ZoomOutTool>(),
                    base.ToolRegister.GetTool<PanTool>()
                };
            }
        }
    }
}
