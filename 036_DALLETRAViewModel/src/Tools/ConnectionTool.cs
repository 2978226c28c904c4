/*
 * Makes the connection tool available as one shared toolbar tool: the constructor passes a display
 * name, the "Connection" key, the tool register and the mediator to the base class, then binds
 * each mouse action to a named handler.
 */
using MEFedMVVM.ViewModelLocator;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;
using Resources = DALLETRA.Resources;

namespace DALLETRA.ViewModel.Tools
{
    [ExportService(ServiceType.Both, typeof (ITool))]
    [System.ComponentModel.Composition.PartCreationPolicy(
        System.ComponentModel.Composition.CreationPolicy.Shared)]
    internal class ConnectionTool : ToolbarTool
    {
        [System.ComponentModel.Composition.ImportingConstructor]

        public ConnectionTool(IToolRegister toolRegister, IMediator mediator)
            : base(Resources.TextResources.Tool_ConnectionToolName, "Connection", toolRegister, mediator)
        {
            // The wheel is bound to the vertical-scroll handler name rather than to a
            // connection-specific one.
            Register(ToolAction.PreviewMouseWheel, "Tool_VerticalScroll_PreviewWheel");
            Register(ToolAction.PreviewMouseLeftButtonDown, "Tool_Connection_PreviewMouseLeftButtonDown");
            Register(ToolAction.PreviewMouseRightButtonDown, "Tool_Connection_PreviewMouseRightButtonDown");
            Register(ToolAction.PreviewMouseMove, "Tool_Connection_PreviewMouseMove");
            Register(ToolAction.PreviewMouseLeftButtonUp, "Tool_Connection_PreviewMouseLeftButtonUp");
        }

        public override ITool[] ToolModifiers
        {
            get 
            {
                // A new array is built from the register on every read, holding the
                // horizontal-scroll, zoom-in, pointer and pan tools.
                return new ITool[]
                {
                    base.ToolRegister.GetTool<HorizontalScrollTool>(),
                    base.ToolRegister.GetTool<ZoomInTool>(),
                    base.ToolRegister.GetTool<PointerTool>(),
                    base.ToolRegister.GetTool<PanTool>()
                };
            }
        }

        public override int Sequence
        {
            get
            {
                // Lower numbers sit further left, so this tool comes before the zoom-in tool at
                // 100.
                return 70;
            }
        }
    }
}
