using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Features.Utilities;

using DALLETRA.ViewModel.Workspace;


namespace DALLETRA.ViewModel.Visuals
{
    /// <summary>
    /// View model for an entry point visual within an input output group feature which is owned by its parent group feature.
    /// Only a single instance of this visual exists for an input output group and it's connector counterpart doesn't have an
    /// associated view model.
    /// </summary>
    public class InnerEntryPointVisualViewModel : InnerSocketVisualViewModel
    {
        internal InnerEntryPointVisualViewModel(ISocket socket, IUndoableActionAdder adder, IMediator mediator, IBatchManager manager)
            : base(socket, adder, mediator, manager)
        {

        }

        protected override void AddWorkspaceProperties(WorkspaceInfo wi)
        {
            // A marker whose position was never set is not saved, so on load SetProperties finds
            // nothing and returns false.
            if (!TopLeftSet)
                return;

            IInputOutputGroup parentIOGroup = GetHostingGroup<IInputOutputGroup>(wi.Features);

            // Saved only when the hosting input/output group, or an ancestor of it, is among the
            // features being saved. Saving a selection without that group drops this marker.
            if ((parentIOGroup != null)
                && (parentIOGroup.FindEquivalentOrAncestor(wi.Features) != null))
            {
                InputOutputGroupConnectorWorkspaceProperties elementWP = new InputOutputGroupConnectorWorkspaceProperties(parentIOGroup, Connector);
                elementWP.TopLeft = TopLeft;
                elementWP.ZOrder = ZOrder;

                wi.Add(elementWP);
            }
        }

        internal override bool SetProperties(IWorkspaceResolver resolver, IFeatureGroup root)
        {
            // Looked up by Connector alone. When no entry exists, TopLeft and ZOrder keep their
            // current values.
            InputOutputGroupConnectorWorkspaceProperties elementWP = resolver.GetWorkspaceProperties<InputOutputGroupConnectorWorkspaceProperties>(Connector);
            bool found = (elementWP != null);
            if (found)
            {
                TopLeft = elementWP.TopLeft;
                ZOrder = elementWP.ZOrder;
            }
            return found;
        }
    }
}
