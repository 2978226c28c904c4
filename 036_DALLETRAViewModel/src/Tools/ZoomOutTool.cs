/*
 * Shared ITool export that maps mouse actions to mediator message names and uses the "ZoomOut"
 * cursor. Wheel, right press and move use the generic "Tool_Zoom_" names, while left press and
 * left release use the "Tool_ZoomOut_" names.
 */
using System.ComponentModel.Composition;
using System.Windows.Threading;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.Tools
{
    /// <summary>
    /// Shared makes the container keep one instance, so these registrations happen once.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [ExportService(ServiceType.Runtime, typeof(ITool))]
    internal class ZoomOutTool : Tool
    {
        [ImportingConstructor]
        public ZoomOutTool(IToolRegister toolRegister, IMediator mediator)
            : base(toolRegister, mediator)
        {
            // These two use the generic zoom message names, not ones specific to zooming out.
            this.Register(ToolAction.PreviewMouseWheel, "Tool_Zoom_PreviewScrollWheel");
            this.Register(ToolAction.PreviewMouseRightButtonDown, "Tool_Zoom_PreviewMouseRightButtonDown");

            // Zoom out to area on left mouse button drag selection
            this.Register(ToolAction.PreviewMouseLeftButtonDown, "Tool_ZoomOut_PreviewMouseLeftButtonDown");
            // Move also uses the generic name; only the press and release that bracket the drag
            // are specific to zooming out.
            this.Register(ToolAction.PreviewMouseMove, "Tool_Zoom_PreviewMouseMove");
            this.Register(ToolAction.PreviewMouseLeftButtonUp, "Tool_ZoomOut_PreviewMouseLeftButtonUp");
        }

        #region ITool Members

        public override string DefaultCursorName
        {
            get { return "ZoomOut"; }
        }

        #endregion // ITool Members
    }
}
