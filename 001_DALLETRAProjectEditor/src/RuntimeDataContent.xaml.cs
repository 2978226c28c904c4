/*
 * Code-behind for a dockable workspace panel whose content is declared in the XAML markup; the
 * constructor does nothing beyond loading that markup.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.ViewModel;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ProjectEditor
{
  /// <summary>
  /// Interaction logic for RuntimeDataContent.xaml
  /// </summary>
  public partial class RuntimeDataContent : WorkspaceDockableContent
  {
    public RuntimeDataContent()
    {
      InitializeComponent();
    }
  }
}
