using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Plugin;
using DALLETRA.ViewModel;
using DALLETRA.ViewModel.Commands;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.Visuals.GlobalEntry;

namespace DALLETRA.ProjectEditor
{
  /// <summary>
  /// Interaction logic for RuntimeDataContent.xaml
  /// </summary>
  public partial class RuntimeDataContent : WorkspaceDockableContent
  {
    /// <summary>
    /// A dockable pane; its content comes only from the XAML loaded here.
    /// </summary>
    public RuntimeDataContent()
    {
      InitializeComponent();
    }
  }
}
