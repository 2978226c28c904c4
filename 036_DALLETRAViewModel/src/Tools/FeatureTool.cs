/*
 * Shared toolbox tool named by the feature tray text resource, with the image name "Toolbox".
 * Besides the key-press handlers added by Tool, it maps the wheel event and three mouse-button
 * events to feature tray and scroll message keys, and it offers the pointer and multi-select
 * pointer tools as modifiers.
 */
using System.ComponentModel.Composition;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.Tools
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [ExportService(ServiceType.Both, typeof(ITool))]
    class FeatureTool : ToolbarTool
    {
        [ImportingConstructor]
        public FeatureTool(IToolRegister toolRegister, IMediator mediator)
            : base(TextResources.Tool_FeatureTrayToolName, "Toolbox", toolRegister, mediator)
        {
            Register(ToolAction.PreviewMouseWheel, "Tool_VerticalScroll_PreviewWheel");
            Register(ToolAction.PreviewMouseLeftButtonDown, "Tool_FeatureTray_PreviewMouseLeftButtonDown");
            Register(ToolAction.PreviewMouseRightButtonDown, "Tool_FeatureTray_PreviewMouseRightButtonDown");
            Register(ToolAction.PreviewMouseLeftButtonUp, "Tool_FeatureTray_PreviewMouseLeftButtonUp");
        }

        public override string DefaultCursorName
        {
            get
            {
                return "AltCross";
            }
        }

        public override ITool[] ToolModifiers
        {
            get
            {
                // The array has five slots, but only indexes 1 and 4 are filled and the rest stay
                // null; a new array is built on each read.
                ITool[] modifiers = new ITool[5];
                modifiers[1] = ToolRegister.GetTool<PointerTool>();
                modifiers[4] = ToolRegister.GetTool<MultiSelectPointerTool>();
                return modifiers;
            }
        }

        public override int Sequence
        {
            get { return 80; }
        }
    }
}
