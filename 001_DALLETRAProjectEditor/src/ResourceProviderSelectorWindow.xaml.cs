using System.Windows;
using System.Windows.Controls;
using DALLETRA.ViewModel;

namespace DALLETRA.ProjectEditor
{
	/// <summary>
	/// Interaction logic for ResourceProviderSelectorWindow.xaml
	/// </summary>
	public partial class ResourceProviderSelectorWindow : Window
	{
		public ResourceProviderSelectorWindow()
		{
			// Loads the window content from its XAML; named elements exist only after this call.
			InitializeComponent();
			// The dialog's grid takes the selections the selector publishes for its owner.
			((PropertyGridViewModel)PropertyGrid.DataContext).Owner = WorkspaceOwners.ResourceProviderSelector;
		}
	}
}
