/*
 * Code-behind for a dockable workspace panel: all its content comes from the matching XAML markup,
 * so the constructor only loads that markup.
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
  /// Interaction logic for BreakpointManagerContent.xaml
  /// </summary>
  public partial class BreakpointManagerContent : WorkspaceDockableContent
  {
    public BreakpointManagerContent()
    {
      InitializeComponent();
    }
  }
}
