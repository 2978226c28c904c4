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
  /// Interaction logic for BreakpointManagerContent.xaml
  /// </summary>
  public partial class BreakpointManagerContent : WorkspaceDockableContent
  {
    /// <summary>
    /// A dockable pane whose content is defined entirely in the XAML that InitializeComponent
    /// loads.
    /// </summary>
    public BreakpointManagerContent()
    {
      InitializeComponent();
    }
  }
}
