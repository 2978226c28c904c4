/*
 * MEF service, shared as one instance, that edits an IConfigurable in a modal window owned by the
 * main window. Open blocks until the window closes and ignores its dialog result.
 */
using System.ComponentModel.Composition;
using System.Windows;

using MEFedMVVM.ViewModelLocator;

using DALLETRA.Configuration;
using DALLETRA.Extensions;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ProjectEditor.Services
{
  [ExportService(ServiceType.Both, typeof(IConfigurableEditor))]
  [PartCreationPolicy(CreationPolicy.Shared)]
  sealed class ConfigurableEditor : IConfigurableEditor
  {
    public void Open(IConfigurable configurable)
    {
      ConfigurablePropertyValuesWindow w = new ConfigurablePropertyValuesWindow()
      {
        Owner = Application.Current.MainWindow,
      };
      var container = w.DataContext as IConfigurableContainer;
      // The window's DataContext must implement IConfigurableContainer; if it does not, container
      // is null and this line throws.
      container.Configurable = configurable;
      w.ShowDialog();
    }
  }
}
