using MEFedMVVM.ViewModelLocator;
using DALLETRA.ViewModel.Services.Contracts;
using System.ComponentModel.Composition;
using DALLETRA.MvvmCore.Contracts;

namespace DALLETRA.ViewModel
{
  /// <summary>
  /// Viewmodel for the nodehierarchy toolbar.
  /// </summary>
  [ExportViewModel("DALLETRA.ViewModel.NodeHierarchyToolbarViewModel")]
  [PartCreationPolicy(CreationPolicy.NonShared)]
  sealed class NodeHierarchyToolbarViewModel : ToolbarViewModel
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="NodeHierarchyToolbarViewModel"/> class.
    /// </summary>
    /// <param name="mediator">The mediator.</param>
    /// <param name="persister">The persister.</param>
    [ImportingConstructor]
    public NodeHierarchyToolbarViewModel(IMediator mediator, IToolbarStatePersister persister) : base(mediator, persister) { }

    /// <summary>
    /// Gets the toolbar key.
    /// </summary>
    protected override string ToolbarKey
    {
      get
      {
        // Saved toolbar state is looked up under this key, so renaming it loses earlier saved
        // state. Every NonShared instance returns the same key and so shares one state.
        return "NodeHierarchyToolbar";
      }
    }
  }
}
