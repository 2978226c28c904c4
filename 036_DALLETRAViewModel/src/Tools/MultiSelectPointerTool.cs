/*
 * A multi-select pointer tool built on the horizontal scroll tool. At construction it maps each of
 * four preview mouse actions (left down, right down, move and left up) to a Tool_MSPointer_ name.
 * It is exported as a single shared ITool instance.
 */
using System.ComponentModel.Composition;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.Common;

namespace DALLETRA.ViewModel.Tools
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [ExportService(ServiceType.Both, typeof(ITool))]
    internal class MultiSelectPointerTool : HorizontalScrollTool
    {
        [ImportingConstructor]
        public MultiSelectPointerTool(IToolRegister toolRegister, IMediator mediator)
            :
        base (toolRegister, mediator)
        {
            this.Register(ToolAction.PreviewMouseLeftButtonDown,  "Tool_MSPointer_PreviewMouseLeftButtonDown");
            this.Register(ToolAction.PreviewMouseRightButtonDown, "Tool_MSPointer_PreviewMouseRightButtonDown");
            this.Register(ToolAction.PreviewMouseMove,            "Tool_MSPointer_PreviewMouseMove");
            this.Register(ToolAction.PreviewMouseLeftButtonUp,    "Tool_MSPointer_PreviewMouseLeftButtonUp");
        }
    }
}
