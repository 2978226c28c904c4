/*
 * Saves and restores the canvas position and z-order of an exit connector inside an input/output
 * group, keyed by its connector in the workspace. AddWorkspaceProperties writes them;
 * SetProperties reads them back and reports whether any were found.
 */
using System.ComponentModel.Composition;
using System.Windows;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Features.Utilities;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.Workspace;

namespace DALLETRA.ViewModel.Visuals
{
    public class InnerExitPointVisualViewModel : InnerConnectorVisualViewModel
    {
        #region constructors
        internal InnerExitPointVisualViewModel(IPlug plug, IUndoableActionAdder adder, IMediator mediator)
            : base(plug, adder, mediator)
        {

        }
        #endregion

        #region workspace

        protected override void AddWorkspaceProperties(WorkspaceInfo wi)
        {
            // Nothing is saved until a top-left position has been set.
            if (!TopLeftSet)
                return;
            var host = GetHostingGroup<IInputOutputGroup>(wi.Features);
            // Saving is skipped when there is no hosting group, or the saved features hold neither
            // an equivalent nor an ancestor of it.
            if (host != null && host.FindEquivalentOrAncestor(wi.Features) != null)
            {
                var properties = new InputOutputGroupConnectorWorkspaceProperties(host, Connector);
                properties.TopLeft = TopLeft;
                properties.ZOrder = ZOrder;
                wi.Add(properties);
            }
        }

        internal override bool SetProperties(
            IWorkspaceResolver resolver,
            IFeatureGroup root)
        {
            var properties = resolver.GetWorkspaceProperties<InputOutputGroupConnectorWorkspaceProperties>(Connector);
            // A false result tells the caller no stored layout exists, and TopLeft and ZOrder stay
            // unchanged.
            bool retVal = properties != null;
            if (retVal)
            {
                TopLeft = properties.TopLeft;
                ZOrder = properties.ZOrder;
            }
            return retVal;
        }
        #endregion

    }
}
