using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;
using System;

namespace DALLETRA.ViewModel
{
  /// <summary>A node that displays information about an inward-facing connector within a configurable subfeature group hosted by its parent feature.</summary>
  /// <seealso cref="ExplorerInnerConnectorNodeViewModel"/>
  public abstract class ExplorerInwardFacingConnectorNodeViewModel : ExplorerInnerConnectorNodeViewModel
  {
    /// <summary>Initialises a new instance of the <see cref="ExplorerInwardFacingConnectorNodeViewModel"/> class.</summary>
    protected ExplorerInwardFacingConnectorNodeViewModel() { }

    /// <summary>Initialises a new instance of the <see cref="ExplorerInwardFacingConnectorNodeViewModel"/> class, associating the node with a connector in the underlying model.</summary>
    /// <param name="connector">The connector to be associated with the node.</param>
    /// <param name="parent">The parent node to be associated with the node.</param>
    /// <param name="nameChanger">A name changer for inline name changes within the view associated with the node's parent view model.</param>
    /// <param name="mediator">A mediator between view models.</param>
    /// <param name="helper">A helper class for displaying message boxes.</param>
    internal ExplorerInwardFacingConnectorNodeViewModel(IConnector connector, ExplorerNodeViewModel parent, INameChanger nameChanger, IMediator mediator, IMessageBoxHelper helper)
      : base(connector, parent, nameChanger, mediator, helper) { }

    /// <inheritdoc/>
    public override bool CanDelete { get { return true; } }

    /// <inheritdoc/>
    internal override void PerformDeletionOnModel(IUndoableActionAdder adder)
    {
      // Each step tolerates null, so a connector without a host, or whose host is not inside a
      // configurable feature group, makes deletion a silent no-op with no undoable action
      // recorded.
      var connector = Connector;
      var feature = connector != null ? connector.Host : null;
      var groupParent = feature != null ? feature.Parent as IConfigurableFeatureGroup : null;
      if (groupParent == null) return;
      // The group is asked for the proxy of this connector, and it is the proxy, not the connector
      // itself, that gets excluded.
      var excludedConnector = groupParent.GetProxyConnector(connector);

      string actionText = String.Format(TextResources.UndoableAction_RemoveInwardFacingConnector, connector.Name, groupParent.Name);
      // The exclusion runs inside one undoable transaction labelled with the connector and group
      // names; the delegate always reports true.
      adder.PerformOperationWithinUndoableTransaction(actionText, true, () =>
        {
          groupParent.Exclude(new[] { excludedConnector });
          return true;
        });
    }
  }
}
