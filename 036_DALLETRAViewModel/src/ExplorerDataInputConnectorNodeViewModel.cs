using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel
{
  /// <summary>A node that displays information about a data-input connector within a configurable subfeature group hosted by its parent feature.</summary>
  /// <seealso cref="ExplorerDataOutputConnectorNodeViewModel"/>
  public class ExplorerDataInputConnectorNodeViewModel : ExplorerInwardFacingConnectorNodeViewModel
  {
    /// <summary>Initialises a new instance of the <see cref="ExplorerDataInputConnectorNodeViewModel"/> class.</summary>
    public ExplorerDataInputConnectorNodeViewModel() { }

    /// <summary>Initialises a new instance of the <see cref="ExplorerDataInputConnectorNodeViewModel"/> class, associating the node with a data-input connector in the underlying model.</summary>
    /// <param name="connector">The connector to be associated with the node.</param>
    /// <param name="parent">The parent node to be associated with the node.</param>
    /// <param name="nameChanger">A name changer for inline name changes within the view associated with the node's parent view model.</param>
    /// <param name="mediator">A mediator between view models.</param>
    /// <param name="helper">A helper class for displaying message boxes.</param>
    internal ExplorerDataInputConnectorNodeViewModel(DALLETRA.TransformFramework.Server.IConnector connector, ExplorerNodeViewModel parent, INameChanger nameChanger, IMediator mediator, IMessageBoxHelper helper)
      : base(connector, parent, nameChanger, mediator, helper) { }

    /// <inheritdoc/>
    public override int CategorySequenceNumber { get { return 20; } }
    /// <inheritdoc/>
    public override string ImageName { get { return "DataInput"; } }
  }
}
