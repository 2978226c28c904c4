using System.ComponentModel.Composition;
using System.Windows;

using MEFedMVVM.ViewModelLocator;

using DALLETRA.ViewModel;
using DALLETRA.Extensions;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.Reference;

namespace DALLETRA.ProjectEditor.Services
{

  /// <summary>
  /// Shared creation policy: one instance serves every importer in the container.
  /// </summary>
  [ExportService(ServiceType.Both, typeof(ITransferTargetSelector))]
  [PartCreationPolicy(CreationPolicy.Shared)]
  sealed class TransferTargetSelector : LongOperationPerformer, ITransferTargetSelector
  {
    /// <summary>
    /// Returns null unless the dialog is confirmed, and otherwise whatever the view model holds in
    /// Target.
    /// </summary>
    public FeatureGroupListItemViewModel Select(FeatureGroupListItemViewModel[] candidates)
    {
      SelectFeatureGroupWindow w = null;
      SelectFeatureGroupWindowViewModel vm = null;
       // Only construction and the setting of Candidates happen inside the long operation. The
       // modal ShowDialog runs after it has returned.
       PerformLongOperation(() =>
        {
          w = new SelectFeatureGroupWindow()
          {
            Owner = Application.Current.MainWindow,
          };
          vm = (SelectFeatureGroupWindowViewModel)w.DataContext;
          vm.Candidates = candidates;
          /*
           * 1) : Each FeatureGroupListItemViewModel of the candidates array must hold a valid value in the
           * Name property (the list shows it). It must not be null or an empty string
           * 
           * 2) : The Candidates property must be set before the SelectFeatureGroupWindow has yet been shown.
           * If this is not the case the template containing the filter may not be applied successfully to the collection
           * view of the categories.
           */
        });

      bool? result = w.ShowDialog();
      if (result != true)
        return null;

      return vm.Target;
    }
  }
}
